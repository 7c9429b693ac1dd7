/*
 * Builds lists of game-state notifications on request, one notification type at a time.
 * GetNotifications looks up the ConditionCallback registered for the requested type, replaces
 * out_Notifications with a fresh empty list, invokes that callback and returns the list. The
 * public Get...Notifications methods take no arguments and only append to out_Notifications, so
 * whatever they add during that invocation is what the caller receives. Called outside
 * GetNotifications, they add to whichever list was last allocated, or throw if none has been.
 * Every one of them also reads gameDB, gameStaticDB or popupManager, which OnLevelLoaded must fill
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NotificationConditionsHandler : MonoBehaviour
{
    /// <summary>
    /// Maps each notification type to the callback that fills out_Notifications. Only the first
    /// entry with a given type is ever used, so later entries with the same type never run.
    /// </summary>
    public List<ConditionCallback> Callbacks;

    /// <summary>
    /// Shared output buffer that GetNotifications replaces before each callback and every
    /// Get...Notifications method appends to. It stays null until GetNotifications first finds a
    /// matching callback.
    /// </summary>
    private List<ActiveNotification> out_Notifications;

    private GameDB gameDB;
    private GameStaticDB gameStaticDB;
    private GenericPopupManager popupManager;

    /// <summary>
    /// Caches the level's databases and the popup manager. It must run before any
    /// Get...Notifications method, because each of them dereferences at least one of these fields.
    /// </summary>
    private void OnLevelLoaded()
    {
        gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;
        gameDB = Singleton<LevelManager>.Instance.gameDB;
        popupManager = FindObjectOfType<GenericPopupManager>();
    }

    public List<ActiveNotification> GetNotifications(
        NotificationsDB.NotificationType notificationType)
    {
        // Takes the first matching entry; if several entries share a type, the others are never
        // invoked.
        var callback = (from c in Callbacks
                        where c.NotificationType == notificationType
                        select c).FirstOrDefault();
        // Returns null rather than an empty list when no callback is registered. Callers can
        // therefore tell "no handler for this type" (null) from "no notifications right now"
        // (empty list).
        if (callback == null) return null;

        // A new list per request means a list returned earlier is neither cleared nor appended to
        // by this call.
        out_Notifications = new List<ActiveNotification>();

        callback.Callback.Invoke();

        return out_Notifications;
    }

    #region Testing
    /// <summary>
    /// Makes eight placeholder notifications of the given type with Default text, New status and no
    /// parameters. It builds its own list and leaves out_Notifications untouched.
    /// </summary>
    private List<ActiveNotification> GetTestNotifications(
        NotificationsDB.NotificationType notification)
    {
        List<ActiveNotification> testNotifications =
            new List<ActiveNotification>();

        int numberToTest = 8;
        for (int i = 0; i < numberToTest; i++)
        {
            var newNotification = new ActiveNotification();
            newNotification.Notification = notification;
            newNotification.SpecialType = NotificationString.StringType.Default;
            newNotification.Status = ActiveNotification.StatusType.New;
            newNotification.Parameters = new List<NotificationParameter>();
            testNotifications.Add(newNotification);
        }

        return testNotifications;
    }
    #endregion

    /// <summary>
    /// Emits one States notification per state per person, for every hired crew member and for the
    /// captain, with parameters ordered MemberIndex then State. Example: crew IDs 3 and 7 plus -1,
    /// where member 3 has two states, member 7 none and the captain one, yields three
    /// notifications.
    /// </summary>
    public void GetStatesNotifications()
    {
        var members = gameDB.GetHiredCrewMembers();
        var membersIndexes = members.Select(m => m.ID).ToList();
        // -1 stands for the captain: OpenCrewCaptainGUI opens the captain view when a
        // notification's member index is -1.
        membersIndexes.Add(-1);

        foreach (var index in membersIndexes)
        {
            var memberStates =
                Singleton<DBUtils>.Instance.GetMemberStates(index);

            foreach (var memberState in memberStates)
            {
                var notification = new ActiveNotification();
                notification.Notification = NotificationsDB.NotificationType.States;
                notification.SpecialType = NotificationString.StringType.Default;
                notification.Status = ActiveNotification.StatusType.New;

                var paramMemberIndex = new NotificationParameter();
                paramMemberIndex.Type = NotificationsDB.ParameterType.MemberIndex;
                paramMemberIndex.Parameters = new object[] { index };

                var paramState = new NotificationParameter();
                paramState.Type = NotificationsDB.ParameterType.State;
                paramState.Parameters = new object[] { memberState };

                notification.Parameters = new List<NotificationParameter>();
                notification.Parameters.Add(paramMemberIndex);
                notification.Parameters.Add(paramState);

                out_Notifications.Add(notification);
            }
        }
    }

    /// <summary>
    /// Flags each hired member, and the captain via -1, whose HP ratio is at or below
    /// MaxHPRatioForLowHP. The bound is inclusive, so with a limit of 0.25 a ratio of exactly 0.25
    /// still notifies.
    /// </summary>
    public void GetLowHPNotifications()
    {
        var members = gameDB.GetHiredCrewMembers();
        var membersIndexes = members.Select(m => m.ID).ToList();
        membersIndexes.Add(-1);

        foreach (var index in membersIndexes)
        {
            var memberHP = Singleton<DBUtils>.Instance.GetHPRatio(index);

            if (memberHP <= gameStaticDB.Notifications.MaxHPRatioForLowHP)
            {
                var notification = new ActiveNotification();
                notification.Notification = NotificationsDB.NotificationType.LowHP;
                notification.SpecialType = NotificationString.StringType.Default;
                notification.Status = ActiveNotification.StatusType.New;

                var paramMemberIndex = new NotificationParameter();
                paramMemberIndex.Type = NotificationsDB.ParameterType.MemberIndex;
                paramMemberIndex.Parameters = new object[] { index };

                notification.Parameters = new List<NotificationParameter>();
                notification.Parameters.Add(paramMemberIndex);

                out_Notifications.Add(notification);
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as GetLowHPNotifications, but for morale and without appending -1,
    /// so the captain is not checked here. The comparison with MaxMoraleForLowMorale is inclusive.
    /// </summary>
    public void GetLowMoraleNotifications()
    {
        var members = gameDB.GetHiredCrewMembers();
        var membersIndexes = members.Select(m => m.ID).ToList();

        foreach (var index in membersIndexes)
        {
            var memberMorale = Singleton<DBUtils>.Instance.GetMemberMorale(index);

            if (memberMorale <= gameStaticDB.Notifications.MaxMoraleForLowMorale)
            {
                var notification = new ActiveNotification();
                notification.Notification = NotificationsDB.NotificationType.LowMorale;
                notification.SpecialType = NotificationString.StringType.Default;
                notification.Status = ActiveNotification.StatusType.New;

                var paramMemberIndex = new NotificationParameter();
                paramMemberIndex.Type = NotificationsDB.ParameterType.MemberIndex;
                paramMemberIndex.Parameters = new object[] { index };

                notification.Parameters = new List<NotificationParameter>();
                notification.Parameters.Add(paramMemberIndex);

                out_Notifications.Add(notification);
            }
        }
    }

    /// <summary>
    /// Adds at most one notification, with no parameters, when the ship's HP ratio is at or below
    /// MaxHPRatioForShipLowHP.
    /// </summary>
    public void GetShipLowHPNotifications()
    {
        var shipHP = Singleton<DBUtils>.Instance.GetShipHPRatio();

        if (shipHP <= gameStaticDB.Notifications.MaxHPRatioForShipLowHP)
        {
            var notification = new ActiveNotification();
            notification.Notification = NotificationsDB.NotificationType.ShipLowHP;
            notification.SpecialType = NotificationString.StringType.Default;
            notification.Status = ActiveNotification.StatusType.New;
            notification.Parameters = new List<NotificationParameter>();

            out_Notifications.Add(notification);
        }
    }

    /// <summary>
    /// Checks every value of ShipDB.ResourceType. A vital resource at exactly zero gets a Special1
    /// notification. Any other resource gets a Default one when its daily use times
    /// MaxDaysForLowResource exceeds the current stock, that is, when the stock would not cover
    /// that many days.
    /// </summary>
    public void GetLowResourceNotifications()
    {
        var resourceTypes =
            (ShipDB.ResourceType[])Enum.GetValues(typeof(ShipDB.ResourceType));

        foreach (var resourceType in resourceTypes)
        {
            var resource = gameDB.Ship.GetResource(resourceType);

            // The vital-and-empty case takes precedence, so such a resource gets only the Special1
            // notification and never the Default one as well. Non-vital resources at zero fall
            // through to the consumption test instead.
            if (ShipDB.IsVitalResource(resourceType) && resource == 0)
            {
                var notification = new ActiveNotification();
                notification.Notification = NotificationsDB.NotificationType.LowResource;
                notification.SpecialType = NotificationString.StringType.Special1;
                notification.Status = ActiveNotification.StatusType.New;

                var paramResource = new NotificationParameter();
                paramResource.Type = NotificationsDB.ParameterType.Resource;
                paramResource.Parameters = new object[] { resourceType };

                notification.Parameters = new List<NotificationParameter>();
                notification.Parameters.Add(paramResource);

                out_Notifications.Add(notification);
            }
            else
            {
                var resourceConsumedPerDay =
                    Singleton<DBUtils>.Instance.GetResourceConsumedPerDay(
                        resourceType, true);

                // Zero daily use is skipped, so an unconsumed resource never triggers. The test is
                // strict: with 5 used per day and MaxDaysForLowResource 3, a stock of 12 notifies
                // (15 > 12) but a stock of 15 does not.
                if (resourceConsumedPerDay != 0 &&
                    resourceConsumedPerDay * gameStaticDB.Notifications.
                    MaxDaysForLowResource >gameDB.Ship.GetResource(resourceType))
                {
                    var notification = new ActiveNotification();
                    notification.Notification = NotificationsDB.NotificationType.LowResource;
                    notification.SpecialType = NotificationString.StringType.Default;
                    notification.Status = ActiveNotification.StatusType.New;

                    var paramResource = new NotificationParameter();
                    paramResource.Type = NotificationsDB.ParameterType.Resource;
                    paramResource.Parameters = new object[] { resourceType };

                    notification.Parameters = new List<NotificationParameter>();
                    notification.Parameters.Add(paramResource);

                    out_Notifications.Add(notification);
                }
            }
        }
    }

    /// <summary>
    /// Adds one UpgradeReady notification per pending upgrade in each static city whose harbor type
    /// is City. Parameters are ordered Upgrade then City, and OnUpgradeReadyClick reads the City
    /// one to center the camera.
    /// </summary>
    public void GetUpgradeReadyNotifications()
    {
        var cities = gameStaticDB.Cities.
            Where(c => c.HarborType == HarborTypeDB.HarborTypeID.City).ToList();

        foreach (var city in cities)
        {
            var upgradesToInstall = Singleton<DBUtils>.Instance.
                GetUpgradesToInstall(city.City);

            foreach (var upgrade in upgradesToInstall)
            {
                var notification = new ActiveNotification();
                notification.Notification = NotificationsDB.NotificationType.UpgradeReady;
                notification.SpecialType = NotificationString.StringType.Default;
                notification.Status = ActiveNotification.StatusType.New;

                var paramResource = new NotificationParameter();
                paramResource.Type = NotificationsDB.ParameterType.Upgrade;
                paramResource.Parameters = new object[] { upgrade };

                var paramCity = new NotificationParameter();
                paramCity.Type = NotificationsDB.ParameterType.City;
                paramCity.Parameters = new object[] { city.City };

                notification.Parameters = new List<NotificationParameter>();
                notification.Parameters.Add(paramResource);
                notification.Parameters.Add(paramCity);

                out_Notifications.Add(notification);
            }
        }
    }

    #region Level Up
    /// <summary>
    /// Runs only when popupManager.CanLevelUpCaptain() holds. It then makes three independent
    /// checks, so zero to three LevelUp notifications can result. They are told apart by
    /// SpecialType: Default for unassigned stat points, Special1 for unspent skill points and
    /// Special2 for free skill slots, and none carries parameters.
    /// </summary>
    public void GetLevelUpNotifications()
    {
        if (popupManager.CanLevelUpCaptain())
        {
            #region Stat Points
            var captainPointsLeftToAssign = 
                Singleton<DBUtils>.Instance.GetCaptainPointsLeftToAssign();

            if (captainPointsLeftToAssign > 0)
            {
                var notification = new ActiveNotification();
                notification.Notification = NotificationsDB.NotificationType.LevelUp;
                notification.SpecialType = NotificationString.StringType.Default;
                notification.Status = ActiveNotification.StatusType.New;
                notification.Parameters = new List<NotificationParameter>();

                out_Notifications.Add(notification);
            }
            #endregion
            #region Skill Points
            var captainSkillPoints = Singleton<DBUtils>.Instance.GetCaptainSkillPointsSpent();
            var captainMaxSkillPoints = Singleton<DBUtils>.Instance.GetCaptainMaxSkillPoints();

            // Example: 4 points spent of a maximum of 6 notifies; at 6 of 6 nothing is added.
            if (captainSkillPoints < captainMaxSkillPoints)
            {
                var notification = new ActiveNotification();
                notification.Notification = NotificationsDB.NotificationType.LevelUp;
                notification.SpecialType = NotificationString.StringType.Special1;
                notification.Status = ActiveNotification.StatusType.New;
                notification.Parameters = new List<NotificationParameter>();

                out_Notifications.Add(notification);
            }
            #endregion
            #region Skill Slots
            var activeSkillsCount = gameDB.Captain.ActiveSkills.Count;
            var captainSkillSlotsCount = Singleton<DBUtils>.Instance.
                GetCaptainSkillSlots();

            // Compares equipped active skills with available slots; 2 active skills with 3 slots
            // notifies.
            if (activeSkillsCount < captainSkillSlotsCount)
            {
                var notification = new ActiveNotification();
                notification.Notification = NotificationsDB.NotificationType.LevelUp;
                notification.SpecialType = NotificationString.StringType.Special2;
                notification.Status = ActiveNotification.StatusType.New;
                notification.Parameters = new List<NotificationParameter>();

                out_Notifications.Add(notification);
            }
            #endregion
        }
    }
    #endregion

    #region Crew Upgrade
    /// <summary>
    /// Adds at most one CrewUpgrade notification per hired member, and a pending class choice
    /// (Default) takes priority over a pending skill branch choice (Special1). The parameter holds
    /// the member's ID, not its position in hiredCrew; OpenCrewCaptainGUI converts it back with
    /// GetHiredCrewIndexFromID.
    /// </summary>
    public void GetCrewUpgradeNotifications()
    {
        var hiredCrew = gameDB.GetHiredCrewMembers();

        for (int i = 0; i < hiredCrew.Length; i++)
        {
            if (Singleton<DBUtils>.Instance.CanCrewMemberChooseClass(hiredCrew[i]))
            {
                var notification = new ActiveNotification();
                notification.Notification = NotificationsDB.NotificationType.CrewUpgrade;
                notification.SpecialType = NotificationString.StringType.Default;
                notification.Status = ActiveNotification.StatusType.New;

                var paramMemberIndex = new NotificationParameter();
                paramMemberIndex.Type = NotificationsDB.ParameterType.MemberIndex;
                paramMemberIndex.Parameters = new object[] { hiredCrew[i].ID };

                notification.Parameters = new List<NotificationParameter>();
                notification.Parameters.Add(paramMemberIndex);

                out_Notifications.Add(notification);
            }
            else if (Singleton<DBUtils>.Instance.CanCrewMemberChooseSkillBranch(hiredCrew[i]))
            {
                var notification = new ActiveNotification();
                notification.Notification = NotificationsDB.NotificationType.CrewUpgrade;
                notification.SpecialType = NotificationString.StringType.Special1;
                notification.Status = ActiveNotification.StatusType.New;

                var paramMemberIndex = new NotificationParameter();
                paramMemberIndex.Type = NotificationsDB.ParameterType.MemberIndex;
                paramMemberIndex.Parameters = new object[] { hiredCrew[i].ID };

                notification.Parameters = new List<NotificationParameter>();
                notification.Parameters.Add(paramMemberIndex);

                out_Notifications.Add(notification);
            }
        }
    }
    #endregion

    #region Quarterdeck
    /// <summary>
    /// Adds one notification, with no parameters, when no ship assignment lies in the Quarterdeck
    /// compartment.
    /// </summary>
    public void GetQuarterdeckNotifications()
    {
        var quarterdeckAssignmentsCount = gameDB.Ship.Assignments.Count(a => 
            a.Compartment == ShipsDB.ShipCompartmentType.Quarterdeck);

        if (quarterdeckAssignmentsCount == 0)
        {
            var notification = new ActiveNotification();
            notification.Notification = NotificationsDB.NotificationType.Quarterdeck;
            notification.SpecialType = NotificationString.StringType.Default;
            notification.Status = ActiveNotification.StatusType.New;
            notification.Parameters = new List<NotificationParameter>();

            out_Notifications.Add(notification);
        }
    } 
    #endregion

    #region Quests
    /// <summary>
    /// Adds at most two notifications, however many quests match: one (Default) if any New quest is
    /// visible in notifications, and one (Special1) if any Updated quest is. Quests that fail
    /// IsQuestVisibleInNotifications are ignored.
    /// </summary>
    public void GetQuestsNotifications()
    {
        #region New Quests
        if (gameDB.ActiveQuests.Quests.FirstOrDefault(q => 
            q.ReadStatus == QuestsSpecsDB.QuestReadType.New &&
            Singleton<DBUtils>.Instance.IsQuestVisibleInNotifications(q)) != null)
        {
            var notification = new ActiveNotification();
            notification.Notification = NotificationsDB.NotificationType.Quests;
            notification.SpecialType = NotificationString.StringType.Default;
            notification.Status = ActiveNotification.StatusType.New;
            notification.Parameters = new List<NotificationParameter>();

            out_Notifications.Add(notification);
        }
        #endregion
        #region Updated Quests
        if (gameDB.ActiveQuests.Quests.FirstOrDefault(q =>
            q.ReadStatus == QuestsSpecsDB.QuestReadType.Updated &&
            Singleton<DBUtils>.Instance.IsQuestVisibleInNotifications(q)) != null)
        {
            var notification = new ActiveNotification();
            notification.Notification = NotificationsDB.NotificationType.Quests;
            notification.SpecialType = NotificationString.StringType.Special1;
            notification.Status = ActiveNotification.StatusType.New;
            notification.Parameters = new List<NotificationParameter>();

            out_Notifications.Add(notification);
        } 
        #endregion
    }
    #endregion
}
