/*
 * Holds one pending combat request from navigation and starts it when the simulation fires
 * AfterClosingEvent, then takes the fight through game-over or post-combat bookkeeping. The
 * SetNextCombat and SetNextAutoCombat overloads store their parameters in private fields and raise
 * one of four flags. OnEventHappened, registered in OnEnable, clears the first raised flag and
 * calls the matching StartCombat2 overload or StartAutoCombat. Each start path resets
 * CombatManager2, fills its actor list through GetEnemies overloads that route to
 * EncountersGenerator by enemy category, adds whaleboats for sea fights, then shows the combat GUI
 * and pauses the simulation. OnCombatFinished2 and OnPostCombatFinished2 read the result, apply
 * outcomes and append a CombatItem to the combat history, while a parallel set of methods drives
 * the older CombatState and CombatUtils pair.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Combat manager.
/// </summary>
public class NavigationCombatManager : MonoBehaviour {
	public Combat2GUIManager GuiManager;
	public CombatState CombatState;
	[System.NonSerialized]
	public int IDQuest = -1;
	public CombatUtils CombatUtils;
	public CombatEncountersGenerator EncountersGenerator;
	public SimulationEventManager simEventManager;
	public PostCombatGUIManager postCombatGuiManager;
	/// <summary>
	/// Filled by OnCombatFinished or OnCombatFinished2 and applied later by the matching
	/// OnPostCombatFinished method, so it must be set before that call.
	/// </summary>
	public List<CombatActorOutcome> ActorOutcomes;
	public List<ResourceOutcome> ResourceOutcomes;
	public ShipNavigation Ship;
    public GameOverGUIManager GameOverManager;

    public NewCombatManager CombatManager2;
    public NewCombatUtils CombatUtils2;
	public NewCombatSpecs CombatSpecs2;
    public CutsceneManager CutscenesManager;
	/// <summary>
	/// Runs the fight without the combat GUI in StartAutoCombat.
	/// </summary>
	public AutoCombatManager AutoCombat;
	/// <summary>
	/// Read only by the AutoCombat Test context menu entry.
	/// </summary>
	public EnemiesDB.EnemyType AutoCombatType;

	/// <summary>
	/// Pending-request flags. A SetNext method raises one and OnEventHappened clears it. If several
	/// are raised, only the first in the order checked there starts, and the rest wait for the next
	/// event.
	/// </summary>
	private bool startCombat = false;
	private bool startCombatSpecial = false;
	private bool startCombatQuest = false;
	private bool startAutoCombat = false;

	/// <summary>
	/// Quest combat stored by SetNextCombat(QuestCombat, int) until OnEventHappened launches it.
	/// </summary>
	private QuestCombat questCombat;

	/// <summary>
	/// Shared by the standard and auto-combat requests. A later SetNext call overwrites the enemy
	/// stored by an earlier one that has not started yet.
	/// </summary>
	EnemiesDB.EnemyType enemyType;
    /// <summary>
    /// Parameters of a special combat, copied in by a SetNextCombat overload and read back when
    /// startCombatSpecial is handled.
    /// </summary>
    NewCombatActorSpec.ActorType enemyActor2;
	NewCombatOutcomeSpec.VictoryType victory2;
	int victoryParam;
	float challengeRating;
	List<NewCombatSpecialRuleSpec.SpecialRule> specialRules2;
	/// <summary>
	/// GetEnemies2 uses it to choose the sea creature and whether it is legendary, and it is
	/// written into the combat history. Test and quest combats set it to -1.
	/// </summary>
	private int IDModifier;
	
	/// <summary>
	/// Registration here pairs with the removal in OnDisable, so a disabled manager gets no start
	/// or cutscene callbacks.
	/// </summary>
	void OnEnable() {
		simEventManager.RegisterTo(OnEventHappened, SimulationEventsDB.Events.AfterClosingEvent);
        simEventManager.RegisterTo(OnCutsceneFinished, SimulationEventsDB.Events.CutsceneFinished);
    }
	
	void OnDisable() {
		simEventManager.UnregisterTo(OnEventHappened, SimulationEventsDB.Events.AfterClosingEvent);
        simEventManager.UnregisterTo(OnCutsceneFinished, SimulationEventsDB.Events.CutsceneFinished);
    }
	
	/// <summary>
	/// The checks run in a fixed order: standard, special, quest, auto. Each flag is cleared before
	/// its start call, so a start that returns early drops the request instead of retrying it.
	/// </summary>
	void OnEventHappened() {
		if (startCombat) {
			startCombat = false;
			StartCombat2(enemyType);
		} else if (startCombatSpecial) {
			startCombatSpecial = false;
			StartCombat2(enemyActor2, victory2, victoryParam, challengeRating, specialRules2);
		} else if (startCombatQuest) {
			startCombatQuest = false;
			StartCombat2(questCombat);
		} else if (startAutoCombat) {
			startAutoCombat = false;
			StartAutoCombat(enemyType);
		}
	}
	
	/// <summary>
	/// True between a SetNext call and the AfterClosingEvent that consumes it.
	/// </summary>
	public bool IsCombatStarting() {
		return startCombat || startCombatSpecial || startCombatQuest || startAutoCombat;
	}

    /// <summary>
    /// The generator takes a list of ages, so the single age is wrapped in a one-element list.
    /// </summary>
    List<CombatActor> GetEnemies(CombatActorSpec.ActorType enemyType, EnemiesDB.EnemyAge age)
    {
		List<EnemiesDB.EnemyAge> ages = new List<EnemiesDB.EnemyAge>();
		ages.Add(age);
        return EncountersGenerator.GetSeaCreaturesEncounter(enemyType, ages, false);
    }
	List<NewCombatActor> GetEnemies(NewCombatActorSpec.ActorType enemyType, EnemiesDB.EnemyAge age)
	{
		List<EnemiesDB.EnemyAge> ages = new List<EnemiesDB.EnemyAge>();
		ages.Add(age);
		return EncountersGenerator.GetSeaCreaturesEncounter(enemyType, ages, false);
	}

    /// <summary>
    /// Sorts the older actor types with static CombatActorSpec checks. A type that is not
    /// indigenous, pirate or guard gives an empty list, so the combat has no enemies.
    /// </summary>
    List<CombatActor> GetEnemies(CombatActorSpec.ActorType enemyType, int level)
    {
		List<int> levels = new List<int>();
		levels.Add(level);
        if (CombatActorSpec.IsIndigenous(enemyType))
        {
            return EncountersGenerator.GetIndigenousEncounter(levels);
        }
        else if (CombatActorSpec.IsPirate(enemyType))
        {
			return EncountersGenerator.GetPirateEncounter(levels);
        }
        else if (CombatActorSpec.IsGuard(enemyType))
        {
            return EncountersGenerator.GetGuardEncounter(levels);
        }
        return new List<CombatActor>();
    }
	/// <summary>
	/// First throws InvalidOperationException when no spec in CombatSpecs2 matches the type. Only
	/// the Indigenous and PirateGuard categories produce enemies here, and every other category
	/// returns an empty list.
	/// </summary>
	List<NewCombatActor> GetEnemies(NewCombatActorSpec.ActorType enemyType, int level)
	{
		List<int> levels = new List<int>();
		levels.Add(level);
		
		NewCombatActorSpec actorSpec = this.CombatSpecs2.ActorSpecs.First(a => a.Actor == enemyType);
		
		if (actorSpec.Categories.Contains(NewCombatActorSpec.ActorCategory.Indigenous))
		{
			return EncountersGenerator.GetIndigenousEncounter2(levels);
		}
		else if (actorSpec.Categories.Contains(NewCombatActorSpec.ActorCategory.PirateGuard))
		{
			return EncountersGenerator.GetPirateGuardEncounter2(levels, enemyType);
		}
		return new List<NewCombatActor>();
	}
    /// <summary>
    /// challengeRating is passed by reference to the generator, and the start methods pass
    /// CombatManager2.CCR itself. forceNumber -1 is the value every caller passes when it does not
    /// ask for a fixed count. EnemyType values other than Canoe, Creature and Pirate give an empty
    /// list.
    /// </summary>
    List<NewCombatActor> GetEnemies2(EnemiesDB.EnemyType enemyType, ref float challengeRating, int forceNumber = -1)
    {
        switch (enemyType)
        {
            case EnemiesDB.EnemyType.Canoe:
                {
                    return EncountersGenerator.GetIndigenousEncounter2(ref challengeRating, forceNumber);
                }
            case EnemiesDB.EnemyType.Creature:
                {
                    bool isLegendary;
                    // The creature type and its legendary flag come from IDModifier, so
                    // SetNextCombat or SetNextAutoCombat must have stored the modifier first.
                    NewCombatActorSpec.ActorType spawnedSeaCreature = DBUtils.Instance.GetCreatureActorTypeFromModifier2(IDModifier, out isLegendary);
                    return EncountersGenerator.GetSeaCreaturesEncounter(spawnedSeaCreature, isLegendary, ref challengeRating, forceNumber);
                }
            case EnemiesDB.EnemyType.Pirate:
                {
                    return EncountersGenerator.GetPirateGuardEncounter2(NewCombatActorSpec.ActorType.Pirate, ref challengeRating, forceNumber);
                }
        }
        return new List<NewCombatActor>();
    }
	/// <summary>
	/// Unlike the level-based overload, any category other than Indigenous or PirateGuard is
	/// treated as a sea creature and is always asked for as non-legendary.
	/// </summary>
	List<NewCombatActor> GetEnemies(NewCombatActorSpec.ActorType enemyType, int forceNumber, ref float challengeRating)
	{
		NewCombatActorSpec actorSpec = this.CombatSpecs2.ActorSpecs.First(a => a.Actor == enemyType);
		
		if (actorSpec.Categories.Contains(NewCombatActorSpec.ActorCategory.Indigenous))
		{
			return EncountersGenerator.GetIndigenousEncounter2(ref challengeRating, forceNumber);
		}
		else if (actorSpec.Categories.Contains(NewCombatActorSpec.ActorCategory.PirateGuard))
		{
			return EncountersGenerator.GetPirateGuardEncounter2(enemyType, ref challengeRating, forceNumber);
		}
		else
		{
			return EncountersGenerator.GetSeaCreaturesEncounter(enemyType, false, ref challengeRating, forceNumber);
		}
	}
	/// <summary>
	/// The include and exclude lists hold plain ints. The sea-creature branch casts them to
	/// EnemyAge, and the other branches pass them as they are.
	/// </summary>
	List<NewCombatActor> GetEnemies(List<int> toInclude, List<int> toExclude, NewCombatActorSpec.ActorType enemyType, int forceNumber, ref float challengeRating) {
		NewCombatActorSpec actorSpec = this.CombatSpecs2.ActorSpecs.First(a => a.Actor == enemyType);
		
		if (actorSpec.Categories.Contains(NewCombatActorSpec.ActorCategory.Indigenous))
		{
			return EncountersGenerator.GetIndigenousEncounter2(toInclude, toExclude, ref challengeRating, forceNumber);
		}
		else if (actorSpec.Categories.Contains(NewCombatActorSpec.ActorCategory.PirateGuard))
		{
			// This branch hands challengeRating over by value, not by reference as the other two
			// branches do.
			return EncountersGenerator.GetPirateGuardEncounter2(enemyType, toInclude, toExclude, forceNumber, challengeRating);
		}
		else
		{
			// Each int is cast to the EnemyAge with that value, so the lists must hold valid age
			// values for creature fights.
			var toIncludeA = toInclude.Select(a => (EnemiesDB.EnemyAge) a).ToList();
			var toExcludeA = toExclude.Select(a => (EnemiesDB.EnemyAge) a).ToList();
			return EncountersGenerator.GetSeaCreaturesEncounter(enemyType, toIncludeA, toExcludeA, ref challengeRating, forceNumber);
		}
	}
	
    /// <summary>
    /// Starts a standard combat of the given EnemyType. CCR begins at float.MaxValue and goes to
    /// GetEnemies2 by reference, so the generator can change it.
    /// </summary>
    public void StartCombat2(EnemiesDB.EnemyType enemyType)
    {
        CombatManager2.Reset();
		CombatManager2.CCR = float.MaxValue;
		CombatManager2.Actors.AddRange(GetEnemies2(enemyType, ref CombatManager2.CCR));
        if (CombatUtils2.IsCombatOnSea()) {
            CombatManager2.Actors.AddRange(CombatUtils2.GetWhaleboatsFromShip());
        }
        // Fired after the actor list, whaleboats included, is complete and before the GUI is
        // shown.
        simEventManager.Fire(SimulationEventsDB.Events.BeforeCombatGUILoad);
        GuiManager.ShowGUI();
        simEventManager.SetPause(true);
        NavigationGUICoordinator.Instance.CloseAllGUI();
    }
	
	/// <summary>
	/// Runs a whole fight at once with no combat GUI. Once DoAutoCombat returns, OnCombatFinished2
	/// is called directly, so game-over or post-combat handling follows within this same call.
	/// </summary>
	void StartAutoCombat(EnemiesDB.EnemyType enemyType) {
		CombatManager2.Reset();
		
		CombatManager2.CCR = float.MaxValue;
		// Raised before the actors are generated and before DoAutoCombat runs.
		CombatManager2.AutoCombat = true;
		CombatManager2.Actors.AddRange(GetEnemies2(enemyType, ref CombatManager2.CCR));
		
		if (CombatUtils2.IsCombatOnSea()) {
			CombatManager2.Actors.AddRange(CombatUtils2.GetWhaleboatsFromShip());
		}
		
		AutoCombat.DoAutoCombat();
		
		OnCombatFinished2();
	}
	
	[ContextMenu("AutoCombat Test")]
	void AutoCombatTest() {
		StartAutoCombat(AutoCombatType);
	}

	/// <summary>
	/// If a fight is still Going or in PostCombat, the call returns before touching anything.
	/// OnEventHappened has already cleared the flag, so the request is lost.
	/// </summary>
	void StartCombat2(NewCombatActorSpec.ActorType enemyType, NewCombatOutcomeSpec.VictoryType victory,
	                  int victoryParam, float challengeRating, List<NewCombatSpecialRuleSpec.SpecialRule> specialRules) {
		if (CombatManager2.Result == NewCombatManager.CombatResult.Going || CombatManager2.Result == NewCombatManager.CombatResult.PostCombat) {
			return;
		}
		
		CombatManager2.Reset();
		
		CombatManager2.Victory = victory;
		CombatManager2.VictoryParameter = victoryParam;
		CombatManager2.SpecialRules = specialRules;
		// A challenge rating of 0 stands for no limit and becomes float.MaxValue.
		CombatManager2.CCR = challengeRating == 0 ? float.MaxValue : challengeRating;
		// Either slot-filling rule asks the generator for three enemies per call. Otherwise -1
		// leaves the count to the generator.
		int forceNumber = (specialRules.Contains(NewCombatSpecialRuleSpec.SpecialRule.KeepEnemySlotsFilled) || specialRules.Contains(NewCombatSpecialRuleSpec.SpecialRule.StartEnemySlotsFilled)) ? 3 : -1;
		CombatManager2.Actors.AddRange(GetEnemies(enemyType, forceNumber, ref challengeRating));
		if (specialRules.Contains(NewCombatSpecialRuleSpec.SpecialRule.KeepEnemySlotsFilled))
		{
			// Substitutes are added in whole encounters until there are at least victoryParam
			// times three. For example, victoryParam 4 needs 12, which takes four calls if each
			// call returns three enemies.
			while (CombatManager2.ActorsSubstitutes.Count < victoryParam * 3)
			{
				CombatManager2.ActorsSubstitutes.AddRange(GetEnemies(enemyType, forceNumber, ref challengeRating));
			}
		}


		if (CombatUtils2.IsCombatOnSea()) {
			CombatManager2.Actors.AddRange(CombatUtils2.GetWhaleboatsFromShip());
		}
		simEventManager.Fire(SimulationEventsDB.Events.BeforeCombatGUILoad);
		GuiManager.ShowGUI();
		simEventManager.SetPause(true);
		NavigationGUICoordinator.Instance.CloseAllGUI();
	}

    /// <summary>
    /// Links an older actor to a unique character by ID only. The new-system overload below also
    /// copies the character's name.
    /// </summary>
    void FixUniqueCharacterActor(CombatActor actor, UniqueCharacter uniqueCharacter)
    {
        actor.IDUniqueCharacter = uniqueCharacter.ID;
    }

    void FixUniqueCharacterActor(NewCombatActor actor, UniqueCharacter uniqueCharacter)
    {
        actor.IDUniqueCharacter = uniqueCharacter.ID;
        actor.Name = uniqueCharacter.Name;
    }

	/// <summary>
	/// Quest combat: victory, rules and the forced random condition come from the QuestCombat.
	/// Enemies are generated from the levels of its special characters plus its forced levels, and
	/// each special character is then bound to a generated enemy.
	/// </summary>
	void StartCombat2(QuestCombat combat) {
    	CombatManager2.Reset();
		CombatManager2.Victory = combat.Victory2;
		CombatManager2.VictoryParameter = combat.VictoryParameter;
		CombatManager2.SpecialRules = combat.SpecialRules2.ToList();
		// ForcedConditionPot is set on both branches, so no value carries over from an earlier
		// fight.
		if (combat.ForceRandomCondition) {
			CombatManager2.ForcedConditionPot = true;
			CombatManager2.ForcedRandomConditionPot = combat.ForcedRandomCondition2;
		} else {
			CombatManager2.ForcedConditionPot = false;
		}
		List<int> levels = new List<int>();
		// Each special character adds its level first, then ForcedEnemyLevels are appended.
		// Characters at levels 2 and 5 with forced levels [3] give [2, 5, 3]. First throws if a
		// CharID is missing from the static database.
		foreach (var curSpecialChar in combat.SpecialCharactersID) {
			UniqueCharacter uniqueChar = LevelManager.Instance.gameStaticDB.UniqueCharacters.Characters.First(c => c.CharID == curSpecialChar);
			levels.Add(uniqueChar.Level);
		}
		levels.AddRange(combat.ForcedEnemyLevels);
		float ccr = combat.ChallengeRating == 0 ? float.MaxValue : combat.ChallengeRating;
		// CCR is assigned before the generator calls, so later changes to the local ccr, including
		// those made while drawing substitutes, do not reach it.
		CombatManager2.CCR = ccr;
		int forceNumber = (combat.SpecialRules2.Contains(NewCombatSpecialRuleSpec.SpecialRule.KeepEnemySlotsFilled) || combat.SpecialRules2.Contains(NewCombatSpecialRuleSpec.SpecialRule.StartEnemySlotsFilled)) ? 3 : -1;
		List<int> levelsToExclude = combat.LevelsToExclude.ToList();
		List<NewCombatActor> enemies = GetEnemies(levels, levelsToExclude, combat.EnemyType2, forceNumber, ref ccr);
		// Each character takes the first generated enemy that has no unique character yet
		// (IDUniqueCharacter -1) and the same level. Once bound, that enemy no longer has -1, so
		// two characters of the same level go to two different enemies. A character with no
		// matching enemy is left out.
		for (int i = 0; i < combat.SpecialCharactersID.Length; i++) {
			UniqueCharacter uniqueChar = LevelManager.Instance.gameStaticDB.UniqueCharacters.Characters.First(c => c.CharID == combat.SpecialCharactersID[i]);
			bool alreadyAssigned = false;
			for (int j = 0; j < enemies.Count && !alreadyAssigned; j++) {
				if (enemies[j].IDUniqueCharacter == -1 && uniqueChar.Level == enemies[j].Level) {
					FixUniqueCharacterActor(enemies[j], uniqueChar);
					alreadyAssigned = true;
				}
			}
		}
		CombatManager2.Actors.AddRange(enemies);
		if (combat.SpecialRules2.Contains(NewCombatSpecialRuleSpec.SpecialRule.KeepEnemySlotsFilled)) {
			// Substitutes are drawn with the same levels, exclusions and forced count as the main
			// group, until their count reaches VictoryParameter times three.
			while (CombatManager2.ActorsSubstitutes.Count < combat.VictoryParameter * 3) {
				CombatManager2.ActorsSubstitutes.AddRange(GetEnemies(levels, levelsToExclude, combat.EnemyType2, forceNumber, ref ccr));
			}
		}

		if (CombatUtils2.IsCombatOnSea()) {
			CombatManager2.Actors.AddRange(CombatUtils2.GetWhaleboatsFromShip());
		}
        simEventManager.Fire(SimulationEventsDB.Events.BeforeCombatGUILoad);
        GuiManager.ShowGUI();
        simEventManager.SetPause(true);
        NavigationGUICoordinator.Instance.CloseAllGUI();
	}
    
    /// <summary>
    /// Test combat on the older system. A random condition is picked from the available ones, and
    /// whaleboats are added only when an indigenous boat is among the enemies.
    /// </summary>
    public void StartTestCombat(CombatActorSpec.ActorType enemyType, int level)
    {
        CombatState.Reset();
        CombatState.RandomCondition = Utils.GetRandomListElement(CombatUtils.GetAvailableConditions());
        IDModifier = -1;

        CombatState.Actors.AddRange(GetEnemies(enemyType, level));

        if (CombatState.Actors.FirstOrDefault(a => CombatActorSpec.IsIndigenousBoat(a.Actor)) != null)
        {
            CombatState.Actors.AddRange(CombatUtils.GetWhaleboatsFromShip());
        }
        GuiManager.ShowGUI();
        simEventManager.SetPause(true);
        NavigationGUICoordinator.Instance.CloseAllGUI();
    }
	/// <summary>
	/// Test combat on the new system by level. Whaleboats depend only on whether the combat is at
	/// sea.
	/// </summary>
	public void StartTestCombat(NewCombatActorSpec.ActorType enemyType, int level) {
		CombatManager2.Reset();
		IDModifier = -1;

		CombatManager2.Actors.AddRange(GetEnemies(enemyType, level));

		if (CombatUtils2.IsCombatOnSea())
		{
			CombatManager2.Actors.AddRange(CombatUtils2.GetWhaleboatsFromShip());
		}
		simEventManager.Fire(SimulationEventsDB.Events.BeforeCombatGUILoad);
		GuiManager.ShowGUI();
		simEventManager.SetPause(true);
		NavigationGUICoordinator.Instance.CloseAllGUI();
	}

    /// <summary>
    /// Age-based test combat: whaleboats are added with no check on the enemies or the location.
    /// </summary>
    public void StartTestCombat(CombatActorSpec.ActorType enemyType, EnemiesDB.EnemyAge age)
    {
        CombatState.Reset();
        CombatState.RandomCondition = Utils.GetRandomListElement(CombatUtils.GetAvailableConditions());
        IDModifier = -1;
        CombatState.Actors.AddRange(GetEnemies(enemyType, age));
        CombatState.Actors.AddRange(CombatUtils.GetWhaleboatsFromShip());
        GuiManager.ShowGUI();
        simEventManager.SetPause(true);
		NavigationGUICoordinator.Instance.CloseAllGUI();
    }
	public void StartTestCombat(NewCombatActorSpec.ActorType enemyType, EnemiesDB.EnemyAge age) {
		CombatManager2.Reset();
		IDModifier = -1;
		
		CombatManager2.Actors.AddRange(GetEnemies(enemyType, age));
		CombatManager2.Actors.AddRange(CombatUtils2.GetWhaleboatsFromShip());

		simEventManager.Fire(SimulationEventsDB.Events.BeforeCombatGUILoad);
		GuiManager.ShowGUI();
		simEventManager.SetPause(true);
		NavigationGUICoordinator.Instance.CloseAllGUI();
	}
	
	/// <summary>
	/// Picks the generator directly from the actor's category. Sea-creature and indigenous fights
	/// always get whaleboats, and every other category gets none.
	/// </summary>
	public void StartTestCombat(NewCombatActorSpec.ActorType enemyType) {
		CombatManager2.Reset();
		IDModifier = -1;

		NewCombatActorSpec actorSpec = this.CombatSpecs2.ActorSpecs.First(a => a.Actor == enemyType);

        CombatManager2.CCR = float.MaxValue;
		if (actorSpec.Categories.Contains(NewCombatActorSpec.ActorCategory.SeaCreature)) {
			CombatManager2.Actors.AddRange(EncountersGenerator.GetSeaCreaturesEncounter(enemyType, false, ref CombatManager2.CCR, -1));
			CombatManager2.Actors.AddRange(CombatUtils2.GetWhaleboatsFromShip());
		} else if (actorSpec.Categories.Contains(NewCombatActorSpec.ActorCategory.Indigenous)) {
			CombatManager2.Actors.AddRange(EncountersGenerator.GetIndigenousEncounter2(ref CombatManager2.CCR, -1));
			CombatManager2.Actors.AddRange(CombatUtils2.GetWhaleboatsFromShip());
		} else {
			CombatManager2.Actors.AddRange(EncountersGenerator.GetPirateGuardEncounter2(enemyType, ref CombatManager2.CCR, -1));
		}
		
		simEventManager.Fire(SimulationEventsDB.Events.BeforeCombatGUILoad);
		GuiManager.ShowGUI();
		simEventManager.SetPause(true);
		NavigationGUICoordinator.Instance.CloseAllGUI();
	}

    /// <summary>
    /// Only records the request. The combat starts on the next AfterClosingEvent, through
    /// OnEventHappened.
    /// </summary>
    public void SetNextCombat(EnemiesDB.EnemyType enemy, int quest, int modifier)
    {
        startCombat = true;
        enemyType = enemy;
        IDQuest = quest;
        IDModifier = modifier;
    }
	
	/// <summary>
	/// Auto combats are never tied to a quest, so IDQuest goes back to -1.
	/// </summary>
	public void SetNextAutoCombat(EnemiesDB.EnemyType enemy, int modifier)
	{
		startAutoCombat = true;
		enemyType = enemy;
		IDQuest = -1;
		IDModifier = modifier;
	}

    public void SetNextCombat(CombatActorSpec.ActorType enemy, CombatOutcomeCondition.VictoryType vicType,
		int vicParam, float ccr, List<CombatSpecialRuleSpec.SpecialRule> rules, int quest, int modifier)
    {
        startCombatSpecial = true;
        // The older actor and victory types list the same values in the same order, and the rules
        // share their names.
        enemyActor2 = (NewCombatActorSpec.ActorType)enemy;
        victory2 = (NewCombatOutcomeSpec.VictoryType)vicType;
        // Enum.Parse throws ArgumentException for any rule whose name has no counterpart in the
        // new enum.
        specialRules2 = rules.Select(r => (NewCombatSpecialRuleSpec.SpecialRule)System.Enum.Parse(typeof(NewCombatSpecialRuleSpec.SpecialRule), r.ToString())).ToList();
        victoryParam = vicParam;
        challengeRating = ccr;
        IDQuest = quest;
        IDModifier = modifier;
    }
	public void SetNextCombat(NewCombatActorSpec.ActorType enemy, NewCombatOutcomeSpec.VictoryType vicType,
	                         int vicParam, float ccr, List<NewCombatSpecialRuleSpec.SpecialRule> rules, int quest, int modifier) {
		startCombatSpecial = true;
		enemyActor2 = enemy;
		victory2 = vicType;
		victoryParam = vicParam;
		challengeRating = ccr;
		// Copies the rule list, so later changes to the caller's list do not change the pending
		// combat.
		specialRules2 = new List<NewCombatSpecialRuleSpec.SpecialRule>(rules);
		IDQuest = quest;
		IDModifier = modifier;
	}
	/// <summary>
	/// Quest combats carry no modifier, so IDModifier is -1 and the creature lookup in GetEnemies2
	/// is not used for them.
	/// </summary>
	public void SetNextCombat(QuestCombat combat, int quest) {
		startCombatQuest = true;
		questCombat = combat;
		IDQuest = quest;
		IDModifier = -1;
	}

	/// <summary>
	/// Older system. A loss shows the CaptainDies game-over, unpauses the simulation and returns
	/// before any outcomes are collected. Otherwise the post-combat GUI opens with the computed
	/// actor outcomes.
	/// </summary>
	public void OnCombatFinished() {
		GuiManager.HideGUI();
        if (CombatState.Result == CombatState.CombatResult.Lose) {
                //show gameOver
                GameOverManager.ShowGameOver(GameOverSpecsDB.GameOverCondition.CaptainDies, 0);
                simEventManager.SetPause(false);
                return;
        }
		
		ActorOutcomes = CombatUtils.GetActorOutcomes();
		
		postCombatGuiManager.ShowGUI();
    }
    
    /// <summary>
    /// AfterCombatGUIDestroyed fires before the result is checked, so listeners get it on wins and
    /// losses alike.
    /// </summary>
    public void OnCombatFinished2()
    {
        GuiManager.HideGUI();
        simEventManager.Fire(SimulationEventsDB.Events.AfterCombatGUIDestroyed);
        if (CombatManager2.Result == NewCombatManager.CombatResult.Lose)
        {
            //show gameOver
            switch (CombatUtils2.GetEncounterType())
            {
                case EnemiesDB.EnemyType.Creature:
                    {
                        // The creature game-over gets the type of the first enemy-side actor as an
                        // int. First throws if no enemy actor is left in the list.
                        NewCombatActorSpec.ActorType enemyCreature = CombatManager2.Actors.First(a => a.Side == NewCombatManager.CombatSide.Enemy).Actor;
                        GameOverManager.ShowGameOver(GameOverSpecsDB.GameOverCondition.KilledByCreatures, (int)enemyCreature);
                        break;
                    }
                case EnemiesDB.EnemyType.Pirate:
                    {
                        GameOverManager.ShowGameOver(GameOverSpecsDB.GameOverCondition.KilledByPirates, 0);
                        break;
                    }
                case EnemiesDB.EnemyType.Canoe:
                    {
                        GameOverManager.ShowGameOver(GameOverSpecsDB.GameOverCondition.KilledByCanoes, 0);
                        break;
                    }
            }
            // On a loss the simulation is unpaused even when the encounter type matches none of
            // the three cases and no game-over is shown.
            simEventManager.SetPause(false);
            return;
        }

        ActorOutcomes = CombatUtils2.GetActorOutcomes();
        ResourceOutcomes = CombatUtils2.GetResourcesOutcomes();

        // Looted resources are applied here, before the post-combat screen. Only actor outcomes
        // wait for OnPostCombatFinished2.
        CombatUtils2.ApplyLootedResourceOutcomes(ResourceOutcomes);

        // When IsMobyDickDead is true, the post-combat screen is skipped and the fight is recorded
        // at once.
        if (!CombatUtils2.IsMobyDickDead())
        {
            postCombatGuiManager.ShowGUI();
        }
        else
        {
            OnPostCombatFinished2();
        }
    }

    /// <summary>
    /// Reopens the post-combat screen after a cutscene only while a quest combat is active, that is
    /// while IDQuest is not -1.
    /// </summary>
    void OnCutsceneFinished()
    {
        if (IDQuest != -1)
        {
            simEventManager.Fire(SimulationEventsDB.Events.AfterCombatGUIDestroyed);
            postCombatGuiManager.ShowGUI();
        }
    }

    //part of the code happens after the player sets the results
	public void OnPostCombatFinished() {
        // Applies the outcomes saved by OnCombatFinished. The history entry is then built from the
        // CombatState actors.
        CombatUtils.ApplyActorOutcomes(ActorOutcomes);
        //create info about this combat and send it to the combat history
        var deadActors = CombatState.Actors.Where(a => a.ActiveStatuses.Count(s => s.Status == CombatActorStatus.ActorStatusType.Dead) > 0 && a.Side == CombatState.CombatSide.Enemy).ToList();
        CombatItem combatItem = new CombatItem();
        combatItem.DeadActors = deadActors;
        combatItem.Outcome = CombatState.Result;
        // The fight is typed MobyDick when a dead enemy is a legendary-age sea creature whose
        // IDRef appears in the legendary-creature modifier list.
        combatItem.Type = deadActors.Count(e => CombatActorSpec.IsSeaCreature(e.Actor) && e.WhaleAge == EnemiesDB.EnemyAge.Legendary &&
	                                       LevelManager.Instance.gameDB.Modifiers.LegendaryCreature.Creatures.FirstOrDefault(c => c.ID == e.IDRef) != null) > 0 ?
	    	CombatItem.CombatType.MobyDick : CombatItem.CombatType.Normal;
        combatItem.Date = new TimeStamp(LevelManager.Instance.gameDB.CurrentTime);
		combatItem.Position = Ship.transform.position;
        combatItem.IDModifier = IDModifier;
        combatItem.IDQuest = IDQuest;
        LevelManager.Instance.gameDB.CombatHistory.Combats.Add(combatItem);

		simEventManager.Fire(SimulationEventsDB.Events.NavigationRefresh);
	}

    /// <summary>
    /// Applies the ActorOutcomes saved by OnCombatFinished2, records the fight in the combat
    /// history, then fires CombatFinished and NavigationRefresh in that order.
    /// </summary>
    public void OnPostCombatFinished2()
    {
        CombatUtils2.ApplyActorOutcomes(ActorOutcomes);
        //create info about this combat and send it to the combat history
        var deadActors = CombatManager2.Actors.Where(a => CombatManager2.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID) && a.Side == NewCombatManager.CombatSide.Enemy).ToList();
        CombatItem combatItem = new CombatItem();
        combatItem.DeadActors2 = deadActors;
        combatItem.Outcome2 = CombatManager2.Result;
        // A fight counts as LegendaryCreature when a dead enemy is a sea creature at the legendary
        // level whose IDRef is listed among the legendary creatures.
        combatItem.Type = deadActors.Count(a => CombatUtils2.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.SeaCreature) && a.Level == (int)EnemiesDB.EnemyAge.Legendary &&
                                        LevelManager.Instance.gameDB.Modifiers.LegendaryCreature.Creatures.FirstOrDefault(c => c.ID == a.IDRef) != null) > 0 ?
            CombatItem.CombatType.LegendaryCreature : CombatItem.CombatType.Normal;
        combatItem.Date = new TimeStamp(LevelManager.Instance.gameDB.CurrentTime);
        combatItem.Position = Ship.transform.position;
        combatItem.IDModifier = IDModifier;
        combatItem.IDQuest = IDQuest;
        LevelManager.Instance.gameDB.CombatHistory.Combats.Add(combatItem);
        simEventManager.Fire(BaseSimulationEventManager.Slot.CombatFinished);

        simEventManager.Fire(SimulationEventsDB.Events.NavigationRefresh);

		// Cleared only after IDQuest has gone into the history entry, so a later
		// OnCutsceneFinished does not reopen the post-combat screen.
		IDQuest = -1;
        NavigationGUICoordinator.Instance.UpdateAllGUI();
    }
}
