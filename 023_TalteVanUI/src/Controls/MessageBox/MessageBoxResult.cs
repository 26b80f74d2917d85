/*
 * Immutable record of the clicked button: its position in the button list and its caption.
 */
namespace TalteVan.UI.Controls.MessageBox
{
    public class MessageBoxResult
    {
        public MessageBoxResult(int buttonIndex, string buttonText)
        {
            ButtonIndex = buttonIndex;
            ButtonText = buttonText;
        }

        public int ButtonIndex { get; private set; }
        public string ButtonText { get; private set; }
    }
}
