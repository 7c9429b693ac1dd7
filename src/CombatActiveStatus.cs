/*
 * One status held by an actor: its type, parameter, issuer ID and the turn it was added.
 */
using UnityEngine;
using System;

[Serializable]
public class CombatActiveStatus
{
    public CombatActorStatus.ActorStatusType Status;
    public int Parameter;
    public int IDIssuer;
    public int Turn;
}
