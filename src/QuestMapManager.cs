/*
 * Keeps map markers for the visible active quests, and their sprites, up to date. Markers are
 * rebuilt from scratch at Start and on every QUEST_CHANGED event. Old ones are released to the
 * factory, and one new marker is made per position the QuestManager reports, with a collider
 * radius chosen by whether the quest is Main. Every frame each marker shows its active sprite when
 * the mouse is over it or the ship's planned end point lies within the quest radius, otherwise its
 * inactive sprite. One quest ID can be set to blink.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class QuestMapManager : MonoBehaviour {
    public List<QuestCategoryIcons> QuestIcons;
    public SimulationEventManager EventManager;
    public GameObjectFactory QuestMapObjectFactory;
    public LayerMask QuestMapLayer;
	/// <summary>
	/// ID of the quest whose marker blinks while inactive; a value of 0 or below turns blinking
	/// off.
	/// </summary>
	public int BlinkQuest = 0;

    /// <summary>
    /// Markers currently shown; RefreshQuestObjects replaces the whole list.
    /// </summary>
    private List<GameObject> QuestObjects;
    private GameDB gameDB;
    private ShipNavigation ship;
    private QuestManager questManager;

    void OnEnable()
    {
        // Removed again in OnDisable, so a disabled manager receives no refreshes.
        EventManager.RegisterTo(RefreshQuestObjects, SimulationEvents.QUEST_CHANGED);
    }

    void OnDisable()
    {
        EventManager.UnregisterTo(RefreshQuestObjects, SimulationEvents.QUEST_CHANGED);
    }

    void Start()
    {
        gameDB = Singleton<LevelManager>.Instance.gameDB;
        QuestObjects = new List<GameObject>();
        ship = Singleton<DBUtils>.Instance.ShipNavigation;
        questManager = FindObjectOfType<QuestManager>();

        // Markers are built before the first icon pass, so sprites are set on the first frame.
        RefreshQuestObjects();
        SetQuestsIcons();

    }

    /// <summary>
    /// Prefers an entry with the exact type and number, then the type's -1 entry, else null. For
    /// example, type Main number 2 with only a Main/-1 entry returns that entry.
    /// </summary>
    public QuestCategoryIcons GetQuestIcons(QuestsSpecsDB.QuestType questType, int questNumber)
    {
        foreach(QuestCategoryIcons icons in QuestIcons)
        {
            if (icons.Quest == questType && icons.Number == questNumber)
            {
                return icons;
            }

        }
        return QuestIcons.FirstOrDefault(q => q.Quest == questType && q.Number == -1);
    }

    private void RefreshQuestObjects()
    {
        // Guards against a QUEST_CHANGED event arriving before Start has set questManager and
        // QuestObjects.
        if (questManager == null)
        {
            return;
        }
        // Old markers are released first; the new list is built separately and swapped in at the
        // end.
        QuestObjects.ForEach(i => QuestMapObjectFactory.DestroyObject(i));
        List<GameObject> ListQuestObjects = new List<GameObject>();

        foreach(Quest quest in gameDB.ActiveQuests.Quests)
        {
           
            if (questManager.IsVisible(quest))
            {

                List<Vector2> positions = questManager.GetPositions(quest);
                // One marker per position, so a quest with several positions gets several markers
                // sharing one Quest_ID.
                foreach (Vector2 pos in positions)
                {
                    GameObject go = QuestMapObjectFactory.CreateObject();
                    QuestMapObject questObj = go.GetComponent<QuestMapObject>();

                    go.transform.localPosition = pos;
                    // aggiorno il collider
                    CircleCollider2D col = go.GetComponent<CircleCollider2D>();
                    // The same two radii decide proximity in SetQuestsIcons.
                    col.radius = quest.Type == QuestsSpecsDB.QuestType.Main ? ship.bigQuestRadius : ship.questRadius;

                    go.SetActive(true);
                    // Assigning the ID also rebuilds the marker's tooltip.
                    questObj.Quest_ID = quest.ID;
                    ListQuestObjects.Add(go);
                }
            }

        }
        QuestObjects = ListQuestObjects;
    }

    private void SetQuestsIcons()
    {
       
        foreach (GameObject go in QuestObjects)
        {
            bool colliding = false;
            // Controllo coalizione
            colliding |= go.GetComponent<Collider2D>().OverlapPoint(Camera.main.MouseToWorldPoint());

            // Proximity is measured from the end of the last planned subpath, or from the ship
            // itself when no path is planned.
            List<ShipSubPath> subpaths = ship.GetSubPaths();
            QuestMapObject questObj = go.GetComponent<QuestMapObject>();

            Quest quest = gameDB.ActiveQuests.Quests.FirstOrDefault(q => q.ID == questObj.Quest_ID);
            ShipSubPath subpath = null;
            if (subpaths.Count >0)
            {
                subpath = subpaths[subpaths.Count -1];
            }

            Vector2 shippos = subpath != null? subpath.GetEndPosition() : (Vector2)ship.transform.position;

            // A marker whose quest is no longer active gets no sprite and no blink.
            if (quest == null)
            {
                questObj.SetSprite(null, false);
                continue;
            }

            //Controllo vicinanza
            colliding |= Vector2.Distance(go.transform.position, shippos)  < (quest.Type == QuestsSpecsDB.QuestType.Main ? ship.bigQuestRadius : ship.questRadius);

            QuestCategoryIcons icons = GetQuestIcons(quest.Type, quest.Number);
            Sprite sprite = colliding ? icons.ActiveMapIcon : icons.InactiveMapIcon;
			// Blinks only while inactive, and only when BlinkQuest is positive and equals this
			// quest's ID.
			bool blink = !(colliding) && BlinkQuest > 0 ? BlinkQuest == quest.ID : false;
            questObj.SetSprite(sprite, blink);
            
        }
    }

    /// <summary>
    /// Recomputed every frame, because the mouse and the planned path change without any
    /// QUEST_CHANGED event.
    /// </summary>
    void Update () {
        SetQuestsIcons();
	}

}
