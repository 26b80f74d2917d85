/*
 * Screen model for the SMBA collection settings. It pre-fills two bounded integer fields from the
 * stored "SmbaDataCollectionSettings" bag and writes them back under the same key names once every
 * field validates. The keys read in the constructor and written in ValidateAndSaveInternal must
 * stay identical, or saved values will not load again.
 */
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals.Tools;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.SmbaDataCollection
{
    public class SmbaDataCollectionSettingsScreenModel : ScreenModelBase
    {
        public IntTextField NumberOfMeasurements { get; } = new IntTextField(Lang.SmbaDataCollectionSettings_NumberOfMeasurements, 1, 100);
        public IntTextField NumberOfSamplesPerMeasurement { get; } = new IntTextField(Lang.SmbaDataCollectionSettings_NumberOfSamplesPerMeasurement, minValue: 1, maxValue: 1000);

        public SmbaDataCollectionSettingsScreenModel() :
            base(Lang.Common_Add + " " + Lang.Common_SMBA)
        {
            // Missing keys fall back to 1 measurement and 300 samples. The fields themselves
            // accept only 1 to 100 and 1 to 1000.
            var settings = SettingsManager.LoadSettings("SmbaDataCollectionSettings");
            NumberOfMeasurements.SetNativeValue(settings.GetInt("NumberOfMeasurements", 1));
            NumberOfSamplesPerMeasurement.SetNativeValue(settings.GetInt("NumberOfSamplesPerMeasurement", 300));
        }

        protected override ValidationResult ValidateAndSaveInternal(bool save)
        {
            // Stops before anything is written when any field fails, so LastValidation.Value below
            // is only read after a successful validation.
            var result = ValidateInputFields();
            if (!result.IsSuccessful)
                return result;

            // A fresh bag holds only these two keys, and it replaces whatever was stored under the
            // settings name.
            var settings = new TalteVan.Globals.Persistence.PropertyBag();
            settings.SetInt("NumberOfMeasurements", NumberOfMeasurements.LastValidation.Value);
            settings.SetInt("NumberOfSamplesPerMeasurement", NumberOfSamplesPerMeasurement.LastValidation.Value);

            SettingsManager.SaveSettings("SmbaDataCollectionSettings", settings);

            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
