/*
 * A Dictionary that raises CollectionChanged with a Reset action after each change made through
 * its own Add, Remove, Clear and indexer setter. These members hide the base ones rather than
 * override them. Calls made through a Dictionary or IDictionary reference change the data but
 * raise nothing.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace InterfaceLib
{
    public class NotifyDictionary<TKey, TValue> :
        Dictionary<TKey, TValue>, INotifyCollectionChanged
    {
        
        public event NotifyCollectionChangedEventHandler CollectionChanged = null;

        private void OnCollectionChanged()
        {
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged(this,
                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Adding a key that already exists is ignored silently, with no event and no exception.
        /// </summary>
        new public void Add(TKey key, TValue dg)
        {
            if (!this.ContainsKey(key))
            {
                base.Add(key, dg);
                OnCollectionChanged();
            }
        }

        new public bool Remove(TKey key)
        {
            bool removed = false;
            if (this.ContainsKey(key))
            {
                removed = base.Remove(key);
                OnCollectionChanged();
            }
            return removed;
        }

        /// <summary>
        /// Clearing an empty dictionary raises no event.
        /// </summary>
        new public void Clear()
        {
            if (this.Count != 0)
            {
                base.Clear();
                OnCollectionChanged();
            }
        }

        /// <summary>
        /// The setter notifies on every assignment, even when the stored value is unchanged.
        /// </summary>
        new public TValue this[TKey key]
        {
            get
            {
                return base[key];
            }
            set
            {
                base[key] = value;
                OnCollectionChanged();
            }
        }
    }
}
