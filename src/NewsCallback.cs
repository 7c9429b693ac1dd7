/*
 * Serializable pairing of a news category with a UnityEvent callback assigned in the inspector.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class NewsCallback
{
    public NewsDB.NewsCategory NewsType;
    public UnityEvent Callback;
}
