/*
 * A serializable record of one issued combat command: its type, issuer, targets, modifiers, phase
 * and revealed flag. The four constructors differ only in how they set the level and the single or
 * multiple targets. Each starts with ID -1, IDRealIssuer -1, Phase Unresolved and Revealed true.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NewCombatCommand
{
    public int ID;
    public NewCombatCommandSpec.CommandType CommandType;
    public int Level_OLD;
    public int IDIssuer, IDRealIssuer;
    public int IDTarget_OLD;
    public List<int> IDTargets;
    /// <summary>
    /// None of the constructors here assign Modifiers, so it stays null until set afterwards.
    /// </summary>
    public List<NewCombatModifier> Modifiers;
    public List<int> Parameters_OLD;
    public NewCombatManager.CombatPhase Phase;
    public bool Revealed;
    public int TurnStarted_OLD;
    public NewCombatManager.CombatSide SideStarted_OLD;

    public NewCombatCommand(NewCombatCommandSpec.CommandType command, int issuer)
    {
        ID = -1;
        CommandType = command;
        Level_OLD = 0;
        IDIssuer = issuer;
        IDRealIssuer = -1;
        // int.MaxValue marks that this command was built without a single target.
        IDTarget_OLD = int.MaxValue;
        IDTargets = new List<int>();
        Parameters_OLD = new List<int>();
        Phase = NewCombatManager.CombatPhase.Unresolved;
        Revealed = true;
    }

    //Command with one target constructor
    public NewCombatCommand(NewCombatCommandSpec.CommandType command, int issuer, int target)
    {
        ID = -1;
        CommandType = command;
        Level_OLD = 0;
        IDIssuer = issuer;
        IDRealIssuer = -1;
        // IDTargets is still created empty; only the single-target field holds the target.
        IDTarget_OLD = target;
        IDTargets = new List<int>();
        Parameters_OLD = new List<int>();
        Phase = NewCombatManager.CombatPhase.Unresolved;
        Revealed = true;
    }

    //Ability constructor
    public NewCombatCommand(NewCombatCommandSpec.CommandType command, int level, int issuer, int target)
    {
        ID = -1;
        CommandType = command;
        // This is the only constructor that sets a nonzero level.
        Level_OLD = level;
        IDIssuer = issuer;
        IDRealIssuer = -1;
        IDTarget_OLD = target;
        IDTargets = new List<int>();
        Parameters_OLD = new List<int>();
        Phase = NewCombatManager.CombatPhase.Unresolved;
        Revealed = true;
    }

    //Command with more targets constructor
    public NewCombatCommand(NewCombatCommandSpec.CommandType command, int issuer, List<int> targets)
    {
        ID = -1;
        CommandType = command;
        Level_OLD = 0;
        IDIssuer = issuer;
        IDRealIssuer = -1;
        // Copies the caller's list, so later changes to it do not reach the command; IDTarget_OLD
        // keeps its default of 0 here.
        IDTargets = new List<int>(targets);
        Parameters_OLD = new List<int>();
        Phase = NewCombatManager.CombatPhase.Unresolved;
        Revealed = true;
    }
}
