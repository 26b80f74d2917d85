/*
 * Edits the quality control thresholds of a data collection configuration as text. The constructor
 * formats each stored base-unit value into display text with its validator from
 * QualityControlSettingsValidation. The setters only store the text and raise change notification.
 * ValidateInput is where the text gets checked and, on request, written back to the configuration.
 */
using TalteVan.Framework.Configuration;
using TalteVan.Units;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollectionConfiguration.QualityControlSettings
{
    public class QualityControlSettingsViewModel : ModelBase
    {
        /// <summary>
        /// This configuration object is changed in place when ValidateInput saves.
        /// </summary>
        private readonly TalteVan.Framework.Configuration.DataCollectionConfiguration _configuration;

        private string _snrThreshold;

        private string _stdErrorThreshold;

        private string _spikeThreshold;

        private string _velocityAngleForWarning;

        private string _tiltAngleForWarning;

        /// <summary>
        /// Each threshold is read from the configuration and formatted in its display unit, ready
        /// for editing.
        /// </summary>
        public QualityControlSettingsViewModel(TalteVan.Framework.Configuration.DataCollectionConfiguration configuration)
        {
            _configuration = configuration;
            _snrThreshold = QualityControlSettingsValidation.SnrThreshold.ConvertToDisplayUnitAndFormat(_configuration.QualityControl.SnrThreshold);
            _stdErrorThreshold = QualityControlSettingsValidation.StdErrorThreshold.ConvertToDisplayUnitAndFormat(_configuration.QualityControl.StdErrorThreshold);
            _spikeThreshold = QualityControlSettingsValidation.SpikeThreshold.ConvertToDisplayUnitAndFormat(_configuration.QualityControl.SpikeThreshold);
            _velocityAngleForWarning = QualityControlSettingsValidation.VelocityAngleForWarning.ConvertToDisplayUnitAndFormat(_configuration.QualityControl.VelocityAngleForWarning);
            _tiltAngleForWarning = QualityControlSettingsValidation.TiltAngleForWarning.ConvertToDisplayUnitAndFormat(_configuration.QualityControl.TiltAngleForWarning);
        }

        public string SnrThreshold
        {
            get { return _snrThreshold; }
            set { SetProperty(ref _snrThreshold, value); }
        }

        public string StdErrorThreshold
        {
            get { return _stdErrorThreshold; }
            set { SetProperty(ref _stdErrorThreshold, value); }
        }

        public string SpikeThreshold
        {
            get { return _spikeThreshold; }
            set { SetProperty(ref _spikeThreshold, value); }
        }

        public string VelocityAngleForWarning
        {
            get { return _velocityAngleForWarning; }
            set { SetProperty(ref _velocityAngleForWarning, value); }
        }

        public string TiltAngleForWarning
        {
            get { return _tiltAngleForWarning; }
            set { SetProperty(ref _tiltAngleForWarning, value); }
        }

        /// <summary>
        /// Validates the five fields in a fixed order and returns the first failed result, so only
        /// one error shows at a time. It returns null when all five pass. Passing saveIfValid as
        /// false checks the input without changing the configuration.
        /// </summary>
        public IValidationResult ValidateInput(bool saveIfValid)
        {
            var snrThreshold = QualityControlSettingsValidation.SnrThreshold.Validate(_snrThreshold);

            if (!snrThreshold.IsValid)
            {
                return snrThreshold;
            }

            var stdErrorThreshold = QualityControlSettingsValidation.StdErrorThreshold.Validate(_stdErrorThreshold);

            if (!stdErrorThreshold.IsValid)
            {
                return stdErrorThreshold;
            }

            var spikeThreshold = QualityControlSettingsValidation.SpikeThreshold.Validate(_spikeThreshold);

            if (!spikeThreshold.IsValid)
            {
                return spikeThreshold;
            }

            var velocityAngleForWarning = QualityControlSettingsValidation.VelocityAngleForWarning.Validate(_velocityAngleForWarning);

            if (!velocityAngleForWarning.IsValid)
            {
                return velocityAngleForWarning;
            }

            var tiltAngleForWarning = QualityControlSettingsValidation.TiltAngleForWarning.Validate(_tiltAngleForWarning);

            if (!tiltAngleForWarning.IsValid)
            {
                return tiltAngleForWarning;
            }

            // The write-back happens only after all five pass, so the configuration is never left
            // partly updated. The values written are in base units.
            if (saveIfValid)
            {
                _configuration.QualityControl.SnrThreshold = snrThreshold.Value;

                _configuration.QualityControl.StdErrorThreshold = stdErrorThreshold.Value;

                _configuration.QualityControl.SpikeThreshold = spikeThreshold.Value;

                _configuration.QualityControl.VelocityAngleForWarning = velocityAngleForWarning.Value;

                _configuration.QualityControl.TiltAngleForWarning = tiltAngleForWarning.Value;
            }

            // Null is the signal that every field was valid.
            return null;
        }
    }
}
