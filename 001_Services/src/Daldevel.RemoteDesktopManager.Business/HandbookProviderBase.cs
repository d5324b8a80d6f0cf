using System;
using System.Linq;
using App;
using Daldevel.RemoteDesktopManager.Business.Connections;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Store of the handbook pages of the entries of a data source. The defaults keep nothing.
	/// </summary>
	public abstract class HandbookProviderBase
	{
		/// <summary>
		/// Data source the store belongs to.
		/// </summary>
		public DataSourceBase Parent { get; set; }

		/// <summary>Whether the user may read the handbooks.</summary>
		public virtual bool CanReadHandbook => false;
		/// <summary>Whether the user may write the handbooks.</summary>
		public virtual bool CanWriteHandbook => false;
		/// <summary>Whether the pages may be edited.</summary>
		public virtual bool IsEditable => CanWriteHandbook;
		/// <summary>Whether the pages may be searched.</summary>
		public virtual bool IsSearchable => false;

		/// <summary>Pages of an entry.</summary>
		public virtual ConnectionHandbookPage[] GetPages(Connection connection)
		{
			return new ConnectionHandbookPage[0];
		}

		/// <summary>Pages with a name.</summary>
		public virtual ConnectionHandbookPage[] GetPagesByName(string name)
		{
			return new ConnectionHandbookPage[0];
		}

		/// <summary>Pages containing a text.</summary>
		public virtual ConnectionHandbookPage[] SearchPages(string text)
		{
			return new ConnectionHandbookPage[0];
		}

		/// <summary>History of the pages of an entry.</summary>
		public virtual ConnectionHandbookPageHistory[] GetPageHistory(Connection connection)
		{
			return new ConnectionHandbookPageHistory[0];
		}

		/// <summary>History of the pages of an entry.</summary>
		public virtual ConnectionHandbookPageHistory[] GetPageHistories(Connection connection)
		{
			return GetPageHistory(connection);
		}

		/// <summary>Checks a page before it is saved.</summary>
		public virtual void VerifyPage(ConnectionHandbookPage page)
		{
			if (page == null)
			{
				throw new ArgumentNullException(nameof(page));
			}
			if (string.IsNullOrEmpty(page.ID))
			{
				page.ID = Guid.NewGuid().ToString();
			}
		}

		/// <summary>Adds a page.</summary>
		public virtual void InsertPage(ConnectionHandbookPage page)
		{
			throw new NotSupportedException("The data source keeps no handbook.");
		}

		/// <summary>Changes a page.</summary>
		public virtual void UpdatePage(ConnectionHandbookPage page)
		{
			throw new NotSupportedException("The data source keeps no handbook.");
		}

		/// <summary>Adds or changes a page.</summary>
		public virtual void SavePage(ConnectionHandbookPage page)
		{
			VerifyPage(page);
			if (GetPagesByName(page.Name).Any(p => p.ID == page.ID))
			{
				UpdatePage(page);
			}
			else
			{
				InsertPage(page);
			}
		}

		/// <summary>Adds a copy of a page.</summary>
		public virtual void ClonePage(ConnectionHandbookPage page)
		{
			if (page == null)
			{
				return;
			}
			var copy = new ConnectionHandbookPage
			{
				ID = Guid.NewGuid().ToString(),
				ConnectionID = page.ConnectionID,
				Name = page.Name,
				Data = page.Data,
				SortPriority = page.SortPriority,
				Default = false,
				CreationDate = DateTime.UtcNow,
				CreationUsername = page.ModifiedUsername,
				CreationLoggedUsername = page.ModifiedLoggedUsername,
				ModifiedDate = DateTime.UtcNow,
				ModifiedUsername = page.ModifiedUsername,
				ModifiedLoggedUsername = page.ModifiedLoggedUsername
			};
			InsertPage(copy);
		}

		/// <summary>Deletes a page.</summary>
		public virtual void DeletePage(ConnectionHandbookPage page)
		{
		}

		/// <summary>Deletes a history record.</summary>
		public virtual void DeletePageHistory(ConnectionHandbookPageHistory history)
		{
		}

		/// <summary>Deletes a history record.</summary>
		public virtual void RemoveHistoryEntry(ConnectionHandbookPageHistory history)
		{
			DeletePageHistory(history);
		}
	}
}
