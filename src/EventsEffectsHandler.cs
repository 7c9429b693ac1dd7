/*
 * Applies the outcome effects of a chosen event option to the game state and reports, for each
 * effect, which crew indices or resource values it changed. ApplyEffects stores the option's
 * actor, quest list and modifier list in fields. Then, for each effect, it sets the shared Effect
 * and a fresh outValues list and invokes the first entry of CallBacks whose EffectType matches.
 * Callbacks take no arguments, so they read Effect.Target, Effect.Parameters and the stored inputs
 * from fields, and append what they changed to outValues. Most real callbacks delegate to
 * DBUtils.Instance or to the managers found in OnLevelLoaded, which must run first; the *Test
 * callbacks write lines to an EventsTest log instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
//
// EventsEffectsHandler.cs: This class handles the effects of the events. When applying effects on the game, use this class.
//

public class EventsEffectsHandler : MonoBehaviour
{
    /// <summary>
    /// Maps effect types to handlers; ApplyEffects scans it in order and runs only the first entry
    /// whose EffectType equals the effect's Type, so later entries with the same type never fire.
    /// </summary>
    public List<EffectCallback> CallBacks;

    /// <summary>
    /// Effect currently being applied; ApplyEffects sets it before each callback so the
    /// parameterless callbacks can read its Target and Parameters.
    /// </summary>
    private EventEffect2			Effect;
    /// <summary>
    /// Log for the *Test callbacks, found in OnLevelLoaded; ApplyEffects checks it for null, but
    /// the *Test callbacks call it directly and so need it present.
    /// </summary>
    private EventsTest				Test;
    
    /// <summary>
    /// Crew ID of the option's active actor, read by every Option_Actor target case.
    /// </summary>
    private int currentOptionActor;
    /// <summary>
    /// Quest and modifier ID lists handed to ApplyEffects; the combat and quest callbacks use only
    /// their first entry.
    /// </summary>
    private List<int>					in_quests;
    private List<int>					in_modifiers;
    /// <summary>
    /// Per-effect result list; ApplyEffects replaces it before each callback and stores it
    /// afterwards, so callbacks append to this field rather than keeping a list of their own.
    /// </summary>
    private List<int>					outValues;

    /// <summary>
    /// Scene references and databases, all filled in OnLevelLoaded and null before it runs.
    /// </summary>
    private Events2Manager				Manager;
    private GameDB						gameDB;
	private GameStaticDB				gameStaticDB;
    private GameOverGUIManager			gameOverGuiManager;
    private NavigationCombatManager		combatManager;
    private QuestManager				questManager;
    private PiratesManager				piratesManager;

    /*
     * Private usefull methods
     */

	void OnLevelLoaded()
	{
        // FindObjectOfType returns null when no such object exists, so Test stays null in scenes
        // without an EventsTest; both databases come from LevelManager.Instance and every effect
        // callback reads these fields.
        Test = FindObjectOfType<EventsTest>();
        Manager = FindObjectOfType<Events2Manager>();
		gameDB = LevelManager.Instance.gameDB;
		gameStaticDB = LevelManager.Instance.gameStaticDB;
        gameOverGuiManager = FindObjectOfType<GameOverGUIManager>();
        combatManager = FindObjectOfType<NavigationCombatManager>();
        questManager = FindObjectOfType<QuestManager>();
        piratesManager = FindObjectOfType<PiratesManager>();
	}

	// ApplyEffects allows to get the event returned values from the effects.
    public void ApplyEffects(EventEffect2[] effects, int optionActor, List<int> quests, List<int> modifiers, out List<List<int>> indexOrValues)
    {
        // The inputs are kept in fields rather than passed on because the callbacks take no
        // arguments.
        in_quests = quests;
        in_modifiers = modifiers;
        currentOptionActor = optionActor;

        // A new list is created each time we apply effects, telling which index or value was changed for each effect
        indexOrValues = new List<List<int>>();

        // The header line comes before any lines the *Test callbacks add for this option.
        if (Test != null)
        {
            Test.AddStringItem("<b>Selected Option Outcome</b>");
        }

        // For all the effects, we look whether we implemented the callback
        foreach (EventEffect2 effect in effects)
        {
            // Effect and a fresh outValues must both be set before the matching callback runs,
            // since the callback reads and writes these fields.
            Effect = effect;
            outValues = new List<int>();
            // If no callback matches, the effect does nothing but still contributes an empty list,
            // keeping indexOrValues aligned one-to-one with effects; three effects always yield
            // three lists.
            foreach (EffectCallback callback in CallBacks)
            {
                if (callback.EffectType == effect.Type)
                {
                    callback.Callback.Invoke();
                    break;
                }
            }
            // Once the callback is invoked, we add the values to the output list
            indexOrValues.Add(outValues);
        }
    }

	// Adds an index/value into the return values
    private void AddTestTag()
    {
        // Records the first hired crew ID so a test outcome carries a crew index; indexing [0]
        // needs at least one hired member.
        outValues.Add(LevelManager.Instance.gameDB.HiredCrew[0]);
    }

	// Adds an index/value into the return values
    private void AddResourceIntervalTag(int min, int max)
    {
        // When the count differs, Resize is asked for one slot per ResourceType value; a random
        // amount is then appended. Unity's integer Random.Range excludes its upper bound, hence
        // max + 1, so min 2 and max 5 gives 2, 3, 4 or 5.
        Array resources = Enum.GetValues(typeof(ShipDB.ResourceType));
        if (outValues.Count != resources.Length)
        {
            outValues.Resize(resources.Length, 0);
        }

        outValues.Add(UnityEngine.Random.Range(min, max + 1));
    }

	// Adds an index/value into the return values
    private void AddResourceTag(ShipDB.ResourceType resource, int change)
    {
        // Gives outValues one slot per ResourceType value so the change can be written at the
        // resource's position; the write below needs that length.
        Array resources = Enum.GetValues(typeof(ShipDB.ResourceType));
        if (outValues.Count != resources.Length)
        {
            outValues.Resize(resources.Length, 0);
        }

        // Enum.GetValues returns values sorted by underlying value, so IndexOf gives a position in
        // that list, not the enum's numeric value; with the resource third in the list,
        // outValues[2] receives the change.
        int index = Array.IndexOf(resources, resource);
        outValues[index] = change;
    }

	/*
	 * Effects callbacks. 
	 * Use of several variables:
	 * Effect.Target  : Gives you a hint of which target or set of targets or crew members is involved in this effect (e.g Option_Actor, Actor1, Random,...) 
	 * Effect.Paramters: Gives you the parameters of the effect (e.g Effect.Parameters[0] is the Morale change for the Morale effect).
	 * currentOptionActor: Active actor of the Option this effect was linked to.
	 * outValues: The list to be filled in if the effect returns things (adding money will return the captain index, value of the resources changes) 
	 */

	/*
	 * Morale
	 */

    public void OnMoraleTest()
    {
        Test.AddStringItem("Morale of " + Effect.Target.ToString() + " changes of " + ((int)Effect.Parameters[0]).ToString());
        AddTestTag();
    }
    
    public void OnMorale()
    {
        // Parameters[0] is the morale delta added to each chosen member's EventsMorale; a value of
        // -5 lowers it by 5.
        int moraleChange = (int)Effect.Parameters[0];
        
        switch (Effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
                {
                    // The events manager resolves Actor1 and Actor2 to a crew ID; -1 means no such
                    // actor, and then nothing changes and nothing is recorded.
                    int index = Manager.GetIndexFromEffectTarget(Effect.Target);
					if(index != -1)
					{
                    	CrewMember crew = gameDB.Crew.GetCrewMemberFromID(index);
                    	crew.EventsMorale += moraleChange;
                    	outValues.Add(index);
					}
                }
                break;
            case EventsData.EventTarget.AllCrew:
            case EventsData.EventTarget.AllCharacters:
                {
                    // Both group targets walk only the hired crew and record no index, so the
                    // result list stays empty for this case.
                    CrewMember[] crews = gameDB.GetHiredCrewMembers();
                    foreach (CrewMember crew in crews)
                    {
                        crew.EventsMorale += moraleChange;
                    }
                }
                break;
            case EventsData.EventTarget.Option_Actor:
                {
                    // Uses the actor ID stored by ApplyEffects and records the member's own ID.
                    CrewMember crew = gameDB.Crew.GetCrewMemberFromID(currentOptionActor);
                    crew.EventsMorale += moraleChange;
                    outValues.Add(crew.ID);
                }
                break;
            case EventsData.EventTarget.RandomCrew:
            case EventsData.EventTarget.RandomCharacter:
                {
                    CrewMember[] crews = gameDB.GetHiredCrewMembers();
                    // Skipped when no crew is hired; otherwise Random.Range(0, Length) picks an
                    // index, 0 to 3 for four members. RandomCharacter behaves exactly like
                    // RandomCrew here, so the captain is never picked for morale.
                    if (crews.Length > 0)
                    {
                        CrewMember crew = crews[UnityEngine.Random.Range(0, crews.Length)];
                        crew.EventsMorale += moraleChange;
                        outValues.Add(crew.ID);
                    }
                }
                break;
        }
    }

	/*
	 * Health
	 */

    public void OnHPTest()
    {
        Test.AddStringItem("Health of " + Effect.Target.ToString() + " changes of " + ((int)Effect.Parameters[0]).ToString());
        AddTestTag();
    }
    
    public void OnHP()
    {
        // Parameters[0] is the HP delta; the Captain case shows that -1 is the index passed to
        // DBUtils for the captain.
        int HPChange = (int)Effect.Parameters[0];
        
        switch (Effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
                {
                    int index = Manager.GetIndexFromEffectTarget(Effect.Target);
                    DBUtils.Instance.AddHP(index, HPChange);
                    outValues.Add(index);
                }
                break;
            case EventsData.EventTarget.AllCrew:
                {
                    // Group targets copy HiredCrew and pass the whole list in one call; no index
                    // is recorded for them.
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    DBUtils.Instance.AddHP(affected, HPChange);
                }
                break;
            case EventsData.EventTarget.AllCharacters:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    // AllCharacters differs from AllCrew only by adding -1, which brings the
                    // captain in.
                    affected.Add(-1);
                    DBUtils.Instance.AddHP(affected, HPChange);
                }
                break;
            case EventsData.EventTarget.Captain:
                {
                    DBUtils.Instance.AddHP(-1, HPChange);
                    outValues.Add(-1);
                }
                break;
            case EventsData.EventTarget.Option_Actor:
                {
                    DBUtils.Instance.AddHP(currentOptionActor, HPChange);
                    outValues.Add(currentOptionActor);
                }
                break;
            case EventsData.EventTarget.RandomCrew:
            case EventsData.EventTarget.RandomCharacter:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    // RandomCharacter adds the captain as one more candidate, so with three hired
                    // members the captain has a 1 in 4 chance. With no crew, RandomCharacter still
                    // picks the captain while RandomCrew does nothing.
                    if (Effect.Target == EventsData.EventTarget.RandomCharacter)
                    {
                        affected.Add(-1);
                    }
                    if (affected.Count > 0)
                    {
                        int index = affected[UnityEngine.Random.Range(0, affected.Count)];
                        DBUtils.Instance.AddHP(index, HPChange);
                        outValues.Add(index);
                    }
                }
                break;
            case EventsData.EventTarget.Ship:
                {
                    // The Ship target reuses OnShipHP, which reads the same Parameters[0] and
                    // records nothing in outValues.
                    OnShipHP();
                }
                break;
        }
    }

	/*
	 * Crew member trait
	 */

    public void OnTraitTest()
    {
        // Parameters[0] is the trait and Parameters[1] chooses adding (true) or removing (false).
        string addOrRemove = (bool)Effect.Parameters[1] ? "added" : "removed";
        Test.AddStringItem("Trait " + ((CrewTraitSpecsDB.CrewTraitType)(int)Effect.Parameters[0]).ToString() + " is " + addOrRemove + " to " + Effect.Target.ToString());
        AddTestTag();
    }
    
    public void OnTrait()
    {
        // Targets are chosen as in OnHP, with SetTrait in place of AddHP; there is no Ship case,
        // so a Ship target changes nothing.
        CrewTraitSpecsDB.CrewTraitType trait = (CrewTraitSpecsDB.CrewTraitType)(int)Effect.Parameters[0];
        bool add = (bool)Effect.Parameters[1];
        switch (Effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
                {
                    int index = Manager.GetIndexFromEffectTarget(Effect.Target);
                    DBUtils.Instance.SetTrait(index, trait, add);
                    outValues.Add(index);
                }
                break;
            case EventsData.EventTarget.AllCrew:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    DBUtils.Instance.SetTrait(affected, trait, add);
                }
                break;
            case EventsData.EventTarget.AllCharacters:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    affected.Add(-1);
                    DBUtils.Instance.SetTrait(affected, trait, add);
                }
                break;
            case EventsData.EventTarget.Captain:
                {
					// In tutorial mode the Captain target goes to the first entry of
					// gameDB.Crew.Members, and that member's ID is recorded instead of -1.
					if(gameDB.Tutorial)
					{
						DBUtils.Instance.SetTrait(gameDB.Crew.Members[0].ID, trait, add);
						outValues.Add(gameDB.Crew.Members[0].ID);
					}
					else
					{
	                    DBUtils.Instance.SetTrait(-1, trait, add);
	                    outValues.Add(-1);
					}
                }
                break;
            case EventsData.EventTarget.Option_Actor:
                {
                    DBUtils.Instance.SetTrait(currentOptionActor, trait, add);
                    outValues.Add(currentOptionActor);
                }
                break;
            case EventsData.EventTarget.RandomCrew:
            case EventsData.EventTarget.RandomCharacter:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    if (Effect.Target == EventsData.EventTarget.RandomCharacter)
                    {
                        affected.Add(-1);
                    }
                    if (affected.Count > 0)
                    {
                        int index = affected[UnityEngine.Random.Range(0, affected.Count)];
                        DBUtils.Instance.SetTrait(index, trait, add);
                        outValues.Add(index);
                    }
                }
                break;
        }
    }

	/*
	 * Crew member state (e.g Hungry, Sick, Dead, Happy)
	 */

    public void OnStateTest()
    {
        string addOrRemove = (bool)Effect.Parameters[1] ? "added" : "removed";
        Test.AddStringItem("State " + ((CrewStateSpecsDB.CrewStateType)(int)Effect.Parameters[0]).ToString() + " is " + addOrRemove + " to " + Effect.Target.ToString());
        AddTestTag();
    }
    
    public void OnState()
    {
        // Parameters[0] is the state and Parameters[1] the add flag; targets are chosen as in
        // OnTrait, except that the Captain case always uses -1 with no tutorial redirect.
        CrewStateSpecsDB.CrewStateType state = (CrewStateSpecsDB.CrewStateType)(int)Effect.Parameters[0];
        bool add = (bool)Effect.Parameters[1];
        switch (Effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
                {
                    int index = Manager.GetIndexFromEffectTarget(Effect.Target);
                    DBUtils.Instance.SetState(index, state, add);
                    outValues.Add(index);
                }
                break;
            case EventsData.EventTarget.AllCrew:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    DBUtils.Instance.SetState(affected, state, add);
                }
                break;
            case EventsData.EventTarget.AllCharacters:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    affected.Add(-1);
                    DBUtils.Instance.SetState(affected, state, add);
                }
                break;
            case EventsData.EventTarget.Captain:
                {
                    DBUtils.Instance.SetState(-1, state, add);
                    outValues.Add(-1);
                }
                break;
            case EventsData.EventTarget.Option_Actor:
                {
                    DBUtils.Instance.SetState(currentOptionActor, state, add);
                    outValues.Add(currentOptionActor);
                }
                break;
            case EventsData.EventTarget.RandomCrew:
            case EventsData.EventTarget.RandomCharacter:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    if (Effect.Target == EventsData.EventTarget.RandomCharacter)
                    {
                        affected.Add(-1);
                    }
                    if (affected.Count > 0)
                    {
                        int index = affected[UnityEngine.Random.Range(0, affected.Count)];
                        DBUtils.Instance.SetState(index, state, add);
                        outValues.Add(index);
                    }
                }
                break;
        }
    }

	/*
	 * Prestige
	 */

    public void OnPrestigeTest()
    {
        // Records -1 as the affected index, matching OnPrestige.
        Test.AddStringItem("Captain prestige changes of " + ((int)Effect.Parameters[0]).ToString());
        outValues.Add(-1);
    }
    
    public void OnPrestige()
    {
        // Prestige ignores Effect.Target; Parameters[0] goes to AddEventsPrestige and -1, the
        // captain's index, is recorded.
        int prestigeChange = (int)Effect.Parameters[0];
        DBUtils.Instance.AddEventsPrestige(prestigeChange);
        outValues.Add(-1);
    }

	/*
	 * Death
	 */

    public void OnDeathTest()
    {
        Test.AddStringItem(Effect.Target.ToString() + " dies");
        AddTestTag();
    }
    
    public void OnDeath()
    {
        // The hired list is copied once before the switch, and the group case iterates this copy,
        // so the loop does not depend on any change KillMember makes to HiredCrew.
        List<int> affected = new List<int>(gameDB.HiredCrew);

        switch(Effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
                {
                    int index = Manager.GetIndexFromEffectTarget(Effect.Target);
					// An unresolved actor (-1) kills nobody and records nothing.
					if(index != -1 )
					{
	                    DBUtils.Instance.KillMember(index);
	                    outValues.Add(index);
					}
                }
                break;
            case EventsData.EventTarget.Option_Actor:
                {
                    // A -1 option actor is skipped, so -1 is never passed to KillMember from this
                    // case.
                    if(currentOptionActor != -1 )
                    {
                        DBUtils.Instance.KillMember(currentOptionActor);
                        outValues.Add(currentOptionActor);
                    }
                }
                break;
            case EventsData.EventTarget.RandomCrew:
            case EventsData.EventTarget.RandomCharacter:
                {
                    // Unlike the other effects, RandomCharacter adds no -1 here, so a random death
                    // picks only among hired crew members.
                    if (affected.Count > 0)
                    {
                        int index = affected[UnityEngine.Random.Range(0, affected.Count)];
                        DBUtils.Instance.KillMember(index);
                        outValues.Add(index);
                    }
                }
                break;
            case EventsData.EventTarget.AllCrew:
				case EventsData.EventTarget.AllCharacters: // No Captain because captain is not in the list
                {
                    if (affected.Count > 0)
                    {
                        // Group deaths record no IDs in outValues.
                        affected.ForEach(m => DBUtils.Instance.KillMember(m));
                    }
                }
                break;
        }
    }

	/*
	 * Money
	 */

    public void OnMoneyTest()
    {
        Test.AddStringItem("Captain cash changes of " + ((int)Effect.Parameters[0]).ToString() + "$");
        outValues.Add(-1);
    }
    
    public void OnMoney()
    {
        // Parameters[0] is the cash delta; the target is ignored and -1 is recorded as the
        // captain's index.
        int moneyChange = (int)Effect.Parameters[0];
        DBUtils.Instance.AddCash(moneyChange);
        outValues.Add(-1);
    }

	/*
	 * Ship HP
	 */

    public void OnShipHPTest()
    {
        // Records nothing, matching OnShipHP, which leaves outValues empty.
        Test.AddStringItem("Ship HP changes of " + ((int)Effect.Parameters[0]).ToString());
    }

    public void OnShipHP()
    {
        // Parameters[0] is added to ship HP; no index is recorded because no crew member is
        // involved.
        int HPChange = (int)Effect.Parameters[0];
        DBUtils.Instance.AddShipHP(HPChange);
    }

	/*
	 * Resource
	 */

    public void OnResourceTest()
    {
        // Parameters[0] is the resource type and Parameters[1] the barrel change; the test records
        // the requested change, whereas OnResource records what AddResource returns.
        Test.AddStringItem("Resource " + ((ShipDB.ResourceType)(int)Effect.Parameters[0]).ToString() + " changes of " + ((int)Effect.Parameters[1]).ToString() + " barrels");
        AddResourceTag((ShipDB.ResourceType)(int)Effect.Parameters[0], (int)Effect.Parameters[1]);
    }

    public void OnResource()
    {
        ShipDB.ResourceType resource = (ShipDB.ResourceType)(int)Effect.Parameters[0];
        int change = (int)Effect.Parameters[1];
        // The value returned by AddResource replaces the requested change, so outValues holds that
        // return value rather than Parameters[1].
        change = DBUtils.Instance.AddResource(resource, change);
        AddResourceTag(resource, change);
    }

	/*
	 * Random Resource
	 */

    public void OnRandomResourceTest()
    {
        // Parameters[0] is the RandomChoice mode, Parameters[1] the excluded type and
        // Parameters[2] the change; only the amount is recorded, as a single value rather than one
        // slot per type.
        EventsData.RandomChoice choice = (EventsData.RandomChoice)(int)Effect.Parameters[0];
        switch (choice)
        {
            case EventsData.RandomChoice.All:
                Test.AddStringItem("Resources change of " + ((int)Effect.Parameters[2]).ToString() + " among all the resource types");
                break;
            case EventsData.RandomChoice.Random1:
                Test.AddStringItem("Resources of a random type change of " + ((int)Effect.Parameters[2]).ToString());
                break;
            case EventsData.RandomChoice.Random1Except:
                Test.AddStringItem("Resources of a random type except " + ((ShipDB.ResourceType)(int)Effect.Parameters[1]).ToString() + " change of " + ((int)Effect.Parameters[2]).ToString());
                break;
            case EventsData.RandomChoice.RandomMultiple:
                Test.AddStringItem("Resources change of " + ((int)Effect.Parameters[2]).ToString() + " among all the resource types");
                break;
            case EventsData.RandomChoice.RandomMultipleExcept:
                Test.AddStringItem("Resources change of " + ((int)Effect.Parameters[2]).ToString() + " among all the resource types except " + ((ShipDB.ResourceType)(int)Effect.Parameters[1]).ToString());
                break;
        }
        outValues.Add((int)Effect.Parameters[2]);
    }
    
    public void OnRandomResource()
    {
        // Same layout as the test: mode, excluded type, change. The excluded type is read even for
        // modes that ignore it.
        EventsData.RandomChoice choice = (EventsData.RandomChoice)(int)Effect.Parameters[0];
        ShipDB.ResourceType except = (ShipDB.ResourceType)(int)Effect.Parameters[1];
        int change = (int)Effect.Parameters[2];
        switch (choice)
        {
            case EventsData.RandomChoice.All:
            case EventsData.RandomChoice.RandomMultiple:
            case EventsData.RandomChoice.RandomMultipleExcept:
                // All, RandomMultiple and RandomMultipleExcept share one path; only
                // RandomMultipleExcept puts the excluded type into the list. Change is passed as
                // both the minimum and the maximum amount.
                List<ShipDB.ResourceType> excepts = new List<ShipDB.ResourceType>();
                if (choice == EventsData.RandomChoice.RandomMultipleExcept)
                {
                    excepts.Add(except);
                }
                int resourceTypesCount;
                int[] resourcesChange = DBUtils.Instance.GetRandomAmountResources(excepts, change, change, out resourceTypesCount);
                // The per-type array is appended to outValues unchanged and then applied to the
                // ship, so the recorded values are exactly the changes given to
                // ApplyResourceChanges.
                outValues.AddRange(resourcesChange);
                gameDB.Ship.ApplyResourceChanges(resourcesChange);
                break;
            case EventsData.RandomChoice.Random1:
            case EventsData.RandomChoice.Random1Except:
                // Single-type modes first narrow the candidates with
                // GetResourcesWithMinBarrels(change), then drop the excluded type. If none are
                // left, nothing changes and outValues stays empty; otherwise one is picked
                // uniformly, index 0 to 2 for three candidates.
                List<ShipDB.ResourceType> affectableResourceTypes = DBUtils.Instance.GetResourcesWithMinBarrels(change);
                if (choice == EventsData.RandomChoice.Random1Except)
                {
                    affectableResourceTypes.Remove(except);
                }
                if (affectableResourceTypes.Count > 0)
                {
                    ShipDB.ResourceType resourceType = affectableResourceTypes[UnityEngine.Random.Range(0, affectableResourceTypes.Count)];
                    int actualChange = DBUtils.Instance.AddResource(resourceType, change);
                    AddResourceTag(resourceType, actualChange);
                }
                break;
        }
    }

	/*
	 * Resource with range
	 */

    public void OnResourceIntervalTest()
    {
        Test.AddStringItem("Resource " + ((ShipDB.ResourceType)(int)Effect.Parameters[0]).ToString() + " changes between " + ((int)Effect.Parameters[1]).ToString() + " and " + ((int)Effect.Parameters[2]).ToString() + " barrels");
        // The test draws its own amount through AddResourceIntervalTag, apart from whatever
        // OnResourceInterval would pick.
        AddResourceIntervalTag((int)Effect.Parameters[1], (int)Effect.Parameters[2]);
    }

    public void OnResourceInterval()
    {
        ShipDB.ResourceType resource = (ShipDB.ResourceType)(int)Effect.Parameters[0];
        // Parameters[1] and [2] are the bounds; AddResource's range overload picks the amount, and
        // its return value is what gets recorded for the resource.
        int min = (int)Effect.Parameters[1];
        int max = (int)Effect.Parameters[2];
        int change = DBUtils.Instance.AddResource(resource, min, max);
        AddResourceTag(resource, change);
    }
    
    public void OnRandomResourceIntervalTest()
    {
        // Layout here is mode, excluded type, minimum and maximum in Parameters[0] to [3].
        EventsData.RandomChoice choice = (EventsData.RandomChoice)(int)Effect.Parameters[0];
        switch (choice)
        {
            case EventsData.RandomChoice.All:
                Test.AddStringItem("Resources change between " + ((int)Effect.Parameters[2]).ToString() + " and " + ((int)Effect.Parameters[3]).ToString() + " among all the resource types");
                break;
            case EventsData.RandomChoice.Random1:
                Test.AddStringItem("Resources of a random type change between " + ((int)Effect.Parameters[2]).ToString() + " and " + ((int)Effect.Parameters[3]).ToString());
                break;
            case EventsData.RandomChoice.Random1Except:
                Test.AddStringItem("Resources of a random type except " + ((ShipDB.ResourceType)(int)Effect.Parameters[1]).ToString() + " change between " + ((int)Effect.Parameters[2]).ToString() + " and " + ((int)Effect.Parameters[3]).ToString());
                break;
            case EventsData.RandomChoice.RandomMultiple:
                Test.AddStringItem("Resources change between " + ((int)Effect.Parameters[2]).ToString() + " and " + ((int)Effect.Parameters[3]).ToString() + " among all the resource types");
                break;
            case EventsData.RandomChoice.RandomMultipleExcept:
                Test.AddStringItem("Resources change between " + ((int)Effect.Parameters[2]).ToString() + " and " + ((int)Effect.Parameters[3]).ToString() + " among all the resource types except " + ((ShipDB.ResourceType)(int)Effect.Parameters[1]).ToString());
                break;
        }
        AddResourceIntervalTag((int)Effect.Parameters[2], (int)Effect.Parameters[3]);
    }
    
    public void OnRandomResourceInterval()
    {
        EventsData.RandomChoice choice = (EventsData.RandomChoice)(int)Effect.Parameters[0];
        ShipDB.ResourceType except = (ShipDB.ResourceType)(int)Effect.Parameters[1];
        int min = (int)Effect.Parameters[2];
        int max = (int)Effect.Parameters[3];
        switch (choice)
        {
            case EventsData.RandomChoice.All:
            case EventsData.RandomChoice.RandomMultiple:
            case EventsData.RandomChoice.RandomMultipleExcept:
                List<ShipDB.ResourceType> excepts = new List<ShipDB.ResourceType>();
                if (choice == EventsData.RandomChoice.RandomMultipleExcept)
                {
                    excepts.Add(except);
                }
                int resourceTypesCount;
                // Multi-type modes hand both bounds to GetRandomAmountResources, then record and
                // apply the returned array as in OnRandomResource.
                int[] resourcesChange = DBUtils.Instance.GetRandomAmountResources(excepts, min, max, out resourceTypesCount);
                outValues.AddRange(resourcesChange);
                gameDB.Ship.ApplyResourceChanges(resourcesChange);
                break;
            case EventsData.RandomChoice.Random1:
            case EventsData.RandomChoice.Random1Except:
                // The single-type filter uses max as the required barrel count; the chosen type
                // then gets a change from AddResource's min/max overload, and its return value is
                // recorded.
                List<ShipDB.ResourceType> affectableResourceTypes = DBUtils.Instance.GetResourcesWithMinBarrels(max);
                if (choice == EventsData.RandomChoice.Random1Except)
                {
                    affectableResourceTypes.Remove(except);
                }
                if (affectableResourceTypes.Count > 0)
                {
                    ShipDB.ResourceType resourceType = affectableResourceTypes[UnityEngine.Random.Range(0, affectableResourceTypes.Count)];
                    int actualChange = DBUtils.Instance.AddResource(resourceType, min, max);
                    AddResourceTag(resourceType, actualChange);
                }
                break;
        }
    }

	/*
	 * Generic Combat
	 */

    public void OnCombat()
    {
        // Parameters[0] is the enemy type; the first quest ID and first modifier ID from
        // ApplyEffects are passed on, with -1 when a list is empty, and nothing is recorded.
        EnemiesDB.EnemyType enemyType = (EnemiesDB.EnemyType)(int)Effect.Parameters[0];
        int questID = in_quests.Count > 0 ? in_quests.First() : -1;
        int modifierID = in_modifiers.Count > 0 ? in_modifiers.First() : -1;
        combatManager.SetNextCombat(enemyType, questID, modifierID);
    }
    
    public void OnCombatTest()
    {
        EnemiesDB.EnemyType enemyType = (EnemiesDB.EnemyType)(int)Effect.Parameters[0];
        Test.AddStringItem("Combat encounter with " + enemyType.ToString());
    }

	/*
	 * Game Over
	 */

    public void OnGameOver()
    {
        // Parameters[0] selects the game-over condition handed to the GUI manager; the effect's
        // target is ignored.
        GameOverSpecsDB.GameOverCondition goc = (GameOverSpecsDB.GameOverCondition)(int)Effect.Parameters[0];
        gameOverGuiManager.ShowGameOver(goc, 0);
    }
    
    public void OnGameOverTest()
    {
        Test.AddStringItem("Game Over");
    }

	/*
	 * Custom Combat
	 */

	public void OnCombatSpecial()
    {
        // Parameter layout: enemy actor type, victory type, victory points, enemy ship HP modifier
        // read as a float, then three rule slots.
        NewCombatActorSpec.ActorType enemy = (NewCombatActorSpec.ActorType)(int)Effect.Parameters[0];
        NewCombatOutcomeSpec.VictoryType victory = (NewCombatOutcomeSpec.VictoryType)(int)Effect.Parameters[1];
        int victoryPoints = (int)Effect.Parameters[2];
        float enemyShipHPModifier = (float)Effect.Parameters[3];
        NewCombatSpecialRuleSpec.SpecialRule s1 = (NewCombatSpecialRuleSpec.SpecialRule)(int)Effect.Parameters[4];
        NewCombatSpecialRuleSpec.SpecialRule s2 = (NewCombatSpecialRuleSpec.SpecialRule)(int)Effect.Parameters[5];
        NewCombatSpecialRuleSpec.SpecialRule s3 = (NewCombatSpecialRuleSpec.SpecialRule)(int)Effect.Parameters[6];
        // Rule slots holding NoRule are dropped, so the list holds zero to three rules in slot
        // order; NoRule, rule A, rule B gives a two-rule list of A then B.
        List<NewCombatSpecialRuleSpec.SpecialRule> tempRules = new List<NewCombatSpecialRuleSpec.SpecialRule>();
        if (s1 != NewCombatSpecialRuleSpec.SpecialRule.NoRule)
        {
            tempRules.Add(s1);
        }
        if (s2 != NewCombatSpecialRuleSpec.SpecialRule.NoRule)
        {
            tempRules.Add(s2);
        }
        if (s3 != NewCombatSpecialRuleSpec.SpecialRule.NoRule)
        {
            tempRules.Add(s3);
        }
        // Quest and modifier IDs are taken as in OnCombat: the first entry, or -1 when the list is
        // empty.
        int questID = in_quests.Count > 0 ? in_quests.First() : -1;
        int modifierID = in_modifiers.Count > 0 ? in_modifiers.First() : -1;
        combatManager.SetNextCombat(enemy, victory, victoryPoints, enemyShipHPModifier, tempRules, questID, modifierID);
    }


	public void OnCombatSpecialTest()
    {
        // Reads only the first two parameters and logs them as EnemiesDB and
        // CombatOutcomeCondition enum names.
        EnemiesDB.EnemyType enemyType = (EnemiesDB.EnemyType)(int)Effect.Parameters[0];
        CombatOutcomeCondition.VictoryType victoryCondition = (CombatOutcomeCondition.VictoryType)(int)Effect.Parameters[1];
        Test.AddStringItem("Combat Special encounter with " + enemyType.ToString() + ". Victory " + victoryCondition.ToString());
    }

	/*
	 * Fire Event
	 */

    public void OnFireEvent()
    {
        // Parameters[0] is the next event's numeric ID, passed to the manager as a string.
        int nextEvent = (int)Effect.Parameters[0];
        Manager.SetNextEventInChain(nextEvent.ToString());
    }
    
    public void OnFireEventTest()
    {
        int nextEvent = (int)Effect.Parameters[0];
        // The test variant also chains the event, so running a test outcome changes which event
        // fires next.
        Manager.SetNextEventInChain(nextEvent.ToString());
        Test.AddStringItem("Fire event " + nextEvent.ToString() + " immediately");
    }

	/*
	 * Change quest status
	 */

    public void OnChangeQuestStatus()
    {
        // Acts on the first quest in the prerequisite list; Enumerable.First throws when no active
        // quest has that ID.
        QuestsSpecsDB.QuestStatusType status = (QuestsSpecsDB.QuestStatusType)(int)Effect.Parameters[0];
        if (in_quests.Count == 0)
        {
            Debug.LogError("No quest present in prerequisites");
        }
        Quest quest = gameDB.ActiveQuests.Quests.First(q => q.ID == in_quests[0]);
        questManager.ChangeQuestStatus(quest, status);
    }
    
    public void OnChangeQuestStatusTest()
    {
        QuestsSpecsDB.QuestStatusType status = (QuestsSpecsDB.QuestStatusType)(int)Effect.Parameters[0];
        Test.AddStringItem("Change quest status to " + status.ToString());
    }
    
    public void OnChangeQuestStep()
    {
        // Same quest lookup as OnChangeQuestStatus, with Parameters[0] as the new step.
        int step = (int)Effect.Parameters[0];
        if (in_quests.Count == 0)
        {
            Debug.LogError("No quest present in prerequisites");
        }
        Quest quest = gameDB.ActiveQuests.Quests.First(q => q.ID == in_quests[0]);
        questManager.ChangeQuestStep(quest, step);
    }
    
    public void OnChangeQuestStepTest()
    {
        int step = (int)Effect.Parameters[0];
        Test.AddStringItem("Change quest step to " + step.ToString());
    }

	/*
	 * Change
	 */

    public void OnChangeAnotherQuestStatus()
    {
        // Targets a quest named by type and number instead of the event's prerequisite quests;
        // Parameters[2] is the new status, and First throws if no active quest matches both.
        QuestsSpecsDB.QuestType questType = (QuestsSpecsDB.QuestType)(int)Effect.Parameters[0];
        int questNumber = (int)Effect.Parameters[1];
        QuestsSpecsDB.QuestStatusType status = (QuestsSpecsDB.QuestStatusType)(int)Effect.Parameters[2];        
        Quest quest = gameDB.ActiveQuests.Quests.First(q => q.Type == questType && q.Number == questNumber);
        questManager.ChangeQuestStatus(quest, status);
    }
    
    public void OnChangeAnotherQuestStatusTest()
    {
        QuestsSpecsDB.QuestType questType = (QuestsSpecsDB.QuestType)(int)Effect.Parameters[0];
        int questNumber = (int)Effect.Parameters[1];
        QuestsSpecsDB.QuestStatusType status = (QuestsSpecsDB.QuestStatusType)(int)Effect.Parameters[2];
        Test.AddStringItem("Change quest " + questType.ToString() + " " + questNumber.ToString() + " status to " + status.ToString());
    }
    
    public void OnChangeAnotherQuestStep()
    {
        // Same lookup as OnChangeAnotherQuestStatus, with Parameters[2] as the step.
        QuestsSpecsDB.QuestType questType = (QuestsSpecsDB.QuestType)(int)Effect.Parameters[0];
        int questNumber = (int)Effect.Parameters[1];
        int step = (int)Effect.Parameters[2];
        Quest quest = gameDB.ActiveQuests.Quests.First(q => q.Type == questType && q.Number == questNumber);
        questManager.ChangeQuestStep(quest, step);
    }
    
    public void OnChangeAnotherQuestStepTest()
    {
        QuestsSpecsDB.QuestType questType = (QuestsSpecsDB.QuestType)(int)Effect.Parameters[0];
        int questNumber = (int)Effect.Parameters[1];
        int step = (int)Effect.Parameters[2];
        Test.AddStringItem("Change quest " + questType.ToString() + " " + questNumber.ToString() + " step to " + step.ToString());
    }

	/*
	 * Special character
	 */

    public void OnHireCharacter()
    {
        // Parameters[0] is the unique character; its ID is recorded only when HireUniqueCharacter
        // returns a member, so a null result leaves outValues empty.
        UniqueCharactersDB.CharacterID id = (UniqueCharactersDB.CharacterID)(int)Effect.Parameters[0];
        CrewMember crew = DBUtils.Instance.HireUniqueCharacter(id);
        if (crew != null)
        {
            outValues.Add(crew.ID);
        }
    }
    
    public void OnHireCharacterTest()
    {
        UniqueCharactersDB.CharacterID id = (UniqueCharactersDB.CharacterID)(int)Effect.Parameters[0];
        Test.AddStringItem(id.ToString() + " gets hired");
    }

	/*
	 * Special combat
	 */

    public void OnCombatQuest()
    {
        QuestsSpecsDB.QuestType questType = (QuestsSpecsDB.QuestType)(int)Effect.Parameters[0];
        int questNumber = (int)Effect.Parameters[1];
        int combatNumber = (int)Effect.Parameters[2];
        
        // The combat is looked up in the static quest specs by quest type, quest number and combat
        // number from Parameters[0] to [2]; First throws when no entry matches.
        QuestCombat questCombat = gameStaticDB.QuestSpecs.QuestCombats.First(c => c.QuestType == questType && c.QuestNumber == questNumber && c.CombatNumber == combatNumber);
        
		// Only the first prerequisite quest ID, or -1, goes along; quest combats receive no
		// modifier.
		int questID = in_quests.Count > 0 ? in_quests.First() : -1;
        combatManager.SetNextCombat(questCombat, questID);
    }
    
    public void OnCombatQuestTest()
    {
        QuestsSpecsDB.QuestType questType = (QuestsSpecsDB.QuestType)(int)Effect.Parameters[0];
        int questNumber = (int)Effect.Parameters[1];
        int combatNumber = (int)Effect.Parameters[2];
        Test.AddStringItem("Start combat quest " + questType.ToString() + " " + questNumber.ToString() + "." + combatNumber.ToString());
    }

	/*
	 * Special auto combat
	 */

    public void OnAutoCombat()
    {
        EnemiesDB.EnemyType enemyType = (EnemiesDB.EnemyType)(int)Effect.Parameters[0];
        // Auto combat takes only the first modifier ID, or -1, and no quest ID.
        int modifierID = in_modifiers.Count > 0 ? in_modifiers.First() : -1;
        combatManager.SetNextAutoCombat(enemyType, modifierID);
    }
    
    public void OnAutoCombatTest()
    {
        EnemiesDB.EnemyType enemyType = (EnemiesDB.EnemyType)(int)Effect.Parameters[0];
        Test.AddStringItem("Autocombat encounter with " + enemyType.ToString());
    }

	/*
	 *  Special armada rules
	 */
	
    public void OnPirateBecomePassive()
    {
        // Takes no parameters and ignores the target; which pirate is affected is decided inside
        // the pirates manager.
        piratesManager.CollidingPirateBecomesPassive();
    }
    
    public void OnPirateBecomePassiveTest()
    {
        Test.AddStringItem("Colliding Pirate Becomes Passive");
    }

	/*
	 * XP
	 */
    public void OnXP()
    {
        // Parameters[0] is the XP delta; targets are chosen as in OnHP, with -1 for the captain
        // and RandomCharacter adding the captain as a candidate, but there is no Ship case.
        int xpChange = (int)Effect.Parameters[0];

        switch (Effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
                {
                    int index = Manager.GetIndexFromEffectTarget(Effect.Target);
                    DBUtils.Instance.AddXP(index, xpChange);
                    outValues.Add(index);
                }
                break;
            case EventsData.EventTarget.AllCrew:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    DBUtils.Instance.AddXP(affected, xpChange);
                }
                break;
            case EventsData.EventTarget.AllCharacters:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    affected.Add(-1);
                    DBUtils.Instance.AddXP(affected, xpChange);
                }
                break;
            case EventsData.EventTarget.Captain:
                {
                    DBUtils.Instance.AddXP(-1, xpChange);
                    outValues.Add(-1);
                }
                break;
            case EventsData.EventTarget.Option_Actor:
                {
                    DBUtils.Instance.AddXP(currentOptionActor, xpChange);
                    outValues.Add(currentOptionActor);
                }
                break;
            case EventsData.EventTarget.RandomCrew:
            case EventsData.EventTarget.RandomCharacter:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    if (Effect.Target == EventsData.EventTarget.RandomCharacter)
                    {
                        affected.Add(-1);
                    }
                    if (affected.Count > 0)
                    {
                        int index = affected[UnityEngine.Random.Range(0, affected.Count)];
                        DBUtils.Instance.AddXP(index, xpChange);
                        outValues.Add(index);
                    }
                }
                break;
        }
    }

    public void OnXPTest()
    {
        Test.AddStringItem(((int)Effect.Parameters[0]).ToString() + " XP is added to " + Effect.Target.ToString());
        AddTestTag();
    }

	/*
	 * Set VIP status
	 */

    public void OnSetVipStatus()
    {
        // Parameters[0] is the VIP type; single targets use SetMemberVipStatus and group targets
        // use SetMembersVipStatus on the copied list, recording no index.
        CrewMember.VipType type = (CrewMember.VipType)(int)Effect.Parameters[0];
        switch (Effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
                {
                    int index = Manager.GetIndexFromEffectTarget(Effect.Target);
                    DBUtils.Instance.SetMemberVipStatus(index, type);
                    outValues.Add(index);
                }
                break;
            case EventsData.EventTarget.AllCrew:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    DBUtils.Instance.SetMembersVipStatus(affected, type);
                }
                break;
            case EventsData.EventTarget.AllCharacters:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    affected.Add(-1);
                    DBUtils.Instance.SetMembersVipStatus(affected, type);
                }
                break;
            case EventsData.EventTarget.Option_Actor:
                {
                    DBUtils.Instance.SetMemberVipStatus(currentOptionActor, type);
                    outValues.Add(currentOptionActor);
                }
                break;
            case EventsData.EventTarget.RandomCrew:
            case EventsData.EventTarget.RandomCharacter:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    if (Effect.Target == EventsData.EventTarget.RandomCharacter)
                    {
                        affected.Add(-1);
                    }
                    if (affected.Count > 0)
                    {
                        int index = affected[UnityEngine.Random.Range(0, affected.Count)];
                        DBUtils.Instance.SetMemberVipStatus(index, type);
                        outValues.Add(index);
                    }
                }
                break;
            // Captain is listed last here, but case order does not matter in a switch; -1 is
            // recorded as in the other effects.
            case EventsData.EventTarget.Captain:
                {
                    DBUtils.Instance.SetMemberVipStatus(-1, type);
                    outValues.Add(-1);
                }
                break;
        }
    }

    public void OnSetVipStatusTest()
    {
        Test.AddStringItem("Vip status " + ((CrewMember.VipType)(int)Effect.Parameters[0]).ToString() + " set to " + Effect.Target.ToString());
        AddTestTag();
    }

	/*
	 * Create trivial quest
	 */

    public void OnCreateTrivialQuest()
    {
        // Parameters[0] is the trivial quest type, and each quest created is tied to the active
        // event's ID.
        TrivialQuest.TrivialQuestType type = (TrivialQuest.TrivialQuestType)(int)Effect.Parameters[0];
        switch (Effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
                {
                    int index = Manager.GetIndexFromEffectTarget(Effect.Target);
                    CrewMember crew = gameDB.Crew.GetCrewMemberFromID(index);
                    DBUtils.Instance.CreateTrivialQuest(crew, type, Manager.ActiveEvent.ID);
                    outValues.Add(index);
                }
                break;
            case EventsData.EventTarget.Option_Actor:
                {
                    CrewMember crew = gameDB.Crew.GetCrewMemberFromID(currentOptionActor);
                    DBUtils.Instance.CreateTrivialQuest(crew, type, Manager.ActiveEvent.ID);
                    outValues.Add(currentOptionActor);
                }
                break;
            // Captain and both group targets fall back to one random hired crew member, so one
            // effect creates at most one quest and the captain never receives one; with no crew
            // nothing happens.
            case EventsData.EventTarget.Captain:
            case EventsData.EventTarget.RandomCrew:
            case EventsData.EventTarget.RandomCharacter:
            case EventsData.EventTarget.AllCrew:
            case EventsData.EventTarget.AllCharacters:
                {
                    List<int> affected = new List<int>(gameDB.HiredCrew);
                    if (affected.Count > 0)
                    {
                        int index = affected[UnityEngine.Random.Range(0, affected.Count)];
                         CrewMember crew = gameDB.Crew.GetCrewMemberFromID(index);
                        DBUtils.Instance.CreateTrivialQuest(crew, type, Manager.ActiveEvent.ID);
                        outValues.Add(index);
                    }
                }
                break;
        }
    }

    public void OnCreateTrivialQuestTest()
    {
        TrivialQuest.TrivialQuestType type = (TrivialQuest.TrivialQuestType)(int)Effect.Parameters[0];
        Test.AddStringItem("Create trivial quest of type " + type.ToString());
    }

	/*
	 * Wind strength got changed
	 */

    public void OnChangeWindStrength()
    {
        // Parameters[0] is the new wind intensity; the target is ignored and nothing is recorded
        // in outValues.
        WindsManager.Intensity newWindStrength = (WindsManager.Intensity)(int)Effect.Parameters[0];
        DBUtils.Instance.ChangeCurrentWindIntensity(newWindStrength, 3);
    }

    public void OnChangeWindStrengthTest()
    {
        WindsManager.Intensity newWindStrength = (WindsManager.Intensity)(int)Effect.Parameters[0];
        Test.AddStringItem("Wind strength changed to " + newWindStrength.ToString());
    }
}
