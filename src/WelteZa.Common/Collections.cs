/*
 * Provides lock-guarded list and dictionary wrappers, a bounded object pool and a shared per-type
 * list pool. Each member takes the inner collection's lock for one operation only, so a sequence
 * of calls is not atomic as a whole, and enumeration walks a copy taken under the lock.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace WelteZa.Common
{
    /// <summary>
    /// A list that may be used from several threads; enumeration runs over a snapshot.
    /// </summary>
    public class SafeList<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public int Count
        {
            get { lock (items) return items.Count; }
        }

        public void Add(T item)
        {
            lock (items) items.Add(item);
        }

        public bool Remove(T item)
        {
            lock (items) return items.Remove(item);
        }

        public void Clear()
        {
            lock (items) items.Clear();
        }

        public bool TryGetByIndex(int index, [MaybeNullWhen(false)] out T item)
        {
            lock (items)
            {
                // The bounds check sits inside the lock so a concurrent Remove can't shrink the
                // list between the check and the read.
                if (index >= 0 && index < items.Count)
                {
                    item = items[index];
                    return true;
                }
            }

            // An index out of range, including a negative one or any index on an empty list,
            // returns false with item set to default.
            item = default;
            return false;
        }

        public T? FirstOrDefault()
        {
            // On an empty list this returns default(T), which for a value type such as int is 0
            // and can't be told apart from a stored 0.
            lock (items) return items.Count > 0 ? items[0] : default;
        }

        public T? LastOrDefault()
        {
            lock (items) return items.Count > 0 ? items[^1] : default;
        }

        /// <summary>
        /// The action runs over a snapshot and outside the lock, so it may change this list without
        /// breaking the loop; such changes don't show in the current pass.
        /// </summary>
        public void ForEach(Action<T> action)
        {
            foreach (var item in ToArray())
                action(item);
        }

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)ToArray()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private T[] ToArray()
        {
            lock (items) return items.ToArray();
        }
    }

    /// <summary>
    /// A dictionary that may be used from several threads; Add replaces the value of a known key.
    /// </summary>
    public class SafeDictionary<TKey, TValue> where TKey : notnull
    {
        private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();

        public int Count
        {
            get { lock (items) return items.Count; }
        }

        /// <summary>
        /// Assigning through the indexer makes a duplicate key overwrite the old value instead of
        /// throwing as Dictionary.Add would.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            lock (items) items[key] = value;
        }

        public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value)
        {
            lock (items) return items.TryGetValue(key, out value);
        }

        public void Clear()
        {
            lock (items) items.Clear();
        }

        public IEnumerable<TValue> GetValues()
        {
            lock (items) return items.Values.ToArray();
        }
    }

    /// <summary>
    /// Keeps up to its capacity of returned items for reuse.
    /// </summary>
    public class ObjectPool<T> where T : class, new()
    {
        private readonly Stack<T> items = new Stack<T>();
        private readonly int capacity;

        public ObjectPool(int capacity)
        {
            this.capacity = capacity;
        }

        public T Get()
        {
            lock (items) return items.Count > 0 ? items.Pop() : new T();
        }

        public void Return(T item)
        {
            lock (items)
            {
                // Once capacity items are held, a returned item is dropped; a capacity of 0 or
                // less keeps nothing, so every Get then creates a new T.
                if (items.Count < capacity)
                    items.Push(item);
            }
        }
    }

    /// <summary>
    /// Shared pool of lists; a returned list is cleared.
    /// </summary>
    public static class ObjectPool
    {
        public static List<T> GetList<T>() => ListPool<T>.Items.TryTake(out var list) ? list : new List<T>();

        public static void Return<T>(List<T> list)
        {
            // Clearing here means GetList hands out an empty list, though it keeps the capacity it
            // grew to.
            list.Clear();
            ListPool<T>.Items.Add(list);
        }

        /// <summary>
        /// As a generic static class, each element type T gets its own bag, so lists of different
        /// types never mix.
        /// </summary>
        private static class ListPool<T>
        {
            public static readonly ConcurrentBag<List<T>> Items = new ConcurrentBag<List<T>>();
        }
    }

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
