/*
 * Holds editable copies of a data file's site number, site name, operator and comment, plus its
 * discharge equation in discharge mode. The constructor copies these from the file, and the
 * property setters change only the copies. ValidateInput checks the four text fields in order and
 * returns the first failing result. When all of them pass and saveIfValid is true, it writes the
 * validated values back to the file and returns null. Writing the file to disk is left to the
 * caller.
 */
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Validation;
using TalteVan.UI.Views.Utilities;
using static TalteVan.Units.Measurements;

namespace TalteVan.UI.Views.DataCollectionConfiguration.DataFileProperties
{
    public class DataFilePropertiesViewModel : ModelBase
    {
        private readonly DataFile _dataFile;
        private string _siteNumber;
        private string _siteName;
        private string _operator;
        private DischargeEquation _dischargeModeDischargeEquation;
        private string _comment;
        private readonly DataFilePropertiesViewMode _mode;

        public DataFilePropertiesViewModel(DataFilePropertiesViewMode mode, DataFile dataFile)
        {
            _mode = mode;
            _dataFile = dataFile;
            _siteNumber = _dataFile.Properties.SiteNumber;
            _siteName = _dataFile.Properties.SiteName;
            _operator = _dataFile.Properties.Operator;
            // Outside discharge mode the equation is not read, so the field keeps its default
            // value.
            if (_dataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge)
            {
                _dischargeModeDischargeEquation = _dataFile.Configuration.Discharge.DischargeEquation;
            }

            _comment = _dataFile.Properties.Comment;
        }

        public string SiteNumber { get => _siteNumber; set => SetProperty(ref _siteNumber, value); }

        public string SiteName { get => _siteName; set => SetProperty(ref _siteName, value); }

        public string Operator { get => _operator; set => SetProperty(ref _operator, value); }

        public DischargeEquation DischargeModeDischargeEquation { get => _dischargeModeDischargeEquation; set => SetProperty(ref _dischargeModeDischargeEquation, value); }

        public string Comment { get => _comment; set => SetProperty(ref _comment, value); }

        /// <summary>
        /// Returns null whenever all fields pass, whether or not saving was requested, so a null
        /// result means the input is valid. The discharge equation is not validated.
        /// </summary>
        public IValidationResult ValidateInput(bool saveIfValid)
        {
            var siteNumberResult = DataFilePropertiesValidation.SiteNumber.Validate(_siteNumber);
            if (!siteNumberResult.IsValid)
            {
                return (siteNumberResult);
            }

            var siteNameResult = DataFilePropertiesValidation.SiteName.Validate(_siteName);
            if (!siteNameResult.IsValid)
            {
                return (siteNameResult);
            }

            var operatorResult = DataFilePropertiesValidation.Operator.Validate(_operator);
            if (!operatorResult.IsValid)
            {
                return (operatorResult);
            }

            var commentResult = DataFilePropertiesValidation.Comment.Validate(_comment);
            if (!commentResult.IsValid)
            {
                return (commentResult);
            }

            if (saveIfValid)
            {
                // Each rule's Value is stored rather than the raw field, so what gets saved is
                // whatever the rule produced.
                _dataFile.Properties.SiteNumber = siteNumberResult.Value;
                _dataFile.Properties.SiteName = siteNameResult.Value;
                _dataFile.Properties.Operator = operatorResult.Value;
                if (_dataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge)
                {
                    _dataFile.Configuration.Discharge.DischargeEquation = _dischargeModeDischargeEquation;
                    // Radar FPA forces the radar appendix uncertainty. Switching to another
                    // equation resets RadarAppendix to Standard, while any other uncertainty
                    // setting is kept.
                    if (_dischargeModeDischargeEquation == DischargeEquation.RadarFpa)
                    {
                        _dataFile.Configuration.Discharge.DischargeUncertainty = DischargeUncertainty.RadarAppendix;
                    }
                    else if (_dischargeModeDischargeEquation != DischargeEquation.RadarFpa && _dataFile.Configuration.Discharge.DischargeUncertainty == DischargeUncertainty.RadarAppendix)
                    {
                        _dataFile.Configuration.Discharge.DischargeUncertainty = DischargeUncertainty.Standard;
                    }
                }

                _dataFile.Properties.Comment = commentResult.Value;
                // Datafile saving happens outside of this view
            }

            return (null);
        }
    }
}
