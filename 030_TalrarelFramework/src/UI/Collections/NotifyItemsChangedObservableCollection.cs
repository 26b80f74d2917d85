/*
 * An ObservableCollection that subscribes to PropertyChanged on every item it holds and re-raises
 * each item change as its own ItemChanged event, carrying the item and the property name. A
 * CollectionChanged handler installed in the constructor keeps the subscriptions in step. Items
 * passed to the constructor are subscribed directly.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Talrarel.Framework.UI.Collections
{
    public sealed class NotifyItemsChangedObservableCollection<TItem> : System.Collections.ObjectModel.ObservableCollection<TItem> where TItem : INotifyPropertyChanged
    {
        public event EventHandler<NotifyItemsChangedObservableCollectionEventArgs<TItem>> ItemChanged;
        public NotifyItemsChangedObservableCollection()
        {
            Initialize();
        }
        public NotifyItemsChangedObservableCollection(System.Collections.Generic.IEnumerable<TItem> collection)
            : base(collection)
        {
            Initialize();
        }
        private void Initialize()
        {
            CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs args)
            {
                if (args.Action == NotifyCollectionChangedAction.Reset)
                {
                    // Clear raises Reset without OldItems, so the removed items' handlers could
                    // not be detached; Clear is therefore not supported.
                    throw new NotImplementedException("DO NOT USE CLEAR (cannot detach event handlers on clear).");
                }
                // Replace detaches the old item before attaching the new one, so replacing an item
                // with itself leaves exactly one subscription. Move matches neither branch and
                // keeps its handler.
                if (args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Replace)
                {
                    foreach (TItem removedItem in args.OldItems)
                        removedItem.PropertyChanged -= ItemPropertyChanged;
                }
                if (args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Replace)
                {
                    foreach (TItem addedItem in args.NewItems)
                        addedItem.PropertyChanged += ItemPropertyChanged;
                }
            };
            foreach (var item in this)
                item.PropertyChanged += ItemPropertyChanged;
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyCollectionItemChanged((TItem)sender, e.PropertyName);
        }
        internal void NotifyCollectionItemChanged(TItem item, string propertyName)
        {
            if (ItemChanged != null)
            {
                ItemChanged(this, new NotifyItemsChangedObservableCollectionEventArgs<TItem>(item, propertyName));
            }
        }
    }
}
