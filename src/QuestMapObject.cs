/*
 * Map marker for one quest. It stores the quest ID, rebuilds its tooltip whenever the ID is
 * assigned, and shows the sprite and blink overlay picked by the map manager. Awake takes the
 * first child as the overlay and reads TooltipCache from the parent, so the marker needs at least
 * one child and a parent carrying that cache.
 */
using UnityEngine;
using System.Linq;

public class QuestMapObject : MonoBehaviour {
	public GameObject Blink;
    private int QuestID;

    private SpriteRenderer spriteRenderer;
    private GameObject overlay;
    private TooltipComponent tooltipComponent;
    private TooltipCache tooltipCache;

    private GameDB gameDB;
    private GameStaticDB gameStaticDB;

    /// <summary>
    /// Hash of the tooltip key, used to look up the format string in the parent's TooltipCache.
    /// </summary>
    int tp_QUESTMAP_00 = "QUESTMAP_00".GetHashCode();

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        tooltipComponent = GetComponent<TooltipComponent>();
        overlay = transform.GetChild(0).gameObject;
        tooltipCache = transform.parent.GetComponent<TooltipCache>();

        gameDB = Singleton<LevelManager>.Instance.gameDB;
        gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;
    }

    public int Quest_ID
    {
        set
        {
            QuestID = value;
            UpdateTooltip();

        }
        get
        {
            return QuestID;
        }
    }

    /// <summary>
    /// The format gets the bold spec name as {0} and the quest title as {1}. An ID not among the
    /// active quests clears the tooltip.
    /// </summary>
    private void UpdateTooltip()
    {
        string tooltip = tooltipCache.GetTooltip(tp_QUESTMAP_00);

        Quest quest = gameDB.ActiveQuests.Quests.FirstOrDefault(q => q.ID == QuestID);
        if (quest == null)
        {
            tooltipComponent.TooltipText = string.Empty;
            return;
        }

        // Unlike RestoreActiveQuests, this lookup also matches the quest number or a -1 spec;
        // First throws when no spec matches.
        QuestSpec spec = gameStaticDB.QuestSpecs.Specs.First(q => q.Type == quest.Type && (q.Number == -1 || q.Number == quest.Number));

        string strTooltip = string.Empty;
        strTooltip += string.Format(tooltip, spec.Name.ToBold(), quest.Title);

        tooltipComponent.TooltipText = strTooltip;
    }

    public void SetSprite(Sprite sprite, bool blinking)
    {
        spriteRenderer.sprite = sprite;
        // The overlay is the first child, used as the blink indicator.
        overlay.SetActive(blinking);

    }
}
