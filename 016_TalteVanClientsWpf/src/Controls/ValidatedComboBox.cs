/*
 * A validated input whose edit control is a combo box listing the selection field's Items. The
 * selected value binds to the field's Text and the enabled state to IsEnabled. All bindings go
 * through this control's InputField property, so assigning a different field rebinds them.
 */
using TalteVan.Framework.UI.InputFields.Selection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace TalteVan.Clients.Wpf.Controls
{
    public class ValidatedComboBox : ValidatedControl<ISelectionField>
    {
        public ValidatedComboBox()
        {
            ComboBox = new ComboBox();
            ComboBox.Padding = new Thickness(2d, 0d, 2d, 0d);

            ComboBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("InputField.Items") { Source = this });
            ComboBox.SetBinding(Selector.SelectedValueProperty, new Binding("InputField.Text") { Source = this});
            ComboBox.SetBinding(UIElement.IsEnabledProperty, new Binding("InputField.IsEnabled") { Source = this });

            SetEditControl(ComboBox);
        }
        public ComboBox ComboBox { get; }
    }
}
