/*
 * Adds a sequence to an observable collection one item at a time, so bound lists see each item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalveno.EcoConnect3.ECModAlertMgr.Models
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}
