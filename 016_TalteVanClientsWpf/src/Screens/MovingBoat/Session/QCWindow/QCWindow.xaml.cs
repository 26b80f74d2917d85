/*
 * Shows the QC warnings of a moving-boat ADCP measurement in a data grid. Outside real-time mode,
 * it offers a context menu that shows or hides each warning type. When the DataContext changes,
 * the handlers move from the old model to the new one and the warnings and menu are rebuilt. A
 * rebuild regenerates the warnings, applies the remembered visibility for each type when not in
 * real time, pushes the result onto the samples and recreates the menu. Visibility choices live in
 * a static dictionary, so every instance of this control shares them.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

using TalteVan.Globals;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Clients.Wpf.Mvvm;

using TalteVan.AppLogic.Screens.MovingBoat.DataSession.QCWarnings;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.QCWindow
{
    /// <summary>
    /// Interaction logic for QCWindow.xaml
    /// </summary>
    public partial class QCWindow : UserControlBase<MovingBoatAdcpMeasurementModel>
    {
        /// <summary>
        /// Maps each warning type to its visibility. Types that were never toggled have no entry
        /// and read as visible through the getter below.
        /// </summary>
        private static Dictionary<MovingBoatQCWarningsType, bool> QCWarningsVisibilityStaticPersistence = new Dictionary<MovingBoatQCWarningsType, bool>();

        public QCWindow()
        {
            this.InitializeComponent();

            this.DataContextChanged += (sender, args) =>
            {
                // The handlers are detached from the old model before being attached to the new
                // one, so a replaced model stops raising events into this control.
                if (args.OldValue is MovingBoatAdcpMeasurementModel oldModel)
                {
                    oldModel.PropertyChanged -= ViewModelPropertyChanged;
                    oldModel.ConfigurationDataChanged -= ConfigurationDataChanged;
                    oldModel.QCWarnings.PropertyChanged -= QCWarningsPropertyChanged;
                }
                if (args.NewValue is MovingBoatAdcpMeasurementModel newModel)
                {
                    newModel.PropertyChanged += ViewModelPropertyChanged;
                    newModel.ConfigurationDataChanged += ConfigurationDataChanged;
                    newModel.QCWarnings.PropertyChanged += QCWarningsPropertyChanged;
                }

                // This runs on every DataContext change. The rebuild returns early when there is
                // no model or no DisplayData.
                CreateQCWarningsAndPopupMenu();
            };
        }
        private void QCWarningsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!GlobalUtilities.IsNullOrValue(e.PropertyName, nameof(this.ViewModel.QCWarnings.SelectedQCWarningIndex)))
            {
                return;
            }
            // A negative index such as -1, or one at or past the end of QCWarningsItems, would
            // make the indexer below throw, so nothing is scrolled.
            if (ViewModel.QCWarnings.SelectedQCWarningIndex < 0 || ViewModel.QCWarnings.SelectedQCWarningIndex >= ViewModel.DisplayData.QCWarningsItems.Count)
            {
                return;
            }
            this._dataGrid.ScrollIntoView(ViewModel.DisplayData.QCWarningsItems[ViewModel.QCWarnings.SelectedQCWarningIndex]);
        }
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An event from a model other than the current one removes its own subscription, so a
            // stale subscription is cleaned up on its first event.
            if (sender != this.ViewModel)
            {
                ((INotifyPropertyChanged)sender).PropertyChanged -= ViewModelPropertyChanged;
                return;
            }
            if (GlobalUtilities.IsNullOrValue(e.PropertyName, nameof(this.ViewModel.DisplayData)))
            {
                CreateQCWarningsAndPopupMenu();
            }
            if (GlobalUtilities.IsNullOrValue(e.PropertyName, nameof(this.ViewModel.SelectedSampleIndex)))
            {
                if (this.ViewModel.SelectedSampleIndex < 0 || this.ViewModel.SelectedSampleIndex >= this.ViewModel.Samples.Count)
                {
                    return;
                }
                // Only in real time does selecting a sample rebuild the warnings and scroll to the
                // last item. For example, with 5 warnings it scrolls to index 4; with none,
                // nothing scrolls.
                if (this.ViewModel.IsRealTime == true)
                {
                    CreateQCWarningsAndPopupMenu();
                    int warningIndex = ViewModel.DisplayData.QCWarningsItems.Count;
                    if (warningIndex > 0)
                    {
                        this._dataGrid.ScrollIntoView(ViewModel.DisplayData.QCWarningsItems[warningIndex - 1]);
                    }
                }
            }
        }
        private void ConfigurationDataChanged(object sender, EventArgs eventArgs)
        {
            // This uses the same self-removal of stale subscriptions as the property-changed
            // handler.
            if (sender != this.ViewModel)
            {
                ((MovingBoatAdcpMeasurementModel)sender).ConfigurationDataChanged -= ConfigurationDataChanged;
                return;
            }
            CreateQCWarningsAndPopupMenu();
        }


        private void CreateQCWarningsAndPopupMenu()
        {
            if (null == this.ViewModel?.DisplayData)
            {
                return;
            }
            ViewModel.QCWarnings.CreateQCWarnings();
            // In real time the stored visibility is skipped, so the warnings keep whatever
            // IsWarningVisible CreateQCWarnings gave them.
            if (!ViewModel.IsRealTime)
            {
                foreach (var qcWarnings in ViewModel.DisplayData.QCWarningsItems)
                {
                    qcWarnings.IsWarningVisible = GetQCWarningVisibilityFromStaticPersistenceState(qcWarnings.QCWarningsType);
                }
            }
            // This runs after the visibility step, so the samples reflect the shown and hidden
            // types before the menu is built.
            ViewModel.ApplyQCWarningsToSamples();
            CreatePopupMenu();
        }

        private void CreatePopupMenu()
        {
            if (null == this.ViewModel?.DisplayData)
            {
                return;
            }

            // Real-time mode has no filtering menu, and an existing menu is hidden rather than
            // removed.
            if (ViewModel.IsRealTime)
            {
                if ((null != this._dataGrid.ContextMenu) && (this._dataGrid.ContextMenu.Visibility != Visibility.Hidden))
                {
                    this._dataGrid.ContextMenu.Visibility = Visibility.Hidden;
                }
                return;
            }
            ObservableCollection<MovingBoatQCWarningsItemModel> qcWarnings = ViewModel.DisplayData.QCWarningsItems;
            // With no warnings, the previous menu stays as it was. Otherwise a fresh menu replaces
            // it, and a single None warning leaves that fresh menu empty.
            if (qcWarnings.Count == 0)
            {
                return;
            }

            this._dataGrid.ContextMenu = new ContextMenu();
            if ((qcWarnings.Count == 1) && (qcWarnings.First().QCWarningsType == MovingBoatQCWarningsType.None))
            {
                return;
            }
            // One checkable item is created per distinct warning type, and its IsChecked starts
            // from the stored visibility.
            var qcWarningTypeGroups = qcWarnings
                .GroupBy(qc => qc.QCWarningsType)
                .ToArray();
            for (int resultsIndex = 0; resultsIndex < qcWarningTypeGroups.Length; ++resultsIndex)
            {
                var qcWarningType = qcWarningTypeGroups[resultsIndex];
                var menuItem = new MenuItem()
                {
                    Header = qcWarningType.Key.Translate(),
                    IsCheckable = true,
                    IsChecked = GetQCWarningVisibilityFromStaticPersistenceState(qcWarningType.Key)
                };
                menuItem.Click += new RoutedEventHandler((sender, e) =>
                {
                    // The new state inverts the stored value, not IsChecked, and is then saved and
                    // copied to every warning in this group. For example, a type never toggled
                    // reads true, so the first click stores false and hides its warnings.
                    bool newVisibility = !GetQCWarningVisibilityFromStaticPersistenceState(qcWarningType.Key);
                    SetQCWarningVisibilityToStaticPersistenceState(qcWarningType.Key, newVisibility);
                    foreach (var qcw in qcWarningType)
                    {
                        qcw.IsWarningVisible = newVisibility;
                    }
                    ViewModel.ApplyQCWarningsToSamples();

                    // The charts are forced to re-notify so they redraw from the samples just
                    // updated.
                    if (ViewModel.DisplayData?.Charts != null)
                    {
                        foreach (var pwModel in ViewModel.DisplayData.Charts.GetPropertiesOfType<MovingBoatChartHolderModel>().Where(ch => ch != null))
                        {
                            pwModel.ChartModel.ForceNotifyAllChanged();
                        }
                    }
                });

                this._dataGrid.ContextMenu.Items.Add(menuItem);
            }
        }

        private static bool GetQCWarningVisibilityFromStaticPersistenceState(MovingBoatQCWarningsType qcWarningType)
        {
            if (QCWarningsVisibilityStaticPersistence.TryGetValue(qcWarningType, out bool visibilityState))
            {
                return visibilityState;
            }
            return true;
        }

        private static void SetQCWarningVisibilityToStaticPersistenceState(MovingBoatQCWarningsType qcWarningType, bool visibilityState)
        {
            QCWarningsVisibilityStaticPersistence[qcWarningType] = visibilityState;
        }
    }
}
