/*
 * Edits language, beeper usage, theme and font size through four combo boxes in a scroll box. Each
 * box writes its selected key into the view model, and ViewModelPropertyChanged copies view model
 * values back into the boxes. The back button runs Close, which saves changed values and may
 * restart the application or device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TalteVan.Framework;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Appearance;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using View = TalteVan.UI.FormsX.View;

namespace TalteVan.UI.Views.DeviceConfiguration.UserInterfaceSettings
{
    public class UserInterfaceSettingsView : ViewWithModelBase<UserInterfaceSettingsViewModel>
    {
        private ComboBox<string> _languageComboBox;
        private ComboBox<BeeperUsage> _beeperUsageComboBox;
        private ComboBox<ThemeKind> _themeComboBox;
        private ComboBox<int> _fontSizeComboBox;

        public UserInterfaceSettingsView()
            : base(Lang.HH_UserInterfaceSettings_Title)
        {
            var viewModel = new UserInterfaceSettingsViewModel();
            InitializeComponent(viewModel.LanguageFiles);
            ViewModel = viewModel;
        }

        /// <summary>
        /// A localized word for language that is not already contained in "Language" is prefixed,
        /// giving e.g. "Sprache / Language". List entries show "English" for an empty path and a
        /// "*" before custom files. Deleting the active custom language closes the view; deleting
        /// any other custom language rebuilds this view so the list refreshes. Font sizes 10, 11
        /// and 12 map to normal, large and extra large.
        /// </summary>
        public void InitializeComponent(IList<string> languageFiles)
        {
            ScrollBox scrollBox = AddChild(new ScrollBox());
            ControlPositionIncrementer incrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);
            string languageLabel = "Language";
            if (!GlobalUtilities.ToUpperInvariant(languageLabel).Contains(GlobalUtilities.ToUpperInvariant(Lang.HH_UserInterfaceSettings_Language)))
            {
                languageLabel = Lang.HH_UserInterfaceSettings_Language + " / " + languageLabel;
            }
            FocusManager.Add(_languageComboBox = scrollBox.AddChild(new ComboBox<string>(languageLabel + " (" + Lang.HH_Other_RestartRequired + ")",
                incrementer.ControlY, ControlWithLabelConfiguration.Left, languageFiles.Select(f => string.IsNullOrEmpty(f) ? "English" : (f.Contains("Custom") ? "*" : "") + Path.GetFileNameWithoutExtension(f)), languageFiles,
                (a, b) => ViewModel.Language = _languageComboBox.SelectedKey)));
            _languageComboBox.BackspaceButtonPressed += (sender, e) =>
                {
                    if (ViewModel.Language == null || !ViewModel.Language.Contains("Custom"))
                    {
                        return;
                    }
                    View.Navigator.PushPopupView(new MessageBox(Lang.HH_UserInterfaceSettings_DeleteCustomTranslation, Lang.SS_Common_Question, MessageBoxButtonType.Cancel, MessageBoxButtonType.Delete, (sender1, e1) =>
                        {
                            if (e1.ButtonType != MessageBoxButtonType.Delete)
                            {
                                return;
                            }
                            GlobalUtilities.TryDeleteFile(ViewModel.Language);
                            if (ViewModel.Language == Lang.CurrentTranslationLanguageFilePath)
                            {
                                ViewModel.Language = null;
                                Close();
                            }
                            else
                            {
                                View.Navigator.PopView(false);
                                View.Navigator.PushNormalView(new UserInterfaceSettingsView(), false);
                            }
                        }));
                };
            incrementer.Increment();
            FocusManager.Add(_beeperUsageComboBox = scrollBox.AddChild(new ComboBox<BeeperUsage>(Lang.HH_UserInterfaceSettings_UseBeeper, incrementer.ControlY, ControlWithLabelConfiguration.Left,
                (a, b) => ViewModel.BeeperUsage = _beeperUsageComboBox.SelectedKey)));
            incrementer.Increment();
            FocusManager.Add(_themeComboBox = scrollBox.AddChild(new ComboBox<ThemeKind>(Lang.HH_UserInterfaceSettings_Theme + " (" + Lang.HH_Other_RestartRequired + ")", incrementer.ControlY, ControlWithLabelConfiguration.Left,
                (a, b) => ViewModel.ThemeKind = _themeComboBox.SelectedKey)));
            incrementer.Increment();
            FocusManager.Add(_fontSizeComboBox = scrollBox.AddChild(new ComboBox<int>(Lang.HH_UserInterfaceSettings_FontSize + " (" + Lang.HH_Other_RestartRequired + ")", incrementer.ControlY, ControlWithLabelConfiguration.Left,
                new[]
                    {
                        Lang.HH_UserInterfaceSettings_FontSize_Normal,
                        Lang.HH_UserInterfaceSettings_FontSize_Large,
                        Lang.HH_UserInterfaceSettings_FontSize_ExtraLarge
                    }, new[] { 10, 11, 12 },
                (a, b) => ViewModel.FontSize = _fontSizeComboBox.SelectedKey)));
            incrementer.Increment();
            LeftSoftButton = AddChild(new Button(Lang.HH_DeviceConfiguration_BackButton, ButtonType.SoftLeftWithArrow, (a, b) => Close()));
        }

        private void Close()
        {
            bool cancel = CheckOriginalValuesChanged();
            // A restart is needed only if something changed and that includes language, theme or
            // font size; a beeper usage change alone saves without a restart.
            bool restartNeeded = cancel && (_languageComboBox.CheckOriginalValuesChanged() || _themeComboBox.CheckOriginalValuesChanged() || _fontSizeComboBox.CheckOriginalValuesChanged());
            try
            {
                // Passes whether anything changed; the view is popped whether this call returns or
                // throws.
                ViewModel.ValidateInput(cancel);
            }
            catch (NonfatalApplicationException e)
            {
                // On a nonfatal failure the error is shown and no restart happens.
                View.Navigator.PopView();
                View.Navigator.PushPopupView(new MessageBox(GlobalUtilities.GetCompactFrameworkDisplayInfo(e), Lang.SS_Common_Error));
                return;
            }
            View.Navigator.PopView();
            if (!restartNeeded)
            {
                return;
            }
            View.Navigator.PushPopupView(new MessageBox(Lang.SS_Common_RestartNeeded, Lang.SS_Common_Restart, MessageBoxButtonType.None, MessageBoxButtonType.None));
            // Leaves the restart message up for 3.5 seconds before the reset or shutdown below.
            Thread.Sleep(3500);
            if (ViewModel.CheckRebootRequired())
            {
                AppContext.HardwareManager.SoftReset();
            }
            else
            {
                // Records the pending restart before closing when a device reboot is not required.
                UIConstants.RestartRequired = true;
                GlobalUtilities.CloseApplication();
            }
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            // Assigning SelectedKey only when it differs avoids setting a box to the value it
            // already holds.
            if (UIUtilities.IsNullOrValue(propertyName, "Language") && _languageComboBox.SelectedKey != ViewModel.Language)
            {
                _languageComboBox.SelectedKey = ViewModel.Language;
            }
            if (UIUtilities.IsNullOrValue(propertyName, "BeeperUsage") && _beeperUsageComboBox.SelectedKey != ViewModel.BeeperUsage)
            {
                _beeperUsageComboBox.SelectedKey = ViewModel.BeeperUsage;
            }
            if (UIUtilities.IsNullOrValue(propertyName, "ThemeKind") && _themeComboBox.SelectedKey != ViewModel.ThemeKind)
            {
                _themeComboBox.SelectedKey = ViewModel.ThemeKind;
            }
            if (UIUtilities.IsNullOrValue(propertyName, "FontSize") && _fontSizeComboBox.SelectedKey != ViewModel.FontSize)
            {
                _fontSizeComboBox.SelectedKey = ViewModel.FontSize;
            }
        }
    }
}
