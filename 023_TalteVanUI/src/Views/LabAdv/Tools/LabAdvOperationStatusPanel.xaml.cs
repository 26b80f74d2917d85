/*
 * Code-behind for a status panel that re-raises its inner button's click as a bubbling ButtonClick
 * routed event, so ancestors can handle it without reaching into the panel.
 */
using System.Windows;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.LabAdv.Tools
{
    public partial class LabAdvOperationStatusPanel : UserControlBase<LabAdvOperationStatusPanelModel>
    {
        public static readonly RoutedEvent ButtonClickEvent = EventManager.RegisterRoutedEvent("ButtonClick",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LabAdvOperationStatusPanel));

        public LabAdvOperationStatusPanel()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler ButtonClick
        {
            add { AddHandler(ButtonClickEvent, value); }
            remove { RemoveHandler(ButtonClickEvent, value); }
        }

        private void ButtonClicked(object sender, RoutedEventArgs e)
        {
            // The clicked element becomes the routed event's Source.
            RaiseEvent(new RoutedEventArgs(ButtonClickEvent, sender));
        }
    }
}
