using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the harbour: follows the building under the mouse, opens the screen of the building that
/// is clicked (tavern, newspaper, merchant, shipwright) and returns to the city view when that
/// screen closes. While a screen (or the arrival report) is open the buildings do not react.
/// </summary>
public class HarborGameManager : MonoBehaviour
{
	public enum HarborGameState
	{
		Idle,
		GUIOpened
	}

	public HarborBackgroundController HarborBack;

	[NonSerialized]
	public HarborGameState gameState;
	[NonSerialized]
	public HarborBackgroundController.HarborItem activeItem;
	/// <summary>
	/// The members fired when the tavern's changes were last confirmed (read by the achievements).
	/// </summary>
	[NonSerialized]
	public List<CrewMember> lastFiredMembers;

	private HarborEventManager harborEventManager;

	private void OnEnable()
	{
		harborEventManager = FindObjectOfType<HarborEventManager>();
		harborEventManager.RegisterTo(OnActiveMeshChanged, HarborEventManager.EventType.ACTIVE_MESH_CHANGED);
		harborEventManager.RegisterTo(OnActiveMeshSelected, HarborEventManager.EventType.ACTIVE_MESH_SELECTED);
		// The events each screen fires when it closes.
		harborEventManager.RegisterTo(OnGUIClosed, HarborEventType.StatsApplied);
		harborEventManager.RegisterTo(OnGUIClosed, HarborEventManager.HarborEventType.OnCloseNewspaper);
		harborEventManager.RegisterTo(OnGUIClosed, HarborEventManager.HarborEvent.CloseQuests);
		harborEventManager.RegisterTo(OnGUIClosed, HarborEventManager.HarborEvent.ContinueGame);
		harborEventManager.RegisterTo(OnGUIClosed, HarborEventManager.HarborEventType.CaptainOutOfModal);
		harborEventManager.RegisterTo(OnGUIClosed, HarborEventManager.Slot.ShipUpgradesClosed);
		// The arrival report is a screen too: the buildings wait until it closes.
		harborEventManager.RegisterTo(OnReportOpened, HarborEventManager.HarborGUIType.DEF_NAV_REPORT);
		harborEventManager.RegisterTo(OnGUIClosed, HarborEventManager.HarborGUIType.DEF_CLOSE_NAV_REPORT);
	}

	private void OnDisable()
	{
		harborEventManager.UnregisterTo(OnActiveMeshChanged, HarborEventManager.EventType.ACTIVE_MESH_CHANGED);
		harborEventManager.UnregisterTo(OnActiveMeshSelected, HarborEventManager.EventType.ACTIVE_MESH_SELECTED);
		harborEventManager.UnregisterTo(OnGUIClosed, HarborEventType.StatsApplied);
		harborEventManager.UnregisterTo(OnGUIClosed, HarborEventManager.HarborEventType.OnCloseNewspaper);
		harborEventManager.UnregisterTo(OnGUIClosed, HarborEventManager.HarborEvent.CloseQuests);
		harborEventManager.UnregisterTo(OnGUIClosed, HarborEventManager.HarborEvent.ContinueGame);
		harborEventManager.UnregisterTo(OnGUIClosed, HarborEventManager.HarborEventType.CaptainOutOfModal);
		harborEventManager.UnregisterTo(OnGUIClosed, HarborEventManager.Slot.ShipUpgradesClosed);
		harborEventManager.UnregisterTo(OnReportOpened, HarborEventManager.HarborGUIType.DEF_NAV_REPORT);
		harborEventManager.UnregisterTo(OnGUIClosed, HarborEventManager.HarborGUIType.DEF_CLOSE_NAV_REPORT);
	}

	private void OnReportOpened()
	{
		gameState = HarborGameState.GUIOpened;
	}

	/// <summary>
	/// The hovered building is highlighted only while no screen is open.
	/// </summary>
	private void OnActiveMeshChanged()
	{
		if (gameState != HarborGameState.Idle)
			return;
		activeItem = HarborBack.ActiveItem;
		HarborBack.ChangeHighlight(activeItem);
	}

	/// <summary>
	/// Opens the screen of the clicked building through the event its screen listens to.
	/// </summary>
	private void OnActiveMeshSelected()
	{
		if (gameState != HarborGameState.Idle || HarborBack.ActiveItem == HarborBackgroundController.HarborItem.Background)
			return;

		activeItem = HarborBack.ActiveItem;
		gameState = HarborGameState.GUIOpened;
		HarborBack.ChangeActivation(activeItem);

		switch (activeItem)
		{
		case HarborBackgroundController.HarborItem.Tavern:
			harborEventManager.Fire(HarborEventType.RefreshTavern);
			break;
		case HarborBackgroundController.HarborItem.Newspaper:
			harborEventManager.Fire(HarborEventManager.HarborEvent.OpenNewspaper);
			break;
		case HarborBackgroundController.HarborItem.Merchant:
			harborEventManager.Fire(HarborEventManager.HarborEvent.ShowMerchantGUI);
			break;
		case HarborBackgroundController.HarborItem.Shipwright:
			harborEventManager.Fire(HarborEventManager.HarborEventType.CaptainModal);
			break;
		}
		harborEventManager.Fire(HarborEventType.AnimationComplete);
	}

	/// <summary>
	/// Back to the city view, with the building under the mouse highlighted again.
	/// </summary>
	private void OnGUIClosed()
	{
		if (gameState != HarborGameState.GUIOpened)
			return;

		gameState = HarborGameState.Idle;
		activeItem = HarborBack.ActiveItem;
		HarborBack.ChangeHighlight(HarborBackgroundController.HarborItem.Background);
		if (activeItem != HarborBackgroundController.HarborItem.Background)
			HarborBack.ChangeHighlight(activeItem);
		harborEventManager.Fire(HarborEventType.AnimationComplete);
	}
}
