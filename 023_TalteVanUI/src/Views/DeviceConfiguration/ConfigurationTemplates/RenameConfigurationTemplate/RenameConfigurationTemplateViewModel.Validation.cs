using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Validation;
using TalteVan.Units;

namespace TalteVan.UI.Views.DeviceConfiguration.ConfigurationTemplates.RenameConfigurationTemplate
{
	/// <summary>
	/// View model for renaming a configuration template
	/// </summary>
	public class RenameConfigurationTemplateViewModel : ModelBase
	{
		#region Private Fields
		/// <summary>
		/// The new name of the template
		/// </summary>
		private string _newName;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="templateType">The type of the template</param>
		/// <param name="originalName">The current name of the template</param>
		public RenameConfigurationTemplateViewModel(DataCollectionMode templateType, string originalName)
		{
			// The new name starts as the current name, so validating without editing fails with
			// the "value not changed" message.
			OriginalName = originalName;
			TemplateType = templateType;
			_newName = originalName;
			// The list is read once here; templates added or removed later are not seen by
			// ValidateInput.
			ExistingTemplates = ConfigurationTemplatesManager.GetExistingTemplates(TemplateType, true);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The type of the template
		/// </summary>
		public DataCollectionMode TemplateType { get; private set; }

		/// <summary>
		/// The new name of the template
		/// </summary>
		public string NewName
		{
			get { return _newName; }
			set { SetProperty(ref _newName, value, "NewName"); }
		}

		/// <summary>
		/// The current name of the template
		/// </summary>
		public string OriginalName { get; private set; }

		/// <summary>
		/// The names of the templates that already exist
		/// </summary>
		public IList<string> ExistingTemplates { get; private set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns null when the name is accepted (and saved, if asked); any other result carries
		/// the reason it was refused. With saveIfValid false it only checks, though it still loads
		/// the original template.
		/// </summary>
		public IValidationResult ValidateInput(bool saveIfValid)
		{
			var newName = RenameConfigurationTemplateValidation.NewName.Validate(_newName);
			if (!newName.IsValid)
			{
				return newName;
			}

			// A dot in the name is refused, presumably because the name becomes part of a file
			// name.
			if (newName.Value.Contains("."))
			{
				return new ValidationResult<string>(RenameConfigurationTemplateValidation.NewName, false, false, newName.Value, string.Format("{0} -> '.'", Lang.HH_Validation_InvalidValue));
			}

			// Comparison ignores case, so changing only the letter case counts as no change and is
			// refused.
			if (string.Equals(newName.Value, OriginalName, StringComparison.OrdinalIgnoreCase))
			{
				return new ValidationResult<string>(RenameConfigurationTemplateValidation.NewName, false, false, newName.Value, Lang.SS_Common_ValueNotChanged);
			}

			// Case-insensitive, matching the check above, so "Main" clashes with an existing
			// "main".
			if (ExistingTemplates.Any(et => string.Equals(et, newName.Value, StringComparison.OrdinalIgnoreCase)))
			{
				return new ValidationResult<string>(RenameConfigurationTemplateValidation.NewName, false, false, newName.Value, Lang.SS_Common_FileAlreadyExists);
			}

			DataFile dataFile;
			try
			{
				// The original is loaded before anything is written, so a read failure leaves both
				// names untouched.
				dataFile = ConfigurationTemplatesManager.Load(TemplateType, OriginalName);
			}
			catch(Exception ex)
			{
				// Only the exceptions GlobalUtilities treats as common become a read-error result;
				// anything else propagates.
				if (!GlobalUtilities.IsCommonException(ex))
				{
					throw;
				}

				return new ValidationResult<string>(RenameConfigurationTemplateValidation.NewName, false, false, newName.Value, Lang.SS_Common_FileReadError);
			}
			
			if (saveIfValid)
			{
				using (new SlowOperation())
				{
					// Save comes before delete so the template is never without a copy; if delete
					// fails, both names remain.
					ConfigurationTemplatesManager.Save(newName.Value, dataFile);
					ConfigurationTemplatesManager.DeleteTemplate(TemplateType, OriginalName);
				}
			}

			return null;
		}
		#endregion
	}
}
