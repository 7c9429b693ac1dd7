using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Gathers, on arrival in a harbour, what the navigation report tells (upgrades ready to install
/// here) and marks the buildings they concern.
/// </summary>
public class HarborNotificationsHandler : MonoBehaviour
{
	private List<HarborNotification> notifications = new List<HarborNotification>();
	private List<int> leavingMembers = new List<int>();

	private readonly int tp_HARBORNOTIFICATION_00 = "HARBORNOTIFICATION_00".GetHashCode();

	/// <summary>
	/// Set when the ship enters a harbour from the sea: the Harbor level that loads next opens the
	/// navigation report (a new game's or a loaded game's harbour does not).
	/// </summary>
	public static bool ArrivedFromSea;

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
		return new List<NavReportCrewNewsItem>();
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
	}

	public List<int> GetTooltipIDsForBuildingNotifications(HarborBackgroundController.HarborItem building)
	{
		return notifications.Where(n => n.Building == building).Select(n => tp_HARBORNOTIFICATION_00).Distinct().ToList();
	}
}
