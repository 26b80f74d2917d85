/*
 * Main window view model that owns the status bar and status messages models and swaps the single
 * content view model shown in the window. Replacing or closing the content view disposes the
 * previous one when it implements IDisposable. Disposing this model disposes both child models,
 * and only on the first call.
 */
using System;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Views.LabAdv.Tools;

namespace TalteVan.UI.Views.Main
{
    public class MainWindowModel : ModelBase, IDisposable
    {
        #region Private Fields

        private ModelBase _contentViewModel;
        private bool _isDisposed;
        /// <summary>
        /// The LabAdv license check runs once, when the model is built, and later changes reach the
        /// UI only through the property setter.
        /// </summary>
        private bool _isLabAdvLogicEnabled = LabAdvLicenseManager.HasLicenses();

        #endregion

        #region Constructors

        public MainWindowModel()
        {
            // The status bar model receives this instance so that it can reach the main window
            // model.
            StatusBarModel = new MainStatusBarModel(this);
            StatusMessagesPopupControlModel = new StatusMessagesPopupControlModel();
        }

        #endregion

        #region Public Properties

        public MainStatusBarModel StatusBarModel { get; private set; }
        public StatusMessagesPopupControlModel StatusMessagesPopupControlModel { get; private set; }

        public bool IsLabAdvLogicEnabled
        {
            get { return _isLabAdvLogicEnabled; }
            set { SetProperty(ref _isLabAdvLogicEnabled, value); }
        }
        

        #endregion

        #region Public Content View Members

        public ModelBase ContentViewModel
        {
            get { return _contentViewModel; }
            private set
            {
                //prevent from being called twice.
                if (ReferenceEquals(_contentViewModel, value))
                {
                    return;
                }

                if (_contentViewModel != null)
                {
                    var disposableContentViewModel = _contentViewModel as IDisposable;
                    if (disposableContentViewModel != null)
                    {
                        disposableContentViewModel.Dispose();
                    }
                }
                _contentViewModel = value;
                NotifyPropertyChanged("ContentViewModel");
            }
        }

        public void OpenContentView<T>() where T : ModelBase, new()
        {
            // If the current content is already a T, or derives from T, no new instance is created
            // and the existing one stays.
            var newContentView = _contentViewModel as T;

            if (newContentView != null)
            {
                return;
            }

            ContentViewModel = new T();
        }

        public void OpenContentView(ModelBase contentView)
        {
            ContentViewModel = contentView;
        }

        public void CloseContentView()
        {
            // Setting null disposes the current content view model when it is disposable, then
            // raises the change notification.
            ContentViewModel = null;
        }

        #endregion

        #region Misc Methods

        /// <summary>
        /// Called to flag that this resource has been disposed
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            //Dispose of child models
            StatusBarModel.Dispose();
            StatusMessagesPopupControlModel.Dispose();
        }

        #endregion
    }
}
