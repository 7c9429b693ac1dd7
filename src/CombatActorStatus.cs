/*
 * Defines a status type as data: its name, description, whether it is removed once applied, and
 * the UnityEvent to run when it is applied.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

[Serializable]
public class CombatActorStatus
{
    [Serializable]
    public enum ActorStatusType
    {
        HPDown,
        HPUp,
        Bleeding,

        Escaping,
        Covering,
        Surrendered,

        Dead,
        ManAtSea,
        Capsized,
        Fastened,
        Destroyed
    }

    public ActorStatusType Status;
    public string Name;
    public string Description;
    public bool RemoveOnApplication;

    public UnityEvent ApplyStatusCallback;
}
