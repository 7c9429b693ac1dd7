/*
 * Runs one step of a scripted tutorial. Init binds the step's callbacks by building names from
 * Name plus fixed suffixes such as _OnStart, _GoalNConditions, _GoalNActions and _OnNext, which
 * match the private methods further down. A caller checks CanStartTutorial or calls StartTutorial,
 * then polls CheckCompleteGoal and CheckTutorialFinish, and once the item is waiting it calls
 * OnNextPressed. The callbacks take no arguments, so each one reports its answer through the
 * shared out_Condition field, which the checking method presets and reads right after the call.
 * State moves from Ready to Running and then to WaitingNext or Finished, and the step methods set
 * blink, block and lock flags on the harbor, navigation and combat GUI singletons, undoing many of
 * them in the matching OnEnd.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Serializable so Unity can store the public fields as inspector data. The two NonSerialized
/// fields hold runtime progress, and Init rebuilds them.
/// </summary>
[System.Serializable]
public class TutorialItem {
	/// <summary>
	/// Prefix for every callback lookup in Init. For example, an item named Merchant_02 binds
	/// Merchant_02_OnStart, Merchant_02_Goal0Conditions through Merchant_02_Goal3Conditions, and
	/// Merchant_02_OnNext.
	/// </summary>
	public string Name;
	public Vector2 UIPosition = Vector2.zero;
	public string Title;

	/// <summary>
	/// In the inspector this field shows as a text box that grows from 3 to 10 lines.
	/// </summary>
	[TextArea(3, 10)]
	public string Description;

	/// <summary>
	/// This class never reads these texts, and their count is not tied to GetGoalCount.
	/// </summary>
	public string[] GoalTexts;

	/// <summary>
	/// Owner used for its GuiManager on each state switch, for the predeployed actor list shared by
	/// the Deployment steps, for running the setup coroutine, and for EndTutorial.
	/// </summary>
	[SerializeField]
	public TutorialManager Manager = null;

	/// <summary>
	/// Runtime only. Init resets it to Ready; after that only SwitchState and OnNextPressed change
	/// it.
	/// </summary>
	[System.NonSerialized]
	public TutorialManager.TutorialState State = TutorialManager.TutorialState.Ready;

	/// <summary>
	/// Index of the goal being checked. It is -1 before start and 0 after StartTutorial, and it
	/// equals GetGoalCount once every goal is done, which is what CheckTutorialFinish tests.
	/// </summary>
	[System.NonSerialized]
	public int CurrentActiveGoal;

	/// <summary>
	/// These three are bound through GetAction. CanStartTutorial and SwitchState call them
	/// directly.
	/// </summary>
	UnityEngine.Events.UnityAction ActivationConditionCallback;
	UnityEngine.Events.UnityAction OnStartCallback;
	UnityEngine.Events.UnityAction OnEndCallback;

	/// <summary>
	/// The condition array holds only the conditions that were found, packed in order. The action
	/// array always holds four entries, one per tried index. So goal i's condition and action line
	/// up only while the conditions are defined from Goal0 upward with no gap.
	/// </summary>
	UnityEngine.Events.UnityAction[] GoalConditionCallbacks;
	UnityEngine.Events.UnityAction[] GoalActionCallbacks;

	/// <summary>
	/// Optional. Whether it is present decides if a completed item waits for a Next press or
	/// finishes at once.
	/// </summary>
	UnityEngine.Events.UnityAction OnNextCallback;

	/// <summary>
	/// Return slot for the parameterless callbacks: a checker presets it, invokes the callback, and
	/// reads it back. A callback that never writes it leaves the preset value as its answer.
	/// </summary>
	bool out_Condition;

	public bool HasOnNext {
		get {
			return OnNextCallback != null;
		}
	}

	/// <summary>
	/// Must run before any other method. It resets State and CurrentActiveGoal and fills every
	/// callback field and both arrays that the goal checks index into. Calling it again puts the
	/// item back to Ready with no goal started.
	/// </summary>
	public void Init()
	{
		State = TutorialManager.TutorialState.Ready;
		CurrentActiveGoal = -1;

		ActivationConditionCallback = Utils.GetAction(this, Name+"_ActivationCondition");
		OnStartCallback = Utils.GetAction(this, Name+"_OnStart");
		OnEndCallback = Utils.GetAction(this, Name+"_OnEnd");

		List<UnityEngine.Events.UnityAction> ConditionsList = new List<UnityEngine.Events.UnityAction>();
		List<UnityEngine.Events.UnityAction> ActionsList = new List<UnityEngine.Events.UnityAction>();
		// Tries goal indices 0 to 3, so an item has at most four goals. Merchant_02 defines all
		// four conditions and gets four goals; Welcome_01 defines none and gets zero.
		for (int i = 0; i < 4; ++i) {
			// A missing condition is skipped here. The action for the same index still goes
			// through GetAction and is always added.
			UnityEngine.Events.UnityAction conditionCallback = Utils.GetActionOrNull(this, Name+"_Goal"+i+"Conditions");
			if (conditionCallback != null)
				ConditionsList.Add(conditionCallback);

			UnityEngine.Events.UnityAction actionCallback = Utils.GetAction(this, Name+"_Goal"+i+"Actions");
			ActionsList.Add(actionCallback);
		}

		GoalConditionCallbacks = ConditionsList.ToArray();
		GoalActionCallbacks = ActionsList.ToArray();

		// Null when GetActionOrNull finds no OnNext for this name; HasOnNext reads this.
		OnNextCallback = Utils.GetActionOrNull (this, Name+"_OnNext");
	}

	/// <summary>
	/// Running is entered only from Ready and runs OnStart. WaitingNext and Finished are entered
	/// from any state, and Finished runs OnEnd every time it is entered. A target of Ready, or any
	/// other value, falls to default and does nothing, so only Init returns the item to Ready.
	/// </summary>
	public void SwitchState(TutorialManager.TutorialState nextState)
	{
		switch (nextState) {
		case TutorialManager.TutorialState.Running:
			if (State == TutorialManager.TutorialState.Ready) {
				State = TutorialManager.TutorialState.Running;
				// OnStart runs before GuiManager is marked dirty, so the flags it changes are
				// already set when the dirty components next update.
				OnStartCallback ();
				Manager.GuiManager.SetAllComponentsDirty ();
			}
			break;
		case TutorialManager.TutorialState.WaitingNext:
			State = TutorialManager.TutorialState.WaitingNext;
			Manager.GuiManager.SetAllComponentsDirty ();
			break;
		case TutorialManager.TutorialState.Finished:
			State = TutorialManager.TutorialState.Finished;
			OnEndCallback ();
			Manager.GuiManager.SetAllComponentsDirty ();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Counts the goal conditions that were found, from 0 to 4. Goal actions do not affect this
	/// count.
	/// </summary>
	public int GetGoalCount()
	{
		return GoalConditionCallbacks.Length;
	}

	/// <summary>
	/// Only a Ready item can start. out_Condition is preset to true, so an activation callback that
	/// leaves it untouched lets the item start. Combat_01, for example, writes false while the
	/// combat GUI is still animating, so the item stays Ready until a later poll.
	/// </summary>
	public bool CanStartTutorial()
	{
		if (State != TutorialManager.TutorialState.Ready)
			return false;

		out_Condition = true;
		ActivationConditionCallback ();

		return out_Condition;
	}

	/// <summary>
	/// Returns whether the item started. On false nothing changes, so the caller can simply try
	/// again on a later poll.
	/// </summary>
	public bool StartTutorial()
	{
		bool Result = CanStartTutorial ();

		if (Result)
			StartTutorialInternal ();

		return Result;
	}

	/// <summary>
	/// SwitchState runs OnStart while CurrentActiveGoal is still -1; the index becomes 0 only
	/// afterward. State is already Ready here, because CanStartTutorial checked it.
	/// </summary>
	void StartTutorialInternal()
	{
		SwitchState (TutorialManager.TutorialState.Running);
		CurrentActiveGoal = 0;
	}

	/// <summary>
	/// Tests the current goal without advancing it. out_Condition is preset to false, so a
	/// condition that never writes it keeps the goal open. Returns false when the item is not
	/// running or when every goal is done, which also keeps the array index in range.
	/// </summary>
	public bool IsCurrentGoalCompleted()
	{
		if (State != TutorialManager.TutorialState.Running)
			return false;

		if (CurrentActiveGoal >= GoalConditionCallbacks.Length)
			return false;

		out_Condition = false;
		GoalConditionCallbacks [CurrentActiveGoal] ();

		return out_Condition;
	}

	/// <summary>
	/// When the goal is met, runs its action and advances by one. A single call moves past at most
	/// one goal, so two goals that are already met need two calls.
	/// </summary>
	public bool CheckCompleteGoal()
	{
		bool completed = IsCurrentGoalCompleted ();

		if (completed)
			CompleteGoalInternal ();

		return completed;
	}

	/// <summary>
	/// The guards repeat the running check and bound the index by the action array, which always
	/// has four entries. For example, in Merchant_02 once water reaches 20 barrels, Goal0Actions
	/// moves the blink from water to food and CurrentActiveGoal goes from 0 to 1.
	/// </summary>
	void CompleteGoalInternal()
	{
		if (State != TutorialManager.TutorialState.Running)
			return;

		if (CurrentActiveGoal >= GoalActionCallbacks.Length)
			return;

		GoalActionCallbacks [CurrentActiveGoal] ();
		CurrentActiveGoal++;
	}

	/// <summary>
	/// Ends the item once CurrentActiveGoal has passed the last goal: with an OnNext it waits for
	/// the Next press, otherwise it finishes and runs OnEnd. Welcome_01 has zero goals and an
	/// OnNext, so right after start 0 &gt;= 0 and it moves to WaitingNext. Later calls do nothing
	/// because the item is no longer Running.
	/// </summary>
	public void CheckTutorialFinish()
	{
		if (State != TutorialManager.TutorialState.Running)
			return;
		if (CurrentActiveGoal >= GoalConditionCallbacks.Length) 
			SwitchState (HasOnNext ? TutorialManager.TutorialState.WaitingNext : TutorialManager.TutorialState.Finished);
	}

	/// <summary>
	/// Ignored unless the item is waiting. OnNext runs first. State is then set to Finished, and
	/// SwitchState still enters Finished, which runs OnEnd and marks the GUI dirty.
	/// </summary>
	public void OnNextPressed()
	{
		if (State != TutorialManager.TutorialState.WaitingNext)
			return;

		OnNextCallback ();
		State = TutorialManager.TutorialState.Finished;

		this.SwitchState (TutorialManager.TutorialState.Finished);
	}

	/*******************************************************/

	// Test

	void Test_00_Goal0Conditions()
	{
		// Always writes false, so a Test_00 item never gets past its one goal.
		out_Condition = false;
	}


	// Welcome

	void Welcome_01_OnStart()
	{
		// Sets the game month and the captain's cash to fixed values. It disables the four harbor
		// buildings and the sail-away highlight, fires event 0 on the harbor event manager, and
		// then marks the tavern GUI dirty.
		Singleton<LevelManager>.Instance.gameDB.CurrentTime.Month = 7;
		Singleton<LevelManager>.Instance.gameDB.Captain.Cash = 900;

		Singleton<HarborGUICoordinator> .Instance.HarborBack.TavernState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.NewspaperState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.MerchantState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.ShipwrightState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.SailAwayHighlight = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator>.Instance.EventManager.Fire (0);

		Singleton<HarborGUICoordinator> .Instance.TavernGUI.SetAllComponentsDirty ();
	}

	void Welcome_01_OnEnd()
	{
		// Puts back the Default highlight on the five targets that OnStart disabled. The month and
		// cash keep the values OnStart set.
		Singleton<HarborGUICoordinator> .Instance.HarborBack.TavernState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.NewspaperState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.MerchantState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.ShipwrightState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.SailAwayHighlight = BuildingHighlightType.Default;
	}

	/// <summary>
	/// Empty, but its presence makes HasOnNext true, so Welcome_01 waits for the Next press instead
	/// of finishing on its own.
	/// </summary>
	void Welcome_01_OnNext()
	{

	}

	void Welcome_02_OnStart()
	{
		// Same highlight pattern as Welcome_01, except that the tavern blinks while the other
		// buildings stay disabled.
		Singleton<HarborGUICoordinator> .Instance.HarborBack.TavernState = BuildingHighlightType.Blinking;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.NewspaperState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.MerchantState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.ShipwrightState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.SailAwayHighlight = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator>.Instance.EventManager.Fire (0);
	}

	void Welcome_02_OnEnd()
	{
		Singleton<HarborGUICoordinator> .Instance.HarborBack.TavernState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.NewspaperState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.MerchantState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.ShipwrightState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.SailAwayHighlight = BuildingHighlightType.Default;
	}

	void Welcome_02_Goal0Conditions()
	{
		// Met when the harbor's active item is the tavern and the harbor state is GUIOpened. The
		// first Shipwright, Merchant and Newspaper steps use the same test with their own
		// building.
		out_Condition = Singleton<HarborGUICoordinator>.Instance.HarborManager.activeItem == HarborBackgroundController.HarborItem.Tavern &&
			Singleton<HarborGUICoordinator>.Instance.HarborManager.gameState == HarborGameManager.HarborGameState.GUIOpened;
	}


	// Tavern

	void Tavern_01_OnStart()
	{
		// Changes the tavern GUI's display flags, sets IDOnlyForcedCrew to 0, and blocks closing,
		// then marks the GUI dirty so the changes show.
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.CaptainHidden = true;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.CrewShifted = true;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.HunterTabBlinking = true;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.IDOnlyForcedCrew = 0;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.CantClose = true;

		Singleton<HarborGUICoordinator> .Instance.TavernGUI.SetAllComponentsDirty ();
	}

	void Tavern_01_Goal0Conditions()
	{
		// Met when tab 1 is the selected class tab.
		out_Condition = Singleton<HarborGUICoordinator> .Instance.TavernGUI.ClassTabSelected == 1;
	}

	void Tavern_02_Goal0Conditions()
	{
		// Looks at the crew member at session index 0; the goal is met once that member's
		// ownership is Hired.
		CrewMember crew = Singleton<HarborGUICoordinator>.Instance.TavernGUI.GetCrewFromSession(0);
		out_Condition = crew.Ownership == CrewMember.OwnershipType.Hired;
	}
	void Tavern_02_OnNext()
	{
		// Confirms the tavern changes before hiding the GUI.
		Singleton<HarborGUICoordinator>.Instance.TavernGUI.ConfirmChanges ();
		Singleton<HarborGUICoordinator>.Instance.TavernGUI.HideGUI ();
	}


	// Shipwright

	void Shipwright_01_OnStart()
	{
		Singleton<HarborGUICoordinator> .Instance.HarborBack.TavernState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.NewspaperState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.MerchantState = BuildingHighlightType.Disabled;
		// Only the shipwright blinks. ForceShipwrightLevel is set to 4 before the player opens
		// that building.
		Singleton<HarborGUICoordinator> .Instance.HarborBack.ShipwrightState = BuildingHighlightType.Blinking;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.SailAwayHighlight = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator>.Instance.EventManager.Fire (0);

		Singleton<HarborGUICoordinator> .Instance.ShipwrightGUI.ForceShipwrightLevel = 4;
	}

	void Shipwright_01_OnEnd()
	{
		Singleton<HarborGUICoordinator> .Instance.HarborBack.TavernState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.NewspaperState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.MerchantState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.ShipwrightState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.SailAwayHighlight = BuildingHighlightType.Default;
	}

	void Shipwright_01_Goal0Conditions()
	{
		out_Condition = Singleton<HarborGUICoordinator>.Instance.HarborManager.activeItem == HarborBackgroundController.HarborItem.Shipwright && 
			Singleton<HarborGUICoordinator>.Instance.HarborManager.gameState == HarborGameManager.HarborGameState.GUIOpened;
	}

	void Shipwright_02_OnStart()
	{
		// Limits clicks to harpoon upgrades and blocks closing. Goal1Actions later lifts the
		// harpoon limit.
		Singleton<HarborGUICoordinator> .Instance.ShipwrightGUI.CanClickOnlyHarpoonUpgrades = true;
		Singleton<HarborGUICoordinator> .Instance.ShipwrightGUI.CantClose = true;
		Singleton<HarborGUICoordinator> .Instance.ShipwrightGUI.SetAllComponentsDirty ();
	}

	void Shipwright_02_Goal0Conditions()
	{
		// Met when upgrade index 8 is selected; Goal0Actions then makes the research button blink.
		out_Condition = Singleton<HarborGUICoordinator>.Instance.ShipwrightGUI.SelectedUpgradeIndex == 8;
	}

	void Shipwright_02_Goal0Actions()
	{
		Singleton<HarborGUICoordinator> .Instance.ShipwrightGUI.BlinkResearch = true;
		Singleton<HarborGUICoordinator> .Instance.ShipwrightGUI.SetAllComponentsDirty ();
	}

	void Shipwright_02_Goal1Conditions()
	{
		// Met when at least one current research in the current city is for harpoons.
		out_Condition = Singleton<LevelManager>.Instance.gameDB.Ship.CurrentResearches.Count (r => r.City == Singleton<LevelManager>.Instance.gameDB.CurrentCity && r.Upgrade == ShipsDB.ShipUpgradeType.Harpoons) > 0;
	}

	void Shipwright_02_Goal1Actions()
	{
		// Clears the harpoon-only restriction and the research blink once the harpoon research
		// exists.
		Singleton<HarborGUICoordinator>.Instance.ShipwrightGUI.CanClickOnlyHarpoonUpgrades = false;
		Singleton<HarborGUICoordinator>.Instance.ShipwrightGUI.BlinkResearch = false;
		Singleton<HarborGUICoordinator> .Instance.ShipwrightGUI.SetAllComponentsDirty ();
	}

	void Shipwright_02_OnNext()
	{
		// After both goals are done, Next closes the shipwright GUI.
		Singleton<HarborGUICoordinator>.Instance.ShipwrightGUI.Close ();
	}


	// Merchant

	void Merchant_01_OnStart()
	{
		Singleton<HarborGUICoordinator> .Instance.HarborBack.TavernState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.NewspaperState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.MerchantState = BuildingHighlightType.Blinking;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.ShipwrightState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.SailAwayHighlight = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator>.Instance.EventManager.Fire (0);
	}

	void Merchant_01_OnEnd()
	{
		Singleton<HarborGUICoordinator> .Instance.HarborBack.TavernState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.NewspaperState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.MerchantState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.ShipwrightState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.SailAwayHighlight = BuildingHighlightType.Default;
	}

	void Merchant_01_Goal0Conditions()
	{
		out_Condition = Singleton<HarborGUICoordinator>.Instance.HarborManager.activeItem == HarborBackgroundController.HarborItem.Merchant && 
			Singleton<HarborGUICoordinator>.Instance.HarborManager.gameState == HarborGameManager.HarborGameState.GUIOpened;
	}

	void Merchant_02_OnStart()
	{
		// Blocks closing and sets a barrel value per resource: water 20, food 10, grog 3, wood 5.
		// Goal0 to Goal3 compare against these exact numbers, and water starts blinking first.
		Singleton<HarborGUICoordinator> .Instance.MerchantGUI.CantClose = true;
		Singleton<HarborGUICoordinator> .Instance.MerchantGUI.BlockWaterAtBarrels = 20;
		Singleton<HarborGUICoordinator> .Instance.MerchantGUI.BlockFoodAtBarrels = 10;
		Singleton<HarborGUICoordinator> .Instance.MerchantGUI.BlockGrogAtBarrels = 3;
		Singleton<HarborGUICoordinator> .Instance.MerchantGUI.BlockWoodAtBarrels = 5;
		Singleton<HarborGUICoordinator> .Instance.MerchantGUI.BlinkWaterBuy = true;
		Singleton<HarborGUICoordinator> .Instance.MerchantGUI.SetAllComponentsDirty ();
	}

	void Merchant_02_Goal0Conditions()
	{
		// Requires an exact match: 19 or 21 barrels of water both keep this goal open.
		out_Condition = Singleton<HarborGUICoordinator>.Instance.MerchantGUI.GetResourceBarrels (ShipDB.ResourceType.Water) == 20;
	}
	void Merchant_02_Goal0Actions()
	{
		// Passes the blink from water to food. The Goal1 and Goal2 actions continue the chain to
		// grog and then wood, and Goal3 clears the last blink.
		Singleton<HarborGUICoordinator>.Instance.MerchantGUI.BlinkWaterBuy = false;
		Singleton<HarborGUICoordinator>.Instance.MerchantGUI.BlinkFoodBuy = true;
		Singleton<HarborGUICoordinator>.Instance.MerchantGUI.SetAllComponentsDirty ();
	}

	void Merchant_02_Goal1Conditions()
	{
		out_Condition = Singleton<HarborGUICoordinator>.Instance.MerchantGUI.GetResourceBarrels (ShipDB.ResourceType.Food) == 10;
	}
	void Merchant_02_Goal1Actions()
	{
		Singleton<HarborGUICoordinator>.Instance.MerchantGUI.BlinkFoodBuy = false;
		Singleton<HarborGUICoordinator>.Instance.MerchantGUI.BlinkGrogBuy = true;
		Singleton<HarborGUICoordinator>.Instance.MerchantGUI.SetAllComponentsDirty ();
	}

	void Merchant_02_Goal2Conditions()
	{
		out_Condition = Singleton<HarborGUICoordinator>.Instance.MerchantGUI.GetResourceBarrels (ShipDB.ResourceType.Grog) == 3;
	}
	void Merchant_02_Goal2Actions()
	{
		Singleton<HarborGUICoordinator>.Instance.MerchantGUI.BlinkGrogBuy = false;
		Singleton<HarborGUICoordinator>.Instance.MerchantGUI.BlinkWoodBuy = true;
		Singleton<HarborGUICoordinator>.Instance.MerchantGUI.SetAllComponentsDirty ();
	}

	void Merchant_02_Goal3Conditions()
	{
		out_Condition = Singleton<HarborGUICoordinator>.Instance.MerchantGUI.GetResourceBarrels (ShipDB.ResourceType.Wood) == 5;
	}
	void Merchant_02_Goal3Actions()
	{
		Singleton<HarborGUICoordinator>.Instance.MerchantGUI.BlinkWoodBuy = false;
		Singleton<HarborGUICoordinator>.Instance.MerchantGUI.SetAllComponentsDirty ();
	}

	void Merchant_02_OnNext()
	{
		// Applies the resource purchases before hiding the merchant GUI.
		Singleton<HarborGUICoordinator>.Instance.MerchantGUI.ApplyResourceChanges ();
		Singleton<HarborGUICoordinator>.Instance.MerchantGUI.HideGUI ();
	}

	// Newspaper

	void Newspaper_01_OnStart()
	{
		Singleton<HarborGUICoordinator> .Instance.HarborBack.TavernState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.NewspaperState = BuildingHighlightType.Blinking;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.MerchantState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.ShipwrightState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.SailAwayHighlight = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator>.Instance.EventManager.Fire (0);
	}

	void Newspaper_01_OnEnd()
	{
		Singleton<HarborGUICoordinator> .Instance.HarborBack.TavernState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.NewspaperState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.MerchantState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.ShipwrightState = BuildingHighlightType.Default;
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.SailAwayHighlight = BuildingHighlightType.Default;
	}

	void Newspaper_01_Goal0Conditions()
	{
		out_Condition = Singleton<HarborGUICoordinator>.Instance.HarborManager.activeItem == HarborBackgroundController.HarborItem.Newspaper && 
			Singleton<HarborGUICoordinator>.Instance.HarborManager.gameState == HarborGameManager.HarborGameState.GUIOpened;
	}

	void Newspaper_02_OnStart()
	{
		// Blinks the jobs entry and blocks closing the newspaper.
		Singleton<HarborGUICoordinator> .Instance.NewspaperGUI.JobsBlinking = true;
		Singleton<HarborGUICoordinator> .Instance.NewspaperGUI.CantClose = true; 
		Singleton<HarborGUICoordinator> .Instance.NewspaperGUI.SetAllComponentsDirty ();
	}

	void Newspaper_02_Goal0Conditions()
	{
		// Met once the jobs GUI is shown.
		out_Condition = Singleton<HarborGUICoordinator>.Instance.JobsGUI.IsShown ();
	}

	void Newspaper_02_Goal0Actions()
	{
		// Stops the jobs GUI from closing or switching back to news, and blinks the Accept
		// control.
		Singleton<HarborGUICoordinator> .Instance.JobsGUI.CantClose = true;
		Singleton<HarborGUICoordinator> .Instance.JobsGUI.CantSwitchToNews = true;
		Singleton<HarborGUICoordinator> .Instance.JobsGUI.BlinkAccept = true;
		Singleton<HarborGUICoordinator> .Instance.JobsGUI.SetAllComponentsDirty ();
	}

	void Newspaper_02_Goal1Conditions()
	{
		// Met once any quest has been accepted.
		out_Condition = Singleton<LevelManager>.Instance.gameDB.ActiveQuests.AcceptedQuests.Count > 0;
	}

	void Newspaper_02_Goal1Actions()
	{
		Singleton<HarborGUICoordinator> .Instance.JobsGUI.BlinkAccept = false;
		Singleton<HarborGUICoordinator> .Instance.JobsGUI.SetAllComponentsDirty ();
	}

	void Newspaper_02_OnNext()
	{
		// Next hides the jobs GUI.
		Singleton<HarborGUICoordinator>.Instance.JobsGUI.HideGUI ();
	}

	// Navigation

	void Settingsail_01_OnStart()
	{
		Singleton<HarborGUICoordinator> .Instance.HarborBack.TavernState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.NewspaperState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.MerchantState = BuildingHighlightType.Disabled;
		Singleton<HarborGUICoordinator> .Instance.HarborBack.ShipwrightState = BuildingHighlightType.Disabled;
		// Of the five harbor targets, only the tavern GUI's sail-away highlight blinks.
		Singleton<HarborGUICoordinator> .Instance.TavernGUI.SailAwayHighlight = BuildingHighlightType.Blinking;
		Singleton<HarborGUICoordinator>.Instance.EventManager.Fire (0);
	}

	void Settingsail_01_Goal0Conditions()
	{
		// Met once the asynchronous level load has finished and the current level type is
		// Navigation.
		out_Condition = Singleton<LevelManager>.Instance.AsyncLevelLoading.isDone && Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation;
	}

	void Crewarrangement_01_OnStart()
	{
		// Locks the navigation screen: the journal filters, events, pause, scroll and navigation
		// are blocked, navigation is limited to quests, and the captain GUI cannot open. The ship
		// GUI's expand control blinks. OnEnd unblocks only the filters and the blink; later steps
		// lift some of the other blocks.
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockEvents = true;
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockPause = true;
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockScroll = true;
		Singleton<NavigationGUICoordinator> .Instance.EventManager.CanOnlyNavigateOnQuests = true;
		Singleton<NavigationGUICoordinator> .Instance.ShipGUI2.BlinkExpand = true;
		Singleton<NavigationGUICoordinator> .Instance.CaptainGUI2.CantOpen = true;
		Singleton<NavigationGUICoordinator>.Instance.EventManager.BlockNavigation = true;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Crewarrangement_01_OnEnd()
	{
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.ShipGUI2.BlinkExpand = false;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Crewarrangement_01_Goal0Conditions()
	{
		// Met once the ship GUI is shown.
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.ShipGUI2.IsShown ();
	}

	void Crewarrangement_02_OnStart()
	{
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = true;
		// Blinks the quarterdeck and crew 204, the same pair that the goal condition checks.
		Singleton<NavigationGUICoordinator> .Instance.ShipGUI2.BlinkCompartment = ShipsDB.ShipCompartmentType.Quarterdeck;
		Singleton<NavigationGUICoordinator> .Instance.ShipGUI2.BlinkCrew = 204;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Crewarrangement_02_OnEnd()
	{
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = false;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Crewarrangement_02_Goal0Conditions()
	{
		// Met when any assignment places crew index 204 in the quarterdeck. FirstOrDefault returns
		// null when none does.
		out_Condition = (Singleton<LevelManager>.Instance.gameDB.Ship.Assignments.FirstOrDefault (a => a.CrewIndex == 204 && a.Compartment == ShipsDB.ShipCompartmentType.Quarterdeck) != null);
	}

	void Crewarrangement_02_Goal0Actions()
	{
		// Clears the compartment blink and sets BlinkCrew to -2, the value later steps also use
		// when clearing blinks. It also disables dragging.
		Singleton<NavigationGUICoordinator> .Instance.ShipGUI2.BlinkCompartment = ShipsDB.ShipCompartmentType.NoCompartment;
		Singleton<NavigationGUICoordinator> .Instance.ShipGUI2.BlinkCrew = -2;
		Singleton<NavigationGUICoordinator> .Instance.ShipGUI2.DisableDrag = true;
		Singleton<NavigationGUICoordinator> .Instance.UpdateAllGUI ();
	}

	void Crewarrangement_02_OnNext()
	{
		// Collapses the ship GUI and blocks the whales and winds filters. OnEnd runs right after
		// this OnNext and sets all three filter blocks to false.
		Singleton<NavigationGUICoordinator> .Instance.ShipGUI2.SetExpanded (false);
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = true;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_01_OnStart()
	{
		// Leaves only the winds filter usable and makes it blink along with the wind rose. The
		// ship GUI cannot open during this step.
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlinkWindsFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.NavigationGUI.WindRoseBlinking = true;
		Singleton<NavigationGUICoordinator> .Instance.ShipGUI2.CantOpen = true;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_01_OnEnd()
	{
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.NavigationGUI.WindRoseBlinking = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlinkWindsFilter = false;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_01_Goal0Conditions()
	{
		// Met once the winds filter is active in the game's GUI config.
		out_Condition = Singleton<LevelManager>.Instance.gameDB.GUIConfig.WindsFilterActive;
	}

	void Navigation_02_OnStart()
	{
		// Leaves only the journal filter usable and makes it blink.
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlinkJournalFilter = true;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_02_OnEnd()
	{
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlinkJournalFilter = false;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_02_Goal0Conditions()
	{
		// Met once the journal is shown; Goal0Actions then blinks quest 0.
		out_Condition = Singleton<NavigationGUICoordinator> .Instance.JournalGUI.IsShown ();
	}

	void Navigation_02_Goal0Actions()
	{
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlinkQuest = 0;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_02_Goal1Conditions()
	{
		// A null selection counts as not met. Otherwise the goal is met only for quest ID 0, the
		// quest that Goal0Actions blinks.
		Quest quest = Singleton<NavigationGUICoordinator> .Instance.JournalGUI.GetSelectedQuest ();
		if (quest == null) {
			out_Condition = false;
			return;
		}
		out_Condition = quest.ID == 0;
	}

	void Navigation_02_Goal1Actions()
	{
		// Clears the quest blink with -1, blinks the go-to-quest button, and unblocks scrolling.
		// Goal2Actions blocks scrolling again once that button has been clicked.
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlinkQuest = -1;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlinkGoToQuest = true;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockScroll = false;
	}

	void Navigation_02_Goal2Conditions()
	{
		out_Condition = Singleton<NavigationGUICoordinator> .Instance.JournalGUI.GoToQuestClicked;
	}

	void Navigation_02_Goal2Actions()
	{
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockScroll = true;
	}

	void Navigation_02_OnNext()
	{
		// Collapses the journal after the go-to-quest click.
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.SetExpanded (false);
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_03_OnStart()
	{
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = true;
		// Blinks quest 0 on the map and unblocks navigation. OnEnd clears that blink with -1 and
		// blocks navigation again.
		Singleton<NavigationGUICoordinator> .Instance.QuestMapManager.BlinkQuest = 0;
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockNavigation = false;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_03_OnEnd()
	{
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.QuestMapManager.BlinkQuest = -1;
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockNavigation = true;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_03_Goal0Conditions()
	{
		// Met once the ship has at least one sub-path.
		out_Condition = Singleton<NavigationGUICoordinator> .Instance.Ship.GetSubPaths ().Count > 0;
	}

	void Navigation_03_Goal0Actions()
	{
		// Unblocks pause and blinks the play control; Goal1 then waits for the event manager to be
		// running.
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockPause = false;
		Singleton<NavigationGUICoordinator> .Instance.NavigationGUI.PlayBlinking = true;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_03_Goal1Conditions()
	{
		// Met once the event manager reports that it is running.
		out_Condition = Singleton<NavigationGUICoordinator> .Instance.EventManager.IsRunning ();
	}

	void Navigation_03_Goal1Actions()
	{
		// Stops the play blink once time is running.
		Singleton<NavigationGUICoordinator> .Instance.NavigationGUI.PlayBlinking = false;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_04_OnStart()
	{
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockNavigation = false;
		// Pauses first and then sets BlockPause. OnNext later calls SetPause(false), and OnEnd
		// clears BlockPause.
		Singleton<NavigationGUICoordinator> .Instance.EventManager.SetPause (true);
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockPause = true;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_04_OnEnd()
	{
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockPause = false;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_04_OnNext()
	{
		// Forces one event by its id with a fixed TimeStamp and then unpauses. Navigation_05
		// starts only once that event's popup is active.
		Singleton<NavigationGUICoordinator> .Instance.EventsManager.ForceEvent ("15015", new TimeStamp(4, 7, 1818));
		Singleton<NavigationGUICoordinator> .Instance.EventManager.SetPause (false);
	}

	void Navigation_05_ActivationCondition()
	{
		// Activation waits for the events popup to be active.
		out_Condition = Singleton<NavigationGUICoordinator> .Instance.EventsManager.IsPopupActive;
	}

	void Navigation_05_OnStart()
	{
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = true;
		// Moves the events GUI to x = 3; OnEnd moves it back to zero.
		Singleton<NavigationGUICoordinator> .Instance.EventsGUI.transform.localPosition = new Vector3 (3, 0, 0);
		Singleton<NavigationGUICoordinator> .Instance.EventsGUI.BlinkOptions = true;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Navigation_05_OnEnd()
	{
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.EventsGUI.transform.localPosition = Vector3.zero;
		Singleton<NavigationGUICoordinator> .Instance.EventsGUI.BlinkOptions = false;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
		// Recomputes the combat dice of each hired crew member.
		foreach (CrewMember cm in Singleton<LevelManager>.Instance.gameDB.GetHiredCrewMembers()) {
			Singleton<DBUtils>.Instance.UpdateCrewMemberCombatDices (cm);
		}
	}

	void Navigation_05_Goal0Conditions()
	{
		// Sets BlockNavigation on every poll, whether or not the popup has reached Popup2.
		out_Condition = Singleton<NavigationGUICoordinator> .Instance.EventsGUI.EventState == EventsGUIManager.EventGUIState.Popup2;
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockNavigation = true;
	}

	// Deployment

	void Deployment_01_ActivationCondition()
	{
		// Waits until at least one quest is visible and the event manager is not running.
		out_Condition = Singleton<DBUtils>.Instance.GetVisibleQuests().Count > 0 &&
						!Singleton<NavigationGUICoordinator>.Instance.EventManager.IsRunning();
	}

	void Deployment_01_OnStart()
	{
		// Blocks pause during this step.
		Singleton<NavigationGUICoordinator>.Instance.EventManager.BlockPause = true;
	}

	/// <summary>
	/// Coroutine that Deployment_01_OnNext starts right after StartCombat2. It reshapes the new
	/// combat for the tutorial, and Deployment_03_Goal1Actions later undoes part of it by
	/// reinserting the actors stashed in Manager.predeployed.
	/// </summary>
	IEnumerator SetupCombat()
	{
		// Waits one frame and then until the combat GUI is idle, so the edits below run only after
		// the combat's opening animations.
		yield return new WaitForEndOfFrame ();
		yield return new WaitWhile (() => Singleton<NavigationGUICoordinator>.Instance.CombatGUI.IsAnimationBusy());


		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantSwitchDice = true;
		// Removes the last whaleboat. Last with a predicate throws if there is no whaleboat at
		// all.
		NewCombatActor lastBoat = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.Last (a => a.Actor == NewCombatActorSpec.ActorType.Whaleboat);
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.Remove (lastBoat);

		// Predeploys five actors by id. Three of them, those in notInDeployment, are then taken
		// out of the combat and kept aside.
		int[] predeployActors = new int[]{ 203, 200, 207, 202, 5 };
		int[] notInDeployment = new int[]{ 203, 200, 207 };
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.PredeploySea (predeployActors);
		// Keeps references to those actor objects before removing them, so Deployment_03 can put
		// the same objects back.
		Manager.predeployed = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.Where (a => a.Side == NewCombatManager.CombatSide.Player && notInDeployment.Contains (a.IDRef)).ToList ();
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.RemoveAll (a => Manager.predeployed.Contains (a));

		// Also stashes the parent boat of the first kept actor. This needs predeployed to hold at
		// least one actor; First throws otherwise.
		NewCombatActor notInDeploymentBoat = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.First (a => a.ID == Manager.predeployed [0].IDParentActor);
		Manager.predeployed.Add (notInDeploymentBoat);
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.Remove (notInDeploymentBoat);

		// Removes these ids, -1 included, from the deployable list. What remains is what
		// Deployment_03 waits to see emptied.
		int[] removeActors = new int[]{ 201, 204, 205, 206, -1 };
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.RemoveDeployableActors(removeActors);
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();








		// Keeps the first enemy and turns it into a level 2 narwhal with 10 HP and no active
		// abilities, with Dive and CrashDive marked as used in its current deck. Every other enemy
		// is removed next.
		NewCombatActor enemy = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.First (a => a.Side == NewCombatManager.CombatSide.Enemy);
		enemy.Actor = NewCombatActorSpec.ActorType.Narwhal;
		enemy.Level = 2;
		enemy.HP = 10;
		enemy.ActiveAbilities.Clear ();
		enemy.CommandsUsedCurrentDeck.Add (NewCombatCommandSpec.CommandType.Dive);
		enemy.CommandsUsedCurrentDeck.Add (NewCombatCommandSpec.CommandType.CrashDive);

		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.RemoveAll (a => a.Side == NewCombatManager.CombatSide.Enemy && a != enemy);

		// Forces the AI's TuskStrike onto actor 203 and fixes the random combat condition to
		// ClearWaters.
		ForcedAITarget forcedAiTarget = new ForcedAITarget ();
		forcedAiTarget.Command = NewCombatCommandSpec.CommandType.TuskStrike;
		forcedAiTarget.ActorIDRef = 203;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.ForcedAiTargets.Add (forcedAiTarget);

		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.ForcedCondition = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.ForcedRandomCondition = NewCombatConditionSpec.ConditionType.ClearWaters;
	}

	void Deployment_01_OnNext()
	{
		// Starts the combat and then runs the setup through Manager.StartCoroutine, because this
		// class does not derive from MonoBehaviour and cannot start coroutines itself.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.NavCombatManager.StartCombat2 (EnemiesDB.EnemyType.Creature);
		Manager.StartCoroutine (SetupCombat ());
	}




	void Deployment_02_ActivationCondition()
	{
		// Waits until the combat GUI has finished animating.
		out_Condition = !Singleton<NavigationGUICoordinator>.Instance.CombatGUI.IsAnimationBusy();
	}

	void Deployment_02_OnStart()
	{
		// Locks every deployment action, Continue included, and blinks the deployable actors, then
		// marks the combat GUI dirty.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantClear = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantAutoassign = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantUnassign = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantAssign = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantSelectDeployedActors = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkDeployableActors = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantContinue = true;

		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();
	}

	void Deployment_02_Goal0Conditions()
	{
		// Met when deployable actor 0 is the one selected.
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.DeployActorSelected == 0;
	}

	void Deployment_02_OnNext()
	{

	}

	void Deployment_03_OnStart()
	{
		// Unlocks only assigning, and moves the blink to the crew slots and the assign button.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkDeployableActors = false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkAllCrewSlots = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkAssign = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantAssign = false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();
	}

	void Deployment_03_Goal0Conditions()
	{
		// Met when no deployable actors remain.
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.DeployableActors.Count == 0;
	}

	void Deployment_03_Goal0Actions()
	{
		// Enables and blinks Continue, and makes the combat stop at the BeginTurn round; Goal1
		// then waits for the result to be Going.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantContinue = false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkContinue = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkAssign = false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();

		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.StopRound = NewCombatManager.CombatRound.BeginTurn;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.StopCombatOnPhase = true;
	}

	void Deployment_03_Goal1Conditions()
	{
		// Met while the combat result is Going.
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Result == NewCombatManager.CombatResult.Going;
	}

	void Deployment_03_Goal1Actions()
	{
		// Puts the actors stashed by SetupCombat back at the front of Actors, then queues effects
		// that re-initialise actor ids and modifiers.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.InsertRange (0, this.Manager.predeployed);
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.AddEffect(NewCombatEffectSpec.EffectType2.InitActorIDs);
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.AddEffect(NewCombatEffectSpec.EffectType2.InitActorModifiers);

		NewCombatActor enemy = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.First (a => a.Side == NewCombatManager.CombatSide.Enemy);
		NewCombatActor firstWhaleboat = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.First (a => a.Actor == NewCombatActorSpec.ActorType.Whaleboat);
		// Player actors whose parent is the first whaleboat. After the insert, that boat is looked
		// up from the front of the list.
		List<NewCombatActor> overboardActors = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.Where (a => a.Side == NewCombatManager.CombatSide.Player && a.IDParentActor == firstWhaleboat.ID).ToList ();

		foreach (NewCombatActor a in overboardActors) {
			// Sets each of these actors to half its maximum health, rounded, so a maximum of 10
			// gives 5 HP. It then adds Overboard, passing the enemy's id and the actor's id.
			a.HP = Mathf.RoundToInt (Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatUtils.GetMaxHealth (a) * 0.5f);
			Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.AddStatusNoCheck (NewCombatStatusSpec.StatusType.Overboard, enemy.ID, a.ID, new List<int> (), -1);
		}
	}

	// Combat

	void Combat_01_ActivationCondition()
	{
		// Waits until no combat animation is running.
		out_Condition = !Singleton<NavigationGUICoordinator>.Instance.CombatGUI.IsAnimationBusy ();
	}

	void Combat_01_OnStart()
	{
		// Blocks retreat and command cancelling, and blinks enemies, player statuses and Continue.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantRetreat = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkEnemyActors = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkPlayerStatuses = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkContinue = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantCancelCommand = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();
	}

	/// <summary>
	/// Empty, but it makes Combat_01 wait for the Next press.
	/// </summary>
	void Combat_01_OnNext()
	{
	}

	void Combat_02_ActivationCondition()
	{
		out_Condition = !Singleton<NavigationGUICoordinator>.Instance.CombatGUI.IsAnimationBusy();
	}

	void Combat_02_OnStart()
	{
		// Combat stops at Roll, and the roll for actor 202 is forced.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.StopRound = NewCombatManager.CombatRound.Roll;

		ForcedDiceRoll forcedDiceRoll = new ForcedDiceRoll();
		forcedDiceRoll.ActorIDRef = 202;
		forcedDiceRoll.RollIndex = 3; // Has to be 3
		Singleton<NavigationGUICoordinator> .Instance.CombatGUI.BlinkEnemyActors = false;
		Singleton<NavigationGUICoordinator> .Instance.CombatGUI.BlinkPlayerStatuses = false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.ForcedDiceRolls.Add (forcedDiceRoll);

		// Resets the selected dice of the player actor with IDRef 0 to index 0. Combat_03,
		// Combat_04 and Combat_05 repeat this reset.
		NewCombatActor boat = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.First (a => a.IDRef == 0 && a.Side == NewCombatManager.CombatSide.Player);
		boat.SelectedDice = 0;
	}

	void Combat_02_Goal0Conditions()
	{
		// Met when the round reaches Roll; the action then moves StopRound to PlayerTurn.
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Round == NewCombatManager.CombatRound.Roll;
	}

	void Combat_02_Goal0Actions()
	{
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.StopRound = NewCombatManager.CombatRound.PlayerTurn;
	}

	void Combat_03_ActivationCondition()
	{
		out_Condition = !Singleton<NavigationGUICoordinator>.Instance.CombatGUI.IsAnimationBusy();
	}

	void Combat_03_OnStart()
	{
		// Only command 202 can be clicked, and it blinks. The forced AI target list is cleared
		// before the new one is added, so TuskStrike now aims at 202 instead of 203.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantClickOnCommandsExcept = 202;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkCommand = 202;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantContinue = true;

		ForcedAITarget forcedAiTarget = new ForcedAITarget ();
		forcedAiTarget.Command = NewCombatCommandSpec.CommandType.TuskStrike;
		forcedAiTarget.ActorIDRef = 202;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.ForcedAiTargets.Clear ();
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.ForcedAiTargets.Add (forcedAiTarget);

		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();

		NewCombatActor boat = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.First (a => a.IDRef == 0 && a.Side == NewCombatManager.CombatSide.Player);
		boat.SelectedDice = 0;
	}

	void Combat_03_Goal0Conditions()
	{
		// Met while a command is being assigned; Goal1 waits for that assignment to end.
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CommandBeingAssigned != null;
	}

	void Combat_03_Goal0Actions()
	{
		// Blinks the enemy commands and clears the command blink and click limit with -2.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkEnemyCommands = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkCommand = -2;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantClickOnCommandsExcept = -2;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();
	}

	void Combat_03_Goal1Conditions()
	{
		// Met when no command is being assigned any more.
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CommandBeingAssigned == null;
	}

	void Combat_03_Goal1Actions()
	{
		// Lets the combat run past phases again, and enables and blinks Continue.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.StopCombatOnPhase = false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantContinue= false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkContinue = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkEnemyCommands = false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();
	}

	void Combat_04_ActivationCondition()
	{
		// Starts in the EnemyPlan round, and only once animations have ended.
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Round == NewCombatManager.CombatRound.EnemyPlan &&
			!Singleton<NavigationGUICoordinator>.Instance.CombatGUI.IsAnimationBusy ();
	}

	void Combat_04_OnStart()
	{
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantContinue = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkContinue = false;
		// Re-enables dice switching, which SetupCombat had locked, and blinks the switcher for
		// 202.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantSwitchDice = false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkCabinBoyDiceSwitcher = 202;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();

		NewCombatActor boat = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.First (a => a.IDRef == 0 && a.Side == NewCombatManager.CombatSide.Player);
		boat.SelectedDice = 0;
	}

	void Combat_04_Goal0Conditions()
	{
		NewCombatActor cabinBoy = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.First (a => a.IDRef == 202 && a.Side == NewCombatManager.CombatSide.Player);
		// Met when the first face of actor 202's selected dice is CabinBoy. First throws if there
		// is no player actor 202.
		out_Condition = cabinBoy.Dices [cabinBoy.SelectedDice].Faces [0].Face == NewCombatDice.FaceType.CabinBoy;
	}

	void Combat_04_Goal0Actions()
	{
		// Stops at Roll again and locks switching. The forced rolls are replaced by a single roll
		// index 1 for actor 0.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.StopRound = NewCombatManager.CombatRound.Roll;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.StopCombatOnPhase = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkCabinBoyDiceSwitcher = -2;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantSwitchDice = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkContinue = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantContinue = false;

		ForcedDiceRoll forcedDiceRoll = new ForcedDiceRoll();
		forcedDiceRoll.ActorIDRef = 0;
		forcedDiceRoll.RollIndex = 1;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.ForcedDiceRolls.Clear ();
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.ForcedDiceRolls.Add (forcedDiceRoll);
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();
	}

	void Combat_04_Goal1Conditions()
	{
		// Met when the round reaches Roll; the action then moves StopRound to PlayerTurn and locks
		// Continue.
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Round == NewCombatManager.CombatRound.Roll;
	}

	void Combat_04_Goal1Actions()
	{
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.StopRound = NewCombatManager.CombatRound.PlayerTurn;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkContinue = false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantContinue = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();
	}

	void Combat_05_ActivationCondition()
	{
		// Waits until no combat animation is running.
		out_Condition = !Singleton<NavigationGUICoordinator>.Instance.CombatGUI.IsAnimationBusy();
	}

	void Combat_05_OnStart()
	{
		// Only command 0 can be clicked, and it blinks.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantClickOnCommandsExcept = 0;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkCommand = 0;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();

		NewCombatActor boat = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Actors.First (a => a.IDRef == 0 && a.Side == NewCombatManager.CombatSide.Player);
		boat.SelectedDice = 0;
	}

	void Combat_05_Goal0Conditions()
	{
		// Goal0 is met while a command is being assigned, and Goal1 once that assignment has
		// ended.
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CommandBeingAssigned != null;
	}

	void Combat_05_Goal0Actions()
	{
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkEnemyActors = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkCommand = -2;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();
	}

	void Combat_05_Goal1Conditions()
	{
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CommandBeingAssigned == null;
	}

	void Combat_05_Goal1Actions()
	{
		// Releases the phase stop and lets the player continue, with the enemy blink cleared.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.StopCombatOnPhase = false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CantContinue = false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkContinue = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkEnemyActors = false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();
	}

	void Combat_06_ActivationCondition()
	{
		// Starts once the combat result is no longer Going.
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.CombatGUI.CombatManager.Result != NewCombatManager.CombatResult.Going;
	}

	void Combat_06_OnStart()
	{
		// Blinks the victory popup's close control and stops the Continue blink.
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkCloseVictoryPopup = true;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.BlinkContinue = false;
		Singleton<NavigationGUICoordinator>.Instance.CombatGUI.SetAllComponentsDirty ();
	}

	void Combat_06_Goal0Conditions()
	{
		// Met once the post-combat GUI is shown.
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.PostCombatGUI.IsShown ();
	}

	void Combat_07_OnStart()
	{
		// Moves the post-combat GUI to x = -3, blinks load, and blocks both unloading and closing.
		Singleton<NavigationGUICoordinator>.Instance.PostCombatGUI.transform.localPosition = new Vector3(-3, 0, 0);
		Singleton<NavigationGUICoordinator>.Instance.PostCombatGUI.BlinkLoad = true;
		Singleton<NavigationGUICoordinator>.Instance.PostCombatGUI.BlockUnload = true;
		Singleton<NavigationGUICoordinator>.Instance.PostCombatGUI.BlockClose = true;
		Singleton<NavigationGUICoordinator>.Instance.PostCombatGUI.SetAllComponentsDirty ();
	}

	void Combat_07_Goal0Conditions()
	{
		// Met when the whale's blubber barrels reach 0; Goal1 then waits for food to reach 0.
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.PostCombatGUI.GetWhaleCurrentBarrels(ShipDB.ResourceType.Blubber) == 0;
	}

	void Combat_07_Goal0Actions()
	{

	}

	void Combat_07_Goal1Conditions()
	{
		out_Condition = Singleton<NavigationGUICoordinator>.Instance.PostCombatGUI.GetWhaleCurrentBarrels(ShipDB.ResourceType.Food) == 0;
	}

	void Combat_07_Goal1Actions()
	{
		// Only after both resources are at 0 is closing unblocked and blinked. Goal2 waits for the
		// GUI to close.
		Singleton<NavigationGUICoordinator>.Instance.PostCombatGUI.BlinkClose = true;
		Singleton<NavigationGUICoordinator>.Instance.PostCombatGUI.BlockClose = false;
		Singleton<NavigationGUICoordinator>.Instance.PostCombatGUI.SetAllComponentsDirty ();
	}

	void Combat_07_Goal2Conditions()
	{
		// Met once the post-combat GUI is no longer shown.
		out_Condition = !Singleton<NavigationGUICoordinator>.Instance.PostCombatGUI.IsShown ();
	}

	// Whale Areas
	
	void Whalingareas_01_OnStart()
	{
		// Makes modifier 26 visible and spotted through fog of war. Each of the three First calls
		// throws if no modifier has ID 26.
		Singleton<LevelManager>.Instance.gameDB.Modifiers.Modifiers.First (m => m.ID == 26).Visible = true;
		Singleton<LevelManager>.Instance.gameDB.Modifiers.Modifiers.First (m => m.ID == 26).FogOfWarSpotted = true;
		Singleton<LevelManager>.Instance.gameDB.Modifiers.Modifiers.First (m => m.ID == 26).FogOfWarVisible = true;

		// Same lock set as Crewarrangement_01_OnStart, except that the ship GUI's expand blink is
		// off.
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockJournalFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWindsFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockEvents = true;
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockPause = true;
		Singleton<NavigationGUICoordinator> .Instance.EventManager.BlockScroll = true;
		Singleton<NavigationGUICoordinator> .Instance.EventManager.CanOnlyNavigateOnQuests = true;
		Singleton<NavigationGUICoordinator> .Instance.ShipGUI2.BlinkExpand = false;
		Singleton<NavigationGUICoordinator> .Instance.CaptainGUI2.CantOpen = true;
		Singleton<NavigationGUICoordinator>.Instance.EventManager.BlockNavigation = true;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Whalingareas_01_OnNext()
	{
	}

	void Whalingareas_02_OnStart()
	{
		// Unblocks and blinks the whales filter.
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = false;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlinkWhalesFilter = true;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Whalingareas_02_Goal0Conditions()
	{
		// Met once the whales filter is active in the game's GUI config.
		out_Condition = Singleton<LevelManager>.Instance.gameDB.GUIConfig.WhalesFilterActive;
	}

	void Whalingareas_02_Goal0Actions()
	{
		// Blocks the filter again and lights the blink object of modifier 26 on the map.
		// Endtutorial_01_OnStart turns that blink off.
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlockWhalesFilter = true;
		Singleton<NavigationGUICoordinator> .Instance.JournalGUI.BlinkWhalesFilter = false;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();


		// Blink modifier in map
		NavigationModifierComponent modifierComponent = Singleton<DBUtils> .Instance.ModifiersManager.GetGameObjectFromModifier (26).GetComponent<NavigationModifierComponent> ();
		modifierComponent.Blink.SetActive (true);
	}

	void Whalingareas_02_Goal1Conditions()
	{
		// Always met, so Goal1 completes on the first check after Goal0 and the item then waits
		// for Next.
		out_Condition = true;
	}

	void Whalingareas_02_Goal1Actions()
	{

	}

	/// <summary>
	/// Empty, but its presence keeps Whalingareas_02 waiting for the Next press after its goals.
	/// </summary>
	void Whalingareas_02_OnNext()
	{

	}

	// End

	void Endtutorial_01_OnStart()
	{
		// Stop modifier blinking from prev tutorial item
		NavigationModifierComponent modifierComponent = Singleton<DBUtils> .Instance.ModifiersManager.GetGameObjectFromModifier (26).GetComponent<NavigationModifierComponent> ();
		modifierComponent.Blink.SetActive (false);
		// Blocks the whales filter again and stops its blink.
		Singleton<NavigationGUICoordinator>.Instance.JournalGUI.BlockWhalesFilter = true;
		Singleton<NavigationGUICoordinator>.Instance.JournalGUI.BlinkWhalesFilter = false;
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI ();
	}

	void Endtutorial_01_OnNext()
	{
		// Next on this last item ends the whole tutorial through Manager.
		Manager.EndTutorial ();
	}
}
