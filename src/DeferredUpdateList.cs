/*
 * Queues additions and removals for a list so they can be applied at a chosen point, such as after
 * a loop over that list. AddElement and RemoveElement only record elements and ignore duplicates.
 * UpdateList then applies both queues and empties them. The SendMessage methods call a named
 * public parameterless method on each queued element by reflection, so they must run before
 * UpdateList clears the queues.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeferredUpdateList<T>
{
    List<T> toAdd;
    List<T> toRemove;
    

    public DeferredUpdateList()
    {
        this.toAdd = new List<T>();
        this.toRemove = new List<T>();
    }

    /// <summary>
    /// Returns false when the element is already queued for adding.
    /// </summary>
    public bool AddElement(T element)
    {
        if (!this.toAdd.Contains(element))
        {
            this.toAdd.Add(element);
            return true;
        }
        else
            return false;
    }
    
    public void RemoveElement(T element)
    {
        if (!this.toRemove.Contains(element))
        {
            this.toRemove.Add(element);
        }
    }
    

    public void UpdateList(ref List<T> list)
    {
        // Removals run before additions, so an element queued for both ends up in the list once
        // more.
        list.RemoveAll(e => toRemove.Contains(e));
        toRemove.Clear();
        list.AddRange(toAdd);
        toAdd.Clear();
    }

    public void SendMessageToAdded(string message)
    {
        System.Type type = typeof(T);
        System.Reflection.MethodInfo method = type.GetMethod(message);

        foreach (T e in toAdd)
            method.Invoke(e, null);
    }

    public void SendMessageToRemoved(string message)
    {
        System.Type type = typeof(T);
        System.Reflection.MethodInfo method = type.GetMethod(message);

        foreach (T e in toRemove)
            method.Invoke(e, null);
    }

    public List<T> GetRemoved()
    {
        return toRemove;
    }

    public List<T> GetAdded()
    {
        return toAdd;
    }
}
