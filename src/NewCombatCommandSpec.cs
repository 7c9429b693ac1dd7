/*
 * Describes a combat command: its level, texts, category, prerequisites, effects, base modifiers,
 * target kind and AP cost. ArePrerequisiteSatisfied looks up each prerequisite's spec in Specs and
 * delegates the actual check to Manager.CombatUtils, so both parents must be set before it is
 * called. HasCommandToBeRevealed matches a given effect against the reveal triggers.
 */
using System.Collections.Generic;
using System.Linq;
[System.Serializable]
public class NewEffectTrigger {
    /// <summary>
    /// Compared with the IDs or parameters of an effect in HasCommandToBeRevealed.
    /// </summary>
    public NewCombatRevealTrigger.EffectTrigger Trigger;
    public List<int> Parameters;

}

[System.Serializable]
public class NewCombatRevealTrigger {
    //If more than one, or condition
    public NewCombatEffectSpec.EffectType Effect;
    public List<NewEffectTrigger> Triggers;

    public enum EffectTrigger { IsIssuer, IsTarget, HasParameter }

}

[System.Serializable]
public class NewCombatCommandSpec
{
    public CommandType Command;
    public int Level;
    public string Name;
    public string Description;
    public NewCombatCommandCategorySpec.CommandCategory Category;
    public NewCombatCommandPrerequisite[] Prerequisites; //DON'T USE LINQ WITH THIS
    public CommandActivationType ActivationPrerequisite;
    public NewCombatDiceFace[] PrerequisiteRolls_OLD;
    public NewCombatEffectWithTarget[] Effects;
    public List<NewCombatModifier> BasicModifiers;
    public NewCombatTargetSpec.CombatTarget Target;
    public int APCost;
    public NewCombatManager.ExpireTime Expires_OLD;
    public List<NewCombatRevealTrigger> RevealTriggers_OLD;

    //Parents
    public NewCombatManager Manager;
    public NewCombatSpecs Specs;

    public enum CommandActivationType { OnResolve, OnAttack, OnAttacked, OnYoungMateAttacked, OnEndTurn, OnDamaged }

    /// <summary>
    /// Returns false on the first prerequisite that fails. With staticOnly, prerequisites whose
    /// spec is not Static are skipped, and specs marked OnlyOnAssignedTargets are skipped while the
    /// command has no targets.
    /// </summary>
    public bool ArePrerequisiteSatisfied(NewCombatCommand command, bool staticOnly)
    {
        foreach (var curPrereq in Prerequisites)
        {
            // First throws if no spec shares this Prerequisite2.
            NewCombatPrerequisiteSpec curSpec = Specs.PrerequisiteSpecs.First(s => s.Prerequisite2 == curPrereq.Prerequisite2);
            if (staticOnly && !curSpec.Static)
            {
                continue;
            }

            if (curSpec.OnlyOnAssignedTargets && command.IDTargets.Count == 0)
            {
                continue;
            }
            if (!Manager.CombatUtils.IsCommandPrerequisiteSatisfied(command, curPrereq))
            {
                return false;
            }

        }
        return true;
    }

    public bool HasCommandToBeRevealed(NewCombatCommand command, NewCombatEffect effect)
    {
        // Only reveal triggers for the same effect type are considered, and the first one that
        // matches returns true.
        foreach (var revealTrigger in RevealTriggers_OLD)
        {
            if (effect.Effect != revealTrigger.Effect)
            {
                continue;
            }
            bool foundMatch = true;
            // Each trigger overwrites foundMatch, so the last trigger in the list decides; an
            // empty Triggers list leaves it true.
            foreach (var trigger in revealTrigger.Triggers)
            {
                switch (trigger.Trigger)
                {
                    case NewCombatRevealTrigger.EffectTrigger.IsIssuer:
                        foundMatch = command.IDIssuer == effect.IDIssuer;
                        break;
                    case NewCombatRevealTrigger.EffectTrigger.IsTarget:
                        // Compares the command's issuer with the effect's single target.
                        foundMatch = command.IDIssuer == effect.IDTarget_OLD;
                        break;
                    case NewCombatRevealTrigger.EffectTrigger.HasParameter:
                        // X, Y
                        // Param X of...Effect has value Y
                        foundMatch = effect.Parameters[trigger.Parameters[0]] == trigger.Parameters[1];
                        break;

                }
            }
            if (foundMatch)
            {
                return true;
            }
        }
        return false;
    }
    public enum CommandType
    {
        Strike,
        ClumsyStrike,
        Fasten,
        Blind,
        FirstAid,
        EmergencyKit,
        Resuscitation,
        EvasiveManeuver,
        ConfusingManeuver,
        ProtectiveManeuver,
        SmoothRowing,
        Rebalance,
        TechnicalSupport,
        WrathOfTheThunderGod,
        HolyMight,
        SpiritOfTheWolf,
        RavenProtection,
        AncientSeafaringKnowledge,
        Shot,
        ClumsyShot,
        Grenade,
        CoveringFire,
        Barrage,
        Charge,
        Breach,
        PeduncleThrow,
        Lunge,
        Lobtail,
        TailSlap,
        TuskStrike,
        Bite,
        Ambush,
        OpportunisticAttack,
        BloodFrenzy,
        CoupDeGrace,
        TheJawTheJaw,
        FlexParasiticArmor,
        Dive,
        Spyhop,
        CrashDive,
        BubbleNetSpiral,
        TangleRopes,
        Logging,
        MaternalInstinct,
        Joust,
        UnexpectedDive,
        Shot_Pirate,
        NoQuarter,
        TacticalCover,
        SuppressiveFire,
        ActionStation,
        Strike_WarCanoe,
        MiracleOintment,
        Warchant,
        WarriorTrance,
        HallucinatingPowder,
        WarriorsMark,
        EmergencyKit_Deck,
        FirstAid_Deck,
        Resuscitation_Deck,
        AbyssCloak
    }
}
