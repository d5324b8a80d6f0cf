using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// An action run over many entries at once (the batch actions menu): it says which entries it can run
	/// on, asks its settings once, then runs on each entry.
	/// </summary>
	public abstract class BatchActionBase
	{
		/// <summary>
		/// Small (16 x 16) icon of the menu item.
		/// </summary>
		public ImageResource SmallImage { get; protected set; }

		/// <summary>
		/// Large (32 x 32) icon of the menu item.
		/// </summary>
		public ImageResource LargeImage { get; protected set; }

		/// <summary>
		/// Menu group the action is listed under.
		/// </summary>
		public virtual BatchActionCategory Category
		{
			get { return BatchActionCategory.General; }
		}

		/// <summary>
		/// Text of the menu item.
		/// </summary>
		public abstract string MenuKey { get; }

		/// <summary>
		/// True when the action can run on <paramref name="connection"/>.
		/// </summary>
		public abstract bool CanRun(Connection connection, BatchActionContext context);

		/// <summary>
		/// Runs the action on <paramref name="connection"/>.
		/// </summary>
		public abstract BatchActionResult ExecuteAction(Connection connection, BatchActionContext context);

		/// <summary>
		/// Asks the settings of the action once for all <paramref name="connections"/>; null when cancelled.
		/// </summary>
		public virtual BatchActionContext CreateContext(Connection[] connections)
		{
			return new BatchActionContext();
		}

		/// <summary>
		/// Runs a command of the action on the main thread.
		/// </summary>
		public virtual void Dispatch(ActionCommand command)
		{
			Diagnostics2.Dialogs.RunCommand(command);
		}
	}
}
