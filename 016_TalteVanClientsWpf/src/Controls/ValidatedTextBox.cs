/*
 * A validated text editor whose text box writes to the field's Text on every keystroke and becomes
 * read-only, not disabled, while the field is not enabled. It shrinks the box by the inverse of
 * the UI scale and enlarges its font by the same factor. Once loaded, it moves the caret to the
 * end of the text.
 */
using TalteVan.Clients.Wpf.Tools.Converters;
using TalteVan.Framework.UI.InputFields;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace TalteVan.Clients.Wpf.Controls
{
    public class ValidatedTextBox : ValidatedControl<IInputField>
    {
        public ValidatedTextBox()
        {
            TextBox = new TextBox();
            TextBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, new Binding("InputField.Text") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            TextBox.SetBinding(System.Windows.Controls.Primitives.TextBoxBase.IsReadOnlyProperty, new Binding("InputField.IsEnabled") { Source = this, Converter = InverseBoolConverter.Instance });            
            SetEditControl(TextBox);

            // At UIScale 1.25 the box is scaled by 0.8 and its font size is multiplied by 1.25.
            TextBox.LayoutTransform = new ScaleTransform(1 / WpfSettings.UIScale, 1 / WpfSettings.UIScale);
            TextBox.FontSize *= WpfSettings.UIScale;

            // To put cursor at the end when user picks field to edit.
            TextBox.Loaded += (sender, args) =>
            {
                // The caret move is queued at DataBind priority, so it runs after the Loaded
                // handler returns and reads the text present at that moment.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.DataBind,
                    new System.Action(() => {  TextBox.CaretIndex = TextBox.Text.Length; }));
            };
        }

        public TextBox TextBox { get; }
    }
}
