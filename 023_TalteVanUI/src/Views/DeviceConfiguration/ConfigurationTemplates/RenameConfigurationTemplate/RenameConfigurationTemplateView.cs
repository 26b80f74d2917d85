/*
 * Shows a single text box for a new template name whose edits flow into the view model; OK
 * validates and, on success, pops back and asks the templates list view to refresh with the new
 * name, and Cancel just pops.
 */
using System;
using TalteVan.Framework.Configuration;
using TalteVan.Globals;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.Localization;
using TalteVan.UI.Tools;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DeviceConfiguration.ConfigurationTemplates.RenameConfigurationTemplate
{
    public class RenameConfigurationTemplateView : ViewWithModelBase<RenameConfigurationTemplateViewModel>
    {
        private TextBox _newName;

        public RenameConfigurationTemplateView(DataCollectionMode templateType, string templateName)
            : base(Lang.HH_ConfigurationTemplates_RenameTemplate_Title)
        {
            var viewModel = new RenameConfigurationTemplateViewModel(templateType, templateName);
            InitializeComponent(viewModel.ExistingTemplates);
            ViewModel = viewModel;
        }

        public void InitializeComponent(System.Collections.Generic.IList<string> existingTemplates)
        {
            var position = new ControlPositionIncrementer(ControlPositionIncrementerType.View);
           
            FocusManager.Add(
                _newName =
                AddChild(new TextBox(RenameConfigurationTemplateValidation.NewName,
                                     position.ControlY,
                                     ControlWithLabelConfiguration.Left,
                                     null,
                                     (sender, e) =>
                                     ViewModel.NewName = _newName.Value)));
            position.Increment();

            LeftSoftButton = AddChild(new Button(Lang.SS_Common_Cancel,
                                                 ButtonType.SoftLeft,
                                                 UIUtilities.LoadGlobalImage("Icons/Cancel.png"),
                                                 (sender, e) => Navigator.PopView()));

            RightSoftButton = AddChild(new Button(Lang.SS_Common_Ok,
                                                  ButtonType.SoftRight,
                                                  UIUtilities.LoadGlobalImage("Icons/Ok.png"),
                                                  (sender, e) =>
                                                      {
                                                          try
                                                          {
                                                              IValidationResult result = ViewModel.ValidateInput(CheckOriginalValuesChanged());

                                                              if (result != null)
                                                              {
                                                                  SetErrorControl(result);
                                                                  return;
                                                              }

                                                              Navigator.PopView(true, 2);
                                                              var rootInstance = Navigator.TopView as ConfigurationTemplatesView;
                                                              if(rootInstance != null)
                                                                  rootInstance.RefreshData(ViewModel.NewName, -1);
                                                          }
                                                          catch (Exception ex)
                                                          {
                                                              if (!GlobalUtilities.IsCommonException(ex))
                                                              {
                                                                  throw;
                                                              }

                                                              GlobalHardwareControl.SendSystemNotification(string.Format("{0}: {1} - {2}", Lang.HH_Validation_InvalidValue, Lang.SS_Common_Name, Lang.SS_Common_FileWriteFailure));
                                                          }
                                                      }));
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            if (UIUtilities.IsNullOrValue(propertyName, "NewName"))
            {
                // Skipping equal values avoids writing back text that just came from this box.
                if(_newName.Value != ViewModel.NewName)
                    _newName.Value = ViewModel.NewName;
            }
        }
    }
}
