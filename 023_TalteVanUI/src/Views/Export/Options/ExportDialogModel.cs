/*
 * Loads the two export checkboxes from the "Export" property bag of the application's control
 * settings when the model is built, and SaveSettings writes them back and saves the settings. The
 * processing flag and progress percent are kept in memory only, and they raise change
 * notifications through SetProperty so that bound views update.
 */
using TalteVan.Globals.Persistence;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Export.Options
{
    /// <summary>
    /// The export options (English texts, column headers) kept between runs, and the progress of a
    /// running export.
    /// </summary>
    public class ExportDialogModel : ModelBase
    {
        private bool _isEnglishExportSelected;
        private bool _isShowHeadersSelected;
        private bool _isProcessing;
        private int _progressPercent;

        public ExportDialogModel()
        {
            // When no "Export" bag is stored yet, an empty bag is used, so both reads below fall
            // back to their defaults.
            var bag = AppSettings.ControlSettings.GetPropertyBag("Export", new PropertyBag());
            // The field's current value is the default for a missing key, and that value is false
            // on a new instance.
            _isEnglishExportSelected = bag.GetBool("IsEnglishExportSelected", _isEnglishExportSelected);
            _isShowHeadersSelected = bag.GetBool("IsShowHeadersSelected", _isShowHeadersSelected);
        }

        public bool IsEnglishExportSelected
        {
            get { return _isEnglishExportSelected; }
            set { SetProperty(ref _isEnglishExportSelected, value); }
        }

        public bool IsShowHeadersSelected
        {
            get { return _isShowHeadersSelected; }
            set { SetProperty(ref _isShowHeadersSelected, value); }
        }

        public bool IsProcessing
        {
            get { return _isProcessing; }
            set { SetProperty(ref _isProcessing, value); }
        }

        public int ProgressPercent
        {
            get { return _progressPercent; }
            private set { SetProperty(ref _progressPercent, value); }
        }

        /// <summary>
        /// The value is passed through as given, with no range check, and the private setter raises
        /// the change notification.
        /// </summary>
        public void UpdateProgress(int progressPercent)
        {
            ProgressPercent = progressPercent;
        }

        public void SaveSettings()
        {
            // The bag written holds only these two keys.
            var bag = new PropertyBag();
            bag.SetBool("IsEnglishExportSelected", _isEnglishExportSelected);
            bag.SetBool("IsShowHeadersSelected", _isShowHeadersSelected);
            AppSettings.ControlSettings.SetPropertyBag("Export", bag);
            AppSettings.Save();
        }
    }
}
