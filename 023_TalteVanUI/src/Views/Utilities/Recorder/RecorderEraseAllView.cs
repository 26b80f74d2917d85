/*
 * Asks for a confirmation code before erasing all recorder data. OK validates the code through the
 * view model, closes the view and shows a wait popup while GlobalPaths.RecorderEraseAll runs. The
 * popup is removed even if erasing throws, and a completion message follows.
 */
using System.Drawing;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.Utilities.Recorder
{
    public class RecorderEraseAllView : ViewWithModelBase<RecorderEraseAllViewModel>
    {
        private TextBox _confirmationCode;

        public RecorderEraseAllView()
            : base(Lang.HH_Utilities_Recorder_EraseAll_Title)
        {
            InitializeComponent();
            ViewModel = new RecorderEraseAllViewModel();
        }

        public void InitializeComponent()
        {
            // Text.
            AddChild(new Label(new Rectangle(20, 44, Frame.Width - 40, 100))
                     {Text = Lang.HH_Utilities_Recorder_EraseAll_Message, VerticalAlignment = VerticalAlignment.Top});

            // Prompt.
            var controlY = new ControlPositionIncrementer(170, 40);
            FocusManager.Add(_confirmationCode = AddChild(new TextBox(RecorderEraseAllValidation.ConfirmationCodeValidation, controlY.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.ConfirmationCode = _confirmationCode.Value))); controlY.Increment();

            // Soft buttons.
            LeftSoftButton = AddChild(new Button(Lang.SS_Common_Cancel, ButtonType.SoftLeft, UIUtilities.LoadGlobalImage("Icons/Cancel.png"),
                                                 (a, b) => Navigator.PopView()));

            RightSoftButton = AddChild(new Button(Lang.SS_Common_Ok, ButtonType.SoftRight, UIUtilities.LoadGlobalImage("Icons/Ok.png"), (a, b) =>
                                                      {
                                                          IValidationResult validationResult = ViewModel.ValidateInput(CheckOriginalValuesChanged());
                                                          if (validationResult != null)
                                                          {
                                                              SetErrorControl(validationResult);
                                                              return;
                                                          }

                                                          Navigator.PopView();
                                                          Navigator.PushPopupView(new MessageBox(Lang.HH_Other_PerformingOperation, Lang.HH_Other_PleaseWait,
                                                                                                 MessageBoxButtonType.None, MessageBoxButtonType.None));
                                                          try
                                                          {
                                                              GlobalPaths.RecorderEraseAll();
                                                          }
                                                          finally
                                                          {
                                                              Navigator.PopView();
                                                          }

                                                          Navigator.PushPopupView(new MessageBox(Lang.HH_Utilities_Recorder_EraseAll_Done, Lang.SS_Common_Notification));
                                                      }));
        }

        /// <summary>
        /// Keeps the confirmation box in step with the model's code.
        /// </summary>
        protected override void ViewModelPropertyChanged(string propertyName)
        {
            if (UIUtilities.IsNullOrValue(propertyName, "ConfirmationCode") && _confirmationCode.Value != ViewModel.ConfirmationCode)
                _confirmationCode.Value = ViewModel.ConfirmationCode;
        }
    }
}
