/*
 * Holds one transect's measurement ID and a bindable IsIncluded flag that starts true; only
 * included transects receive the loop correction.
 */
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.LoopMethodResults
{
    public class MovingBoatLoopMethodResultsTransectFileModel : ModelBase
    {
        #region Private Fields

        private bool _isIncluded;

        #endregion Private Fields
        #region Constructors

        public MovingBoatLoopMethodResultsTransectFileModel(string measurementId)
        {
            MeasurementId = measurementId;
            IsIncluded = true;
        }

        #endregion Constructors
        #region Properties

        /// <summary>
        /// Compared with AdcpMeasurementId to pair this entry with its measurement.
        /// </summary>
        public string MeasurementId { get; }

        public bool IsIncluded
        {
            get => _isIncluded;
            set => SetProperty(ref _isIncluded, value);
        }
        #endregion Properties
    }
}
