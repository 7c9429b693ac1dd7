/*
 * Runtime state of one combatant, built empty and filled in by other code; boat crews are linked
 * to their boat through IDParentActor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class CombatActor
{
    public int ID;

    public CombatActorSpec.ActorType Actor;
    public EnemiesDB.EnemyAge WhaleAge;
    public CombatState.CombatSide Side;
    public int Level;
    public int IDRef;

    public int IDUniqueCharacter;

    public int IDParentActor;
    public CombatActorSpec.CombatPosition Position;

    public int HP;
    public CombatAttackDice AttackDice;
    public List<CombatAbilitySpec.AbilityType> ActiveAbilities;
    public List<CombatActiveStatus> ActiveStatuses;

    public CombatActor()
    {
        // -1 marks an actor with no parent; dice and lists start empty so callers can add to them
        // directly.
        IDParentActor = -1;
        AttackDice = new CombatAttackDice();
        ActiveAbilities = new List<CombatAbilitySpec.AbilityType>();
        ActiveStatuses = new List<CombatActiveStatus>();
    }

    public void AddStatus(CombatActorStatus.ActorStatusType status, int param, int IDissuer, int turn)
    {
        CombatActiveStatus newstatus = new CombatActiveStatus();
        newstatus.Status = status;
        newstatus.Parameter = param;
        newstatus.IDIssuer = IDissuer;
        newstatus.Turn = turn;

        // Appended without checking for an existing status of the same type, so an actor can hold
        // several entries of one status at once.
        ActiveStatuses.Add(newstatus);
    }

}
