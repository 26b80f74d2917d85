/*
 * Adds an awaitable result to a dialog: ShowAsync shows the dialog and waits on a task that either
 * Close overload completes, the parameterless one with default(T). Close may run at most once per
 * instance, since SetResult throws if the task has already completed.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace TalteVan.UI.Controls.SmartDialog
{
    public class SmartDialogBaseAsync<T> : SmartDialogBase
    {
        public virtual async Task<T> ShowAsync(Window owner)
        {
            Show(owner);
            return await _resultTaskCompletion.Task;
        }

        protected override void Close()
        {
            _resultTaskCompletion.SetResult(default(T));

            base.Close();
        }

        // same as Close()
        protected void Close(T result)
        {
            _resultTaskCompletion.SetResult(result);

            base.Close();
        }

        #region Private and protected members

        private readonly TaskCompletionSource<T> _resultTaskCompletion = new TaskCompletionSource<T>();

        #endregion
    }
}
