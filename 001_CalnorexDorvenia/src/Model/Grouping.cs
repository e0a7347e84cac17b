/*
 * An observable collection with a key. Items are added to the inner list at construction, so that
 * initial fill raises no change events.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Calnorex.Dorvenia.Model
{
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; private set; }

        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
