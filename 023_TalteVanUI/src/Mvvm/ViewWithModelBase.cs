using System.ComponentModel;
using System.Linq;
using TalteVan.UI.FormsX;
using TalteVan.UI.Validation;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.UI.Mvvm
{
    /// <summary>
    /// Base for views backed by view-models.
    /// </summary>
    /// <typeparam name="T">Type of the view model.</typeparam>
    public abstract class ViewWithModelBase<T> : FormsX.View where T : ModelBase
    {
        private T _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewWithModelBase{T}"/> class.
        /// </summary>
        /// <param name="title">Title of the view.</param>
        protected ViewWithModelBase(string title)
            : base(title)
        {
        }

        /// <summary>
        /// Provides access to the view model backing the view.
        /// </summary>
        public T ViewModel
        {
            get
            {
                return _viewModel;
            }

            set
            {
                // Assigning the same model instance again is ignored, so it is not re-subscribed
                // or re-snapshotted.
                if (_viewModel == value)
                {
                    return;
                }
                if (_viewModel != null)
                {
                    // Unsubscribing the old model keeps a replaced model from updating this view.
                    _viewModel.PropertyChanged -= ViewModelPropertyChangedInternal;
                }

                _viewModel = value;

                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged += ViewModelPropertyChangedInternal;
                    // A null property name is passed to mean all properties, so the controls are
                    // filled from the new model.
                    ViewModelPropertyChanged(null);
                    // The original values are captured only after the controls show the model's
                    // values, so later edits compare against them.
                    RememberOriginalValues();
                }
            }
        }

        private void ViewModelPropertyChangedInternal(object sender, PropertyChangedEventArgs e)
        {
            ViewModelPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Handles changes to the bound view model property.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        protected virtual void ViewModelPropertyChanged(string propertyName)
        {
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            // The view model is disposed only if it implements IDisposable; the reference and its
            // subscription are left as they are.
            if (disposing && ViewModel != null)
            {
                var disposableViewModel = ViewModel as System.IDisposable;
                if (disposableViewModel != null)
                {
                    disposableViewModel.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the error state control given the <paramref name="validationResult"/>.
        /// </summary>
        /// <param name="validationResult">Validation result with the message to set.</param>
        protected void SetErrorControl(IValidationResult validationResult)
        {
            // Searches the flattened child list, so only controls at most two levels deep can be
            // found. When no control matches, no error is shown and focus is unchanged.
            var control = AllChildControls.OfType<ICanDisplayError>().FirstOrDefault(c => c.Validation == validationResult.Validation);
            if (control == null)
            {
                return;
            }
            control.ShowError(validationResult.ErrorMessage);
            FocusManager.FocusedControl = control;
        }
    }
}
