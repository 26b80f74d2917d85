/*
 * Code-behind for the ship track plot. The constructor puts a zoom-to-all item and a separator at
 * the top of the XAML context menu, then appends legend and copy-to-clipboard items, each after
 * its own separator. It also follows PropertyChanged on whichever ship track model is bound,
 * dropping the handler from the model it replaces.
 */
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.ShipTrack;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Mvvm;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.ShipTrack
{
    /// <summary>
    /// Interaction logic for MovingBoatShipTrackPlot.xaml
    /// </summary>
    public partial class MovingBoatShipTrackPlot : UserControlBase<MovingBoatShipTrackModel>
    {
        public MovingBoatShipTrackPlot()
        {
            InitializeComponent();

            ContextMenu.Items.Insert(0, ZoomToAllContextMenuItem.GetZoomToAllContextMenuItem());
            ContextMenu.Items.Insert(1, new Separator());

            ContextMenu.Items.Add(new Separator());
            ContextMenu.Items.Add(ChartContextMenuLegendItem.NewChartContextMenuLegendItem());

            ContextMenu.Items.Add(new Separator());
            ContextMenu.Items.Add(CopyToClipboardContextMenuItem.GetCopyToClipboardContextMenuItem(this));

            DataContextChanged += (sender, args) =>
            {
                if (args.OldValue is MovingBoatShipTrackModel oldModel)
                {
                    // Unsubscribing keeps a replaced model from calling back into this control.
                    oldModel.PropertyChanged -= ViewModelPropertyChanged;
                }

                if (args.NewValue is MovingBoatShipTrackModel newModel)
                {
                    newModel.PropertyChanged += ViewModelPropertyChanged;
                    // Runs the handler once with a null property name, so its check applies to the
                    // new model right away.
                    ViewModelPropertyChanged(this, new PropertyChangedEventArgs(null));
                }
            };
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // With no model bound, the chart's context menu is removed.
            if (ViewModel == null)
            {
                _chartControl.ContextMenu = null;
            }
        }
    }
}
