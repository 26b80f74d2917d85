/*
 * Bindable state for the status panel. Message notifies on change and may be updated at any time,
 * while ButtonText is fixed at construction.
 */
using System.Windows;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.LabAdv.Tools
{
    public class LabAdvOperationStatusPanelModel : ModelBase
    {
        private string _message;

        /// <summary>
        /// Leaves both message and button text null.
        /// </summary>
        public LabAdvOperationStatusPanelModel() : this(null, null) { }

        public LabAdvOperationStatusPanelModel(string message, string buttonText)
        {
            _message = message;
            ButtonText = buttonText;
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value, "Message"); }
        }

        public string ButtonText { get; private set; }
    }
}
