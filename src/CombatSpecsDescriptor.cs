/*
 * Rebuilds the combat spec tables held by a CombatSpecs component on the same GameObject from
 * eight CSV text assets. LoadFromCSV is run from the inspector context menu and calls one loader
 * per asset. Each loader splits its text into a grid indexed [column, row] and skips header row 0.
 * For each row it parses the key column and reuses the spec already in the matching CombatSpecs
 * array for that key, or creates a new one. It then overwrites the row's fields from fixed column
 * positions and finally replaces the whole array, so specs missing from the CSV are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatSpecsDescriptor : MonoBehaviour
{
  public TextAsset Abilities;
  public TextAsset Commands;
  public TextAsset CrewMemberActors;
  public TextAsset EnemyHumanActors;
  public TextAsset RandomConditions;
  public TextAsset EnemyCreatureActors;
  public TextAsset Statuses;
  public TextAsset VictoryConditions;

  /// <summary>
  /// Columns: 0 is the ability (an enum name, case-insensitive), 1 the name, 2 the description, and
  /// 3 HasDiceFace as a bool such as True or false. A cell that does not parse throws, leaving
  /// specs.AbilitySpecs unassigned, although objects already matched in this run have been changed
  /// in place.
  /// </summary>
  private void LoadAbilitiesFromCSV(CombatSpecs specs)
  {
    string[,] grid = Abilities.text.SplitCsvGrid();
    List<CombatAbilitySpec> added = new List<CombatAbilitySpec>();
    // Rows 1 to GetUpperBound(1) minus one are read: with row indices 0 to 5, rows 1 to 4 are
    // parsed and row 5 is not. Every loader here uses the same bound.
    for (int i = 1; i < grid.GetUpperBound(1); i++)
    {
      CombatAbilitySpec.AbilityType curAbility = (CombatAbilitySpec.AbilityType)Enum.Parse(typeof(CombatAbilitySpec.AbilityType), grid[0, i], true);
      // Reusing the existing object keeps fields the CSV does not set, as well as references other
      // objects hold to it. FirstOrDefault needs specs.AbilitySpecs to be non-null. Two rows with
      // the same key both match the same existing object, so it is added twice, holding the later
      // row's values; with no existing match, each row gets its own new object.
      CombatAbilitySpec toModify = specs.AbilitySpecs.FirstOrDefault<CombatAbilitySpec>(s => s.Ability == curAbility);
      if (toModify == null)
      {
        toModify = new CombatAbilitySpec();
      }
      toModify.Ability = curAbility;
      toModify.Name = grid[1, i];
      toModify.Description = grid[2, i];
      toModify.HasDiceFace = bool.Parse(grid[3, i]);
      added.Add(toModify);
    }
    // The new array follows CSV row order.
    specs.AbilitySpecs = added.ToArray();
  }

  /// <summary>
  /// Uses the same scheme as the ability loader, with columns 0 command, 1 name and 2 description.
  /// </summary>
  private void LoadCommandsFromCSV(CombatSpecs specs)
  {
    string[,] grid = Commands.text.SplitCsvGrid();
    List<CombatCommandSpec> added = new List<CombatCommandSpec>();
    for (int i = 1; i < grid.GetUpperBound(1); i++)
    {
      CombatCommandSpec.CommandType curCommand = (CombatCommandSpec.CommandType)Enum.Parse(typeof(CombatCommandSpec.CommandType), grid[0, i], true);
      CombatCommandSpec toModify = specs.CommandSpecs.FirstOrDefault<CombatCommandSpec>(s => s.Command == curCommand);
      if (toModify == null)
      {
        toModify = new CombatCommandSpec();
      }
      toModify.Command = curCommand;
      toModify.Name = grid[1, i];
      toModify.Description = grid[2, i];
      added.Add(toModify);
    }
    specs.CommandSpecs = added.ToArray();
  }

  /// <summary>
  /// Crew actors: 0 actor type, 1 name, 2 base combat dice faces, 3 combat dice multiplier, 4 base
  /// heal dice faces, 5 heal dice multiplier. Counts go through int.Parse, so an empty or
  /// non-numeric cell throws.
  /// </summary>
  private void LoadCrewMemberActorsFromCSV(CombatSpecs specs)
  {
    string[,] grid = CrewMemberActors.text.SplitCsvGrid();
    List<CombatActorSpec> added = new List<CombatActorSpec>();
    for (int i = 1; i < grid.GetUpperBound(1); i++)
    {
      CombatActorSpec.ActorType curActor = (CombatActorSpec.ActorType)Enum.Parse(typeof(CombatActorSpec.ActorType), grid[0, i], true);
      CombatActorSpec toModify = specs.ActorSpecs.FirstOrDefault<CombatActorSpec>(s => s.Actor == curActor);
      if(toModify == null)
      {
        toModify = new CombatActorSpec();
      }
      toModify.Actor = curActor;
      toModify.Name = grid[1, i];
      toModify.BaseCombatDiceFaces = int.Parse(grid[2, i]);
      toModify.CombatDiceMultiplier = (CombatActorSpec.DiceMultiplier)Enum.Parse(typeof(CombatActorSpec.DiceMultiplier), grid[3, i], true);
      toModify.BaseHealDiceFaces = int.Parse(grid[4, i]);
      toModify.HealDiceMultiplier = (CombatActorSpec.DiceMultiplier)Enum.Parse(typeof(CombatActorSpec.DiceMultiplier), grid[5, i], true);
      added.Add(toModify);
    }
    specs.ActorSpecs = added.ToArray();
  }

  /// <summary>
  /// Enemy humans reuse the crew columns 0 to 5 and add level, ability, two base dice sides, unlock
  /// levels, HP and AI settings, up to column 26.
  /// </summary>
  private void LoadEnemyHumanActorsFromCSV(CombatSpecs specs)
  {
    string[,] grid = EnemyHumanActors.text.SplitCsvGrid();
    List<CombatEnemyActorSpec> added = new List<CombatEnemyActorSpec>();
    for (int i = 1; i < grid.GetUpperBound(1); i++)
    {
      CombatActorSpec.ActorType curActor = (CombatActorSpec.ActorType)Enum.Parse(typeof(CombatActorSpec.ActorType), grid[0, i], true);
      // Level is part of the key, so one actor type can have a separate spec per level; that is
      // why column 6 is parsed before the lookup.
      int curLevel = int.Parse(grid[6, i]);
      CombatEnemyActorSpec toModify = specs.EnemyActorSpecs.FirstOrDefault<CombatEnemyActorSpec>(s => s.Actor == curActor && s.Level == curLevel);
      if (toModify == null)
      {
        toModify = new CombatEnemyActorSpec();
      }
      toModify.Actor = curActor;
      toModify.Name = grid[1, i];
      toModify.BaseCombatDiceFaces = int.Parse(grid[2, i]);
      toModify.CombatDiceMultiplier = (CombatActorSpec.DiceMultiplier)Enum.Parse(typeof(CombatActorSpec.DiceMultiplier), grid[3, i], true);
      toModify.BaseHealDiceFaces = int.Parse(grid[4, i]);
      toModify.HealDiceMultiplier = (CombatActorSpec.DiceMultiplier)Enum.Parse(typeof(CombatActorSpec.DiceMultiplier), grid[5, i], true);
      toModify.Level = curLevel;
      // A blank ability cell means NoAbility, since Enum.Parse would throw on an empty string.
      if (grid[7, i] == string.Empty)
      {
        toModify.Ability = CombatAbilitySpec.AbilityType.NoAbility;
      }
      else
      {
        toModify.Ability = (CombatAbilitySpec.AbilityType)Enum.Parse(typeof(CombatAbilitySpec.AbilityType), grid[7, i], true);
      }
      // Always a fresh two-element array built from columns 8 to 11 as (face, value) pairs, so
      // sides from a previous load are discarded even on a reused spec.
      toModify.BaseDiceSides = new CombatAttackDiceFace[2];
      toModify.BaseDiceSides[0] = new CombatAttackDiceFace();
      toModify.BaseDiceSides[0].Face = (CombatAttackDice.FaceType)Enum.Parse(typeof(CombatAttackDice.FaceType), grid[8, i], true);
      toModify.BaseDiceSides[0].Value = int.Parse(grid[9, i]);
      toModify.BaseDiceSides[1] = new CombatAttackDiceFace();
      toModify.BaseDiceSides[1].Face = (CombatAttackDice.FaceType)Enum.Parse(typeof(CombatAttackDice.FaceType), grid[10, i], true);
      toModify.BaseDiceSides[1].Value = int.Parse(grid[11, i]);
      List<int> levelsToUnlock = new List<int>();
      // Columns 12 to 20, nine cells. Blanks are skipped rather than stored as zero, so the array
      // holds 0 to 9 levels in column order; for example, cells 2, 4, blank, 6 and then blanks
      // give {2, 4, 6}.
      for (int j = 12; j < 21; j++)
      {
        if (grid[j, i] != string.Empty)
        {
          levelsToUnlock.Add(int.Parse(grid[j, i]));
        }
      }
      toModify.LevelsToUnlockSides = levelsToUnlock.ToArray();
      toModify.HPMax = int.Parse(grid[21, i]);
      // Columns 22 to 26 fill the five CombatAI settings in the order assigned here.
      toModify.Round1TargetChoice = (CombatAI.TargetChoiceType)Enum.Parse(typeof(CombatAI.TargetChoiceType), grid[22, i], true);
      toModify.Round1PlusTargetChoice = (CombatAI.TargetChoiceType)Enum.Parse(typeof(CombatAI.TargetChoiceType), grid[23, i], true);
      toModify.GroupBehaviour = (CombatAI.GroupBehaviourType)Enum.Parse(typeof(CombatAI.GroupBehaviourType), grid[24, i], true);
      toModify.DefenseTargetChoice = (CombatAI.DefenseChoiceType)Enum.Parse(typeof(CombatAI.DefenseChoiceType), grid[25, i], true);
      toModify.SpecialRule = (CombatAI.SpecialRuleType)Enum.Parse(typeof(CombatAI.SpecialRuleType), grid[26, i], true);
      added.Add(toModify);
    }
    specs.EnemyActorSpecs = added.ToArray();
  }

  private void LoadRandomConditionsFromCSV(CombatSpecs specs)
  {
    string[,] grid = RandomConditions.text.SplitCsvGrid();
    List<CombatRandomCondition> added = new List<CombatRandomCondition>();
    for (int i = 1; i < grid.GetUpperBound(1); i++)
    {
      // Unlike the other loaders, this parse omits ignoreCase, so the condition name in column 0
      // must match the enum member's casing exactly.
      CombatRandomCondition.ConditionType curCondition = (CombatRandomCondition.ConditionType)Enum.Parse(typeof(CombatRandomCondition.ConditionType), grid[0, i]);
      CombatRandomCondition toModify = specs.ConditionSpecs.FirstOrDefault<CombatRandomCondition>(s => s.Condition == curCondition);
      if (toModify == null)
      {
        toModify = new CombatRandomCondition();
      }
      toModify.Condition = curCondition;
      toModify.Effect = (CombatRandomCondition.ConditionEffectType)Enum.Parse(typeof(CombatRandomCondition.ConditionEffectType), grid[1, i], true);
      toModify.EffectParameter = int.Parse(grid[2, i]);
      toModify.Prerequisite = (CombatRandomCondition.PrerequisiteType)Enum.Parse(typeof(CombatRandomCondition.PrerequisiteType), grid[3, i], true);
      // Prerequisite types other than the three cases listed leave PrerequisiteParameter
      // untouched, keeping a reused spec's old value or a new spec's default. For ShipInModifier,
      // column 4 holds a ModifierInfo.ModifierType name, stored as its integer value; for the
      // other two cases the parameter is 0 and column 4 is not read.
      switch (toModify.Prerequisite)
      {
        case CombatRandomCondition.PrerequisiteType.NoPrerequisite:
        case CombatRandomCondition.PrerequisiteType.OnlyForced:
          toModify.PrerequisiteParameter = 0;
          break;
        case CombatRandomCondition.PrerequisiteType.ShipInModifier:
          ModifierInfo.ModifierType curModifier = (ModifierInfo.ModifierType)Enum.Parse(typeof(ModifierInfo.ModifierType), grid[4, i], true);
          toModify.PrerequisiteParameter = (int)curModifier;
          break;
      }
      // The picking condition uses the same PrerequisiteType values and rules, with its parameter
      // in column 6.
      toModify.PickingCondition = (CombatRandomCondition.PrerequisiteType)Enum.Parse(typeof(CombatRandomCondition.PrerequisiteType), grid[5, i], true);
      switch (toModify.PickingCondition)
      {
        case CombatRandomCondition.PrerequisiteType.NoPrerequisite:
        case CombatRandomCondition.PrerequisiteType.OnlyForced:
          toModify.PickingConditionParameter = 0;
          break;
        case CombatRandomCondition.PrerequisiteType.ShipInModifier:
          ModifierInfo.ModifierType curModifier = (ModifierInfo.ModifierType)Enum.Parse(typeof(ModifierInfo.ModifierType), grid[6, i], true);
          toModify.PickingConditionParameter = (int)curModifier;
          break;
      }
      toModify.Name = grid[7, i];
      toModify.EffectDescription = grid[8, i];
      added.Add(toModify);
    }
    specs.ConditionSpecs = added.ToArray();
  }

  /// <summary>
  /// Creatures: 0 actor, 1 name, 2 age, 3 to 6 dice settings as for crew, 7 level, 8 ability, 9 HP,
  /// 10 to 14 AI settings, 15 meat, 16 blubber, then attack dice faces from column 17.
  /// </summary>
  private void LoadCreaturesFromCSV(CombatSpecs specs)
  {
    string[,] grid = EnemyCreatureActors.text.SplitCsvGrid();
    List<CombatWhaleActorSpec> added = new List<CombatWhaleActorSpec>();
    for (int i = 1; i < grid.GetUpperBound(1); i++)
    {
      CombatActorSpec.ActorType curActor = (CombatActorSpec.ActorType)Enum.Parse(typeof(CombatActorSpec.ActorType), grid[0, i], true);
      // Age is parsed before the lookup because actor and age together form the key, letting one
      // creature type have a spec per age.
      EnemiesDB.EnemyAge curAge = (EnemiesDB.EnemyAge)Enum.Parse(typeof(EnemiesDB.EnemyAge), grid[2, i], true);
      CombatWhaleActorSpec toModify = specs.WhaleActorSpecs.FirstOrDefault<CombatWhaleActorSpec>(s => s.Actor == curActor && s.WhaleAge == curAge);
      if (toModify == null)
      {
        toModify = new CombatWhaleActorSpec();
      }
      toModify.Actor = curActor;
      toModify.Name = grid[1, i];
      toModify.WhaleAge = curAge;
      toModify.BaseCombatDiceFaces = int.Parse(grid[3, i]);
      toModify.CombatDiceMultiplier = (CombatActorSpec.DiceMultiplier)Enum.Parse(typeof(CombatActorSpec.DiceMultiplier), grid[4, i], true);
      toModify.BaseHealDiceFaces = int.Parse(grid[5, i]);
      toModify.HealDiceMultiplier = (CombatActorSpec.DiceMultiplier)Enum.Parse(typeof(CombatActorSpec.DiceMultiplier), grid[6, i], true);
      toModify.Level = int.Parse(grid[7, i]);
      if (grid[8, i] == string.Empty)
      {
        toModify.Ability = CombatAbilitySpec.AbilityType.NoAbility;
      }
      else
      {
        toModify.Ability = (CombatAbilitySpec.AbilityType)Enum.Parse(typeof(CombatAbilitySpec.AbilityType), grid[8, i], true);
      }
      toModify.HPMax = int.Parse(grid[9, i]);
      toModify.Round1TargetChoice = (CombatAI.TargetChoiceType)Enum.Parse(typeof(CombatAI.TargetChoiceType), grid[10, i], true);
      toModify.Round1PlusTargetChoice = (CombatAI.TargetChoiceType)Enum.Parse(typeof(CombatAI.TargetChoiceType), grid[11, i], true);
      toModify.GroupBehaviour = (CombatAI.GroupBehaviourType)Enum.Parse(typeof(CombatAI.GroupBehaviourType), grid[12, i], true);
      toModify.DefenseTargetChoice = (CombatAI.DefenseChoiceType)Enum.Parse(typeof(CombatAI.DefenseChoiceType), grid[13, i], true);
      toModify.SpecialRule = (CombatAI.SpecialRuleType)Enum.Parse(typeof(CombatAI.SpecialRuleType), grid[14, i], true);
      toModify.Meat = int.Parse(grid[15, i]);
      toModify.Blubber = int.Parse(grid[16, i]);
      List<CombatAttackDiceFace> faces = new List<CombatAttackDiceFace>();
      // Faces come in (face, value) column pairs from 17 up to the last column, so the face count
      // depends on the grid width. A pair whose face cell is blank is skipped, so the resulting
      // array has no gaps.
      for(int j = 17; j <= grid.GetUpperBound(0); j += 2)
      {
        CombatAttackDiceFace newFace = new CombatAttackDiceFace();
        if(grid[j,i] != string.Empty)
        {
          newFace.Face = (CombatAttackDice.FaceType)Enum.Parse(typeof(CombatAttackDice.FaceType), grid[j, i], true);
          // A Special face names an ability in its value cell, which is stored as that ability's
          // integer enum value; any other face takes a plain integer.
          if(newFace.Face == CombatAttackDice.FaceType.Special)
          {
            CombatAbilitySpec.AbilityType curAbility = (CombatAbilitySpec.AbilityType)Enum.Parse(typeof(CombatAbilitySpec.AbilityType), grid[j+1, i], true);
            newFace.Value = (int)curAbility;
          }
          else
          {
            newFace.Value = int.Parse(grid[j + 1, i]);
          }
          faces.Add(newFace);
        }
      }
      // A new CombatAttackDice is assigned on every load, replacing any dice object a reused spec
      // had.
      toModify.AttackDice = new CombatAttackDice();
      toModify.AttackDice.Faces = faces.ToArray();
      added.Add(toModify);
    }
    specs.WhaleActorSpecs = added.ToArray();
  }

  /// <summary>
  /// Columns: 0 status, 1 name, 2 description, 3 RemoveOnApplication as a bool.
  /// </summary>
  private void LoadStatusesFromCSV(CombatSpecs specs)
  {
    string[,] grid = Statuses.text.SplitCsvGrid();
    List<CombatActorStatus> added = new List<CombatActorStatus>();
    for (int i = 1; i < grid.GetUpperBound(1); i++)
    {
      CombatActorStatus.ActorStatusType curStatus = (CombatActorStatus.ActorStatusType)Enum.Parse(typeof(CombatActorStatus.ActorStatusType), grid[0, i], true);
      CombatActorStatus toModify = specs.StatusSpecs.FirstOrDefault<CombatActorStatus>(s => s.Status == curStatus);
      if (toModify == null)
      {
        toModify = new CombatActorStatus();
      }
      toModify.Status = curStatus;
      toModify.Name = grid[1, i];
      toModify.Description = grid[2, i];
      toModify.RemoveOnApplication = bool.Parse(grid[3, i]);
      added.Add(toModify);
    }
    specs.StatusSpecs = added.ToArray();
  }

  /// <summary>
  /// Columns: 0 victory type, 1 name, 2 description, 3 parameter type.
  /// </summary>
  private void LoadVictoryConditionsFromCSV(CombatSpecs specs)
  {
    string[,] grid = VictoryConditions.text.SplitCsvGrid();
    List<CombatOutcomeCondition> added = new List<CombatOutcomeCondition>();
    for (int i = 1; i < grid.GetUpperBound(1); i++)
    {
      CombatOutcomeCondition.VictoryType curVictory = (CombatOutcomeCondition.VictoryType)Enum.Parse(typeof(CombatOutcomeCondition.VictoryType), grid[0, i], true);
      CombatOutcomeCondition toModify = specs.OutcomeSpecs.FirstOrDefault<CombatOutcomeCondition>(s => s.Victory == curVictory);
      if (toModify == null)
      {
        toModify = new CombatOutcomeCondition();
      }
      toModify.Victory = curVictory;
      toModify.Name = grid[1, i];
      toModify.Description = grid[2, i];
      toModify.ParamType = (CombatOutcomeCondition.ParameterType)Enum.Parse(typeof(CombatOutcomeCondition.ParameterType), grid[3, i], true);
      added.Add(toModify);
    }
    specs.OutcomeSpecs = added.ToArray();
  }

  /// <summary>
  /// Each loader assigns its array only after its last row. A parse exception therefore stops the
  /// remaining loaders, while categories loaded earlier in this order keep their new arrays.
  /// </summary>
  [ContextMenu("Load from CSV")]
  private void LoadFromCSV()
  {
    CombatSpecs specs = GetComponent<CombatSpecs>();

    // Without a CombatSpecs component on this GameObject, nothing is loaded and only an error is
    // logged.
    if (specs == null)
    {
      Debug.LogError("Put the descriptor component in the same GameObject as the Specs");
      return;
    }

    LoadAbilitiesFromCSV(specs);
    LoadCommandsFromCSV(specs);
    LoadCrewMemberActorsFromCSV(specs);
    LoadEnemyHumanActorsFromCSV(specs);
    LoadRandomConditionsFromCSV(specs);
    LoadCreaturesFromCSV(specs);
    LoadStatusesFromCSV(specs);
    LoadVictoryConditionsFromCSV(specs);
  }
}
