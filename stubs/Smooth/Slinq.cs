// Stand-in for the Smooth.Slinq library (asset store): lazy query operators over lists and enumerables.
// list.Slinq() starts a query; Where/Select/Take/Skip/Distinct/Union/Concat/OrderBy stay lazy, and the
// ending operators (First, FirstOrDefault, FirstOrNone, Count, Any, All, Contains, Aggregate, Sum, Max, Min,
// ForEach, ToList, ToArray, AddTo) run it. Overloads taking (lambda, parameter) pass the parameter to the
// lambda so it need not capture it, e.g. Where((x, p) => x > p, p).
using System;
using System.Collections.Generic;
using Smooth.Algebraics;
using Smooth.Collections;
using Smooth.Delegates;
using Smooth.Pools;
using Smooth.Slinq.PriorityQueue;

namespace Smooth.Slinq
{
    /// <summary>A lazy query over a sequence of T; nothing runs until an ending operator is called.</summary>
    public sealed class Slinq<T>
    {
        /// <summary>
        /// Smooth.Slinq's queries are struct values of Slinq&lt;T, C&gt; carrying a context type,
        /// but this stub is a class over a plain IEnumerable. Each ending operator enumerates the
        /// source anew, so the same query can run more than once.
        /// </summary>
        private readonly IEnumerable<T> source;

        public Slinq(IEnumerable<T> source)
        {
            if (source == null) throw new ArgumentNullException("source");
            this.source = source;
        }

        private static Slinq<U> Of<U>(IEnumerable<U> items) { return new Slinq<U>(items); }

        // ---- lazy operators ----

        public Slinq<T> Where(Func<T, bool> predicate)
        {
            if (predicate == null) throw new ArgumentNullException("predicate");
            return Of(WhereIter(source, predicate));
        }

        public Slinq<T> Where<P>(DelegateFunc<T, P, bool> predicate, P parameter)
        {
            if (predicate == null) throw new ArgumentNullException("predicate");
            // The stub wraps the parameter in a capturing lambda, so each call allocates a
            // closure, whereas Smooth.Slinq passes the parameter through without one.
            return Of(WhereIter(source, x => predicate(x, parameter)));
        }

        public Slinq<U> Select<U>(Func<T, U> selector)
        {
            if (selector == null) throw new ArgumentNullException("selector");
            return Of(SelectIter(source, selector));
        }

        public Slinq<U> Select<U, P>(DelegateFunc<T, P, U> selector, P parameter)
        {
            if (selector == null) throw new ArgumentNullException("selector");
            return Of(SelectIter(source, x => selector(x, parameter)));
        }

        public Slinq<T> Take(int count) { return Of(TakeIter(source, count)); }

        public Slinq<T> Skip(int count) { return Of(SkipIter(source, count)); }

        public Slinq<T> Concat(Slinq<T> other)
        {
            if (other == null) throw new ArgumentNullException("other");
            return Of(ConcatIter(source, other.source));
        }

        public Slinq<T> Distinct() { return Distinct(null); }

        public Slinq<T> Distinct(IEqualityComparer<T> comparer) { return Of(DistinctIter(source, comparer)); }

        /// <summary>Items of this query then of other, each kept once (first occurrence wins).</summary>
        public Slinq<T> Union(Slinq<T> other) { return Union(other, null); }

        public Slinq<T> Union(Slinq<T> other, IEqualityComparer<T> comparer)
        {
            if (other == null) throw new ArgumentNullException("other");
            return Of(DistinctIter(ConcatIter(source, other.source), comparer));
        }

        /// <summary>Stable sort by key, ascending.</summary>
        public Slinq<T> OrderBy<K>(Func<T, K> key) { return OrderBy(key, null, false); }

        public Slinq<T> OrderBy<K>(Func<T, K> key, IComparer<K> comparer) { return OrderBy(key, comparer, false); }

        public Slinq<T> OrderByDescending<K>(Func<T, K> key) { return OrderBy(key, null, true); }

        public Slinq<T> OrderByDescending<K>(Func<T, K> key, IComparer<K> comparer) { return OrderBy(key, comparer, true); }

        private Slinq<T> OrderBy<K>(Func<T, K> key, IComparer<K> comparer, bool descending)
        {
            if (key == null) throw new ArgumentNullException("key");
            return Of(OrderIter(source, key, new KeyComparer<K, K>(k => k, comparer, descending)));
        }

        public Slinq<T> Reverse() { return Of(ReverseIter(source)); }

        // ---- ending operators ----

        public T First()
        {
            foreach (T x in source) return x;
            throw new InvalidOperationException("Sequence contains no elements.");
        }

