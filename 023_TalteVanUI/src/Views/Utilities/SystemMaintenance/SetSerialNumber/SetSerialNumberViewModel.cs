/*
 * Backs a screen for entering the handheld's serial number, starting from the stored value.
 * ValidateInput uppercases and validates the entry and can then persist it. Saving writes a single
 * SerialNumber line into a settings file on the flash disk and then asks FrameworkSettings to
 * refresh the handheld info.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.Framework;

using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.FormsX;
using TalteVan.UI.Validation;



namespace TalteVan.UI.Views.Utilities.SystemMaintenance.SetSerialNumber
{
	public class SetSerialNumberViewModel : ModelBase
	{
		private string _serialNumber;

		public SetSerialNumberViewModel()
		{
			// default to 'FT2H' when no serial number has been set
			string sn = FrameworkSettings.GetHandheldInfo().SerialNumber;
			_serialNumber = (sn == "serial_not_set") ? "FT2H" : sn;
		}

		public string SerialNumber
		{
			get { return _serialNumber; }
			set { SetProperty(ref _serialNumber, value, "SerialNumber"); }
		}

		public IValidationResult ValidateInput(bool saveIfValid)
		{
			// Input is uppercased before validation, so lowercase letters are accepted and stored
			// in uppercase.
			var result = SetSerialNumberValidation.SerialNumber.Validate(GlobalUtilities.ToUpperInvariant(_serialNumber));

			if (!result.IsValid)
			{
				return result;
			}

			// After the validator passes, only digits, A–Z, '_' and '-' are allowed: "FT2H-01"
			// passes, while "FT2H 01" fails on the space.
			if (result.Value.Any(c => c != '_' && c != '-' && (c < '0' || c > '9') && (c < 'A' || c > 'Z')))
			{
				return new ValidationResult<string>(SetSerialNumberValidation.SerialNumber, false, false, result.Value, @"Invalid serial number");
			}

			// With saveIfValid false the call only validates and returns null on success without
			// writing the file.
			if (saveIfValid)
			{
				var path = Path.Combine(GlobalPaths.FlashDiskPath, "FT_FactorySettings.dat");
				GlobalUtilities.CreateFolderForFileIfNeeded(path);
				GlobalUtilities.FileWriteAllText(path, "SerialNumber:" + result.Value + "\r\n");
				FrameworkSettings.UpdateHandheldInfo(AppSettings.GetSettings);
			}
			
			return null; // no error, no UI error
		}	
	}
}
