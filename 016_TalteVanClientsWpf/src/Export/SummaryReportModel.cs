/*
 * Builds the text and flags of a moving-boat summary report from one data session, all during
 * construction. The constructor stores the session and calls DisplayReport, which runs a fixed
 * sequence of sections, each writing bindable properties through SetProperty. Most sections take
 * their values from the first measurement enabled in the session summary. They then compare every
 * enabled measurement with it and mark a mismatch, either with an asterisk appended to the text or
 * with a separate asterisk flag. Exposure time, transect names, comments and supplemental data are
 * built by appending, so the sequence expects default null or zero values and one run per
 * instance.
 */
namespace TalteVan.Clients.Wpf.Export
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Framework;
    using Framework.Data;
    using Framework.Data.MovingBoat;
    using AppLogic.Screens.Shared.DataSession;
    using AppLogic.Screens.MovingBoat.DataSession;
    using AppLogic.Screens.MovingBoat.DataSession.SessionSummary;
    using AppLogic.Screens.Controls;
    using AppLogic.Screens.MovingBoat.DataSession.Parameters;
    using Localization;
    using Units;
    using Framework.UI.Mvvm;

    public class SummaryReportModel : ModelBase
    {
        #region Model parameters
        /// <summary>
        /// Settings compared across enabled measurements by AddDischargeCalculationSettings. Its
        /// loop walks the integer values from TrackReference up to, but not including, the End
        /// member. A new setting therefore needs a member placed before End and a matching switch
        /// case, or it is skipped without effect.
        /// </summary>
        private enum DischargeCalculationSettings
        {
            TrackReference,
            DepthReference,
            CoordinateSystem,
            MovingBedCorrection,
            LeftMethod,
            RightMethod,
            TopFit,
            BottomFit,
            /// <summary>
            /// Sentinel used only as the loop bound; it has no switch case.
            /// </summary>
            DischargeCalculationSettingsEnd
        }

        /// <summary>
        /// Fields compared across enabled measurements by AddSystemInformation, walked the same way
        /// up to the End sentinel.
        /// </summary>
        private enum SystemInformationParameter
        {
            InstrumentType,
            InstrumentSubType,
            SerialNumber,
            FirmwareVersion,
            SystemInformationParameterEnd
        }

        /// <summary>
        /// Setup values compared by AddSystemSetup in display units, walked up to the End sentinel.
        /// </summary>
        private enum SystemSetupParameter
        {
            TransducerDepth,
            ScreeningDistance,
            Salinity,
            MagneticDeclination,
            SystemSetupParameterEnd
        }

        /// <summary>
        /// Test fields compared by AddSystemTestInformation; a mismatch here sets
        /// IsSystemTestAsteriskVisible instead of changing any text.
        /// </summary>
        private enum SystemTestParameters
        {
            TestPerformed,
            TestTime,
            SystemTestParametersEnd
        }
        #endregion Model parameters

        #region Member variables
        /// <summary>
        /// Session every section reads from, set once in the constructor. The report properties are
        /// computed from it only during construction, while EnabledSessionSummaryItems queries it
        /// again on every read.
        /// </summary>
        private readonly MovingBoatDataSessionModel _dataSession;
        private string _dateMeasured;
        private SiteInformation _siteInformation;
        private string _instrumentType;
        private string _instrumentSubType;
        private string _serialNumber;
        private string _firmwareVersion;
        private string _transducerDepth;
        private string _screeningDistance;
        private string _salinity;
        private string _magneticDeclination;
        private string _trackReference;
        private string _depthReference;
        private string _coordinateSystem;
        private string _movingBedCorrection;
        private string _leftMethod;
        private string _rightMethod;
        private string _topFitType;
        private string _bottomFitType;
        private string _width;
        private string _area;
        private string _meanDepth;
        private string _meanSpeed;
        private string _totalQ;
        private string _maximumDepth;
        private string _maximumSpeed;
        /// <summary>
        /// Starts at TimeSpan.Zero; AddExposureTime adds each enabled row's duration onto it.
        /// </summary>
        private TimeSpan _exposureTime;
        /// <summary>
        /// Null until AddTransectNames appends its first line.
        /// </summary>
        private string _transectNames;
        private string _comments;
        private string _supplementalDataInformation;
        private string _softwareVersion;
        private string _systemTestInformation;
        /// <summary>
        /// Set to true by AddSystemTestInformation when enabled measurements disagree on the test;
        /// nothing in this class sets it back to false.
        /// </summary>
        private bool _isSystemTestAsteriskVisible;
        private string _compassCalibrationInformation;
        private bool _isCompassCalibrationAsteriskVisible;
        #endregion Member variables

        #region Properties
        /// <summary>
        /// To indicate that the report is saving to a file.
        /// This is no use in WPF version
        /// </summary>
        public BusyStatusModel BusyStatus
        {
            get;
        } = new BusyStatusModel();

        public SummaryReportModel(MovingBoatDataSessionModel dataSession)
        {
			// The whole report is filled before the constructor returns; no member recalculates
			// the report properties afterwards.
			_dataSession = dataSession;

            DisplayReport();
        }

        public MovingBoatDataSessionModel DataSession => _dataSession; 

        public string DateMeasured
        {
            get => _dateMeasured;
            set => SetProperty(ref _dateMeasured, value);
        }

        public SiteInformation SiteInformation
        {
            get => _siteInformation;
            set => SetProperty(ref _siteInformation, value);
        }

        public string InstrumentType
        {
            get => _instrumentType;
            set => SetProperty(ref _instrumentType, value);
        }

        public string InstrumentSubType
        {
            get => _instrumentSubType;
            set => SetProperty(ref _instrumentSubType, value);
        }

        public string SerialNumber
        {
            get => _serialNumber;
			set => SetProperty(ref _serialNumber, value);
        }

		public string FirmwareVersion
        {
            get => _firmwareVersion;
			set => SetProperty(ref _firmwareVersion, value);
        }

		public string TransducerDepth
        {
            get => _transducerDepth;
			set => SetProperty(ref _transducerDepth, value);
        }

		public string ScreeningDistance
        {
            get => _screeningDistance;
			set => SetProperty(ref _screeningDistance, value);
        }

		public string Salinity
        {
            get => _salinity;
			set => SetProperty(ref _salinity, value);
        }

		public string MagneticDeclination
        {
            get => _magneticDeclination;
			set => SetProperty(ref _magneticDeclination, value);
        }

		public string TrackReference
        {
            get => _trackReference;
			set => SetProperty(ref _trackReference, value);
        }

		public string DepthReference
        {
            get => _depthReference;
			set => SetProperty(ref _depthReference, value);
        }

		public string CoordinateSystem
        {
            get => _coordinateSystem;
			set => SetProperty(ref _coordinateSystem, value);
        }

		public string MovingBedCorrection
        {
            get => _movingBedCorrection;
			set => SetProperty(ref _movingBedCorrection, value);
        }

		public string LeftMethod
        {
            get => _leftMethod;
			set => SetProperty(ref _leftMethod, value);
        }

		public string RightMethod
        {
            get => _rightMethod;
			set => SetProperty(ref _rightMethod, value);
        }

		public string TopFitType
        {
            get => _topFitType;
			set => SetProperty(ref _topFitType, value);
        }

		public string BottomFitType
        {
            get => _bottomFitType;
			set => SetProperty(ref _bottomFitType, value);
        }

		public string Width
        {
            get => _width;
			set => SetProperty(ref _width, value);
        }

		public string Area
        {
            get => _area;
			set => SetProperty(ref _area, value);
        }

		public string MeanDepth
        {
            get => _meanDepth;
			set => SetProperty(ref _meanDepth, value);
        }

		public string MeanSpeed
        {
            get => _meanSpeed;
			set => SetProperty(ref _meanSpeed, value);
        }

		public string TotalQ
        {
            get => _totalQ;
			set => SetProperty(ref _totalQ, value);
        }

		public string MaximumDepth
        {
            get => _maximumDepth;
			set => SetProperty(ref _maximumDepth, value);
        }

		public string MaximumSpeed
        {
            get => _maximumSpeed;
			set => SetProperty(ref _maximumSpeed, value);
        }

		public TimeSpan ExposureTime
        {
            get => _exposureTime;
			set => SetProperty(ref _exposureTime, value);
        }

		public string TransectNames
        {
            get => _transectNames;
			set => SetProperty(ref _transectNames, value);
        }

		public string Comments
        {
            get => _comments;
			set => SetProperty(ref _comments, value);
        }

		public string SupplementalDataInformation
        {
            get => _supplementalDataInformation;
			set => SetProperty(ref _supplementalDataInformation, value);
        }

		public string SoftwareVersion
        {
            get => _softwareVersion;
			set => SetProperty(ref _softwareVersion, value);
        }

		public string SystemTestInformation
        {
            get => _systemTestInformation;
			set => SetProperty(ref _systemTestInformation, value);
        }

		/// <summary>
		/// Flag shown beside the system test text, kept apart from the text itself.
		/// </summary>
		public bool IsSystemTestAsteriskVisible
        { 
            get => _isSystemTestAsteriskVisible; 
            set => SetProperty(ref _isSystemTestAsteriskVisible, value);
        }

		public string CompassCalibrationInfo
        {
            get => _compassCalibrationInformation;
			set => SetProperty(ref _compassCalibrationInformation, value);
        }

		/// <summary>
		/// Flag shown beside the compass calibration text, set when enabled measurements disagree
		/// on blank state or calibration time.
		/// </summary>
		public bool IsCompassCalibrationAsteriskVisible
        { 
            get => _isCompassCalibrationAsteriskVisible; 
            set => SetProperty(ref _isCompassCalibrationAsteriskVisible, value);
        }

        /// <summary>
        /// Besides rows whose measurement is enabled, this keeps the Mean and StdDev rows. Those rows are kept whatever their measurement is, including
        /// none.
        /// </summary>
        public List<MovingBoatSessionSummaryItemModel> EnabledSessionSummaryItems =>
            _dataSession.SessionSummary.SessionSummaryItems
            .Where(ss => (ss.Measurement?.IsEnabledInSessionSummary == true) || ss.MovingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.Mean || ss.MovingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.Mean || ss.MovingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.StdDev).ToList();
        #endregion Properties

        #region Methods
        /// <summary>
        /// Display the summary report
        /// </summary>
        private void DisplayReport()
        {
            // Same filter as EnabledSessionSummaryItems but without the Mean and StdDev exception,
            // so only rows tied to an enabled measurement count. With none, every report property
            // keeps its default.
            List<MovingBoatSessionSummaryItemModel> enabledSummaryItems = _dataSession.SessionSummary.SessionSummaryItems.Where(ss => ss.Measurement?.IsEnabledInSessionSummary == true).ToList();
            if (enabledSummaryItems.Count == 0)
            {
                return;
            }

			// The date comes from the first enabled row's start time in the display time zone. The
			// fixed pattern with invariant info writes year, month and day as digits whatever the
			// current culture.
			DateMeasured = $"{Lang.Common_DateMeasured}: " + enabledSummaryItems[0].StartTimeInDisplayTimeZone.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);

			// Sections run in this order. The appending sections rely on their properties still
			// holding defaults, so a second run of DisplayReport would duplicate their text and
			// add the durations again.
			AddSiteInformation();
            AddSystemInformation();
            AddSystemSetup();                                                                   
            AddDischargeCalculationSettings();                                                  
            AddDischargeResults();                                                              
            AddExposureTime();                                                                  
            AddTransectNames();                                                                 
            AddSupplementalDataInformation();                                                   
            AddComments();                                                                      
            AddSystemTestInformation();                                                         
            AddCompassCalibrationInformation();
            // The version text is a fixed label plus a literal, not a value read from the session.
            SoftwareVersion = Lang.MovingBoat_SummaryReport_SoftwareVersion + "3.2";
        }

        /// <summary>
        /// Add information about monitored site
        /// </summary>
        private void AddSiteInformation()
        {
            // Both this guard and the enabled filter end the method without touching
            // SiteInformation, which then stays null.
            if (_dataSession.AdcpMeasurements.Count <= 0)
            {
                return;
            }

            List<MovingBoatAdcpMeasurementModel> enabledMeasurements = _dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
            if (enabledMeasurements.Count == 0)
            {
                return;
            }

            // Only the first enabled measurement's site is used; differing sites in later
            // measurements are not marked.
            SiteInformation = enabledMeasurements[0].TransectSetup.SiteInformation;
        }

        /// <summary>
        /// Add information about the instrument
        /// </summary>
        private void AddSystemInformation()
        {
            if (_dataSession.AdcpMeasurements.Count <= 0)
            {
                return;
            }

            // With no enabled measurement, the four system fields stay null.
            List<MovingBoatAdcpMeasurementModel> enabledMeasurements = _dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
			if (enabledMeasurements.Count == 0)
			{
				return;
			}

			// Seeds each property from the first enabled measurement. The loop below compares
			// every enabled measurement against these values, the first included, so the first
			// never causes a mark on its own.
			InstrumentType = enabledMeasurements[0].AdcpSessionInfo.SystemInfo.InstrumentType;
            InstrumentSubType = enabledMeasurements[0].AdcpSessionInfo.SystemInfo.InstrumentSubType;
			SerialNumber = enabledMeasurements[0].AdcpSessionInfo.SystemInfo.SerialNumber;
			FirmwareVersion = enabledMeasurements[0].AdcpSessionInfo.SystemInfo.InstrumentVersionText;
			
            // Visits each parameter before the End sentinel. For each one, the inner loop checks
            // all enabled measurements, and the switch runs only the case for that parameter.
            for (int param = (int) SystemInformationParameter.InstrumentType; param < (int)SystemInformationParameter.SystemInformationParameterEnd; param++)
            {
                // Reset for each parameter, so a mismatch on one field never marks another.
                bool added = false; // Flag to if the asterisk is added

                foreach (MovingBoatAdcpMeasurementModel item in enabledMeasurements)
                {
                    switch (param)
                    {
                        case (int)SystemInformationParameter.InstrumentType:
                            // The comparison reads the property itself, which already carries any
                            // asterisk appended on an earlier pass. Once added is true, it stays
                            // true for the remaining measurements of this parameter.
                            if (item.AdcpSessionInfo.SystemInfo.InstrumentType != InstrumentType)
                            {
                                added = true;
                            }
                            InstrumentType = added ? InstrumentType + "*" : InstrumentType;
                            break;

                        case (int)SystemInformationParameter.InstrumentSubType:
                            if (item.AdcpSessionInfo.SystemInfo.InstrumentSubType != InstrumentSubType)
                            {
                                added = true;
                            }
                            InstrumentSubType = added ? InstrumentSubType + "*" : InstrumentSubType;
                            break;

                        case (int)SystemInformationParameter.SerialNumber:
                            if (item.AdcpSessionInfo.SystemInfo.SerialNumber != SerialNumber)
                            {
                                added = true;
                            }
                            SerialNumber = added ? SerialNumber + "*" : SerialNumber;
                            break;

                        case (int)SystemInformationParameter.FirmwareVersion:
                            if (item.AdcpSessionInfo.SystemInfo.InstrumentVersionText != FirmwareVersion)
                            {
                                added = true;
                            }
                            FirmwareVersion = added ? FirmwareVersion + "*" : FirmwareVersion;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Add system setup
        /// </summary>
        private void AddSystemSetup()
        {
            if (_dataSession.AdcpMeasurements.Count <= 0)
            {
                return;
            }

            List<MovingBoatAdcpMeasurementModel> enabledMeasurements = _dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
            if (enabledMeasurements.Count == 0)
            {
                return;
            }

            // Reference values are converted to display units, and each measurement is converted
            // the same way before comparison. The check therefore works in the units the report
            // shows.
            double transducerDepth = Measurements.Depth.ConvertToDisplayUnit(enabledMeasurements[0].TransectSetup.SystemConfiguration.TransducerDepth);
            double screeningDistance = Measurements.Distance.ConvertToDisplayUnit(enabledMeasurements[0].TransectSetup.SystemConfiguration.ScreeningDistance);
            double salinity = Measurements.Salinity.ConvertToDisplayUnit(enabledMeasurements[0].TransectSetup.SystemConfiguration.Salinity);
            double magneticDeclination = Measurements.Angle.ConvertToDisplayUnit(enabledMeasurements[0].TransectSetup.SystemConfiguration.MagneticDeclination);

            // Same walk as in AddSystemInformation, one parameter at a time up to the End
            // sentinel.
            for (int param = (int)SystemSetupParameter.TransducerDepth; param < (int)SystemSetupParameter.SystemSetupParameterEnd; param++)
            {
                bool added = false; // Flag to if the asterisk is added

                foreach (MovingBoatAdcpMeasurementModel item in enabledMeasurements)
                {
                    switch (param)
                    {
                        case (int)SystemSetupParameter.TransducerDepth:
                            // Math.Abs of the difference is above zero for any unequal pair, so
                            // even a tiny difference marks the field. A NaN on either side gives
                            // NaN, which fails the test and never marks it.
                            if (Math.Abs(Measurements.Depth.ConvertToDisplayUnit(item.TransectSetup.SystemConfiguration.TransducerDepth) - transducerDepth) > 0)
                            {
                                added = true;
                            }
                            // Rebuilt from the local reference value on every pass, so the text
                            // carries at most one asterisk. For example, depths of 0.5 then 0.6
                            // give the formatted 0.5 followed by *. Because added stays true, a
                            // later measurement matching 0.5 does not remove it.
                            TransducerDepth = added ? Measurements.Depth.Format(transducerDepth).ToString(CultureInfo.CurrentCulture) + "*" : Measurements.Depth.Format(transducerDepth).ToString(CultureInfo.CurrentCulture);
                            break;

                        case (int)SystemSetupParameter.ScreeningDistance:
                            if (Math.Abs(Measurements.Distance.ConvertToDisplayUnit(item.TransectSetup.SystemConfiguration.ScreeningDistance) - screeningDistance) > 0)
                            {
                                added = true;
                            }
                            ScreeningDistance = added ? Measurements.Distance.Format(screeningDistance).ToString(CultureInfo.CurrentCulture) + "*" : Measurements.Distance.Format(screeningDistance).ToString(CultureInfo.CurrentCulture);
                            break;

                        case (int)SystemSetupParameter.Salinity:
                            if (Math.Abs(Measurements.Salinity.ConvertToDisplayUnit(item.TransectSetup.SystemConfiguration.Salinity) - salinity) > 0)
                            {
                                added = true;
                            }
                            Salinity = added ? Measurements.Salinity.Format(salinity).ToString(CultureInfo.CurrentCulture) + "*" : Measurements.Salinity.Format(salinity).ToString(CultureInfo.CurrentCulture);
                            break;

                        case (int)SystemSetupParameter.MagneticDeclination:
                            if (Math.Abs(Measurements.Angle.ConvertToDisplayUnit(item.TransectSetup.SystemConfiguration.MagneticDeclination) - magneticDeclination) > 0)
                            {
                                added = true;
                            }
                            MagneticDeclination = added ? Measurements.Angle.Format(magneticDeclination).ToString(CultureInfo.CurrentCulture) + "*" : Measurements.Angle.Format(magneticDeclination).ToString(CultureInfo.CurrentCulture);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Add discharge calculation settings
        /// </summary>
        private void AddDischargeCalculationSettings()
        {
            if (_dataSession.AdcpMeasurements.Count <= 0)
            {
                return;
            }

            List<MovingBoatAdcpMeasurementModel> enabledMeasurements = _dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
            if (enabledMeasurements.Count == 0)
            {
                return;
            }

            // Each setting is compared as translated text, so two settings whose translations are
            // equal count as the same.
            string trackReference = enabledMeasurements[0].TransectSetup.SystemConfiguration.TrackReference.Translate();
            string depthReference = enabledMeasurements[0].TransectSetup.SystemConfiguration.DepthReference.Translate();
            string coordinateSystem = enabledMeasurements[0].TransectSetup.SystemConfiguration.CoordinateSystem.Translate();
            string movingBedCorrection = enabledMeasurements[0].TransectSetup.SystemConfiguration.MovingBedCorrection.CorrectionType.Translate();
            string leftMethod = enabledMeasurements[0].TransectSetup.EdgeConfiguration.LeftBank.EdgeMethod.Translate();
            string rightMethod = enabledMeasurements[0].TransectSetup.EdgeConfiguration.RightBank.EdgeMethod.Translate();
            string topFit = enabledMeasurements[0].TransectSetup.ExtrapolationConfiguration.TopExtrapolation.Method.Translate();
            string bottomFit = enabledMeasurements[0].TransectSetup.ExtrapolationConfiguration.BottomExtrapolation.Method.Translate();

            // Walks each setting up to the End sentinel; added restarts at false for every
            // setting.
            for (int param = (int)DischargeCalculationSettings.TrackReference; param < (int)DischargeCalculationSettings.DischargeCalculationSettingsEnd; param++)
            {
                bool added = false; // Flag to if the asterisk is added

                foreach (MovingBoatAdcpMeasurementModel item in enabledMeasurements)
                {
                    switch (param)
                    {
                        case (int)DischargeCalculationSettings.TrackReference:
                            if (item.TransectSetup.SystemConfiguration.TrackReference.Translate() != trackReference)
                            {
                                added = true;
                            }
                            // As in AddSystemSetup, the text is rebuilt from the local reference
                            // on each pass, so a mismatch gives exactly one trailing asterisk.
                            TrackReference = added ? trackReference + "*" : trackReference;
                            break;

                        case (int)DischargeCalculationSettings.DepthReference:
                            if (item.TransectSetup.SystemConfiguration.DepthReference.Translate() != depthReference)
                            {
                                added = true;
                            }
                            DepthReference = added ? depthReference + "*" : depthReference;
                            break;

                        case (int)DischargeCalculationSettings.CoordinateSystem:
                            if (item.TransectSetup.SystemConfiguration.CoordinateSystem.Translate() != coordinateSystem)
                            {
                                added = true;
                            }
                            CoordinateSystem = added ? coordinateSystem + "*" : coordinateSystem;
                            break;

                        case (int)DischargeCalculationSettings.MovingBedCorrection:
                            if (item.TransectSetup.SystemConfiguration.MovingBedCorrection.CorrectionType.Translate() != movingBedCorrection)
                            {
                                added = true;
                            }
                            MovingBedCorrection = added ? movingBedCorrection + "*" : movingBedCorrection;
                            break;

                        case (int)DischargeCalculationSettings.LeftMethod:
                            if (item.TransectSetup.EdgeConfiguration.LeftBank.EdgeMethod.Translate() != leftMethod)
                            {
                                added = true;
                            }
                            LeftMethod = added ? leftMethod + "*" : leftMethod;
                            break;

                        case (int)DischargeCalculationSettings.RightMethod:
                            if (item.TransectSetup.EdgeConfiguration.RightBank.EdgeMethod.Translate() != rightMethod)
                            {
                                added = true;
                            }
                            RightMethod = added ? rightMethod + "*" : rightMethod;
                            break;

                        case (int)DischargeCalculationSettings.TopFit:
                            if (item.TransectSetup.ExtrapolationConfiguration.TopExtrapolation.Method.Translate() != topFit)
                            {
                                added = true;
                            }
                            TopFitType = added ? topFit + "*" : topFit;
                            break;

                        case (int)DischargeCalculationSettings.BottomFit:
                            if (item.TransectSetup.ExtrapolationConfiguration.BottomExtrapolation.Method.Translate() != bottomFit)
                            {
                                added = true;
                            }
                            BottomFitType = added ? bottomFit + "*" : bottomFit;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Add discharge results
        /// </summary>
        private void AddDischargeResults()
        {
            // Find the summary session summary item
            if (_dataSession.SessionSummary.SessionSummaryItems.Count == 0)
            {
                // With no summary rows, neither the Mean-row values nor the maximum depth and
                // speed are set.
                return;
            }

            // Width, area, mean depth, mean speed and total discharge come only from the Mean
            // row. Without one they stay unset, but maximum depth and speed are still worked out
            // below.
            MovingBoatSessionSummaryItemModel temp = _dataSession.SessionSummary.SessionSummaryItems.FirstOrDefault(ss => ss.MovingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.Mean);
            if (temp != null)
            {
                // Mean-row values are converted to display units, then formatted for the current
                // culture.
                Width = Measurements.Distance.ConvertToDisplayUnitAndFormat(temp.AdcpMeasurementSummary.Width).ToString(CultureInfo.CurrentCulture);
                Area = Measurements.Area.ConvertToDisplayUnitAndFormat(temp.AdcpMeasurementSummary.Area).ToString(CultureInfo.CurrentCulture);
                MeanDepth = Measurements.Depth.ConvertToDisplayUnitAndFormat(temp.AdcpMeasurementSummary.MeanDepth).ToString(CultureInfo.CurrentCulture);
                MeanSpeed = Measurements.WaterSpeed.ConvertToDisplayUnitAndFormat(temp.AdcpMeasurementSummary.MeanSpeed).ToString(CultureInfo.CurrentCulture);
                // Corrected discharge is shown when it is non-zero, otherwise the uncorrected
                // total. For example, corrected 0 and total 12.5 shows 12.5 in display units. A
                // NaN corrected value also fails the test and falls back.
                TotalQ = Math.Abs(temp.AdcpMeasurementSummary.TotalDischargeCorrected) > 0 ? Measurements.Discharge.ConvertToDisplayUnitAndFormat(temp.AdcpMeasurementSummary.TotalDischargeCorrected).ToString(CultureInfo.CurrentCulture) : Measurements.Discharge.ConvertToDisplayUnitAndFormat(temp.AdcpMeasurementSummary.TotalDischarge).ToString(CultureInfo.CurrentCulture);
            }

            // Find max depth and max speed
            if (_dataSession.AdcpMeasurements.Count <= 0)
            {
                // No measurements at all leaves MaximumDepth and MaximumSpeed null.
                return;
            }

            List<MovingBoatAdcpMeasurementModel> enabledMeasurements = _dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
            if (enabledMeasurements.Count == 0)
            {
                return;
            }

			// Depths and speeds are pooled over all enabled measurements, so each maximum covers
			// the whole report rather than one measurement.
			List<double> depths = new List<double>();
			List<double> cellCounts = new List<double>();
			List<double> speeds = new List<double>();
			foreach (MovingBoatAdcpMeasurementModel adcpMeasurement in enabledMeasurements)
            {
                foreach (MovingBoatSampleModel sample in adcpMeasurement.Samples)
                {
                    // One depth per sample, read from element index 0 of the depth time series.
                    depths.Add(adcpMeasurement.DisplayData.Parameters.Depth.GetTimeSeriesData(sample, 0));
                    // cellCounts is not cleared between measurements, so maxCellCounts below is
                    // the largest cell count seen in this measurement and every earlier one.
                    cellCounts.Add(sample.RiverData.RiverMoving.PResult.NumberOfCells);
                }

                // Sets only the upper bound of the cell loop; cells outside each profile's own
                // valid range are filtered out below.
                double maxCellCounts = cellCounts.Max();
                int speedElementCount = adcpMeasurement.DisplayData.Parameters.Speed.ElementCount;
                foreach (MovingBoatSampleModel sample in adcpMeasurement.Samples)
                {
                    // Loop through all the possible cells for this sample
                    for (int cellIndex = 0; cellIndex < maxCellCounts; cellIndex++)
                    {
                        // Loop through the three components of speed
                        for (int elementIndex = 0; elementIndex < speedElementCount; elementIndex++)
                        {
	                        // Profile data is fetched for one element of one sample; the cell
	                        // index then selects a single value from it.
	                        ProfileParameterData profileData = adcpMeasurement.DisplayData.Parameters.Speed.GetProfileData(adcpMeasurement, sample, elementIndex);
	                        ReadOnlyCollection<double> profileCells = profileData.Cells;
	                        int validProfileCellStart = profileData.FirstValidCellIndex;
							int validProfileCellCount = profileData.ValidCellCount;
							// The last valid index is inclusive: start 2 with count 3 gives 4, so
							// cells 2, 3 and 4 are kept. A count of 0 gives an end below the start
							// and keeps nothing.
							int validProfileCellEnd = validProfileCellStart + validProfileCellCount - 1;
							// The Count check keeps the index inside the collection even when the
							// valid range or maxCellCounts reaches past it.
							if (cellIndex < profileCells.Count && cellIndex >= validProfileCellStart && cellIndex <= validProfileCellEnd)
							{
								// Each element's value is added on its own, so MaximumSpeed is the
								// largest single element value, not a combination of elements.
								speeds.Add(profileCells[cellIndex]);
							}
						}
					}
				}
			}

			// DefaultIfEmpty(NaN) turns an empty list into NaN instead of letting Max throw. These
			// values go to Format without the display-unit conversion used for the Mean-row
			// values.
			MaximumDepth = Measurements.Depth.Format(depths.DefaultIfEmpty(Double.NaN).Max()).ToString(CultureInfo.CurrentCulture);
            MaximumSpeed = Measurements.WaterSpeed.Format(speeds.DefaultIfEmpty(Double.NaN).Max()).ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Add exposure time for all the transects
        /// </summary>
        private void AddExposureTime()
        {
            // Durations of every enabled row are summed onto the current value; rows without an
            // enabled measurement add nothing.
            List<MovingBoatSessionSummaryItemModel> enabledSummaryItems = _dataSession.SessionSummary.SessionSummaryItems.Where(ss => ss.Measurement?.IsEnabledInSessionSummary == true).ToList();
			foreach (MovingBoatSessionSummaryItemModel item in enabledSummaryItems)
            {
                ExposureTime += item.AdcpMeasurementSummary.Duration;
            }
        }

        /// <summary>
        /// Add transect names
        /// </summary>
        private void AddTransectNames()
        {
            List<MovingBoatSessionSummaryItemModel> enabledSummaryItems = _dataSession.SessionSummary.SessionSummaryItems.Where(ss => ss.Measurement?.IsEnabledInSessionSummary == true).ToList();
            for (int i = 0; i < enabledSummaryItems.Count; i++)
            {
                // Each line is Tr, the abbreviated id, " = ", the name and a semicolon. With
                // abbreviations 1 and 2 and names A and B, this gives "Tr1 = A;", a newline, then
                // "Tr2 = B;", with no newline after the last line.
                string measurementName = "Tr" + enabledSummaryItems[i].AdcpMeasurementIdAbbr + " = " + enabledSummaryItems[i].AdcpMeasurementName + ";";
                TransectNames += measurementName;
                if (i < enabledSummaryItems.Count - 1)
                {
                    TransectNames += "\n";
                }                    
            }
        }

        /// <summary>
        /// Add comments
        /// </summary>
        private void AddComments()
        {
            // Both lists use the same enabled test, one over measurements and one over summary
            // rows, and they are paired by position.
            List<MovingBoatAdcpMeasurementModel> enabledMeasurements = _dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
            List<MovingBoatSessionSummaryItemModel> enabledSummaryItems = _dataSession.SessionSummary.SessionSummaryItems.Where(ss => ss.Measurement?.IsEnabledInSessionSummary == true).ToList();

            // Different counts mean the lists cannot be paired by position, so Comments stays
            // null.
            if (enabledMeasurements.Count != enabledSummaryItems.Count)
            {
                return;
            }

            for (int i = 0; i < enabledMeasurements.Count; i++)
            {
                // A pair whose ids differ adds no text.
                if (enabledMeasurements[i].AdcpMeasurementId != enabledSummaryItems[i].AdcpMeasurementId)
                {
                    continue;
                }
                // Each entry is the summary row's name, " - ", the measurement's site comments and
                // a semicolon.
                string comment = enabledSummaryItems[i].AdcpMeasurementName + " - " + enabledMeasurements[i].TransectSetup.SiteInformation.Comments + ";";
                Comments += comment;
                if (i < enabledMeasurements.Count - 1)
                {
                    Comments += "\n";
                }                    
            }
        }

        /// <summary>
        /// Add supplemental data information
        /// </summary>
        private void AddSupplementalDataInformation()
        {
            List<MovingBoatSessionSummaryItemModel> enabledSummaryItems = _dataSession.SessionSummary.SessionSummaryItems.Where(ss => ss.Measurement?.IsEnabledInSessionSummary == true).ToList();
            if (enabledSummaryItems.Count == 0)
            {
                return;
            }

            // The header row is written whenever an enabled row exists, even if no row below
            // passes the gauge-height check.
            string info = "Supplemental Data\n";
            info += "Tr #";
            info += ";";
            // Column headings carry the current depth unit abbreviation and the session's display
            // time zone name, matching the values written below them.
            info += $"Start Gauge Height ({Measurements.Depth.DisplayUnit.Abbreviation})";
            info += ";";
            info += $"Start Gauge Height Observation Time ({_dataSession.DisplayTimeZoneName})";
            info += ";";
            info += $"End Gauge Height ({Measurements.Depth.DisplayUnit.Abbreviation})";
            info += ";";
            info += $"End Gauge Height Observation Time ({_dataSession.DisplayTimeZoneName})";
            info += "\n";

            SupplementalDataInformation += info;

            foreach (MovingBoatSessionSummaryItemModel item in enabledSummaryItems)
            {
                double startGaugeHeight = item.AdcpMeasurementSummary.StartGaugeHeight;
                double endGaugeHeight = item.AdcpMeasurementSummary.EndGaugeHeight;
                // Rows where both gauge heights are zero are left out, and a non-zero start or end
                // alone is enough to include one. NaN counts as zero here because Math.Abs(NaN) >
                // 0 is false.
                if (Math.Abs(startGaugeHeight) > 0 || Math.Abs(endGaugeHeight) > 0)
                {
                    // Fields are joined by semicolons in header order and each row ends with a
                    // newline. Times use a fixed 24-hour invariant pattern.
                    info = "Tr" + item.AdcpMeasurementIdAbbr;
                    info += ";";
                    info += item.StartGaugeHeightDisplayText;
                    info += ";";
                    info += item.StartGaugeHeightObservationTimeInDisplayTimeZone.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                    info += ";";
                    info += item.EndGaugeHeightDisplayText;
                    info += ";";
                    info += item.EndGaugeHeightObservationTimeInDisplayTimeZone.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                    info += "\n";

                    SupplementalDataInformation += info;
                }
            }
        }

        /// <summary>
        /// Add system test information
        /// </summary>
        private void AddSystemTestInformation()
        {
            if (_dataSession.AdcpMeasurements.Count <= 0)
            {
                return;
            }

            List<MovingBoatAdcpMeasurementModel> enabledMeasurements = _dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
            if (enabledMeasurements.Count == 0)
            {
                return;
            }

            // Only the first enabled measurement's system test is written out; the loop below sets
            // a flag instead of changing this text.
            SystemTest systemTest = enabledMeasurements[0].TransectSetup.SystemTest;
            TimeSpan timeZone = _dataSession.RawSession.Properties.DataCollectionLocalTimeUtcOffset;
            bool performed = systemTest.SystemTestPerformed;
            DateTime testTime = systemTest.TestTime;
            // The test time is converted from UTC to display time with the session's
            // data-collection UTC offset, and that offset's zone name follows in parentheses.
            string systemTestTime = $"{UnitsUtilities.ConvertUtcTimeToDisplayTime(testTime, timeZone)}  ({UnitsUtilities.GetDisplayTimeZoneName(timeZone, true)})";
            string battery = systemTest.Battery.Translate();
            double batteryVoltage = systemTest.BatteryVoltage;
            // A NaN voltage leaves this part empty; otherwise the voltage is converted, formatted
            // with its unit name and wrapped in parentheses after the battery status.
            string batteryVoltageDisplayText = Double.IsNaN(batteryVoltage) ? "" : " (" + Measurements.Voltage.ConvertToDisplayUnitAndFormatWithUnitName(batteryVoltage) + ")";
			string temperatureSensor = systemTest.TemperatureSensor.Translate();
			string compass = systemTest.Compass.Translate();
			// A performed test gives four CRLF-separated lines: time, battery, temperature sensor
			// and compass. Otherwise only the not-performed text appears.
			SystemTestInformation = performed
				? $"{Lang.Common_SystemTest_TestTime}: {systemTestTime}\r\n{Lang.Common_SystemTest_Battery}: {battery}{batteryVoltageDisplayText}\r\n{Lang.Common_SystemTest_TemperatureSensor}: {temperatureSensor}\r\n{Lang.Common_SystemTest_Compass}: {compass}"
				: $"{Lang.Common_SystemTest_TestNotPerformed}";

            // Walks both test parameters up to the End sentinel and checks every enabled
            // measurement for each one.
            for (int param = (int)SystemTestParameters.TestPerformed; param < (int)SystemTestParameters.SystemTestParametersEnd; param++)
            {
                foreach (MovingBoatAdcpMeasurementModel item in enabledMeasurements)
                {
                    switch (param)
                    {
                        case (int)SystemTestParameters.TestPerformed:
                            // Any enabled measurement with a different performed flag, or a test
                            // time not exactly equal, sets the flag. It is only ever set to true,
                            // so later matching measurements do not clear it.
                            if (item.TransectSetup.SystemTest.SystemTestPerformed != performed)
                            {
                                IsSystemTestAsteriskVisible = true;
                            }
                            break;

                        case (int)SystemTestParameters.TestTime:
                            if (item.TransectSetup.SystemTest.TestTime != testTime)
                            {
                                IsSystemTestAsteriskVisible = true;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Add compass calibration information
        /// </summary>
        private void AddCompassCalibrationInformation()
		{
            if (_dataSession.AdcpMeasurements.Count <= 0)
            {
                return;
            }

            List<MovingBoatAdcpMeasurementModel> enabledMeasurements = _dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
            if (enabledMeasurements.Count == 0)
            {
                return;
            }

            if (!enabledMeasurements[0].TransectSetup.CompassCalibration.IsBlank)
            {
                CompassCalibrationInfo = "";
            }

            // Calibration details come from the first enabled measurement, and times use the
            // session's data-collection offset as in the system test section.
            CompassCalibrationInfo compassCalibration = enabledMeasurements[0].TransectSetup.CompassCalibration;
            TimeSpan timeZone = _dataSession.RawSession.Properties.DataCollectionLocalTimeUtcOffset;

            bool blank = compassCalibration.IsBlank;
            DateTime testTime = compassCalibration.CalibrationTime;
			// Errors below 0.5 report Passed and anything else Failed: 0.4 passes, 0.5 fails, and
			// NaN fails because the comparison is false.
			string status = compassCalibration.CalibrationError < 0.5 ? Lang.Common_Passed : Lang.Common_Failed;

			// A blank calibration shows only the no-information text, or an empty string if that
			// text is null. Otherwise seven CRLF-separated lines follow, with duration passed as
			// total seconds and the mean field inserted unformatted. Pitch and roll print as
			// min/max, with the unit name only after the max.
			CompassCalibrationInfo = blank 
				? Lang.Common_CompassCalibration_NoCompassCalibrationInformation ?? "" 
				: $"{Lang.Common_CompassCalibration_Time}: {UnitsUtilities.ConvertUtcTimeToDisplayTime(compassCalibration.CalibrationTime, timeZone)}  ({UnitsUtilities.GetDisplayTimeZoneName(timeZone, true)})\r\n" +
				$"{Lang.Common_CompassCalibration_Duration}: {Measurements.TimeSpan.ConvertToDisplayUnitAndFormatWithUnitName(compassCalibration.CalibrationDuration.TotalSeconds)}\r\n" +
				$"{Lang.Common_CompassCalibration_Status}: {status}\r\n" +
				$"{Lang.Common_CompassCalibration_Error}: {Measurements.Angle.ConvertToDisplayUnitAndFormatWithUnitName(compassCalibration.CalibrationError)}\r\n" +
				$"{Lang.Common_CompassCalibration_MeanMagnitude}: {compassCalibration.MeanMagneticField}\r\n" +
				$"{Lang.Parameters_System_Pitch}: {Measurements.Angle.ConvertToDisplayUnitAndFormat(compassCalibration.PitchRange.Min)}/{Measurements.Angle.ConvertToDisplayUnitAndFormatWithUnitName(compassCalibration.PitchRange.Max)}\r\n" +
				$"{Lang.Parameters_System_Roll}: {Measurements.Angle.ConvertToDisplayUnitAndFormat(compassCalibration.RollRange.Min)}/{Measurements.Angle.ConvertToDisplayUnitAndFormatWithUnitName(compassCalibration.RollRange.Max)}";

			// Marks a mismatch when any enabled measurement differs from the first in blank state
			// or exact calibration time; the other calibration fields are not compared.
			foreach (MovingBoatAdcpMeasurementModel item in enabledMeasurements)
            {
                if (item.TransectSetup.CompassCalibration.IsBlank != blank || item.TransectSetup.CompassCalibration.CalibrationTime != testTime)
                {
                    IsCompassCalibrationAsteriskVisible = true;
                }
            }
        }
        #endregion Methods
    }
}
