/*
 * Holds which button closed a message box: its zero-based index in the button list and its label.
 */
namespace TalteVan.Clients.Wpf.Controls.MessageBox
{
    public class MessageBoxResult
    {
        public MessageBoxResult(int buttonIndex, string buttonText)
        {
            ButtonIndex = buttonIndex;
            ButtonText = buttonText;
        }

        public int ButtonIndex { get; }
        public string ButtonText { get; }
    }
}
