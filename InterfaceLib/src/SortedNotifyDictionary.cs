/*
 * The same notifying wrapper as NotifyDictionary, built on SortedDictionary, so keys enumerate in
 * comparer order. Only its own hiding Add, Remove, Clear and indexer setter raise a Reset
 * CollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;

namespace InterfaceLib
{
    /// <summary>
    /// Notified字典
    /// </summary>
    public class SortedNotifyDictionary<TKey, TValue> :
        SortedDictionary<TKey, TValue>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged = null;

        private void OnCollectionChanged()
        {
            if (this.CollectionChanged != null)
            {
                // A handler exception is caught and traced, so the change already made stands.
                // Handlers after the throwing one in the invocation list are not called.
                try
                {
                    this.CollectionChanged(this,
                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        new public void Add(TKey key, TValue dg)
        {
            if (!this.ContainsKey(key))
            {
                base.Add(key, dg);
                OnCollectionChanged();
            }
        }

        /// <summary>
        /// Removing a missing key returns false and raises no event.
        /// </summary>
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

        new public void Clear()
        {
            if (this.Count != 0)
            {
                base.Clear();
                OnCollectionChanged();
            }
        }

        new public TValue this[TKey key]
        {
            get
            {
                return base[key];
            }
            set
            {
                // The setter notifies on every assignment, even an unchanged one.
                base[key] = value;
                OnCollectionChanged();
            }
        }
    }
}
