/*
 * Runs the loop moving-bed test for a moving-boat data session and exposes its figures, warning
 * text and verdict as bindable properties. The constructor splits the session's measurements into
 * loop files and transect files, selects the last loop and evaluates it. An evaluation loads that
 * loop's samples, makes sure its reference is bottom track and passes its RiverData to LoopMethod.
 * It then copies the results into properties. Next it builds warnings, which set an error flag
 * that decides the verdict. UpdateMovingBedCorrectionParameters later writes a loop correction
 * into each included transect's setup. It reads _loopMeasurement, so an evaluation must have run
 * first.
 */
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using TrackReference = TalteVan.Framework.Data.TrackReference;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.LoopMethodResults
{
    public class MovingBoatLoopMethodResultsModel : ModelBase
    {
        #region Private Members
        private double _dmg;
        private double _loopTime;
        private double _movingBedDirection;
        private double _flowDirection;
        private double _percentQError;
        private double _flowSpeed;
        private double _percentBadBottomTrack;
        private double _movingBedVelocity;
        /// <summary>
        /// These four results are used only to build warnings; a NaN in the first three is replaced
        /// by 0 there.
        /// </summary>
        private double _diffFlowDirection;
        private double _compassError;
        private double _uncertainty;
        private bool _btError;
        private string _loopMethodWarnings;
        private string _loopMethodResults;
        /// <summary>
        /// Holds the results of its last calculation; they are read back from its properties after
        /// each run.
        /// </summary>
        private readonly LoopMethod _loopMethod;
        private bool _loopCorrectionRecommended;
        private int _selectedLoopFileIndex;
        private readonly ObservableCollection<MovingBoatAdcpMeasurementModel> _loopMeasurements;
        private readonly MovingBoatDataSessionModel _dataSession;
        /// <summary>
        /// The loop last evaluated, which stays null until the first evaluation; its ID is written
        /// into each transect's correction.
        /// </summary>
        private MovingBoatAdcpMeasurementModel _loopMeasurement;

        #endregion Private Members
        #region Constructor

        public MovingBoatLoopMethodResultsModel(MovingBoatDataSessionModel dataSession)
        {
            _loopMethod = new LoopMethod();
            LoopMethodFiles = new ObservableCollection<string>();
            TransectFiles = new ObservableCollection<MovingBoatLoopMethodResultsTransectFileModel>();

            _dataSession = dataSession;
            // Filters in the same order that the loop below adds IDs to LoopMethodFiles, so one
            // index selects the same loop in both collections.
            _loopMeasurements = new ObservableCollection<MovingBoatAdcpMeasurementModel>(
                dataSession.AdcpMeasurements.Where(m => m.AdcpMeasurementType == AdcpMeasurementType.Loop));

            // Measurement types other than Transect and Loop are not listed.
            foreach (var measurement in dataSession.AdcpMeasurements)
            {
                switch (measurement.AdcpMeasurementType)
                {
                    case AdcpMeasurementType.Transect:
                        TransectFiles.Add(new MovingBoatLoopMethodResultsTransectFileModel(measurement.AdcpMeasurementId));
                        break;
                    case AdcpMeasurementType.Loop:
                        LoopMethodFiles.Add(measurement.AdcpMeasurementId);
                        break;
                }
            }

            // Defaults to the last loop file. With no loop files this is -1, and no evaluation
            // is run.
            SelectedLoopFileIndex = LoopMethodFiles.Count - 1;
            if (SelectedLoopFileIndex >= 0)
            {
                CreateLoopMethodStatisticalParametersAndWarnings();
            }
        }

        #endregion Constructor
        #region Properties

        public double Dmg
        {
            get { return _dmg; }
            set { SetProperty(ref _dmg, value); }
        }

        public double LoopTime
        {
            get { return _loopTime; }
            set { SetProperty(ref _loopTime, value); }
        }

        public double MovingBedDirection
        {
            get { return _movingBedDirection; }
            set { SetProperty(ref _movingBedDirection, value); }
        }

        public double FlowDirection
        {
            get { return _flowDirection; }
            set { SetProperty(ref _flowDirection, value); }
        }

        public double PercentQError
        {
            get { return _percentQError; }
            set { SetProperty(ref _percentQError, value); }
        }

        public double FlowSpeed
        {
            get { return _flowSpeed; }
            set { SetProperty(ref _flowSpeed, value); }
        }

        public double PercentBadBottomTrack
        {
            get { return _percentBadBottomTrack; }
            set { SetProperty(ref _percentBadBottomTrack, value); }
        }

        public double MovingBedVelocity
        {
            get { return _movingBedVelocity; }
            set { SetProperty(ref _movingBedVelocity, value); }
        }

        public string LoopMethodWarnings
        {
            get { return _loopMethodWarnings; }
            set { SetProperty(ref _loopMethodWarnings, value); }
        }

        public string LoopMethodResults
        {
            get { return _loopMethodResults; }
            set { SetProperty(ref _loopMethodResults, value); }
        }

        public bool LoopCorrectionRecommended
        {
            get { return _loopCorrectionRecommended; }
            set { SetProperty(ref _loopCorrectionRecommended, value); }
        }

        /// <summary>
        /// Setting this does not re-evaluate; call CreateLoopMethodStatisticalParametersAndWarnings
        /// afterwards.
        /// </summary>
        public int SelectedLoopFileIndex
        {
            get { return _selectedLoopFileIndex; }
            set { SetProperty(ref _selectedLoopFileIndex, value); }
        }

        public ObservableCollection<string> LoopMethodFiles { get; }
        public ObservableCollection<MovingBoatLoopMethodResultsTransectFileModel> TransectFiles { get; }

        public MovingBoatDataSessionModel DataSession
        {
            get { return _dataSession; }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Applies the evaluated loop to transects. It skips any transect that has no matching
        /// entry, has more than one matching entry, or is excluded. For the others it sets
        /// bottom-track reference and a loop correction. The setup is replaced only when the
        /// reference or the serialized correction differs. An unchanged transect therefore keeps
        /// its existing TransectSetup instance.
        /// </summary>
        public void UpdateMovingBedCorrectionParameters()
        {
            foreach (var measurement in _dataSession.AdcpMeasurements)
            {
                if (measurement.AdcpMeasurementType == AdcpMeasurementType.Transect)
                {
                    // Entries are matched by measurement ID.
                    var archTransectFiles = TransectFiles.Where(t => t.MeasurementId == measurement.AdcpMeasurementId).ToArray();
                    if (archTransectFiles.Length == 1 && archTransectFiles[0].IsIncluded)
                    {
                        if (!measurement.SamplesLoaded)
                        {
                            measurement.LoadSamples();
                        }

                        // The correction carries MovingBedVelocity, NaN as the second value and
                        // the evaluated loop's ID.
                        var movingBedCorrection = new MovingBedCorrection(MovingBedCorrectionType.Loop, MovingBedVelocity, Double.NaN,
                            new[] { _loopMeasurement.AdcpMeasurementId });

                        if (measurement.TransectSetup.SystemConfiguration.TrackReference != TrackReference.BottomTrack ||
                            measurement.TransectSetup.SystemConfiguration.MovingBedCorrection.Serialize().ToString() !=
                            movingBedCorrection.Serialize().ToString())
                        {
                            var newSystemConfiguration = measurement.TransectSetup.SystemConfiguration
                                                                    .CloneWithChanges(trackReference: TrackReference.BottomTrack,
                                                                        movingBedCorrection: movingBedCorrection);

                            measurement.TransectSetup = measurement.TransectSetup.CloneWithChanges(
                                systemConfiguration: newSystemConfiguration);
                        }
                    }
                }
            }
        }

        public void CreateLoopMethodStatisticalParametersAndWarnings()
        {
            // The index must lie in 0..count-1 of the loop list; the -1 used when no loops exist
            // must not reach here.
            _loopMeasurement = _loopMeasurements[SelectedLoopFileIndex];
            if (!_loopMeasurement.SamplesLoaded)
            {
                _loopMeasurement.LoadSamples();
            }

            // Calculate the moving bed velocity
            if (_loopMeasurement.TransectSetup.SystemConfiguration.TrackReference != TrackReference.BottomTrack)
            {
                var newSystemConfiguration = _loopMeasurement.TransectSetup.SystemConfiguration
                                                             .CloneWithChanges(trackReference: TrackReference.BottomTrack,
                                                                               movingBedCorrection: null);

                _loopMeasurement.TransectSetup = _loopMeasurement.TransectSetup.CloneWithChanges(
                    systemConfiguration: newSystemConfiguration);
            }
            var movingBoatSampleModels = _loopMeasurement.Samples;
            // Sample RiverData in sample order; the same array feeds both LoopMethod calls below.
            RiverData[] tempRiverData = new RiverData[movingBoatSampleModels.Count];

            for (int i = 0; i < movingBoatSampleModels.Count; i++)
            {
                tempRiverData[i] = movingBoatSampleModels[i].RiverData;
            }

            MovingBedVelocity = _loopMethod.GetMovingBedVelocity(tempRiverData);

            // Calculate the loop method parameters
            var riverUserSetup = MovingBoatCalculationsHelper.GetUserSetupFromTransectSetup(_loopMeasurement.TransectSetup);

            // Fills the LoopMethod properties read below with statistics computed from the loop's
            // samples and the setup derived from its transect setup.
            _loopMethod.CalculateMovingBedStatisticalParameters(tempRiverData, riverUserSetup);

            Dmg = _loopMethod.Dmg;
            LoopTime = _loopMethod.LoopTime;
            MovingBedDirection = _loopMethod.MbDir;
            FlowDirection = _loopMethod.FlowDir;
            PercentQError = _loopMethod.PercentQError;
            FlowSpeed = _loopMethod.FlowSpeed;
            PercentBadBottomTrack = _loopMethod.PercentBadBt;
            _diffFlowDirection = _loopMethod.DiffFlowDir;
            _compassError = _loopMethod.CompassError;
            _uncertainty = _loopMethod.Uncertainty;
            _btError = _loopMethod.BtError;

            // Create the loop method warnings
            CreateLoopMethodWarnings();
        }

        /// <summary>
        /// Builds warnings in a fixed order, each ending with a blank line. The warning on
        /// flow-direction difference always appears. Some checks only advise. Others also set
        /// loopError, which makes CreateLoopMethodResults declare the loop invalid.
        /// </summary>
        private void CreateLoopMethodWarnings()
        {
            var sb = new StringBuilder();

            // Stored back as 0, so the text shows 0.00 and the compass check below compares 0.
            if (Double.IsNaN(_diffFlowDirection))
            {
                _diffFlowDirection = 0;
            }

            // For example, a difference of 1.5 prints as "1.50 deg.".
            var tempString = Lang.LoopMethodResults_Warnings_DifferenceInFlowDirection + " " + _diffFlowDirection.ToString("F2") + " deg.";
            sb.Append(tempString);
            sb.AppendLine();
            sb.AppendLine();

            // A low flow speed adds advice only and does not set loopError.
            if (FlowSpeed < 0.25)
            {
                sb.Append(Lang.LoopMethodResults_Warnings_WaterVelocity);
                sb.AppendLine();
                sb.Append(Lang.LoopMethodResults_Warnings_ConsiderStationary);
                sb.AppendLine();
                sb.AppendLine();
            }

            // The value is treated as a fraction: 0.06 gives 6%, which is above 5 and adds only a
            // caution.
            if (PercentBadBottomTrack * 100 > 5)
            {
                sb.Append(Lang.LoopMethodResults_Warnings_PercentageBadBottomTrack);
                sb.Append(Lang.LoopMethodResults_Warnings_LoopAccuracy);
                sb.AppendLine();
                sb.AppendLine();
            }

            bool loopError = false;

            if (Double.IsNaN(_compassError))
            {
                _compassError = 0;
            }

            if (Double.IsNaN(_uncertainty))
            {
                _uncertainty = 0;
            }

            // All three conditions must hold. With a compass error of 6, a difference of 4 and an
            // uncertainty of 3.5, the check flags an error. An uncertainty of 4.5 instead
            // suppresses it.
            if (Math.Abs(_compassError) > 5 && Math.Abs(_diffFlowDirection) > 3 && Math.Abs(_diffFlowDirection) > _uncertainty)
            {
                sb.Append(Lang.LoopMethodResults_Warnings_DifferenceInFlowDirectionError);
                sb.AppendLine();
                sb.Append(Lang.LoopMethodResults_Warnings_RepeatLoop);
                sb.AppendLine();
                sb.AppendLine();
                loopError = true;
            }

            // A fraction above 0.20 is an error. For example, 0.25 adds both this error and the 5%
            // caution above.
            if (PercentBadBottomTrack * 100 > 20)
            {
                sb.Append(Lang.LoopMethodResults_Warnings_PercentInvalidBottomTrack);
                sb.AppendLine();
                sb.Append(Lang.LoopMethodResults_Warnings_LoopNotAccurate);
                sb.AppendLine();
                sb.AppendLine();
                loopError = true;
            }

            if (_btError)
            {
                sb.Append(Lang.LoopMethodResults_Warnings_ConsecutiveInvalidBottomTrack);
                sb.AppendLine();
                sb.Append(Lang.LoopMethodResults_Warnings_LoopNotAccurate);
                sb.AppendLine();
                sb.AppendLine();
                loopError = true;
            }

            // Flow and moving-bed directions are expected to be roughly opposite. The plain
            // difference, not wrapped at 360, must fall strictly between 135 and 225. For example,
            // flow 10 and bed 190 gives 180, which passes. Flow 10 and bed 100 gives 90. That
            // raises a closure error when the absolute velocity exceeds 0.012.
            if (!(Math.Abs(FlowDirection - MovingBedDirection) > 135 && Math.Abs(FlowDirection - MovingBedDirection) < 225))
            {
                if (Math.Abs(MovingBedVelocity) > .012)
                {
                    sb.Append(Lang.LoopMethodResults_Warnings_LoopClosureError);
                    sb.AppendLine();
                    sb.Append(Lang.LoopMethodResults_Warnings_UseStationaryTest);
                    sb.AppendLine();
                    sb.AppendLine();
                    loopError = true;
                }
            }

            LoopMethodWarnings = sb.ToString();

            // The verdict is rebuilt after each warning pass.
            CreateLoopMethodResults(loopError);
        }

        /// <summary>
        /// Chooses one verdict message. Any loop error outranks the velocity checks. Otherwise a
        /// signed velocity above the cutoff leads to a check on the discharge error. Only a
        /// discharge error above 1% recommends correction. For example, a velocity of 0.02 with
        /// PercentQError 0.015 gives 1.5%, so correction is recommended.
        /// </summary>
        private void CreateLoopMethodResults(bool loopErrors)
        {
            var sb = new StringBuilder();
            const double  cutoff = .012;

            // LoopCorrectionRecommended is reset for each evaluation, so it reflects only the
            // loop currently evaluated.
            LoopCorrectionRecommended = false;
            if (loopErrors)
            {
                sb.Append(Lang.LoopMethodResults_Results_LoopNotValid);
                sb.AppendLine();
                sb.Append(Lang.LoopMethodResults_Results_ConsiderSuggestions);
            }

            // This is when the moving bed velocity is > .012
            else if (MovingBedVelocity > cutoff)
            {
                // The same 1% test as the flag below picks the message, so the text and
                // LoopCorrectionRecommended always agree.
                sb.Append((PercentQError * 100) > 1
                              ? Lang.LoopMethodResults_Results_LoopIndicatesMovingBed
                              : Lang.LoopMethodResults_Results_MeanVelocity);

                if (PercentQError * 100 > 1)
                {
                    LoopCorrectionRecommended = true;
                }
            }

            // This is when the moving bed velocity is <= .012
            else
            {
                sb.Append(Lang.LoopMethodResults_Results_MbvCriteria);
            }

            LoopMethodResults = sb.ToString();
        }

        #endregion Methods
    }
}
