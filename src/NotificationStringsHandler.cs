using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;

/// <summary>
/// Defines a string generation callback for notification GUI
/// </summary>
public class NotificationStringsHandler : MonoBehaviour
{
	/// <summary>
	/// The callbacks list (initialized by game)
	/// </summary>
	public List<StringCallback> Callbacks;
	
	/// <summary>
	/// The last given list of notifications
	/// </summary>
	private List<ActiveNotification> in_Notifications;
	
	/// <summary>
	/// The last resulting notification strings list
	/// </summary>
	private List<ActiveNotificationString> out_Strings;
	
	/// <summary>
	/// GAME STATIC DB
	/// </summary>
	private GameStaticDB gameStaticDB;
	
	/// <summary>
	/// GAME DB
	/// </summary>
	private GameDB gameDB;
		
	/// <summary>
	/// On initialization
	/// </summary>
	private void OnLevelLoaded()
	{
		gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;
		gameDB = Singleton<LevelManager>.Instance.gameDB;
	}
	
	/// <summary>
	/// Gets a notification strings list for the GUI.
	/// This method is called by the GUI (NotificationsGUIManager).
	/// It calls the right callback method for the give notification type.
	/// </summary>
	/// <returns>Notification strings list</returns>
	/// <param name="notificationType">Notification type</param>
	/// <param name="notifications">Notification list</param>
	public List<ActiveNotificationString> GetStrings(NotificationsDB.NotificationType notificationType, List<ActiveNotification> notifications)
	{
		// Only the first callback registered for a notification type is used; later duplicates for
		// the same type are ignored.
		StringCallback cb = Callbacks.FirstOrDefault(c => c.NotificationType == notificationType);
		
		// With no callback for the type, the caller gets null rather than an empty list.
		if (cb == null)
		{
			return null;
		}
		
		// set the global variables since the methods don't receive any parameters.
		in_Notifications = notifications;
		
		// initialize out string list(empty)
		out_Strings = new List<ActiveNotificationString>();
		
		// call the method associated with the given notification type
		cb.Callback.Invoke();
		
		// The callback fills out_Strings in place, so a type whose callback adds nothing returns
		// an empty list.
		return out_Strings;
	}
	
	/// <summary>
	/// Gives one starred-if-new test line per notification, numbered by its position in the input
	/// list.
	/// </summary>
	private List<ActiveNotificationString> GetTestStrings()
	{
		List<ActiveNotificationString> ret = new List<ActiveNotificationString>();
		
		for (int i=0; i<in_Notifications.Count; i++)
		{
			string s = in_Notifications[i].Status == ActiveNotification.StatusType.New 
				? "*" : string.Empty;

			s += "Test Tooltip " + in_Notifications[i].Notification.ToString() + " " + i.ToString();

			ActiveNotificationString notifString = new ActiveNotificationString();
			notifString.String = s;
			notifString.Notifications = new List<ActiveNotification>();
			notifString.Notifications.Add(in_Notifications[i]);

			ret.Add(notifString);
		}
		
		return ret;
	}
	
