// Stand-in for the Smooth.Collections library (asset store): comparers built from delegates, used by Slinq's
// OrderBy, Distinct, Union and Contains.
using System;
using System.Collections.Generic;

namespace Smooth.Collections
{
    /// <summary>An equality comparer that compares items by a key taken from each.</summary>
    public class KeyEqualityComparer<T, K> : IEqualityComparer<T>
    {
        private readonly Func<T, K> key;
        private readonly IEqualityComparer<K> keyComparer;

        public KeyEqualityComparer(Func<T, K> key) : this(key, null) { }

        public KeyEqualityComparer(Func<T, K> key, IEqualityComparer<K> keyComparer)
        {
            if (key == null) throw new ArgumentNullException("key");
            this.key = key;
            this.keyComparer = keyComparer ?? EqualityComparer<K>.Default;
        }

        public bool Equals(T a, T b) { return keyComparer.Equals(key(a), key(b)); }

        public int GetHashCode(T item)
        {
            K k = key(item);
            return k == null ? 0 : keyComparer.GetHashCode(k);
        }
    }

    /// <summary>A comparer that orders items by a key taken from each, ascending or descending.</summary>
    public class KeyComparer<T, K> : IComparer<T>
    {
        private readonly Func<T, K> key;
        private readonly IComparer<K> keyComparer;
        private readonly bool descending;

        public KeyComparer(Func<T, K> key) : this(key, null, false) { }

        public KeyComparer(Func<T, K> key, IComparer<K> keyComparer, bool descending)
        {
            if (key == null) throw new ArgumentNullException("key");
            this.key = key;
            this.keyComparer = keyComparer ?? Comparer<K>.Default;
            this.descending = descending;
        }

        public int Compare(T a, T b)
        {
            int c = keyComparer.Compare(key(a), key(b));
            return descending ? -c : c;
        }
    }

    /// <summary>Shortcuts for the comparers above with the types inferred.</summary>
    public static class Comparers
    {
        public static IEqualityComparer<T> EqualityBy<T, K>(Func<T, K> key) { return new KeyEqualityComparer<T, K>(key); }

        public static IComparer<T> OrderBy<T, K>(Func<T, K> key) { return new KeyComparer<T, K>(key); }
    }
}
