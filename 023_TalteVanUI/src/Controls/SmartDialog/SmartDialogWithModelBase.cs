/*
 * Dialog bases whose view model is the DataContext and is disposed, if it is disposable, after the
 * dialog closes. The async variants set their result before running the base close chain, and the
 * variant with one type parameter uses the view model type as the result type.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.UI.Controls.SmartDialog
{
    public class SmartDialogWithModelBase<TViewModel> : SmartDialogBase where TViewModel : ModelBase
    {
        public TViewModel ViewModel
        {
            // The cast throws if DataContext holds another type; null passes through.
            get { return (TViewModel)DataContext; }
            set
            {
                if (ReferenceEquals(DataContext, value))
                    return;

                DataContext = value;
            }
        }

        public bool IsClosed { get; private set; }

        /// <summary>
        /// Closes the view first, then marks the dialog closed and disposes the view model.
        /// </summary>
        protected override void Close()
        {
            base.Close();

            IsClosed = true;

            // dispose the view-model
            (ViewModel as IDisposable)?.Dispose();
        }
    }

    public class SmartDialogWithModelBaseAsync<TViewModel, T> : SmartDialogWithModelBase<TViewModel> where TViewModel : ModelBase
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
            // base.Close here is SmartDialogWithModelBase.Close, not the override above, so the
            // result is set only once.
            _resultTaskCompletion.SetResult(result);

            base.Close();
        }

        #region Private and protected members

        private readonly TaskCompletionSource<T> _resultTaskCompletion = new TaskCompletionSource<T>();

        #endregion
    }

    public class SmartDialogWithModelBaseAsync<TViewModel> : SmartDialogWithModelBaseAsync<TViewModel, TViewModel> where TViewModel : ModelBase
    {
    }
}
