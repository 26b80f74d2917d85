/*
 * Installs the application from a source folder. It wipes and recopies the factory installation
 * folder, verifies the copy, writes an autorun entry for the loader and replaces the fonts folder
 * when the source has one. Outside board-test installs it then formats the storage card and
 * soft-resets, which exits the application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using TalteVan.Globals;


namespace TalteVan.Loader
{
	public static class Installer
	{
		#region Copy Application
		
		public static void PerformInitialInstallation(String sourceFolder)
		{
			PerformInitialInstallation(sourceFolder, false);
		}
		
		/// <summary>
		/// Board-test installs count as already in place. Otherwise the running loader's CodeBase
		/// is compared with its expected path under the pending replacement folder, and the result
		/// decides whether the warning and result messages are shown.
		/// </summary>
		public static void PerformInitialInstallation(String sourceFolder, Boolean boardTestInstall)
		{
			// Verify all files are present
			GlobalUtilities.VerifyInstallation(sourceFolder);

			// Final check if running in our final location(s)
			var isRunningInCorrectFolder =
				boardTestInstall ||
					LoaderUtilities.ArePathsEqual(
					Assembly.GetExecutingAssembly().GetName().CodeBase,
					GlobalUtilities.PathCombine(GlobalPaths.PendingFactoryInstallationReplacementFolder, Path.GetFileName(GlobalPaths.FactoryLoaderInstallationFolder), "TalteVan.Loader.exe"));

			// Confirm
			if(isRunningInCorrectFolder == false)
			{
				// Only informs the user; installation continues once it is dismissed.
				MessageBox.Show("FlowTracker Setup.\r\n\r\nSD card will be formatted and all data will be lost.");
			}

			// Delete installation folder
			if(Directory.Exists(GlobalPaths.FactoryInstallationFolder))
			{
				Directory.Delete(GlobalPaths.FactoryInstallationFolder, true);
			}

			// Install
			CopyAll(sourceFolder, GlobalPaths.FactoryInstallationFolder);

			// Final installer check
			GlobalUtilities.VerifyInstallation(GlobalPaths.FactoryInstallationFolder);
			
			//create autorun.exe
			GlobalUtilities.CreateAutorunFile(Path.Combine(GlobalPaths.FactoryLoaderInstallationFolder, "TalteVan.Loader.exe"));

			// Fonts folder (optional)
			var sourceFontFolder = Path.GetDirectoryName(sourceFolder);
			// Fonts come from a sibling of the source folder: a source of Setup\App is searched
			// for Setup\Fonts.
			if(sourceFontFolder != null)
			{
				sourceFontFolder = Path.Combine(sourceFontFolder, "Fonts");
				if(Directory.Exists(sourceFontFolder))
				{
					if(Directory.Exists(GlobalPaths.FontsFolder))
					{
						Directory.Delete(GlobalPaths.FontsFolder, true);
					}

					CopyAll(sourceFontFolder, GlobalPaths.FontsFolder);
				}
			}

			if(boardTestInstall == false)
			{
				var formatResponse = GlobalHardwareControl.FormatStorageDrive();
	
				if(isRunningInCorrectFolder == false)
				{					
					if(formatResponse != null)
					{
						MessageBox.Show(formatResponse);
					}
					else
					{
						GlobalHardwareControl.FlushDisks();
						MessageBox.Show("Application installed successfully...");
					}
				}
			
				// Runs whether or not formatting succeeded, and SoftReset ends by exiting the
				// application.
				GlobalHardwareControl.SoftReset("Restarting");
			}
		}

		/// <summary>
		/// Copies breadth-first using a queue. File.Copy does not overwrite, so the destination
		/// must start empty, which both callers ensure by deleting it first.
		/// </summary>
		private static void CopyAll(String sourceFolder, String destinationFolder)
		{
			var queue = new Queue<String>(64);
			queue.Enqueue(sourceFolder);

			while(queue.Any())
			{
				var folder = queue.Dequeue();

				// Copy files
				foreach(var sourceFile in Directory.GetFiles(folder))
				{
					// Rebuilds the path relative to the source root under the destination. The +1
					// skips the separator after the root, so Root\x\y.dll becomes x\y.dll.
					var destinationFile = Path.Combine(destinationFolder, Path.GetFullPath(sourceFile).Substring(Path.GetFullPath(sourceFolder).Length + 1));
					GlobalUtilities.CreateFolderForFileIfNeeded(destinationFile);

					File.Copy(sourceFile, destinationFile);
				}

				// Process sub-folders
				foreach(var destinationFolder2 in Directory.GetDirectories(folder))
				{
					queue.Enqueue(destinationFolder2);
				}
			}
		}
		
		#endregion
	}
}
