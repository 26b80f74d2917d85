/*
 * Attached to a ListBox, scrolls the selected item into view after each selection change. The
 * scroll is queued on the dispatcher and preceded by UpdateLayout, so the item's layout is up to
 * date first. OnDetaching removes the handler that OnAttached added.
 */
using System;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace TalteVan.Clients.Wpf.Controls
{
    public class ScrollIntoViewForListBox : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox?.SelectedItem is null)
                return;

            listBox.Dispatcher.BeginInvoke(new Action(() =>
            {
                listBox.UpdateLayout();
                // The selection is checked again because it may be cleared between queuing and
                // running.
                if (listBox.SelectedItem != null)
                    listBox.ScrollIntoView(listBox.SelectedItem);
            }));
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }
    }
}
