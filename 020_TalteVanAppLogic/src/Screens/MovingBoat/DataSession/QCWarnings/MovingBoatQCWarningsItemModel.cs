using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.QCWarnings
{
    /// <summary>
    /// One row of the QC warnings list. Warnings about the whole measurement have no sample number.
    /// </summary>
    public class MovingBoatQCWarningsItemModel : ModelBase
    {
        private bool _isWarningVisible = true;

        public MovingBoatQCWarningsItemModel(int? sampleNumber, MovingBoatQCWarningsType qcWarningsType, MovingBoatQCWarningsLevel qcWarningsLevel,
            string message, bool invalidBottomTrackOrGps = false)
        {
            SampleNumber = sampleNumber;
            QCWarningsType = qcWarningsType;
            QCWarningsLevel = qcWarningsLevel;
            Message = message;
            InvalidBottomTrackOrGps = invalidBottomTrackOrGps;
        }

        public int? SampleNumber { get; }
        public MovingBoatQCWarningsType QCWarningsType { get; }
        public MovingBoatQCWarningsLevel QCWarningsLevel { get; }
        public string Message { get; }

        /// <summary>
        /// Set when the warning means the track reference (bottom track or GPS) was not usable.
        /// </summary>
        public bool InvalidBottomTrackOrGps { get; }

        public bool IsWarningVisible
        {
            get => _isWarningVisible;
            set => SetProperty(ref _isWarningVisible, value);
        }
    }
}
