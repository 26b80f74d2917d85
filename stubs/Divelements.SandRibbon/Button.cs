// Stand-in for Divelements.SandRibbon's Button:
// a ribbon button showing its Text, raising Activate when clicked, opening its Popup when it
// has one, and keeping a checked state for toggle use.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Divelements.SandRibbon
{
    public class Button : ButtonBase
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(Button), new PropertyMetadata(null, (d, e) => ((Button)d).Content = e.NewValue));

        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool), typeof(Button), new PropertyMetadata(false));

        public static readonly RoutedEvent ActivateEvent = EventManager.RegisterRoutedEvent(
            "Activate", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Button));

        static Button()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Button), new FrameworkPropertyMetadata(typeof(System.Windows.Controls.Button)));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        private Popup _popup;

        /// <summary>
        /// The drop-down; a logical child, so it shares the button's data context.
        /// </summary>
        public Popup Popup
        {
            get { return _popup; }
            set
            {
                if (_popup != null) RemoveLogicalChild(_popup);
                _popup = value;
                if (_popup != null) AddLogicalChild(_popup);
            }
        }

        public event RoutedEventHandler Activate
        {
            add { AddHandler(ActivateEvent, value); }
            remove { RemoveHandler(ActivateEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (Popup != null)
            {
                Popup.PlacementTarget = this;
                Popup.Placement = PlacementMode.Bottom;
                Popup.IsOpen = true;
            }
            RaiseEvent(new RoutedEventArgs(ActivateEvent, this));
        }
    }
}
