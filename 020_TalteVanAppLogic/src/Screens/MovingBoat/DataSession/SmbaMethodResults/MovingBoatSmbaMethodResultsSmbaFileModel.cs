/*
 * One SMBA result row: fixed statistics computed by the calculator, plus an IsIncluded flag that
 * the results model watches through PropertyChanged. That flag decides whether the row counts
 * toward warnings, chart visibility and the averaged correction.
 */
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.SmbaMethodResults
{
    public class MovingBoatSmbaMethodResultsSmbaFileModel : ModelBase
    {
        private bool _isIncluded;
        public MovingBoatSmbaMethodResultsSmbaFileModel(
            string measurementId, 
            double distanceMovedUpstream, 
            double durationOfTest,
            double meanMovingBedVelocity,
            double meanNearBedVelocity,
            double meanWaterVelocity,
            double meanRangeFromTransducer,
            double potentialError)
        {
            MeasurementId = measurementId;
            DistanceMovedUpstream = distanceMovedUpstream;
            DurationOfTest = durationOfTest;
            MeanMovingBedVelocity = meanMovingBedVelocity;
            MeanNearBedVelocity = meanNearBedVelocity;
            MeanWaterVelocity = meanWaterVelocity;
            MeanRangeFromTransducer = meanRangeFromTransducer;
            PotentialError = potentialError;
            // Rows start included. The value is set before any handler is attached, so no change
            // notification reaches the results model here.
            IsIncluded = true;
        }

        public string MeasurementId { get; }
        public double DistanceMovedUpstream { get; }
        public double DurationOfTest { get; }
        public double MeanMovingBedVelocity { get; }
        public double MeanNearBedVelocity { get; }
        public double MeanWaterVelocity { get; }
        public double MeanRangeFromTransducer { get; }
        public double PotentialError { get; }

        public bool IsIncluded
        {
            get => _isIncluded;
            set => SetProperty(ref _isIncluded, value);
        }
    }
}
