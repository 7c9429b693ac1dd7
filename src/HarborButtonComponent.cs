/*
 * Drives one harbor building button through four looks: active with a full tooltip, idle-active,
 * inactive and disabled. Each look sets the sprite, the tooltip text and the overlay together.
 * Awake must run before any of them, because they use the renderer, the tooltip component and the
 * parent's tooltip cache that it looks up. SetLevel records whether the building is at level 0,
 * and Disable and Deactivate read that to blank the sprite.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class HarborButtonComponent : MonoBehaviour
{
    public HarborNotificationsHandler NotificationsHandler;
    public HarborBackgroundController.HarborItem BuildingType;
    public Sprite Inactive;
    public Sprite Active;
    public Sprite Disabled;
    public string TooltipID;

    public GameObject Notification;
    public SpriteRenderer Level;
    public SpriteRenderer LevelBack;
    public GameObject Overlay;

    public Sprite Level1Stars;
    public Sprite Level2Stars;
    public Sprite Level3Stars;

    private SpriteRenderer spriteRenderer;
    private TooltipComponent tooltipComponent;
    private TooltipCache tooltipCache;

    /// <summary>
    /// Integer key for this button's own tooltip text, computed once in Awake from TooltipID.
    /// </summary>
    private int TooltipID_Hash;
    /// <summary>
    /// True after SetLevel(0). Only Disable and Deactivate honour it; Activate and ActivateIdle
    /// still show the Active sprite.
    /// </summary>
    private bool hidden = false;

    void Awake()
    {
        this.spriteRenderer = GetComponent<SpriteRenderer>();
        this.tooltipComponent = GetComponent<TooltipComponent>();
        this.tooltipCache = this.transform.parent.GetComponent<TooltipCache>();
        TooltipID_Hash = TooltipID.GetHashCode();
    }

    /// <summary>
    /// Levels 1 to 3 pick a star sprite, and 0 clears it and hides the backing. Any other value
    /// leaves the sprite, the backing and hidden unchanged.
    /// </summary>
    public void SetLevel(int level)
    {
        switch (level)
        {
            case 0:
                this.Level.sprite = null;
                this.LevelBack.enabled = false;
                hidden = true;
                break;
            case 1:
                this.Level.sprite = this.Level1Stars;
                this.LevelBack.enabled = true;
                hidden = false;
                break;
            case 2:
                this.Level.sprite = this.Level2Stars;
                this.LevelBack.enabled = true;
                hidden = false;
                break;
            case 3:
                this.Level.sprite = this.Level3Stars;
                this.LevelBack.enabled = true;
                hidden = false;
                break;
            default:
                break;
        }
    }

    public void SetNotificationActive(bool active)
    {
        this.Notification.SetActive(active);
    }

    public void Activate()
    {
        this.spriteRenderer.sprite = Active;

        StringBuilder sb = new StringBuilder(100);
        // First throws if no building element matches BuildingType.
        BuildingInfo buildingInfo = Singleton<TavernGUISingleton>.Instance.BuildingElements.First(e => e.Building == BuildingType);
        sb.AppendLine(String.Format(tooltipCache.GetTooltip(tp_HARBOR_04), buildingInfo.Name));
        sb.AppendLine(buildingInfo.Description);

        var notificationPerBuilding = NotificationsHandler.GetTooltipIDsForBuildingNotifications(this.BuildingType);

        // The notification header is written only when at least one ID is returned. For example,
        // two IDs give the header line plus two tooltip lines.
        if (notificationPerBuilding.Count > 0)
        {
            sb.AppendLine("----");
            sb.AppendLine(tooltipCache.GetTooltip(tp_HARBORNOTIFICATION_09));
        }
        for (int i = 0; i < notificationPerBuilding.Count; i++)
        {
            sb.AppendLine(tooltipCache.GetTooltip(notificationPerBuilding[i]));
        }

        // The button's own tooltip always comes last, after a separator, whether or not
        // notifications were listed.
        sb.AppendLine("----");
        sb.AppendLine(tooltipCache.GetTooltip(TooltipID_Hash));

        this.tooltipComponent.TooltipText = sb.TrimEnd().ToString();
        this.Overlay.SetActive(false);
    }

    public void Disable()
    {
        this.spriteRenderer.sprite = hidden ? null : Disabled;
        this.tooltipComponent.TooltipText = string.Empty;
        this.Overlay.SetActive(false);
    }

    public void Deactivate(bool blinking)
    {
        this.spriteRenderer.sprite = hidden ? null : Inactive;
        this.tooltipComponent.TooltipText = string.Empty;
        // The overlay shows only when blinking is requested here or in ActivateIdle; Activate and
        // Disable always hide it.
        this.Overlay.SetActive(blinking);
    }

    public void ActivateIdle(bool blinking)
    {
        this.spriteRenderer.sprite = Active;
        this.tooltipComponent.TooltipText = string.Empty;
        this.Overlay.SetActive(blinking);
    }

    /// <summary>
    /// Hashed at construction in the same way as TooltipID_Hash, giving the int keys that Activate
    /// passes to GetTooltip.
    /// </summary>
    int tp_HARBOR_04 = "HARBOR_04".GetHashCode();
    int tp_HARBORNOTIFICATION_09 = "HARBORNOTIFICATION_09".GetHashCode();
}
