/*
 * A WPF Grid whose typed ViewModel property reads and writes DataContext. It casts on read and
 * skips the write when the same reference is set again.
 */
using System.Windows.Controls;

namespace Talrarel.Framework.UI
{
    public class MvvmGrid<TViewModel> : Grid where TViewModel:class,IControlModel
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
