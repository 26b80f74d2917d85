/*
 * Dialog for creating or editing a custom tile map server definition. It receives the
 * configuration being edited, which may be null for a new map, and the list of all custom maps,
 * used for name uniqueness and as copy sources. OK checks the name, the URL scheme, the URL
 * parameters and the subdomains, and shows one error message. It then opens a test dialog and
 * keeps the new configuration only if the test is confirmed. The copy button fills the view-model
 * fields from another custom map.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Talrarel.Ctd.Map;
using Talrarel.Ctd.Settings;
using Lang = Talrarel.Globals.Localization.Lang;

namespace Talrarel.Ctd.Dialogs.Maps
{
    public sealed partial class CustomMapServerDialog : Window
    {
        /// <summary>
        /// The configuration being edited, or null for a new map. It is compared by name in the
        /// duplicate check and by reference when choosing copy sources.
        /// </summary>
        private readonly TileLayerConfiguration _editedTileLayerConfiguration;
        //
        // Properties...
        //
        public TileLayerConfiguration UpdatedTileLayerConfiguration { get; private set; }
        /// <summary>
        /// Must not be null, because OK and the copy button call Any and Where on it.
        /// </summary>
        public TileLayerConfiguration[] AllCustomMaps { get; private set; }

        //
        // View model...
        //

        public CustomMapServerDialogModel ViewModel { get; set; }

        //
        // Constructors...
        //

        public CustomMapServerDialog(TileLayerConfiguration tileLayerConfiguration, TileLayerConfiguration[] allCustomMaps)
        {
            _editedTileLayerConfiguration = tileLayerConfiguration;
            ViewModel = new CustomMapServerDialogModel(tileLayerConfiguration);
            AllCustomMaps = allCustomMaps;
            InitializeComponent();
            // The view model is set as DataContext after InitializeComponent, so bindings resolve
            // against it.
            DataContext = ViewModel;
        }

        //
        // Private methods...
        //

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            string errorMessage = null;

            string mapName = ViewModel.Name.Trim();
            string previousMapName = _editedTileLayerConfiguration == null ? null : _editedTileLayerConfiguration.LayerName;
            string url = ViewModel.ParameterizedUrl.Trim();

            //
            // Fix intported settings in old CTD format...
            //

            foreach (var param in TileLayer.AllParameters)
            {
                // Rewrites the lowercase spelling of each parameter to its spelling in
                // TileLayer.AllParameters. For example, "{z}" becomes "{Z}" if "{Z}" is in that
                // list. All later checks are case-sensitive, so this runs first.
                url = url.Replace(param.ToLowerInvariant(), param);
            }

            // The checks on name and URL form an if-else chain, so only the first failing check
            // sets errorMessage.
            if (string.IsNullOrEmpty(mapName))
            {
                errorMessage = Lang.Dialogs_CustomMaps_Error_SpecifyMapName;
            }
            else if (!MapSettings.CheckMapNameString(ViewModel.Name))
            {
                errorMessage = Lang.Dialogs_CustomMaps_Error_MapNameNotCorrect;
            }
            else if (AllCustomMaps.Any(m => m.LayerName != previousMapName && m.LayerName == mapName))
            {
                errorMessage = Lang.Dialogs_CustomMaps_Error_MapNameAlreadyExists;
            }
            else
            {
                if (string.IsNullOrEmpty(url))
                {
                    errorMessage = Lang.Dialogs_CustomMaps_Error_SpecifyUrl;
                }
                else
                {
                    if (!url.StartsWith("http://", System.StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase))
                    {
                        errorMessage = Lang.Dialogs_CustomMaps_Error_UrlMustStartWithHttpHttps;
                    }
                    else
                    {
                        //
                        // Check the parameteric url...
                        //

                        var updatedUrl = url;
                        int initialLength;
                        //
                        // Check if any parameter is used multiple times..
                        //
                        foreach (var parameterName in TileLayer.AllParameters)
                        {
                            // Replace removes every occurrence of the parameter. If the length
                            // drops by more than one copy of the name, the parameter appeared at
                            // least twice. Example: "{X}" is 3 characters, and two occurrences
                            // shrink the URL by 6, which is more than 3. After the loop,
                            // updatedUrl has all known parameters stripped, ready for the brace
                            // check.
                            initialLength = updatedUrl.Length;
                            updatedUrl = updatedUrl.Replace(parameterName, "");
                            if (updatedUrl.Length + parameterName.Length < initialLength)
                            {
                                errorMessage = Lang.Dialogs_CustomMaps_Error_UrlParameterUsedMultipleTimes + " " + parameterName;
                                break;
                            }
                        }

                        //
                        // If everything is OK so far - check for the correct syntax ...
                        //

                        if (string.IsNullOrEmpty(errorMessage))
                        {
                            //
                            // Remaining symbols must not be brackets...
                            //
                            if (updatedUrl.Contains("{") || updatedUrl.Contains("}"))
                            {
                                // A brace that survives stripping means an unrecognized parameter
                                // name or a stray bracket.
                                errorMessage = Lang.Dialogs_CustomMaps_Error_UrlInvalidParameterOrBrackets;
                            }

                        }

                        if (string.IsNullOrEmpty(errorMessage))
                        {
                            //
                            // Check the XYZ combinations..
                            //
                            var containsX = url.Contains("{X}");
                            // The presence checks use url rather than updatedUrl, because
                            // updatedUrl has the parameters removed.
                            var containsY = url.Contains("{Y}");
                            var containsZ = url.Contains("{Z}");
                            var containsQ = url.Contains("{Q}");
                            // Accepted forms are {Q} alone, or all three of {X}, {Y} and {Z}. The
                            // following are rejected: {Q} combined with any of X, Y or Z; a
                            // partial set such as {X}{Y}; and none of the four.
                            if (containsQ)
                            {
                                if (containsX || containsY || containsZ)
                                {
                                    errorMessage = Lang.Dialogs_CustomMaps_Error_UrlInvalidQxyzCombination;
                                }
                            }
                            else if (containsX || containsY || containsZ)
                            {
                                if (!(containsX && containsY && containsZ))
                                {
                                    errorMessage = Lang.Dialogs_CustomMaps_Error_UrlIncompleteXyzCombination;
                                }
                            }
                            else
                            {
                                //
                                // Nothing specified...
                                //
                                errorMessage = Lang.Dialogs_CustomMaps_Error_UrlXyzqNotSpecified;
                            }


                        }
                    }
                }
            }

            //
            // Check the subdomains...
            //

            string[] subdomains = MapSettings.SplitSubdomainsString(ViewModel.Subdomains);

            // This check runs after the chain even when an earlier check failed. Its message
            // replaces any earlier error, so only one message is shown.
            bool containsS = url.Contains("{S}");

            // {S} requires at least one subdomain, and subdomains require {S}.
            if (containsS && subdomains.Length == 0)
            {
                errorMessage = Lang.Dialogs_CustomMaps_Error_UrlSParameterUsedAndNotSpecified;
            }
            else if (!containsS && subdomains.Length > 0)
            {
                errorMessage = Lang.Dialogs_CustomMaps_Error_UrlSubtomainsPecifiedAndSParameterNotUsed;
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBox.Show(this, errorMessage, Lang.Dialogs_CustomMaps_Title, MessageBoxButton.OK, MessageBoxImage.Hand);

            }
            else
            {
                //
                // Everything is ready - open the Test Dialog...
                //

                var newTileLayer = new TileLayerConfiguration(mapName, url, ViewModel.MaxLevel, subdomains, ViewModel.MapDataProvidedBy);

                var dialog = new TestMapSettingsDialog(newTileLayer)
                {
                    Owner = this
                };

                var dialogResult = dialog.ShowDialog();

                // ShowDialog returns bool?, so both false and null count as not confirmed. This
                // dialog then stays open for further edits.
                if (dialogResult != true)
                {
                    //
                    // If the test was not confirmed - nothing should happen...
                    //
                    return;
                }

                //
                // Return the new layer...
                //
                UpdatedTileLayerConfiguration = newTileLayer;
                // A newly built configuration is returned, and the edited one is not modified.
                // Callers read UpdatedTileLayerConfiguration after a true result.
                DialogResult = true;
                Close();
            }
        }

        private void CopySettingsButtonClick(object sender, RoutedEventArgs e)
        {
            // The edited map is excluded by reference. For a new map, where the edited
            // configuration is null, every custom map is offered.
            var availableCopySources = AllCustomMaps.Where(m => m != _editedTileLayerConfiguration).ToArray();
            if (availableCopySources.Length == 0)
            {
                MessageBox.Show(this, Lang.Dialogs_CustomMaps_Error_NoCustomMapsDefined, Lang.Dialogs_CustomMaps_Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                var dialog = new CopyMapSettingsDialog(availableCopySources)
                {
                    Owner = this
                };

                var dialogResult = dialog.ShowDialog();

                if (dialogResult == true)
                {
                    var map = dialog.SelectedMap;
                    // Copies the URL, the subdomains (joined back into one string), the maximum
                    // level and the attribution. The name is left unchanged.
                    ViewModel.ParameterizedUrl = map.ParameterizedUrl;
                    ViewModel.Subdomains = MapSettings.ConcatenateSubdomains(map.Subdomains);
                    ViewModel.MaxLevel = map.MaxLevel;
                    ViewModel.MapDataProvidedBy = map.MapDataProvidedBy;
                }
            }
        }
    }
}
