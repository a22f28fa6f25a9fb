/*
 * Wraps a ConcurrentDictionary with existence-checked adds and with removals that drain it one
 * entry at a time. Single lookups go straight to the dictionary, and the bulk removal methods hold
 * this instance's lock. Every removal goes through the extension below, which throws when the key
 * is missing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace MesSyStreaming.TestStandInterface
{
    public class ThreadSafeDictionary<TKey, TValue>
    {
        private readonly ConcurrentDictionary<TKey, TValue> dict = new ConcurrentDictionary<TKey, TValue>();
        private readonly object Lock = new object();

        public int Count()
        {
            return dict.Count;
        }

        public bool EntryExists(TKey key)
        {
            return dict.ContainsKey(key);
        }

        public bool EntryDoesNotExist(TKey key)
        {
            return !dict.ContainsKey(key);
        }

        public bool AddEntry(TKey key, TValue value)
        {
            // Returns false for a key already present. TryAdd also returns false if another thread
            // added the key after the check.
            return !EntryExists(key) && dict.TryAdd(key, value);
        }

        public bool AddEntry(TKey key, TValue value, Action actionWhenAdded)
        {
            if (!EntryExists(key))
            {
                bool itWasAdded = dict.TryAdd(key, value);

                // The callback runs after insertion, and only when this call added the entry.
                if (itWasAdded) { actionWhenAdded.Invoke(); }

                return itWasAdded;
            }
            else { return false; }
        }

        public bool GetEntry(TKey key, out TValue value)
        {
            return dict.TryGetValue(key, out value);
        }


        public void RemoveAll()
        {
            lock (Lock)
            {
                while (RemoveFirstEntry()) ;
            }
        }

        public void RemoveAll(out List<TValue> removedItems)
        {
            lock (Lock)
            {
                removedItems = new List<TValue>();
                // Values come out in enumeration order, which ConcurrentDictionary does not tie to
                // insertion order.
                while (RemoveFirstEntry(out TValue removedItem))
                {
                    removedItems.Add(removedItem);
                }
            }
        }

        public bool RemoveFirstEntry()
        {
            return RemoveFirstEntry(out TValue firstEntry);
        }
        public bool RemoveFirstEntry(out TValue firstEntry)
        {
            firstEntry = default(TValue);

            lock (Lock)
            {
                // The loop body runs at most once: it removes the first enumerated key and returns
                // true. An empty dictionary falls through to false.
                foreach (var kvp in dict)
                {
                    firstEntry = dict.Remove(kvp.Key);
                    return true;
                }
                return false;
            }
        }

        public void Remove(TKey key)
        {
            // Throws when the key is absent, through the extension below.
            dict.Remove(key);
        }

        public void Remove(TKey key, out TValue entry)
        {
            entry = dict.Remove(key);
        }
             
        public bool IsNotEmpty()
        {
            return !dict.IsEmpty;
        }

        public bool IsEmpty()
        {
            return dict.IsEmpty;
        }

    }


    public static class ConcurrentDictionaryExtensions
    {
        private static object locker = new object();

        /// <summary>
        /// One lock, shared by all dictionaries, serializes these removals. A missing key throws
        /// instead of returning false.
        /// </summary>
        public static TSource Remove<TKey, TSource>(this ConcurrentDictionary<TKey, TSource> dict, TKey Key)
        {
            lock (locker)
            {
                bool itWorked = dict.TryRemove(Key, out TSource removedEntry);
                if (itWorked)
                {
                    return removedEntry;
                }
                else
                {
                    throw new Exception("Could not remove item from ConcurrentDictionary.");
                }
            }
        }
    }

}
