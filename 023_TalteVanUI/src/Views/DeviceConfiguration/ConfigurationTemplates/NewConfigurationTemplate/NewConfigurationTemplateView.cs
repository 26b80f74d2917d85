/*
 * Builds the screen that creates a configuration template. A text box takes the name, and a combo
 * box picks a base template from the view model's existing templates. Control callbacks copy each
 * edit into the view model, while ViewModelPropertyChanged copies view-model changes back to the
 * controls. OK validates the input and shows the failing control, or closes the view and refreshes
 * the templates list beneath it. A common exception during this shows a file-write failure
 * notification.
 */
using System;
using System.Collections.Generic;
using TalteVan.Framework.Configuration;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;

namespace TalteVan.UI.Views.DeviceConfiguration.ConfigurationTemplates.NewConfigurationTemplate
{
    public class NewConfigurationTemplateView : Mvvm.ViewWithModelBase<NewConfigurationTemplateViewModel>
    {
        private TextBox _templateName;
        private ComboBox<string> _baseTemplate;

        public NewConfigurationTemplateView(DataCollectionMode templateType) : base(Lang.HH_ConfigurationTemplates_NewTemplate_Title)
        {
            var vm = new NewConfigurationTemplateViewModel(templateType);
            InitializeComponent(vm.ExistingTemplates);
            ViewModel = vm;
        }
        
        public void InitializeComponent(IList<string> existingTemplates)
        {
            var cpi = new ControlPositionIncrementer(ControlPositionIncrementerType.View);
            
            FocusManager.Add(_templateName = AddChild(new TextBox(NewConfigurationTemplateValidation.TemplateName, cpi.ControlY,
                ControlWithLabelConfiguration.Left, null, delegate { ViewModel.TemplateName = _templateName.Value; })));
            cpi.Increment();

            FocusManager.Add(_baseTemplate = AddChild(new ComboBox<string>(NewConfigurationTemplateValidation.BaseTemplate, cpi.ControlY,
                ControlWithLabelConfiguration.Left, existingTemplates, existingTemplates, delegate { ViewModel.BaseTemplate = _baseTemplate.SelectedKey; })));
            cpi.Increment();
            
            LeftSoftButton = AddChild(new Button(Lang.SS_Common_Cancel, ButtonType.SoftLeft, UIUtilities.LoadGlobalImage("Icons/Cancel.png"), delegate { Navigator.PopView(); }));
            RightSoftButton = AddChild(new Button(Lang.SS_Common_Ok, ButtonType.SoftRight, UIUtilities.LoadGlobalImage("Icons/Ok.png"), delegate
            {
                try
                {
                    var validationResult = ViewModel.ValidateInput(CheckOriginalValuesChanged());
                    if (validationResult != null)
                    {
                        SetErrorControl(validationResult);
                        return;
                    }

                    Navigator.PopView();
                    (Navigator.TopView as ConfigurationTemplatesView)?.RefreshData(ViewModel.TemplateName, -1);
                }
                catch (Exception ex)
                {
                    if (!GlobalUtilities.IsCommonException(ex))
                        throw;
                    GlobalHardwareControl.SendSystemNotification(Lang.HH_Validation_InvalidValue + ": " + Lang.SS_Common_Name + " - " +
                                                                 Lang.SS_Common_FileWriteFailure);
                }
            }));
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            // The inequality checks stop a value from being written back to the control it just
            // came from.
            if (UIUtilities.IsNullOrValue(propertyName, nameof(NewConfigurationTemplateViewModel.TemplateName)) && _templateName.Value != ViewModel.TemplateName)
                _templateName.Value = ViewModel.TemplateName;
            if (UIUtilities.IsNullOrValue(propertyName, nameof(NewConfigurationTemplateViewModel.BaseTemplate)) && _baseTemplate.SelectedKey != ViewModel.BaseTemplate)
                _baseTemplate.SelectedKey = ViewModel.BaseTemplate;
        }
    }
}