	/// <summary>
	/// Generates strings for states notifications
	/// </summary>
	public void GetStatesStrings()
	{
		// Crew members come first in hire order and the captain comes last, so tooltips keep that
		// order.
		CrewMember[] crew = gameDB.GetHiredCrewMembers();
		
		// Notifications are grouped by the member ID stored in their MemberIndex parameter, so IDs
		// and -1 must never overlap.
		List<int> iterateIndexes = crew.Select(m => m.ID).ToList();
		// will iterate one extra last time for the captain. 
		// since it will not match the crew list, it will use the captain index (-1).
		
		iterateIndexes.Add(-1);
		
		foreach (int memberIndex in iterateIndexes)
		{
			List<string> allStateAdjectives;
			CrewMember curMember = null;
			
			// The captain uses -1 and has no CrewMember record, so curMember stays null for that
			// pass only.
			if (memberIndex != -1)
			{
				curMember = gameDB.Crew.GetCrewMemberFromID(memberIndex);
			}
			
			// Get List of state notifications that match the current member
			List<ActiveNotification> memberNotifications = in_Notifications
				.Where(n => n.Parameters.Count(p => p.Type == NotificationsDB.ParameterType.MemberIndex 
					&& (int)p.Parameters[0] == memberIndex) > 0).ToList();
			
			// Members without state notifications produce no tooltip.
			if (memberNotifications.Count == 0)
			{
				// skip member
				continue;
			}
			
			bool hasNewNotif = memberNotifications.Count(n => n.Status == ActiveNotification.StatusType.New) > 0;
			
			// Get ALL state types for the parameters of each notification
			List<CrewStateSpecsDB.CrewStateType> allStates = memberNotifications.Select(
				n => (CrewStateSpecsDB.CrewStateType)(int)n.GetParameters(NotificationsDB.ParameterType.State)[0]).ToList();
			
			// Get State adjectives for each state
			allStateAdjectives = new List<string>();
			// First throws if a state type has no entry in the static states table.
			allStates.ForEach(s => allStateAdjectives.Add(gameStaticDB.States.States.First(st => st.Type == s).Adjective));
			
			StringBuilder sb = new StringBuilder(200);
			
			// Get the right pre-defined string for the amount of states, based on the StringType
			NotificationString.StringType stringType = NotificationString.StringType.Default;
			// One state uses Default, two use Multiple1 and three use Multiple2; four or more fall
			// back to Default, so only %STATE_0% is likely to be filled.
			switch (memberNotifications.Count)
			{
			case 2:
				stringType = NotificationString.StringType.Multiple1;
				break;
			case 3:
				stringType = NotificationString.StringType.Multiple2;
				break;
			}
			
			// First throws if no MemberState string exists for the chosen type, so each of the
			// three types needs an entry.
			sb.Append(gameStaticDB.Notifications.Strings.First(s => 
				s.Notification == NotificationsDB.NotificationType.MemberState
                && s.Type == stringType
			).String);
			
			// Replace this string's keywords with the right values
			sb = sb.Replace("%NAME%", memberIndex == -1 
				? gameDB.Captain.Name : curMember.Name);
			
			// Adjectives follow notification order, so %STATE_0% is the first matching
			// notification's state.
			for (int i=0; i<allStateAdjectives.Count; i++)
			{
				sb = sb.Replace("%STATE_" + i.ToString() + "%", allStateAdjectives[i]);
			}
			
			// Build the ActiveNotificationString
			ActiveNotificationString notifString = new ActiveNotificationString();
			// The star goes on if any grouped notification is new, even when the others were seen
			// already.
			if (hasNewNotif)
			{
				// this tooltip has notifications that are new - show asterisk
				sb.Insert(0, "*");
			}
			notifString.String = sb.ToString();
			// The whole group is attached, so clicking this one tooltip acts on every state
			// notification of the member.
			notifString.Notifications = memberNotifications;
			
			// Add to final output
			out_Strings.Add(notifString);
		}
	}
	
	/// <summary>
	/// Generates strings for Low HP notifications
	/// </summary>
	public void GetLowHPStrings()
	{
		string str = gameStaticDB.Notifications.Strings.First(s => 
			s.Notification == NotificationsDB.NotificationType.LowHP).String;
		
		foreach (ActiveNotification n in in_Notifications)
		{
			// -1 stands for the captain, as in the states tooltip.
			int i = (int)n.GetParameters(NotificationsDB.ParameterType.MemberIndex)[0];
			
			// Get Member Name
			string memberName;
			if (i == -1)
			{
				memberName = gameDB.Captain.Name;
			}
			else
			{
				CrewMember member = gameDB.Crew.GetCrewMemberFromID(i);
				memberName = member.Name;
			}
			
			StringBuilder sb = new StringBuilder(200);
			
			sb.Append(str);
			sb = sb.Replace("%NAME%", memberName);
			
			if (n.Status == ActiveNotification.StatusType.New)
			{
				sb.Insert(0, "*");
			}
			
			ActiveNotificationString notifString = new ActiveNotificationString();
			notifString.String = sb.ToString();
			notifString.Notifications = new List<ActiveNotification>();
			notifString.Notifications.Add(n);
			
			out_Strings.Add(notifString);
		}
	}
	
	/// <summary>
	/// Generates strings for Low Morale notifications
	/// </summary>
	public void GetLowMoraleStrings()
	{
		string str = gameStaticDB.Notifications.Strings.First(s => 
			s.Notification == NotificationsDB.NotificationType.LowMorale).String;
		
		foreach (ActiveNotification n in in_Notifications)
		{
			int i = (int)n.GetParameters(NotificationsDB.ParameterType.MemberIndex)[0];
			// Unlike low HP, the captain index -1 is not handled here, so every low morale
			// notification must name a hired crew member.
			CrewMember member = gameDB.Crew.GetCrewMemberFromID(i);
			string memberName = member.Name;
			
			StringBuilder sb = new StringBuilder(200);
			
			sb.Append(str);
			sb = sb.Replace("%NAME%", memberName);
			
			if (n.Status == ActiveNotification.StatusType.New)
			{
				sb.Insert(0, "*");
			}
			
			ActiveNotificationString notifString = new ActiveNotificationString();
			notifString.String = sb.ToString();
			notifString.Notifications = new List<ActiveNotification>();
			notifString.Notifications.Add(n);
			
			out_Strings.Add(notifString);
		}
	}
	
