using System;

namespace App
{
	/// <summary>
	/// Marks the main view busy while the scope lasts.
	/// </summary>
	public sealed class BusyScope : IDisposable
	{
		private readonly bool wasBusy;

		/// <summary>Marks the main view busy.</summary>
		public BusyScope()
		{
			wasBusy = Diagnostics2.Dialogs.MainView.IsBusy;
			Diagnostics2.Dialogs.MainView.SetBusy(true);
		}

		/// <summary>Gives the main view back its state.</summary>
		public void Dispose()
		{
			Diagnostics2.Dialogs.MainView.SetBusy(wasBusy);
		}
	}
}
