/*
 * Base for view models that raise PropertyChanged. Derived classes call NotifyPropertyChanged with
 * the property name, and nothing is raised while no handler is subscribed.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;

namespace Talrarel.Framework.UI
{
    public abstract class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        [Conditional("DEBUG")]
        private void VerifyProperty(string propertyName)
        {
            var type = GetType();
            var propInfo = type.GetProperty(propertyName);
            var assert = propInfo != null;
        }
    }
}
