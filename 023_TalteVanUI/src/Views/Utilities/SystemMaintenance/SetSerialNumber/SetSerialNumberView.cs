/*
 * Edits the handheld serial number in one text box kept in step with the view model: edits go to
 * ViewModel.SerialNumber, and model changes come back only when they differ from the box. Set
 * validates and saves; on error the field is marked, otherwise a wait message appears, disks are
 * flushed, a restart is flagged and the application closes.
 */
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using Tools = TalteVan.UI.Tools;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.Utilities.SystemMaintenance.SetSerialNumber
{
    /// <summary>
    /// View allowing the user to set the handheld serial number.
    /// </summary>
    public class SetSerialNumberView : TalteVan.UI.Mvvm.ViewWithModelBase<SetSerialNumberViewModel>
    {
        private TextBox _serialNumber;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetSerialNumberView"/> class.
        /// </summary>
        public SetSerialNumberView()
            : base("Set Handheld Serial")
        {
            InitializeComponent();
            // Assigned after InitializeComponent because the ViewModel setter calls
            // ViewModelPropertyChanged, which reads _serialNumber.
            ViewModel = new SetSerialNumberViewModel();
        }

        /// <summary>
        /// Initializes controls on this view.  Also maps events to the view's ViewModel.
        /// </summary>
        public void InitializeComponent()
        {
            var scrollbox = AddChild(new ScrollBox());
            var incrementer = new Tools.ControlPositionIncrementer(Tools.ControlPositionIncrementerType.ScrollBox);
            FocusManager.Add(_serialNumber = scrollbox.AddChild(new TextBox(SetSerialNumberValidation.SerialNumber, incrementer.ControlY, ControlWithLabelConfiguration.Left, null, (sender, e) =>
                {
                    ViewModel.SerialNumber = _serialNumber.Value;
                })));
            incrementer.Increment();

            LeftSoftButton = AddChild(new Button(Lang.SS_Common_Cancel, ButtonType.SoftLeft, 
                UIUtilities.LoadGlobalImage("Icons/Cancel.png"), (sender, e) =>
                {
                    Navigator.PopView();
                }));
            RightSoftButton = AddChild(new Button(Lang.SS_Common_Set, ButtonType.SoftRight,
                UIUtilities.LoadGlobalImage("Icons/Ok.png"), (sender, e) =>
                {
                    var validation = ViewModel.ValidateInput(true);
                    if (validation != null)
                    {
                        // There was a validation error
                        SetErrorControl(validation);
                        return;
                    }
                    // If we're good - set the serial number and then restart the unit
                    Navigator.PushNormalView(new MessageBox(
                        "Saving serial number - please wait. The application will restart when done...", Lang.SS_Common_Information,
                        MessageBoxButtonType.None, MessageBoxButtonType.None));
                    GlobalHardwareControl.FlushDisks();
                    UIConstants.RestartRequired = true;
                    GlobalUtilities.CloseApplication();
                }));
        }

        /// <inheritdoc/>
        protected override void ViewModelPropertyChanged(string propertyName)
        {
            if (UIUtilities.IsNullOrValue(propertyName, "SerialNumber") &&
                _serialNumber.Value != ViewModel.SerialNumber)
            {
                _serialNumber.Value = ViewModel.SerialNumber;
            }
        }
    }
}
