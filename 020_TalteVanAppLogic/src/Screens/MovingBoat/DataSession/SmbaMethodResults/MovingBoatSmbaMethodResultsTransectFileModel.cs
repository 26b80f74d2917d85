/*
 * Transect row whose IsIncluded flag decides whether UpdateMovingBedCorrectionParameters writes a
 * correction onto that transect. Rows start included.
 */
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.SmbaMethodResults
{
    public class MovingBoatSmbaMethodResultsTransectFileModel : ModelBase
    {
        private bool _isIncluded;
        public MovingBoatSmbaMethodResultsTransectFileModel(string measurementId)
        {
            MeasurementId = measurementId;
            IsIncluded = true;
        }

        public string MeasurementId { get; }

        public bool IsIncluded
        {
            get => _isIncluded;
            set => SetProperty(ref _isIncluded, value);
        }
    }
}
