/*
 * Shows a coloured status icon for a SmartPageStatus value and, when the icon is clicked, a popup
 * with the status text. The icon colour is chosen from ranges of the enum, so the order of the
 * enum values decides the colour. Each change of the dependency property rebuilds the whole
 * content, with a new hyperlink wired to the click handler. Clicking the popup closes it and
 * raises PopupClicked.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Talrarel.BusinessLogic.Devices;
using System.Reflection;

namespace Talrarel.UI.UserControls
{
    public partial class SmartPageStatusControl : Label
    {
        public SmartPageStatusControl()
        {
            this.InitializeComponent();
            // Builds content for the default value, because the change callback does not run for a
            // default.
            RecreateContent();
        }

        /// <summary>
        /// Defaults to CommonNotSet; every change rebuilds the icon.
        /// </summary>
        public static readonly DependencyProperty SmartPageStatusProperty =
            DependencyProperty.Register(
                "SmartPageStatus", 
                typeof(SmartPageStatus),
                typeof(SmartPageStatusControl),
                new PropertyMetadata(SmartPageStatus.CommonNotSet, SmartPageStatusChanged));

        public event EventHandler PopupClicked;

        public SmartPageStatus SmartPageStatus
        {
            get { return (SmartPageStatus)GetValue(SmartPageStatusProperty); }
            set { this.SetValue(SmartPageStatusProperty, value); }
        }

        private static void SmartPageStatusChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            SmartPageStatusControl control = d as SmartPageStatusControl;
            control.RecreateContent();
        }

        private void RecreateContent()
        {
            // In the designer no icon is built, since the pack URI depends on the running entry
            // assembly.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Get color
            string color;
            // The ranges are inclusive and rely on the enum order: values from
            // SystemInfoRecorderUnder5Percent through FlowIntervalDurationSettingsNotValid are
            // red, CommonSettingsNotVerified through StandardSettingsSiteNameNotSpecified are
            // yellow, only CommonOk is green, and any value outside these ranges uses "None".
            if (SmartPageStatus >= SmartPageStatus.SystemInfoRecorderUnder5Percent &&
                SmartPageStatus <= SmartPageStatus.FlowIntervalDurationSettingsNotValid)
            {
                color = "Red";
            }
            else if (SmartPageStatus >= SmartPageStatus.CommonSettingsNotVerified &&
                SmartPageStatus <= SmartPageStatus.StandardSettingsSiteNameNotSpecified)
            {
                color = "Yellow";
            }
            else if (SmartPageStatus >= SmartPageStatus.CommonOk &&
                SmartPageStatus <= SmartPageStatus.CommonOk)
            {
                color = "Green";
            }
            else
            {
                color = "None";
            }

            // Create icon
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            // The URI names the entry assembly, so the Status*_32.png images must be resources of
            // the running executable.
            bi.UriSource = new
                System.Uri("pack://application:,,,/" +
                Assembly.GetEntryAssembly().GetName().Name + ";component/Images/Status" 
                + color + "_32.png");
            bi.EndInit();
        
            Image img = new Image() { Width = 32.0, Source = bi, Margin = new Thickness(5.0, 0.0, 0.0, 0.0) };

            // Create hyperlink
            Hyperlink hl = new Hyperlink();
            hl.Click += HyperlinkClicked;
            hl.Inlines.Add(img);
            // Clearing the decorations removes the hyperlink underline from the icon.
            hl.TextDecorations = null;

            // The inner label with no padding replaces this control's whole content, dropping the
            // previous hyperlink.
            Label label = new Label() { Content = hl, Padding = new Thickness(0.0) };
            
            Content = label;
        }

        private void HyperlinkClicked(object sender, RoutedEventArgs e)
        {
            String text = SmartPageStatusTranslator.Translate(SmartPageStatus);

            // A "|" in the translated text becomes a line break, so "A|B" is shown on two lines.
            text = text.Replace("|", "\r\n");

            StackPanel sp = new StackPanel() { Orientation = Orientation.Vertical, MaxWidth= 300, Margin = new Thickness(7.0, 5.0, 7.0, 5.0) };
            sp.Children.Add(new TextBlock() { Text = text, TextWrapping = TextWrapping.Wrap });

            Border b = new Border() 
            { 
                Child = sp, 
                Background = Brushes.LightYellow,
                CornerRadius = new CornerRadius(5.0),
                BorderBrush = Brushes.DarkBlue,
                BorderThickness = new Thickness(1.0)
            };

            // Each click creates a new popup; StaysOpen false closes it when the user clicks
            // outside.
            Popup p = new Popup();
            // Places the popup below the element that holds the hyperlink.
            p.PlacementTarget = (UIElement)((Hyperlink)sender).Parent;
            p.Child = b;
            // Transparency lets the border's rounded corners show without square edges.
            p.AllowsTransparency = true;
            p.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            p.StaysOpen = false;

            // A click inside the popup closes it and then notifies any PopupClicked subscribers,
            // with this control as sender.
            p.MouseDown += (param0, param1) =>
            {
                p.IsOpen = false;
                if (PopupClicked != null)
                {
                   PopupClicked.Invoke(this, new EventArgs());
                }
            };

            p.IsOpen = true;
        }
    }
}
