/*
 * Serializable per-entity-type counter whose NextID starts at 1.
 */
using System;
using UnityEngine;

[Serializable]
public class EntityInstance
{
    public CombatManager.Entity Entity;
    public int NextID;

    public EntityInstance(CombatManager.Entity entity)
    {
        Entity = entity;
        NextID = 1;
    }
}
