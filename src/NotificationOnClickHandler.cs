/*
 * Routes a click on a notification to the response registered for its type. OnNotificationClick
 * finds the first ClickCallback whose type matches, stores the notification in in_Notification and
 * invokes the UnityEvent. The On...Click handlers then read parameters from in_Notification to
 * open the crew or captain view, expand the ship panel, center the camera on a city or show the
 * journal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ClickCallback
{
    public NotificationsDB.NotificationType NotificationType;
    public UnityEvent Callback;
}

public class NotificationOnClickHandler : MonoBehaviour
{
    public List<ClickCallback> Callbacks;
    public NavigationCameraController CameraController;
    public GameObject CitiesParentObject;

    /// <summary>
    /// Holds the clicked notification for the handlers. It is set just before each callback is
    /// invoked, so a handler called any other way sees the previous click, or null.
    /// </summary>
    private ActiveNotification in_Notification;

    public void OnNotificationClick(ActiveNotification notification)
    {
        var callback = (from c in Callbacks
                         where c.NotificationType == notification.Notification
                         select c).FirstOrDefault();
        // With no matching entry, the click is ignored and in_Notification keeps its previous
        // value.
        if (callback == null) return;

        in_Notification = notification;

        callback.Callback.Invoke();
    }

    #region On Notification Clicked Functions
    /// <summary>
    /// Reads the first MemberIndex parameter. A value of -1 opens the captain view; any other value
    /// is a crew member ID, which is converted to a hired-crew index.
    /// </summary>
    private void OpenCrewCaptainGUI()
    {
        var memberIndex =
            (int)in_Notification.GetParameters(
                NotificationsDB.ParameterType.MemberIndex).ToList()[0];

        if (memberIndex == -1)
        {
            Singleton<NavigationGUICoordinator>.Instance.
                OnCaptainSelected(NavigationGUICoordinator.GUIType.Other, false);
        }
        else
        {
            Singleton<NavigationGUICoordinator>.Instance.
                OnCrewMemberSelected(
                Singleton<DBUtils>.Instance.GetHiredCrewIndexFromID(memberIndex),
                NavigationGUICoordinator.GUIType.Other, false);
        }
    }

    public void OnStatesClick()
    {
        OpenCrewCaptainGUI();
    }

    public void OnLowHPClick()
    {
        OpenCrewCaptainGUI();
    }

    public void OnLowMoraleClick()
    {
        OpenCrewCaptainGUI();
    }

    public void OnShipLowHPClick()
    {
        Singleton<NavigationGUICoordinator>.Instance.ShipGUI2.SetExpanded(true);
    }

    public void OnLowResourceClick()
    {
        Singleton<NavigationGUICoordinator>.Instance.ShipGUI2.SetExpanded(true);
    }

    public void OnUpgradeReadyClick()
    {
        var city = (CityDB.CityID)(int)in_Notification.
            GetParameters(NotificationsDB.ParameterType.City).ToList()[0];
        // First throws if no child CityComponent has this city.
        var cityComponent = CitiesParentObject.
            GetAllComponentsInChildren<CityComponent>().
            First(c => c.City == city).gameObject;

        // The cast to Vector2 drops the z coordinate of the local position.
        CameraController.CenterOnPosition(
            (Vector2)cityComponent.transform.localPosition, false);
    }

    public void OnLevelUpClick()
    {
        Singleton<NavigationGUICoordinator>.Instance.
            OnCaptainSelected(NavigationGUICoordinator.GUIType.Other, false);
    }

    public void OnCrewUpgradeClick()
    {
        OpenCrewCaptainGUI();
    }

    public void OnQuarterdeckClick()
    {
        Singleton<NavigationGUICoordinator>.Instance.ShipGUI2.SetExpanded(true);
    }

    /// <summary>
    /// Opens the journal on the first New quest or, if there is none, the first Updated one. Unlike
    /// GetQuestsNotifications, it does not filter quests by IsQuestVisibleInNotifications.
    /// </summary>
    public void OnQuestsClick()
    {
        var quest = Singleton<LevelManager>.Instance.gameDB.ActiveQuests.Quests.
            FirstOrDefault(q => q.ReadStatus == QuestsSpecsDB.QuestReadType.New);

        if (quest == null)
        {
            quest = Singleton<LevelManager>.Instance.gameDB.ActiveQuests.Quests.
                FirstOrDefault(q => q.ReadStatus == QuestsSpecsDB.QuestReadType.Updated);
        }

        Singleton<NavigationGUICoordinator>.Instance.JournalGUI.ShowUI();
        Singleton<NavigationGUICoordinator>.Instance.JournalGUI.SelectQuest(quest);
        Singleton<NavigationGUICoordinator>.Instance.JournalGUI.SetAllComponentsDirty();
    }
    #endregion
}

[Serializable]
public class StringCallback
{
    public NotificationsDB.NotificationType NotificationType;
    public UnityEvent Callback;
}

/// <summary>
/// Pairs a text string with the notifications it covers.
/// </summary>
[Serializable]
public class ActiveNotificationString
{
    public string String;
    public List<ActiveNotification> Notifications;
}
