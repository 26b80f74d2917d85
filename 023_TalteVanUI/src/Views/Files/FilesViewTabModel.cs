/*
 * Confirmation-driven reload paths for the files tab. ContinueWithChanges shows an OK/Cancel
 * question and records the answer in the shared _continueWithChanges flag, which each caller reads
 * after awaiting it. OpenFirmwareFile rebuilds every edited copy from FlowTrackerDataFile and
 * clears the change flags. For a FlowTracker1 file it can also delete the saved edit files.
 * OpenFirmwareFileForEdits loads the last saved edits instead, falling back to the raw file if
 * that fails. Two other handlers gate saving and FlowTracker1 editing behind the same prompt.
 */
using System;
using System.IO;
using System.Windows;
using TalteVan.Units;
using TalteVan.UI.Controls.MessageBox;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.Data;
using TalteVan.Localization;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace TalteVan.UI.Views.Files
{
    public partial class FilesViewTabModel:ModelBase
    {
        #region Message Box Methods

        private async void OpenFirmwareFile()
        {
            // Callers ignore the returned result and read _continueWithChanges, which
            // ContinueWithChanges sets before returning.
            await ContinueWithChanges(Lang.PC_OpenFile_FileTab_ReloadRawDataAndConfiguration);
            if (_continueWithChanges)
            {
                if (IsFlowTracker1File)
                {
                    // FlowTracker2 calculations are switched off before the second prompt, so they
                    // stay off even if that prompt is cancelled.
                    UseFlowTracker2Calculations = false;
                    await ContinueWithChanges(Lang.PC_OpenFile_FileTab_LockFlowTracker1File);
                    // Cancelling this second prompt only skips deleting the saved edit files; the
                    // reload below still runs.
                    if (_continueWithChanges)
                    {
                        // The edited data file and its settings file sit beside the source file,
                        // named by appending the two extensions to FileNameAndPath.
                        string fileName = FileNameAndPath + EditedFileExtension;
                        string settingsFilename = FileNameAndPath + EditsFileExtension;
                        if (File.Exists(fileName))
                            File.Delete(fileName);

                        if (File.Exists(settingsFilename))
                            File.Delete(settingsFilename);
                    }
                }

                EditedStationDataGridList = GetStationData(FlowTrackerDataFile);
                EditedSupplementalDataRecords = GetSupplementalData(FlowTrackerDataFile);
                EditedProperties = GetDataFileProperties(FlowTrackerDataFile);
                EditedConfiguration = GetConfiguration(FlowTrackerDataFile);
                // Rebuilds the per-point measurement details to match the freshly reloaded rows.
                // Rows without a Point are keyed by their own Id with a null value, and rows with
                // a Point are keyed by the Point's Id.
                _editedPointDictionary.Clear();
                foreach (FilesViewEditedStationData data in EditedStationDataGridList)
                {
                    if (data.Point == null)
                    {
                        _editedPointDictionary.Add(data.Id, null);
                    }
                    else
                    {
                        _editedPointDictionary.Add(data.Point.Id, FlowTrackerDataFileComplete.GetPointMeasurementDetails(data.Point));
                    }
                }

                // A null raw record list counts the same as an empty one: no supplemental data.
                if (RawSupplementalDataRecords != null)
                    HasSupplementalData = RawSupplementalDataRecords.Count > 0;
                else
                    HasSupplementalData = false;
                

                // The edited data now equals the file, so every change and reprocess marker is
                // cleared before the displays are refreshed.
                ConfigurationHasChanged = false;
                WarningSettingHasChanged = false;
                SomethingChangedShowOriginalData = false;
                ShowConfigurationChangesPanel = false;
                _reprocessSoundSpeedChange = false;
                UpdateDisplayedSettings();
                UpdateStationInformation();
                StationWarnings = GetWarnings();
                // Cleared so a stale OK cannot carry into the next caller that reads the flag.
                _continueWithChanges = false;
            }
        }

        /// <summary>
        /// Reload the last saved edited data.
        /// </summary>
        private async void OpenFirmwareFileForEdits()
        {
            await ContinueWithChanges(Lang.PC_OpenFile_FileTab_ReloadLastSavedEditedData);
            if (_continueWithChanges)
            {
                try
                {
                    // Any exception while loading or displaying the saved edits falls through to
                    // the recovery branch below.
                    GetEditedStationData();
                    UpdateDisplayedSettings();
                    UpdateStationInformation();
                    StationWarnings = GetWarnings();

                }
                catch (Exception ex)
                {
                    // Reuses the OK/Cancel question box to show the error text, and the answer is
                    // not used.
                    ContinueWithChanges(ex.Message);
                    //something went really wrong.  Failed to open the edited firmware file.  Reset everything.
                    //Leave the raw firmware file.
                    if (RawStationDataGridList != null)
                    {
                        EditedStationDataGridList = GetStationData(FlowTrackerDataFile);
                        EditedSupplementalDataRecords = GetSupplementalData(FlowTrackerDataFile);
                        EditedConfiguration = GetConfiguration(FlowTrackerDataFile);
                        EditedProperties = GetDataFileProperties(FlowTrackerDataFile);
                        UpdateDisplayedSettings();
                        UpdateStationInformation();
                        StationWarnings = GetWarnings();
                        // The time series is refreshed only when at least one station exists.
                        if (StationsCount > 0)
                        {
                            UpdateTimeSeriesFromArray();
                        }
                        IsFinishedLoadingFile = true;
                        IsBusy = false;

                    }
                    else
                    {
                        SerialNumber = "N/A";
                        FirmwareVersion = "N/A";
                    }

                }
                // Reset on both the success and the recovery path.
                _continueWithChanges = false;
            }
        }

        private async Task<MessageBoxResult> ContinueWithChanges(string msg)
        {
            MessageBoxResult result;
            // Buttons are OK at index 0 and Cancel at index 1, with OK as the default choice.
            var resultButton = await MessageBoxEx.ShowAsync(Window.GetWindow(AppContext.MainWindow), msg,
                    Lang.SS_Common_Question, null,
                    new[] { Lang.SS_Common_Ok, Lang.SS_Common_Cancel }, 0, MessageBoxIcon.Question);
            // A null result, such as a box closed without a button, is handled as Cancel.
            if(resultButton != null && resultButton.ButtonIndex == 0)
            {
                _continueWithChanges = true;
                result = MessageBoxResult.OK;
            }
            else
            {
                _continueWithChanges = false;
                result = MessageBoxResult.Cancel;
            }
            return result;
        }

        /// <summary>
        /// Handle generic save message box.
        /// </summary>
        private async void HandleSaveConfigurationQuestionMsgBox()
        {
            await ContinueWithChanges(Lang.PC_OpenFile_FileTab_SaveEditingChangesConfirmation);
            if (_continueWithChanges)
            {
                SaveEditedData();
            }
        }

        private async void EnableFlowTracker1FileEditing()
        {
            await ContinueWithChanges(Lang.PC_OpenFile_FileTab_EnableEditingOfFlowTracker1File);
            if (_continueWithChanges)
            {
                // Cleared before reloading so the flag does not stay true after this prompt.
                _continueWithChanges = false;
                ReloadFlowTracker1DataAndConfigurationToAllowEditing();
            }
            else
            {
                // Declining puts the unlock state back to locked.
                FileEditingIsUnLocked = false;
            }
        }
        #endregion
    }
}
