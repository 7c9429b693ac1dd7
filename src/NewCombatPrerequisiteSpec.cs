/*
 * Decides whether a command prerequisite holds. Init binds Callback to a parameterless method
 * named "Prerequisite_" plus Prerequisite2, or to a no-op when no such method exists. Before
 * invoking Callback the caller sets in_Prerequisite, in_Command and Manager, plus in_Actor for the
 * one check that falls back to it. Afterwards it reads out_Satisfied. Many checks read
 * Parameters[0] as a want flag, where nonzero means the condition must hold and zero means it must
 * not, and read Parameters[1] as an enum value cast from an int.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Linq;
using System.Reflection;

[System.Serializable()]
public class NewCombatPrerequisiteSpec
{ 
    public enum PrerequisiteType
    {
        Status,
        Ability,
        Category,
        ActorType,
        Level
    }

    public enum PrerequisiteType2
    {
        IssuerHasStatus,
        TargetsHaveStatus,
        IssuerIsActor,
        IssuerIsCategory,
        NumberAliveActorMatesAtLeast,
        HasntMaxHealthIssuer,
        IsAMateOfLevelAtMost,
        IssuerRolledDice,
        TargetsCanRoll,
        TargetsHaveCategory,
        IsEncounterType,
        NumberAliveActorMatesAtMost,
        ShipInModifier,
        IsBeforeTurn
    }

    public PrerequisiteType Prerequisite;
    public PrerequisiteType2 Prerequisite2;

    public UnityAction Callback;
    public bool Static;
    public bool OnlyOnAssignedTargets;

    [NonSerialized]    
    public NewCombatCommandPrerequisite in_Prerequisite;
    [NonSerialized]
    public NewCombatCommand in_Command;
    [NonSerialized]
    public NewCombatActor in_Actor;
    [NonSerialized]
    public bool out_Satisfied;

    public NewCombatManager Manager;

    public NewCombatPrerequisiteSpec()
    {

    }

    public void Init()
    {
        MethodInfo mi = UnityEventBase.GetValidMethodInfo(this, "Prerequisite_" + Prerequisite2.ToString(), new Type[0]);
        if (mi != null)
        {
            Callback = (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), this, mi);
        }
        else
        {
			// With the no-op, out_Satisfied is not written, so it keeps whatever value it last
			// held.
			Callback = new UnityAction(() => {});
        }      
    }

    public void Prerequisite_IssuerHasStatus()
    {
        bool want = in_Prerequisite.Parameters[0] != 0;
        NewCombatStatusSpec.StatusType status = (NewCombatStatusSpec.StatusType)in_Prerequisite.Parameters[1];

        // First throws if no actor has the issuer's ID, so the issuer must still be in
        // Manager.Actors.
        NewCombatActor issuer = Manager.Actors.First(a => a.ID == in_Command.IDIssuer);
        NewCombatStatus pStatus = Manager.Statuses.FirstOrDefault(s => issuer.ID == s.IDTarget && s.Status == status);

        out_Satisfied = want == (pStatus != null);
    }

    public void Prerequisite_TargetsHaveStatus()
    {
        bool want = in_Prerequisite.Parameters[0] != 0;
        NewCombatStatusSpec.StatusType status = (NewCombatStatusSpec.StatusType)in_Prerequisite.Parameters[1];

        List<NewCombatActor> targets = Manager.Actors.Where(a => in_Command.IDTargets.Contains(a.ID)).ToList();
        // Matches a status of this type on any one target. With want 0, the check passes only when
        // no target has the status.
        NewCombatStatus pStatus = Manager.Statuses.FirstOrDefault(s => targets.FirstOrDefault(a => a.ID == s.IDTarget) != null && s.Status == status);

        out_Satisfied = want == (pStatus != null);
    }

    public void Prerequisite_IssuerIsActor()
    {
        bool want = in_Prerequisite.Parameters[0] != 0;
        NewCombatActorSpec.ActorType actorType = (NewCombatActorSpec.ActorType)in_Prerequisite.Parameters[1];

        NewCombatActor issuer = Manager.Actors.First(a => a.ID == in_Command.IDIssuer);

        out_Satisfied = want == (issuer.Actor == actorType);
    }

    public void Prerequisite_IssuerIsCategory()
    {
        bool want = in_Prerequisite.Parameters[0] != 0;
        NewCombatActorSpec.ActorCategory category = (NewCombatActorSpec.ActorCategory)in_Prerequisite.Parameters[1];

        NewCombatActor issuer = Manager.Actors.First(a => a.ID == in_Command.IDIssuer);

        out_Satisfied =  want == Manager.CombatUtils.GetActorCategories(issuer).Contains(category);
    }

    public void Prerequisite_NumberAliveActorMatesAtLeast()
    {
        int number = in_Prerequisite.Parameters[0];

        NewCombatActor issuer = Manager.Actors.First(a => a.ID == in_Command.IDIssuer);

        // The count includes the issuer itself, because the issuer is on its own side and only
        // dead actors are filtered out.
        int actorsNumber = Manager.Actors.Count(a => !Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID) && a.Side == issuer.Side);

        out_Satisfied = actorsNumber >= number;
    }

    public void Prerequisite_HasntMaxHealthIssuer()
    {
        NewCombatActor issuer = Manager.Actors.First(a => a.ID == in_Command.IDIssuer);

        NewCombatActorSpec spec = Manager.Specs.GetActorSpec(issuer);
        // Divides as floats so integer HP does not truncate to 0. For example, HP 99 of HPMax 100
        // gives 0.99, which is below 0.999, so the check passes.
        float factor = (float)issuer.HP / (float)spec.HPMax;

        out_Satisfied = (factor < 0.999f);
    }

    public void Prerequisite_IsAMateOfLevelAtMost()
    {
        int levelLimit = in_Prerequisite.Parameters[0];

        // Can run without a command. When in_Command is null, or its issuer is not among the
        // actors, in_Actor is used instead.
        NewCombatActor issuer = null;
        if (in_Command != null)
        {
            issuer = Manager.Actors.FirstOrDefault(a => a.ID == in_Command.IDIssuer);
        }
        if (issuer == null)
        {
            issuer = in_Actor;
        }
        
        // Excludes the issuer by reference, so only other living actors on the same side count as
        // mates.
        List<NewCombatActor> mates = Manager.Actors.Where(a => !Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID) && a.Side == issuer.Side && a != issuer).ToList();
        out_Satisfied = mates.FirstOrDefault(a => a.Level <= levelLimit) != null;
    }

    public void Prerequisite_IssuerRolledDice()
    {
        NewCombatDice.FaceType faceType = (NewCombatDice.FaceType)in_Prerequisite.Parameters[0];
        int value = in_Prerequisite.Parameters[1];

        NewCombatDiceFace neededDiceFace = new NewCombatDiceFace(faceType, value);

        NewCombatActor issuer = Manager.Actors.First(a => a.ID == in_Command.IDIssuer);
        NewCombatDiceFace diceFace = Manager.CombatUtils.GetModifiedDiceSide(issuer);

        out_Satisfied = diceFace.IsPrerequisiteSatisfied(neededDiceFace);
    }

    public void Prerequisite_TargetsCanRoll()
    {
        // Uses > 0 rather than != 0, so a negative parameter also means "want false".
        bool want = in_Prerequisite.Parameters[0] > 0;
        List<NewCombatActor> targets = in_Command.IDTargets.Select(t => Manager.Actors.First(a => a.ID == t)).ToList();
        // Passes when "at least one target can roll" equals want. For example, with want false,
        // every target must be unable to roll.
        out_Satisfied = targets.Count(t => !Manager.ModifierManager.GetActorCantRoll(t)) > 0 == want;
    }

    public void Prerequisite_TargetsHaveCategory()
    {
        bool want = in_Prerequisite.Parameters[0] != 0;
        NewCombatActorSpec.ActorCategory category = (NewCombatActorSpec.ActorCategory)in_Prerequisite.Parameters[1];
        
        List<NewCombatActor> targets = in_Command.IDTargets.Select(t => Manager.Actors.First(a => a.ID == t)).ToList();      
        
        // Passes when "any target has the category" equals want, so with want false no target may
        // have it.
        out_Satisfied = want == targets.Count(t => Manager.CombatUtils.GetActorCategories(t).Contains(category)) > 0;
    }

    public void Prerequisite_IsEncounterType()
    {
        bool want = in_Prerequisite.Parameters[0] != 0;
        EnemiesDB.EnemyType encounter = (EnemiesDB.EnemyType)in_Prerequisite.Parameters[1];

        out_Satisfied = want == (Manager.CombatUtils.GetEncounterType() == encounter);
    }
    
    public void Prerequisite_NumberAliveActorMatesAtMost()
    {
        int number = in_Prerequisite.Parameters[0];

        NewCombatActor issuer = Manager.Actors.First(a => a.ID == in_Command.IDIssuer);

        int actorsNumber = Manager.Actors.Count(a => !Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID) && a.Side == issuer.Side);

        // Counts the issuer like the AtLeast variant. For example, with a limit of 2, the issuer
        // plus one living mate passes.
        out_Satisfied = actorsNumber <= number;
    }

    public void Prerequisite_ShipInModifier()
    {
        ModifierInfo.ModifierType modifier = (ModifierInfo.ModifierType)in_Prerequisite.Parameters[0];

        // Reads ship modifiers from the global DBUtils singleton rather than from combat state.
        out_Satisfied = Singleton<DBUtils>.Instance.GetShipModifiers().Contains(modifier);
    }

    public void Prerequisite_IsBeforeTurn()
    {
        // The check is inclusive: a parameter of 3 passes on turns up to and including 3.
        out_Satisfied = Manager.Turn <= in_Prerequisite.Parameters[0];
    }

}
