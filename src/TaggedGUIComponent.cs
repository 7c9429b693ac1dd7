/*
 * Serializable record pairing a GUI component with the ID and index it is registered under.
 */
using System;

using UnityEngine;

[Serializable]
public class TaggedGUIComponent
{
    public GUIComponent component;
    public int ID;
    public int index;

    public TaggedGUIComponent(GUIComponent comp, int id, int ind)
    {
        component = comp;
        ID = id;
        index = ind;
    }
}