	/// <summary>
	/// Generates strings for Ship Low HP notifications
	/// </summary>
	public void GetShipLowHPStrings()
	{
		// Ship low HP always gives a single tooltip, and it carries only the first notification.
		string str = gameStaticDB.Notifications.Strings.First(s => 
			s.Notification == NotificationsDB.NotificationType.ShipLowHP).String;
		
		ActiveNotificationString notifString = new ActiveNotificationString();
		notifString.String = str;
		notifString.Notifications = new List<ActiveNotification>();
		// Throws if the list is empty, so the GUI must only ask for this type when at least one
		// notification exists.
		notifString.Notifications.Add(in_Notifications[0]);
		
		out_Strings.Add(notifString);
	}
	
	/// <summary>
	/// Generates strings for Low Resource notifications
	/// </summary>
	public void GetLowResourceStrings()
	{
		foreach (ActiveNotification n in in_Notifications)
		{
			// there is an individual notification for each resource + low supplies notifications 
			// have a SpecialType StringType which matches the LowResource StringType.
			ActiveNotification curNotif = n;
			
			StringBuilder sb = new StringBuilder(200);

			// The template is picked by the notification's SpecialType, so each SpecialType in use
			// needs a LowResource string.
			sb.Append(gameStaticDB.Notifications.Strings.First(s => 
				s.Notification == NotificationsDB.NotificationType.LowResource 
				&& s.Type == curNotif.SpecialType).String);
			
			// get resource type from parameter
			ShipDB.ResourceType resource = (ShipDB.ResourceType)(int)curNotif.GetParameters(
				NotificationsDB.ParameterType.Resource)[0];
			
			// The enum name is shown as written in code, not a localized name.
			sb = sb.Replace("%RESOURCE%", resource.ToString());
			
			// Only Default templates get %DAYSLEFT%; other types leave any such keyword
			// unreplaced.
			if (n.SpecialType == NotificationString.StringType.Default)
			{
				// Supplies notification - apply days left
				int daysLeft = Singleton<DBUtils>.Instance.GetResourceDays(resource);
				sb = sb.Replace("%DAYSLEFT%", daysLeft.ToString());
			}
			
			if (n.Status == ActiveNotification.StatusType.New)
			{
				sb.Insert(0, "*");
			}
			
			ActiveNotificationString notifString = new ActiveNotificationString();
			notifString.String = sb.ToString();
			notifString.Notifications = new List<ActiveNotification>();
			notifString.Notifications.Add(curNotif);
			
			out_Strings.Add(notifString);
		}
	}
	
	/// <summary>
	/// Generates strings for Upgrade Ready notifications
	/// </summary>
	public void GetUpgradeReadyStrings()
	{
		string str = gameStaticDB.Notifications.Strings.First(s => 
			s.Notification == NotificationsDB.NotificationType.UpgradeReady).String;
		
		foreach (ActiveNotification n in in_Notifications)
		{
			// Get Upgrade
			ShipsDB.ShipUpgradeType type = (ShipsDB.ShipUpgradeType)(int)n.GetParameters(NotificationsDB.ParameterType.Upgrade)[0];
			ShipUpgradeTypeDB upgrade = gameStaticDB.Ships.GetShipUpgradeType(type);
			
			// Get City
			CityDB.CityID city = (CityDB.CityID)(int)n.GetParameters(NotificationsDB.ParameterType.City)[0];
			CityDB cityRecord = gameStaticDB.GetCityRecord(city);
			
			StringBuilder sb = new StringBuilder(200);
			
			sb.Append(str);
			
			sb = sb.Replace("%UPGRADE%", upgrade.Name);
			sb = sb.Replace("%CITY%", cityRecord.Name);
			
			if (n.Status == ActiveNotification.StatusType.New)
			{
				sb.Insert(0, "*");
			}
			
			ActiveNotificationString notifString = new ActiveNotificationString();
			notifString.String = sb.ToString();
			notifString.Notifications = new List<ActiveNotification>();
			notifString.Notifications.Add(n);
			
			out_Strings.Add(notifString);
		}
	}
	
