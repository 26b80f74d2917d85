using TalteVan.UI.Controls.SmartDialog;
using TalteVan.UI.Views.LabAdv.Data;

namespace TalteVan.UI.Views.LabAdv.BeamCheck
{
    public partial class LabAdvBeamCheckDialog : SmartDialogWithModelBase<LabAdvBeamCheckDialogModel>
    {
        /// <summary>
        /// Starts a manual or automated beam check with the configuration; an automated check
        /// started from Start goes on to data collection when done.
        /// </summary>
        public LabAdvBeamCheckDialog(LabAdvConfiguration configuration, bool isAutomatedBeamCheck, bool automatedBeamCheckStartLoggingWhenDone)
        {
            InitializeComponent();
            _configuration = configuration;
            ViewModel = new LabAdvBeamCheckDialogModel(configuration, isAutomatedBeamCheck, automatedBeamCheckStartLoggingWhenDone);
            ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            RecreateLayers();
            _chart.Loaded += RemoveExtraChartMenuItems;
        }
    }
}
