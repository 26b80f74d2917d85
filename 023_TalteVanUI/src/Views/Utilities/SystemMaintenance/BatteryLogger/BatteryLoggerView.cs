/*
 * Screen that shows the latest battery-log line from BatteryLoggerViewModel in a label, with a
 * Close button that pops the view. The label is created before the view model, so property updates
 * always have a target.
 */
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Utilities.SystemMaintenance.BatteryLogger
{
    public class BatteryLoggerView : ViewWithModelBase<BatteryLoggerViewModel>
    {
        private Label _infoMessage;

        public BatteryLoggerView()
            : base("Battery Logger")
        {
            InitializeComponent();

            ViewModel = new BatteryLoggerViewModel();
        }

        public void InitializeComponent()
        {
            _infoMessage = AddChild(new Label(UIConstants.DefaultScrollArea));

			LeftSoftButton = AddChild(new Button(
				Lang.SS_Common_Close,
				ButtonType.SoftLeftWithArrow,
				(sender, e) => {
					Navigator.PopView();
				}));
        }

        /// <summary>
        /// A null or "InfoMessage" property name refreshes the label text.
        /// </summary>
        protected override void ViewModelPropertyChanged(string propertyName)
        {
            if (propertyName.IsNullOrValue("InfoMessage"))
            {
                _infoMessage.Text = ViewModel.InfoMessage;
            }
        }
    }
}
