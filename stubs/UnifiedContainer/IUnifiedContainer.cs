// Stand-in for the Unified Container asset (serializable interface references): holds a Unity object that
// implements T, so a field typed by an interface can be kept in a scene. Subclass it non-generically to use it
// as a field.
using System;
using UnityEngine;

[Serializable]
public class IUnifiedContainer<T> where T : class
{
    /// <summary>The stored object (a component or asset implementing T).</summary>
    [SerializeField]
    public UnityEngine.Object ObjectField;

    /// <summary>The stored object seen as T; null when empty or when it does not implement T.</summary>
    public T Result
    {
        get { return ObjectField as T; }
        set
        {
            if (value != null && !(value is UnityEngine.Object))
                throw new ArgumentException("Only a Unity object implementing " + typeof(T).Name + " can be stored.");
            ObjectField = value as UnityEngine.Object;
        }
    }
}
