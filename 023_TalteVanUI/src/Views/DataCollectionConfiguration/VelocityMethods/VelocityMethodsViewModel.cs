/*
 * Holds an editable copy of five velocity-method flags from a data collection configuration's
 * Discharge.VelocityMethods section. The constructor copies each flag into a field. The bound
 * properties change only those fields and raise change notifications through SetProperty. Nothing
 * reaches the configuration until ValidateInput is called with saveIfValid set to true.
 */
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollectionConfiguration.VelocityMethods
{
    public class VelocityMethodsViewModel : ModelBase
    {
        /// <summary>
        /// Shared configuration object; only ValidateInput writes to it, and only when asked to
        /// save.
        /// </summary>
        private readonly TalteVan.Framework.Configuration.DataCollectionConfiguration _configuration;
        private bool _pt2Pt6Pt8;
        private bool _kreps;
        private bool _fivePoint;
        private bool _sixPoint;
        /// <summary>
        /// Backs MultiPoint and maps to the configuration's VerticalVelocityCurve flag, the one
        /// flag whose name differs between view model and configuration.
        /// </summary>
        private bool _multiPoint;

        public VelocityMethodsViewModel(TalteVan.Framework.Configuration.DataCollectionConfiguration configuration)
        {
            _configuration = configuration;
            _pt2Pt6Pt8 = _configuration.Discharge.VelocityMethods.TwoTenthsSixTenthsEightTenths;
            _kreps = _configuration.Discharge.VelocityMethods.Kreps;
            _fivePoint = _configuration.Discharge.VelocityMethods.FivePoint;
            _sixPoint = _configuration.Discharge.VelocityMethods.SixPoint;
            _multiPoint = _configuration.Discharge.VelocityMethods.VerticalVelocityCurve;
        }

        public bool Pt2Pt6Pt8
        {
            get => _pt2Pt6Pt8;
            set => SetProperty(ref _pt2Pt6Pt8, value);
        }

        public bool Kreps
        {
            get => _kreps;
            set => SetProperty(ref _kreps, value);
        }

        public bool FivePoint
        {
            get => _fivePoint;
            set => SetProperty(ref _fivePoint, value);
        }

        public bool SixPoint
        {
            get => _sixPoint;
            set => SetProperty(ref _sixPoint, value);
        }

        public bool MultiPoint
        {
            get => _multiPoint;
            set => SetProperty(ref _multiPoint, value);
        }

        /// <summary>
        /// Writes all five fields back in one pass when saveIfValid is true; with false the edits
        /// stay unsaved. Either way it returns null, as no rule is checked here.
        /// </summary>
        public IValidationResult ValidateInput(bool saveIfValid)
        {
            if (saveIfValid)
            {
                _configuration.Discharge.VelocityMethods.TwoTenthsSixTenthsEightTenths = _pt2Pt6Pt8;
                _configuration.Discharge.VelocityMethods.Kreps = _kreps;
                _configuration.Discharge.VelocityMethods.FivePoint = _fivePoint;
                _configuration.Discharge.VelocityMethods.SixPoint = _sixPoint;
                _configuration.Discharge.VelocityMethods.VerticalVelocityCurve = _multiPoint;
            }
            return null;
        }
    }
}
