/*
 * Wraps a sidebar item's displayed text so bindings are notified when it changes.
 */
using System.ComponentModel;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession
{
    public partial class MovingBoatSidebarItemModel : INotifyPropertyChanged
    {
        private string _displayText;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The value shown for the selected sample; set by the sidebar.</summary>
        public string DisplayText
        {
            get => _displayText;
            set
            {
                // Equal text, compared ordinally, raises no PropertyChanged, so bound views are
                // not refreshed needlessly.
                if (_displayText == value)
                    return;
                _displayText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayText)));
            }
        }
    }
}
