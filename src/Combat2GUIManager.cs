/*
 * Holds the combat screen's GUI state: manager references, inspector-set configuration, runtime
 * selection and hover state, and lazy caches. Showing turns on the first child object, runs Init,
 * then the base ShowGUI; hiding turns that child off again. A GUI component is mapped to a combat
 * command by finding its CommandBackground parent (cached per component) and using that parent's
 * GUI index as an index into the commands sorted by descending z order. A tooltip is resolved by
 * testing each command spec against the hovered dice face. Start must run before these lookups,
 * because it creates the cache lists they use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Smooth.Collections;

public partial class Combat2GUIManager : GUIManager {

	// ---------------- INTERNAL MANAGERS -------------------
	public NewCombatGUIHighlightManager 		HighlightManager;

	public NavigationCombatManager				NavCombatManager;

	public NewCombatManager						CombatManager;

	public NewCombatUtils						CombatUtils;
	public NewCombatSpecs						CombatSpecs;



	// ---------------- COMBAT CARD -------------------------
	public List<CardSlot> 						CardSlots;

	public List<ActorCardInfo>					CardInfo;

	public Color								LegendaryCommandCardBackColor;

	// ---------------- COMBAT ANIMATION --------------------
	public List<ActorCategory>					ActorCategories;
	public List<ParentActorTransform>			ParentActorTransforms;
	public List<ChildActorTransform>			ChildActorTransforms;
	public List<CommandZOrder>					CommandZOrders;

	public List<GameObject>						SeaDeploymentBaseObjects;
	public List<GameObject>						CrewDeploymentBaseObjects;
	public List<DeployActorTransform>			DeploymentBaseObjects;
	public GameObject							DeploymentSelectedActorBase;

	public EffectSpecialCase[]					EffectSpecialCases;
	public ParallelizableEffect[]				ParallelEffects;
	public NewCombatEffectSpec.EffectType2[]	NonBlockingEffects;
	public string[]								OverlayParamNames;

	public NewCombatAnimationController			AnimationController;

	public NewCombatAutoassignHelper			AutoassignHelper;

	/// <summary>
	/// Fields marked NonSerialized are runtime-only state: Unity neither saves them with the scene
	/// nor shows them in the inspector.
	/// </summary>
	[NonSerialized]
	public List<NewCombatAnimationInstance>		AnimationInstances;

	[NonSerialized]
	public SpecialInputCaseType					CurrentSpecialCase;

	public CombatBackground[]					BackgroundObjects;


	// ---------------- BASE GUI SCRIPT PARAMETER -----------
	public string FooterColorProperty;
	
	private string[] allColorParamNames;
	public string[] AllColorParamNames {
		get { 
			if(allColorParamNames == null) {
				// Built once on first access and never rebuilt, so later changes to CardInfo are
				// not reflected. Distinct keeps the order in which each name first appears.
				allColorParamNames = CardInfo.Select(i => i.ColorParamName).Distinct().ToList().ToArray();
			}
			return allColorParamNames;
		}
	}
	

	public ArrowGUIController					Arrow;

	public SimulationEventManager				SimEventManager;

	public GenericPopupGUIManager				PopupManager; // for dialog option and cancel buttons

	private TutorialPopupManager				tutorialPopupManager;
	public MainMenuGUIManager					MainMenu; //reference needed for main menu text (unity z lockdown)

	// ---------------- COMBAT SCRIPT PARAMETER -------------
	public float DiceTooltipDelay;
	public GameObject DiceTooltip;
	public int CommandTooltipGUIIndex;

	private float DiceHighlightTime;

	[NonSerialized]
	public NewCombatCommand	CommandBeingAssigned;
	[NonSerialized]
	public NewCombatCommand	CommandBeingHovered;
	[NonSerialized]
	public NewCombatActor	ActorBeingHovered;

	public bool CantClear, CantSelectDeployedActors, CantAutoassign, CantUnassign, CantAssign, BlinkDeployableActors, BlinkAllCrewSlots, BlinkAssign, CantContinue, CantRetreat, BlinkContinue, BlinkEnemyActors, BlinkPlayerStatuses;
	public int BlinkCabinBoyDiceSwitcher, CantClickOnCommandsExcept, BlinkCommand; 
	public bool BlinkCloseVictoryPopup, CantCancelCommand, BlinkEnemyCommands, CantSwitchDice;
	public List<GameObject> BlinkPlayerActors, BlinkRollAreas, BlinkEnemies, BlinkCommands;
	public GameObject BlinkContinueRoll, BlinkRandomCondition, BlinkWinCondition;
	public GameObject BlinkDeploymentWindow;

	public bool SkipDeployment;

	[NonSerialized]
	public bool IsCommandTargetingActors;

	[NonSerialized]
	public List<int> AssignableTargets;
	[NonSerialized]
	public List<NewCombatActor> DeployableActors;
	[NonSerialized]
	public List<NewCombatActor> UndeployableActors; // for updating only

	[NonSerialized]
	public int DeployActorSelected;
	private int ParentActorSelected;
	[NonSerialized]
	public int ActorSelected;

	private int DeployActorHighlight;
	private int ActorHighlight;

	private int ActorDiceSideHighlight; 
	private bool ActorDiceSideHighlightOnDeployWindow;

	private int CommandHighlight;

	private GameObject StaticObjectHighlight;

	private int OffensiveCommandSelectedIndex;

	/// <summary>
	/// Created lazily by UpdateHoveredDiceSideCommand; it remembers the last tooltip command
	/// together with the actor, dice side and turn it was computed for.
	/// </summary>
	private HoveredDiceCommand hoveredCommand;


	private CombatResultsSpec currentSpec;

	/// <summary>
	/// These caches are only allocated in Start, so any lookup that runs before Start hits a null
	/// list.
	/// </summary>
	private List<ActorComponentCache> actorComponentCache;
	private List<CommandComponentCache> commandComponentCache;

	private List<ActorCache> actorCache;

	#region Private strings

	/// <summary>
	/// Each field stores the hash code of its key string, computed when the instance is created, so
	/// keys are compared as ints rather than strings.
	/// </summary>
	private int tp_HELP_00 = "HELP_00".GetHashCode();
	private int tp_HELP_01 = "HELP_01".GetHashCode();
	private int tp_COMBATDEPLOYACTOR_00 = "COMBATDEPLOYACTOR_00".GetHashCode();
	private int tp_COMBATDEPLOYACTOR_01 = "COMBATDEPLOYACTOR_01".GetHashCode();
	private int tp_COMBATDEPLOYMENTASSIGN_00 = "COMBATDEPLOYMENTASSIGN_00".GetHashCode();
	private int tp_COMBATDEPLOYMENTASSIGN_01 = "COMBATDEPLOYMENTASSIGN_01".GetHashCode();
	private int tp_COMBATDEPLOYMENTASSIGN_02 = "COMBATDEPLOYMENTASSIGN_02".GetHashCode();
	private int tp_COMBATDEPLOYMENTASSIGN_03 = "COMBATDEPLOYMENTASSIGN_03".GetHashCode();
	private int tp_COMBATDEPLOYMENTUNASSIGN_00 = "COMBATDEPLOYMENTUNASSIGN_00".GetHashCode();
	private int tp_COMBATDEPLOYMENTUNASSIGN_01 = "COMBATDEPLOYMENTUNASSIGN_01".GetHashCode();
	private int tp_COMBATDEPLOYMENTUNASSIGN_02 = "COMBATDEPLOYMENTUNASSIGN_02".GetHashCode();
	private int tp_COMBATDEPLOYMENTUNASSIGN_03 = "COMBATDEPLOYMENTUNASSIGN_03".GetHashCode();
	private int tp_COMBATDEPLOYMENTAUTOASSIGN_00 = "COMBATDEPLOYMENTAUTOASSIGN_00".GetHashCode();
	private int tp_COMBATDEPLOYMENTCLEAR_00 = "COMBATDEPLOYMENTCLEAR_00".GetHashCode();
	private int tp_COMBATDEPLOYMENTCLEAR_01 = "COMBATDEPLOYMENTCLEAR_01".GetHashCode();
	private int tp_COMBATDEPLOYMENTSLOT_00 = "COMBATDEPLOYMENTSLOT_00".GetHashCode();
	private int tp_COMBATDEPLOYMENTSLOT_01 = "COMBATDEPLOYMENTSLOT_01".GetHashCode();
	private int tp_COMBATDEPLOYMENTLASTUSED_00 = "COMBATDEPLOYMENTLASTUSED_00".GetHashCode();
	private int tp_COMBATDEPLOYMENTLASTUSED_01 = "COMBATDEPLOYMENTLASTUSED_01".GetHashCode();
	private int tp_COMBATACTOR_00 = "COMBATACTOR_00".GetHashCode();
	private int tp_COMBATACTOR_01 = "COMBATACTOR_01".GetHashCode();
	private int tp_COMBATACTOR_02 = "COMBATACTOR_02".GetHashCode();
	private int tp_COMBATACTOR_03 = "COMBATACTOR_03".GetHashCode();
	private int tp_COMBATACTOR_04 = "COMBATACTOR_04".GetHashCode();
	private int tp_COMBATACTOR_05 = "COMBATACTOR_05".GetHashCode();
	private int tp_COMBATACTOR_06 = "COMBATACTOR_06".GetHashCode();
	private int tp_COMBATDICESWITCHER_00 = "COMBATDICESWITCHER_00".GetHashCode();
	private int tp_COMBATENEMYABILITY_00 = "COMBATENEMYABILITY_00".GetHashCode();
	private int tp_COMBATENEMYABILITY_01 = "COMBATENEMYABILITY_01".GetHashCode();
	private int tp_COMBATENEMYABILITY_02 = "COMBATENEMYABILITY_02".GetHashCode();
	private int tp_COMBATPLAYERABILITY_00 = "COMBATPLAYERABILITY_00".GetHashCode();
	private int tp_COMBATPLAYERABILITY_01 = "COMBATPLAYERABILITY_01".GetHashCode();
	private int tp_COMBATSTATUS_00 = "COMBATSTATUS_00".GetHashCode();
	private int tp_COMBATSTATUS_01 = "COMBATSTATUS_01".GetHashCode();
	private int tp_COMBATFASTEN_00 = "COMBATFASTEN_00".GetHashCode();
	private int tp_COMBATFASTEN_01 = "COMBATFASTEN_01".GetHashCode();
	private int tp_COMBATFASTEN_02 = "COMBATFASTEN_02".GetHashCode();
	private int tp_COMBATCONTINUE_00 = "COMBATCONTINUE_00".GetHashCode();
	private int tp_COMBATMENU_00 = "COMBATMENU_00".GetHashCode();
	private int tp_COMBATRETREAT_00 = "COMBATRETREAT_00".GetHashCode();
	private int tp_COMBATRETREAT_01 = "COMBATRETREAT_01".GetHashCode();
	private int tp_COMBATCOMMAND_00 = "COMBATCOMMAND_00".GetHashCode();
	private int tp_COMBATCOMMAND_02 = "COMBATCOMMAND_02".GetHashCode();
	private int tp_COMBATCOMMAND_03 = "COMBATCOMMAND_03".GetHashCode();
	private int tp_COMBATCOMMAND_04 = "COMBATCOMMAND_04".GetHashCode();
	private int tp_COMBATCOMMAND_05 = "COMBATCOMMAND_05".GetHashCode();
	private int tp_COMBATCOMMAND_06 = "COMBATCOMMAND_06".GetHashCode();
	private int tp_COMBATCOMMAND_07 = "COMBATCOMMAND_07".GetHashCode();
	private int tp_COMBATDICESIDE_00 = "COMBATDICESIDE_00".GetHashCode();
	private int tp_COMBATDICESIDE_01 = "COMBATDICESIDE_01".GetHashCode();
	private int tp_COMBATDICESIDE_02 = "COMBATDICESIDE_02".GetHashCode();

	#endregion


	private void Start() {
		actorComponentCache = new List<ActorComponentCache>();
		commandComponentCache = new List<CommandComponentCache>();

		actorCache = new List<ActorCache>();
	}

	[ContextMenu("Init gui")]
	public override void ShowGUI() {
		// The child is activated before Init runs, then the base class finishes showing.
		transform.GetChild(0).gameObject.SetActive(true);
		
		Init();
		base.ShowGUI();

		// If the scene has no TutorialPopupManager the field stays null and the search is repeated
		// on every show.
		if(tutorialPopupManager == null) {
			tutorialPopupManager = FindObjectOfType<TutorialPopupManager>();
		}
	}

	[ContextMenu("Update gui")]
	private void UpdateGUI() {
		SetAllComponentsDirty();
	}

	public override void HideGUI() {
		transform.GetChild(0).gameObject.SetActive(false);

		base.HideGUI();
	}

	public bool IsShown() {
		// Uses activeInHierarchy, so this is also false when child 0 is active but one of its
		// ancestors is inactive.
		return this.transform.GetChild(0).gameObject.activeInHierarchy;
	}

	private CombatSpriteGUIComponent GetCommandComponentFromComponent(GUIComponent guiComp) {
		// The parent walk runs once per component. A null ParentCommand is cached too, so a
		// component without a command background keeps returning null without walking again.
		var command = commandComponentCache.FirstOrDefault(c => c.Component == guiComp);
		
		if(command == null) {
			var components = guiComp.gameObject.GetComponentsInParents<CombatSpriteGUIComponent>();
			command = new CommandComponentCache {
				Component = guiComp,
				ParentCommand = components.FirstOrDefault(c => c.GUIType == CombatGUIType.CommandBackground)
			};
			commandComponentCache.Add(command);
		}

		return command.ParentCommand;
	}
	private void UpdateHoveredDiceSideCommand() {
		if(hoveredCommand == null) {
			hoveredCommand = new HoveredDiceCommand();
		}

		// Clear cached command if no actor or no dice side hovered 
		if(ActorBeingHovered == null || ActorDiceSideHighlight == -1) {
			hoveredCommand.Command = null;
			// -2 is a sentinel distinct from -1 (tooltip actor) and from real indices, so the next
			// hover always triggers a recalculation.
			hoveredCommand.ActorID = -2;
			return;
		}
		
		// Only calculate when side changes
		if(ActorHighlight != hoveredCommand.ActorID || ActorDiceSideHighlight != hoveredCommand.DiceSideIndex || ((NewCombatManager)CombatManager).Turn != hoveredCommand.Turn) {
			// The face is read from the actor's currently selected dice.
			var usedFace = ActorBeingHovered.Dices[ActorBeingHovered.SelectedDice].Faces[ActorDiceSideHighlight];
			
			// Cache the current hovered actor and dice
			hoveredCommand.ActorID = ActorHighlight;
			hoveredCommand.DiceSideIndex = ActorDiceSideHighlight;
			hoveredCommand.Command = null;
			hoveredCommand.Turn = CombatManager.Turn;

			// An empty face is cached with a null command, so it is not re-evaluated until the
			// hover target or turn changes.
			if(usedFace.Face == NewCombatDice.FaceType.Empty) {
				return;
			}

			// In the command tooltip we don't have an actor for commands like Aim, but we have to check
			if(ActorHighlight == -1) {
				// -1 means the hovered actor is not one of the combat's actors (the tooltip case).
				// It is added temporarily so prerequisite checks that search Actors can find it,
				// and it is removed on both exit paths below.
				CombatManager.Actors.Add(ActorBeingHovered);
			}
			int origRollIndex = ActorBeingHovered.RollIndex;
			// Iterate over each command
			for(int i = 0; i < CombatSpecs.CommandSpecs.Length; i++) {
				var curSpec = CombatSpecs.CommandSpecs[i];
				var commandInstance = new NewCombatCommand(curSpec.Command, ActorBeingHovered.ID);
				// Setting RollIndex to the hovered side makes the prerequisite check behave as if
				// that face had been rolled. The original index is restored before either return.
				ActorBeingHovered.RollIndex = ActorDiceSideHighlight;
				// Check if the pre-requisite of the command is fulfilled
				if(curSpec.ArePrerequisiteSatisfied(commandInstance, false)) {
					ActorBeingHovered.RollIndex = origRollIndex;
					hoveredCommand.Command = commandInstance;
					if(ActorHighlight == -1) {
						CombatManager.Actors.Remove(ActorBeingHovered);
					}
					// Components are marked dirty only when a command is found. The no-match path
					// below only restores state.
					SetAllComponentsDirty();
					return;
				}
			}
			ActorBeingHovered.RollIndex = origRollIndex;
			if(ActorHighlight == -1) {
				CombatManager.Actors.Remove(ActorBeingHovered);
			}
		}

	}
	public NewCombatCommand GetCommandFromGUIComponent(GUIComponent guiComp, out bool inTooltip) {
		inTooltip = false;

		CombatSpriteGUIComponent commandComponent = GetCommandComponentFromComponent(guiComp);
		if(commandComponent == null) {
			return null;
		}

		int guiIndex = commandComponent.GetGuiIndex();

		// Check whether a command tooltip is hovered, return the command in such case
		if(guiIndex == CommandTooltipGUIIndex) {
			inTooltip = true;
			UpdateHoveredDiceSideCommand();
			return hoveredCommand.Command;
		}

		// Got a command background, return it from the list
		if(guiIndex >= CombatManager.Commands.Count) {
			return null;
		}

		// GUI slots are filled highest z order first, so slot 0 holds the command with the highest
		// z order. OrderByDescending is stable, so commands with equal z order keep their list
		// order.
		var arrangedCommands = CombatManager.Commands.OrderByDescending(c => GetCommandZOrder(c)).ToList();
		var command = arrangedCommands[guiIndex];

		// First throws if the issuer is not among the combat actors.
		var commandIssuer = CombatManager.Actors.First(a => a.ID == command.IDIssuer);

		// Only unresolved or resolving commands, plus inactive commands issued by the player, are
		// exposed. Any other phase yields null even though the slot exists.
		if(command.Phase == NewCombatManager.CombatPhase.Unresolved || command.Phase == NewCombatManager.CombatPhase.Resolving || (commandIssuer.Side == NewCombatManager.CombatSide.Player && command.Phase == NewCombatManager.CombatPhase.Inactive)) {
			return command;
		}

		return null;
	}

	/// <summary>
	/// Reverse of GetCommandFromGUIComponent. It must use the same z-order sort so the index lines
	/// up with the slot.
	/// </summary>
	public GameObject GetCommandGameObjectFromCommand(NewCombatCommand command) {
		var arrangedCommands = CombatManager.Commands.OrderByDescending(c => GetCommandZOrder(c)).ToList();

		int index = arrangedCommands.IndexOf(command);
        
		if(index == -1) {
			// This might be the hovered command overlay
			if(hoveredCommand != null && hoveredCommand.Command == command) {
				var components = DiceTooltip.GetAllComponentsInChildren<GUIComponent>();
				// Looks for the same GUI ID 9 used for command slots, but inside the dice tooltip.
				// First throws if no such component exists.
				var hoveredComponent = components.First(c => c.GetGuiID() == 9);
				return hoveredComponent.gameObject;
			}
			return null;
		}

		var commandIssuer = CombatManager.Actors.First(a => a.ID == command.IDIssuer);

		if(command.Phase == NewCombatManager.CombatPhase.Unresolved || command.Phase == NewCombatManager.CombatPhase.Resolving || (commandIssuer.Side == NewCombatManager.CombatSide.Player && command.Phase == NewCombatManager.CombatPhase.Inactive)) {
			// The index into the sorted list is the slot index for GUI ID 9.
			var guiComponent = GetGUIComponentByIDandIndex(9, index).component;
			return guiComponent.gameObject;
		}

		return null;
	}

	// Used to highlight all offensive commands in the combat
	private List<NewCombatCommand> GetOffensiveCommandsToTarget(NewCombatActor target) {
		List<NewCombatCommand> returnCommands = new List<NewCombatCommand>();

		var targetToHighlightActor = CombatUtils.GetActorOrParent(target);

		foreach(var curCommand in CombatManager.Commands) {
			var issuer = CombatManager.Actors.First(a => a.ID == curCommand.IDIssuer);
			// The issuer side's actor IDs are rebuilt for every command, since issuers can be on
			// different sides.
			var issuerSideActorsID = CombatUtils.GetActorCards(issuer.Side).Select(a => a.ID).ToList();

			if(curCommand.IDTargets.Count(t => issuerSideActorsID.Contains(CombatUtils.GetActorOrParent(t).ID)) == 0) {
				var targetList = curCommand.IDTargets.Select(t => CombatUtils.GetActorOrParent(t)).ToList();
				if(targetList.Contains(targetToHighlightActor)) {
					returnCommands.Add(curCommand);
				}
			}
		}

		return returnCommands;
	}
}
