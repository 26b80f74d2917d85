/*
 * Code-behind for the settings window, whose button handlers validate and edit the view model.
 * Only the OK path persists anything, through SaveSettings, and then closes; Cancel just closes.
 * The map handlers open CustomMapServerDialog with the tile configurations of all editable maps.
 * If a cache folder already exists under the returned layer name, they ask before deleting it and
 * give up if the user declines or the delete fails. The image handlers add, remove and reorder
 * entries in GeoreferencedImages. Each successful map or image edit sets CustomMapsUpdated or
 * GeoreferencedImagesUpdated to true on the view model.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.CtdMeasurements;
using Talrarel.Ctd.Dialogs.Maps;
using Talrarel.Ctd.GeoreferencedImages;
using Talrarel.Ctd.Map;
using Talrarel.Ctd.SharedModels.GeoreferencedImages;
using Talrarel.Framework.UI;
using Talrarel.Globals;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.Dialogs.Settings
{
    public sealed partial class SettingsDialog : MvvmWindow<SettingsDialogModel>
    {
        public SettingsDialog()
        {
            InitializeComponent();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OKButtonClick(object sender, RoutedEventArgs e)
        {
            // Stays null when validation passes; a non-empty message blocks saving.
            string errorMessage = null;

            if (!ViewModel.IsLanguageUpdated) // Charts tab is disabled during language update.
            {
                // Time as the common axis is rejected for any sample list type except Raw, and
                // depth is rejected for Raw, so each axis choice is valid for only part of the
                // list types.
                if (ViewModel.ChartsCommonAxisCtdMeasurement == CtdTimeMeasurement.Instance && ViewModel.ChartsSampleListType != SampleListType.Raw)
                {
                    errorMessage = Lang.Dialogs_Settings_Charts_ErrorMessage_TimeIsOnlyValidForRaw;
                }
                else if (ViewModel.ChartsCommonAxisCtdMeasurement == CtdDepthMeasurement.Instance && ViewModel.ChartsSampleListType == SampleListType.Raw)
                {
                    errorMessage = Lang.Dialogs_Settings_Charts_ErrorMessage_DepthIsNotValidForRaw;
                }
            }

            // On an error the window stays open and no setting is saved, so the user can correct
            // the choice.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBox.Show(this, errorMessage, Lang.Dialogs_Settings_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Reached only after validation passes, so invalid chart combinations are never
            // persisted.
            ViewModel.SaveSettings();

            Close();
        }

        private void MapEditButtonClick(object sender, RoutedEventArgs e)
        {
            // Edits the selected map's configuration; the editable maps' configurations go along
            // with it as the second argument.
            var dialog = new CustomMapServerDialog(ViewModel.MapsSelectedMap.TileLayerConfiguration,
                                                   ViewModel.Maps.Where(m => m.IsEditable).Select(m => m.TileLayerConfiguration).ToArray())
            {
                Owner = this
            };
            if (dialog.ShowDialog() == true)
            {
                // The cache folder is keyed by the returned layer name. An existing folder must be
                // deleted with the user's consent first; declining or a failed delete returns and
                // leaves the map unchanged.
                var mapFolder = Constants.GetMapCacheFolder(dialog.UpdatedTileLayerConfiguration.LayerName);
                if (Directory.Exists(mapFolder))
                {
                    if (MessageBoxResult.OK != MessageBox.Show(this, Lang.Dialogs_CustomMaps_Message_AskRemoveOldCachedFiles, Lang.Dialogs_CustomMaps_Title, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK))
                    {
                        return;
                    }

                    if (!CommonUtilities.TryDeleteFolder(mapFolder))
                    {
                        MessageBox.Show(this, Lang.Dialogs_CustomMaps_Message_ErrorRemovingOldCachedFiles, Lang.Dialogs_CustomMaps_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                // The new configuration is applied only after any existing cache folder has been
                // cleared.
                ViewModel.MapsSelectedMap.TileLayerConfiguration = dialog.UpdatedTileLayerConfiguration;
                ViewModel.CustomMapsUpdated = true;
            }
        }

        private void MapAddNewButtonClick(object sender, RoutedEventArgs e)
        {
            // Same flow as the edit handler, but null is passed where the edit handler passes the
            // selected map's configuration.
            var dialog = new CustomMapServerDialog(null, ViewModel.Maps.Where(m => m.IsEditable).Select(m => m.TileLayerConfiguration).ToArray())
            {
                Owner = this
            };
            if (dialog.ShowDialog() == true)
            {
                string mapFolder = Constants.GetMapCacheFolder(dialog.UpdatedTileLayerConfiguration.LayerName);
                if (Directory.Exists(mapFolder))
                {
                    if (MessageBoxResult.OK != MessageBox.Show(this, Lang.Dialogs_CustomMaps_Message_AskRemoveOldCachedFiles, Lang.Dialogs_CustomMaps_Title, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK))
                    {
                        return;
                    }

                    if (!CommonUtilities.TryDeleteFolder(mapFolder))
                    {
                        MessageBox.Show(this, Lang.Dialogs_CustomMaps_Message_ErrorRemovingOldCachedFiles, Lang.Dialogs_CustomMaps_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                var newMap = new MapModel(dialog.UpdatedTileLayerConfiguration);

                // The new map is added first and then selected, so the selection refers to an item
                // already in the list.
                ViewModel.Maps.Add(newMap);
                ViewModel.CustomMapsUpdated = true;
                ViewModel.MapsSelectedMap = newMap;
            }
        }

        private void MapDeleteButtonClick(object sender, RoutedEventArgs e)
        {
            // Unlike the cache prompts, the default result here is Cancel, so accepting the
            // default does not delete the map.
            if (MessageBoxResult.OK != MessageBox.Show(this, Lang.Dialogs_CustomMaps_Message_AskDeleteCustomMap, Lang.Dialogs_CustomMaps_Title, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel))
            {
                return;
            }

            // The folder path is taken before removal because MapsSelectedMap is replaced two
            // steps later.
            string mapFolder = Constants.GetMapCacheFolder(ViewModel.MapsSelectedMap.TileLayerConfiguration.LayerName);

            ViewModel.Maps.Remove(ViewModel.MapsSelectedMap);

            ViewModel.CustomMapsUpdated = true;
            // Falls back to the first map, which requires at least one map to remain after the
            // removal.
            ViewModel.MapsSelectedMap = ViewModel.Maps[0];

            // The map is already removed at this point; a failed folder delete is only reported
            // and is not rolled back.
            if (!CommonUtilities.TryDeleteFolder(mapFolder))
            {
                MessageBox.Show(this, Lang.Dialogs_CustomMaps_Message_ErrorDeletingMapCacheFolderButMapRemoved, Lang.Dialogs_CustomMaps_Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void GeoreferencedImagesAddNewButtonClick(object sender, RoutedEventArgs e)
        {
            // Accepts a single existing file of any type; decoding decides whether it is a usable
            // image.
            var dialog = new OpenFileDialog
                         {
                             Filter = Lang.Common_AllFiles + " (*.*)|*.*",
                             Multiselect = false,
                             CheckFileExists = true,
                             CheckPathExists = true
                         };

            if (dialog.ShowDialog(this) == false)
            {
                return;
            }

            string errorMessage = null;

            try
            {
                // Decode errors from BitmapImage or GeoreferencedImage surface as
                // NotSupportedException or IOException and are caught below.
                var bitmap = new BitmapImage(new System.Uri(dialog.FileName));
                var image = new GeoreferencedImage(bitmap, GeoreferencedImageProjection.LinearWorld);

                // Paths are compared after ToLowerInvariant, so "C:\Img\A.png" and "c:\img\a.png"
                // count as the same image. Throwing IOException sends the duplicate case through
                // the same error display as load failures.
                if (ViewModel.GeoreferencedImages.Any(i => i.FilePath.ToLowerInvariant() == image.ImagePath.ToLowerInvariant()))
                {
                    throw new IOException(Lang.MainWindow_GeoImages_ImageAlreadyLoaded);
                }

                var imageModel = new GeoreferencedImageModel(image.ImagePath, image.Projection, true, 0);
                // Subscribes the view model to the new item so its later property changes reach
                // GeoreferencedImagesItemPropertyChanged.
                imageModel.PropertyChanged += ViewModel.GeoreferencedImagesItemPropertyChanged;

                ViewModel.GeoreferencedImages.Add(imageModel);
                ViewModel.GeoreferencedImagesUpdated = true;
                // Selects the item just appended: with three images the new one is at index 2.
                ViewModel.GeoreferencedImagesSelectedIndex = ViewModel.GeoreferencedImages.Count - 1;
            }
            catch (NotSupportedException x) // GeoreferencedImage exceptions.
            {
                errorMessage = x.Message;
            }
            catch (IOException x)
            {
                errorMessage = x.Message;
            }

            // Set only by the two catch blocks; exceptions of other types are not caught here.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBox.Show(this, errorMessage, "CastAway™-CTD", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void GeoreferencedImagesDeleteButtonClick(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.OK != MessageBox.Show(this, Lang.MainWindow_GeoImages_DeleteGeoImage, "CastAway™-CTD", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel))
            {
                return;
            }

            // Removes the entry at the selected index, which must point at an existing entry.
            ViewModel.GeoreferencedImages.RemoveAt(ViewModel.GeoreferencedImagesSelectedIndex);
            ViewModel.GeoreferencedImagesUpdated = true;
        }

        private void GeoreferencedImagesMoveUpButtonClick(object sender, RoutedEventArgs e)
        {
            // Swaps the selection with the entry above it; the selected index must be at least 1.
            ViewModel.GeoreferencedImages.Move(ViewModel.GeoreferencedImagesSelectedIndex, ViewModel.GeoreferencedImagesSelectedIndex - 1);
            ViewModel.GeoreferencedImagesUpdated = true;
        }

        private void GeoreferencedImagesMoveDownButtonClick(object sender, RoutedEventArgs e)
        {
            // Swaps the selection with the entry below it; the selected index must be below Count
            // - 1.
            ViewModel.GeoreferencedImages.Move(ViewModel.GeoreferencedImagesSelectedIndex, ViewModel.GeoreferencedImagesSelectedIndex + 1);
            ViewModel.GeoreferencedImagesUpdated = true;
        }
    }
}