        public T First(Func<T, bool> predicate)
        {
            if (predicate == null) throw new ArgumentNullException("predicate");
            foreach (T x in source) if (predicate(x)) return x;
            throw new InvalidOperationException("Sequence contains no matching element.");
        }

        public T First<P>(DelegateFunc<T, P, bool> predicate, P parameter)
        {
            if (predicate == null) throw new ArgumentNullException("predicate");
            foreach (T x in source) if (predicate(x, parameter)) return x;
            throw new InvalidOperationException("Sequence contains no matching element.");
        }

        public T FirstOrDefault() { return FirstOrNone().ValueOr(default(T)); }

        public T FirstOrDefault(Func<T, bool> predicate) { return FirstOrNone(predicate).ValueOr(default(T)); }

        public T FirstOrDefault<P>(DelegateFunc<T, P, bool> predicate, P parameter) { return FirstOrNone(predicate, parameter).ValueOr(default(T)); }

        public Option<T> FirstOrNone()
        {
            foreach (T x in source) return new Option<T>(x);
            return Option<T>.None;
        }

        public Option<T> FirstOrNone(Func<T, bool> predicate)
        {
            if (predicate == null) throw new ArgumentNullException("predicate");
            foreach (T x in source) if (predicate(x)) return new Option<T>(x);
            return Option<T>.None;
        }

        public Option<T> FirstOrNone<P>(DelegateFunc<T, P, bool> predicate, P parameter)
        {
            if (predicate == null) throw new ArgumentNullException("predicate");
            foreach (T x in source) if (predicate(x, parameter)) return new Option<T>(x);
            return Option<T>.None;
        }

        public Option<T> LastOrNone()
        {
            Option<T> last = Option<T>.None;
            foreach (T x in source) last = new Option<T>(x);
            return last;
        }

        public int Count()
        {
            int n = 0;
            foreach (T x in source) n++;
            return n;
        }

        public int Count(Func<T, bool> predicate)
        {
            if (predicate == null) throw new ArgumentNullException("predicate");
            int n = 0;
            foreach (T x in source) if (predicate(x)) n++;
            return n;
        }

        public int Count<P>(DelegateFunc<T, P, bool> predicate, P parameter)
        {
            if (predicate == null) throw new ArgumentNullException("predicate");
            int n = 0;
            foreach (T x in source) if (predicate(x, parameter)) n++;
            return n;
        }

        public bool Any() { return FirstOrNone().isSome; }

        public bool Any(Func<T, bool> predicate) { return FirstOrNone(predicate).isSome; }

        public bool Any<P>(DelegateFunc<T, P, bool> predicate, P parameter) { return FirstOrNone(predicate, parameter).isSome; }

        public bool All(Func<T, bool> predicate)
        {
            if (predicate == null) throw new ArgumentNullException("predicate");
            foreach (T x in source) if (!predicate(x)) return false;
            return true;
        }

        public bool All<P>(DelegateFunc<T, P, bool> predicate, P parameter)
        {
            if (predicate == null) throw new ArgumentNullException("predicate");
            foreach (T x in source) if (!predicate(x, parameter)) return false;
            return true;
        }

        public bool Contains(T item) { return Contains(item, null); }

        public bool Contains(T item, IEqualityComparer<T> comparer)
        {
            if (comparer == null) comparer = EqualityComparer<T>.Default;
            foreach (T x in source) if (comparer.Equals(x, item)) return true;
            return false;
        }

        public A Aggregate<A>(A seed, Func<A, T, A> folder)
        {
            if (folder == null) throw new ArgumentNullException("folder");
            A acc = seed;
            foreach (T x in source) acc = folder(acc, x);
            return acc;
        }

        public A Aggregate<A, P>(A seed, DelegateFunc<A, T, P, A> folder, P parameter)
        {
            if (folder == null) throw new ArgumentNullException("folder");
            A acc = seed;
            foreach (T x in source) acc = folder(acc, x, parameter);
            return acc;
        }

        public R Aggregate<A, R>(A seed, Func<A, T, A> folder, Func<A, R> resultSelector)
        {
            if (resultSelector == null) throw new ArgumentNullException("resultSelector");
            return resultSelector(Aggregate(seed, folder));
        }

        /// <summary>Folds from the first item; throws on an empty query.</summary>
        public T Aggregate(Func<T, T, T> folder)
        {
            if (folder == null) throw new ArgumentNullException("folder");
            Option<T> acc = AggregateOrNone(folder);
            if (!acc.isSome) throw new InvalidOperationException("Sequence contains no elements.");
            return acc.value;
        }

        public Option<T> AggregateOrNone(Func<T, T, T> folder)
        {
            if (folder == null) throw new ArgumentNullException("folder");
            bool any = false;
            T acc = default(T);
            foreach (T x in source)
            {
                acc = any ? folder(acc, x) : x;
                any = true;
            }
            return any ? new Option<T>(acc) : Option<T>.None;
        }

