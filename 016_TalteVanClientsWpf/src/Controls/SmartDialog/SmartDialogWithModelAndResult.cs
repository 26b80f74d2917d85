/*
 * Dialogs with a view model that also hand back a typed result. ShowAsync waits for the base
 * dialog to close, then returns Result, which stays at its default unless Close(result) stored a
 * value first. The one-parameter form uses the view model type as the result type.
 */
using TalteVan.Framework.UI.Mvvm;
using System.Windows;
using System.Threading.Tasks;

namespace TalteVan.Clients.Wpf.Controls.SmartDialog
{
    public class SmartDialogWithModelAndResult<TViewModel> : SmartDialogWithModelAndResult<TViewModel, TViewModel> where TViewModel : ModelBase
    {
        public SmartDialogWithModelAndResult()
        {
        }
    }

    public class SmartDialogWithModelAndResult<TViewModel, TResult> : SmartDialogWithModel<TViewModel> where TViewModel : ModelBase
    {
        public virtual async Task<TResult> ShowAsync(Window owner)
        {
            await base.ShowAsync(owner);
            return Result;
        }

        public TResult Result { get; private set; }

        protected void Close(TResult result)
        {
            Result = result;
            Close();
        }
    }
}
