/*
 * Shows a live beam-check chart fed by BeamCheckViewModel and lets the user switch averaging by
 * activating the chart. It also records incoming diagnostics and saves them to a file named by a
 * timestamp. The right soft button swaps between Record and Stop, and ShowHideRecordingButtons
 * derives which one to show from IsRecording and whether any data has arrived.
 * ViewModelPropertyChanged feeds the chart and both status labels, and it ends a recording by
 * itself once too many entries have piled up.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Appearance;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Utilities.BeamCheck
{
    public class BeamCheckView : ViewWithModelBase<BeamCheckViewModel>
    {
        public BeamCheckView() : base(Lang.HH_BeamCheck_Title)
        {
            InitializeComponent();
            
            ViewModel = new BeamCheckViewModel();
        }
        
        /// <summary>
        /// The chart callback toggles averaging only once data exists. The back button pops the
        /// view first and then stops any active recording, so leaving the view still saves or
        /// reports what was recorded.
        /// </summary>
        public void InitializeComponent()
        {
            FocusManager.Add(_beamCheckChart = AddChild(new BeamCheckChart(() =>
            {
                if (ViewModel.Data != null)
                {
                    ViewModel.IsAveraging = !ViewModel.IsAveraging;
                }
            })));
           
            _recordingInfoText = AddChild(new Label(new Rectangle(Frame.Width - 200, Frame.Height - 34 - 24, 194, 20))
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Color = Theme.BeamcheckRecording,
                IsVisible = false,
            });
            _averagingInfoText = AddChild(new Label(new Rectangle(6, Frame.Height - 34 - 24, 194, 20))
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Color = Theme.BeamcheckAveraging,
                IsVisible = false,
            });
            
            LeftSoftButton = AddChild(new Button(Lang.HH_Utilities_Title, ButtonType.SoftLeftWithArrow, (a, b) =>
            {
                View.Navigator.PopView();
                if (ViewModel.IsRecording)
                {
                    StopRecording();
                }
            }));
            _recordButton = AddChild(new Button(Lang.HH_BeamCheck_Record, ButtonType.SoftRight, UIUtilities.LoadLocalImage(this, "Record.png"), (a, b) =>
            {
                ViewModel.IsRecording = true;
                ShowHideRecordingButtons();
            }));
            _stopRecordingButton = AddChild(new Button(Lang.HH_BeamCheck_StopRecording, ButtonType.SoftRight, UIUtilities.LoadLocalImage(this, "Stop.png"), (a, b) =>
            {
                StopRecording();
            }));
            
            ShowHideRecordingButtons();
        }
        
        /// <summary>
        /// Nothing happens when no recording is active. An empty recording only clears the flag and
        /// shows an error. Otherwise the data is saved under RootDataFolder/DataFiles/Beamcheck, in
        /// a file named by local time as yyyyMMdd-HHmmss with the .ft_beamcheck extension.
        /// </summary>
        private void StopRecording()
        {
            if (!ViewModel.IsRecording)
            {
                return;
            }
                    
            if (ViewModel.RecordedData.Count == 0)
            {
                ViewModel.IsRecording = false;
                View.Navigator.PushPopupView(new MessageBox(Lang.HH_BeamCheck_NoDataCollected, Lang.SS_Common_Error));
            }
            else
            {
                var path = GlobalUtilities.PathCombine(GlobalPaths.RootDataFolder, "DataFiles", "Beamcheck", UIUtilities.UtcToLocalTime(DateTime.UtcNow).ToString("yyyyMMdd-HHmmss") + ".ft_beamcheck");
                try
                {
                    // The target folder is created before saving, because the view model writes
                    // straight to the path.
                    GlobalUtilities.CreateFolderForFileIfNeeded(path);
                    ViewModel.StopRecordingAndSaveRecordedData(path);
                    View.Navigator.PushPopupView(new MessageBox(Lang.HH_BeamCheck_FileSavedTo + ": " + Path.GetFileNameWithoutExtension(path), Lang.SS_Common_Information));
                }
                catch (Exception ex)
                {
                    // An exception that HandleCommonException reports as handled is absorbed here.
                    // Any other exception is rethrown, which skips the button refresh below.
                    if (!ex.HandleCommonException())
                    {
                        throw;
                    }
                }
            }
            
            ShowHideRecordingButtons();
        }
        
        /// <summary>
        /// ViewModel is still null when InitializeComponent calls this, so the checks guard against
        /// that. The Record button appears only after chart data has arrived.
        /// </summary>
        private void ShowHideRecordingButtons()
        {
            if ((ViewModel == null) || !ViewModel.IsRecording)
            {
                _recordButton.IsVisible = (ViewModel != null) && (ViewModel.Data != null);
                _stopRecordingButton.IsVisible = false;
                RightSoftButton = _recordButton.IsVisible ? _recordButton : null;
            }
            else
            {
                _recordButton.IsVisible = false;
                _stopRecordingButton.IsVisible = true;
                RightSoftButton = _stopRecordingButton;
            }
        }
        
        protected override void ViewModelPropertyChanged(string propertyName)
        {
            if (propertyName.IsNullOrValue(nameof(ViewModel.Data)))
            {
                // If neither button is visible, no data had arrived at the last refresh, so the
                // first data reveals the Record button.
                if (!_recordButton.IsVisible && !_stopRecordingButton.IsVisible)
                {
                    ShowHideRecordingButtons();
                }

                _beamCheckChart.SetData(ViewModel.Data);
                if (ViewModel.IsRecording)
                {
                    // The label shows the Recording text when the count is 0 or when the count
                    // modulo 5 is 4; otherwise it shows the count. For example, counts 1 to 3 show
                    // "n samples", while counts 4 and 9 show Recording.
                    _recordingInfoText.Text = (ViewModel.RecordedData.Count == 0) || (ViewModel.RecordedData.Count % 5 == 4) ?
                        Lang.HH_BeamCheck_Recording : 
                        ViewModel.RecordedData.Count.ToString(NumberFormatInfo.InvariantInfo) + " " + Lang.HH_BeamCheck_Samples;
                }
            }
            
            if (propertyName.IsNullOrValue(nameof(ViewModel.IsRecording)))
            {
                _recordingInfoText.IsVisible = ViewModel.IsRecording;
                // The text is reset on every start or stop, so a new recording begins with the
                // plain Recording text.
                _recordingInfoText.Text = Lang.HH_BeamCheck_Recording;
            }
            
            if (propertyName.IsNullOrValue(nameof(ViewModel.IsAveraging)))
            {
                _averagingInfoText.IsVisible = ViewModel.IsAveraging;
            }
            
            if (propertyName.IsNullOrValue(nameof(ViewModel.AveragingNumberOfSamples)))
            {
                // Counts 0 to 4 and any count whose remainder modulo 5 is 4 (9, 14, and so on)
                // show the Averaging text. For example, a count of 5 shows "5 samples".
                _averagingInfoText.Text = (ViewModel.AveragingNumberOfSamples <= 4) || (ViewModel.AveragingNumberOfSamples % 5 == 4) ?
                        Lang.HH_BeamCheck_Averaging :
                        ViewModel.AveragingNumberOfSamples.ToString(NumberFormatInfo.InvariantInfo) + " " + Lang.HH_BeamCheck_Samples;
            }
            
            // This check runs after every property change, whatever its name, and stops the
            // recording as soon as RecordedData holds more than 30 entries.
            if (ViewModel.IsRecording && (ViewModel.RecordedData.Count > 30))
            {
                StopRecording();
            }
        }

        private BeamCheckChart _beamCheckChart;
        private Button _recordButton;
        private Button _stopRecordingButton;
        private Label _recordingInfoText;
        private Label _averagingInfoText;
    }
}
