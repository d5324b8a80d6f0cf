/*
 * Keeps the list of saved searches in the current options and finds the connections that match a
 * search. A fixed list of search handlers is built once in the static constructor and looked up by
 * search item type. Saving appends a search. Updating finds an entry by name and replaces it.
 * Loading reads an array from a file and merges it into the list, asking the user before it
 * overwrites an entry with the same name. Matching goes through the cached connections and,
 * depending on the sub-connection mode, their children, and tests each one against every criterion
 * of the search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Daldevel.RemoteDesktopManager.Utils;

namespace App
{
	public static class SavedSearches
	{
		/// <summary>
		/// Filled once in the static constructor and never changed afterwards; the order of
		/// registration decides which handler FindHandler returns first.
		/// </summary>
		private static readonly List<ISearchHandler> handlers;

		static SavedSearches()
		{
			SavedSearches.handlers = new List<ISearchHandler>();
			handlers.Add( new NameSearchHandler() );
			handlers.Add( new GroupSearchHandler() );
			handlers.Add( new HostSearchHandler() );
			handlers.Add( new DescriptionSearchHandler() );
			handlers.Add( new UserNameSearchHandler() );
			handlers.Add( new DomainSearchHandler() );
			handlers.Add( new UrlSearchHandler() );
			handlers.Add( new ConnectionTypeSearchHandler() );
			handlers.Add( new ConnectionSubTypeSearchHandler() );
			handlers.Add( new StatusSearchHandler() );
			handlers.Add( new StatusMessageSearchHandler() );
			handlers.Add( new CreatedBySearchHandler() );
			handlers.Add( new UpdatedBySearchHandler() );
			handlers.Add( new IdSearchHandler() );
			handlers.Add( new TemplateNameSearchHandler() );
			handlers.Add( new SecurityGroupSearchHandler() );
			handlers.Add( new ImageNameSearchHandler() );
			handlers.Add( new KeywordsSearchHandler() );
        }
		/// <summary>
		/// Returns a new array on each call, so callers cannot add or remove registered handlers.
		/// </summary>
		public static ISearchHandler[] Handlers
		{
			get
			{
				return handlers.ToArray();
			}
		}

		/// <summary>
		/// Sets the name and description on the caller's object and appends that same object. Names
		/// are not checked, so two saved searches can end up with the same name.
		/// </summary>
		public static void SaveSearch(SearchItemParameters parameters, string name, string description)
		{
			parameters.Name = name;
			parameters.Description = description;
			OptionManager.CurrentOption.SavedSearchItemParametersList.Add(parameters);
		}

		/// <summary>
		/// Looks up the entry by the old search's name, or by the new name when the old search has
		/// no name, and puts newParameters in its place. When nothing matches, the list is left
		/// unchanged and a new empty object is returned instead of newParameters.
		/// </summary>
		public static SearchItemParameters UpdateSearch(SearchItemParameters parameters, SearchItemParameters newParameters, string name, string description)
		{
			SearchUpdateContext context = new SearchUpdateContext();
			context.NewName = name;
			context.Parameters = parameters;
			Predicate<SearchItemParameters> match = (context.Parameters.Name == null) ? new Predicate<SearchItemParameters>(context.MatchesNewName) : new Predicate<SearchItemParameters>(context.MatchesCurrentName);
			List<SearchItemParameters> list = OptionManager.CurrentOption.SavedSearchItemParametersList;
			int index = list.FindIndex(match);
			if (index != -1) {
				newParameters.Name = context.NewName;
				newParameters.Description = description;
				list[index] = newParameters;
				return newParameters;
			}
			return new SearchItemParameters();
		}

		/// <summary>
		/// A null file name is ignored and nothing is written.
		/// </summary>
		public static void SaveSearchesToFile(string fileName, SearchItemParameters[] parameters)
		{
			if (fileName == null)
			{
				return;
			}
			ObjectSerializer.SerializeToFile(fileName, parameters);
		}

		/// <summary>
		/// Returns the first registered handler whose type equals the argument, or null when no
		/// handler is registered for that type.
		/// </summary>
		public static ISearchHandler FindHandler(SearchItemType searchItemType)
		{
			using (List<ISearchHandler>.Enumerator enumerator = SavedSearches.handlers.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ISearchHandler current = enumerator.Current;
					if (current.SearchItemType == searchItemType)
					{
						return current;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Any exception, including a failure to deserialize, is logged and shown as an error.
		/// Items merged before the failure stay in the list.
		/// </summary>
		public static void LoadSearches(string fileName)
		{
			try
			{
                Daldevel.RemoteDesktopManager.Business.SearchItemParameters[] array = ObjectSerializer.DeserializeFromFile(fileName, typeof(Daldevel.RemoteDesktopManager.Business.SearchItemParameters[])) as Daldevel.RemoteDesktopManager.Business.SearchItemParameters[];
				// A file that deserializes to something other than a SearchItemParameters array is
				// ignored without a message.
				if (array == null)
				{
					return;
				}
				// Holds the user's answer from one item to the next, so that an "all" choice skips
				// the prompt for later items.
				OverrideMessageAction overrideMessageAction = OverrideMessageAction.Yes;
				SearchItemParameters[] items = array;
				for (int i = 0; i < items.Length; i++)
				{
					SavedSearches.SearchItemContext context = new SavedSearches.SearchItemContext();
					context.Item = items[i];
					if (overrideMessageAction != OverrideMessageAction.YesToAll)
					{
						if (SavedSearches.SearchNameExists(context.Item.Name))
						{
							if (overrideMessageAction == OverrideMessageAction.NoToAll)
							{
								continue;
							}
							string text = string.Format(Messages.TheNameXAlreadyExistsDoYouWantToOverrideIt, context.Item.Name);
							switch (Diagnostics2.Dialogs.ShowMessage(ImageLoader.LoadImage(ImageKey.StatusWarningLarge), text, LabelSource.butNo, LabelSource.butYesToAll, LabelSource.butYes, string.Empty))
							{
							case System.Windows.Forms.DialogResult.Cancel:
								overrideMessageAction = OverrideMessageAction.Yes;
								break;
							case System.Windows.Forms.DialogResult.Yes:
								overrideMessageAction = OverrideMessageAction.No;
								break;
							case System.Windows.Forms.DialogResult.No:
								overrideMessageAction = OverrideMessageAction.YesToAll;
								break;
							}
							switch (overrideMessageAction)
							{
							case OverrideMessageAction.No:
								continue;
							case OverrideMessageAction.NoToAll:
								continue;
							case OverrideMessageAction.CancelAll:
								return;
							}
						}
					}
					// An item whose name already exists replaces the saved entry through
					// UpdateSearch. An item with a new name is appended as is.
					if (SavedSearches.SearchNameExists(context.Item.Name))
					{
						SavedSearches.UpdateSearch(OptionManager.CurrentOption.SavedSearchItemParametersList.Find(new Predicate<Daldevel.RemoteDesktopManager.Business.SearchItemParameters>(context.MatchesItem)), context.Item, context.Item.Name, context.Item.Description);
					}
					else
					{
						OptionManager.CurrentOption.SavedSearchItemParametersList.Add(context.Item);
					}
				}
			}
			catch (Exception exception)
			{
				Logger.LogException(exception);
				Diagnostics2.Dialogs.LogError(Messages.UnableToLoadTheData, false);
			}
		}

		/// <summary>
		/// Uses string ==, so the comparison is ordinal and case-sensitive. A null name matches a
		/// saved entry whose Name is null.
		/// </summary>
		public static bool SearchNameExists(string name)
		{
			SearchItemParameters[] savedSearchItemParametersArray = OptionManager.CurrentOption.SavedSearchItemParametersArray;
			foreach (SearchItemParameters searchItemParameters in savedSearchItemParametersArray)
			{
				if (searchItemParameters.Name == name)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// For each cached connection, its children are tested before the connection itself unless
		/// the mode is IncludeParentConnection. A matching child is therefore listed before its
		/// parent, and in that mode children are never tested.
		/// </summary>
		public static Connection[] GetMatchingConnections(SearchItemParameters searchParameters)
		{
			List<Connection> result = new List<Connection>();
            foreach ( var connection in Diagnostics2.ConnectionCache.Connections ) {
                if ( searchParameters.SubConnectionMode != SearchItemSubConnectionMode.IncludeParentConnection ) {
                    foreach ( var child in connection.Children ) {
                        if ( MatchesSearch( child, searchParameters ) ) {
                            result.Add( child );
                        }
                    }
                }
                if ( MatchesSearch( connection, searchParameters ) ) {
                    result.Add( connection );
                }
            }
			return result.ToArray();
		}

		/// <summary>
		/// The criteria are combined with AND: with three criteria where the second fails, the
		/// result is false and the third is not checked. A search with no criteria matches nothing.
		/// </summary>
		private static bool MatchesSearch(Connection connection, SearchItemParameters searchParameters)
		{
            if ( !searchParameters.Data.Any() ) {
                return false;
            }

            foreach ( var data in searchParameters.Data ) {
                if ( !data.Matches( connection ) ) {
                    return false;
                }
            }
            return true;
		}

        /// <summary>
        /// Carries the names that the predicates in UpdateSearch compare against, because a
        /// Predicate takes only the candidate.
        /// </summary>
        private sealed class SearchUpdateContext
        {
            public string NewName;
            public Daldevel.RemoteDesktopManager.Business.SearchItemParameters Parameters;
            public SearchUpdateContext()
            {
            }
            internal bool MatchesNewName(Daldevel.RemoteDesktopManager.Business.SearchItemParameters searchParameters)
            {
                return searchParameters != null && searchParameters.Name == NewName;
            }
            internal bool MatchesCurrentName(Daldevel.RemoteDesktopManager.Business.SearchItemParameters searchParameters)
            {
                return searchParameters != null && searchParameters.Name == Parameters.Name;
            }
        }

        /// <summary>
        /// Holds the item being imported, so that MatchesItem can find the saved entry with the
        /// same name.
        /// </summary>
        private sealed class SearchItemContext
        {
            public Daldevel.RemoteDesktopManager.Business.SearchItemParameters Item;
            public SearchItemContext()
            {
            }
            internal bool MatchesItem(Daldevel.RemoteDesktopManager.Business.SearchItemParameters candidate)
            {
                return candidate != null && candidate.Name == Item.Name;
            }
        }
	}
}
