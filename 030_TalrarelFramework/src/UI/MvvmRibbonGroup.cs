/*
 * A RibbonGroup that exposes DataContext as a typed ViewModel. The getter casts, and setting the
 * current reference again changes nothing.
 */
using Divelements.SandRibbon;

namespace Talrarel.Framework.UI
{
    public class MvvmRibbonGroup<TViewModel> : RibbonGroup where TViewModel : class
    {
        public TViewModel ViewModel
        {
            get { return (TViewModel)DataContext; }
            set
            {
                if (DataContext == value)
                    return;
                DataContext = value;
            }
        }
    }
}
