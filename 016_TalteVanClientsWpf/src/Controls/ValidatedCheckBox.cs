/*
 * A validated input built around a check box bound to the field's native bool value and enabled
 * state. The base control's label and error button are moved out of its own dock layout into a new
 * DockPanel with the check box docked left, so the label sits beside the box instead of above it.
 * That panel becomes the bordered edit control.
 */
using TalteVan.Framework.UI.InputFields.Selection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace TalteVan.Clients.Wpf.Controls
{
    public class ValidatedCheckBox : ValidatedControl<BoolSelectionField>
    {
        public ValidatedCheckBox()
        {
            DockPanel panel = new DockPanel();

            CheckBox = new CheckBox();
            panel.Children.Add(CheckBox);
            DockPanel.SetDock(CheckBox, Dock.Left);

            CheckBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("InputField.SelectedNativeValue") { Source = this });
            CheckBox.SetBinding(UIElement.IsEnabledProperty, new Binding("InputField.IsEnabled") { Source = this });
            CheckBox.VerticalAlignment = VerticalAlignment.Center;
            CheckBox.Margin = new Thickness(5.0, 0.0, 0.0, 0.0);

            Children.Remove(ErrorButton);
            // The button keeps the Dock.Right set by the base, so it docks right inside the new
            // panel.
            panel.Children.Add(ErrorButton);

            Children.Remove(Label);
            // Clearing the Dock.Top set by the base stops the label stacking above; as the panel's
            // last child it fills the space left between the check box and the error button.
            Label.SetValue(DockPanel.DockProperty, DependencyProperty.UnsetValue);
            Label.Margin = new Thickness(5.0, 3.0, 5.0, 3.0);
            panel.Children.Add(Label);

            SetEditControl(panel);
        }

        public CheckBox CheckBox { get; }
    }
}
