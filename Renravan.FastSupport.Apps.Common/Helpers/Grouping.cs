/*
 * Pairs a key with an observable collection of items; the constructor copies the given items in
 * order, and KeyReplace is a second key that can be set at any time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Renravan.FastSupport.Apps.Common.Helpers
{
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; private set;}
        public K KeyReplace { get; set; }

        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                Items.Add(item);
        }
    }
}
