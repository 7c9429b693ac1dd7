/*
 * Describes combat effects as serializable records. A template pairs an effect kind with a target
 * kind and integer parameters. A concrete effect holds the issuer, the originating command, target
 * ids, the source and the resolution phase. Constructors build the concrete effect from a
 * template, a command, another effect or explicit values. Each constructor starts the effect with
 * ID -1 and phase Unresolved, and each copies the incoming lists so that later edits to the source
 * do not reach the new effect.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NewCombatEffectWithTarget
{
    public NewCombatEffectSpec.EffectType2 Effect;
    public NewCombatTargetSpec.CombatTarget Target;
    public List<int> Parameters;

    public NewCombatEffectWithTarget()
    {
    }
}

[Serializable]
public class NewCombatEffect
{
    /// <summary>
    /// Every constructor sets this to -1, so any other value is assigned after construction.
    /// </summary>
    public int ID;

    //effect
    public NewCombatEffectSpec.EffectType Effect;
    public NewCombatEffectSpec.EffectType2 Effect2;

    //issuer
    public int IDIssuer;

    //source
    public int IDCommandStatus;
    public NewCombatEffectSpec.EffectSource Source;
    public int IDTarget_OLD;

    public List<int> IDTargets;
    public NewCombatManager.CombatPhase Phase;
    public List<int> Parameters;

    /// <summary>
    /// Unlike the other constructors, this one leaves IDIssuer, IDCommandStatus and IDTarget_OLD at
    /// 0 and Source at the enum's zero value.
    /// </summary>
    public NewCombatEffect()
    {
        ID = -1;
        Phase = NewCombatManager.CombatPhase.Unresolved;
        Parameters = new List<int>();
        IDTargets = new List<int>();
    }

    public NewCombatEffect(NewCombatEffectSpec.EffectType2 effectType)
    {
        ID = -1;
        Effect2 = effectType;
        IDIssuer = -1;
        IDCommandStatus = -1;
        IDTarget_OLD = -1;
        IDTargets = new List<int>();
        Source = NewCombatEffectSpec.EffectSource.Other;
        Phase = NewCombatManager.CombatPhase.Unresolved;
        Parameters = new List<int>();
    }

    public NewCombatEffect(NewCombatEffectSpec.EffectType2 effectType, NewCombatEffectSpec.EffectSource source)
    {
        ID = -1;
        Effect2 = effectType;
        IDIssuer = -1;
        IDCommandStatus = -1;
        IDTarget_OLD = -1;
        IDTargets = new List<int>();
        Source = source;
        Phase = NewCombatManager.CombatPhase.Unresolved;
        Parameters = new List<int>();
    }

    /// <summary>
    /// Copies the other effect's data but resets ID to -1 and Phase to Unresolved, so the copy
    /// starts unresolved.
    /// </summary>
    public NewCombatEffect(NewCombatEffect other)
    {
        ID = -1;
        Effect2 = other.Effect2;
        IDIssuer = other.IDIssuer;
        IDCommandStatus = other.IDCommandStatus;
        Source = other.Source;
        IDTarget_OLD = other.IDTarget_OLD;
        IDTargets = new List<int>(other.IDTargets);
        Phase = NewCombatManager.CombatPhase.Unresolved;
        Parameters = new List<int>(other.Parameters);
    }

    public NewCombatEffect(NewCombatEffectWithTarget baseEffect)
    {
        ID = -1;
        Effect2 = baseEffect.Effect;
        IDIssuer = -1;
        IDCommandStatus = -1;
        IDTarget_OLD = -1;
        IDTargets = new List<int>();
        Source = NewCombatEffectSpec.EffectSource.Other;
        Phase = NewCombatManager.CombatPhase.Unresolved;
        Parameters = new List<int>(baseEffect.Parameters);
    }

    /// <summary>
    /// Takes the issuer, the command id and the old single target from the command, and the
    /// parameters from the template, while IDTargets starts empty.
    /// </summary>
    public NewCombatEffect(NewCombatCommand command, NewCombatEffectWithTarget baseEffect)
    {
        ID = -1;
        Effect2 = baseEffect.Effect;
        IDIssuer = command.IDIssuer;
        IDCommandStatus = command.ID;
        IDTarget_OLD = command.IDTarget_OLD;
        IDTargets = new List<int>();
        Source = NewCombatEffectSpec.EffectSource.Command;
        Phase = NewCombatManager.CombatPhase.Unresolved;
        Parameters = new List<int>(baseEffect.Parameters);
    }

    //effects with target spec
    public NewCombatEffect(NewCombatCommand command, NewCombatEffectSpec.EffectType2 effectType)
    {
        // Unlike the template overload, this copies the command's full IDTargets list and starts
        // with no parameters.
        ID = -1;
        Effect2 = effectType;
        IDIssuer = command.IDIssuer;
        IDCommandStatus = command.ID;
        IDTarget_OLD = command.IDTarget_OLD;
        IDTargets = new List<int>(command.IDTargets);
        Source = NewCombatEffectSpec.EffectSource.Command;
        Phase = NewCombatManager.CombatPhase.Unresolved;
        Parameters = new List<int>();
    }

    /// <summary>
    /// Copies both lists passed in, so the caller may reuse or change them afterward.
    /// </summary>
    public NewCombatEffect(
        NewCombatEffectSpec.EffectType2 effect,
        int issuer, List<int> targets,
        int command, NewCombatEffectSpec.EffectSource source,
        List<int> parameters
    )
    {
        ID = -1;
        Effect2 = effect;
        IDIssuer = issuer;
        IDCommandStatus = command;
        Source = source;
        IDTarget_OLD = -1;
        IDTargets = new List<int>(targets);
        Phase = NewCombatManager.CombatPhase.Unresolved;
        Parameters = new List<int>(parameters);
    }

    /// <summary>
    /// Swaps only IDIssuer and IDTarget_OLD, so issuer 3 with old target 7 becomes issuer 7 with
    /// old target 3, while IDTargets stays as it was.
    /// </summary>
    public void SwapIssuerTarget()
    {
        int tmp = IDIssuer;
        IDIssuer = IDTarget_OLD;
        IDTarget_OLD = tmp;
    }
}
