/*
 * Decides once, in the constructor, which sections of a moving-boat measurement display are shown.
 * A real-time measurement reveals sections step by step as its current step rises. Otherwise every
 * section shows, except edges, which show only for transect-type measurements.
 */
using TalteVan.Framework.Data.SessionStorage;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData {
    public class DisplayDataVisibility {
        public DisplayDataVisibility(MovingBoatAdcpMeasurementModel measurement) {
            IsTransectSetupVisible = true;

            if (measurement.IsRealTime) {
                // For example, at step 2 samples show, and edges show for a transect, but
                // navigation, transect and time series stay hidden until step 3.
                IsSamplesSectionVisible =       measurement.RealTimeCurrentStep > 0;
                IsEdgesSectionVisible =         measurement.AdcpMeasurementType == AdcpMeasurementType.Transect
                                                && (int)measurement.RealTimeCurrentStep > 1;
                IsNavigationSectionVisible =    (int)measurement.RealTimeCurrentStep > 2;
                IsTransectSectionVisible =      (int)measurement.RealTimeCurrentStep > 2;
                IsTimeSeriesSectionVisible =    (int)measurement.RealTimeCurrentStep > 2;
            }
            else {
                IsSamplesSectionVisible =       true;
                IsEdgesSectionVisible =         measurement.AdcpMeasurementType == AdcpMeasurementType.Transect;
                IsNavigationSectionVisible =    true;
                IsTransectSectionVisible =      true;
                IsTimeSeriesSectionVisible =    true;
            }
        }

        /// <summary>
        /// Get-only, so a changed measurement step requires a new instance.
        /// </summary>
        public bool IsTransectSetupVisible { get; }
        public bool IsSamplesSectionVisible { get; }
        public bool IsEdgesSectionVisible { get; }
        public bool IsNavigationSectionVisible { get; }
        public bool IsTransectSectionVisible { get; }
        public bool IsTimeSeriesSectionVisible { get; }
    }
}
