/*
 * View model for the status bar, holding the owning main window model, the application's task
 * manager and whether the device popup is open.
 */
using System;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Mvvm.SharedModels;

namespace TalteVan.UI.Views.Main
{
    public class MainStatusBarModel : ModelBase, IDisposable
    {
        private bool _isDevicePopupOpen;
        private bool _isDisposed;

        public MainStatusBarModel(MainWindowModel mainWindowModel)
        {
            MainWindowModel = mainWindowModel;
            // The task manager is read from AppContext once, when the model is constructed.
            TaskManager = AppContext.TaskManager;
        }


        public MainWindowModel MainWindowModel
        {
            get; private set;
        }

        public UserInterfaceTaskManager TaskManager
        {
            get; private set;
        }

        public bool IsDevicePopupOpen
        {
            get
            {
                return _isDevicePopupOpen;
            }
            set
            {
                SetProperty(ref _isDevicePopupOpen, value);
            }
        }

        /// <summary>
        /// Dispose only marks the model as disposed, and repeated calls return early.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
        }
    }
}
