/*
 * Serializable holder that exposes a prefab Transform array as one field.
 */
using System;
using UnityEngine;

[Serializable]
public class EntityPrefabs
{
    public Transform[] Prefabs;
}
