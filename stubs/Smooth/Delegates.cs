// Stand-in for the Smooth.Delegates library (asset store): delegate types that carry an extra parameter, so a
// Slinq operator can take a non-capturing lambda plus its argument, e.g. Where((x, p) => x > p, p).
namespace Smooth.Delegates
{
    public delegate void DelegateAction<in T, in P>(T item, P parameter);

    public delegate R DelegateFunc<in T, in P, out R>(T item, P parameter);

    public delegate R DelegateFunc<in A, in T, in P, out R>(A accumulator, T item, P parameter);
}
