using System;
using UnityEngine;

/// <summary>
/// The harbour screens' event bus. Listeners register per event and Fire calls them. Events are
/// named by any of the enums below (or by slot number): each value is the number of its slot,
/// so names that mean the same thing (OnOpenJob and OpenQuests, OnOpenNewspaper and
/// OpenNewspaper) reach the same listeners.
/// </summary>
public class HarborEventManager : EventManager
{
	/// <summary>
	/// The slots of the harbour events.
	/// </summary>
	public enum Slot
	{
		Refresh = 0,
		ActiveMeshChanged = 1,
		ActiveMeshSelected = 2,
		StatChanged = 3,
		OpenQuests = 4,
		CloseQuests = 5,
		RewardFromQuest = 6,
		OpenNewspaper = 7,
		ShipUpgradesClosed = 8,
		CloseNewspaper = 9,
		CaptainModal = 10,
		CaptainOutOfModal = 11,
		ShowMerchantGUI = 12,
		ContinueGame = 13,
		UpdateCaptainCash = 14,
		RefreshTavern = 15,
		AnimationComplete = 16,
		StatsApplied = 17,
		OpenNavReport = 18,
		CloseNavReport = 19,
	}

	public enum HarborGUIType
	{
		DEF_NAV_REPORT = (int)Slot.OpenNavReport,
		DEF_CLOSE_NAV_REPORT = (int)Slot.CloseNavReport,
	}

	public enum HarborEvent
	{
		OpenQuests = (int)Slot.OpenQuests,
		CloseQuests = (int)Slot.CloseQuests,
		QuestRewarded = (int)Slot.RewardFromQuest,
		OpenNewspaper = (int)Slot.OpenNewspaper,
		ShowMerchantGUI = (int)Slot.ShowMerchantGUI,
		ContinueGame = (int)Slot.ContinueGame,
		MoneyChanged = (int)Slot.UpdateCaptainCash,
		StatChanged = (int)Slot.StatChanged,
	}

	public enum HarborEventType
	{
		CaptainModal = (int)Slot.CaptainModal,
		CaptainOutOfModal = (int)Slot.CaptainOutOfModal,
		OnOpenNewspaper = (int)Slot.OpenNewspaper,
		OnCloseNewspaper = (int)Slot.CloseNewspaper,
		OnOpenJob = (int)Slot.OpenQuests,
		RefreshTavern = (int)Slot.RefreshTavern,
		AnimationComplete = (int)Slot.AnimationComplete,
		StatsApplied = (int)Slot.StatsApplied,
	}

	public new enum EventType
	{
		ACTIVE_MESH_CHANGED = (int)Slot.ActiveMeshChanged,
		ACTIVE_MESH_SELECTED = (int)Slot.ActiveMeshSelected,
		StatChanged = (int)Slot.StatChanged,
	}

	public enum EventID
	{
		NEWSPAPER_OPEN = (int)Slot.OpenNewspaper,
	}

	protected HarborEventManager() { }

	protected override void Awake()
	{
		// The slot enum sizes the event list of the base class.
		base.EventType = typeof(Slot);
		base.Awake();
	}

	public void RegisterTo(EventManager.EventDelegate callback, Enum ev)
	{
		RegisterTo(callback, Convert.ToInt32(ev));
	}

	public void UnregisterTo(EventManager.EventDelegate callback, Enum ev)
	{
		UnregisterTo(callback, Convert.ToInt32(ev));
	}

	public void Fire(Enum ev)
	{
		Fire(Convert.ToInt32(ev));
	}
}
