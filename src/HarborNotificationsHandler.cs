using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Gathers, on arrival in a harbour, what the navigation report tells (upgrades ready to install
/// here, the members who leave the crew) and marks the buildings they concern.
/// </summary>
public class HarborNotificationsHandler : MonoBehaviour
{
	private List<HarborNotification> notifications = new List<HarborNotification>();
	// Picked on arrival, before the harbour resets the voyage's days and morale; they leave when the
	// report closes.
	private static List<int> leavingMembers = new List<int>();
	private static List<NavReportCrewNewsItem> crewNews = new List<NavReportCrewNewsItem>();

	private readonly int tp_HARBORNOTIFICATION_00 = "HARBORNOTIFICATION_00".GetHashCode();
	private static readonly int tp_CREWNEWS_00 = "CREWNEWS_00".GetHashCode();
	private static readonly int tp_CREWNEWS_01 = "CREWNEWS_01".GetHashCode();

	/// <summary>
	/// Set when the ship enters a harbour from the sea: the Harbor level that loads next opens the
	/// navigation report (a new game's or a loaded game's harbour does not).
	/// </summary>
	public static bool ArrivedFromSea;

	/// <summary>
	/// The ship enters a harbour from the sea: the members whose low morale, or the captain's low
	/// prestige, makes them leave are the report's crew news.
	/// </summary>
	public static void OnArrivalFromSea()
	{
		ArrivedFromSea = true;
		leavingMembers.Clear();
		crewNews.Clear();
		GameDB gameDB = Singleton<LevelManager>.Instance.gameDB;
		TooltipsDB strings = Singleton<LevelManager>.Instance.gameStaticDB.Tooltips;
		foreach (CrewMember member in Singleton<DBUtils>.Instance.GetMembersLeavingForLowMorale())
			AddLeavingMember(gameDB, member, strings.GetTooltip(tp_CREWNEWS_00));
		List<CrewMember> staying = gameDB.GetHiredCrewMembers().Where(m => !leavingMembers.Contains(m.ID)).ToList();
		CrewMember leaving = Singleton<DBUtils>.Instance.GetMemberLeavingForLowPrestige(staying);
		if (leaving != null)
			AddLeavingMember(gameDB, leaving, strings.GetTooltip(tp_CREWNEWS_01));
	}

	private static void AddLeavingMember(GameDB gameDB, CrewMember member, string text)
	{
		leavingMembers.Add(member.ID);
		crewNews.Add(new NavReportCrewNewsItem(gameDB.HiredCrew.IndexOf(member.ID), string.Format(text, member.Name), false));
	}

	void OnLevelLoaded()
	{
		notifications.Clear();
		foreach (ShipsDB.ShipUpgradeType upgrade in Singleton<DBUtils>.Instance.GetUpgradesToInstallInCurrentCity())
		{
			HarborNotification n = new HarborNotification();
			n.Type = HarborNotification.HarborNotificationType.UpgradeReadyToInstall;
			n.Building = HarborBackgroundController.HarborItem.Shipwright;
			notifications.Add(n);
		}
		if (ArrivedFromSea)
		{
			ArrivedFromSea = false;
			FindObjectOfType<HarborEventManager>().Fire(HarborEventManager.HarborGUIType.DEF_NAV_REPORT);
		}
	}

	public List<NavReportNewsItem> GetNewsItems()
	{
		List<NavReportNewsItem> items = new List<NavReportNewsItem>();
		foreach (HarborNotification n in notifications)
		{
			HarborNotificationGUIElements element = Singleton<NavReportGUISingleton>.Instance.NotificationGUIElements.FirstOrDefault(e => e.Type == n.Type);
			if (element != null)
			{
				items.Add(new NavReportNewsItem(element.BaseText, element.HighPriority));
			}
		}
		return items;
	}

	public List<NavReportCrewNewsItem> GetCrewNewsItems()
	{
		return new List<NavReportCrewNewsItem>(crewNews);
	}

	/// <summary>
	/// The members the report said are leaving go when it closes.
	/// </summary>
	public void RemoveLeavingMembersFromCrew()
	{
		GameDB gameDB = Singleton<LevelManager>.Instance.gameDB;
		foreach (int id in leavingMembers)
		{
			gameDB.RemoveMemberFromCrew(id);
		}
		leavingMembers.Clear();
		crewNews.Clear();
	}

	public List<int> GetTooltipIDsForBuildingNotifications(HarborBackgroundController.HarborItem building)
	{
		return notifications.Where(n => n.Building == building).Select(n => tp_HARBORNOTIFICATION_00).Distinct().ToList();
	}
}
