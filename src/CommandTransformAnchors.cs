/*
 * Serializable entries pair an index and count with an anchor object, and a component holds an
 * array of them.
 */
using System;
using UnityEngine;

[Serializable]
public class CommandTransformEntry
{
    public int Index;
    public int Count;

    public GameObject Anchor;
}

public class CommandTransformAnchors : MonoBehaviour
{
    public CommandTransformEntry[] Entries;
}
