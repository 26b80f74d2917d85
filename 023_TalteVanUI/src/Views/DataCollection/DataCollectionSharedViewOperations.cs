using System;
using System.Globalization;
using TalteVan.Globals;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.Localization;

namespace TalteVan.UI.Views.DataCollection
{
	public static class DataCollectionSharedViewOperations
	{
		/// <summary>
		/// Moves the data file to completed while showing a percent popup; on failure it saves an
		/// assert report and shows the error.
		/// </summary>
		public static void CompleteDataFile()
		{
			try
			{
				// Disposing marks the end of the slow operation even if saving throws.
				using (var slow = new SlowOperation())
				{
					AppContext.Navigator.PushPopupView(new MessageBox("0%", Lang.HH_Other_PleaseWait));

					Action<int> progressUpdate = delegate(int progress)
					{
						// Re-creating the box each time we update progress ensures that window animations during
						// the whole save process don't conflict and cause the program to crash.
						AppContext.Navigator.PopView(false);
						AppContext.Navigator.PushPopupView(new MessageBox(progress.ToString(CultureInfo.InvariantCulture) + "%", Lang.HH_Other_PleaseWait), false);
						AppContext.Navigator.ForceRefresh();
					};

					AppContext.DataCollectionModel.DataFileMoveToCompleted(progressUpdate);
					// Ensures 100% is shown even if the move never reports it.
					progressUpdate(100);

					// Removes the progress popup, then the next pop returns to the data collection
					// page.
					AppContext.Navigator.RemoveInvisibleView(1); // We don't need a popup window for the saving progress anymore.
					AppContext.Navigator.PopView(); // Go back to the data collection page.
				}
			}
			catch (Exception ex)
			{
				GlobalUtilities.SaveAssertReport(ex);

				AppContext.Navigator.PushPopupView(new MessageBox(ex.GetCompactFrameworkDisplayInfo(), Lang.SS_Common_Error));
			}
		}
	}
}
