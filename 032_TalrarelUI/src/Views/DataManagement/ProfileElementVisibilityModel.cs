/*
 * One entry in the list of profile elements that can be shown or hidden. It takes its name from
 * the view model's current profile field at the given element index. Its background colour is
 * picked by that index, and its foreground colour is chosen to contrast with the background.
 * Changing IsVisible raises a property change and then notifies the owning
 * DataManagementViewModel.
 */
using System.Windows.Media;
using Talrarel.Framework.UI;

namespace Talrarel.UI.Views.DataManagement
{
    public class ProfileElementVisibilityModel : ModelBase
    {
        #region Private Fields

        private readonly DataManagementViewModel _dataManagementViewModel;

        // ---

        private bool _isVisible = true;

        #endregion

        #region Constructor

        public ProfileElementVisibilityModel(DataManagementViewModel dataManagementViewModel, int elementIndex)
        {
            _dataManagementViewModel = dataManagementViewModel;

            ElementName = _dataManagementViewModel.ProfileField.ElementNames[elementIndex];

            // The index wraps around the colour list. For example, with 8 colours, element 9 uses
            // colour 1.
            Background =
                new SolidColorBrush(
                    PresentationConstants.ChartElementColors[elementIndex%
                                                             PresentationConstants.ChartElementColors.Count]);
            Foreground = new SolidColorBrush(UiUtilities.GetForegroundColor(Background.Color));
        }

        #endregion

        #region Public Properties

        public string ElementName { get; private set; }
        public SolidColorBrush Foreground { get; private set; }
        public SolidColorBrush Background { get; private set; }


        public bool IsVisible
        {
            get { return _isVisible; }

            set
            {
                // Returning early when the value is unchanged avoids extra notifications to the
                // view model.
                if (_isVisible == value)
                {
                    return;
                }

                _isVisible = value;
                NotifyPropertyChanged("IsVisible");

                _dataManagementViewModel.NotifyProfileElementsVisibilityItemChanged();
            }
        }

        #endregion
    }
}
