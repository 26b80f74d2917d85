/*
 * A dialog with a typed result: the constructor's default is returned when the window is closed
 * any other way, and Close(result) replaces it before closing so the awaiting ShowAsync sees it.
 */
using System.Windows;
using System.Threading.Tasks;

namespace TalteVan.Clients.Wpf.Controls.SmartDialog
{
    public class SmartDialogWithResult<T> : SmartDialogBase
    {
        public SmartDialogWithResult(T defaultResult)
        {
            Result = defaultResult;
        }

        public T Result { get; private set; }

        public virtual async Task<T> ShowAsync(Window owner)
        {
            await base.ShowAsync(owner);
            return Result;
        }

        protected void Close(T result)
        {
            Result = result;
            Close();
        }
    }
}