	/// <summary>
	/// Generates strings for Level Up notifications
	/// </summary>
	public void GetLevelUpStrings()
	{
		foreach (ActiveNotification n in in_Notifications)
		{
			// there is an individual notification for each level + up notifications 
			// have a SpecialType WorkingSkills which matches the first LevelUp StringType(Default).
			ActiveNotification curNotif = n;
			
			StringBuilder sb = new StringBuilder(200);

			// Level-up templates differ by SpecialType: Default shows working points and Special1
			// shows skill points.
			sb.Append(gameStaticDB.Notifications.Strings.First(s => 
				s.Notification == NotificationsDB.NotificationType.LevelUp 
				&& s.Type == curNotif.SpecialType).String);
			
			switch (curNotif.SpecialType)
			{
			case NotificationString.StringType.Default:
				int pointsLeft = Singleton<DBUtils>.Instance.GetCaptainPointsLeftToAssign();
				sb = sb.Replace("%WORKINGSKILLS_NO%", pointsLeft.ToString());
				break;
			case NotificationString.StringType.Special1:
				// Example: a maximum of 10 skill points with 7 spent shows 3.
				int skillPointsLeft = Singleton<DBUtils>.Instance.GetCaptainMaxSkillPoints()
					- Singleton<DBUtils>.Instance.GetCaptainSkillPointsSpent();
				sb = sb.Replace("%SKILLS_NO%", skillPointsLeft.ToString());
				break;
			}
			
			if (n.Status == ActiveNotification.StatusType.New)
			{
				sb.Insert(0, "*");
			}
			
			ActiveNotificationString notifString = new ActiveNotificationString();
			notifString.String = sb.ToString();
			notifString.Notifications = new List<ActiveNotification>();
			notifString.Notifications.Add(curNotif);
			
			out_Strings.Add(notifString);
		}
	}
	
	/// <summary>
	/// Generates strings for Crew Upgrade notifications
	/// </summary>
	public void GetCrewUpgradeStrings()
	{
		foreach (ActiveNotification n in in_Notifications)
		{
			ActiveNotification curNotif = n;
			
			StringBuilder sb = new StringBuilder(200);

			sb.Append(gameStaticDB.Notifications.Strings.First(s => 
				s.Notification == NotificationsDB.NotificationType.CrewUpgrade 
				&& s.Type == curNotif.SpecialType).String);
			
			// Only Default and Special1 templates name a member; other crew upgrade types are
			// shown as stored.
			switch (curNotif.SpecialType)
			{
			case NotificationString.StringType.Default:
			case NotificationString.StringType.Special1:
				int memberIndex = (int)curNotif.GetParameters(NotificationsDB.ParameterType.MemberIndex)[0];
				string memberName;
				
				if (memberIndex == -1)
				{
					memberName = gameDB.Captain.Name;
				}
				else
				{
					CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
					memberName = member.Name;
				}
				
				sb = sb.Replace("%NAME%", memberName);
				break;
			}
			
			if (n.Status == ActiveNotification.StatusType.New)
			{
				sb.Insert(0, "*");
			}
			
			ActiveNotificationString notifString = new ActiveNotificationString();
			notifString.String = sb.ToString();
			notifString.Notifications = new List<ActiveNotification>();
			notifString.Notifications.Add(curNotif);
			
			out_Strings.Add(notifString);
		}
	}
	
	/// <summary>
	/// Generates strings for Quarterdeck notifications
	/// </summary>
	public void GetQuarterdeckStrings()
	{
		string str = gameStaticDB.Notifications.Strings.First(s => 
			s.Notification == NotificationsDB.NotificationType.Quarterdeck).String;
			
		ActiveNotificationString notifString = new ActiveNotificationString();
		notifString.String = str;
		notifString.Notifications = new List<ActiveNotification>();
		// Like ship low HP, a single tooltip carries only the first notification and throws on an
		// empty list.
		notifString.Notifications.Add(in_Notifications[0]);
		
		out_Strings.Add(notifString);
	}

	/// <summary>
	/// Generates strings for Quests notifications
	/// </summary>
	public void GetQuestsStrings()
	{
		foreach (ActiveNotification n in in_Notifications)
		{
			ActiveNotification curNotif = n;
			// The string is used as stored, without keyword replacement and without the star for
			// new notifications.
			string str = gameStaticDB.Notifications.Strings.First(s => 
				s.Notification == NotificationsDB.NotificationType.Quests
			    && s.Type == curNotif.SpecialType).String;
			
			ActiveNotificationString notifString = new ActiveNotificationString();
			notifString.String = str;
			notifString.Notifications = new List<ActiveNotification>();
			notifString.Notifications.Add(curNotif);
			
			out_Strings.Add(notifString);
		}
	}	
}