        public int Sum(Func<T, int> selector) { return Select(selector).Aggregate(0, (a, x) => checked(a + x)); }

        public float Sum(Func<T, float> selector) { return Select(selector).Aggregate(0f, (a, x) => a + x); }

        public double Sum(Func<T, double> selector) { return Select(selector).Aggregate(0d, (a, x) => a + x); }

        /// <summary>Largest item by the default order; throws on an empty query.</summary>
        public T Max() { return Extreme(Comparer<T>.Default, 1); }

        public T Min() { return Extreme(Comparer<T>.Default, -1); }

        public int Max(Func<T, int> selector) { return Select(selector).Max(); }

        public float Max(Func<T, float> selector) { return Select(selector).Max(); }

        public int Min(Func<T, int> selector) { return Select(selector).Min(); }

        public float Min(Func<T, float> selector) { return Select(selector).Min(); }

        private T Extreme(IComparer<T> comparer, int sign)
        {
            return Aggregate((best, x) => comparer.Compare(x, best) * sign > 0 ? x : best);
        }

        public void ForEach(Action<T> action)
        {
            if (action == null) throw new ArgumentNullException("action");
            foreach (T x in source) action(x);
        }

        public void ForEach<P>(DelegateAction<T, P> action, P parameter)
        {
            if (action == null) throw new ArgumentNullException("action");
            foreach (T x in source) action(x, parameter);
        }

        public List<T> ToList() { return AddTo(new List<T>()); }

        public T[] ToArray() { return ToList().ToArray(); }

        /// <summary>Appends every item to list and returns it.</summary>
        public List<T> AddTo(List<T> list)
        {
            if (list == null) throw new ArgumentNullException("list");
            foreach (T x in source) list.Add(x);
            return list;
        }

        // ---- iterators ----

        private static IEnumerable<T> WhereIter(IEnumerable<T> items, Func<T, bool> predicate)
        {
            foreach (T x in items) if (predicate(x)) yield return x;
        }

        private static IEnumerable<U> SelectIter<U>(IEnumerable<T> items, Func<T, U> selector)
        {
            foreach (T x in items) yield return selector(x);
        }

        private static IEnumerable<T> TakeIter(IEnumerable<T> items, int count)
        {
            if (count <= 0) yield break;
            foreach (T x in items)
            {
                yield return x;
                if (--count == 0) yield break;
            }
        }

        private static IEnumerable<T> SkipIter(IEnumerable<T> items, int count)
        {
            foreach (T x in items)
            {
                if (count > 0) { count--; continue; }
                yield return x;
            }
        }

        private static IEnumerable<T> ConcatIter(IEnumerable<T> first, IEnumerable<T> second)
        {
            foreach (T x in first) yield return x;
            foreach (T x in second) yield return x;
        }

        private static IEnumerable<T> DistinctIter(IEnumerable<T> items, IEqualityComparer<T> comparer)
        {
            var seen = new HashSet<T>(comparer ?? EqualityComparer<T>.Default);
            foreach (T x in items) if (seen.Add(x)) yield return x;
        }

        private static IEnumerable<T> OrderIter<K>(IEnumerable<T> items, Func<T, K> key, IComparer<K> comparer)
        {
            var heap = new KeyedHeap<K, T>(comparer);
            foreach (T x in items) heap.Add(key(x), x);
            while (heap.Count > 0) yield return heap.Pop();
        }

        private static IEnumerable<T> ReverseIter(IEnumerable<T> items)
        {
            List<T> buffer = ListPool<T>.Instance.Borrow();
            try
            {
                buffer.AddRange(items);
                for (int i = buffer.Count - 1; i >= 0; i--) yield return buffer[i];
            }
            finally
            {
                ListPool<T>.Instance.Release(buffer);
            }
        }
    }

    /// <summary>Starts Slinq queries.</summary>
    public static class Slinqs
    {
        /// <summary>A lazy query over the items of a list, array or any enumerable.</summary>
        public static Slinq<T> Slinq<T>(this IEnumerable<T> source) { return new Slinq<T>(source); }

        public static Slinq<T> Empty<T>() { return new Slinq<T>(new T[0]); }

        public static Slinq<int> Range(int start, int count) { return new Slinq<int>(RangeIter(start, count)); }

        private static IEnumerable<int> RangeIter(int start, int count)
        {
            for (int i = 0; i < count; i++) yield return start + i;
        }

        public static int Sum(this Slinq<int> slinq) { return slinq.Aggregate(0, (a, x) => checked(a + x)); }

        public static float Sum(this Slinq<float> slinq) { return slinq.Aggregate(0f, (a, x) => a + x); }
    }
}
