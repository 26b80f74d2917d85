/*
 * Pairs one CTD measurement with a selection flag that a bound view can toggle. Setting IsSelected
 * to a different value raises PropertyChanged so that bindings refresh, while the measurement is
 * fixed when the object is built.
 */
using System.ComponentModel;
using Talrarel.Ctd.CtdMeasurements;

namespace Talrarel.Ctd.Dialogs.Export
{
    public class FieldModel : INotifyPropertyChanged
    {
        #region Fields

        private bool _isSelected;

        #endregion Fields

        public FieldModel(ICtdMeasurement ctdMeasurement, bool isSelected)
        {
            // The constructor writes the backing field directly, so the starting selection raises
            // no change notification.
            _isSelected = isSelected;
            CtdMeasurement = ctdMeasurement;
        }

        #region Properties

        public ICtdMeasurement CtdMeasurement { get; private set; }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Assigning the value the flag already holds is ignored, so listeners only hear
                // about real changes.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        #endregion Properties

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
