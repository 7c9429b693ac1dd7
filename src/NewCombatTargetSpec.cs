/*
 * Works out which combat actors or commands a spec applies to, based on its single Target value.
 * Init uses reflection to bind two parameterless callbacks, PossibleTargets_<Target> and
 * GetTargets_<Target>. Each public Get method then copies its arguments into the in_ fields,
 * clears the reused out_ list, invokes a callback and returns that same list. The possible
 * callbacks build the full candidate set, and the GetTargets callbacks turn one chosen actor or
 * command into the final set; when no GetTargets method exists for a value, the possible callback
 * serves for both. The Adjusted variants chain the two steps after checking that the choice is
 * among the candidates, while the static Is* predicates split the enum by numeric range so that
 * the actor, command-target and command-output entry points refuse values outside their group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using System.Reflection;

/// <summary>
/// Unity serializes the configuration fields; the in_ and out_ fields are marked NonSerialized
/// because they only carry per-query data.
/// </summary>
[Serializable]
public class NewCombatTargetSpec
{
    /// <summary>
    /// Numeric values matter because the Is* predicates classify by range: 0-10 are actor values,
    /// 21-24 command output, 29 and up effect, and everything else a command target. Inserting or
    /// reordering members moves them between groups. Each member name is also the suffix Init looks
    /// for, so renaming one without its methods leaves the spec with an empty possible callback.
    /// </summary>
    public enum CombatTarget
    {
        All = 0,
        Self = 1,
        SelfAndSiblings = 2,
        MyRelatives = 3,
        MySide = 4,
        MySideExceptMe = 5,
        OneRandomInMySide = 6,
        TwoRandomInMySide = 7,
        OtherSide = 8,
        OneRandomInOtherSide = 9,
        TwoRandomInOtherSide = 10,
        Issuer = 11,
        Targets = 12,
        Command_Self = 13,
        Command_SelfAndSiblings = 14,
        Command_Sibling = 15,
        Command_SelfOrSibling = 16,
        Command_Enemy = 17,
        Command_EnemyEntityAndSiblings = 18,
        Command_EnemyParty = 19,
        AttackingIssuer = 20,
        EnemyCommand = 21,
        EnemyCommandAndEnemy = 22,
        AllEnemyCommands = 23,
        TargetCommands = 24,
        TargetCommandIssuers = 25,
        Command_Siblings = 26,
        Command_MySide = 27,
        Command_OneOfMySide = 28,
        Effect_Issuer = 29,
        Effect_IssuerAndSiblings = 30,
        Effect_IssuerParty = 31,
        Effect_Targets = 32,
        Effect_TargetsAndSiblings = 33,
        Effect_TargetsParty = 34,
        Effect_All = 35
    }

    /// <summary>
    /// Read only by Init when binding callbacks; changing it later has no effect until Init runs
    /// again.
    /// </summary>
    public CombatTarget Target;
    /// <summary>
    /// Bound by Init to PossibleTargets_&lt;Target&gt;, or to an empty action when no such method
    /// exists.
    /// </summary>
    public UnityAction PossibleTargetsCallback;
    /// <summary>
    /// Bound by Init to GetTargets_&lt;Target&gt;, falling back to the same delegate as
    /// PossibleTargetsCallback.
    /// </summary>
    public UnityAction GetTargetsCallback;

    /// <summary>
    /// Source of Actors and Commands for the callbacks, so it must be assigned before any query.
    /// </summary>
    public NewCombatManager Manager;
    /// <summary>
    /// Supplies the side, sibling, parent and relative lookups the callbacks build on.
    /// </summary>
    public NewCombatUtils CombatUtils;
    public NewCombatModifierManager ModifierManager;

    /// <summary>
    /// When true, GetAdjustedCommandTargets skips the check that the selected actor is one of the
    /// possible command targets.
    /// </summary>
    public bool IgnoreCommandActorTarget = false;
    
    /// <summary>
    /// Callback input: the owner actor's ID, the selected actor's ID or the chosen command's ID,
    /// depending on the entry point; -1 when the caller passed null.
    /// </summary>
    [NonSerialized]
    public int in_Owner;
    
    /// <summary>
    /// Callback input telling the callbacks whether to add parent actors alongside the chosen ones.
    /// </summary>
    [NonSerialized]
    public bool in_IncludeParents;

    /// <summary>
    /// Command whose issuer or targets the command-relative callbacks read; set by the command
    /// entry points and left in place between calls.
    /// </summary>
    [NonSerialized]
    public NewCombatCommand in_Command;

    /// <summary>
    /// Effect read by the Effect_ callbacks; only GetEffectTargets sets it.
    /// </summary>
    [NonSerialized]
    public NewCombatEffect in_Effect;

    /// <summary>
    /// Result buffer for actor callbacks. The same instance is normally cleared and returned on
    /// each query, so a caller holding a returned list sees it change on the next query.
    /// </summary>
    [NonSerialized]
    public List<NewCombatActor> out_Actors;

    /// <summary>
    /// Result buffer for command callbacks, reused the same way as out_Actors.
    /// </summary>
    [NonSerialized]
    public List<NewCombatCommand> out_Commands;

    /// <summary>
    /// Must run before any Get method: until then both lists and both callbacks are null and the
    /// first query throws NullReferenceException.
    /// </summary>
    public void Init()
    {
        out_Actors = new List<NewCombatActor>();
        out_Commands = new List<NewCombatCommand>();

        // Looks for a parameterless method with the composed name; for Target == OtherSide it
        // searches for PossibleTargets_OtherSide.
        MethodInfo mi = UnityEventBase.GetValidMethodInfo(this, "PossibleTargets_" + Target.ToString(), new Type[0]);
        if (mi != null)
        {
            PossibleTargetsCallback = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), this, mi);
        }
        else
        {
            // An empty action lets the Get methods invoke unconditionally; effect values have only
            // GetTargets methods, so their possible lists stay empty.
            PossibleTargetsCallback = () => { };
        }

        mi = UnityEventBase.GetValidMethodInfo(this, "GetTargets_" + Target.ToString(), new Type[0]);
        if (mi != null)
        {
            GetTargetsCallback = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), this, mi);
        }
        else
        {
            // Values without a separate selection method, such as Self or TargetCommands, reuse
            // the candidate callback, so their final targets equal their possible targets.
            GetTargetsCallback = PossibleTargetsCallback;
        }
    }

    public static bool IsActorTarget(CombatTarget target)
    {
        // Covers All (0) through TwoRandomInOtherSide (10).
        return target <= CombatTarget.TwoRandomInOtherSide;
    }
    public static bool IsCommandTarget(CombatTarget target)
    {
        // Whatever falls outside the other three ranges: Issuer through AttackingIssuer (11-20)
        // and TargetCommandIssuers through Command_OneOfMySide (25-28). For example, Issuer = 11
        // is above 10, below 21 and below 29, so it counts as a command target.
        return !IsActorTarget(target) && !IsCommandOutput(target) && !IsEffectTarget(target);
    }
    public static bool IsCommandOutput(CombatTarget target)
    {
        // EnemyCommand through TargetCommands (21-24), the values whose callbacks fill
        // out_Commands instead of out_Actors.
        return target >= CombatTarget.EnemyCommand && target <= CombatTarget.TargetCommands;
    }
    public static bool IsEffectTarget(CombatTarget target)
    {
        // Effect_Issuer (29) and every later member, including any appended after Effect_All.
        return target >= CombatTarget.Effect_Issuer;
    }

    #region Actor Targets

    /// <summary>
    /// Outside the actor group it returns a fresh empty list, not out_Actors, leaving the shared
    /// buffer untouched.
    /// </summary>
    public List<NewCombatActor> GetPossibleTargets(NewCombatActor actor, bool includeParent)
    {
        if (!IsActorTarget(Target))
        {
            return new List<NewCombatActor>();
        }
        // Callbacks look the owner up by this ID, so a null actor stores -1 and lookup-based
        // callbacks find nothing unless an actor carries that ID.
        in_Owner = actor != null ? actor.ID : -1;
        in_IncludeParents = includeParent;

        // Clearing first is required because every callback appends with Add or AddRange.
        out_Actors.Clear();
        PossibleTargetsCallback.Invoke();

        return out_Actors;
    }
    /// <summary>
    /// Same setup as GetPossibleTargets, but runs the selection callback, which for the random
    /// values draws from the side instead of returning all of it.
    /// </summary>
    public List<NewCombatActor> GetTargets(NewCombatActor actor, bool includeParent)
    {
        if (!IsActorTarget(Target))
        {
            return new List<NewCombatActor>();
        }
        in_Owner = actor != null ? actor.ID : -1;
        in_IncludeParents = includeParent;

        out_Actors.Clear();
        GetTargetsCallback.Invoke();

        return out_Actors;
    }
    public List<NewCombatActor> GetAdjustedTargets(NewCombatActor actor, bool includeParent)
    {
        // The owner must appear among its own possible targets, otherwise nothing is targeted. The
        // Contains check finishes before GetTargets clears and refills the shared list, so reusing
        // out_Actors here is harmless. For Self the owner is a candidate whenever it is in
        // Manager.Actors.
        if (!GetPossibleTargets(actor, includeParent).Contains(actor))
        {
            return new List<NewCombatActor>();
        }
        else
        {
            return GetTargets(actor, includeParent);
        }
    }

    /// <summary>
    /// Builds candidates relative to command's issuer or targets; in_Owner is not set here, so
    /// callbacks reached this way read only in_Command.
    /// </summary>
    public List<NewCombatActor> GetPossibleCommandTargets(NewCombatCommand command, bool includeParent)
    {
        if (!IsCommandTarget(Target))
        {
            return new List<NewCombatActor>();
        }
        in_Command = command;
        in_IncludeParents = includeParent;

        out_Actors.Clear();
        PossibleTargetsCallback.Invoke();

        return out_Actors;
    }
    public List<NewCombatActor> GetCommandTargets(NewCombatCommand command, NewCombatActor selectedTarget, bool includeParent)
    {
        if (!IsCommandTarget(Target))
        {
            return new List<NewCombatActor>();
        }
        in_Command = command;
        // The selected actor becomes in_Owner, which the GetTargets_Command_ callbacks expand. For
        // Command_Self the candidate is the issuer, but the final list is built from whichever
        // actor was selected.
        in_Owner = selectedTarget != null ? selectedTarget.ID : -1;
        in_IncludeParents = includeParent;

        out_Actors.Clear();
        GetTargetsCallback.Invoke();

        return out_Actors;
    }

    public List<NewCombatActor> GetAdjustedCommandTargets(NewCombatCommand command, NewCombatActor selectedTarget, bool includeParent)
    {
        // The candidates are computed even when IgnoreCommandActorTarget is true, because the left
        // operand runs first, and that call also stores command in in_Command for the selection
        // step. With the flag set, any selected actor, including null, goes straight to
        // GetCommandTargets.
        if (!GetPossibleCommandTargets(command, includeParent).Contains(selectedTarget) && !IgnoreCommandActorTarget)
        {
            return new List<NewCombatActor>();
        }
        else
        {
            return GetCommandTargets(command, selectedTarget, includeParent);
        }
    }

    #endregion

    #region Command Targets

    /// <summary>
    /// Collects candidate commands relative to command; the result lives in out_Commands and is
    /// replaced by the next command query.
    /// </summary>
    public List<NewCombatCommand> GetPossibleTargetCommands(NewCombatCommand command)
    {
        if (!IsCommandOutput(Target))
        {
            return new List<NewCombatCommand>();
        }
        in_Command = command;

        out_Commands.Clear();
        PossibleTargetsCallback.Invoke();

        return out_Commands;
    }
    public List<NewCombatCommand> GetTargetCommands(NewCombatCommand command)
    {
        if (!IsCommandOutput(Target))
        {
            return new List<NewCombatCommand>();
        }
        // Unlike the actor entry points, in_Owner here carries a command ID, which the command
        // GetTargets callbacks look up in Manager.Commands.
        in_Owner = command != null ? command.ID : -1;

        out_Commands.Clear();
        GetTargetsCallback.Invoke();

        return out_Commands;
    }
    public List<NewCombatCommand> GetAdjustedTargetCommands(NewCombatCommand command, NewCombatCommand commandTarget)
    {
        if (!GetPossibleTargetCommands(command).Contains(commandTarget))
        {
            return new List<NewCombatCommand>();
        }
        else
        {
            // The chosen command, not the original, is passed on, so in_Owner becomes
            // commandTarget's ID while in_Command still holds command from the check above.
            return GetTargetCommands(commandTarget);
        }
    }
    #endregion

    #region Effect Targets

    /// <summary>
    /// Has no category check and runs whatever GetTargets callback Init bound. For a non-effect
    /// Target, that callback runs with in_Effect set and any in_ values earlier calls left behind.
    /// </summary>
    public List<NewCombatActor> GetEffectTargets(NewCombatEffect effect)
    {
        in_Effect = effect;

        out_Actors.Clear();
        GetTargetsCallback.Invoke();

        // The field is read after the callback because Effect_TargetsAndSiblings and
        // Effect_TargetsParty replace out_Actors with a new list.
        return out_Actors;
    }
    

    #endregion

    #region Possible Targets Callbacks
    /// <summary>
    /// Every actor in Manager.Actors, in the manager's order, with no side or parent filtering.
    /// </summary>
    public void PossibleTargets_All()
    {
        out_Actors.AddRange(Manager.Actors);
    }
    /// <summary>
    /// Adds the owner and, when parents are requested, its parent after it. A missing owner adds
    /// nothing, but a parent ID with no matching actor makes First throw InvalidOperationException.
    /// </summary>
    public void PossibleTargets_Self()
    {
        NewCombatActor sheActor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (sheActor == null)
        {
            return;
        }

        out_Actors.Add(sheActor);
        if (in_IncludeParents && sheActor.IDParentActor != -1)
        {
            out_Actors.Add(Manager.Actors.First(a => a.ID == sheActor.IDParentActor));
        }
    }
    public void PossibleTargets_SelfAndSiblings()
    {
        NewCombatActor sheActor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (sheActor == null)
        {
            return;
        }

        // The parent is appended after the actor-and-siblings group, the reverse of the
        // Command_SelfAndSiblings callbacks, which add it first.
        out_Actors.AddRange(CombatUtils.GetActorAndSiblings(sheActor));

        if (in_IncludeParents && sheActor.IDParentActor != -1)
        {
            out_Actors.Add(Manager.Actors.First(a => a.ID == sheActor.IDParentActor));
        }
    }
    public void PossibleTargets_MyRelatives()
    {
        // Only the -1 value is checked here; the owner lookup itself is left to CombatUtils.
        if (in_Owner == -1)
        {
            return;
        }
        out_Actors.AddRange(CombatUtils.GetActorAndAnyRelative(in_Owner));
    }
    public void PossibleTargets_MySide()
    {
        NewCombatActor actor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (actor == null)
        {
            return;
        }
        out_Actors.AddRange(CombatUtils.GetActorsFromSide(actor.Side, in_IncludeParents));
    }
    public void PossibleTargets_MySideExceptMe()
    {
        NewCombatActor actor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (actor == null)
        {
            return;
        }
        // Filters by reference, so only the owner instance is dropped from its side.
        out_Actors.AddRange(CombatUtils.GetActorsFromSide(actor.Side, in_IncludeParents).Where(a => a != actor));
    }

    /// <summary>
    /// The candidate set is the whole side, and the random pick happens only in
    /// GetTargets_OneRandomInMySide, so GetAdjustedTargets checks against the full side.
    /// </summary>
    public void PossibleTargets_OneRandomInMySide()
    {
        NewCombatActor actor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (actor == null)
        {
            return;
        }
        out_Actors.AddRange(CombatUtils.GetActorsFromSide(actor.Side, in_IncludeParents));
    }
    public void GetTargets_OneRandomInMySide()
    {
        NewCombatActor actor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (actor == null)
        {
            return;
        }
        // Draws from the side list requested without the parent flag, and adds a parent only after
        // the draw, through GetActorAndParent.
        List<NewCombatActor> partySurvidors = CombatUtils.GetActorsFromSide(actor.Side);
        // An empty side yields no targets, so the random draw never runs on an empty list.
        if (partySurvidors.Count == 0)
        {
            return;
        }

        NewCombatActor randTarget = partySurvidors.GetRandomListElement();
        if (in_IncludeParents)
        {
            out_Actors.AddRange(CombatUtils.GetActorAndParent(randTarget.ID));
        }
        else
        {
            out_Actors.Add(randTarget);
        }
    }
    
    /// <summary>
    /// Candidates are the whole side, as for OneRandomInMySide; only selection differs.
    /// </summary>
    public void PossibleTargets_TwoRandomInMySide()
    {
        NewCombatActor actor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (actor == null)
        {
            return;
        }
        out_Actors.AddRange(CombatUtils.GetActorsFromSide(actor.Side, in_IncludeParents));
    }
    public void GetTargets_TwoRandomInMySide()
    {
        NewCombatActor actor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (actor == null)
        {
            return;
        }
        List<NewCombatActor> partySurvidors = CombatUtils.GetActorsFromSide(actor.Side);
        if (partySurvidors.Count == 0)
        {
            return;
        }

        // Removing the first pick means the second draw cannot return the same entry. With
        // survivors A, B and C, drawing B leaves A and C for the second draw.
        NewCombatActor randTarget1 = partySurvidors.GetRandomListElement();
        partySurvidors.Remove(randTarget1);

        if (in_IncludeParents)
        {
            out_Actors.AddRange(CombatUtils.GetActorAndParent(randTarget1.ID));
        }
        else
        {
            out_Actors.Add(randTarget1);
        }

        // With a single survivor, only that one actor is returned.
        if (partySurvidors.Count == 0)
        {
            return;
        }

        NewCombatActor randTarget2 = partySurvidors.GetRandomListElement();
        if (in_IncludeParents)
        {
            out_Actors.AddRange(CombatUtils.GetActorAndParent(randTarget2.ID));
        }
        else
        {
            out_Actors.Add(randTarget2);
        }
    }

    /// <summary>
    /// NewCombatUtils.GetOtherSide switches from the owner's side to the opposite one before
    /// listing actors.
    /// </summary>
    public void PossibleTargets_OtherSide()
    {
        NewCombatActor actor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (actor == null)
        {
            return;
        }
        out_Actors.AddRange(CombatUtils.GetActorsFromSide(NewCombatUtils.GetOtherSide(actor.Side), in_IncludeParents));
    }
    public void PossibleTargets_OneRandomInOtherSide()
    {
        NewCombatActor actor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (actor == null)
        {
            return;
        }
        out_Actors.AddRange(CombatUtils.GetActorsFromSide(NewCombatUtils.GetOtherSide(actor.Side), in_IncludeParents));
    }
    /// <summary>
    /// Same single-draw logic as GetTargets_OneRandomInMySide, applied to the opposite side.
    /// </summary>
    public void GetTargets_OneRandomInOtherSide()
    {
        NewCombatActor actor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (actor == null)
        {
            return;
        }
        List<NewCombatActor> partySurvidors = CombatUtils.GetActorsFromSide(NewCombatUtils.GetOtherSide(actor.Side));
        if (partySurvidors.Count == 0)
        {
            return;
        }

        NewCombatActor randTarget = partySurvidors.GetRandomListElement();
        if (in_IncludeParents)
        {
            out_Actors.AddRange(CombatUtils.GetActorAndParent(randTarget.ID));
        }
        else
        {
            out_Actors.Add(randTarget);
        }
    }
    public void PossibleTargets_TwoRandomInOtherSide()
    {
        NewCombatActor actor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (actor == null)
        {
            return;
        }
        out_Actors.AddRange(CombatUtils.GetActorsFromSide(NewCombatUtils.GetOtherSide(actor.Side), in_IncludeParents));
    }
    /// <summary>
    /// Two distinct draws from the opposite side, returning one actor when only one is available.
    /// </summary>
    public void GetTargets_TwoRandomInOtherSide()
    {
        NewCombatActor actor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (actor == null)
        {
            return;
        }
        List<NewCombatActor> partySurvidors = CombatUtils.GetActorsFromSide(NewCombatUtils.GetOtherSide(actor.Side));
        if (partySurvidors.Count == 0)
        {
            return;
        }

        NewCombatActor randTarget1 = partySurvidors.GetRandomListElement();
        partySurvidors.Remove(randTarget1);

        if (in_IncludeParents)
        {
            out_Actors.AddRange(CombatUtils.GetActorAndParent(randTarget1.ID));
        }
        else
        {
            out_Actors.Add(randTarget1);
        }

        if (partySurvidors.Count == 0)
        {
            return;
        }

        NewCombatActor randTarget2 = partySurvidors.GetRandomListElement();
        if (in_IncludeParents)
        {
            out_Actors.AddRange(CombatUtils.GetActorAndParent(randTarget2.ID));
        }
        else
        {
            out_Actors.Add(randTarget2);
        }
    }

    /// <summary>
    /// Reached through the command entry points: in_Command must be set and its issuer must exist,
    /// since First throws otherwise.
    /// </summary>
    public void PossibleTargets_Issuer()
    {
        NewCombatActor CombIssuer = Manager.Actors.First(a => in_Command.IDIssuer == a.ID);
        if (in_IncludeParents)
        {
            out_Actors.AddRange(CombatUtils.GetActorAndParent(CombIssuer.ID));
        }
        else
        {
            out_Actors.Add(CombIssuer);
        }
    }
    public void PossibleTargets_Targets()
    {
        // The result follows Manager.Actors order, not the order of IDTargets, and IDs with no
        // matching actor are skipped.
        List<NewCombatActor> allActorTargets = Manager.Actors.Where(a => in_Command.IDTargets.Contains(a.ID)).ToList();
        if (in_IncludeParents)
        {
            allActorTargets.ForEach(a => out_Actors.AddRange(CombatUtils.GetActorAndParent(a.ID)));
        }
        else
        {
            out_Actors.AddRange(allActorTargets);
        }
    }

    /// <summary>
    /// Command_ values split the work: the possible callback works from the command's issuer, while
    /// the GetTargets callback expands the selected actor held in in_Owner.
    /// </summary>
    public void PossibleTargets_Command_Self()
    {
        NewCombatActor sheActor = Manager.Actors.FirstOrDefault(a => a.ID == in_Command.IDIssuer);
        if (sheActor != null)
        {
            if (in_IncludeParents)
            {
                out_Actors.AddRange(CombatUtils.GetActorAndParent(sheActor.ID));
            }
            else
            {
                out_Actors.Add(sheActor);
            }
        }
    }
    public void GetTargets_Command_Self()
    {
        NewCombatActor sheActor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (sheActor != null)
        {
            if (in_IncludeParents)
            {
                out_Actors.AddRange(CombatUtils.GetActorAndParent(sheActor.ID));
            }
            else
            {
                out_Actors.Add(sheActor);
            }
        }
    }

    /// <summary>
    /// The issuer's parent, if requested, comes before the issuer and its siblings.
    /// </summary>
    public void PossibleTargets_Command_SelfAndSiblings()
    {
        NewCombatActor issuer = Manager.Actors.FirstOrDefault(a => a.ID == in_Command.IDIssuer);
        if (in_IncludeParents && issuer.IDParentActor != -1)
        {
            out_Actors.Add(Manager.Actors.First(a => a.ID == issuer.IDParentActor));
        }
        out_Actors.AddRange(CombatUtils.GetActorAndSiblings(issuer));
    }
    /// <summary>
    /// Expands the selected actor, not the issuer, into itself and its siblings, with the parent
    /// first when requested.
    /// </summary>
    public void GetTargets_Command_SelfAndSiblings()
    {
        NewCombatActor sheActor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (sheActor == null)
        {
            return;
        }

        if (in_IncludeParents && sheActor.IDParentActor != -1)
        {
            out_Actors.Add(Manager.Actors.First(a => a.ID == sheActor.IDParentActor));
        }
        out_Actors.AddRange(CombatUtils.GetActorAndSiblings(sheActor));
    }

    /// <summary>
    /// Candidates are the issuer's whole side; GetTargets_Command_MySide repeats this for the
    /// selected actor's side, so choosing any ally returns the full side.
    /// </summary>
    public void PossibleTargets_Command_MySide()
    {
        NewCombatActor issuer = Manager.Actors.FirstOrDefault(a => a.ID == in_Command.IDIssuer);
        if (issuer == null)
        {
            return;
        }
        out_Actors.AddRange(CombatUtils.GetActorsFromSide(issuer.Side, in_IncludeParents));
    }
    public void GetTargets_Command_MySide()
    {
        NewCombatActor issuer = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (issuer == null)
        {
            return;
        }
        out_Actors.AddRange(CombatUtils.GetActorsFromSide(issuer.Side, in_IncludeParents));
    }

    public void PossibleTargets_Command_OneOfMySide()
    {
        NewCombatActor issuer = Manager.Actors.FirstOrDefault(a => a.ID == in_Command.IDIssuer);
        if (issuer == null)
        {
            return;
        }
        out_Actors.AddRange(CombatUtils.GetActorsFromSide(issuer.Side, in_IncludeParents));
    }
    /// <summary>
    /// Returns only the selected actor, plus its parent when requested.
    /// </summary>
    public void GetTargets_Command_OneOfMySide()
    {
        NewCombatActor sheActor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (sheActor == null)
        {
            return;
        }
        if (sheActor != null)
        {
            if (in_IncludeParents)
            {
                out_Actors.AddRange(CombatUtils.GetActorAndParent(sheActor.ID));
            }
            else
            {
                out_Actors.Add(sheActor);
            }
        }
    }

    /// <summary>
    /// Has no GetTargets method, so selection falls back to this callback and the final targets are
    /// the issuer's siblings whatever actor was selected.
    /// </summary>
    public void PossibleTargets_Command_Siblings()
    {
        NewCombatActor issuer = Manager.Actors.FirstOrDefault(a => a.ID == in_Command.IDIssuer);
        if (in_IncludeParents && issuer.IDParentActor != -1)
        {
            out_Actors.Add(Manager.Actors.First(a => a.ID == issuer.IDParentActor));
        }
        out_Actors.AddRange(CombatUtils.GetSiblings(issuer));
    }

    /// <summary>
    /// Offers the issuer and its siblings, but GetTargets_Command_SelfOrSibling returns just the
    /// one selected actor.
    /// </summary>
    public void PossibleTargets_Command_SelfOrSibling()
    {
        NewCombatActor issuer = Manager.Actors.FirstOrDefault(a => a.ID == in_Command.IDIssuer);
        if (in_IncludeParents && issuer.IDParentActor != -1)
        {
            out_Actors.Add(Manager.Actors.First(a => a.ID == issuer.IDParentActor));
        }
        out_Actors.AddRange(CombatUtils.GetActorAndSiblings(issuer));
    }
    public void GetTargets_Command_SelfOrSibling()
    {
        NewCombatActor sheActor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (sheActor != null)
        {
            if (in_IncludeParents)
            {
                out_Actors.AddRange(CombatUtils.GetActorAndParent(sheActor.ID));
            }
            else
            {
                out_Actors.Add(sheActor);
            }
        }
    }

    /// <summary>
    /// Like SelfOrSibling, but drops the issuer by reference so only siblings can be chosen.
    /// </summary>
    public void PossibleTargets_Command_Sibling()
    {
        NewCombatActor issuer = Manager.Actors.FirstOrDefault(a => a.ID == in_Command.IDIssuer);
        // When parents are included and a parent exists, the parent is offered along with the
        // siblings.
        if (in_IncludeParents && issuer.IDParentActor != -1)
        {
            out_Actors.Add(Manager.Actors.First(a => a.ID == issuer.IDParentActor));
            out_Actors.AddRange(CombatUtils.GetActorAndSiblings(issuer).Where(a => a != issuer));
        }
        else
        {
            out_Actors.AddRange(CombatUtils.GetActorAndSiblings(issuer).Where(a => a != issuer));
        }
    }
    public void GetTargets_Command_Sibling()
    {
        NewCombatActor sheActor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (sheActor != null)
        {
            if (in_IncludeParents)
            {
                out_Actors.AddRange(CombatUtils.GetActorAndParent(sheActor.ID));
            }
            else
            {
                out_Actors.Add(sheActor);
            }
        }
    }

    /// <summary>
    /// Every actor whose Side differs from the issuer's, taken straight from Manager.Actors, so the
    /// parent flag does not change the candidates.
    /// </summary>
    public void PossibleTargets_Command_Enemy()
    {
        NewCombatActor issuer = Manager.Actors.First(a => a.ID == in_Command.IDIssuer);
        out_Actors.AddRange(Manager.Actors.Where(a => a.Side != issuer.Side));
    }
    public void GetTargets_Command_Enemy()
    {
        NewCombatActor sheActor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (sheActor == null)
        {
            return;
        }
        if (in_IncludeParents)
        {
            out_Actors.AddRange(CombatUtils.GetActorAndParent(sheActor.ID));
        }
        else
        {
            out_Actors.Add(sheActor);
        }
    }

    /// <summary>
    /// Same enemy candidate set as Command_Enemy; the three enemy values differ only in how
    /// GetTargets expands the choice.
    /// </summary>
    public void PossibleTargets_Command_EnemyEntityAndSiblings()
    {
        NewCombatActor issuer = Manager.Actors.First(a => a.ID == in_Command.IDIssuer);
        out_Actors.AddRange(Manager.Actors.Where(a => a.Side != issuer.Side));
    }
    /// <summary>
    /// Expands the selected enemy into itself and its siblings, with the parent first when
    /// requested.
    /// </summary>
    public void GetTargets_Command_EnemyEntityAndSiblings()
    {
        NewCombatActor sheActor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (sheActor == null)
        {
            return;
        }
        if (in_IncludeParents && sheActor.IDParentActor != -1)
        {
            out_Actors.Add(Manager.Actors.First(a => a.ID == sheActor.IDParentActor));
        }
        out_Actors.AddRange(CombatUtils.GetActorAndSiblings(sheActor));
    }

    public void PossibleTargets_Command_EnemyParty()
    {
        NewCombatActor issuer = Manager.Actors.First(a => a.ID == in_Command.IDIssuer);
        out_Actors.AddRange(Manager.Actors.Where(a => a.Side != issuer.Side));
    }
    public void GetTargets_Command_EnemyParty()
    {
        NewCombatActor sheActor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (sheActor == null)
        {
            return;
        }
        // Without the parent flag, a selected actor that has a parent limits the result to actors
        // on its side that also have one. With parent P and children C1 and C2, selecting C1 gives
        // C1 and C2, while selecting P, which has no parent, gives all three.
        if (in_IncludeParents || sheActor.IDParentActor == -1)
        {
            out_Actors.AddRange(Manager.Actors.Where(a => a.Side == sheActor.Side));
        }
        else
        {
            out_Actors.AddRange(Manager.Actors.Where(a => a.Side == sheActor.Side && a.IDParentActor != -1));
        }
    }

    /// <summary>
    /// Checks the attack command the manager is resolving and offers its issuer only when that
    /// attack shares at least one target ID with in_Command; with no attack in progress nothing is
    /// offered.
    /// </summary>
    public void PossibleTargets_AttackingIssuer()
    {
        NewCombatCommand attCommand = Manager.GetAttackCommandBeingResolved();
        if (attCommand == null)
        {
            return;
        }
        if (attCommand.IDTargets.Count(t => in_Command.IDTargets.Contains(t)) == 0)
        {
            return;
        }
        out_Actors.Add(Manager.Actors.First(a => a.ID == attCommand.IDIssuer));
    }
    /// <summary>
    /// Returns the selected actor as given, with no parent expansion.
    /// </summary>
    public void GetTargets_AttackingIssuer()
    {
        NewCombatActor sheActor = Manager.Actors.FirstOrDefault(a => a.ID == in_Owner);
        if (sheActor == null)
        {
            return;
        }
        out_Actors.Add(sheActor);
    }

    /// <summary>
    /// Offers the Unresolved commands issued by any actor that CombatUtils lists for the side
    /// opposite the issuer.
    /// </summary>
    public void PossibleTargets_EnemyCommand()
    {
        NewCombatActor CombIssuer = Manager.Actors.First(a => a.ID == in_Command.IDIssuer);
        List<int> enemiesIDs = CombatUtils.GetActorsFromSide(NewCombatUtils.GetOtherSide(CombIssuer.Side)).Select(a => a.ID).ToList();

        out_Commands.AddRange(Manager.Commands.Where(c => enemiesIDs.Contains(c.IDIssuer) && c.Phase == NewCombatManager.CombatPhase.Unresolved));
    }
    /// <summary>
    /// in_Owner holds the chosen command's ID here; First throws InvalidOperationException if no
    /// command has it.
    /// </summary>
    public void GetTargets_EnemyCommand()
    {
        NewCombatCommand sheCommand = Manager.Commands.First(c => c.ID == in_Owner);
        out_Commands.Add(sheCommand);
    }

    public void PossibleTargets_EnemyCommandAndEnemy()
    {
        NewCombatActor CombIssuer = Manager.Actors.First(a => a.ID == in_Command.IDIssuer);
        List<int> enemiesIDs = CombatUtils.GetActorsFromSide(NewCombatUtils.GetOtherSide(CombIssuer.Side)).Select(a => a.ID).ToList();

        out_Commands.AddRange(Manager.Commands.Where(c => enemiesIDs.Contains(c.IDIssuer) && c.Phase == NewCombatManager.CombatPhase.Unresolved));
    }
    public void GetTargets_EnemyCommandAndEnemy()
    {
        NewCombatCommand sheCommand = Manager.Commands.First(c => c.ID == in_Owner);
        out_Commands.Add(sheCommand);
    }

    public void PossibleTargets_AllEnemyCommands()
    {
        NewCombatActor CombIssuer = Manager.Actors.First(a => a.ID == in_Command.IDIssuer);
        List<int> enemiesIDs = CombatUtils.GetActorsFromSide(NewCombatUtils.GetOtherSide(CombIssuer.Side)).Select(a => a.ID).ToList();

        out_Commands.AddRange(Manager.Commands.Where(c => enemiesIDs.Contains(c.IDIssuer) && c.Phase == NewCombatManager.CombatPhase.Unresolved));
    }
    /// <summary>
    /// Expands the chosen command to every Unresolved command issued from its issuer's side. If the
    /// chosen command belongs to an enemy, every pending command from that enemy side is returned.
    /// </summary>
    public void GetTargets_AllEnemyCommands()
    {
        NewCombatCommand command = Manager.Commands.First(c => c.ID == in_Owner);
        NewCombatActor commandIssuer = Manager.Actors.First(a => a.ID == command.IDIssuer);
        List<int> enemiesIDs = CombatUtils.GetActorsFromSide(commandIssuer.Side).Select(a => a.ID).ToList();

        out_Commands.AddRange(Manager.Commands.Where(c => enemiesIDs.Contains(c.IDIssuer) && c.Phase == NewCombatManager.CombatPhase.Unresolved));
    }

    /// <summary>
    /// Commands whose IDs appear in in_Command.IDTargets, in Manager.Commands order; with no
    /// GetTargets method, selection returns this same set.
    /// </summary>
    public void PossibleTargets_TargetCommands()
    {
        List<NewCombatCommand> targetCommands = Manager.Commands.Where(a => in_Command.IDTargets.Contains(a.ID)).ToList();
        out_Commands.AddRange(targetCommands);
    }

    /// <summary>
    /// Falls in the command-target range, so it is reached through the actor-returning command
    /// entry points: it reads target commands but writes their issuers into out_Actors. An issuer
    /// of two target commands is added twice.
    /// </summary>
    public void PossibleTargets_TargetCommandIssuers()
    {
        List<NewCombatCommand> targetCommands = Manager.Commands.Where(a => in_Command.IDTargets.Contains(a.ID)).ToList();
        List<NewCombatActor> targetActors = targetCommands.Select(c => Manager.Actors.First(a => a.ID == c.IDIssuer)).ToList();
        if (in_IncludeParents)
        {
            targetActors.ForEach(a => out_Actors.AddRange(CombatUtils.GetActorAndParent(a.ID)));
        }
        else
        {
            out_Actors.AddRange(targetActors);
        }
    }
    #endregion

    #region Effect
    /// <summary>
    /// Uses Where rather than First, so a missing issuer yields an empty list instead of an
    /// exception.
    /// </summary>
    public void GetTargets_Effect_Issuer()
    {
        out_Actors.AddRange(Manager.Actors.Where(a => in_Effect.IDIssuer == a.ID));
    }
    public void GetTargets_Effect_IssuerAndSiblings()
    {
        NewCombatActor issuer = Manager.Actors.FirstOrDefault(a => in_Effect.IDIssuer == a.ID);
        if (issuer == null)
        {
            return;
        }
        out_Actors.AddRange(CombatUtils.GetActorAndSiblings(issuer));
    }
    /// <summary>
    /// Every actor sharing the issuer's Side, the issuer included, read directly from
    /// Manager.Actors.
    /// </summary>
    public void GetTargets_Effect_IssuerParty()
    {
        NewCombatActor issuer = Manager.Actors.FirstOrDefault(a => in_Effect.IDIssuer == a.ID);
        if (issuer == null)
        {
            return;
        }
        out_Actors.AddRange(Manager.Actors.Where(a => a.Side == issuer.Side));
    }
    /// <summary>
    /// Actors named in the effect's targets, in Manager.Actors order.
    /// </summary>
    public void GetTargets_Effect_Targets()
    {
        out_Actors.AddRange(Manager.Actors.Where(a => in_Effect.IDTargets.Contains(a.ID)));
    }
    public void GetTargets_Effect_TargetsAndSiblings()
    {
        List<NewCombatActor> targets = Manager.Actors.Where(a => in_Effect.IDTargets.Contains(a.ID)).ToList();
        targets.ForEach(t => out_Actors.AddRange(CombatUtils.GetActorAndSiblings(t)));
        // Distinct removes actors reached from more than one target: if targets A and B are
        // siblings, each adds A and B, giving A, B, A, B, which becomes A, B. The assignment swaps
        // in a new list, so references to the old out_Actors keep the duplicates.
        out_Actors = out_Actors.Distinct().ToList();
    }
    public void GetTargets_Effect_TargetsParty()
    {
        List<NewCombatActor> targets = Manager.Actors.Where(a => in_Effect.IDTargets.Contains(a.ID)).ToList();
        targets.ForEach(t => out_Actors.AddRange(Manager.Actors.Where(a => a.Side == t.Side)));
        // Two targets on the same side would add that side twice; Distinct keeps each actor once,
        // in first-seen order.
        out_Actors = out_Actors.Distinct().ToList();
    }
    /// <summary>
    /// Same set as All, but reachable only through GetEffectTargets, since the actor and command
    /// entry points reject effect values.
    /// </summary>
    public void GetTargets_Effect_All()
    {
        out_Actors.AddRange(Manager.Actors);
    }

    #endregion
}
