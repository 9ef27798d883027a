/*
 * An observable collection tagged with a Key and filled once from the given items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LanteVo.Data
{
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; private set; }

        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            // Adding through Items skips the per-item change notices that the public Add would
            // raise.
            foreach (var item in items)
                Items.Add(item);
        }
    }


}
