/*
 * Base for bindable models: SetProperty stores a changed value and raises PropertyChanged, while
 * ForceNotifyAllChanged signals all properties at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using TalteVan.Globals;

namespace TalteVan.Framework.UI.Mvvm
{
    public class ModelBase : INotifyPropertyChanged
    {
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses default equality, so an equal value raises no event and returns false.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            // Raised after the write, so handlers read the new value; the name defaults to the
            // calling member's name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
         
        /// <summary>
        /// A null name tells listeners that every property may have changed.
        /// </summary>
        public void ForceNotifyAllChanged() => NotifyPropertyChanged(null);

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Overridable, but SetProperty raises the event directly and bypasses this method.
        /// </summary>
        protected virtual void NotifyPropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Calls compile only in DEBUG builds; dispatcher access is checked only once
        /// PlatformUtilities is initialized.
        /// </summary>
        [Conditional("DEBUG"), DebuggerStepThrough]
        private void VerifyProperty(string propertyName)
        {
            if (PlatformUtilities.IsInitialized)
            {
                PlatformUtilities.DispatcherVerifyAccess();
            }

            if (propertyName == null)
            {
                return;
            }

            _ = GetType().GetRuntimeProperty(propertyName) == null;
        }

        /// <summary>
        /// Same DEBUG-only dispatcher check as VerifyProperty, and also looks up the named
        /// property's runtime type.
        /// </summary>
        [Conditional("DEBUG"), DebuggerStepThrough]
        private void VerifySetProperty<T>(string propertyName)
        {
            if (PlatformUtilities.IsInitialized)
            {
                PlatformUtilities.DispatcherVerifyAccess();
            }

            if (propertyName == null)
            {
                return;
            }

            Type type = GetType();
            Type typeOfT = typeof(T);
            System.Reflection.PropertyInfo info = type.GetRuntimeProperty(propertyName);

            if (info != null)
            {
                _ = info.PropertyType != typeOfT;
            }
        }
    }
}
