/*
 * Inspector data for the notification GUI: one NotificationGUIElements per type holding its active
 * and inactive backgrounds, the New badges, and header format strings. The name fills {0}, and the
 * "new" headers take the New count as {1}.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class NotificationGUIElements
{
    public NotificationsDB.NotificationType Notification;
    public Sprite ActiveBackground;
    public Sprite InactiveBackground;
}

public class NotificationsGUISingleton : Singleton<NotificationsGUISingleton>
{
    protected NotificationsGUISingleton() { }

    #region Inspector_Parameters

    public List<NotificationGUIElements> GUIElements;
    public Sprite IssueNewIcon;
    public Sprite NewsNewIcon;
    public string NewNewsNotificationHeader;
    public string NoNewsNotificationHeader;
    public string NewIssuesNotificationHeader;
    public string NoIssuesNotificationHeader;
    #endregion
}
