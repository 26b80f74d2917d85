/*
 * A WPF UserControl that exposes DataContext as a typed IControlModel view model. The getter
 * casts, and setting the same reference again is skipped.
 */
using System.Windows.Controls;

namespace Talrarel.Framework.UI
{
    public class MvvmUserControl<TViewModel> : UserControl where TViewModel:class,IControlModel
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
