/*
 * Answers queries about a running combat and turns its end state into rewards. It reads actors,
 * statuses, commands and history from Manager, spec tables from Specs and modifier effects from
 * ModifierManager, and reaches saved game data through the DBUtils and LevelManager singletons.
 * Actors form a one-level tree: IDParentActor is -1 for a top-level actor such as a boat and
 * otherwise names its parent. After a fight, GetActorOutcomes builds XP, level, prestige, money
 * and morale entries, and ApplyActorOutcomes then commits them along with legendary-kill flags and
 * HP. Loot splits, condition pots and callback-driven prerequisite checks are also built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine; 
using System.Text;

public class NewCombatUtils : MonoBehaviour
{
 /// <summary>
 /// Source of the live combat state; nearly every method reads Manager.Actors, Statuses or
 /// Commands, so it must be assigned before any query runs.
 /// </summary>
 public NewCombatManager Manager;
 /// <summary>
 /// Supplies modifier-driven answers such as out-of-combat state, disabled dice faces, disabled
 /// abilities and whether an actor may add commands.
 /// </summary>
 public NewCombatModifierManager ModifierManager;
 /// <summary>
 /// Spec tables looked up by actor, command, status, ability and prerequisite; most lookups use
 /// LINQ First, so a missing entry throws InvalidOperationException instead of returning null.
 /// </summary>
 public NewCombatSpecs Specs;
 /// <summary>
 /// Tooltip keys are the hash codes of these names, computed once when the component is created and
 /// passed to the tooltip table's GetTooltip; the XP, prestige and morale tooltip builders each use
 /// their own group of keys.
 /// </summary>
 private int tp_POSTXPBONUS_00 = "POSTXPBONUS_00".GetHashCode();
 private int tp_POSTXPBONUS_01 = "POSTXPBONUS_01".GetHashCode();
 private int tp_POSTPRESTIGEBONUS_00 = "POSTPRESTIGEBONUS_00".GetHashCode();
 private int tp_POSTPRESTIGEBONUS_01 = "POSTPRESTIGEBONUS_01".GetHashCode();
 private int tp_POSTPRESTIGEBONUS_02 = "POSTPRESTIGEBONUS_02".GetHashCode();
 private int tp_POSTPRESTIGEBONUS_03 = "POSTPRESTIGEBONUS_03".GetHashCode();
 private int tp_POSTPRESTIGEBONUS_04 = "POSTPRESTIGEBONUS_04".GetHashCode();
 private int tp_POSTMORALEBONUS_00 = "POSTMORALEBONUS_00".GetHashCode();
 private int tp_POSTMORALEBONUS_01 = "POSTMORALEBONUS_01".GetHashCode();
 private int tp_POSTMORALEBONUS_02 = "POSTMORALEBONUS_02".GetHashCode();
 private int tp_POSTMORALEBONUS_03 = "POSTMORALEBONUS_03".GetHashCode();
 private int tp_POSTMORALEBONUS_04 = "POSTMORALEBONUS_04".GetHashCode();
 
 /// <summary>
 /// The three encounter kinds GetEncounterType can return, used by GetAvailableEncountersForCommand
 /// as the full set to filter.
 /// </summary>
 private static readonly EnemiesDB.EnemyType[] allEncounterType = new EnemiesDB.EnemyType[]
 { 
  EnemiesDB.EnemyType.Creature, EnemiesDB.EnemyType.Pirate, EnemiesDB.EnemyType.Canoe
 };
 
 /// <summary>
 /// Enemy maps to Player and every other value maps to Enemy.
 /// </summary>
 public static NewCombatManager.CombatSide GetOtherSide(NewCombatManager.CombatSide side)
 {
  return side == NewCombatManager.CombatSide.Enemy ? NewCombatManager.CombatSide.Player : NewCombatManager.CombatSide.Enemy;
 }
 
 /// <summary>
 /// Boat-category actors have no health of their own; every other actor does. First throws if no
 /// actor has the ID.
 /// </summary>
 public bool HasHealth(int actorID)
 {
  NewCombatActor actor = Manager.Actors.First(a => a.ID == actorID);
  NewCombatActorSpec ActorSpec = Specs.GetActorSpec(actor);
  return ActorSpec.Categories.Contains(NewCombatActorSpec.ActorCategory.Boat) == false;
 }
 
 /// <summary>
 /// Only player-side, non-boat actors roll dice, so enemies and boats are both excluded.
 /// </summary>
 public bool CanRollDie(int actorID)
 {
  NewCombatActor actor = Manager.Actors.First(a => a.ID == actorID);
  if (actor.Side == NewCombatManager.CombatSide.Enemy)
   return false;
  NewCombatActorSpec ActorSpec = Specs.GetActorSpec(actor);
  return ActorSpec.Categories.Contains(NewCombatActorSpec.ActorCategory.Boat) == false;
 }
 
 /// <summary>
 /// Resolves the ID, then defers to the overload below: a child actor yields its parent and a
 /// top-level actor yields itself.
 /// </summary>
 public NewCombatActor GetActorOrParent(int ID)
 {
  NewCombatActor actor = Manager.Actors.FirstOrDefault(a => a.ID == ID);
  return GetActorOrParent(actor);
 }
 
 public NewCombatActor GetActorOrParent(NewCombatActor actor)
 {
  // -1 marks a top-level actor; any other value must match an existing actor's ID, because First
  // throws otherwise.
  if (actor.IDParentActor != -1)
  {
   NewCombatActor parentActor = Manager.Actors.First(a => a.ID == actor.IDParentActor);
   return parentActor;
  }
  else
   return actor;
 }
 
 /// <summary>
 /// An unknown ID gives an empty list; otherwise the actor comes first, followed by every actor
 /// naming it as parent. Example: a boat with ID 4 and members 5 and 6 gives [4, 5, 6].
 /// </summary>
 public List<NewCombatActor> GetActorAndChildren(int ID)
 {
  List<NewCombatActor> result = new List<NewCombatActor>();
  NewCombatActor target = Manager.Actors.FirstOrDefault(a => a.ID == ID);
  if (target == null)
   return result;
  result.Add(target);
  result.AddRange(Manager.Actors.Where(a => a.IDParentActor == ID));
  return result;
 }
 
 /// <summary>
 /// Returns the actor, followed by its parent when it has one.
 /// </summary>
 public List<NewCombatActor> GetActorAndParent(int ID)
 {
  List<NewCombatActor> result = new List<NewCombatActor>();
  NewCombatActor actor = Manager.Actors.FirstOrDefault(a => a.ID == ID);
  result.Add(actor);
  if (actor.IDParentActor != -1)
  {
   result.Add(Manager.Actors.First(a => a.ID == actor.IDParentActor));
  }
  return result;
 }
 
 /// <summary>
 /// Combines both directions: the actor, then its parent if one is found, then its children. For a
 /// top-level actor the parent lookup searches for ID -1 and adds something only if an actor has
 /// that ID.
 /// </summary>
 public List<NewCombatActor> GetActorAndAnyRelative(int ID)
 {
  List<NewCombatActor> result = new List<NewCombatActor>();
  NewCombatActor thisActor = Manager.Actors.FirstOrDefault(a => a.ID == ID);
  result.Add(thisActor);
  NewCombatActor parentActor = Manager.Actors.FirstOrDefault(a => a.ID == thisActor.IDParentActor);
  if (parentActor != null)
   result.Add(parentActor);
  result.AddRange(Manager.Actors.Where(a => a.IDParentActor == ID));
  return result;
 }
 
 /// <summary>
 /// Narrows the actor's family to those CanRollDie accepts, which are player-side non-boat actors;
 /// for a player boat this yields its crew.
 /// </summary>
 public List<NewCombatActor> GetActorsRollingDice(int ID)
 {
  return GetActorAndAnyRelative(ID).Where(a => CanRollDie(a.ID)).ToList();
 }
 
 public bool IsActorOutOfCombat(int actorID)
 {
  return IsActorOutOfCombat(Manager.Actors.First(a => a.ID == actorID));
 }
 
 /// <summary>
 /// An actor is out of combat when a modifier says so, or when it is a boat whose members are all
 /// out.
 /// </summary>
 public bool IsActorOutOfCombat(NewCombatActor actor)
 {
  if (ModifierManager.GetActorOutOfCombat(actor))
   return true;
  if (GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.Boat))
  {
   List<NewCombatActor> members = Manager.Actors.Where(a => a.IDParentActor == actor.ID).ToList();
   int numMembersOutOfCombat = members.Count(c => ModifierManager.GetActorOutOfCombat(c));
   // Requires at least one member, so an empty boat is not out of combat. Example: 3 members with
   // 3 out gives true; 3 members with 2 out gives false.
   return numMembersOutOfCombat > 0 && numMembersOutOfCombat == members.Count;
  }
  return false;
 }
 
 public NewCombatCommandCategorySpec.CommandCategory GetCommandCategory(NewCombatCommandSpec.CommandType command)
 {
  NewCombatCommandSpec commandSpec = Specs.CommandSpecs.First(s => s.Command == command);
  return commandSpec.Category;
 }
 
 /// <summary>
 /// Reads a raw face of the selected die. Dice have six faces indexed 0 to 5, and a bad face index
 /// or a bad die selection yields a default face instead of throwing.
 /// </summary>
 public NewCombatDiceFace GetDiceSide(NewCombatActor actor, int sideIndex)
 {
  if (sideIndex < 0 || sideIndex > 5)
   return new NewCombatDiceFace();
  
  if (actor.SelectedDice < 0 || actor.SelectedDice >= actor.Dices.Count)
  {
   Debug.LogWarning("Wrong dice selected: " + actor.Name + " " + actor.SelectedDice);
   return new NewCombatDiceFace();
  }
    
  return actor.Dices[actor.SelectedDice].Faces[sideIndex];
 }
 
 /// <summary>
 /// Like GetDiceSide, but a face that a modifier lists as disabled comes back as a default face, so
 /// later code sees an empty face rather than the printed one.
 /// </summary>
 public NewCombatDiceFace GetModifiedDiceSide(NewCombatActor actor, int sideIndex)
 {
  List<int> disabledSides = ModifierManager.GetDiceSidesDisabled(actor);
  if (sideIndex < 0 || sideIndex > 5 || disabledSides.Contains(sideIndex))
   return new NewCombatDiceFace();
  return actor.Dices[actor.SelectedDice].Faces[sideIndex];
 }
 
 /// <summary>
 /// Uses the face the actor last rolled, which is stored in RollIndex.
 /// </summary>
 public NewCombatDiceFace GetModifiedDiceSide(NewCombatActor actor)
 {
  return GetModifiedDiceSide(actor, actor.RollIndex);
 }
 
 /// <summary>
 /// Builds a fresh six-face die with disabled faces blanked. Example: if face 2 is disabled, faces
 /// 0, 1, 3, 4 and 5 are the actor's own and face 2 is a default face.
 /// </summary>
 public NewCombatDice GetModifiedDice(NewCombatActor actor)
 {
  NewCombatDiceFace[] faces = new NewCombatDiceFace[6];
  for (int i = 0; i < faces.Length; ++i)
   faces[i] = GetModifiedDiceSide(actor, i);
  return new NewCombatDice(faces);
 }
 
 /// <summary>
 /// Combat counts as at sea as soon as any actor has the SeaCreature or Indigenous category; this
 /// choice sets the heal formula and decides whether Sailing and Crafting faces are useful.
 /// </summary>
 public bool IsCombatOnSea()
 {
  foreach (NewCombatActor actor in Manager.Actors)
  {
   NewCombatActorSpec ActorSpec = Specs.GetActorSpec(actor);
   if (ActorSpec.Categories.Contains(NewCombatActorSpec.ActorCategory.SeaCreature) || ActorSpec.Categories.Contains(NewCombatActorSpec.ActorCategory.Indigenous))
    return true;
  }
  return false;
 }
 
 /// <summary>
 /// Returns the top-level actors of the side, capped at three visible cards by dropping dead actors
 /// from the end of the list first.
 /// </summary>
 public List<NewCombatActor> GetActorCards(NewCombatManager.CombatSide side)
 {
  List<NewCombatActor> result = Manager.Actors.Where(a => a.Side == side && a.IDParentActor == -1).ToList();
  // Each pass removes the last dead actor still listed. If more than three remain and none are
  // dead, the loop stops and all of them are kept. Example: five actors with dead ones at indexes
  // 1 and 4 lose index 4, then index 1, leaving three.
  while (result.Count > 3)
  {
   int indexToRemove = -1;
   for (int i = result.Count - 1; i >= 0; --i)
   {
    if (Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, result[i].ID))
    {
     indexToRemove = i;
     break;
    }
   }
   if (indexToRemove != -1)
    result.RemoveAt(indexToRemove);
   else
    break;
  }
  return result;
 }
 
 /// <summary>
 /// Returns the top-level actors of the side that GetActorCards' three-card cap left out of the
 /// card list.
 /// </summary>
 public List<NewCombatActor> GetActorsOutOfCombat(NewCombatManager.CombatSide side)
 {
  List<NewCombatActor> cards = GetActorCards(side);
  List<NewCombatActor> result = Manager.Actors.Where(a => a.Side == side && a.IDParentActor == -1 && cards.Contains(a) == false).ToList();
  return result;
 }
 
 /// <summary>
 /// Children map to their parent's card, so a crew member in a boat gets the boat's index; the
 /// result is -1 when that card is not shown.
 /// </summary>
 public int GetActorCardIndex(NewCombatActor actor)
 {
  List<NewCombatActor> cards = GetActorCards(actor.Side);
  NewCombatActor parentActor = GetActorOrParent(actor);
  int result = cards.IndexOf(parentActor);
  return result;
 }
 
 /// <summary>
 /// A top-level actor counts as alive when it is neither dead nor out of combat, and it either has
 /// no children or has at least one child with no Dead status.
 /// </summary>
 public List<NewCombatActor> GetAliveActorCards(NewCombatManager.CombatSide side)
 {
  List<NewCombatActor> Actors = Manager.Actors.Where(a => a.Side == side && a.IDParentActor == -1 && Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID) == false && IsActorOutOfCombat(a) == false).ToList();
  List<NewCombatActor> result = new List<NewCombatActor>();
  List<NewCombatStatus> deadStatuses = Manager.Statuses.Where(s => s.Status == NewCombatStatusSpec.StatusType.Dead).ToList();
  foreach (NewCombatActor curParentActor in Actors)
  {
   List<NewCombatActor> childActors = Manager.Actors.Where(a => a.IDParentActor == curParentActor.ID).ToList();
   if (childActors.Count == 0)
   {
    result.Add(curParentActor);
   }
   else if (childActors.FirstOrDefault(a => deadStatuses.FirstOrDefault(s => s.IDTarget == a.ID) == null) != null)
   {
    result.Add(curParentActor);
   }
  }
  return result;
 }
 
 public List<NewCombatActor> GetActorCardsThatCanIssueCommands(NewCombatManager.CombatSide side)
 {
  // Keeps the cards with action points left; the IgnoreAP variant below instead asks the modifier
  // manager whether the actor is blocked from adding commands.
  var result = GetActorCards(side).Where(a => a.ActionPointsLeft > 0).ToList();
  return result;
 }
 
 public List<NewCombatActor> GetActorCardsThatCanIssueCommandsIgnoreAP(NewCombatManager.CombatSide side)
 {
  var result = GetActorCards(side).Where(a => ModifierManager.CantActorAddCommand(a) == false).ToList();
  return result;
 }
 
 public string GetActorName(NewCombatActor actor)
 {
  // An empty name falls back to the spec's default name.
  if (actor.Name != string.Empty)
   return actor.Name;
  NewCombatActorSpec ActorSpec = Specs.GetActorSpec(actor);
  return ActorSpec.DefaultName;
 }
 
 public List<NewCombatActorSpec.ActorCategory> GetActorCategories(NewCombatActor actor)
 {
  NewCombatActorSpec ActorSpec = Specs.GetActorSpec(actor);
  // Returns a new list, so callers may change it without touching the spec's own categories.
  return new List<NewCombatActorSpec.ActorCategory>(ActorSpec.Categories);
 }
 
 public int GetMaxHealth(NewCombatActor actor)
 {
  // Crew members take max health from saved data by IDRef; every other actor uses its spec's
  // HPMax.
  if (GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.CrewMember))
  {
   return Singleton<DBUtils>.Instance.GetMaxHealth(actor.IDRef);
  }
  else
  {
   NewCombatActorSpec ActorSpec = Specs.GetActorSpec(actor);
   return ActorSpec.HPMax;
  }
 }
 
 public string GetStatusTooltipParameter(NewCombatStatus curStatus)
 {
  NewCombatStatusSpec statusSpec = Specs.StatusSpecs.First(s => s.Status == curStatus.Status);
  return statusSpec.Name;
 }
 
 public string GetOutcomeParameter(NewCombatOutcomeSpec.ParameterType paramType)
 {
  switch (paramType)
  {
   case NewCombatOutcomeSpec.ParameterType.VictoryParameter:
    return Manager.VictoryParameter.ToString();
   case NewCombatOutcomeSpec.ParameterType.SpecialCreatureName:
    // The special creature is the first actor with a unique-character ID; First throws when no
    // such actor exists.
    NewCombatActor specialActor = Manager.Actors.First(a => a.IDUniqueCharacter != -1);
    return GetActorName(specialActor);
   case NewCombatOutcomeSpec.ParameterType.NoParameter:
    return string.Empty;
   default:
    return string.Empty;
  }
 }
 
 public int GetEnemyPoints(NewCombatActor actor)
 {
  NewCombatActorSpec ActorSpec = Specs.GetActorSpec(actor);
  return ActorSpec.Ek;
 }
 
 /// <summary>
 /// XP is the sum of Ek * ccr * sqrt(LootLevel) over dead non-boat enemies and removed actors. The
 /// rounded sum and a sea-creature flag then go to DBUtils, which returns the crew member's final
 /// value. Example: one dead enemy with Ek 10 and LootLevel 4 at ccr 1.5 adds 10 * 1.5 * 2 = 30.
 /// </summary>
 public int GetXPBonus(NewCombatActor actor)
 {
  // float.MaxValue on the manager means no challenge rating was set, so this call draws one
  // between the spec's minimum and maximum.
  float ccr = Manager.CCR != float.MaxValue ? Manager.CCR : UnityEngine.Random.Range(Specs.MinChallengeRating, Specs.MaxChallengeRating);
  float totalAmount = 0;
  List<NewCombatActor> deadEnemies = Manager.Actors.Where(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.Boat) == false &&
                                                         a.Side == NewCombatManager.CombatSide.Enemy && Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID)).ToList();
  // Actors in ActorsRemoved are appended without the side, boat and Dead filters applied above.
  deadEnemies.AddRange(Manager.ActorsRemoved);
  foreach (NewCombatActor actorRemoved in deadEnemies)
  {
   NewCombatActorSpec ActorSpec = Specs.GetActorSpec(actorRemoved);
   float lootLevel = ActorSpec.LootLevel;
   float ek = GetEnemyPoints(actorRemoved);
   totalAmount += ek * ccr * Mathf.Sqrt(lootLevel);
  }
  // A single dead sea creature is enough to mark the fight as a sea-creature kill for the DBUtils
  // adjustment.
  bool isSeaCreature = deadEnemies.Count(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.SeaCreature)) > 0;
  totalAmount = Singleton<DBUtils>.Instance.GetXPBonus(actor.IDRef, Mathf.RoundToInt(totalAmount), isSeaCreature);
  return Mathf.RoundToInt(totalAmount);
 }
 
 /// <summary>
 /// Rebuilds the XP figure as two tooltip lines: the raw enemy total, then the amount the DBUtils
 /// adjustment adds on top of it.
 /// </summary>
 public string GetXPBonusTooltip(NewCombatActor actor)
 {
  StringBuilder result = new StringBuilder(1024);
  float ccr = Manager.CCR != float.MaxValue ? Manager.CCR : UnityEngine.Random.Range(Specs.MinChallengeRating, Specs.MaxChallengeRating);
  float totalAmount = 0;
  List<NewCombatActor> deadEnemies = Manager.Actors.Where(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.Boat) == false &&
                                                         a.Side == NewCombatManager.CombatSide.Enemy && Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID)).ToList();
  deadEnemies.AddRange(Manager.ActorsRemoved);
  foreach (NewCombatActor actorRemoved in deadEnemies)
  {
   NewCombatActorSpec ActorSpec = Specs.GetActorSpec(actorRemoved);
   float lootLevel = ActorSpec.LootLevel;
   float ek = GetEnemyPoints(actorRemoved);
   totalAmount += ek * ccr * Mathf.Sqrt(lootLevel);
  }
  // The enemy line is shown only when the raw total rounds to a non-zero value.
  int postPenaltyEnemies = Mathf.RoundToInt(totalAmount);
  if (postPenaltyEnemies != 0)
  {
   result.AppendFormat(Singleton<LevelManager>.Instance.gameStaticDB.Tooltips.GetTooltip(tp_POSTXPBONUS_00), Utils.GetSignedNumber(postPenaltyEnemies));
   result.AppendLine();
  }
  bool isSeaCreature = deadEnemies.Count(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.SeaCreature)) > 0;
  float finalAmount = Singleton<DBUtils>.Instance.GetXPBonus(actor.IDRef, Mathf.RoundToInt(totalAmount), isSeaCreature);
  // Only a positive difference gets a line, so a DBUtils result at or below the raw total adds
  // nothing. Example: raw 30 and final 36 show +30, then +6.
  int postPenaltyCrew = Mathf.RoundToInt(finalAmount - postPenaltyEnemies);
  if (postPenaltyCrew > 0)
  {
   result.AppendFormat(Singleton<LevelManager>.Instance.gameStaticDB.Tooltips.GetTooltip(tp_POSTXPBONUS_01), Utils.GetSignedNumber(postPenaltyCrew));
  }
  return result.TrimEnd().ToString();
 }
 
 /// <summary>
 /// Prestige is a flat spec value, one for escaping and one for winning; the actor argument is not
 /// read.
 /// </summary>
 public int GetPrestigeBonus(NewCombatActor actor, bool escaped)
 {
  return escaped ? Specs.PrestigeBonusEscape : Specs.PrestigeBonusWin;
 }
 
 /// <summary>
 /// Per-enemy prestige formula, separate from the flat GetPrestigeBonus. On escape, each enemy that
 /// was not killed costs sqrt(crewLevel / LootLevel), and each killed enemy adds sqrt(LootLevel /
 /// crewLevel) whatever the result. Example: crew level 4 and LootLevel 1 give +0.5 per kill and -2
 /// per survivor on escape.
 /// </summary>
 public int GetPrestigeBonus_OLD(NewCombatActor actor, bool escaped)
 {
  float crewLevel = Singleton<DBUtils>.Instance.GetMembersAverageLevel();
  float target = 0;
  List<NewCombatActor> enemies = Manager.Actors.Where(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.Boat) == false &&
                                                       a.Side == NewCombatManager.CombatSide.Enemy).ToList();
  foreach (NewCombatActor targetActor in enemies)
  {
   NewCombatActorSpec ActorSpec = Specs.GetActorSpec(targetActor);
   float lootLevel = ActorSpec.LootLevel;
   // An enemy counts as not killed when it has no Dead status or when it is in ActorsRemoved.
   if (Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, targetActor.ID) == false || Manager.ActorsRemoved.Contains(targetActor))
   {
    if (escaped)
     target -= Mathf.Sqrt(crewLevel / lootLevel);
   }
   else
   {
    target += Mathf.Sqrt(lootLevel / crewLevel);
   }
  }
  return Mathf.RoundToInt(target);
 }
 
 /// <summary>
 /// The text matches GetPrestigeBonus: escaping from pirates uses a different key from escaping
 /// other encounters, and a win uses its own key.
 /// </summary>
 public string GetPrestigeBonusTooltip(NewCombatActor actor, bool escaped)
 {
  StringBuilder result = new StringBuilder(1024);
  if (escaped)
  {
   if (GetEncounterType() == EnemiesDB.EnemyType.Pirate)
    result.AppendFormat(Singleton<LevelManager>.Instance.gameStaticDB.Tooltips.GetTooltip(tp_POSTPRESTIGEBONUS_04), Utils.GetSignedNumber(Specs.PrestigeBonusEscape));
   else
    result.AppendFormat(Singleton<LevelManager>.Instance.gameStaticDB.Tooltips.GetTooltip(tp_POSTPRESTIGEBONUS_03), Utils.GetSignedNumber(Specs.PrestigeBonusEscape));
  }
  else
  {
   result.AppendFormat(Singleton<LevelManager>.Instance.gameStaticDB.Tooltips.GetTooltip(tp_POSTPRESTIGEBONUS_02), Utils.GetSignedNumber(Specs.PrestigeBonusWin));
  }
  return result.ToString();
 }
 
 /// <summary>
 /// Tooltip for GetPrestigeBonus_OLD; it repeats that sum and shows one line only when the rounded
 /// result is non-zero.
 /// </summary>
 public string GetPrestigeBonusTooltip_OLD(NewCombatActor actor, bool escaped)
 {
  StringBuilder result = new StringBuilder(1024);
  float crewLevel = Singleton<DBUtils>.Instance.GetMembersAverageLevel();
  float target = 0;
  List<NewCombatActor> enemies = Manager.Actors.Where(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.Boat) == false &&
                                                       a.Side == NewCombatManager.CombatSide.Enemy).ToList();
  foreach (NewCombatActor targetActor in enemies)
  {
   NewCombatActorSpec ActorSpec = Specs.GetActorSpec(targetActor);
   float lootLevel = ActorSpec.LootLevel;
   if (Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, targetActor.ID) == false || Manager.ActorsRemoved.Contains(targetActor))
   {
    if (escaped)
     target -= Mathf.Sqrt(crewLevel / lootLevel);
   }
   else
   {
    target += Mathf.Sqrt(lootLevel / crewLevel);
   }
  }
  int res = Mathf.RoundToInt(target);
  if (res != 0)
  {
   if (escaped)
   {
    result.AppendFormat(Singleton<LevelManager>.Instance.gameStaticDB.Tooltips.GetTooltip(tp_POSTPRESTIGEBONUS_01), Utils.GetSignedNumber(res));
   }
   else
   {
    result.AppendFormat(Singleton<LevelManager>.Instance.gameStaticDB.Tooltips.GetTooltip(tp_POSTPRESTIGEBONUS_00), Utils.GetSignedNumber(res));
   }
  }
  return result.ToString();
 }
 
 /// <summary>
 /// Money is drawn between sqrt(challenge rating) times the spec's minimum and maximum factors.
 /// Canoe fights pay only on a win, pirate fights pay on a win and cost a similarly drawn amount
 /// otherwise, and creature fights never pay. Example: a sea rating of 9 with factors 10 and 20
 /// gives a roll between 30 and 50.
 /// </summary>
 public int GetMoneyBonus(EnemiesDB.EnemyType encounterType)
 {
  // Passed by ref so the rating helpers can replace an unset or out-of-range value with a random
  // draw.
  float ccr = Manager.CCR;
  switch (encounterType)
  {
   case EnemiesDB.EnemyType.Canoe:
    if (Manager.Result != NewCombatManager.CombatResult.Win)
     return 0;
    float enemyChallengeRatingSea = GetEnemyChallengeRatingSea(ref ccr);
    float minMoneySea = Mathf.Sqrt(enemyChallengeRatingSea) * Specs.WarCanoeMinECRFactorMoney;
    float maxMoneySea = Mathf.Sqrt(enemyChallengeRatingSea) * Specs.WarCanoeMaxECRFactorMoney;
    int earnedMoneySea = Mathf.RoundToInt(UnityEngine.Random.Range(minMoneySea, maxMoneySea));
    return earnedMoneySea;
   case EnemiesDB.EnemyType.Pirate:
    float enemyChallengeRatingDeck = GetEnemyChallengeRatingDeck(ref ccr);
    float minMoney = Mathf.Sqrt(enemyChallengeRatingDeck) * Specs.PirateMinECRFactorMoney;
    float maxMoney = Mathf.Sqrt(enemyChallengeRatingDeck) * Specs.PirateMaxECRFactorMoney;
    int earnedMoney = Mathf.RoundToInt(UnityEngine.Random.Range(minMoney, maxMoney));
    if (Manager.Result == NewCombatManager.CombatResult.Win)
     return earnedMoney;
    else
     return -earnedMoney;
   default:
    //earned no money for animals damn creatures
    return 0;
  }
 }
 
 /// <summary>
 /// Morale sums three parts: MoraleDeadInCombatFactor for each dead player-side non-boat actor, a
 /// per-enemy term, and a last-shot bonus for each enemy this actor killed. The enemy and last-shot
 /// parts are rounded together once. The legendary bonus is not added here; it is only signalled
 /// through legendaryKilled.
 /// </summary>
 public int GetMoraleBonus(NewCombatActor actor, bool escaped, out bool legendaryKilled)
 { 
  int bonus = 0;
  List<NewCombatActor> deadPlayers = Manager.Actors.Where(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.Boat) == false &&
                                                  a.Side == NewCombatManager.CombatSide.Player && Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID)).ToList();
  int deadPlayersBonus = Singleton<LevelManager>.Instance.gameStaticDB.CrewInfo.MoraleDeadInCombatFactor * deadPlayers.Count;
  bonus += deadPlayersBonus;
  float crewLevel = Singleton<DBUtils>.Instance.GetMembersAverageLevel();
  List<NewCombatActor> enemies = Manager.Actors.Where(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.Boat) == false &&
                                                       a.Side == NewCombatManager.CombatSide.Enemy).ToList();
  float enemyBonus = 0f;
  foreach (NewCombatActor curEnemy in enemies)
  {
   NewCombatActorSpec ActorSpec = Specs.GetActorSpec(curEnemy);
   float lootLevel = ActorSpec.LootLevel;
   // Survivors and removed enemies cost LootLevel / crewLevel only when the crew escaped, while
   // each killed enemy adds crewLevel / LootLevel. Example: crew level 4 and LootLevel 2 give +2
   // per kill and -0.5 per survivor on escape.
   if (Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, curEnemy.ID) == false || Manager.ActorsRemoved.Contains(curEnemy))
   {
    if (escaped)
     enemyBonus -= lootLevel / crewLevel;
   }
   else
   {
    enemyBonus += crewLevel / lootLevel;
    if (escaped == false)
    {
     // First needs a Dead status targeting this enemy and throws without one; the status's
     // IDCauser decides whether this actor earns the last-shot bonus.
     NewCombatStatus status = Manager.Statuses.First(a => a.Status == NewCombatStatusSpec.StatusType.Dead && a.IDTarget == curEnemy.ID);
     if (status.IDCauser == actor.ID)
     {
      enemyBonus += Singleton<LevelManager>.Instance.gameStaticDB.CrewInfo.MoraleLastShotInCombatFactor;
     }
    }
   }
  }
  bonus += Mathf.RoundToInt(enemyBonus);
  
  // An out parameter must be set on every path; IDRef -1 belongs to the captain, who is never
  // flagged.
  legendaryKilled = false;
  if (actor.IDRef != -1)
  {   
   CrewMember member = Singleton<LevelManager>.Instance.gameDB.Crew.GetCrewMemberFromID(actor.IDRef);
   // Sea creatures at the legendary level count as legendary; the flag is raised only for crew
   // members who have not killed one before, and its morale is reported separately as NotAppliedBonus.
   if (member.HasKilledLegendary == false && enemies.FirstOrDefault(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.SeaCreature) &&
                                                                     a.Level == (int)EnemiesDB.EnemyAge.Legendary && (Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID) || Manager.ActorsRemoved.Contains(a))) != null)
   {
    legendaryKilled = true;
   }
  }
  return bonus;
 }
 
 /// <summary>
 /// Builds the tooltip line by line from the same parts as GetMoraleBonus: dead crew, enemy levels
 /// (with separate escape and win keys), last shots and the legendary kill, each shown only when
 /// non-zero or applicable.
 /// </summary>
 public string GetMoraleBonusTooltip(NewCombatActor actor, bool escaped)
 {
  StringBuilder result = new StringBuilder(1024);
  List<NewCombatActor> deadPlayers = Manager.Actors.Where(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.Boat) == false &&
                                                  a.Side == NewCombatManager.CombatSide.Player && Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID)).ToList();
  int deadPlayersBonus = Singleton<LevelManager>.Instance.gameStaticDB.CrewInfo.MoraleDeadInCombatFactor * deadPlayers.Count;
  if (deadPlayersBonus != 0)
  {
   result.AppendFormat(Singleton<LevelManager>.Instance.gameStaticDB.Tooltips.GetTooltip(tp_POSTMORALEBONUS_00), Utils.GetSignedNumber(deadPlayersBonus));
   result.AppendLine();
  }
  float crewLevel = Singleton<DBUtils>.Instance.GetMembersAverageLevel();
  List<NewCombatActor> enemies = Manager.Actors.Where(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.Boat) == false &&
                                                       a.Side == NewCombatManager.CombatSide.Enemy).ToList();
  float sumEnemiesBonusLevels = 0f;
  float sumEnemiesBonusLastShot = 0f;
  foreach (NewCombatActor curEnemy in enemies)
  {
   NewCombatActorSpec ActorSpec = Specs.GetActorSpec(curEnemy);
   float lootLevel = ActorSpec.LootLevel;
   if (Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, curEnemy.ID) == false || Manager.ActorsRemoved.Contains(curEnemy))
   {
    if (escaped)
     sumEnemiesBonusLevels -= lootLevel / crewLevel;
    Debug.Log("Unbonusses: actor " + curEnemy.ID + " " + lootLevel / crewLevel);
   }
   else
   {
    sumEnemiesBonusLevels += crewLevel / lootLevel;
    if (escaped == false)
    {
     NewCombatStatus status = Manager.Statuses.First(a => a.Status == NewCombatStatusSpec.StatusType.Dead && a.IDTarget == curEnemy.ID);
     if (status.IDCauser == actor.ID)
     {
      sumEnemiesBonusLastShot += Singleton<LevelManager>.Instance.gameStaticDB.CrewInfo.MoraleLastShotInCombatFactor;
      Debug.Log("Last shotz: " + Singleton<LevelManager>.Instance.gameStaticDB.CrewInfo.MoraleLastShotInCombatFactor);
     }
     Debug.Log("bonusses: actor " + curEnemy.ID + " " + crewLevel / lootLevel);
    }
   }
  }
  int postPenaltyLevels = Mathf.RoundToInt(sumEnemiesBonusLevels);
  if (postPenaltyLevels != 0)
  {
   if (escaped)
    result.AppendFormat(Singleton<LevelManager>.Instance.gameStaticDB.Tooltips.GetTooltip(tp_POSTMORALEBONUS_02), Utils.GetSignedNumber(postPenaltyLevels));
   else
    result.AppendFormat(Singleton<LevelManager>.Instance.gameStaticDB.Tooltips.GetTooltip(tp_POSTMORALEBONUS_01), Utils.GetSignedNumber(postPenaltyLevels));
   result.AppendLine();
  }
  // The last-shot line appears only when this actor landed at least one killing blow.
  if (sumEnemiesBonusLastShot > 0f)
  {
   int postLastShot = Mathf.RoundToInt(sumEnemiesBonusLastShot);
   result.AppendFormat(Singleton<LevelManager>.Instance.gameStaticDB.Tooltips.GetTooltip(tp_POSTMORALEBONUS_03), Utils.GetSignedNumber(postLastShot));
   result.AppendLine();
  }
  
  if (actor.IDRef != -1)
  {   
   CrewMember member = Singleton<LevelManager>.Instance.gameDB.Crew.GetCrewMemberFromID(actor.IDRef);
   if (member.HasKilledLegendary == false && enemies.FirstOrDefault(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.SeaCreature) &&
                                                                     a.Level == (int)EnemiesDB.EnemyAge.Legendary && (Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID) || Manager.ActorsRemoved.Contains(a))) != null)
   {
    // The legendary line shows MoraleLegendaryKilledFactor, the same value GetActorOutcomes stores
    // as NotAppliedBonus.
    result.AppendFormat(Singleton<LevelManager>.Instance.gameStaticDB.Tooltips.GetTooltip(tp_POSTMORALEBONUS_04), Utils.GetSignedNumber(Singleton<LevelManager>.Instance.gameStaticDB.CrewInfo.MoraleLegendaryKilledFactor));
   }
  }
  return result.TrimEnd().ToString();
 }

 /// <summary>
 /// Once any legendary-level enemy sea creature is dead or removed, every living actor in the list
 /// that has a saved IDRef is marked as having killed a legendary; the captain, with IDRef -1, is
 /// skipped.
 /// </summary>
 public void UpdateLegendaryMoraleBonus(List<NewCombatActor> actors)
 {
  List<NewCombatActor> legendaryCreaturesInCombat = Manager.Actors.Where(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.SeaCreature) &&
                                                                          a.Side == NewCombatManager.CombatSide.Enemy && a.Level == (int)EnemiesDB.EnemyAge.Legendary && (Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID) || Manager.ActorsRemoved.Contains(a))).ToList();
  if (legendaryCreaturesInCombat.Count > 0)
  {
   foreach (NewCombatActor actor in actors)
   {
    if (Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, actor.ID) == false && actor.IDRef != -1)
    {
     CrewMember member = Singleton<LevelManager>.Instance.gameDB.Crew.GetCrewMemberFromID(actor.IDRef);
     member.HasKilledLegendary = true;
    }
   }
  }
 }
 
 /// <summary>
 /// Produces the list ApplyActorOutcomes consumes, one crew-member actor at a time. Dead actors get
 /// only a Dead entry. The rest may get XP and level-up entries, then prestige plus money for the
 /// captain, or morale for everyone else. Entries with a zero bonus are left out.
 /// </summary>
 public List<CombatActorOutcome> GetActorOutcomes()
 {
  List<CombatActorOutcome> outcomes = new List<CombatActorOutcome>();
  bool escaped = Manager.Result == NewCombatManager.CombatResult.Escape;
  List<NewCombatActor> crewMembers = Manager.Actors.Where(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.CrewMember)).ToList();
  foreach (NewCombatActor actor in crewMembers)
  {
   if (Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, actor.ID))
   {
    CombatActorOutcome outcome = new CombatActorOutcome();
    outcome.Actor2 = actor;
    outcome.Outcome = CombatActorOutcome.OutcomeType.Dead;
    outcomes.Add(outcome);
    continue;
   }
   int xp = GetXPBonus(actor);
   if (xp != 0)
   {
    string xpTooltip = GetXPBonusTooltip(actor);
    CombatActorOutcome outcome = new CombatActorOutcome();
    outcome.Actor2 = actor;
    outcome.Bonus = xp;
    outcome.Outcome = CombatActorOutcome.OutcomeType.XPUp;
    outcome.Tooltip = xpTooltip;
    outcomes.Add(outcome);
   }
   // Level-up is predicted from stored XP plus this fight's XP without changing anything yet; the
   // captain and the crew use separate XP tables. Example: level 2 before and level 4 after gives
   // a LevelUp entry with Bonus 2.
   int beforeXPLevel = Singleton<DBUtils>.Instance.GetLevel(actor.IDRef);
   int beforeXP = Singleton<DBUtils>.Instance.GetXP(actor.IDRef);
   int afterXP = beforeXP + xp;
   int afterXPLevel = actor.Actor == NewCombatActorSpec.ActorType.Captain ? 
                                       Singleton<DBUtils>.Instance.GameStaticDB.CaptainInfo.GetLevelFromXP(afterXP) :
                                       Singleton<DBUtils>.Instance.GameStaticDB.CrewInfo.GetLevelFromXP(afterXP);
   if (afterXPLevel > beforeXPLevel)
   {
    CombatActorOutcome outcome = new CombatActorOutcome();
    outcome.Actor2 = actor;
    outcome.Bonus = afterXPLevel - beforeXPLevel;
    outcome.Outcome = CombatActorOutcome.OutcomeType.LevelUp;
    outcomes.Add(outcome);
   }
   if (actor.Actor == NewCombatActorSpec.ActorType.Captain)
   {
    CombatActorOutcome outcome = new CombatActorOutcome();
    outcome.Actor2 = actor;
    int prestigeBonus = GetPrestigeBonus(actor, escaped);
    string prestigeTooltip = GetPrestigeBonusTooltip(actor, escaped);
    outcome.Bonus = prestigeBonus;
    outcome.Tooltip = prestigeTooltip;
    if (prestigeBonus > 0)
    {
     outcome.Outcome = CombatActorOutcome.OutcomeType.PrestigeUp;
     outcomes.Add(outcome);
    }
    else if (prestigeBonus < 0)
    {
     outcome.Outcome = CombatActorOutcome.OutcomeType.PrestigeDown;
     outcomes.Add(outcome);
    }
    CombatActorOutcome money = new CombatActorOutcome();
    // Money is attached to the captain's entry, so it is worked out once per fight rather than
    // once per crew member.
    int moneyBonus = GetMoneyBonus(GetEncounterType());
    money.Actor2 = actor;
    money.Bonus = moneyBonus;
    if (moneyBonus > 0)
    {
     money.Outcome = CombatActorOutcome.OutcomeType.MoneyUp;
     outcomes.Add(money);
    }
    else if (moneyBonus < 0)
    {
     money.Outcome = CombatActorOutcome.OutcomeType.MoneyDown;
     outcomes.Add(money);
    }
   }
   else
   {
    CombatActorOutcome outcome = new CombatActorOutcome();
    outcome.Actor2 = actor;
    bool legendKilled;
    int moraleBonus = GetMoraleBonus(actor, escaped, out legendKilled);
    string moraleTooltip = GetMoraleBonusTooltip(actor, escaped);
    outcome.Bonus = moraleBonus;
    outcome.Tooltip = moraleTooltip;
    // The legendary bonus rides along as NotAppliedBonus and is kept out of Bonus, so it never
    // decides between MoraleUp and MoraleDown.
    if (legendKilled)
    {
     outcome.NotAppliedBonus = Singleton<LevelManager>.Instance.gameStaticDB.CrewInfo.MoraleLegendaryKilledFactor;
    }
    if (moraleBonus > 0)
    {
     outcome.Outcome = CombatActorOutcome.OutcomeType.MoraleUp;
     outcomes.Add(outcome);
    }
    else if (moraleBonus < 0)
    {
     outcome.Outcome = CombatActorOutcome.OutcomeType.MoraleDown;
     outcomes.Add(outcome);
    }
   }
  }
  return outcomes;
 }
 
 /// <summary>
 /// Commits outcomes. IDRef -1 identifies the captain, who receives prestige, XP and money; crew
 /// members receive XP and have LastCombatMorale replaced by their bonus. Dead and LevelUp entries
 /// are not acted on here. Afterwards legendary flags are set and each crew-member actor's combat
 /// HP is written back.
 /// </summary>
 public void ApplyActorOutcomes(List<CombatActorOutcome> outcomes)
 {
  foreach (CombatActorOutcome outcome in outcomes)
  {
   if (outcome.Actor2.IDRef == -1)
   {
    switch (outcome.Outcome)
    {
     case CombatActorOutcome.OutcomeType.PrestigeUp:
     case CombatActorOutcome.OutcomeType.PrestigeDown:
      // Prestige is added with its sign, but the PrestigeUp stat is recorded only for gains.
      Singleton<LevelManager>.Instance.gameDB.Captain.HuntingPrestige += outcome.Bonus;
      if (outcome.Bonus > 0)
       Singleton<DBUtils>.Instance.Stats.AddCaptainStat(CaptainEventStat.CaptainEventType.PrestigeUp);
      break;
     case CombatActorOutcome.OutcomeType.XPUp:
      Singleton<DBUtils>.Instance.AddXP(outcome.Actor2.IDRef, outcome.Bonus);
      break;
     case CombatActorOutcome.OutcomeType.MoneyUp:
     case CombatActorOutcome.OutcomeType.MoneyDown:
      // Bonus is negative for MoneyDown, so AddCash receives a deduction.
      Singleton<DBUtils>.Instance.AddCash(outcome.Bonus);
      break;
    }
   }
   else
   {
    switch (outcome.Outcome)
    {
     case CombatActorOutcome.OutcomeType.MoraleUp:
     case CombatActorOutcome.OutcomeType.MoraleDown:
      CrewMember member = Singleton<LevelManager>.Instance.gameDB.Crew.GetCrewMemberFromID(outcome.Actor2.IDRef);
      member.LastCombatMorale = outcome.Bonus;
      break;
     case CombatActorOutcome.OutcomeType.XPUp:
      Singleton<DBUtils>.Instance.AddXP(outcome.Actor2.IDRef, outcome.Bonus);
      break;
    }
   }
  }
  List<NewCombatActor> crewMembers = Manager.Actors.Where(a => GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.CrewMember)).ToList();
  // Flags are set only here, after outcomes exist, so GetActorOutcomes must run before this call
  // for the legendary bonus to be reported.
  UpdateLegendaryMoraleBonus(crewMembers);
  foreach (NewCombatActor actor in crewMembers)
  {
   Singleton<DBUtils>.Instance.SetHP(actor.IDRef, actor.HP);
  }
 }
 
 /// <summary>
 /// Returns the smallest non-negative ID that neither the manager's actors nor otherActors use.
 /// Example: with IDs 0, 1 and 3 in use the result is 2.
 /// </summary>
 public int GetFirstAvailableActorID(List<NewCombatActor> otherActors)
 {
  int actorID = 0;
  while (Manager.Actors.FirstOrDefault(a => a.ID == actorID) != null ||
         (otherActors != null && otherActors.FirstOrDefault(a => a.ID == actorID) != null))
  {
   ++actorID;
  }
  return actorID;
 }
 
 /// <summary>
 /// HP as a rounded percentage of max health; for example, 30 of 40 gives 75.
 /// </summary>
 public int GetHpPercentage(NewCombatActor actor)
 {
  float hpAsFloat = (float)actor.HP / (float)GetMaxHealth(actor);
  return Mathf.RoundToInt(hpAsFloat*100);
 }
 
 /// <summary>
 /// Collects combat abilities from skills that map to an ability and are not blocked, from the
 /// owned object, and from traits that map to one, in that order. Each ability gets new modifiers
 /// built from its spec's basic modifiers, stamped with the actor's ID and the Ability source.
 /// </summary>
 public List<NewCombatAbility> GetAbilitiesFromMember(NewCombatActor actor)
 {
  List<NewCombatAbility> result = new List<NewCombatAbility>();
  List<SkillsDB.SkillLevelType> skills = Singleton<DBUtils>.Instance.GetMemberActiveSkills(actor.IDRef);
  foreach (SkillsDB.SkillLevelType skill in skills)
  {
   NewCombatAbilitySpec.AbilityType ability;
   bool blocked;
   if (SkillsDB.ToCombatAbility(skill, out ability, out blocked) && blocked == false)
   {
    NewCombatAbilitySpec spec = Specs.AbilitySpecs.First(s => s.Ability == ability);
    NewCombatAbility combatAbility = new NewCombatAbility(ability, actor.ID);
    combatAbility.Parameters = new List<int>();
    combatAbility.Modifiers = spec.BasicModifiers.Select(m => new NewCombatModifier(m, actor.ID, 0, NewCombatEffectSpec.EffectSource.Ability)).ToList();
    result.Add(combatAbility);
   }
  }
  ObjectsDB.ObjectType eqObject = Singleton<DBUtils>.Instance.GetMemberOwnedObject(actor.IDRef);
  NewCombatAbilitySpec.AbilityType objAbility = NewCombatAbilitySpec.AbilityType.NoAbility;
  bool blockedObject = false;
  if (ObjectsDB.ToCombatAbility(eqObject, out objAbility, out blockedObject) && blockedObject)
  {
   NewCombatAbilitySpec spec = Specs.AbilitySpecs.First(s => s.Ability == objAbility);
   NewCombatAbility combatAbility = new NewCombatAbility(objAbility, actor.ID);
   combatAbility.Parameters = new List<int>();
   combatAbility.Modifiers = spec.BasicModifiers.Select(m => new NewCombatModifier(m, actor.ID, 0, NewCombatEffectSpec.EffectSource.Ability)).ToList();
   result.Add(combatAbility);
  }
  List<CrewTraitSpecsDB.CrewTraitType> traits = Singleton<DBUtils>.Instance.GetMemberTraits(actor.IDRef);
  foreach (CrewTraitSpecsDB.CrewTraitType trait in traits)
  {
   NewCombatAbilitySpec.AbilityType ability;
   if (CrewTraitSpecsDB.ToCombatAbility(trait, out ability))
   {
    NewCombatAbilitySpec spec = Specs.AbilitySpecs.First(s => s.Ability == ability);
    NewCombatAbility combatAbility = new NewCombatAbility(ability, actor.ID);
    combatAbility.Parameters = new List<int>();
    combatAbility.Modifiers = spec.BasicModifiers.Select(m => new NewCombatModifier(m, actor.ID, 0, NewCombatEffectSpec.EffectSource.Ability)).ToList();
    result.Add(combatAbility);
   }
  }
  return result;
 }
 
 /// <summary>
 /// Builds the captain's actor from saved data. IDRef -1 is how other methods recognise the
 /// captain, and -1 parent and unique-character IDs make it a plain top-level actor.
 /// </summary>
 public NewCombatActor GetActorFromCaptain()
 {
  NewCombatActor captActor = new NewCombatActor();
  captActor.Actor = NewCombatActorSpec.ActorType.Captain;
  captActor.Side = NewCombatManager.CombatSide.Player;
  captActor.Name = Singleton<LevelManager>.Instance.gameDB.Captain.Name;
  captActor.Level = Singleton<DBUtils>.Instance.GetLevel(-1);
  captActor.IDRef = -1;
  captActor.IDUniqueCharacter = -1;
  captActor.IDParentActor = -1;
  captActor.HP = Mathf.RoundToInt(Singleton<LevelManager>.Instance.gameDB.Captain.HP);
  captActor.Dices = new List<NewCombatDice>();
  // Each saved die is wrapped through the NewCombatDice constructor.
  Singleton<LevelManager>.Instance.gameDB.Captain.CombatDices.ForEach(d => { captActor.Dices.Add(new NewCombatDice(d)); } );
  captActor.ActiveAbilities = GetAbilitiesFromMember(captActor);
  return captActor;
 }
 
 /// <summary>
 /// Builds a player actor for a hired crew member; its actor type comes from the member's class,
 /// and its name, level, HP, dice and abilities come from saved data.
 /// </summary>
 public NewCombatActor GetActorFromHiredMember(int ID)
 {
  CrewMember member = Singleton<LevelManager>.Instance.gameDB.Crew.GetCrewMemberFromID(ID);
  NewCombatActor actor = new NewCombatActor();
  actor.Actor = NewCombatActorSpec.FromClass(member.Class);
  actor.Side = NewCombatManager.CombatSide.Player;
  actor.Name = member.Name;
  actor.Level = Singleton<DBUtils>.Instance.GetLevel(member.ID);
  actor.IDRef = member.ID;
  actor.IDUniqueCharacter = -1;
  actor.IDParentActor = -1;
  actor.HP = Mathf.RoundToInt(member.HP);
  actor.Dices = new List<NewCombatDice>();
  foreach (NewCombatDice dice in member.CombatDices)
  {
   actor.Dices.Add(dice);
  }
  actor.ActiveAbilities = GetAbilitiesFromMember(actor);
  return actor;
 }
 
 /// <summary>
 /// Captain first, then the hired crew in their saved order.
 /// </summary>
 public List<NewCombatActor> GetActorsFromHiredMembers()
 {
  List<NewCombatActor> result = new List<NewCombatActor>();
  result.Add(GetActorFromCaptain());
  for (int i = 0; i < Singleton<LevelManager>.Instance.gameDB.HiredCrew.Count; i++)
  {
   result.Add(GetActorFromHiredMember(Singleton<LevelManager>.Instance.gameDB.HiredCrew[i]));
  }
  return result;
 }
 
 /// <summary>
 /// Creates one player-side whaleboat actor for each boat slot of the ship's class. Passing the
 /// partial result to GetFirstAvailableActorID keeps the new boats' IDs distinct from each other
 /// and from existing actors.
 /// </summary>
 public List<NewCombatActor> GetWhaleboatsFromShip()
 {
  List<NewCombatActor> result = new List<NewCombatActor>();
  ShipTypeDB shipType = Singleton<DBUtils>.Instance.GameStaticDB.Ships.GetShipType(Singleton<DBUtils>.Instance.GameDB.Ship.Ship);
  ShipClassDB shipClass = Singleton<DBUtils>.Instance.GameStaticDB.Ships.GetShipClass(shipType.Class);
  for (int i = 0; i < shipClass.Whaleboats; ++i)
  {
   NewCombatActor boat = new NewCombatActor();
   boat.ID = GetFirstAvailableActorID(result);
   boat.Actor = NewCombatActorSpec.ActorType.Whaleboat;
   boat.Side = NewCombatManager.CombatSide.Player;
   // Each boat starts at the full health GetMaxHealth reports for it.
   boat.HP = GetMaxHealth(boat);
   result.Add(boat);
  }
  return result;
 }
 
 public NewCombatActor GetCaptainActor()
 {
  return Manager.Actors.FirstOrDefault(a => a.Actor == NewCombatActorSpec.ActorType.Captain);
 }
 
 /// <summary>
 /// True only when a captain actor exists and carries a Dead status.
 /// </summary>
 public bool IsCaptainDead()
 {
  NewCombatActor captainActor = GetCaptainActor();
  if (captainActor != null && Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, captainActor.ID))
   return true;
  return false;
 }
 
 public List<NewCombatActor> GetActorsOfCategory(NewCombatActorSpec.ActorCategory category)
 {
  List<NewCombatActor> result = new List<NewCombatActor>();
  foreach (NewCombatActor actor in Manager.Actors)
  {
   NewCombatActorSpec ActorSpec = Specs.GetActorSpec(actor);
   if (ActorSpec.Categories.Contains(category))
   {
    result.Add(actor);
   }
  }
  return result;
 }
 
 /// <summary>
 /// Harpoon damage scales the ship's harpoon upgrade by 1, 0.5, 2 or 3 and then adds Hunting skill;
 /// fixed types use damageParam, and unlisted types give 0. Example: 4 harpoons and Hunting 3 give
 /// 7, 5, 11 and 15.
 /// </summary>
 public int GetCrewBaseDamage(int crewID, NewCombatEffectSpec.DamageType damageType, int damageParam)
 {
  int result = 0;
  switch (damageType)
  {
   case NewCombatEffectSpec.DamageType.Harpoon:
    result = GetHarpoonBaseDamage(crewID, 1.0f);
    break;
   case NewCombatEffectSpec.DamageType.ClumsyHarpoon:
    result = GetHarpoonBaseDamage(crewID, 0.5f);
    break;
   case NewCombatEffectSpec.DamageType.DoubleHarpoon:
    result = GetHarpoonBaseDamage(crewID, 2.0f);
    break;
   case NewCombatEffectSpec.DamageType.TripleHarpoon:
    result = GetHarpoonBaseDamage(crewID, 3.0f);
    break;
   case NewCombatEffectSpec.DamageType.Fixed:
    result = damageParam;
    break;
   case NewCombatEffectSpec.DamageType.FixedPlusHunting:
    result = damageParam + Singleton<DBUtils>.Instance.GetWorkingSkillLevel(crewID, CrewClassDB.WorkingSkillType.Hunting);
    break;
  }
  return result;
 }
 
 public int GetHarpoonBaseDamage(int crewID, float multiplier)
 {
  int harpoons = (int)Singleton<DBUtils>.Instance.GetUpgradeParameter(ShipsDB.ShipUpgradeType.Harpoons);
  int workingSkillLevel = Singleton<DBUtils>.Instance.GetWorkingSkillLevel(crewID, CrewClassDB.WorkingSkillType.Hunting);
  // Mathf.RoundToInt rounds halves to the nearest even number, so 3 harpoons at 0.5 with Hunting 1
  // gives 2.5, which rounds to 2.
  return Mathf.RoundToInt(harpoons*multiplier + workingSkillLevel);
 }
 
 public int GetHarpoonBaseDamage(NewCombatActor actor, float multiplier)
 {
  if (actor == null)
   return 0;
  return GetHarpoonBaseDamage(actor.IDRef, multiplier);
 }
 
 /// <summary>
 /// Creature damage is the spec's BaseDamage scaled and rounded; for example, 7 at 1.5 gives 10.5,
 /// which rounds to 10.
 /// </summary>
 public int GetCreatureBaseDamage(NewCombatActor actor, float multiplier)
 {
  NewCombatActorSpec ActorSpec = Specs.GetActorSpec(actor);
  int baseDamage = ActorSpec.BaseDamage;
  return Mathf.RoundToInt(baseDamage * multiplier);
 }
 
 /// <summary>
 /// Healing from Science skill depends on where the fight is: level + 5 at sea and level * 2 on
 /// deck. Level 3 heals 8 at sea and 6 on deck, and the two formulas meet at level 5.
 /// </summary>
 public int GetCrewBaseHeal(int crewID)
 {
  return IsCombatOnSea() ? GetCrewSeaBaseHeal(crewID) : GetCrewDeckBaseHeal(crewID);
 }
 
 public int GetCrewSeaBaseHeal(int crewID)
 {
  int level = Singleton<DBUtils>.Instance.GetWorkingSkillLevel(crewID, CrewClassDB.WorkingSkillType.Science);
  return level + 5;
 }
 
 public int GetCrewDeckBaseHeal(int crewID)
 {
  int level = Singleton<DBUtils>.Instance.GetWorkingSkillLevel(crewID, CrewClassDB.WorkingSkillType.Science);
  return level * 2;
 }
 
 /// <summary>
 /// Keeps unresolved commands whose spec's activation prerequisite equals the trigger;
 /// GetYoungMateAttackedCommands uses this to find reaction commands.
 /// </summary>
 public List<NewCombatCommand> GetUnresolvedCommandsWithTrigger(NewCombatCommandSpec.CommandActivationType trigger)
 {
  List<NewCombatCommand> commands = Manager.Commands.Where(c => c.Phase == NewCombatManager.CombatPhase.Unresolved).ToList();
  List<NewCombatCommand> result = new List<NewCombatCommand>();
  foreach (NewCombatCommand curCommand in commands)
  {
   NewCombatCommandSpec spec = Specs.CommandSpecs.First(c => c.Command == curCommand.CommandType);
   if (spec.ActivationPrerequisite == trigger)
    result.Add(curCommand);
  }
  return result;
 }
 
 /// <summary>
 /// Alive here means HP above zero and not a boat; Dead statuses are not consulted.
 /// </summary>
 public List<NewCombatActor> GetAliveActors()
 {
  List<NewCombatActor> actors = Manager.Actors.Where(a => a.HP > 0 && GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.Boat) == false ).ToList();
  return actors;
 }
 
 /// <summary>
 /// A child actor gets every actor sharing its parent, itself included; a top-level actor gets only
 /// itself.
 /// </summary>
 public List<NewCombatActor> GetActorAndSiblings(NewCombatActor actor)
 {
  List<NewCombatActor> result = new List<NewCombatActor>();
  if (actor.IDParentActor != -1)
  {
   result.AddRange(Manager.Actors.Where(a => a.IDParentActor == actor.IDParentActor));
  }
  else
   result.Add(actor);
  return result;
 }
 
 /// <summary>
 /// Same family as GetActorAndSiblings minus the actor itself, compared by reference; top-level
 /// actors have no siblings.
 /// </summary>
 public List<NewCombatActor> GetSiblings(NewCombatActor actor)
 {
  List<NewCombatActor> result = new List<NewCombatActor>();
  if (actor.IDParentActor != -1)
  {
   result.AddRange(Manager.Actors.Where(a => a.IDParentActor == actor.IDParentActor && a != actor));
  }
  return result;
 }
 
 /// <summary>
 /// Tests every command spec against the manager's enable check for this actor.
 /// </summary>
 public List<NewCombatCommandSpec.CommandType> GetCommandsAvailableToPlayerActor(NewCombatActor actor)
 {
  List<NewCombatCommandSpec.CommandType> result = new List<NewCombatCommandSpec.CommandType>();
  foreach (NewCombatCommandSpec spec in Specs.CommandSpecs)
  {
   if (Manager.CanEnableCommand(spec.Command, actor.ID, false, false))
    result.Add(spec.Command);
  }
  return result;
 }
 
 public List<NewCombatActor> GetPlayerActorsRollingDice()
 {
  return Manager.Actors.Where(a => a.Side == NewCombatManager.CombatSide.Player && CanRollDie(a.ID)).ToList();
 }
 
 /// <summary>
 /// A pot is offered when it lists the current encounter type and its prerequisite holds.
 /// ShipInModifier compares the parameter with the ship's modifiers as integers, NoPrerequisite
 /// always passes, and any other prerequisite type never adds the pot.
 /// </summary>
 public List<NewCombatConditionPot.ConditionPot> GetAvailableConditionPots()
 {
  List<NewCombatConditionPot.ConditionPot> result = new List<NewCombatConditionPot.ConditionPot>();
  foreach (NewCombatConditionPot spec in Specs.ConditionPots)
  {
   if (spec.EncounterTypes.Contains(GetEncounterType()))
   {
    switch (spec.Prerequisite)
    {
     case NewCombatConditionSpec.PrerequisiteType.ShipInModifier:
      if (Singleton<DBUtils>.Instance.GetShipModifiers().Select(m => (int)m).Contains(spec.PrerequisteParameter))
      {
       result.Add(spec.Pot);
      }
      break;
     case NewCombatConditionSpec.PrerequisiteType.NoPrerequisite:
      result.Add(spec.Pot);
      break;
    }
   }
  }
  return result;
 }
 
 public List<NewCombatConditionSpec.ConditionType> GetConditionsInPot(NewCombatConditionPot.ConditionPot pot)
 {
  return Specs.ConditionPots.First(p => p.Pot == pot).Conditions.Select(p => p.Condition).ToList();
 }
 
 /// <summary>
 /// Draws without replacement: a condition stays available while it has been drawn fewer times than
 /// its Number. Once the draws reach the pot's size, the distinct past conditions are offered
 /// again. Example: with A (Number 2) and B (Number 1), after [A] both remain, after [A, A] only B
 /// remains, and after [A, A, B] the total of 3 is reached and [A, B] is returned.
 /// </summary>
 public List<NewCombatConditionSpec.ConditionType> GetAvailableConditionsInPot(NewCombatConditionPot.ConditionPot pot, List<NewCombatConditionSpec.ConditionType> pastConditions)
 {
  int potCount = GetPotConditionCount(pot);
  if (potCount == pastConditions.Count)
   return new List<NewCombatConditionSpec.ConditionType>(pastConditions.Distinct());
  List<NewCombatConditionSpec.ConditionType> potConditions = GetConditionsInPot(pot);
  return potConditions.Where(c => pastConditions.Count(p => p == c) < Specs.ConditionPots.First(s => s.Pot == pot).Conditions.First(s => s.Condition == c).Number).ToList();
 }
 
 /// <summary>
 /// Pot size is the sum of each condition's Number.
 /// </summary>
 public int GetPotConditionCount(NewCombatConditionPot.ConditionPot pot)
 {
  return Specs.ConditionPots.First(p => p.Pot == pot).Conditions.Sum(p => p.Number);
 }
 
 /// <summary>
 /// Without includeParents, a side that has any child actors returns only those children; a side
 /// with no children returns all its actors either way. Example: a boat with two members yields
 /// just the two members.
 /// </summary>
 public List<NewCombatActor> GetActorsFromSide(NewCombatManager.CombatSide side, bool includeParents = false)
 {
  List<NewCombatActor> result = Manager.Actors.Where(a => a.Side == side).ToList();
  if (includeParents == false)
  {
   if (result.FirstOrDefault(a => a.IDParentActor != -1) != null)
   {
    result.RemoveAll(a => a.IDParentActor == -1);
   }
  }
  return result;
 }
 
 /// <summary>
 /// -1 never expires; otherwise expiry comes once the current turn passes start plus duration.
 /// Example: start 3 with duration 2 is still live on turn 5 and expired on turn 6.
 /// </summary>
 public bool IsExpired(int turnStart, int turnExpires)
 {
  if (turnExpires == -1) //never expires
   return false;
  return turnStart + turnExpires < Manager.Turn;
 }
 
 /// <summary>
 /// A command can be given targets only during the player turn, while it has no targets yet, when
 /// its issuer is not an enemy, and when at least one candidate target exists.
 /// </summary>
 public bool IsCommandAssignable(NewCombatCommand command)
 {
  if (Manager.Round != NewCombatManager.CombatRound.PlayerTurn)
   return false;
  if (command.IDTargets.Count > 0)//Already assigned
   return false;
  NewCombatActor commandActor =  Manager.Actors.First(a => a.ID == command.IDIssuer);
  if (commandActor.Side == NewCombatManager.CombatSide.Enemy)
   return false;
  if (Manager.GetAllSingleTargetsForCommandUnfiltered(command.CommandType, commandActor.ID).Count == 0)
   return false;
  return true;
 }
 
 /// <summary>
 /// IDCommandStatus holds a command ID or a status ID depending on Source, so each lookup first
 /// checks that the source matches and returns null otherwise.
 /// </summary>
 public NewCombatCommand GetCommandFromEffect(NewCombatEffect effect)
 {
  if (effect.Source != NewCombatEffectSpec.EffectSource.Command)
   return null;
  return Manager.Commands.FirstOrDefault(c => c.ID == effect.IDCommandStatus);
 }
 
 public NewCombatStatus GetStatusFromEffect(NewCombatEffect effect)
 {
  if (effect.Source != NewCombatEffectSpec.EffectSource.Status)
   return null;
  return Manager.Statuses.FirstOrDefault(c => c.ID == effect.IDCommandStatus);
 }
 
 /// <summary>
 /// For each attacked target that is a sea creature of level 1 or lower, collects unresolved
 /// OnYoungMateAttacked commands that target any other actor on that side still able to add
 /// commands. Distinct removes repeats when several young targets share mates.
 /// </summary>
 public List<NewCombatCommand> GetYoungMateAttackedCommands(NewCombatCommand attackCommand)
 {
  List<NewCombatActor> targets = attackCommand.IDTargets.Select(t => Manager.Actors.First(a => a.ID == t)).ToList();
  List<NewCombatCommand> commands = GetUnresolvedCommandsWithTrigger(NewCombatCommandSpec.CommandActivationType.OnYoungMateAttacked);
  List<NewCombatCommand> result = new List<NewCombatCommand>();
  
  foreach (NewCombatActor curTarget in targets)
  {
   NewCombatActorSpec ActorSpec = Specs.GetActorSpec(curTarget);
   if (ActorSpec.Categories.Contains(NewCombatActorSpec.ActorCategory.SeaCreature) && curTarget.Level <= 1)
   {
    List<NewCombatActor> mates = Manager.Actors.Where(a => a.Side == curTarget.Side &&
                                                       ModifierManager.CantActorAddCommand(a) == false &&
                                                       curTarget != a).ToList();
    result.AddRange(commands.Where(c => mates.Count(m => c.IDTargets.Contains(m.ID)) > 0));
   }
  }
  
  return result.Distinct().ToList();
 }
 
 /// <summary>
 /// Ability faces are useful only if the ability's spec lists the current encounter, Sailing and
 /// Crafting faces only at sea, and every other face always.
 /// </summary>
 public bool IsDiceSideUseful(NewCombatDiceFace side)
 {
  if (side.Face == NewCombatDice.FaceType.Ability)
  {
   NewCombatAbilitySpec.AbilityType ability = (NewCombatAbilitySpec.AbilityType)side.Value;
   NewCombatAbilitySpec spec = Specs.AbilitySpecs.First(a => a.Ability == ability);
   return spec.DiceSideEncounters.Contains(GetEncounterType());
  }
  else if ((side.Face == NewCombatDice.FaceType.Sailing || side.Face == NewCombatDice.FaceType.Crafting) && IsCombatOnSea() == false)
  {
   return false;
  }
  return true;
 }
 
 /// <summary>
 /// Checked in priority order: any indigenous boat makes it a canoe fight even if pirates or guards
 /// are present, then pirates or guards make it a pirate fight, and anything else is a creature
 /// fight.
 /// </summary>
 public EnemiesDB.EnemyType GetEncounterType()
 {
  List<NewCombatActor> enemies = Manager.Actors.Where(a => a.Side == NewCombatManager.CombatSide.Enemy).ToList();
  if (enemies.FirstOrDefault(e => e.Actor == NewCombatActorSpec.ActorType.IndigenousBoat) != null)
   return EnemiesDB.EnemyType.Canoe;
  if (enemies.FirstOrDefault(e => e.Actor == NewCombatActorSpec.ActorType.Pirate || e.Actor == NewCombatActorSpec.ActorType.Guard) != null)
   return EnemiesDB.EnemyType.Pirate;
  return EnemiesDB.EnemyType.Creature;
 }
 
 /// <summary>
 /// Sea rating is average crew level times whaleboat count times ccr. Example: level 3, 2 boats and
 /// ccr 1.5 give 9. An unset or below-minimum ccr is replaced by a random draw and written back
 /// through ref.
 /// </summary>
 public float GetEnemyChallengeRatingSea(ref float ccr)
 {
  float crewLevel = Singleton<DBUtils>.Instance.GetMembersAverageLevel();
  ShipTypeDB shipType = Singleton<DBUtils>.Instance.GameStaticDB.Ships.GetShipType(Singleton<DBUtils>.Instance.GameDB.Ship.Ship);
  ShipClassDB shipClass = Singleton<DBUtils>.Instance.GameStaticDB.Ships.GetShipClass(shipType.Class);
  int numBoats = shipClass.Whaleboats;
  if (ccr == float.MaxValue || ccr < Specs.MinChallengeRating)
   ccr = UnityEngine.Random.Range(Specs.MinChallengeRating, Specs.MaxChallengeRating);  
  return crewLevel * numBoats * ccr;
 }
 
 /// <summary>
 /// Deck rating leaves out the boat factor and replaces only an unset ccr, not a low one.
 /// </summary>
 public float GetEnemyChallengeRatingDeck(ref float ccr)
 {
  float crewLevel = Singleton<DBUtils>.Instance.GetMembersAverageLevel();
  //Ship size does not count
  if (ccr == float.MaxValue)
   ccr = UnityEngine.Random.Range(Specs.MinChallengeRating, Specs.MaxChallengeRating);
  return crewLevel * ccr;
 }
 
 /// <summary>
 /// Only a won canoe fight yields loot: a random total drawn between sqrt(rating) times the loot
 /// factors is split among WarCanoeResources.
 /// </summary>
 public List<ResourceOutcome> GetResourcesOutcomesWarCanoe()
 {
  List<ResourceOutcome> result = new List<ResourceOutcome>();
  if (Manager.Result != NewCombatManager.CombatResult.Win)
  {
   return result;
  }
  float ccr = Manager.CCR;
  float enemyChallengeRatingSea = GetEnemyChallengeRatingSea(ref ccr);
  float minLootAmount = Mathf.Sqrt(enemyChallengeRatingSea) * Specs.WarCanoeMinECRFactorLoot;
  float maxLootAmount = Mathf.Sqrt(enemyChallengeRatingSea) * Specs.WarCanoeMaxECRFactorLoot;
  int randomSum = Mathf.RoundToInt(UnityEngine.Random.Range(minLootAmount, maxLootAmount));
  // Count - 1 cut points from GetRandomValuesInRange split the total. Piece i runs from cut i-1 (0
  // for the first) to cut i (the total for the last), so the pieces always add up to the total.
  // Example: total 12 with cuts 4 and 9 over three resources gives 4, 5 and 3.
  List<int> randomNumbers = Utils.GetRandomValuesInRange(1, randomSum, Specs.WarCanoeResources.Count - 1);
  for (int i=0; i<Specs.WarCanoeResources.Count; ++i)
  {
   ResourceOutcome outcome = new ResourceOutcome();
   outcome.Resource = Specs.WarCanoeResources[i];
   // Marked AILooted, so ApplyLootedResourceOutcomes never deducts these from the ship.
   outcome.AILooted = true;
   int range_Start = i == 0 ? 0 : randomNumbers[i - 1];
   int range_End = i == Specs.WarCanoeResources.Count - 1 ? randomSum : randomNumbers[i];
   int value = range_End - range_Start;
   outcome.Amount = value;
   result.Add(outcome);
  }
  return result;
 }
 
 /// <summary>
 /// Pirate loot uses the deck rating and the same split as canoes, but is produced on any result.
 /// AILooted is true only on a win, so after a loss or escape ApplyLootedResourceOutcomes takes
 /// these amounts from the ship.
 /// </summary>
 public List<ResourceOutcome> GetResourcesOutcomesPirate()
 {
  List<ResourceOutcome> result = new List<ResourceOutcome>();
  bool canPirateBeLooted = Manager.Result == NewCombatManager.CombatResult.Win;
  float ccr = Manager.CCR;
  float enemyChallengeRatingDeck = GetEnemyChallengeRatingDeck(ref ccr);
  float minLootAmount = Mathf.Sqrt(enemyChallengeRatingDeck) * Specs.PirateMinECRFactorLoot;
  float maxLootAmount = Mathf.Sqrt(enemyChallengeRatingDeck) * Specs.PirateMaxECRFactorLoot;
  int randomSum = Mathf.RoundToInt(UnityEngine.Random.Range(minLootAmount, maxLootAmount));
  List<int> randomNumbers = Utils.GetRandomValuesInRange(1, randomSum, Specs.PirateResources.Count - 1);
  for (int i=0; i<Specs.PirateResources.Count; ++i)
  {
   ResourceOutcome outcome = new ResourceOutcome();
   outcome.Resource = Specs.PirateResources[i];
   outcome.AILooted = canPirateBeLooted;
   int range_Start = i == 0 ? 0 : randomNumbers[i - 1];
   int range_End = i == Specs.PirateResources.Count - 1 ? randomSum : randomNumbers[i];
   int value = range_End - range_Start;
   outcome.Amount = value;
   result.Add(outcome);
  }
  return result;
 }
 
 /// <summary>
 /// Only canoe and pirate encounters produce resource outcomes; creatures give an empty list.
 /// </summary>
 public List<ResourceOutcome> GetResourcesOutcomes()
 {
  EnemiesDB.EnemyType encounter = GetEncounterType();
  if (encounter == EnemiesDB.EnemyType.Canoe)
   return GetResourcesOutcomesWarCanoe();
  else if (encounter == EnemiesDB.EnemyType.Pirate)
   return GetResourcesOutcomesPirate();
  return new List<ResourceOutcome>();
 }
 
 /// <summary>
 /// Deducts each entry not flagged AILooted from the ship, first lowering its Amount to the current
 /// stock rounded up. Example: stock 3.2 rounds up to 4, so an amount of 6 becomes 4.
 /// </summary>
 public void ApplyLootedResourceOutcomes(List<ResourceOutcome> resources)
 {
  for (int i=0; i<resources.Count; ++i)
  {
   if (resources[i].AILooted == false)
   {
    int current = Mathf.CeilToInt(Singleton<DBUtils>.Instance.GameDB.Ship.GetResource(resources[i].Resource));
    if (resources[i].Amount > current)
     resources[i].Amount = current;
    Singleton<DBUtils>.Instance.AddResource(resources[i].Resource, -resources[i].Amount);
   }
  }
 }
 
 /// <summary>
 /// Searches every die the actor owns, not only the selected one, for an Ability face carrying the
 /// ability's ID.
 /// </summary>
 public bool HasAbilityDiceSide(NewCombatActor actor, NewCombatAbilitySpec.AbilityType ability)
 {
  int abilityID = (int)ability;
  foreach (NewCombatDice curDice in actor.Dices)
  {
   foreach (NewCombatDiceFace side in curDice.Faces)
   {
    if (side.Face == NewCombatDice.FaceType.Ability && side.Value == abilityID)
     return true;
   }
  }
  return false;
 }
 
 /// <summary>
 /// The three prerequisite checks share one protocol: inputs are written to fields on the shared
 /// spec object, its Callback runs, and the answer is read from out_Satisfied. Unused inputs are
 /// reset to null so that a previous call's actor or command is not seen by the callback.
 /// </summary>
 public bool IsGenericPrerequisiteSatisfied(NewCombatCommandPrerequisite prerequisite)
 {
  NewCombatPrerequisiteSpec ActorSpec = Specs.PrerequisiteSpecs.First(s => s.Prerequisite2 == prerequisite.Prerequisite2);
  ActorSpec.in_Command = null;
  ActorSpec.in_Actor = null;
  ActorSpec.in_Prerequisite = prerequisite;
  ActorSpec.Callback.Invoke();
  return ActorSpec.out_Satisfied;
 }
 
 /// <summary>
 /// Same callback protocol, with the actor as the only input besides the prerequisite.
 /// </summary>
 public bool IsActorPrerequisiteSatisfied(NewCombatActor actor, NewCombatCommandPrerequisite prerequisite)
 {
  NewCombatPrerequisiteSpec ActorSpec = Specs.PrerequisiteSpecs.First(s => s.Prerequisite2 == prerequisite.Prerequisite2);
  ActorSpec.in_Command = null;
  ActorSpec.in_Actor = actor;
  ActorSpec.in_Prerequisite = prerequisite;
  ActorSpec.Callback.Invoke();
  return ActorSpec.out_Satisfied;
 }
 
 /// <summary>
 /// Same callback protocol, with the command as the only input besides the prerequisite.
 /// </summary>
 public bool IsCommandPrerequisiteSatisfied(NewCombatCommand command, NewCombatCommandPrerequisite prerequisite)
 {
  NewCombatPrerequisiteSpec ActorSpec = Specs.PrerequisiteSpecs.First(s => s.Prerequisite2 == prerequisite.Prerequisite2);
  ActorSpec.in_Command = command;
  ActorSpec.in_Actor = null;
  ActorSpec.in_Prerequisite = prerequisite;
  ActorSpec.Callback.Invoke();
  return ActorSpec.out_Satisfied;
 }
 
 /// <summary>
 /// An Escaping status on any actor counts as a retreat in progress.
 /// </summary>
 public bool IsRetreating()
 {
  return Manager.Statuses.FirstOrDefault(s => s.Status == NewCombatStatusSpec.StatusType.Escaping) != null;
 }
 
 /// <summary>
 /// The GUI element is looked up first, and First throws if the ability has none. Apart from
 /// modifier-based disabling, the ability is disabled when any of the element's prerequisites fails
 /// for the affected actor; with no affected actor it stays enabled.
 /// </summary>
 public bool IsAbilityDisabled(NewCombatAbility ability)
 {
  SpecialAbilityGUIElements element = Singleton<CombatGUISingleton>.Instance.SpecialAbilityElements.First(a => a.Ability2 == ability.Ability);
  if (ModifierManager.IsAbilityDisabled(ability))
   return true;
  NewCombatActor affected = Manager.Actors.FirstOrDefault(a => a.ID == ability.IDAffected);
  if (affected == null)
   return false;
  foreach (var prerequisite in element.Prerequisites)
  {
   if (IsActorPrerequisiteSatisfied(affected, prerequisite) == false)
    return true;
  }
  return false;
 }
 
 /// <summary>
 /// Returns the dice face type that the ability's spec ties to it.
 /// </summary>
 public NewCombatDice.FaceType GetDiceSideTypeFromAbility(NewCombatAbilitySpec.AbilityType ability)
 {
  NewCombatAbilitySpec spec = Specs.AbilitySpecs.First(a => a.Ability == ability);
  return spec.DiceSide;
 }
 
 /// <summary>
 /// Finds commands whose IssuerRolledDice prerequisite, read as a face type in Parameters[0] and a
 /// value in Parameters[1], is met by the given face; commands without that prerequisite are never
 /// returned.
 /// </summary>
 public List<NewCombatCommandSpec.CommandType> GetCommandsFromDiceSide(NewCombatDiceFace side)
 {
  List<NewCombatCommandSpec.CommandType> result = new List<NewCombatCommandSpec.CommandType>();
  foreach (var curCommand in Specs.CommandSpecs)
  {
   NewCombatCommandPrerequisite prereq = curCommand.Prerequisites.FirstOrDefault(p => p.Prerequisite2 == NewCombatPrerequisiteSpec.PrerequisiteType2.IssuerRolledDice);
   if (prereq != null)
   {
    NewCombatDice.FaceType faceType = (NewCombatDice.FaceType)prereq.Parameters[0];
    int faceValue = prereq.Parameters[1];
    NewCombatDiceFace prereqSide = new NewCombatDiceFace(faceType, faceValue);
    if (side.IsPrerequisiteSatisfied(prereqSide))
    {
     result.Add(curCommand.Command);
    }
   }
  }
  return result;
 }
 
 /// <summary>
 /// With no IsEncounterType prerequisite every encounter type qualifies. Otherwise a non-zero
 /// Parameters[0] keeps only the type whose integer value equals Parameters[1], and zero keeps
 /// every type except that one.
 /// </summary>
 public List<EnemiesDB.EnemyType> GetAvailableEncountersForCommand(NewCombatCommandSpec.CommandType command)
 {
  NewCombatCommandSpec spec = Specs.CommandSpecs.First(s => s.Command == command);
  NewCombatCommandPrerequisite prereq = spec.Prerequisites.FirstOrDefault(p => p.Prerequisite2 == NewCombatPrerequisiteSpec.PrerequisiteType2.IsEncounterType);
  if (prereq == null)
  {
   return allEncounterType.ToList();
  }
  bool isEncounterType = prereq.Parameters[0] != 0;
  return allEncounterType.Where(e => isEncounterType == ((int)e == prereq.Parameters[1])).ToList();
 }
 
 /// <summary>
 /// True when some actor with the MobyDick unique-character ID has a Dead status.
 /// </summary>
 public bool IsMobyDickDead()
 {
  UniqueCharacter moby = Singleton<LevelManager>.Instance.gameStaticDB.UniqueCharacters.Characters.First(c => c.CharID == UniqueCharactersDB.CharacterID.MobyDick);
  return Manager.Actors.FirstOrDefault(a => Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID) && a.IDUniqueCharacter == moby.ID) != null;
 }
 
 /// <summary>
 /// Zero unless the actor is the MobyDick actor and lacks BeyondNature. Counting from one turn
 /// after the latest turn on which it lost an ability or an AbyssCloak command, the chance grows at
 /// the spec's per-turn rate, capped at 100. Example: latest removal on turn 5, current turn 9 and
 /// rate 15 give 3 * 15 = 45.
 /// </summary>
 public int GetAbyssCloakChance(NewCombatActor actor)
 {
  UniqueCharacter moby = Singleton<LevelManager>.Instance.gameStaticDB.UniqueCharacters.Characters.First(c => c.CharID == UniqueCharactersDB.CharacterID.MobyDick);
  NewCombatActor mobyActor = Manager.Actors.FirstOrDefault(a => a.IDUniqueCharacter == moby.ID && a.ID == actor.ID);
  if (mobyActor == null || Manager.HasAbility(NewCombatAbilitySpec.AbilityType.BeyondNature, mobyActor.ID))
   return 0;
  List<CombatHistoryItem> data = Manager.History.Items.Where(i => (i.Item == NewCombatHistory.ItemType.AbilityRemoved || (i.Item == NewCombatHistory.ItemType.CommandRemoved && i.Parameters[0] == (int)NewCombatCommandSpec.CommandType.AbyssCloak)) && i.IDTargets.Contains(mobyActor.ID)).ToList();
  if (data.Count == 0)
   return 0;
  CombatHistoryItem latestItem = data.OrderByDescending(i => i.Turn).First();
  
  int turns = Mathf.Max(0, Manager.Turn - latestItem.Turn - 1);
  return Mathf.Min(turns * Specs.AbyssCloakChancePerTurnAfterImmunitySilenced, 100);
 }
}
