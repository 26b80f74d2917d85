/*
 * Carries the item whose property changed and that property's name, as raised by
 * NotifyItemsChangedObservableCollection.ItemChanged. Both values are fixed at construction.
 */
using System;
using System.ComponentModel;

namespace Talrarel.Framework.UI.Collections
{
    public class NotifyItemsChangedObservableCollectionEventArgs<TItem> : EventArgs where TItem : INotifyPropertyChanged
    {
        public NotifyItemsChangedObservableCollectionEventArgs(TItem item, string propertyName)
        {
            Item = item;
            PropertyName = propertyName;
        }
        public TItem Item { get; private set; }
        public string PropertyName { get; private set; }
    }
}
