using System.ComponentModel;
using Talrarel.Framework.UI.Collections;

namespace TalteVan.UI.Utilities
{
    public static class NotifyItemsChangedObservableCollectionExtensions
    {
        /// <summary>
        /// Empties the collection item by item, so the item handlers are detached (Clear is refused
        /// by the collection because a reset carries no items).
        /// </summary>
        public static void ClearEx<T>(this NotifyItemsChangedObservableCollection<T> collection) where T : INotifyPropertyChanged
        {
            while (collection.Count > 0)
                collection.RemoveAt(collection.Count - 1);
        }
    }
}
