using System;

namespace TalteVan.UI.FormsX
{
    /// <summary>
    /// Tells which button closed a message box.
    /// </summary>
    public class MessageBoxEventArgs : EventArgs
    {
        public MessageBoxEventArgs(MessageBoxButtonType buttonType)
        {
            ButtonType = buttonType;
        }

        public MessageBoxButtonType ButtonType { get; private set; }
    }
}
