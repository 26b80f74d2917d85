/*
 * Code-behind for a settings tab that edits how generated PDFs look: the icon image and its
 * height, the header titles, and which sections and boxes are included. Each handler writes into
 * the bound view model when it needs to, then calls SaveSettings to persist the view model's
 * state, then reports the outcome in an owner-centred MessageBoxEx. The title and height handlers
 * first compare against stored values or defaults, so unchanged input gets a "not changed" notice
 * instead of a save. The checkbox handlers only call SaveSettings, so they persist whatever the
 * view model holds when the click arrives.
 */
namespace TalteVan.UI.Views.Settings
{
    using System;
    using System.IO;
    using System.Windows;
    using Microsoft.Win32;
    using TalteVan.UI.Mvvm;
    using TalteVan.UI.Controls.MessageBox;
    using Globals;
    using Localization;

    public partial class SettingsPdfFormatTab : UserControlBase<SettingsPdfFormatTabModel>
    {
        public SettingsPdfFormatTab()
        {
            // Builds the controls declared in the paired XAML, including the buttons and
            // checkboxes whose Click events reach the handlers below.
            InitializeComponent();
        }

        /// <summary>
        /// Lets the user pick a new icon file, starting from the current one, and persists the
        /// choice only if the dialog is confirmed.
        /// </summary>
        public void ChangePdfIconImagePath(object sender, RoutedEventArgs e)
        {
            // The filter entry has a blank description and accepts only png, jpg and bmp files;
            // with Multiselect off, FileName holds exactly one path after confirmation.
            var openFileDialog = new OpenFileDialog()
            {
                FileName = ViewModel.PdfIconImagePath,
                Filter = " |*.png;*.jpg;*.bmp",
                Title = Lang.PC_Settings_PdfFormat_SelectPdfIconImageLocation,
                Multiselect = false
            };

            // For example, a stored path of C:\Icons\logo.png gives C:\Icons; the result is null
            // when the stored path is null or a root.
            var initialDirectory = Path.GetDirectoryName(ViewModel.PdfIconImagePath);

            // The dialog opens in the old icon's folder only while that file still exists;
            // otherwise it keeps the folder it would choose on its own.
            if (File.Exists(ViewModel.PdfIconImagePath) && initialDirectory != null)
            {
                openFileDialog.InitialDirectory = initialDirectory;
            }

            // Passing the owning window makes the dialog modal to the window that hosts this tab.
            var result = openFileDialog.ShowDialog(Window.GetWindow(this));

            // Cancel or closing the dialog yields false, which leaves the stored path and the view
            // model untouched.
            if (!result.Value)
            {
                return;
            }

            try
            {
                // The path is assigned before saving so SaveSettings persists it; if saving
                // throws, the view model still holds the new path while the error box is shown.
                ViewModel.PdfIconImagePath = openFileDialog.FileName;
                ViewModel.SaveSettings();

                MessageBoxEx.Show(
                    Window.GetWindow(this),
                    Lang.PC_Settings_PdfFormat_PdfIconImageHasBeenSuccessfullyChanged,
                    Lang.SS_Common_Information,
                    MessageBoxIcon.Information);
            }
            catch (Exception exc)
            {
                MessageBoxEx.Show(Window.GetWindow(this), exc.Message, Lang.SS_Common_Error, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Resets the icon to the application default without checking the current path, so the
        /// success message appears even when the default was already in use.
        /// </summary>
        void UseDefaultPdfImageIcon(object sender, RoutedEventArgs e)
        {
            try
            {
                ViewModel.PdfIconImagePath = GlobalConstants.ApplicationDefaultPdfIconImagePath;

                ViewModel.SaveSettings();

                MessageBoxEx.Show(
                    Window.GetWindow(this),
                    Lang.PC_Settings_PdfFormat_PdfIconImageHasBeenSuccessfullyChanged,
                    Lang.SS_Common_Information,
                    MessageBoxIcon.Information);
            }
            catch (Exception exc)
            {
                MessageBoxEx.Show(Window.GetWindow(this), exc.Message, Lang.SS_Common_Error, MessageBoxIcon.Error);
            }
        }

        private void ChangePdfHeaderTitle(object sender, RoutedEventArgs e)
        {
            try
            {
                // The typed titles are compared with the last saved values rather than a default, so
                // "Change" saves only when either title differs from what is stored.
                var pdfSettings = AppSettings.PdfSettings;
                // Both stored titles are read fresh on each click, so repeated clicks compare
                // against the latest save, not the value that was stored when the tab opened.
                var prevPdfHeaderTitle = pdfSettings.GetString("PdfHeaderTitle");
                var prevPdfHeaderTitleGeneral = pdfSettings.GetString("PdfHeaderTitleGeneral");
                // Equals is ordinal and case-sensitive, so a stored "Summary" and a typed
                // "summary" count as a change and get saved; a null title in the view model makes
                // Equals throw, and the catch shows that exception's message.
                if (ViewModel.PdfHeaderTitle.Equals(prevPdfHeaderTitle) &&
                    ViewModel.PdfHeaderTitleGeneral.Equals(prevPdfHeaderTitleGeneral))
                {
                    MessageBoxEx.Show(
                        Window.GetWindow(this),
                        Lang.PC_Settings_PdfFormat_PdfHeaderTextWasNotChanged,
                        Lang.SS_Common_Information,
                        MessageBoxIcon.Information);
                }
                else
                {
                    // One save writes both titles, even when only one of them differs from what is
                    // stored.
                    ViewModel.SaveSettings();

                    MessageBoxEx.Show(
                        Window.GetWindow(this),
                        Lang.PC_Settings_PdfFormat_PdfHeaderTextHasBeenSucessfullyChanged,
                        Lang.SS_Common_Information,
                        MessageBoxIcon.Information);
                }
            }
            catch (Exception exc)
            {
                MessageBoxEx.Show(Window.GetWindow(this), exc.Message, Lang.SS_Common_Error, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The default titles come from the current localized strings, so the "already default"
        /// test and the reset both follow the active UI language.
        /// </summary>
        private void UseDefaultPdfHeaderTitle(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ViewModel.PdfHeaderTitle.Equals(Lang.PC_OpenFile_FileTab_SummaryTitle) && 
                    ViewModel.PdfHeaderTitleGeneral.Equals(Lang.PC_OpenFile_FileTab_GeneralMeasurementSummary_Title))
                {
                    MessageBoxEx.Show(
                        Window.GetWindow(this),
                        Lang.PC_Settings_PdfFormat_PdfHeaderTextWasNotChanged,
                        Lang.SS_Common_Information,
                        MessageBoxIcon.Information);
                }
                else
                {
                    // Both titles are set before the single save, so neither can be stored without
                    // the other.
                    ViewModel.PdfHeaderTitle = Lang.PC_OpenFile_FileTab_SummaryTitle;
                    ViewModel.PdfHeaderTitleGeneral = Lang.PC_OpenFile_FileTab_GeneralMeasurementSummary_Title;

                    ViewModel.SaveSettings();

                    MessageBoxEx.Show(
                        Window.GetWindow(this),
                        Lang.PC_Settings_PdfFormat_PdfHeaderTextHasBeenSucessfullyChanged,
                        Lang.SS_Common_Information,
                        MessageBoxIcon.Information);
                }
            }
            catch (Exception exc)
            {
                MessageBoxEx.Show(Window.GetWindow(this), exc.Message, Lang.SS_Common_Error, MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// Persists the typed icon height, pulling it back into the range from the default up to
        /// the maximum when it falls outside, so the default also acts as the minimum.
        /// </summary>
        private void ChangePdfIconImageHeight(object sender, RoutedEventArgs e)
        {
            try
            {
                var prevIconHeight = AppSettings.PdfSettings.GetDouble("PdfIconImageHeightCentimeters");
                // The 0.001 cm tolerance hides floating-point noise: a stored 2.0 and a typed
                // 2.0004 count as unchanged, while 2.002 counts as a change.
                if (Math.Abs(ViewModel.PdfIconImageHeightCentimeters - prevIconHeight) < 0.001)
                {
                    MessageBoxEx.Show(
                        Window.GetWindow(this),
                        Lang.PC_Settings_PdfFormat_PdfIconImageHeightWasNotChanged,
                        Lang.SS_Common_Information,
                        MessageBoxIcon.Information);
                }
                else if (ViewModel.PdfIconImageHeightCentimeters >=
                    GlobalConstants.ApplicationDefaultPdfIconImageHeightCentimeters &&
                    ViewModel.PdfIconImageHeightCentimeters <=
                    GlobalConstants.ApplicationMaximumPdfIconImageHeightCentimeters)
                {
                    // Reached only when the value differs from what is stored and lies inside the
                    // inclusive bounds, so a value equal to either bound is saved as typed.
                    ViewModel.SaveSettings();

                    MessageBoxEx.Show(
                        Window.GetWindow(this),
                        Lang.PC_Settings_PdfFormat_PdfIconImageHeightHasBeenSuccessfullyChanged,
                        Lang.SS_Common_Information,
                        MessageBoxIcon.Information);
                }
                else if (ViewModel.PdfIconImageHeightCentimeters <
                    GlobalConstants.ApplicationDefaultPdfIconImageHeightCentimeters)
                {
                    // Clamped to the default before saving, so what is stored is the bound and not
                    // the typed value; with bounds of 2 and 5, a typed 1 is saved as 2.
                    ViewModel.PdfIconImageHeightCentimeters =
                        GlobalConstants.ApplicationDefaultPdfIconImageHeightCentimeters;
                    
                    ViewModel.SaveSettings();

                    // The bound is joined into the text with its default ToString, so its decimal
                    // separator follows the current culture.
                    MessageBoxEx.Show(
                        Window.GetWindow(this),
                        Lang.PC_Settings_PdfFormat_PdfIconImageHeightCannotBeLessThan
                        + " " 
                        + GlobalConstants.ApplicationDefaultPdfIconImageHeightCentimeters
                        + " " 
                        + Lang.SS_Units_Length_Centimeter,
                        Lang.SS_Common_Information,
                        MessageBoxIcon.Information);
                }
                else
                {
                    // This branch takes every value above the maximum and also NaN: NaN fails all
                    // three earlier comparisons, so it is replaced by the maximum and saved.
                    ViewModel.PdfIconImageHeightCentimeters =
                        GlobalConstants.ApplicationMaximumPdfIconImageHeightCentimeters;

                    ViewModel.SaveSettings();

                    MessageBoxEx.Show(
                        Window.GetWindow(this),
                        Lang.PC_Settings_PdfFormat_PdfIconImageHeightCannotBeGreaterThan
                        + " " 
                        + GlobalConstants.ApplicationMaximumPdfIconImageHeightCentimeters
                        + " " 
                        + Lang.SS_Units_Length_Centimeter,
                        Lang.SS_Common_Information,
                        MessageBoxIcon.Information);
                }
            }
            catch (Exception exc)
            {
                MessageBoxEx.Show(Window.GetWindow(this), exc.Message, Lang.SS_Common_Error, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Resets the height to the default, using the same 0.001 cm tolerance as the change
        /// handler to decide whether anything would actually change.
        /// </summary>
        private void UseDefaultPdfIconImageHeight(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Math.Abs(
                    ViewModel.PdfIconImageHeightCentimeters -
                    GlobalConstants.ApplicationDefaultPdfIconImageHeightCentimeters) < 0.001)
                {
                    MessageBoxEx.Show(
                        Window.GetWindow(this),
                        Lang.PC_Settings_PdfFormat_PdfIconImageHeightWasNotChanged,
                        Lang.SS_Common_Information,
                        MessageBoxIcon.Information);
                }
                else
                {
                    // Assigned before saving, as in the change handler, so the save stores the
                    // default.
                    ViewModel.PdfIconImageHeightCentimeters =
                        GlobalConstants.ApplicationDefaultPdfIconImageHeightCentimeters;

                    ViewModel.SaveSettings();

                    MessageBoxEx.Show(
                        Window.GetWindow(this),
                        Lang.PC_Settings_PdfFormat_PdfIconImageHeightHasBeenSuccessfullyChanged,
                        Lang.SS_Common_Information,
                        MessageBoxIcon.Information);
                }
            }
            catch (Exception exc)
            {
                MessageBoxEx.Show(Window.GetWindow(this), exc.Message, Lang.SS_Common_Error, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// This and the following Clicked handlers pass no value of their own; each one saves the
        /// whole view model, so any other pending edits in it are persisted as well.
        /// </summary>
        private void SiteNameClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void SiteNumberClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void OpertorClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void FileNameClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void CommentsClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void DischargeChartsClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void MeasurementSummaryClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void QualityControlClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void AutomatedBeamCheckClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void PressureCalibrationClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void SupplementalDataClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void TimeLocationSensorBoxesClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void StationsAveragingDischargeClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void WidthAreaPerimeterBoxClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void SnrDepthVelocityBoxClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void TemperatureDepthVelocityBoxClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void DischargeAndSettingsBoxesClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void SummaryBoxClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        private void ConfigurationChangesBoxClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        /// <summary>
        /// Works like the other checkbox handlers, but it also shows a notice about the rendering
        /// change.
        /// </summary>
        private void RenderingCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
            // Shown only after SaveSettings returns, so an exception thrown while saving leaves
            // this handler before the notice appears.
            MessageBoxEx.Show(
                Window.GetWindow(this),
                Lang.PC_Settings_PdfFormat_PdfRenderChangedMessage,
                Lang.SS_Common_Information,
                MessageBoxIcon.Information);
        }
    }
}
