/*
 * Each physics step, the stored active notifications are reconciled with what the condition
 * handler reports for every NotificationType. Entries that are reported but not stored are added,
 * and stored entries that are no longer reported are removed. When anything changed, the trigger
 * handler receives both lists and the GUI rebuilds. gameDB is set in OnLevelLoaded, which
 * FixedUpdate depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Smooth.Slinq;
using UnityEngine;

public class NotificationsManager : MonoBehaviour
{
    #region Inspector_Parameters

    public NotificationConditionsHandler ConditionHandler;
    public NotificationStringsHandler StringsHandler;
    public NotificationOnClickHandler ClickHandler;
    public NotificationTriggerHandler TriggerHandler;
    public NotificationsGUIManager GUIManager;
    public SimulationEventManager SimEventManager;
    #endregion

    
    #region Private_Members

    private GameDB gameDB = null;
    private NotificationsDB.NotificationType[] notificationTypes;

    #endregion


    #region Unity_Methods

    private void OnLevelLoaded()
    {
        gameDB = Singleton<LevelManager>.Instance.gameDB;
    }

    private NotificationsDB.NotificationType[] NotificationTypes
    {
        // The enum values are fetched on first use and cached.
        get { return notificationTypes ?? (notificationTypes = (NotificationsDB.NotificationType[])Enum.GetValues(typeof(NotificationsDB.NotificationType))); }
    }

    private void FixedUpdate()
    {
        var newNotifications = new List<ActiveNotification>();
        var toRemove = new List<ActiveNotification>();

        foreach (NotificationsDB.NotificationType curNotif in NotificationTypes)
        {
            var curActiveNotifs = ConditionHandler.GetNotifications(curNotif);
            var curNotifications = gameDB.Notifications.Notifications.Slinq().Where(n => n.Notification == curNotif).ToList();

            // Matching uses EqualTo, not reference. Example: stored A and B, with B' and C
            // reported where B' equals B. The result is new [C] and remove [A], and the stored B
            // stays, keeping its Status.
            List<ActiveNotification> curNewNotifications = curActiveNotifs.Slinq().Where(n => curNotifications.Slinq().FirstOrDefault(a => a.EqualTo(n)) == null).ToList();
            List<ActiveNotification>  curToRemove = curNotifications.Slinq().Where(a => curActiveNotifs.Slinq().FirstOrDefault(n => n.EqualTo(a)) == null).ToList();

            newNotifications.AddRange(curNewNotifications);
            toRemove.AddRange(curToRemove);
        }

        // Removal also matches by EqualTo, so any stored entry equal to one in toRemove goes.
        gameDB.Notifications.Notifications.RemoveAll(a => toRemove.Slinq().FirstOrDefault(n => n.EqualTo(a)) != null);
        gameDB.Notifications.Notifications.AddRange(newNotifications);

        bool changed = newNotifications.Count > 0 || toRemove.Count > 0;

        // Fires NotificationsChanged only when entries were added, not on removals.
        if (newNotifications.Count > 0)
            SimEventManager.Fire(BaseSimulationEventManager.Slot.NotificationsChanged);

        if (changed)
        {
            TriggerHandler.OnAddNotifications(newNotifications);
            TriggerHandler.OnRemoveNotifications(toRemove);
            GUIManager.UpdateGUI();
        }
    }

    #endregion

}
