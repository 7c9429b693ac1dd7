/*
 * Drives what happens to quests at one status and step: each instance serves the quest type and
 * number taken from the parent QuestHandler, plus its own Status and Step, and its handler methods
 * are named by quest kind, status and phase. Init must run first; it caches the databases and
 * scene managers and registers the configured event callbacks with the simulation event manager.
 * OnStateStart, OnStateUpdate and OnStateEnd load the one quest they are given into the shared
 * in_Quests list and then fire the matching UnityEvent. Combat and event handlers instead rebuild
 * in_Quests from the matching active quests in gameDB before checking the last combat or the
 * active event. The handlers rewrite quest texts from the static quest specs, create or remove map
 * modifiers and routes, and move quests on through the parent handler or the quest manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine.Events;
using UnityEngine.UI;


public class QuestStateHandler : MonoBehaviour {
	/// <summary>
	/// Status and Step pick which active quests GetQuestsForHandler keeps; a quest must equal both
	/// exactly, so two components under the same parent can split one quest line by step.
	/// </summary>
	public QuestsSpecsDB.QuestStatusType Status;
	public int Step;
	/// <summary>
	/// Each entry is handed the simulation event manager in Init through RegisterCallback, and
	/// UnregisterEventCallbacks hands the same manager back through UnregisterCallback.
	/// </summary>
	public EventCallback[] EventCallbacks;
	/// <summary>
	/// Fired by OnStateStart, OnStateUpdate and OnStateEnd, each only after in_Quests has been
	/// replaced with the single quest passed in, so a listener that iterates in_Quests sees exactly
	/// that quest.
	/// </summary>
	public UnityEvent OnStart;
	public UnityEvent OnUpdate;
	public UnityEvent OnEnd;

	GameDB gameDB;
	GameStaticDB gameStaticDB;
	SimulationEventManager simEventManager;
	Events2Manager eventsManager;
	ShipNavigation ship;
	PiratesManager piratesManager;
	GameOverGUIManager gameOverGUIManager;
	QuestManager questManager;
	PostQuestGUIManager postQuestGuiManager;
	CutsceneManager cutsceneManager;

	/// <summary>
	/// Working set shared by every handler method: it is replaced wholesale, either by an OnState
	/// call with one quest or by GetQuestsForHandler with all matching quests, and the handlers
	/// only read and iterate it.
	/// </summary>
	List<Quest> in_Quests;
	/// <summary>
	/// Supplies QuestType and QuestNumber for the quest filter, and receives the status and step
	/// changes that the handlers decide on for their own quests.
	/// </summary>
	QuestHandler parentHandler;

	/// <summary>
	/// Must be called before any other method, since every handler dereferences the fields cached
	/// here. FindObjectOfType returns null when no such component is in the loaded scene;
	/// RegisterEventCallbacks checks for that, and some handlers test eventsManager or the
	/// modifiers manager for null.
	/// </summary>
	public void Init () {
		gameDB = Singleton<LevelManager>.Instance.gameDB;
		gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;

		simEventManager = FindObjectOfType<SimulationEventManager> ();

		// Starts empty, so a handler reached before any state call or quest lookup simply iterates
		// nothing.
		in_Quests = new List<Quest> ();

		parentHandler = gameObject.GetComponentInParents<QuestHandler> ();
		eventsManager = FindObjectOfType<Events2Manager> ();
		ship = Singleton<DBUtils>.Instance.ShipNavigation;
		piratesManager = FindObjectOfType<PiratesManager> ();
		gameOverGUIManager = FindObjectOfType<GameOverGUIManager> ();
		questManager = FindObjectOfType<QuestManager> ();
		postQuestGuiManager = FindObjectOfType<PostQuestGUIManager> ();
		cutsceneManager = FindObjectOfType<CutsceneManager> ();

		// Comes last because registration needs simEventManager, which is only assigned a few
		// lines above.
		RegisterEventCallbacks ();
	}

	void RegisterEventCallbacks () {
		// With no simulation event manager in the scene, the callbacks are left unregistered
		// instead of being handed a null manager.
		if (simEventManager == null) {
			return;
		}

		foreach (var callback in EventCallbacks) {
			callback.RegisterCallback (simEventManager);
		}
	}

	/// <summary>
	/// Same null guard as RegisterEventCallbacks; since simEventManager is only assigned in Init,
	/// each callback is handed the same manager it was registered with.
	/// </summary>
	void UnregisterEventCallbacks () {
		if (simEventManager == null) {
			return;
		}

		foreach (var callback in EventCallbacks) {
			callback.UnregisterCallback (simEventManager);
		}
	}



	/// <summary>
	/// Clearing first means listeners of OnStart see only this quest, even if a previous state call
	/// or GetQuestsForHandler left several quests in the list.
	/// </summary>
	public void OnStateStart (Quest quest) {
		in_Quests.Clear ();
		in_Quests.Add (quest);
		OnStart.Invoke ();
	}

	/// <summary>
	/// Same replace-then-invoke pattern for the update phase; Delivery_Going_Update,
	/// Shipwreck_Going_Update and the Available_Update handlers read in_Quests without refreshing
	/// it, so they depend on this call.
	/// </summary>
	public void OnStateUpdate (Quest quest) {
		in_Quests.Clear ();
		in_Quests.Add (quest);
		OnUpdate.Invoke ();
	}

	/// <summary>
	/// Same pattern for the end phase, with OnEnd as the event fired.
	/// </summary>
	public void OnStateEnd (Quest quest) {
		in_Quests.Clear ();
		in_Quests.Add (quest);
		OnEnd.Invoke ();
	}





	/// <summary>
	/// Keeps every active quest of the parent's QuestType whose Status and Step equal this
	/// component's, and whose Number equals the parent's QuestNumber unless that is -1, which
	/// accepts any number. E.g. with type Story, QuestNumber 9, Status Going and Step 0, only story
	/// quest 9 at step 0 survives; with QuestNumber -1 every going story quest at step 0 would.
	/// </summary>
	void GetQuestsForHandler () {
		in_Quests = gameDB.ActiveQuests.Quests.Where (q => q.Type == parentHandler.QuestType && (parentHandler.QuestNumber == -1 || q.Number == parentHandler.QuestNumber) && q.Status == Status && q.Step == Step).ToList ();
	}





	/// <summary>
	/// Sets up each going creature quest; a creature whose ID equals the quest's IDRef must exist,
	/// as First throws otherwise. An IDModifier of -1 is also what the success and fail handlers
	/// reset to, so a creature whose tracking was removed gets a new modifier here.
	/// </summary>
	public void LegendaryCreature_Going_Start () {
		foreach (var curQuest in in_Quests) {
			var creature = gameDB.Modifiers.LegendaryCreature.Creatures.First (c => c.ID == curQuest.IDRef);

			//Make sure we've got a modifier to track this thing
			if (creature.IDModifier == -1) {
				Singleton<DBUtils>.Instance.CreateLegendaryCreatureModifier (creature);
			}

			//Update quest strings with creature name
			var title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.LegendaryCreature).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			// Formatting only when the template reports placeholders leaves a literal title
			// untouched; otherwise the creature name fills {0}.
			if (title.GetParameterCount () > 0) {
				title = string.Format (title, creature.Name);
			}
			curQuest.Title = title;

			// The description follows the same rule as the title, again with the creature name as
			// {0}.
			var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.LegendaryCreature).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
			if (desc.GetParameterCount () > 0) {
				desc = string.Format (desc, creature.Name);
			}
			curQuest.Description = desc;
		}
	}

	/// <summary>
	/// Refreshes in_Quests from the database first, because this runs after a combat rather than
	/// after an OnState call. Any combat that is not against a legendary creature, or not a win,
	/// returns before a quest is touched.
	/// </summary>
	public void LegendaryCreature_Going_OnCombatFinished () {
		GetQuestsForHandler ();

		var combat = gameDB.CombatHistory.GetLastCombat ();

		if (combat.Type != CombatItem.CombatType.LegendaryCreature || combat.Outcome2 != NewCombatManager.CombatResult.Win) {
			return;
		}

		foreach (var curQuest in in_Quests) {
			var creature = gameDB.Modifiers.LegendaryCreature.Creatures.First (c => c.ID == curQuest.IDRef);

			// The combat carries the modifier it was fought at; comparing it with the creature's
			// IDModifier ties the win to the right quest when several creature quests are going at
			// once.
			if (combat.IDModifier == creature.IDModifier) {
				parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Success);
			}
		}
	}

	/// <summary>
	/// Picks the description variant by level, then drops the creature's tracking modifier.
	/// FirstOrDefault means a quest whose creature record is gone is skipped without error.
	/// </summary>
	public void LegendaryCreature_Success_Start () {
		foreach (var curQuest in in_Quests) {
			var creature = gameDB.Modifiers.LegendaryCreature.Creatures.FirstOrDefault (c => c.ID == curQuest.IDRef);

			if (creature != null) {
				var city = gameStaticDB.Cities.First (c => c.City == curQuest.City);
				// Outside the harbor the text stays Completed; in the harbor it becomes Rewarded
				// when the quest ID is in RewardedQuests and NotRewarded otherwise. E.g. quest 12
				// in the harbor with 12 in RewardedQuests takes the Rewarded description.
				var acceptType = QuestsSpecsDB.QuestAcceptType.Completed;
				if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Harbor) {
					if (gameDB.ActiveQuests.RewardedQuests.Contains (curQuest.ID)) {
						acceptType = QuestsSpecsDB.QuestAcceptType.Rewarded;
					} else {
						acceptType = QuestsSpecsDB.QuestAcceptType.NotRewarded;
					}
				}

				var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.LegendaryCreature).Strings.First (s => s.AcceptType == acceptType && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
				// Only the Completed text is formatted, with the creature name as {0} and the
				// quest's city name as {1}; the two harbor variants are used as written.
				if (acceptType == QuestsSpecsDB.QuestAcceptType.Completed) {
					desc = string.Format (desc, creature.Name, city.Name);
				}
				curQuest.Description = desc;

				// The modifier record is removed from gameDB in every level; only the destruction
				// of its scene object depends on the level.
				var modifier = gameDB.Modifiers.Modifiers.FirstOrDefault (m => m.ID == creature.IDModifier);
				if (modifier != null) {
					//Only destroy modifier object if we're in the navigation level, otherwise we'll break the game.
					if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation) {
						Singleton<DBUtils>.Instance.ModifiersManager.DestroyModifierObject (modifier.ID);
					}

					gameDB.Modifiers.Modifiers.Remove (modifier);
					// Resetting to -1 means a later start of this state finds no modifier and
					// skips this block instead of removing twice.
					creature.IDModifier = -1;
				}
			}
		}
	}

	/// <summary>
	/// Same modifier teardown as the success handler, but the Abandoned description is applied to
	/// every quest, even when its creature record no longer exists.
	/// </summary>
	public void LegendaryCreature_Fail_Start () {
		foreach (var curQuest in in_Quests) {
			var creature = gameDB.Modifiers.LegendaryCreature.Creatures.FirstOrDefault (c => c.ID == curQuest.IDRef);

			if (creature != null) {
				var modifier = gameDB.Modifiers.Modifiers.FirstOrDefault (m => m.ID == creature.IDModifier);

				if (modifier != null) {
					//Only destroy modifier object if we're in the navigation level, otherwise we'll break the game.
					if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation) {
						Singleton<DBUtils>.Instance.ModifiersManager.DestroyModifierObject (modifier.ID);
					}

					gameDB.Modifiers.Modifiers.Remove (modifier);
					creature.IDModifier = -1;
				}
			}

			var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.LegendaryCreature).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Abandoned && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
			curQuest.Description = desc;
		}
	}

	/// <summary>
	/// Applies the Rewarded description unformatted to each quest in this state; nothing else
	/// changes.
	/// </summary>
	public void LegendaryCreature_Completed_Start () {
		foreach (var curQuest in in_Quests) {
			var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.LegendaryCreature).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Rewarded && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
			curQuest.Description = desc;
		}
	}



	/// <summary>
	/// On first start hides a wreck at a random sea cell along the route between the quest's city
	/// and the wreck's destination; every start then refreshes the texts and, in navigation, claims
	/// a free route display for the quest.
	/// </summary>
	public void Shipwreck_Going_Start () {
		foreach (var curQuest in in_Quests) {
			var shipwreck = gameDB.Modifiers.Shipwrecks.Shipwrecks.First (c => c.ID == curQuest.IDRef);

			//Go through a number of steps in order to create the shipwreck modifier, if it doesn't exist.
			if (shipwreck.IDModifier == -1) {
				//Get the cells the ship would travel through, and randomly select a sea cell.
				var cities = FindObjectsOfType<CityComponent> ();
				// Both cities need a CityComponent in the loaded scene, because First throws when
				// no component matches.
				var startPos = cities.First (c => c.City == curQuest.City).transform.position;
				var destinationPos = cities.First (c => c.City == shipwreck.Destination).transform.position;
				// The path is kept on the shipwreck below, so later starts and the route display
				// reuse it without planning again.
				var path = questManager.Pathfinding.GetPath (startPos, curQuest.City, 0, destinationPos, shipwreck.Destination, 0);

				var cells = new List<GridCell> ();
				// Each pair of consecutive path points is one segment: a path of 4 points gives 3
				// segments, and the grid cells crossed by each are gathered.
				for (var i = 0; i < path.Count - 1; ++i) {
					cells.AddRange (Singleton<DBUtils>.Instance.GraphData.Grid.GetCellsCrossingLine (path [i], path [i + 1]));
				}
				// Distinct drops cells gathered twice where segments meet, and the type filter
				// keeps only sea cells, so the random pick below chooses among distinct sea cells.
				cells = cells.Where (c => c.CellType == GridCell.GridCellType.Sea).Distinct ().ToList ();
				var cell = cells.GetRandomListElement ();

				//Create the modifier and assign it to the shipwreck
				var modifier = Singleton<DBUtils>.Instance.CreateShipwreckModifier (cell);
				modifier.Visible = false; //We don't want this to show up until the player has been informed of it.
				// A real modifier ID replaces -1, so the check above skips creation on every later
				// start of this quest.
				shipwreck.IDModifier = modifier.ID;
				shipwreck.Path = path;
			}

			// Origin and destination cities are looked up for the text placeholders below.
			var city1 = gameStaticDB.Cities.First (c => c.City == curQuest.City);
			var city2 = gameStaticDB.Cities.First (c => c.City == shipwreck.Destination);

			var title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Shipwreck).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			if (title.GetParameterCount () > 0) {
				title = string.Format (title, shipwreck.Name);
			}
			curQuest.Title = title;

			var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Shipwreck).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
			if (desc.GetParameterCount () > 0) {
				// Description placeholders are the wreck name as {0}, the origin city as {1} and
				// the destination city as {2}.
				desc = string.Format (desc, shipwreck.Name, city1.Name, city2.Name);
			}
			curQuest.Description = desc;

			//Add shipwreck routes
			if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation) {
				// Takes the first route component that reports itself available; First throws if
				// none does.
				var route = FindObjectsOfType<ShipwreckRouteComponent> ().First (r => r.IsAvailable ());
				route.SetBaseRouteSprites (Singleton<JournalGUISingleton>.Instance.ShipwreckRoute, Singleton<JournalGUISingleton>.Instance.ShipwreckRouteHighlight);
				// The quest ID is passed as the route's owner; Shipwreck_Going_Update later finds
				// the route by matching OwnerID against the quest ID.
				route.SetRoute (shipwreck.Path, curQuest.ID, ShipwreckRouteComponent.NonShipRouteType.Shipwreck);
			}
		}
	}

	//This is to make sure the shipwreck doesn't stick around when the player has finished with all the 
	//route discovery.
	public void Shipwreck_Going_Update () {
		// Without a modifiers manager in the scene the whole update does nothing.
		if (Singleton<DBUtils>.Instance.ModifiersManager != null) {
			// Only shipwreck modifiers the ship is currently on are candidates for the reveal.
			var mods = Singleton<DBUtils>.Instance.ModifiersManager.GetModifiersOnShip ().Where (m => m.Type == ModifierInfo.ModifierType.Shipwreck).ToList ();

			foreach (var curQuest in in_Quests) {
				var shipwreck = gameDB.Modifiers.Shipwrecks.Shipwrecks.First (c => c.ID == curQuest.IDRef);
				var mod = mods.FirstOrDefault (m => m.ID == shipwreck.IDModifier);
				// The Visible test makes the reveal happen once: afterwards the modifier is
				// visible and later updates skip this branch.
				if (mod != null && !mod.Visible) {
					mod.Visible = true;
					//Also allow the shipwreck route to be revealed...
					var route = FindObjectsOfType<ShipwreckRouteComponent> ().First (r => r.OwnerID == curQuest.ID);
					route.ResetRoute();

					simEventManager.Fire (16); //Make map icons update.
				}
			}
		}
	}

	/// <summary>
	/// Only a going shipwreck quest whose wreck modifier is among those under the ship succeeds,
	/// and only while the active event has the Shipwreck subcategory.
	/// </summary>
	public void Shipwreck_Going_OnEventHappened () {
		//Only affect the shipwreck that we're on, and only check it if we're on the ship.
		if (eventsManager != null && eventsManager.ActiveEvent.SubCategory == EventSubCategory.SubCategoryType.Shipwreck) {
			GetQuestsForHandler (); //Update event strings

			// Same on-ship filter as Shipwreck_Going_Update, used here to decide success instead
			// of visibility.
			var mods = Singleton<DBUtils>.Instance.ModifiersManager.GetModifiersOnShip ().Where (m => m.Type == ModifierInfo.ModifierType.Shipwreck).ToList ();

			foreach (var curQuest in in_Quests) {
				var shipwreck = gameDB.Modifiers.Shipwrecks.Shipwrecks.First (c => c.ID == curQuest.IDRef);
				var mod = mods.FirstOrDefault (m => m.ID == shipwreck.IDModifier);

				if (mod != null) {
					parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Success);
				}
			}
		}
	}

	/// <summary>
	/// Removes the wreck's map marker and picks the description variant by level; quests whose
	/// shipwreck record is gone are skipped.
	/// </summary>
	public void Shipwreck_Success_Start () {
		foreach (var curQuest in in_Quests) {
			var shipwreck = gameDB.Modifiers.Shipwrecks.Shipwrecks.FirstOrDefault (c => c.ID == curQuest.IDRef);

			if (shipwreck != null) {
				if (shipwreck.IDModifier != -1) {
					//If we're not in the navigation state, then don't destroy the modifier object.
					//It won't be instantiated; trying to destroy it causes null pointer errors.
					var mod = gameDB.Modifiers.Modifiers.FirstOrDefault (m => m.ID == shipwreck.IDModifier);
					if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation) {
						Singleton<DBUtils>.Instance.ModifiersManager.DestroyModifierObject (mod.ID);
					}
					// The modifier leaves gameDB in every level; only the scene object's
					// destruction depends on the level.
					gameDB.Modifiers.Modifiers.Remove (mod);
				}

				// The quest stays linked to its wreck, so a later start (in the harbor, or once
				// completed) still finds it; with no marker left, a second run removes nothing.
				shipwreck.IDModifier = -1;

				var city = gameStaticDB.Cities.First (c => c.City == curQuest.City);
				// Same choice as the creature handler: Completed outside the harbor, and in the
				// harbor Rewarded or NotRewarded by membership of the quest ID in RewardedQuests.
				var acceptType = QuestsSpecsDB.QuestAcceptType.Completed;
				if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Harbor) {
					if (gameDB.ActiveQuests.RewardedQuests.Contains (curQuest.ID)) {
						acceptType = QuestsSpecsDB.QuestAcceptType.Rewarded;
					} else {
						acceptType = QuestsSpecsDB.QuestAcceptType.NotRewarded;
					}
				}

				var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Shipwreck).Strings.First (s => s.AcceptType == acceptType && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
				// Completed gets the wreck name as {0} and the quest's city as {1}; Rewarded and
				// NotRewarded get only the wreck name.
				if (acceptType == QuestsSpecsDB.QuestAcceptType.Completed) {
					desc = string.Format (desc, shipwreck.Name, city.Name);
				} else {
					desc = string.Format (desc, shipwreck.Name);
				}
				curQuest.Description = desc;
			}
		}
	}

	/// <summary>
	/// Only replaces the description with the Abandoned text; the wreck's modifier and route are
	/// left as they are.
	/// </summary>
	public void Shipwreck_Fail_Start () {
		//No checks about OwnerID is valid here - we can't turn back the clock, the player's already moved away.
		foreach (var curQuest in in_Quests) {
			var shipwreck = gameDB.Modifiers.Shipwrecks.Shipwrecks.FirstOrDefault (c => c.ID == curQuest.IDRef);

			if (shipwreck != null) {
				var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Shipwreck).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Abandoned && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
				curQuest.Description = desc;
			}
		}
	}

	/// <summary>
	/// Applies the Rewarded description with the wreck name as {0}, formatted without checking for
	/// placeholders.
	/// </summary>
	public void Shipwreck_Completed_Start () {
		foreach (var curQuest in in_Quests) {
			var shipwreck = gameDB.Modifiers.Shipwrecks.Shipwrecks.FirstOrDefault (c => c.ID == curQuest.IDRef);

			if (shipwreck != null) {
				var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Shipwreck).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Rewarded && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
				desc = string.Format (desc, shipwreck.Name);
				curQuest.Description = desc;
			}
		}
	}



	/// <summary>
	/// Plans the delivery route when none is stored yet, refreshes the texts, and in navigation
	/// shows the route with the delivery sprites.
	/// </summary>
	public void Delivery_Going_Start () {
		foreach (var curQuest in in_Quests) {
			var delivery = gameDB.ActiveQuests.Deliveries.First (d => d.ID == curQuest.IDRef);

			// An empty RouteX list counts as no route yet; a path is then planned from the quest's
			// city to the destination and stored as the delivery's Route.
			if (delivery.RouteX.Count == 0) {
				//Create the route
				var cities = FindObjectsOfType<CityComponent> ();
				var startPos = cities.First (c => c.City == curQuest.City).transform.position;
				var destinationPos = cities.First (c => c.City == delivery.Destination).transform.position;
				var path = questManager.Pathfinding.GetPath (startPos, curQuest.City, 0, destinationPos, delivery.Destination, 0);

				delivery.Route = path;
			}

			var city1 = gameStaticDB.Cities.First (c => c.City == curQuest.City);
			var city2 = gameStaticDB.Cities.First (c => c.City == delivery.Destination);

			var title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Delivery).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			if (title.GetParameterCount () > 0) {
				// The title takes the destination name as {0}; the description below takes the
				// origin as {0} and the destination as {1}.
				title = string.Format (title, city2.Name);
			}
			curQuest.Title = title;

			var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Delivery).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
			if (desc.GetParameterCount () > 0) {
				desc = string.Format (desc, city1.Name, city2.Name);
			}
			curQuest.Description = desc;

			//Add shipwreck routes
			if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation) {
				// Uses the same route component type as the shipwreck quests, told apart by the
				// delivery sprites and the Delivery route type.
				var route = FindObjectsOfType<ShipwreckRouteComponent> ().First (r => r.IsAvailable ());
				route.SetBaseRouteSprites (Singleton<JournalGUISingleton>.Instance.DeliveryRoute, Singleton<JournalGUISingleton>.Instance.DeliveryRouteHighlight);
				route.SetRoute (delivery.Route, curQuest.ID, ShipwreckRouteComponent.NonShipRouteType.Delivery);
			}
		}
	}

	/// <summary>
	/// Succeeds every going delivery whose destination is the city the ship is in; a null
	/// CurrentCity never matches.
	/// </summary>
	public void Delivery_Going_Update () {
		foreach (var curQuest in in_Quests) {
			var delivery = gameDB.ActiveQuests.Deliveries.First (d => d.ID == curQuest.IDRef);
			if (ship.CurrentCity != null && ship.CurrentCity.City == delivery.Destination) {
				parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Success);
			}
		}
	}

	/// <summary>
	/// Sets the title and description by level, then, only once per delivery, takes the cargo off
	/// the ship and frees its route.
	/// </summary>
	public void Delivery_Success_Start () {
		foreach (var curQuest in in_Quests) {
			var delivery = gameDB.ActiveQuests.Deliveries.First (d => d.ID == curQuest.IDRef);
			var city1 = gameStaticDB.Cities.First (c => c.City == curQuest.City);
			var city2 = gameStaticDB.Cities.First (c => c.City == delivery.Destination);

			// Same level rule as the other success handlers: Completed outside the harbor,
			// Rewarded or NotRewarded inside it by RewardedQuests membership.
			var acceptType = QuestsSpecsDB.QuestAcceptType.Completed;
			if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Harbor) {
				if (gameDB.ActiveQuests.RewardedQuests.Contains (curQuest.ID)) {
					acceptType = QuestsSpecsDB.QuestAcceptType.Rewarded;
				} else {
					acceptType = QuestsSpecsDB.QuestAcceptType.NotRewarded;
				}
			}

			var title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Delivery).Strings.First (s => s.AcceptType == acceptType && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			if (title.GetParameterCount () > 0) {
				title = string.Format (title, city2.Name);
			}
			curQuest.Title = title;

			var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Delivery).Strings.First (s => s.AcceptType == acceptType && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
			// Completed gets origin then destination; Rewarded and NotRewarded get only the origin
			// city as {0}.
			if (acceptType == QuestsSpecsDB.QuestAcceptType.Completed) {
				desc = string.Format (desc, city1.Name, city2.Name);
			} else {
				desc = string.Format (desc, city1.Name);
			}
			curQuest.Description = desc;

			// Redeemed guards the cargo deduction: with ship Delivery at 10 and Amount 3 the first
			// run leaves 7 and marks the delivery redeemed, so any later start leaves it at 7.
			if (!delivery.Redeemed) {
				gameDB.Ship.Delivery -= delivery.Amount;

				//Remove the shipwreck route
				var route = FindObjectsOfType<ShipwreckRouteComponent> ().First (r => r.OwnerID == curQuest.ID);
				route.ResetRoute ();		

				delivery.Redeemed = true;
			}
		}
	}

	/// <summary>
	/// Abandoning also takes the cargo off once, guarded by the same Redeemed flag, but leaves the
	/// route alone; the title gets the destination as {0} and the description is used as written.
	/// </summary>
	public void Delivery_Fail_Start () {
		foreach (var curQuest in in_Quests) {
			var delivery = gameDB.ActiveQuests.Deliveries.First (d => d.ID == curQuest.IDRef);
			var city2 = gameStaticDB.Cities.First (c => c.City == delivery.Destination);

			var title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Delivery).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Abandoned && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			if (title.GetParameterCount () > 0) {
				title = string.Format (title, city2.Name);
			}
			curQuest.Title = title;

			var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Delivery).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Abandoned && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
			curQuest.Description = desc;

			if (!delivery.Redeemed) {
				gameDB.Ship.Delivery -= delivery.Amount;
				delivery.Redeemed = true;
			}
		}
	}

	/// <summary>
	/// FirstOrDefault skips quests whose delivery record is gone; both texts take the destination
	/// name as {0} without a placeholder check.
	/// </summary>
	public void Delivery_Completed_Start () {
		foreach (var curQuest in in_Quests) {
			var delivery = gameDB.ActiveQuests.Deliveries.FirstOrDefault (d => d.ID == curQuest.IDRef);

			if (delivery != null) {
				var city2 = gameStaticDB.Cities.First (c => c.City == delivery.Destination);

				var title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Delivery).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Rewarded && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
				title = string.Format (title, city2.Name);
				curQuest.Title = title;

				var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Delivery).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Rewarded && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
				desc = string.Format (desc, city2.Name);
				curQuest.Description = desc;
			}
		}
	}



	/// <summary>
	/// Sets the going texts for each whaling area quest. The discovery's IDRef means different
	/// things by kind: a real area is matched on NewsAppearanceOrder in WhalesInAreas, a false one
	/// on ID in NonWhalingAreas.
	/// </summary>
	public void WhalingArea_Going_Start () {
		foreach (var curQuest in in_Quests) {
			var curDiscovery = gameDB.ActiveQuests.WhalingAreas.First (a => a.ID == curQuest.IDRef);
			WhalingAreaSpec area;
			if (curDiscovery.RealWhalingArea) {
				area = gameDB.Modifiers.WhalesInAreas.First (a => a.NewsAppearanceOrder == curDiscovery.IDRef);
			} else {
				area = gameDB.Modifiers.NonWhalingAreas.First (a => a.ID == curDiscovery.IDRef);
			}

			var title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.WhalingArea).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Title = title;

			//Only update the spotted whaling area name here! It gets spoiled otherwise. Don't
			//overwrite description when one is found!
			var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.WhalingArea).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
			if (desc.GetParameterCount () > 0) {
				// The area's NewsPostfix fills {0}.
				desc = string.Format (desc, area.NewsPostfix);
			}
			curQuest.Description = desc;
		}
	}

	//Watching the whale spotting event series as well in case the whaling area namers get mixed up.
	public void WhalingArea_Going_OnEventHappened () {
		//Only affect the whaling area that we're on, and only check it if we're on the ship.
		if (eventsManager != null) {
			// Only whaling area and whale events count; any other event, or no events manager,
			// leaves the quests going.
			if (eventsManager.ActiveEvent.SubCategory == EventSubCategory.SubCategoryType.WhalingArea ||
				eventsManager.ActiveEvent.SubCategory == EventSubCategory.SubCategoryType.Whale) {
				GetQuestsForHandler (); //Update event strings

				// Only quests in this on-ship list are acted on, so whaling quests elsewhere stay
				// going.
				var quests = Singleton<DBUtils>.Instance.GetQuestsOnShip ();

				foreach (var curQuest in in_Quests) {
					if (quests.Contains (curQuest)) {
						var curDiscovery = gameDB.ActiveQuests.WhalingAreas.First (a => a.ID == curQuest.IDRef);

						//Only reveal it if it's a real area.
						if (curDiscovery.RealWhalingArea) {
							var curArea = gameDB.Modifiers.WhalesInAreas.First (a => a.NewsAppearanceOrder == curDiscovery.IDRef);
							// A real area must have a modifier with a matching ID, as First throws
							// otherwise.
							var mod = gameDB.Modifiers.Modifiers.First (m => m.ID == curArea.IDModifier);
							mod.Visible = true;		
							curArea.UsedInAQuest = false;  //Allow the whaling area to be spotted later.
						}
						// Success follows for false areas too; for them nothing is made visible.
						parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Success);
					}
				}
			}
		}
	}

	/// <summary>
	/// Resolves the area the same way as WhalingArea_Going_Start, then picks the text variant by
	/// level and by whether the area is real.
	/// </summary>
	public void WhalingArea_Success_Start () {
		foreach (var curQuest in in_Quests) {
			var curDiscovery = gameDB.ActiveQuests.WhalingAreas.First (a => a.ID == curQuest.IDRef);
			WhalingAreaSpec area;
			if (curDiscovery.RealWhalingArea) {
				area = gameDB.Modifiers.WhalesInAreas.First (a => a.NewsAppearanceOrder == curDiscovery.IDRef);
			} else {
				area = gameDB.Modifiers.NonWhalingAreas.First (a => a.ID == curDiscovery.IDRef);
			}
				
			// In navigation a real area keeps Completed and a false one takes
			// CompletedAlternative. Unlike the other success handlers, every level other than
			// navigation, not only the harbor, takes the Rewarded or NotRewarded branch by
			// RewardedQuests membership.
			var acceptType = QuestsSpecsDB.QuestAcceptType.Completed;
			if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation) {
				if (!curDiscovery.RealWhalingArea) {
					acceptType = QuestsSpecsDB.QuestAcceptType.CompletedAlternative;
				}
			} else {
				if (gameDB.ActiveQuests.RewardedQuests.Contains (curQuest.ID)) {
					acceptType = QuestsSpecsDB.QuestAcceptType.Rewarded;
				} else {
					acceptType = QuestsSpecsDB.QuestAcceptType.NotRewarded;
				}
			}

			//QuestAcceptType.Completed simply means that the player's completed the core part of the quest.
			var city = gameStaticDB.Cities.First (c => c.City == curQuest.City);
			var title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.WhalingArea).Strings.First (s => s.AcceptType == acceptType && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Title = title;
			var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.WhalingArea).Strings.First (s => s.AcceptType == acceptType && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
			// Both completed variants get the area postfix as {0} and the quest's city as {1}; the
			// reward variants get only the postfix. The cases cover all four values the choice
			// above can produce.
			switch (acceptType) {
			case QuestsSpecsDB.QuestAcceptType.Completed:
			case QuestsSpecsDB.QuestAcceptType.CompletedAlternative:
				desc = string.Format (desc, area.NewsPostfix, city.Name);
				break;
			case QuestsSpecsDB.QuestAcceptType.NotRewarded:
			case QuestsSpecsDB.QuestAcceptType.Rewarded:
				desc = string.Format (desc, area.NewsPostfix);
				break;
			}
			curQuest.Description = desc;
		}
	}

	/// <summary>
	/// Sets the Abandoned title and description, both used as written.
	/// </summary>
	public void WhalingArea_Fail_Start () {
		//No checks about OwnerID is valid here - doesn't matter.
		foreach (var curQuest in in_Quests) {
			var title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.WhalingArea).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Abandoned && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Title = title;

			var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.WhalingArea).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Abandoned && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
			curQuest.Description = desc;
		}
	}

	/// <summary>
	/// Sets the Rewarded title and description, both used as written.
	/// </summary>
	public void WhalingArea_Completed_Start () {
		//No checks about OwnerID is valid here - doesn't matter.
		foreach (var curQuest in in_Quests) {
			var title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.WhalingArea).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Rewarded && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Title = title;

			var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.WhalingArea).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Rewarded && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
			curQuest.Description = desc;
		}
	}



	//Trivial

	public void Trivial_Going_Start () {
		// Both texts take the name returned by GetVipName as {0}, but only when the template
		// reports placeholders.
		foreach (var curQuest in in_Quests) {
			var title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Trivial).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			if (title.GetParameterCount () > 0) {
				title = string.Format (title, Singleton<DBUtils>.Instance.GetVipName ());
			}
			curQuest.Title = title;

			var desc = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Trivial).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
			if (desc.GetParameterCount () > 0) {
				desc = string.Format (desc, Singleton<DBUtils>.Instance.GetVipName ());
			}
			curQuest.Description = desc;
		}
	}

	public void Trivial_Completed_Start () {
		// No text changes here; each quest in this state is handed to the quest manager for
		// removal.
		foreach (var curQuest in in_Quests) {
			//Just need to kill the quest here and nothing else.
			questManager.RemoveQuest (curQuest);
		}
	}



	//Main Quests

	public void Main0_Going_Start () {
		// Story quest 0 only receives its NotCompleted title and description; the other main quest
		// start handlers use the same lookup by Story type and Number.
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 0).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 0).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	public void Main1_Going_Start () {
		// Creates the quest's wreck between two fixed cities the first time, then shows its route
		// in navigation and sets the story 1 texts.
		foreach (var curQuest in in_Quests) {

			//Create the Shipwreck
			var shipwreck = gameDB.Modifiers.Shipwrecks.Shipwrecks.FirstOrDefault (c => c.ID == curQuest.IDRef);
			// A quest whose IDRef matches no shipwreck is on its first start, so the wreck is
			// added with fixed cities and the name configured in the quest specs.
			if (shipwreck == null) {
				shipwreck = Singleton<DBUtils>.Instance.AddQuestShipwreck (CityDB.CityID.Nantucket, CityDB.CityID.Honolulu, gameStaticDB.QuestSpecs.RachelShipwreckName);

				//Get the cells the ship would travel through, and randomly select a sea cell.
				var cities = FindObjectsOfType<CityComponent> ();
				var startPos = cities.First (c => c.City == CityDB.CityID.Nantucket).transform.position;
				var destinationPos = cities.First (c => c.City == CityDB.CityID.Honolulu).transform.position;
				// The route is planned between the same two fixed cities, so it runs along the
				// wreck's own trip.
				var path = questManager.Pathfinding.GetPath (startPos, CityDB.CityID.Nantucket, 0, destinationPos, CityDB.CityID.Honolulu, 0);

				var cells = new List<GridCell> ();
				// One segment per pair of consecutive points; cells are then de-duplicated and
				// filtered to sea as in Shipwreck_Going_Start.
				for (var i = 0; i < path.Count - 1; ++i) {
					cells.AddRange (Singleton<DBUtils>.Instance.GraphData.Grid.GetCellsCrossingLine (path [i], path [i + 1]));
				}
				cells = cells.Where (c => c.CellType == GridCell.GridCellType.Sea).Distinct ().ToList ();
				var cell = cells.GetRandomListElement ();

				//Create the modifier and assign it to the shipwreck
				var modifier = Singleton<DBUtils>.Instance.CreateQuestShipwreckModifier (cell);
				modifier.Visible = false; //We don't want this to show up until the player has been informed of it.
				shipwreck.IDModifier = modifier.ID;
				// Pointing IDRef at the new wreck lets the FirstOrDefault above find it on every
				// later start, so it is created only once per quest.
				curQuest.IDRef = shipwreck.ID;
				shipwreck.Path = path;
			}

			if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation) {
				var route = FindObjectsOfType<ShipwreckRouteComponent> ().First (r => r.IsAvailable ());
				route.SetBaseRouteSprites (Singleton<JournalGUISingleton>.Instance.ShipwreckRoute, Singleton<JournalGUISingleton>.Instance.ShipwreckRouteHighlight);
				// The route is marked as a main quest route and owned by this quest's ID, which
				// Main1_Going_Update matches against OwnerID.
				route.SetRoute (shipwreck.Path, curQuest.ID, ShipwreckRouteComponent.NonShipRouteType.MainQuest);
			}

			//Set the strings
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 1).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 1).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	//Unfortunately there can be some funkiness with be found before we arrive in Honolulu unless we do this.
	public void Main1_Going_Update () {
		// Same one-time reveal as Shipwreck_Going_Update, but for modifiers of the QuestShipwreck
		// type; with no modifiers manager nothing happens.
		if (Singleton<DBUtils>.Instance.ModifiersManager != null) {
			var mods = Singleton<DBUtils>.Instance.ModifiersManager.GetModifiersOnShip ().Where (m => m.Type == ModifierInfo.ModifierType.QuestShipwreck).ToList ();

			foreach (var curQuest in in_Quests) {
				var shipwreck = gameDB.Modifiers.Shipwrecks.Shipwrecks.First (c => c.ID == curQuest.IDRef);
				var mod = mods.FirstOrDefault (m => m.ID == shipwreck.IDModifier);
				if (mod != null && !mod.Visible) {
					mod.Visible = true;
					//Also allow the shipwreck route to be revealed...
					var route = FindObjectsOfType<ShipwreckRouteComponent> ().First (r => r.OwnerID == curQuest.ID);
					route.ResetRoute ();

					simEventManager.Fire (16); //Make map icons update.
				}
			}
		}
	}

	/// <summary>
	/// Only a win or an escape matters, and each is acted on only for the quest whose ID the combat
	/// recorded; any other result returns at once.
	/// </summary>
	public void Main1_Going_OnCombatFinished () {
		GetQuestsForHandler (); //Update combat strings

		var combat = gameDB.CombatHistory.GetLastCombat ();

		if (combat.Outcome2 != NewCombatManager.CombatResult.Win && combat.Outcome2 != NewCombatManager.CombatResult.Escape) {
			return;
		}

		//Only affect the quest that we're on
		foreach (var curQuest in in_Quests) {
			if (combat.IDQuest == curQuest.ID) {
				if (combat.Outcome2 == NewCombatManager.CombatResult.Escape) {
					//Rachel has the initiative, and we wouldn't get a battle here in a normal game without the player going to
					//sea to save her as she's in the middle of her log at the time.
					gameOverGUIManager.ShowGameOver (GameOverSpecsDB.GameOverCondition.KilledBySharks, 0);
				} else {
					// A win moves the quest to step 1 rather than ending it.
					parentHandler.ChangeQuestStep (curQuest, 1);
				}
			}
		}
	}

	/// <summary>
	/// Tears the wreck down completely: the modifier, with its scene object only in navigation,
	/// then the shipwreck record, then sets story cutscene 1, the post-quest screen and the reward
	/// unlock.
	/// </summary>
	public void Main1_Completed_Start () {
		foreach (var curQuest in in_Quests) {
			var shipwreck = gameDB.Modifiers.Shipwrecks.Shipwrecks.First (c => c.ID == curQuest.IDRef);
			var mod = gameDB.Modifiers.Modifiers.FirstOrDefault (m => m.ID == shipwreck.IDModifier);

			if (mod != null) {
				//Only destroy modifier object if we're in the navigation level, otherwise we'll break the game.
				if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation) {
					Singleton<DBUtils>.Instance.ModifiersManager.DestroyModifierObject (mod.ID);
				}
				gameDB.Modifiers.Modifiers.Remove (mod);
			}

			// Removed only after IDModifier was read above; the First lookup at the start of the
			// loop needs the wreck to still be present.
			gameDB.Modifiers.Shipwrecks.Shipwrecks.Remove (shipwreck);

			cutsceneManager.SetNextCutscene (QuestsSpecsDB.QuestType.Story, 1);
			postQuestGuiManager.SetQuestsAndObject (QuestsSpecsDB.QuestType.Story, 1, ObjectsDB.ObjectType.RachelBlueprint);
			Singleton<DBUtils>.Instance.UnlockObject (ObjectsDB.ObjectType.RachelBlueprint);
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of story quest 2.
	/// </summary>
	public void Main2_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 2).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 2).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Only a win counts, and the quest whose ID the combat carries moves to step 1 instead of
	/// completing.
	/// </summary>
	public void Main2_Going_OnCombatFinished () {
		GetQuestsForHandler ();

		var combat = gameDB.CombatHistory.GetLastCombat ();

		if (combat.Outcome2 != NewCombatManager.CombatResult.Win) {
			return;
		}

		//Only affect the quest that we're on
		foreach (var curQuest in in_Quests) {
			if (combat.IDQuest == curQuest.ID) {
				parentHandler.ChangeQuestStep (curQuest, 1);
			}
		}
	}

	/// <summary>
	/// Runs once per call without reading in_Quests: sets story cutscene 2, the post-quest screen
	/// with its object, and unlocks that object.
	/// </summary>
	public void Main2_Completed_Start () {
		cutsceneManager.SetNextCutscene (QuestsSpecsDB.QuestType.Story, 2);
		postQuestGuiManager.SetQuestsAndObject (QuestsSpecsDB.QuestType.Story, 2, ObjectsDB.ObjectType.RachelCookbook);
		Singleton<DBUtils>.Instance.UnlockObject (ObjectsDB.ObjectType.RachelCookbook);
	}

	/// <summary>
	/// Adds the special pirate named by DiabolitoPatrolID before setting the texts. The check for
	/// an existing special pirate with that IDRef stops repeated starts from adding a second one.
	/// </summary>
	public void Main3_Going_Start () {
		//Insert special pirate
		foreach (var curQuest in in_Quests) {
			if (gameDB.Pirates.Pirates.FirstOrDefault (p => p.Special && p.IDRef == gameStaticDB.QuestSpecs.DiabolitoPatrolID) == null) {
				piratesManager.AddSpecialPirate (gameStaticDB.QuestSpecs.DiabolitoPatrolID);
			}

			//Set the strings
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 3).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 3).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// An escape from this quest's combat ends the game; a win completes story quest 3 and sets
	/// story quest 4 going through the quest manager. Story quest 4 must be among the active
	/// quests, as First throws otherwise.
	/// </summary>
	public void Main3_Going_OnCombatFinished () {
		GetQuestsForHandler ();

		var combat = gameDB.CombatHistory.GetLastCombat ();

		if (combat.Outcome2 != NewCombatManager.CombatResult.Win && combat.Outcome2 != NewCombatManager.CombatResult.Escape) {
			return;
		}

		//Only affect the quest that we're on
		foreach (var curQuest in in_Quests) {
			if (combat.IDQuest == curQuest.ID) {
				if (combat.Outcome2 == NewCombatManager.CombatResult.Escape) {
					gameOverGUIManager.ShowGameOver (GameOverSpecsDB.GameOverCondition.Imprisoned, 0);
				} else {
					parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Completed);
					//Set next quest going
					var curQuest2 = gameDB.ActiveQuests.Quests.First (q => q.Type == QuestsSpecsDB.QuestType.Story && q.Number == 4);
					questManager.ChangeQuestStatus (curQuest2, QuestsSpecsDB.QuestStatusType.Going);
				}
			}
		}
	}

	/// <summary>
	/// Besides the cutscene, post-quest screen and unlock, removes the special pirate that
	/// Main3_Going_Start added.
	/// </summary>
	public void Main3_Completed_Start () {
		cutsceneManager.SetNextCutscene (QuestsSpecsDB.QuestType.Story, 3);
		piratesManager.RemoveSpecialPirate (gameStaticDB.QuestSpecs.DiabolitoPatrolID);

		postQuestGuiManager.SetQuestsAndObject (QuestsSpecsDB.QuestType.Story, 3, ObjectsDB.ObjectType.GardinerRevolver);
		Singleton<DBUtils>.Instance.UnlockObject (ObjectsDB.ObjectType.GardinerRevolver);
	}

	/// <summary>
	/// Sets the NotCompleted title and description of story quest 4.
	/// </summary>
	public void Main4_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 4).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 4).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Same quest number as Main4_Going_Start, but with the CompletedAlternative title and
	/// description.
	/// </summary>
	public void Main4_1_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 4).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.CompletedAlternative && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 4).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.CompletedAlternative && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets story cutscene 4, the post-quest screen with its object, and unlocks that object.
	/// </summary>
	public void Main4_Completed_Start () {
		cutsceneManager.SetNextCutscene (QuestsSpecsDB.QuestType.Story, 4);
		postQuestGuiManager.SetQuestsAndObject (QuestsSpecsDB.QuestType.Story, 4, ObjectsDB.ObjectType.GardinerSpyglass);
		Singleton<DBUtils>.Instance.UnlockObject (ObjectsDB.ObjectType.GardinerSpyglass);
	}

	/// <summary>
	/// Sets the NotCompleted title and description of story quest 5.
	/// </summary>
	public void Main5_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 5).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 5).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets story cutscene 5, the post-quest screen with its object, and unlocks that object.
	/// </summary>
	public void Main5_Completed_Start () {
		cutsceneManager.SetNextCutscene (QuestsSpecsDB.QuestType.Story, 5);
		postQuestGuiManager.SetQuestsAndObject (QuestsSpecsDB.QuestType.Story, 5, ObjectsDB.ObjectType.HaidaSculpture);
		Singleton<DBUtils>.Instance.UnlockObject (ObjectsDB.ObjectType.HaidaSculpture);
	}

	/// <summary>
	/// Sets the NotCompleted title and description of story quest 6.
	/// </summary>
	public void Main6_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 6).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 6).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// A win in this quest's combat completes story quest 6 and sets story quest 7 going; any other
	/// result returns first.
	/// </summary>
	public void Main6_Going_OnCombatFinished () {
		GetQuestsForHandler ();

		var combat = gameDB.CombatHistory.GetLastCombat ();

		if (combat.Outcome2 != NewCombatManager.CombatResult.Win) {
			return;
		}

		//Only affect the quest that we're on
		foreach (var curQuest in in_Quests) {
			if (combat.IDQuest == curQuest.ID) {
				parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Completed);
				var curQuest2 = gameDB.ActiveQuests.Quests.First (q => q.Type == QuestsSpecsDB.QuestType.Story && q.Number == 7);
				questManager.ChangeQuestStatus (curQuest2, QuestsSpecsDB.QuestStatusType.Going);
			}
		}
	}

	/// <summary>
	/// Sets story cutscene 6, the post-quest screen with its object, and unlocks that object.
	/// </summary>
	public void Main6_Completed_Start () {
		cutsceneManager.SetNextCutscene (QuestsSpecsDB.QuestType.Story, 6);
		postQuestGuiManager.SetQuestsAndObject (QuestsSpecsDB.QuestType.Story, 6, ObjectsDB.ObjectType.HaidaOars);
		Singleton<DBUtils>.Instance.UnlockObject (ObjectsDB.ObjectType.HaidaOars);
	}

	/// <summary>
	/// Sets the NotCompleted title and description of story quest 7.
	/// </summary>
	public void Main7_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 7).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 7).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Same quest number as Main7_Going_Start, but with the CompletedAlternative title and
	/// description.
	/// </summary>
	public void Main7_2_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 7).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.CompletedAlternative && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 7).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.CompletedAlternative && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// A win in this quest's combat completes story quest 7; unlike quests 3 and 6 no follow-up
	/// quest is started here.
	/// </summary>
	public void Main7_Going_OnCombatFinished () {
		GetQuestsForHandler ();

		var combat = gameDB.CombatHistory.GetLastCombat ();

		if (combat.Outcome2 != NewCombatManager.CombatResult.Win) {
			return;
		}

		//Only affect the quest that we're on
		foreach (var curQuest in in_Quests) {
			if (combat.IDQuest == curQuest.ID) {
				parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Completed);
			}
		}
	}

	/// <summary>
	/// Sets story cutscene 7, the post-quest screen with its object, and unlocks that object.
	/// </summary>
	public void Main7_Completed_Start () {
		cutsceneManager.SetNextCutscene (QuestsSpecsDB.QuestType.Story, 7);
		postQuestGuiManager.SetQuestsAndObject (QuestsSpecsDB.QuestType.Story, 7, ObjectsDB.ObjectType.WascoNecklace);
		Singleton<DBUtils>.Instance.UnlockObject (ObjectsDB.ObjectType.WascoNecklace);
	}

	/// <summary>
	/// Sets the NotCompleted title and description of story quest 8.
	/// </summary>
	public void Main8_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 8).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 8).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Same quest number as Main8_Going_Start, but with the CompletedAlternative title and
	/// description.
	/// </summary>
	public void Main8_1_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 8).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.CompletedAlternative && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 8).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.CompletedAlternative && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets story cutscene 8, the post-quest screen with its object, and unlocks that object.
	/// </summary>
	public void Main8_Completed_Start () {
		cutsceneManager.SetNextCutscene (QuestsSpecsDB.QuestType.Story, 8);
		postQuestGuiManager.SetQuestsAndObject (QuestsSpecsDB.QuestType.Story, 8, ObjectsDB.ObjectType.RavenMedallion);
		Singleton<DBUtils>.Instance.UnlockObject (ObjectsDB.ObjectType.RavenMedallion);
	}

	/// <summary>
	/// Sets the NotCompleted title and description of story quest 9.
	/// </summary>
	public void Main9_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 9).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 9).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	//Let's see if the player's found 2 of the 3 marks...
	public void Main9_Going_OnEventHappened () {
		//Only affect the quest that we're on, and only check it if we're on the ship.
		if (eventsManager != null && eventsManager.ActiveEvent.SubCategory == EventSubCategory.SubCategoryType.Story) {
			// Runs only while a Story event is active; quests not on the ship are left alone.
			GetQuestsForHandler (); //Update event strings

			var quests = Singleton<DBUtils>.Instance.GetQuestsOnShip ();

			foreach (var curQuest in in_Quests) {
				if (quests.Contains (curQuest)) {
					// Unknown marks are the story 9 marks whose MarkNumber is not yet in the
					// explored positions list; the one nearest the ship's map position counts as
					// found, so each story event on the ship explores one mark.
					var unknownMarks = gameStaticDB.QuestSpecs.Marks.Where (m => m.QuestType == QuestsSpecsDB.QuestType.Story && m.QuestNumber == 9 && !gameDB.ActiveQuests.ExploredChiefKoyahPositions.Contains (m.MarkNumber)).ToList ();
					// First needs at least one unexplored mark for this quest.
					var closestMark = unknownMarks.OrderBy (m => Vector2.Distance (m.Position, gameDB.Ship.MapPosition)).First ();

					//Indicate that this has been considered
					gameDB.ActiveQuests.ExploredChiefKoyahPositions.Add (closestMark.MarkNumber);
					simEventManager.Fire (16); //Make map icons update.

					// The count is taken before this mark was added: with three marks the first
					// event sees 3, the second sees 2 and moves the quest to step 1.
					if (unknownMarks.Count == 2) {
						parentHandler.ChangeQuestStep (curQuest, 1);
					}
				}
			}
		}
	}

	/// <summary>
	/// A win in this quest's combat completes story quest 9 and sets story quest 10 going, but only
	/// if the unique character looked up by its CharacterID is among the dead.
	/// </summary>
	public void Main9_Going_OnCombatFinished () {
		GetQuestsForHandler ();

        var combat = gameDB.CombatHistory.GetLastCombat ();

		if (combat.Outcome2 != NewCombatManager.CombatResult.Win) {
			return;
		}

        //Only affect the quest that we're on
        foreach (var curQuest in in_Quests) {
			if (combat.IDQuest == curQuest.ID) {
				var koyah = gameStaticDB.UniqueCharacters.Characters.First (c => c.CharID == UniqueCharactersDB.CharacterID.ChiefKoyah);

				// A count above zero means at least one dead actor carries that unique character's
				// ID; a win without that death leaves the quest going.
				if (combat.DeadActors2.Count (a => a.IDUniqueCharacter == koyah.ID) > 0) {
					parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Completed);
					var curQuest2 = gameDB.ActiveQuests.Quests.First (q => q.Type == QuestsSpecsDB.QuestType.Story && q.Number == 10);
					questManager.ChangeQuestStatus (curQuest2, QuestsSpecsDB.QuestStatusType.Going);
				}
            }
        }
    }

	/// <summary>
	/// Sets story cutscene 9, the post-quest screen with its object, and unlocks that object.
	/// </summary>
	public void Main9_Completed_Start () {
		cutsceneManager.SetNextCutscene (QuestsSpecsDB.QuestType.Story, 9);
		postQuestGuiManager.SetQuestsAndObject (QuestsSpecsDB.QuestType.Story, 9, ObjectsDB.ObjectType.RavenSpear);
		Singleton<DBUtils>.Instance.UnlockObject (ObjectsDB.ObjectType.RavenSpear);
	}

	/// <summary>
	/// Sets the NotCompleted title and description of story quest 10.
	/// </summary>
	public void Main10_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 10).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Story && s.Number == 10).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// A win in this quest's combat completes story quest 10 and sets its cutscene only when the
	/// unique character looked up by its CharacterID is among the dead actors; no follow-up quest
	/// is started.
	/// </summary>
	public void Main10_Completed_OnCombatFinished () {
		GetQuestsForHandler ();

		var combat = gameDB.CombatHistory.GetLastCombat ();

		if (combat.Outcome2 != NewCombatManager.CombatResult.Win) {
			return;
		}

		//Only affect the quest that we're on
		foreach (var curQuest in in_Quests) {
			if (combat.IDQuest == curQuest.ID) {
				var moby = gameStaticDB.UniqueCharacters.Characters.First (c => c.CharID == UniqueCharactersDB.CharacterID.MobyDick);

				if (combat.DeadActors2.Count (a => a.IDUniqueCharacter == moby.ID) > 0) {
					parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Completed);
					cutsceneManager.SetNextCutscene (QuestsSpecsDB.QuestType.Story, 10);
				}
			}
		}
	}



	//Crafting Quests

	public void Crafting1_Available_Update () {
		// Moves each available quest to going once the ship is within fog-of-war radius of mark 0
		// of crafting quest 1. E.g. with radius 5, a ship 4.2 units away triggers it, while
		// exactly 5 does not, as the test is strict.
		foreach (var curQuest in in_Quests) {
			var mark = gameStaticDB.QuestSpecs.Marks.First (m => m.QuestType == QuestsSpecsDB.QuestType.Crafting && m.QuestNumber == 1 && m.MarkNumber == 0);
			if (Vector2.Distance (ship.transform.localPosition, mark.Position) < Singleton<DBUtils>.Instance.GetFogOfWarRadius ()) {
				parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Going);
			}
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of crafting quest 1.
	/// </summary>
	public void Crafting1_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Crafting && s.Number == 1).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Crafting && s.Number == 1).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of crafting quest 2.
	/// </summary>
	public void Crafting2_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Crafting && s.Number == 2).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Crafting && s.Number == 2).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// A win in this quest's combat completes crafting quest 2 and sets crafting quest 3 going
	/// through the quest manager.
	/// </summary>
	public void Crafting2_Going_OnCombatFinished () {
		GetQuestsForHandler ();

		var combat = gameDB.CombatHistory.GetLastCombat ();

		if (combat.Outcome2 != NewCombatManager.CombatResult.Win) {
			return;
		}

		//Only affect the quest that we're on
		foreach (var curQuest in in_Quests) {
			if (combat.IDQuest == curQuest.ID) {
				parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Completed);
				var curQuest2 = gameDB.ActiveQuests.Quests.First (q => q.Type == QuestsSpecsDB.QuestType.Crafting && q.Number == 3);
				questManager.ChangeQuestStatus (curQuest2, QuestsSpecsDB.QuestStatusType.Going);
			}
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of crafting quest 3.
	/// </summary>
	public void Crafting3_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Crafting && s.Number == 3).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Crafting && s.Number == 3).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of crafting quest 4.
	/// </summary>
	public void Crafting4_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Crafting && s.Number == 4).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Crafting && s.Number == 4).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets only the post-quest screen and the object unlock; this handler sets no cutscene.
	/// </summary>
	public void Crafting4_Completed_Start () {
		postQuestGuiManager.SetQuestsAndObject (QuestsSpecsDB.QuestType.Crafting, 4, ObjectsDB.ObjectType.KnightDiary);
		Singleton<DBUtils>.Instance.UnlockObject (ObjectsDB.ObjectType.KnightDiary);
	}



	//Science Quests

	public void Science1_Available_Update () {
		// Same proximity rule as Crafting1_Available_Update, using mark 0 of science quest 1.
		foreach (var curQuest in in_Quests) {
			var mark = gameStaticDB.QuestSpecs.Marks.First (m => m.QuestType == QuestsSpecsDB.QuestType.Science && m.QuestNumber == 1 && m.MarkNumber == 0);
			if (Vector2.Distance (ship.transform.localPosition, mark.Position) < Singleton<DBUtils>.Instance.GetFogOfWarRadius ()) {
				parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Going);
			}
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of science quest 1.
	/// </summary>
	public void Science1_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Science && s.Number == 1).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Science && s.Number == 1).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of science quest 2.
	/// </summary>
	public void Science2_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Science && s.Number == 2).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Science && s.Number == 2).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of science quest 3.
	/// </summary>
	public void Science3_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Science && s.Number == 3).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Science && s.Number == 3).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// A win in this quest's combat completes science quest 3 and sets science quest 4 going
	/// through the quest manager.
	/// </summary>
	public void Science3_Going_OnCombatFinished () {
		GetQuestsForHandler ();

		var combat = gameDB.CombatHistory.GetLastCombat ();

		if (combat.Outcome2 != NewCombatManager.CombatResult.Win) {
			return;
		}

		//Only affect the quest that we're on
		foreach (var curQuest in in_Quests) {
			if (combat.IDQuest == curQuest.ID) {
				parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Completed);
				var curQuest2 = gameDB.ActiveQuests.Quests.First (q => q.Type == QuestsSpecsDB.QuestType.Science && q.Number == 4);
				questManager.ChangeQuestStatus (curQuest2, QuestsSpecsDB.QuestStatusType.Going);
			}
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of science quest 4.
	/// </summary>
	public void Science4_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Science && s.Number == 4).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Science && s.Number == 4).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets only the post-quest screen and the object unlock, with no cutscene.
	/// </summary>
	public void Science4_Completed_Start () {
		postQuestGuiManager.SetQuestsAndObject (QuestsSpecsDB.QuestType.Science, 4, ObjectsDB.ObjectType.BassCompendium);
		Singleton<DBUtils>.Instance.UnlockObject (ObjectsDB.ObjectType.BassCompendium);
	}



	//Hunting Quests

	public void Hunting1_Available_Update () {
		// Same proximity rule as Crafting1_Available_Update, using mark 0 of hunting quest 1.
		foreach (var curQuest in in_Quests) {
			var mark = gameStaticDB.QuestSpecs.Marks.First (m => m.QuestType == QuestsSpecsDB.QuestType.Hunting && m.QuestNumber == 1 && m.MarkNumber == 0);
			if (Vector2.Distance (ship.transform.localPosition, mark.Position) < Singleton<DBUtils>.Instance.GetFogOfWarRadius ()) {
				parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Going);
			}
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of hunting quest 1.
	/// </summary>
	public void Hunting1_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Hunting && s.Number == 1).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Hunting && s.Number == 1).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of hunting quest 2.
	/// </summary>
	public void Hunting2_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Hunting && s.Number == 2).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Hunting && s.Number == 2).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of hunting quest 3.
	/// </summary>
	public void Hunting3_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Hunting && s.Number == 3).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Hunting && s.Number == 3).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of hunting quest 4.
	/// </summary>
	public void Hunting4_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Hunting && s.Number == 4).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Hunting && s.Number == 4).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// A win in this quest's combat completes hunting quest 4; no follow-up quest is started here.
	/// </summary>
	public void Hunting4_Going_OnCombatFinished () {
		GetQuestsForHandler ();

		var combat = gameDB.CombatHistory.GetLastCombat ();

		if (combat.Outcome2 != NewCombatManager.CombatResult.Win) {
			return;
		}

		//Only affect the quest that we're on
		foreach (var curQuest in in_Quests) {
			if (combat.IDQuest == curQuest.ID) {
				parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Completed);
			}
		}
	}

	/// <summary>
	/// Sets only the post-quest screen and the object unlock, with no cutscene.
	/// </summary>
	public void Hunting4_Completed_Start () {
		postQuestGuiManager.SetQuestsAndObject (QuestsSpecsDB.QuestType.Hunting, 4, ObjectsDB.ObjectType.KahekiliSpear);
		Singleton<DBUtils>.Instance.UnlockObject (ObjectsDB.ObjectType.KahekiliSpear);
	}



	//Sailing Quests

	public void Sailing1_Available_Update () {
		// Same proximity rule as Crafting1_Available_Update, using mark 0 of sailing quest 1.
		foreach (var curQuest in in_Quests) {
			var mark = gameStaticDB.QuestSpecs.Marks.First (m => m.QuestType == QuestsSpecsDB.QuestType.Sailing && m.QuestNumber == 1 && m.MarkNumber == 0);
			if (Vector2.Distance (ship.transform.localPosition, mark.Position) < Singleton<DBUtils>.Instance.GetFogOfWarRadius ()) {
				parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Going);
			}
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of sailing quest 1.
	/// </summary>
	public void Sailing1_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Sailing && s.Number == 1).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Sailing && s.Number == 1).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of sailing quest 2.
	/// </summary>
	public void Sailing2_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Sailing && s.Number == 2).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Sailing && s.Number == 2).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of sailing quest 3.
	/// </summary>
	public void Sailing3_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Sailing && s.Number == 3).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Sailing && s.Number == 3).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// Sets the NotCompleted title and description of sailing quest 4.
	/// </summary>
	public void Sailing4_Going_Start () {
		foreach (var curQuest in in_Quests) {
			curQuest.Title = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Sailing && s.Number == 4).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;
			curQuest.Description = gameStaticDB.QuestSpecs.Specs.First (s => s.Type == QuestsSpecsDB.QuestType.Sailing && s.Number == 4).Strings.First (s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.NotCompleted && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;
		}
	}

	/// <summary>
	/// A win in this quest's combat completes sailing quest 4; no follow-up quest is started here.
	/// </summary>
	public void Sailing4_Going_OnCombatFinished () {
		GetQuestsForHandler ();

		var combat = gameDB.CombatHistory.GetLastCombat ();

		if (combat.Outcome2 != NewCombatManager.CombatResult.Win) {
			return;
		}

		//Only affect the quest that we're on
		foreach (var curQuest in in_Quests) {
			if (combat.IDQuest == curQuest.ID) {
				parentHandler.ChangeQuestStatus (curQuest, QuestsSpecsDB.QuestStatusType.Completed);
			}
		}
	}

	/// <summary>
	/// Sets only the post-quest screen and the object unlock, with no cutscene.
	/// </summary>
	public void Sailing4_Completed_Start () {
		postQuestGuiManager.SetQuestsAndObject (QuestsSpecsDB.QuestType.Sailing, 4, ObjectsDB.ObjectType.CookCompass);
		Singleton<DBUtils>.Instance.UnlockObject (ObjectsDB.ObjectType.CookCompass);
	}
}
