/*
 * Static helpers for the WPF layer: pumping the dispatcher, building character sets, saving a
 * device configuration through a file dialog, picking readable text colors, and display settings
 * for a unit that may be null.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Units;
using Talrarel.Globals;
using Talrarel.Globals.Localization;

namespace Talrarel.UI
{
	public static class UiUtilities
	{
		public static void DoEvents()
		{
			// Pushes a nested frame and queues a Background-priority callback that ends it, so
			// queued work of higher priority, such as rendering and input, runs before this
			// returns.
			var frame = new DispatcherFrame();
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.SendOrPostCallback(arg => ((DispatcherFrame)arg).Continue = false), frame);
			Dispatcher.PushFrame(frame);
		}

		public static string GetAsciiCharacters(bool includeSmallLetters, bool includeCapitalLetters,
			bool includeNumbers, bool includeSpace, bool includeUnderscore)
		{
			// Characters are appended in the order a–z, A–Z, 0–9, space, underscore; with all
			// flags set the result has 64 characters.
			var result = "";

			if (includeSmallLetters)
			{
				for (char ch = 'a'; ch <= 'z'; ++ch)
				{
					result += ch;
				}
			}

			if (includeCapitalLetters)
			{
				for (char ch = 'A'; ch <= 'Z'; ++ch)
				{
					result += ch;
				}
			}

			if (includeNumbers)
			{
				for (char ch = '0'; ch <= '9'; ++ch)
				{
					result += ch;
				}
			}

			if (includeSpace)
			{
				result += " ";
			}

			if (includeUnderscore)
			{
				result += "_";
			}

			return result;
		}

		public static bool SaveDeviceConfiguration(Window parent, DeviceConfiguration deviceConfiguration)
		{
			try
			{
				var dlg = new SaveFileDialog
				{
					Filter = Lang.Common_SystemConfigurationFile + " (*.taltevan_system_config)|*.taltevan_system_config",
				};

				// Returns false when the user cancels the file dialog, without saving anything.
				if (dlg.ShowDialog(parent) != true)
				{
					return false;
				}

				deviceConfiguration.SaveToFile(dlg.FileName);
			}
			catch (Exception ex)
			{
				// Exceptions the common handler recognises give false, like a cancel; any other
				// exception is rethrown.
				if (GlobalUtilities.HandleCommonExceptionTypes(parent, ex))
				{
					return false;
				}
				throw;
			}
			return true;
		}

		/// <summary> Gets black or white color based on redability of the background color. </summary>
		public static Color GetForegroundColor(Color backgroundColor)
		{
			// Weighted brightness; the weights sum to 1, so the result stays within 0–255. Pure
			// red gives about 125, so white text is used, and pure green gives about 212, so
			// black.
			var luminance2 = (byte)Math.Sqrt(
				backgroundColor.R * backgroundColor.R * .241 +
				backgroundColor.G * backgroundColor.G * .691 +
				backgroundColor.B * backgroundColor.B * .068);

			if (luminance2 <= 130)
			{
				return Colors.White;
			}
			return Colors.Black;
		}

		public static string GetDisplayStringFormat(this IUnitOfMeasurement unitOfMeasurement)
		{
			// A null unit falls back to three decimals ("F3"); a unit with two display decimals
			// gives "F2".
			return "F" + (unitOfMeasurement == null ? "3" : unitOfMeasurement.DisplayDecimalPlaces.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
		}

		public static double GetDisplayMinimumGraphSpan(this IUnitOfMeasurement unitOfMeasurement)
		{
			return unitOfMeasurement == null ? 0.1 : unitOfMeasurement.DisplayMinimumGraphSpan;
		}
	}
}
