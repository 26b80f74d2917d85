/*
 * Holds one device's checked, active and listed state for a filter ribbon group and raises
 * PropertyChanged whenever one of them actually changes. Setting IsChecked through the property
 * also calls NotifyChildChanged on the owning FilterRibbonGroupModel.
 * SetIsCheckedDoNotNotifyDataFilter changes the same flag without that call. DisplayText depends
 * on IsListed, so a change to IsListed raises notifications for both names.
 */
using System;
using System.ComponentModel;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.Ribbon.Filter
{
    public class DeviceModel : INotifyPropertyChanged    
    {
        /// <summary>
        /// Owning group, called back by the IsChecked setter whenever the value changes, so it must
        /// be non-null before that setter is used.
        /// </summary>
        private readonly FilterRibbonGroupModel _filterRibbonGroupModel;
        private bool _isChecked;
        private readonly Guid _id;
        private readonly string _serialNumber;
        private bool _isActive;
        private bool _isListed;

        public DeviceModel(FilterRibbonGroupModel filterRibbonGroupModel, Guid id, string serialNumber, bool isChecked, bool isActive, bool isListed)
        {
            _filterRibbonGroupModel = filterRibbonGroupModel;            
            _id = id;
            _serialNumber = serialNumber;
            _isChecked = isChecked;
            _isActive = isActive;
            _isListed = isListed;
        }

        public Guid Id
        {
            get { return _id; }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
        }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    NotifyPropertyChanged("IsChecked");
                    _filterRibbonGroupModel.NotifyChildChanged();
                }
            }
        }

        /// <summary>
        /// Changes the flag and raises IsChecked for bindings but, unlike the property setter, does
        /// not call NotifyChildChanged on the owning group; an unchanged value raises nothing.
        /// </summary>
        internal void SetIsCheckedDoNotNotifyDataFilter(bool isChecked)
        {
            if (_isChecked != isChecked)
            {
                _isChecked = isChecked;
                NotifyPropertyChanged("IsChecked");
            }
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    NotifyPropertyChanged("IsActive");
                }
            }
        }

        public bool IsListed
        {
            get
            {
                return _isListed;
            }
            set
            {
                if (_isListed != value)
                {
                    _isListed = value;
                    NotifyPropertyChanged("IsListed");
                    NotifyPropertyChanged("DisplayText");
                }
            }
        }

        /// <summary>
        /// Serial number alone when listed; otherwise the serial number, a space and the localized
        /// not-listed text, so "A1" unlisted becomes "A1 " followed by that text.
        /// </summary>
        public string DisplayText
        {
            get
            {
                return SerialNumber + (IsListed ? "" : " " + Lang.Common_Devices_NotListed);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            // Copying the handler to a local means a subscriber removed between the null check and
            // the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
