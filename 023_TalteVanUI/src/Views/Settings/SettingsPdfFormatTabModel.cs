using System;
using System.IO;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Views.Main;

namespace TalteVan.UI.Views.Settings
{
    /// <summary>
    /// Defines the view-model for the <see cref="SettingsPdfFormatTab"/> view.
    /// </summary>
    public class SettingsPdfFormatTabModel : ModelBase
    {
        #region Private Members

        private string _pdfIconImagePath;
        private string _pdfHeaderTitle;
        private string _pdfHeaderTitleGeneral;
        private double _pdfIconImageHeightCentimeters;
        private bool _pdfFileInfoIncludeSiteName;
        private bool _pdfFileInfoIncludeSiteNumber;
        private bool _pdfFileInfoIncludeOperator;
        private bool _pdfFileInfoIncludeFileName;
        private bool _pdfFileInfoIncludeComments;
        private bool _pdfChartIncludeDischargeCharts;
        private bool _pdfChartIncludeAutomatedBeamCheck;
        private bool _pdfChartIncludePressureCalibration;
        private bool _pdfTablesIncludeMeasurementTable;
        private bool _pdfTablesIncludeQualityControlTable;
        private bool _pdfTablesIncludeSupplementalData;
        private bool _pdfBoxIncludeTimeLocationSensorBox;
        private bool _pdfBoxIncludeStationsAveragingDischargeBox;
        private bool _pdfBoxIncludeWidthAreaPerimeterBox;
        private bool _pdfBoxIncludeSnrDepthVelocityBox;
        private bool _pdfBoxIncludeTemperatureDepthVelocityBox;
        private bool _pdfBoxIncludeDischargeAndSettingsBoxes;
        private bool _pdfBoxIncludeSummaryBox;
        private bool _pdfBoxIncludeConfigurationChangesBox;
        private bool _pdfRenderTextAsImages;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates an instance of the <see cref="SettingsPdfFormatTabModel"/> view-model.
        /// </summary>
        public SettingsPdfFormatTabModel()
        {
            // A failure while reading any one setting abandons every value read so far, so the
            // catch block has to reset all fields, not only the one that failed.
            try
            {
                // The keys used here must match the keys in SaveSettings exactly; if one is
                // renamed on only one side, the saved value is silently replaced by its default on
                // the next load.
                PropertyBag settingsBag = AppSettings.PdfSettings;

                // Initialize properties from settings configuration.
                _pdfIconImagePath = settingsBag.GetString("PdfIconImagePath", GlobalConstants.ApplicationDefaultPdfIconImagePath);
                // The fallback title comes from the active language resources, so a user who never
                // edits it sees the title in whatever language was active when the tab was opened.
                _pdfHeaderTitle = settingsBag.GetString("PdfHeaderTitle", Lang.PC_OpenFile_FileTab_SummaryTitle);
                _pdfHeaderTitleGeneral = settingsBag.GetString("PdfHeaderTitleGeneral", Lang.PC_OpenFile_FileTab_GeneralMeasurementSummary_Title);
                // The header icon height defaults to 2 centimeters when the setting is absent or
                // cannot be read.
                _pdfIconImageHeightCentimeters = settingsBag.GetDouble("PdfIconImageHeightCentimeters", 2);
                _pdfFileInfoIncludeSiteName = settingsBag.GetBool("PdfFileInfoIncludeSiteName", true);
                _pdfFileInfoIncludeSiteNumber = settingsBag.GetBool("PdfFileInfoIncludeSiteNumber", true);
                _pdfFileInfoIncludeOperator = settingsBag.GetBool("PdfFileInfoIncludeOperator", true);
                _pdfFileInfoIncludeFileName = settingsBag.GetBool("PdfFileInfoIncludeFileName", true);
                _pdfFileInfoIncludeComments = settingsBag.GetBool("PdfFileInfoIncludeComments", true);
                _pdfChartIncludeDischargeCharts = settingsBag.GetBool("PdfChartIncludeDischargeCharts", true);
                _pdfChartIncludeAutomatedBeamCheck = settingsBag.GetBool("PdfChartIncludeAutomatedBeamCheck", true);
                _pdfChartIncludePressureCalibration = settingsBag.GetBool("PdfChartIncludePressureCalibration", true);
                _pdfTablesIncludeMeasurementTable = settingsBag.GetBool("PdfTablesIncludeMeasurementTable", true);
                _pdfTablesIncludeQualityControlTable = settingsBag.GetBool("PdfTablesIncludeQualityControlTable", true);
                _pdfTablesIncludeSupplementalData = settingsBag.GetBool("PdfTablesIncludeSupplementalData", true);
                _pdfBoxIncludeTimeLocationSensorBox = settingsBag.GetBool("PdfBoxIncludeTimeLocationSensorBox", true);
                _pdfBoxIncludeStationsAveragingDischargeBox = settingsBag.GetBool("PdfBoxIncludeStationsAveragingDischargeBox", true);
                _pdfBoxIncludeWidthAreaPerimeterBox = settingsBag.GetBool("PdfBoxIncludeWidthAreaPerimeterBox", true);
                _pdfBoxIncludeSnrDepthVelocityBox = settingsBag.GetBool("PdfBoxIncludeSnrDepthVelocityBox", true);
                _pdfBoxIncludeTemperatureDepthVelocityBox = settingsBag.GetBool("PdfBoxIncludeTemperatureDepthVelocityBox", true);
                _pdfBoxIncludeDischargeAndSettingsBoxes = settingsBag.GetBool("PdfBoxIncludeDischargeAndSettingsBoxes", true);
                _pdfBoxIncludeSummaryBox = settingsBag.GetBool("PdfBoxIncludeSummaryBox", true);
                _pdfBoxIncludeConfigurationChangesBox = settingsBag.GetBool("PdfBoxIncludeConfigurationChangesBox", true);
                // Every section defaults to included, but rendering text as images defaults to off
                // and is intended only for Japanese and Chinese text.
                _pdfRenderTextAsImages = settingsBag.GetBool("PdfRenderTextAsImages", false);
            }
            catch (Exception)
            {
                // Assume default settings.
                _pdfIconImagePath = GlobalConstants.ApplicationDefaultPdfIconImagePath;
                // These fallback values must stay in step with the defaults passed to the Get
                // calls above; otherwise a read failure and a missing key would produce different
                // reports.
                _pdfHeaderTitle = Lang.PC_OpenFile_FileTab_SummaryTitle;
                _pdfHeaderTitleGeneral = Lang.PC_OpenFile_FileTab_GeneralMeasurementSummary_Title;
                _pdfIconImageHeightCentimeters = 2;
                _pdfFileInfoIncludeSiteName = true;
                _pdfFileInfoIncludeSiteNumber = true;
                _pdfFileInfoIncludeOperator = true;
                _pdfFileInfoIncludeFileName = true;
                _pdfFileInfoIncludeComments = true;
                _pdfChartIncludeDischargeCharts = true;
                _pdfChartIncludeAutomatedBeamCheck = true;
                _pdfChartIncludePressureCalibration = true;
                _pdfTablesIncludeMeasurementTable = true;
                _pdfTablesIncludeQualityControlTable = true;
                _pdfTablesIncludeSupplementalData = true;
                _pdfBoxIncludeTimeLocationSensorBox = true;
                _pdfBoxIncludeStationsAveragingDischargeBox = true;
                _pdfBoxIncludeWidthAreaPerimeterBox = true;
                _pdfBoxIncludeSnrDepthVelocityBox = true;
                _pdfBoxIncludeTemperatureDepthVelocityBox = true;
                _pdfBoxIncludeDischargeAndSettingsBoxes = true;
                _pdfBoxIncludeSummaryBox = true;
                _pdfBoxIncludeConfigurationChangesBox = true;
                _pdfRenderTextAsImages = false;
            }

            // MainWindow can be null, for example before the main window exists, and in that case
            // MainWindowModel stays null; code that uses it must check for null.
            if (AppContext.MainWindow != null)
            {
                MainWindowModel = AppContext.MainWindow.ViewModel;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// File path for the PDF icon image.
        /// </summary>
        public string PdfIconImagePath
        {
            get { return _pdfIconImagePath; }
            // The setters only change fields in memory, so no edit reaches the settings store
            // until SaveSettings runs.
            set { SetProperty(ref _pdfIconImagePath, value); }
        }

        /// <summary>
        /// Gets or sets the title to use in the PDF Header.
        /// </summary>
        public string PdfHeaderTitle
        {
            get { return _pdfHeaderTitle; }
            set { SetProperty(ref _pdfHeaderTitle, value); }
        }

        /// <summary>
        /// Gets or sets the title to use in the PDF General Measurement Header.
        /// </summary>
        public string PdfHeaderTitleGeneral
        {
            get { return _pdfHeaderTitleGeneral; }
            set { SetProperty(ref _pdfHeaderTitleGeneral, value); }
        }

        /// <summary>
        /// Gets or sets the icon image height (in centimeters) to use in the PDF Header.
        /// </summary>
        public double PdfIconImageHeightCentimeters
        {
            get { return _pdfIconImageHeightCentimeters; }
            // Any double is accepted here, including zero or a negative number; the value is saved
            // exactly as it is entered.
            set { SetProperty(ref _pdfIconImageHeightCentimeters, value); }
        }

        /// <summary>
        /// When True, the site name is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfFileInfoIncludeSiteName
        {
            get { return _pdfFileInfoIncludeSiteName; }
            set { SetProperty(ref _pdfFileInfoIncludeSiteName, value); }
        }

        /// <summary>
        /// When True, the site number is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfFileInfoIncludeSiteNumber
        {
            get { return _pdfFileInfoIncludeSiteNumber; }
            set { SetProperty(ref _pdfFileInfoIncludeSiteNumber, value); }
        }

        /// <summary>
        /// When True, the operator name is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfFileInfoIncludeOperator
        {
            get { return _pdfFileInfoIncludeOperator; }
            set { SetProperty(ref _pdfFileInfoIncludeOperator, value); }
        }

        /// <summary>
        /// When True, the file name is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfFileInfoIncludeFileName
        {
            get { return _pdfFileInfoIncludeFileName; }
            set { SetProperty(ref _pdfFileInfoIncludeFileName, value); }
        }

        /// <summary>
        /// When True, the comments are included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfFileInfoIncludeComments
        {
            get { return _pdfFileInfoIncludeComments; }
            set { SetProperty(ref _pdfFileInfoIncludeComments, value); }
        }

        /// <summary>
        /// When True, the discharge charts are included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfChartIncludeDischargeCharts
        {
            get { return _pdfChartIncludeDischargeCharts; }
            set { SetProperty(ref _pdfChartIncludeDischargeCharts, value); }
        }

        /// <summary>
        /// When True, the automated beam check chart is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfChartIncludeAutomatedBeamCheck
        {
            get { return _pdfChartIncludeAutomatedBeamCheck; }
            set { SetProperty(ref _pdfChartIncludeAutomatedBeamCheck, value); }
        }

        /// <summary>
        /// When True, the pressure calibration chart is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfChartIncludePressureCalibration
        {
            get { return _pdfChartIncludePressureCalibration; }
            set { SetProperty(ref _pdfChartIncludePressureCalibration, value); }
        }

        /// <summary>
        /// When True, the measurement table is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfTablesIncludeMeasurementTable
        {
            get { return _pdfTablesIncludeMeasurementTable; }
            set { SetProperty(ref _pdfTablesIncludeMeasurementTable, value); }
        }

        /// <summary>
        /// When True, the quality control table is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfTablesIncludeQualityControlTable
        {
            get { return _pdfTablesIncludeQualityControlTable; }
            set { SetProperty(ref _pdfTablesIncludeQualityControlTable, value); }
        }

        /// <summary>
        /// When True, the supplemental data is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfTablesIncludeSupplementalData
        {
            get { return _pdfTablesIncludeSupplementalData; }
            set { SetProperty(ref _pdfTablesIncludeSupplementalData, value); }
        }

        /// <summary>
        /// When True, the time/location/sensor box is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfBoxIncludeTimeLocationSensorBox
        {
            get { return _pdfBoxIncludeTimeLocationSensorBox; }
            set { SetProperty(ref _pdfBoxIncludeTimeLocationSensorBox, value); }
        }

        /// <summary>
        /// When True, the stations/averaging/discharge box is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfBoxIncludeStationsAveragingDischargeBox
        {
            get { return _pdfBoxIncludeStationsAveragingDischargeBox; }
            set { SetProperty(ref _pdfBoxIncludeStationsAveragingDischargeBox, value); }
        }

        /// <summary>
        /// When True, the width/area/perimeter box is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfBoxIncludeWidthAreaPerimeterBox
        {
            get { return _pdfBoxIncludeWidthAreaPerimeterBox; }
            set { SetProperty(ref _pdfBoxIncludeWidthAreaPerimeterBox, value); }
        }

        /// <summary>
        /// When True, the snr/depth/velocity box is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfBoxIncludeSnrDepthVelocityBox
        {
            get { return _pdfBoxIncludeSnrDepthVelocityBox; }
            set { SetProperty(ref _pdfBoxIncludeSnrDepthVelocityBox, value); }
        }

        /// <summary>
        /// When True, the temperature/depth/velocity box is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfBoxIncludeTemperatureDepthVelocityBox
        {
            get { return _pdfBoxIncludeTemperatureDepthVelocityBox; }
            set { SetProperty(ref _pdfBoxIncludeTemperatureDepthVelocityBox, value); }
        }

        /// <summary>
        /// When True, the discharge/settings boxes are included in the PDF report; otherwise, they will not be included.
        /// </summary>
        public bool PdfBoxIncludeDischargeAndSettingsBoxes
        {
            get { return _pdfBoxIncludeDischargeAndSettingsBoxes; }
            set { SetProperty(ref _pdfBoxIncludeDischargeAndSettingsBoxes, value); }
        }

        /// <summary>
        /// When True, the summary box is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfBoxIncludeSummaryBox
        {
            get { return _pdfBoxIncludeSummaryBox; }
            set { SetProperty(ref _pdfBoxIncludeSummaryBox, value); }
        }

        /// <summary>
        /// When True, the configuration changes box is included in the PDF report; otherwise, it will not be included.
        /// </summary>
        public bool PdfBoxIncludeConfigurationChangesBox
        {
            get { return _pdfBoxIncludeConfigurationChangesBox; }
            set { SetProperty(ref _pdfBoxIncludeConfigurationChangesBox, value); }
        }

        /// <summary>
        /// When True, the PDF report will render text as images for Japanese and Chinese characters.
        /// </summary>
        public bool PdfRenderTextAsImages
        {
            get { return _pdfRenderTextAsImages; }
            set { SetProperty(ref _pdfRenderTextAsImages, value); }
        }

        /// <summary>
        /// Reference to the main window model to allow the widgets and ribbon to recreate its controls.
        /// </summary>
        public MainWindowModel MainWindowModel { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Saves the settings from the model.
        /// </summary>
        public void SaveSettings()
        {
            // Writes every field back to the PDF settings bag under the same keys used by the
            // constructor, then persists the whole application settings store.
            PropertyBag settingsBag = AppSettings.PdfSettings;

            settingsBag.SetString("PdfIconImagePath", _pdfIconImagePath);
            settingsBag.SetString("PdfHeaderTitle", _pdfHeaderTitle);
            settingsBag.SetString("PdfHeaderTitleGeneral", _pdfHeaderTitleGeneral);
            settingsBag.SetDouble("PdfIconImageHeightCentimeters", _pdfIconImageHeightCentimeters);
            settingsBag.SetBool("PdfFileInfoIncludeSiteName", _pdfFileInfoIncludeSiteName);
            settingsBag.SetBool("PdfFileInfoIncludeSiteNumber", _pdfFileInfoIncludeSiteNumber);
            settingsBag.SetBool("PdfFileInfoIncludeOperator", _pdfFileInfoIncludeOperator);
            settingsBag.SetBool("PdfFileInfoIncludeFileName", _pdfFileInfoIncludeFileName);
            settingsBag.SetBool("PdfFileInfoIncludeComments", _pdfFileInfoIncludeComments);
            settingsBag.SetBool("PdfChartIncludeDischargeCharts", _pdfChartIncludeDischargeCharts);
            settingsBag.SetBool("PdfChartIncludeAutomatedBeamCheck", _pdfChartIncludeAutomatedBeamCheck);
            settingsBag.SetBool("PdfChartIncludePressureCalibration", _pdfChartIncludePressureCalibration);
            settingsBag.SetBool("PdfTablesIncludeMeasurementTable", _pdfTablesIncludeMeasurementTable);
            settingsBag.SetBool("PdfTablesIncludeQualityControlTable", _pdfTablesIncludeQualityControlTable);
            settingsBag.SetBool("PdfTablesIncludeSupplementalData", _pdfTablesIncludeSupplementalData);
            settingsBag.SetBool("PdfBoxIncludeTimeLocationSensorBox", _pdfBoxIncludeTimeLocationSensorBox);
            settingsBag.SetBool("PdfBoxIncludeStationsAveragingDischargeBox", _pdfBoxIncludeStationsAveragingDischargeBox);
            settingsBag.SetBool("PdfBoxIncludeWidthAreaPerimeterBox", _pdfBoxIncludeWidthAreaPerimeterBox);
            settingsBag.SetBool("PdfBoxIncludeSnrDepthVelocityBox", _pdfBoxIncludeSnrDepthVelocityBox);
            settingsBag.SetBool("PdfBoxIncludeTemperatureDepthVelocityBox", _pdfBoxIncludeTemperatureDepthVelocityBox);
            settingsBag.SetBool("PdfBoxIncludeDischargeAndSettingsBoxes", _pdfBoxIncludeDischargeAndSettingsBoxes);
            settingsBag.SetBool("PdfBoxIncludeSummaryBox", _pdfBoxIncludeSummaryBox);
            settingsBag.SetBool("PdfBoxIncludeConfigurationChangesBox", _pdfBoxIncludeConfigurationChangesBox);
            settingsBag.SetBool("PdfRenderTextAsImages", _pdfRenderTextAsImages);

            // The Set calls above only update the bag; without this call the changes would be lost
            // when the application exits.
            AppSettings.Save();
        }

        #endregion
    }
}
