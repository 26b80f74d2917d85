using System;
using TalteVan.Framework.Configuration;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// Checks a configuration against the limits the handheld's settings screens accept
    /// (TalteVan.UI.Views.DataCollectionConfiguration's validations), so a file made on the desktop
    /// holds only settings the handheld could have made. Unset temperature and sound speed (NaN)
    /// pass: the probe then measures or computes them.
    /// </summary>
    public static class FilesViewTabHelper
    {
        public static bool CheckDataCollectionConfiguration(DataCollectionConfiguration configuration)
        {
            return IsIn(configuration.AveragingTime.TotalSeconds, 10, 1000) &&
                   IsIn(configuration.Salinity, 0, 42) &&
                   (double.IsNaN(configuration.Temperature) || IsIn(configuration.Temperature, -5, 50)) &&
                   (double.IsNaN(configuration.SoundSpeed) || IsIn(configuration.SoundSpeed, 1400, 1580)) &&
                   IsIn(configuration.MountingCorrection, -0.05, 0.05);
        }

        public static bool CheckQualityControlSettings(DataCollectionConfiguration configuration)
        {
            var qualityControl = configuration.QualityControl;
            return IsIn(qualityControl.SnrThreshold, 0, 50) &&
                   IsIn(qualityControl.StdErrorThreshold, 0.01, 0.25) &&
                   IsIn(qualityControl.SpikeThreshold, 0, 0.5) &&
                   IsIn(qualityControl.VelocityAngleForWarning, 0.1, 90) &&
                   IsIn(qualityControl.TiltAngleForWarning, 1, 5);
        }

        public static bool CheckStationWarningSettings(DataCollectionConfiguration configuration)
        {
            var discharge = configuration.Discharge;
            return IsIn(discharge.MaxStationDischargeForCaution, 0.0001, 1) &&
                   IsIn(discharge.MaxStationDischargeForWarning, 0.0001, 1) &&
                   IsIn(discharge.MaxDepthChangeForWarning, 0.0001, 2) &&
                   IsIn(discharge.MaxSpacingChangeForWarning, 0.0001, 2);
        }

        private static bool IsIn(double value, double min, double max)
        {
            return value >= min && value <= max;
        }
    }
}
