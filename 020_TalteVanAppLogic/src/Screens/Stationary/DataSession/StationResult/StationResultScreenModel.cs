/*
 * Declares the read-only text fields a station result screen shows: mean velocity, depth,
 * discharge, width and location of the station, plus total discharge and percent discharge.
 */
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.AppLogic.Screens.Stationary.DataSession.StationResult
{
    public partial class StationResultScreenModel : ScreenModelBase
    {
        public MeasurementValueTextField StationMeanVelocity { get; }

        public MeasurementValueTextField StationDepth { get; }

        public MeasurementValueTextField StationDischarge { get; }

        public MeasurementValueTextField TotalDischarge { get; }

        public MeasurementValueTextField PercentDischarge { get; }

        public MeasurementValueTextField Location { get; }

        public MeasurementValueTextField StationWidth { get; }
    }
}
