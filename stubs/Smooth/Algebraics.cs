// Stand-in for the Smooth.Algebraics library (asset store): the Option<T> and Tuple<T1, T2> value types that Slinq hands back.
using System;
using System.Collections.Generic;

namespace Smooth.Algebraics
{
    /// <summary>An optional value: either Some(value) or None.</summary>
    public struct Option<T> : IEquatable<Option<T>>
    {
        public static readonly Option<T> None = new Option<T>();

        public readonly bool isSome;
        public readonly T value;

        public Option(T value)
        {
            this.isSome = true;
            this.value = value;
        }

        public static Option<T> Some(T value) { return new Option<T>(value); }

        public bool isNone { get { return !isSome; } }

        /// <summary>The held value; throws when None.</summary>
        public T Value
        {
            get
            {
                if (!isSome) throw new InvalidOperationException("Option has no value.");
                return value;
            }
        }

        public T ValueOr(T noneValue) { return isSome ? value : noneValue; }

        public T ValueOr(Func<T> noneFunc) { return isSome ? value : noneFunc(); }

        public Option<U> Select<U>(Func<T, U> selector) { return isSome ? new Option<U>(selector(value)) : Option<U>.None; }

        public Option<T> Where(Func<T, bool> predicate) { return isSome && predicate(value) ? this : None; }

        public void ForEach(Action<T> action) { if (isSome) action(value); }

        public bool Equals(Option<T> other)
        {
            if (isSome != other.isSome) return false;
            return !isSome || EqualityComparer<T>.Default.Equals(value, other.value);
        }

        public override bool Equals(object obj) { return obj is Option<T> && Equals((Option<T>)obj); }

        public override int GetHashCode() { return isSome ? EqualityComparer<T>.Default.GetHashCode(value) + 1 : 0; }

        public static bool operator ==(Option<T> a, Option<T> b) { return a.Equals(b); }

        public static bool operator !=(Option<T> a, Option<T> b) { return !a.Equals(b); }

        public override string ToString() { return isSome ? "Some(" + value + ")" : "None"; }
    }

    /// <summary>Factory for Option values with the type inferred.</summary>
    public static class Option
    {
        public static Option<T> Some<T>(T value) { return new Option<T>(value); }

        public static Option<T> None<T>() { return Option<T>.None; }
    }

    /// <summary>An ordered pair compared by value.</summary>
    public struct Tuple<T1, T2> : IEquatable<Tuple<T1, T2>>, IComparable<Tuple<T1, T2>>
    {
        public readonly T1 _1;
        public readonly T2 _2;

        public Tuple(T1 first, T2 second)
        {
            _1 = first;
            _2 = second;
        }

        public T1 Item1 { get { return _1; } }
        public T2 Item2 { get { return _2; } }

        public bool Equals(Tuple<T1, T2> other)
        {
            return EqualityComparer<T1>.Default.Equals(_1, other._1) && EqualityComparer<T2>.Default.Equals(_2, other._2);
        }

        public override bool Equals(object obj) { return obj is Tuple<T1, T2> && Equals((Tuple<T1, T2>)obj); }

        public override int GetHashCode()
        {
            return EqualityComparer<T1>.Default.GetHashCode(_1) * 31 + EqualityComparer<T2>.Default.GetHashCode(_2);
        }

        /// <summary>Orders by the first item, then the second.</summary>
        public int CompareTo(Tuple<T1, T2> other)
        {
            int c = Comparer<T1>.Default.Compare(_1, other._1);
            return c != 0 ? c : Comparer<T2>.Default.Compare(_2, other._2);
        }

        public static bool operator ==(Tuple<T1, T2> a, Tuple<T1, T2> b) { return a.Equals(b); }

        public static bool operator !=(Tuple<T1, T2> a, Tuple<T1, T2> b) { return !a.Equals(b); }

        public override string ToString() { return "(" + _1 + ", " + _2 + ")"; }
    }

    /// <summary>Factory for tuples with the types inferred.</summary>
    public static class Tuple
    {
        public static Tuple<T1, T2> Create<T1, T2>(T1 first, T2 second) { return new Tuple<T1, T2>(first, second); }
    }
}
