// Stand-in for the Smooth.Slinq.PriorityQueue part of the Slinq library (asset store): a binary heap keyed by
// priority; Slinq's OrderBy drains one to sort. Equal keys come out in the order they went in.
using System;
using System.Collections.Generic;

namespace Smooth.Slinq.PriorityQueue
{
    /// <summary>A min-heap of values by key (smallest key first; ties first-in first-out).</summary>
    public class KeyedHeap<K, T>
    {
        private struct Entry
        {
            public K key;
            public long order;
            public T value;
        }

        private readonly List<Entry> items = new List<Entry>();
        private readonly IComparer<K> comparer;
        private long added;

        public KeyedHeap() : this(null) { }

        public KeyedHeap(IComparer<K> comparer)
        {
            this.comparer = comparer ?? Comparer<K>.Default;
        }

        public int Count { get { return items.Count; } }

        public void Clear()
        {
            items.Clear();
            added = 0;
        }

        public void Add(K key, T value)
        {
            items.Add(new Entry { key = key, order = added++, value = value });
            int i = items.Count - 1;
            while (i > 0)
            {
                int parent = (i - 1) / 2;
                if (!Less(i, parent)) break;
                Swap(i, parent);
                i = parent;
            }
        }

        public T Peek()
        {
            if (items.Count == 0) throw new InvalidOperationException("The heap is empty.");
            return items[0].value;
        }

        public K PeekKey()
        {
            if (items.Count == 0) throw new InvalidOperationException("The heap is empty.");
            return items[0].key;
        }

        /// <summary>Removes and returns the value with the smallest key.</summary>
        public T Pop()
        {
            T top = Peek();
            int last = items.Count - 1;
            items[0] = items[last];
            items.RemoveAt(last);
            int i = 0;
            while (true)
            {
                int l = 2 * i + 1, r = l + 1, min = i;
                if (l < items.Count && Less(l, min)) min = l;
                if (r < items.Count && Less(r, min)) min = r;
                if (min == i) break;
                Swap(i, min);
                i = min;
            }
            return top;
        }

        private bool Less(int a, int b)
        {
            int c = comparer.Compare(items[a].key, items[b].key);
            return c < 0 || (c == 0 && items[a].order < items[b].order);
        }

        private void Swap(int a, int b)
        {
            Entry t = items[a];
            items[a] = items[b];
            items[b] = t;
        }
    }
}
