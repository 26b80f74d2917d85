using System;
using System.Windows.Forms;
using TalteVan.BoardTest.Core;
using TalteVan.Globals;

namespace TalteVan.BoardTest
{
	/// <summary>
	/// Board tests and setup: the handheld serial number is confirmed first, then the check
	/// sequence runs. Started from the fixture's USB drive or by the firmware
	/// (RunBoardTestOnClose).
	/// </summary>
	internal static class Program
	{
		[MTAThread]
		private static void Main()
		{
			try
			{
				// As in the firmware's HardwareManager: a desktop has no board to set up.
				if (!GlobalConstants.IsRunningOnDesktop)
				{
					GlobalHardwareControl.Initialize();
				}
				Application.Run(new SetSerialView());
				Application.Run(new MainView());
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				GlobalHardwareControl.DeInitialize();
			}
		}
	}
}
