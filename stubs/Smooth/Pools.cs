// Stand-in for the Smooth.Pools library (asset store): reusable object pools, used here by Slinq's sorting buffers.
using System;
using System.Collections.Generic;

namespace Smooth.Pools
{
    /// <summary>A pool of reusable objects: Borrow takes one (or makes one), Release resets it and keeps it.</summary>
    public class Pool<T>
    {
        private readonly Stack<T> free = new Stack<T>();
        private readonly Func<T> create;
        private readonly Action<T> reset;

        public Pool(Func<T> create, Action<T> reset)
        {
            if (create == null) throw new ArgumentNullException("create");
            this.create = create;
            this.reset = reset;
        }

        /// <summary>Objects waiting to be borrowed.</summary>
        public int FreeCount { get { lock (free) return free.Count; } }

        public T Borrow()
        {
            lock (free)
            {
                if (free.Count > 0) return free.Pop();
            }
            return create();
        }

        public void Release(T item)
        {
            if (item == null) return;
            if (reset != null) reset(item);
            lock (free) free.Push(item);
        }
    }

    /// <summary>The shared pool of List&lt;T&gt;; released lists come back empty.</summary>
    public static class ListPool<T>
    {
        public static readonly Pool<List<T>> Instance = new Pool<List<T>>(() => new List<T>(), l => l.Clear());
    }
}
