/*
 * Holds any object in the Data dependency property of a Freezable, so that object can be set
 * through a WPF binding and read back through Data.
 */
using System.Windows;

namespace TalteVan.Clients.Wpf.Tools
{
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable needs this factory to create new instances, for example when it clones the
        /// proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get { return (object)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        // Using a DependencyProperty as the backing store
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy));
    }
}
