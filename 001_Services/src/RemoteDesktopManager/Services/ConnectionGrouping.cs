/*
 * Builds sorted lists of group-header connections from a flat connection array, and filters or
 * extends connection sets by group. The collectors pick qualifying connections and pass each group
 * path to AddGroup, which splits it with ConnectionTracker.SplitInformationGroup and looks up one
 * connection per part by name. Two hashtables are shared across these calls: one holds full group
 * paths already expanded, the other holds parts already added. Every collected list is then
 * ordered by SortConnection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Daldevel.Utils;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public static class ConnectionGrouping
    {
        /// <summary>
        /// The first pass seeds the result with DataGroup connections, keyed by their trimmed
        /// group, so the second pass's AddGroup calls skip parts that such a DataGroup already
        /// represents.
        /// </summary>
        public static List<Connection> CollectGroupRoots(Connection[] data, bool keepSession = false, bool keepInformation = true)
        {
            List<Connection> rtn = new List<Connection>();

            if (data == null)
                return rtn;

            // Shared with AddGroup as hashDetailsAdded, so DataGroup keys and split parts land in
            // one key set.
            Hashtable added = new Hashtable();
            foreach (Connection c in data)
            {
                if (string.IsNullOrEmpty(c.GroupMain))
                    continue;

                string actualGroup = RemoveTrailingInformationCharacter(c.GroupMain);

                if (c.ConnectionType == ConnectionType.DataGroup)
                {
                    // When several DataGroups share a trimmed group, only the first one in array
                    // order is kept.
                    if (!added.ContainsKey(actualGroup))
                    {
                        rtn.Add(c);
                        added.Add(actualGroup, c.GroupMain);
                    }
                }
            }

            Hashtable groupAdded = new Hashtable();
            foreach (Connection c in data)
            {
                if (string.IsNullOrEmpty(c.GroupMain)) 
                    continue;

                // A path is expanded once; AddGroup would throw on a duplicate key in groupAdded.
                if (groupAdded.ContainsKey(c.GroupMain)) continue;

                // Connections that are not folders, data-group entries or credential entries pass
                // only when one of the flags is set and AuditConstants classes them as session or
                // information.
                if (!AuditConstants.IsGroupFolder(c, true) && !AuditConstants.IsDataGroupEntry(c, true) && !AuditConstants.IsCredentialEntry(c, true))
                {
                    if (!(keepSession | keepInformation))
                        continue;

                    if (!AuditConstants.IsSessionOrInformation(c, true))
                        continue;
                }

                AddGroup(c.GroupMain, groupAdded, added, rtn);
            }

            SortConnectionInDataGroup(rtn);

            return rtn;
        }

        public static Connection[] GetGroupChildren(string group, bool hideAutoSelect)
        {
            List<Connection> rtn = new List<Connection>();

            // The group itself matches exactly; anything else counts as a child only if its path
            // starts with this prefix built from group.
            string fixedGroup = StringUtils.EnsureTraillingSlash(group);

            foreach (Connection c in ConnectionService2.AllConnections2)
            {
                if (string.IsNullOrEmpty(c.GroupMain)) 
                    continue;

                if (hideAutoSelect)
                {
                    if (c.ConnectionType == ConnectionType.DataGroup)
                        continue;
                }

                if (c.GroupMain != group)
                {
                    if (!c.GroupMain.StartsWith(fixedGroup))
                        continue;
                }

                rtn.Add(c);
            }

            return rtn.ToArray();
        }

        public static List<Connection> CollectCredentialGroups(Connection[] data)
        {
            List<Connection> rtn = new List<Connection>();

            Hashtable added = new Hashtable();
            Hashtable groupAdded = new Hashtable();

            foreach (Connection c in data)
            {
                // A connection passes either as a grouped CredentialRepository or because its
                // GroupDetails mark it credential-only.
                if (string.IsNullOrEmpty(c.GroupMain) || c.ConnectionType != ConnectionType.CredentialRepository)
                {
                    if (!c.GroupDetails.IsCredendialOnly)
                        continue;
                }

                if (groupAdded.ContainsKey(c.GroupMain)) continue;

                AddGroup(c.GroupMain, groupAdded, added, rtn);
            }

            SortConnectionInDataGroup(rtn);

            return rtn;
        }

        public static Connection[] WithConnectionAdded(Connection[] data, Connection forceConnection)
        {
            if (ArrayUtils.IsNullOrEmpty(data) || forceConnection == null)
                return new Connection[0];

            // Keeps DataGroups the current user may view, waiting on each async permission check
            // in turn.
            Connection[] groups = data
                .Where(c => c.ConnectionType == ConnectionType.DataGroup && CurrentUser2.CanViewAsync(c).Result)
                .ToArray();

            // forceConnection is appended only if no visible group has the same GroupMain ignoring
            // case, e.g. "Servers" already present suppresses a forced "servers".
            if (groups.All(c => string.Compare(c.GroupMain, forceConnection.GroupMain, StringComparison.OrdinalIgnoreCase) != 0))
            {
                groups = groups.Union(new[] { forceConnection }).ToArray();
            }

            return groups;
        }

        public static List<Connection> CollectSessionToolGroups(Connection[] data)
        {
            List<Connection> rtn = new List<Connection>();

			Hashtable added = new Hashtable();
            Hashtable groupAdded = new Hashtable();

            foreach (Connection c in data)
            {
                // Same filter as the credential collector, with SessionTool and the
                // session-tool-only flag.
                if (string.IsNullOrEmpty(c.GroupMain) || c.ConnectionType != ConnectionType.SessionTool)
                {
                    if (!c.GroupDetails.IsSessionToolOnly)
                        continue;
                }

                if (!groupAdded.ContainsKey(c.GroupMain))
                {
                    AddGroup(c.GroupMain, groupAdded, added, rtn);
                }
            }

            SortConnectionInDataGroup(rtn);

            return rtn;
        }

        /// <summary>
        /// Any exception raised while sorting is caught here, so callers get the list in whatever
        /// order it had reached.
        /// </summary>
        private static void SortConnectionInDataGroup(List<Connection> data)
        {
			try
			{
				data.Sort(SortConnection);
			}
			catch { }
        }

		/// <summary>
		/// Order: nulls first, then DataGroups before other types, then parents before children. If
		/// the formatted groups are "A/B" and "A", the first starts with the second's raw path and
		/// returns 1, placing "A/B" after "A". Unrelated paths fall to SortGroup. Within the same
		/// group, DataGroups with higher SortPriority come first.
		/// </summary>
		private static int SortConnection(Connection connectionA, Connection connectionB)
		{
			if (connectionA == null)
			{
				if (connectionB == null)
					return 0;
			}

			if (connectionA == null)
				return -1;

			if (connectionB == null)
				return 1;

			if (connectionA.ConnectionType == ConnectionType.DataGroup)
			{
				if (connectionB.ConnectionType != ConnectionType.DataGroup)
					return -1;
			}

			if (connectionB.ConnectionType == ConnectionType.DataGroup)
			{
				if (connectionA.ConnectionType != ConnectionType.DataGroup)
					return 1;
			}

			string groupA = ConnectionTracker.GetFormattedGroupLastIsNotSlash(connectionA.GroupMain);
			string groupB = ConnectionTracker.GetFormattedGroupLastIsNotSlash(connectionB.GroupMain);

			if(groupA != groupB)
			{
				if (groupA.StartsWith(StringUtils.NullToEmpty(connectionB.GroupMain)))
					return 1;

				if (groupB.StartsWith(StringUtils.NullToEmpty(connectionA.GroupMain)))
					return -1;

				return SortGroup(groupA, groupB);
			}

			if (connectionA.ConnectionType == ConnectionType.DataGroup)
			{
				if (connectionB.ConnectionType == ConnectionType.DataGroup)
				{

					int valA = connectionA.SortPriority;
					int valB = connectionB.SortPriority;

					if (connectionA.ConnectionType != ConnectionType.DataGroup)
						valA = 0;

					if (connectionB.ConnectionType != ConnectionType.DataGroup)
						valB = 0;

					// Higher priority sorts earlier: priorities 5 and 2 return -1.
					if (valA > valB)
						return -1;

					if (valA < valB)
						return 1;
				}
			}

			return SortGroup(connectionA.GroupMain, connectionB.GroupMain);
		}

        /// <summary>
        /// Empty or null groups sort first. The rest use ordinal comparison when the default-sort
        /// option is on, otherwise the culture-aware comparer.
        /// </summary>
        private static int SortGroup(string groupA, string GroupB)
        {
			if (string.IsNullOrEmpty(groupA))
			{
				if (string.IsNullOrEmpty(GroupB))
					return 0;
			}

			if (string.IsNullOrEmpty(groupA))
				return -1;

			if (string.IsNullOrEmpty(GroupB))
				return 1;

			if (OptionManager.CurrentOption.UseDefaultSort)
			{
				return string.Compare(StringUtils.NullToEmpty(groupA), StringUtils.NullToEmpty(GroupB), StringComparison.Ordinal);
			}
			else
			{
				return CultureStringComparer.Compare(StringUtils.NullToEmpty(groupA), StringUtils.NullToEmpty(GroupB));
			}
        }

        /// <summary>
        /// Callers must check hashGroupAdded first, because Hashtable.Add throws on a key already
        /// present. Each split part yields at most one looked-up connection across all calls that
        /// share hashDetailsAdded.
        /// </summary>
        private static void AddGroup(string groupMain, Hashtable hashGroupAdded, Hashtable hashDetailsAdded, List<Connection> rtn)
        {
            string[] split = ConnectionTracker.SplitInformationGroup(groupMain);

            hashGroupAdded.Add(groupMain, groupMain);

            foreach (string inner in split)
            {
                if (hashDetailsAdded.ContainsKey(inner)) continue;

                Connection newCon = ConnectionService2.GetConnectionByName(inner, false);

                rtn.Add(newCon);

                hashDetailsAdded.Add(inner, inner);
            }
        }

        private static String RemoveTrailingInformationCharacter(string group)
        {
            if (String.IsNullOrEmpty(group))
            {
                return group;
            }
            // Only the final character is dropped, whatever the decoded marker's length.
            if (group.EndsWith(StringTable.DecodeString(13455)))
            {
                return group.Substring(0, group.Length - 1);
            }
            return group;
        }
    }
}
