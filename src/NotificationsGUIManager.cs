/*
 * Builds the notification icon strip and its tooltips from the active notifications stored in
 * gameDB. UpdateGUI rebuilds Icons, with one entry per notification type that has active entries,
 * ordered by the static Order, and then marks the components dirty so that UpdateGUIComponent
 * refreshes each sprite by its UIIndex. Hover and click share two fields: currentNotification
 * picks the highlighted type, and currentIndex picks the bold tooltip row. Each click steps to a
 * row, marks its entries Standard and hands the row's first notification to the click handler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Smooth.Slinq;
using UnityEngine;

public class NotificationsGUIManager : GUIManager
{
    #region Inspector_Parameters

    public enum NotificationsGUIType
    {
        NotificationIcon,
        NotificationNewIcon,
        NotificationButton
    }

    public NotificationsManager notificationsManager;
    /// <summary>
    /// Caps the tooltip body below the header, counting any "..." lines that stand in for hidden
    /// rows.
    /// </summary>
    public int MaxTooltipRows;
    public GameObject Blink;

    #endregion
    
    #region Private_Memebers

    private List<NotificationIcon> Icons;
    private NotificationsDB.NotificationType currentNotification;
    /// <summary>
    /// -2 means nothing is hovered and -1 means an icon is hovered but no row is chosen yet. Other
    /// values index the string rows of currentNotification.
    /// </summary>
    private int currentIndex;

    #endregion

    #region Public_Methods

    public void UpdateGUI()
    {
        Icons = GetNewIcons();
        SetAllComponentsDirty();
    }

    #endregion

    #region Unity_Methods

    protected override void OnLevelLoaded()
    {
        base.OnLevelLoaded();
        UpdateGUI();
    }

    #endregion

    #region Private_Methods

    private string GetTooltipHeader(NotificationsDB.NotificationType notification, int stringNumber)
    {
        StringBuilder sb = new StringBuilder(100);
        // First throws if the static DB has no entry for this type.
        Notification not = gameStaticDB.Notifications.Notifications.First(n => n.Type == notification);

        // stringNumber is the count of New entries, so 0 picks the "no issues" or "no news"
        // header. Alerts use the issue headers with a red name, and all other categories use the
        // news headers with a blue name.
        if (stringNumber == 0)
        {
            if (not.Category == NotificationsDB.NotificationCategory.Alert)
                sb.AppendFormat(NotificationsGUISingleton.Instance.NoIssuesNotificationHeader, not.Name.GetRedString().ToBold());
            else
                sb.AppendFormat(NotificationsGUISingleton.Instance.NoNewsNotificationHeader, not.Name.GetBlueString().ToBold());
        }
        else
        {
            if (not.Category == NotificationsDB.NotificationCategory.Alert)
                sb.AppendFormat(NotificationsGUISingleton.Instance.NewIssuesNotificationHeader, not.Name.GetRedString().ToBold(), stringNumber.ToString());
            else
                sb.AppendFormat(NotificationsGUISingleton.Instance.NewNewsNotificationHeader, not.Name.GetBlueString().ToBold(), stringNumber.ToString());
        }
        
        sb.Append("\n\n");

        return sb.ToString();
    }

    private string GetTooltip(NotificationsDB.NotificationType notification)
    {
        List<ActiveNotification> activeNotifications = gameDB.Notifications.Notifications.Where(n => n.Notification == notification).ToList();

        List<ActiveNotificationString> strings = notificationsManager.StringsHandler.GetStrings(notification, activeNotifications);
        List<string> actualStrings = strings.Select(a => a.String).ToList();

        // -1 and -2 fall outside the range, so no row is bolded.
        if (currentIndex < actualStrings.Count && currentIndex >= 0)
            actualStrings[currentIndex] = "<b>" + actualStrings[currentIndex] + "</b>";

        // The window keeps the selected row one line above a trailing "...". Example: 5 rows max,
        // 10 strings and index 6 give stringsAbove 3, so the body is "...", rows 4 to 6, then
        // "...". When the selected row is the last (9), one less gives a start of 5: "..."
        // followed by rows 6 to 9, with nothing below.
        int stringsAbove = currentIndex - MaxTooltipRows + 2;
        if (currentIndex == actualStrings.Count - 1)
            stringsAbove -= 1;

        int firstStringIndex = Mathf.Max(0, stringsAbove);
        int nextString = firstStringIndex + MaxTooltipRows;

        bool stringsAboveExist = firstStringIndex > 0 ;
        bool stringsBelowExist = nextString < actualStrings.Count;

        //Create texts
        var sb = new StringBuilder(200);
        // The header counts only New entries, not every active one.
        sb.Append(GetTooltipHeader(notification,activeNotifications.Count(n => n.Status == ActiveNotification.StatusType.New)));       
        int i = firstStringIndex;
        // The "..." takes the place of the first row in the window, so the body never grows past
        // MaxTooltipRows lines.
        if (stringsAboveExist)
        {
            sb.AppendLine("...");
            i++;
        }
        for (; i < actualStrings.Count && i < nextString; i++)
        {
            // The last slot becomes "..." only when rows remain past the window.
            if (i == nextString - 1 && stringsBelowExist)
            {
                sb.Append("...");
                break;
            }

            sb.AppendLine(actualStrings[i]);
        }

        return sb.TrimEnd().ToString();
    }

    private List<NotificationIcon> GetNewIcons()
    {
        var res = new List<NotificationIcon>();

        // During the tutorial the list stays empty, so every icon component hides.
        if (gameDB.Tutorial)
            return res;

        List<Notification> sorted = gameStaticDB.Notifications.Notifications.OrderBy(n => n.Order).ToList();
        foreach (Notification notification in sorted)
        {
            Notification curNotifSpec = notification;
            List<ActiveNotification> curNotifs = gameDB.Notifications.Notifications.Where(n => n.Notification == curNotifSpec.Type).ToList();
            if (curNotifs.Count > 0)
            {
                var newIcon = new NotificationIcon();
                newIcon.Notification = curNotifSpec.Type;
                newIcon.Tooltip = GetTooltip(curNotifSpec.Type);
                res.Add(newIcon);
            }
        }

        return res;
    }

    #region UpdateGUIComponent

    private void UpdateNotificationIcon(NotificationsSpriteGUIComponent guiComp)
    {
        // Icons changes size as notifications come and go, so slots past its end are hidden and
        // cleared.
        if (guiComp.UIIndex >= Icons.Count)
        {
            guiComp.gameObject.SetActive(false);
            guiComp.Change(null);
            guiComp.SetTooltipText(string.Empty);
            return;
        }    
        guiComp.gameObject.SetActive(true);

        // First throws if GUIElements has no entry for this notification type.
        NotificationGUIElements curNotificationGUIElement = NotificationsGUISingleton.Instance.GUIElements.First(e => e.Notification == Icons[guiComp.UIIndex].Notification);

        // The active background needs the icon to be the current type and something to be hovered,
        // so OnHoverNothing (-2) turns it off.
        if (Icons[guiComp.UIIndex].Notification == currentNotification && currentIndex != -2)
            guiComp.Change(curNotificationGUIElement.ActiveBackground);
        else
            guiComp.Change(curNotificationGUIElement.InactiveBackground);

        guiComp.SetTooltipText(Icons[guiComp.UIIndex].Tooltip);
    }

    private void UpdateNotificationNewIcon(NotificationsSpriteGUIComponent guiComp)
    {
        if (guiComp.UIIndex >= Icons.Count)
        {
            guiComp.Change(null);
            return;
        }

        // The badge appears only when this type has at least one New entry, and its sprite depends
        // on whether the category is Alert.
        List<ActiveNotification> curNewNotifications = gameDB.Notifications.Notifications.Where(n => n.Notification == Icons[guiComp.UIIndex].Notification && n.Status == ActiveNotification.StatusType.New).ToList();
        if (curNewNotifications.Count == 0)
        {
            guiComp.Change(null);
            return;
        }

        Notification notification = gameStaticDB.Notifications.Notifications.First(n => n.Type == curNewNotifications[0].Notification);
        if (notification.Category == NotificationsDB.NotificationCategory.Alert)
            guiComp.Change(NotificationsGUISingleton.Instance.IssueNewIcon);
        else
            guiComp.Change(NotificationsGUISingleton.Instance.NewsNewIcon);      
    }

    protected override void UpdateAllGUIComponents()
    {
    }

    protected override void UpdateGUIComponent(TaggedGUIComponent comp)
    {
        switch (comp.ID)
        {
            case (int)NotificationsGUIType.NotificationIcon:
                UpdateNotificationIcon((NotificationsSpriteGUIComponent) comp.component);
                break;

            case (int) NotificationsGUIType.NotificationNewIcon:
                UpdateNotificationNewIcon((NotificationsSpriteGUIComponent) comp.component);
                break;
        }
    }

    #endregion

    #region OnHover/OnClick

    private void OnNotificationIconHover(NotificationsButtonGUIComponent guiComp)
    {
        if (guiComp.UIIndex >= Icons.Count)
            return;

        NotificationsDB.NotificationType notification = Icons[guiComp.UIIndex].Notification;
        // Hovering the same icon again after hovering nothing also resets the index to -1, so the
        // next click starts from the first New row again.
        if (currentNotification != notification || currentIndex == -2)
        {
            currentNotification = notification;
            currentIndex = -1;
            UpdateGUI();
        }
    }

    private void OnNotificationIconClick(NotificationsButtonGUIComponent guiComp)
    {
        // The click acts on currentNotification as set by the last hover, not on guiComp's own
        // index.
        List<ActiveNotification> activeNotifications = gameDB.Notifications.Notifications.Where(n => n.Notification == currentNotification).ToList();

        if (activeNotifications.Count == 0)
            return;

        List<ActiveNotificationString> strings = notificationsManager.StringsHandler.GetStrings(activeNotifications[0].Notification, activeNotifications);
        
        // From -1 or past the end, the click jumps to the first row holding a New entry, and
        // otherwise it advances one row. Example: with 3 rows and index 2, the index goes to 3,
        // equals the count, and the check below wraps it to 0. If no row is New, it wraps to 0 the
        // same way.
        if (currentIndex == -1 || currentIndex == strings.Count)
        {
            for (int i = 0; i < strings.Count; i++)
            {
                if (strings[i].Notifications.Any(n => n.Status == ActiveNotification.StatusType.New))
                {
                    currentIndex = i;
                    break;
                }
            }
        }
        else
            currentIndex += 1;

        if (currentIndex == -1 || currentIndex == strings.Count)
            currentIndex = 0;

        // The row is marked Standard before UpdateGUI, so the header count and New badge drop on
        // this rebuild.
        strings[currentIndex].Notifications.ForEach(n => n.Status = ActiveNotification.StatusType.Standard);

        UpdateGUI();

        notificationsManager.ClickHandler.OnNotificationClick(strings[currentIndex].Notifications[0]);
    }

    protected override void OnHoverNothing() 
    {
        // Resetting to -2 clears the active background and makes the next hover restart its icon.
        currentIndex = -2;
        SetAllComponentsDirty();
    }

    /// <summary>
    /// Returns true only for button components, which tells the caller the hover was handled.
    /// </summary>
    public bool OnHover(NotificationsButtonGUIComponent guiComp)
    {
        if (guiComp.GUIType == NotificationsGUIType.NotificationButton)
        {
            OnNotificationIconHover(guiComp);
            return true;
        }
        return false;
    }

    public bool OnClick(NotificationsButtonGUIComponent guiComp)
    {
        if (guiComp.GUIType == NotificationsGUIType.NotificationButton)
        {
            OnNotificationIconClick(guiComp);
            return true;
        }
        return false;
    }

    #endregion

    #region Initialization

    protected override void Init()
    {
        // Starts in the "nothing hovered" state.
        currentIndex = -2;
    }

    #endregion

    #endregion

}
