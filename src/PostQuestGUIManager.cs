/*
 * Shows the quest-completion screen with the finished quest's title, image and description and the
 * reward object's name, image and description. SetQuestsAndObject stores the quest and object,
 * then either shows at once or sets hasToShow and waits for a QuestFinished or cutscene-finished
 * event whose check passes. ShowGUI pauses the simulation, activates the root and marks every
 * component dirty, so the base class repaints each one through UpdateGUIComponent, which reads the
 * stored fields. Hovering the close button repaints its sprite and text, and clicking it hides the
 * screen and fires PostquestGUIClosed.
 */
using UnityEngine;
using System.Linq;

public class PostQuestGUIManager : GUIManager
{
	/// <summary>
	/// Values are the IDs that components return from GetGuiID and that SetComponentsDirty takes;
	/// CloseButton has no case in UpdateGUIComponent and only routes clicks and hovers.
	/// </summary>
	public enum PostQuestGUIType
	{
		QuestTitle = 0,
		QuestImage = 1,
		QuestDescription = 2,

		ObjectName = 3,
		ObjectImage = 4,
		ObjectDescription = 5,

		CloseButton = 6,
		CloseBack = 7,
		CloseText = 8,
	}

    public GameObject MainGUIObject;
    public QuestMapManager questMapManager;
    public SimulationEventManager simEventManager;

    /// <summary>
    /// Read only when components repaint, so they must be set before ShowGUI runs.
    /// </summary>
    private QuestsSpecsDB.QuestType questType;
    private int questNumber;
    private ObjectsDB.ObjectType objectType;

    /// <summary>
    /// True while a show request is waiting for a later event to allow it; cleared once the screen
    /// is shown.
    /// </summary>
    bool hasToShow = false;

    // buttons
    bool closeHovered = false;

    /// <summary>
    /// Quest-finished events are checked with CanShowPostQuestNoEvent and cutscene events with
    /// CanShowPostQuest; OnDisable removes the same four registrations.
    /// </summary>
    private void OnEnable()
    {
        simEventManager.RegisterTo(OnEventHappened, SimulationEvent.EventType.QuestFinished);

        simEventManager.RegisterTo(OnCutsceneFinished, SimulationEvent.EventType.QuestCutsceneFinished);
        simEventManager.RegisterTo(OnCutsceneFinished, SimulationEvent.EventType.IntroCutsceneFinished);
        simEventManager.RegisterTo(OnCutsceneFinished, SimulationEvent.EventType.MeetCutsceneFinished);
    }

    private void OnDisable()
    {
        simEventManager.UnregisterTo(OnEventHappened, SimulationEvent.EventType.QuestFinished);

        simEventManager.UnregisterTo(OnCutsceneFinished, SimulationEvent.EventType.QuestCutsceneFinished);
        simEventManager.UnregisterTo(OnCutsceneFinished, SimulationEvent.EventType.IntroCutsceneFinished);
        simEventManager.UnregisterTo(OnCutsceneFinished, SimulationEvent.EventType.MeetCutsceneFinished);
    }

    public void OnCutsceneFinished()
    {
        if (hasToShow && simEventManager.CanShowPostQuest())
        {
            ShowGUI();
            hasToShow = false;
        }

    }

    public void OnEventHappened()
    {
        if (hasToShow && simEventManager.CanShowPostQuestNoEvent())
        {
            ShowGUI();
            hasToShow = false;
        }
    }

    /// <summary>
    /// Example: if CanShowPostQuest is false during a cutscene, hasToShow stays true until the
    /// cutscene-finished event passes the check; a second call before that overwrites the stored
    /// quest, so only the last one is shown.
    /// </summary>
    public void SetQuestsAndObject(QuestsSpecsDB.QuestType quest, int number, ObjectsDB.ObjectType obj)
    {
        this.questType = quest;
        this.questNumber = number;
        this.objectType = obj;

        if (simEventManager.CanShowPostQuest())
        {
            ShowGUI();
            hasToShow = false;
        }
        else
            hasToShow = true;
    }

    /// <summary>
    /// Pauses first, then activates the root so its components exist before Init marks them dirty
    /// and the base class shows them.
    /// </summary>
    public override void ShowGUI()
    {
        simEventManager.SetPause(true);

        MainGUIObject.SetActive(true);

        Init();

        base.ShowGUI();
    }

    public override void HideGUI()
    {
        MainGUIObject.SetActive(false);

        base.HideGUI();
    }

    /// <summary>
    /// activeInHierarchy is false if the root or any parent is inactive.
    /// </summary>
    public bool IsShown()
    {
        return MainGUIObject.activeInHierarchy;
    }

    void UpdateQuestTitle(PostQuestTextGUIComponent guiComp)
    {
        // First throws InvalidOperationException if no spec matches the quest type and number, or
        // if it has no Completed title string.
        var strings = gameStaticDB.QuestSpecs.Specs.First(s => s.Type == questType && s.Number == questNumber).Strings;
        var title = strings.First(s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Completed && s.Type == QuestsSpecsDB.QuestStringType.Title).Text;

        guiComp.Change(title);
    }

    void UpdateQuestImage(PostQuestSpriteGUIComponent guiComp)
    {
        var icons = questMapManager.GetQuestIcons(questType, questNumber);

        guiComp.Change(icons.PostQuestIcon);
    }

    void UpdateQuestDescription(PostQuestTextGUIComponent guiComp)
    {
        var strings = gameStaticDB.QuestSpecs.Specs.First(s => s.Type == questType && s.Number == questNumber).Strings;
        // Same lookup as the title, but for the Completed description string.
        var title = strings.First(s => s.AcceptType == QuestsSpecsDB.QuestAcceptType.Completed && s.Type == QuestsSpecsDB.QuestStringType.Description).Text;

        guiComp.Change(title);
    }

    void UpdateObjectName(PostQuestTextGUIComponent guiComp)
    {
        var objSpec = gameStaticDB.Objects.Specs.First(s => s.ObjectType == objectType);

        guiComp.Change(objSpec.Name);
    }

    void UpdateObjectImage(PostQuestSpriteGUIComponent guiComp)
    {
        // Reuses the inventory's big unselected sprite for the reward object; throws if the
        // inventory has no entry for this type.
        var icons = Singleton<InventoryGUISingleton>.Instance.ObjectGUIElements.First(o => o.ObjectType == objectType);

        guiComp.Change(icons.BigUnselected);
    }

    void UpdateObjectDescription(PostQuestTextGUIComponent guiComp)
    {
        var objSpec = gameStaticDB.Objects.Specs.First(s => s.ObjectType == objectType);

        guiComp.Change(objSpec.Description);
    }

    void UpdateCloseBack(PostQuestSpriteGUIComponent guiComp)
    {
        // Both close visuals follow closeHovered, so each repaint reflects the latest hover state.
        guiComp.Change(closeHovered ? PostQuestGUISingleton.Instance.CloseActive : PostQuestGUISingleton.Instance.CloseInactive);
    }

    void UpdateCloseText(PostQuestTextGUIComponent guiComp)
    {
        guiComp.ChangeColor(closeHovered ? PostQuestGUISingleton.Instance.CloseColorActive : PostQuestGUISingleton.Instance.CloseColorInactive);
    }

    /// <summary>
    /// Only the close button is handled; every other type returns false.
    /// </summary>
    public bool OnClick(PostQuestButtonGUIComponent guiComp)
    {
        switch (guiComp.GUIType)
        {
            case PostQuestGUIType.CloseButton: return OnCloseClick();
        }

        return false;
    }

    public bool OnHover(PostQuestButtonGUIComponent guiComp)
    {
        switch (guiComp.GUIType)
        {
            case PostQuestGUIType.CloseButton: return OnCloseHover();
        }

        return false;
    }

    /// <summary>
    /// Repaints only when the close button was hovered, so moving off it triggers one repaint
    /// rather than one every frame.
    /// </summary>
    protected override void OnHoverNothing()
    {
        if (closeHovered)
        {

            closeHovered = false;
            SetComponentsDirty((int)PostQuestGUIType.CloseBack);
            SetComponentsDirty((int)PostQuestGUIType.CloseText);
        }
    }

    /// <summary>
    /// Each cast must match the component class put on that type; for example QuestImage on a text
    /// component throws InvalidCastException.
    /// </summary>
    protected override void UpdateGUIComponent(TaggedGUIComponent comp)
    {
        switch ((PostQuestGUIType)comp.ID)
        {
            case PostQuestGUIType.QuestTitle: UpdateQuestTitle((PostQuestTextGUIComponent)comp.component); break;
            case PostQuestGUIType.QuestImage: UpdateQuestImage((PostQuestSpriteGUIComponent)comp.component); break;
            case PostQuestGUIType.QuestDescription: UpdateQuestDescription((PostQuestTextGUIComponent)comp.component); break;

            case PostQuestGUIType.ObjectName: UpdateObjectName((PostQuestTextGUIComponent)comp.component); break;
            case PostQuestGUIType.ObjectImage: UpdateObjectImage((PostQuestSpriteGUIComponent)comp.component); break;
            case PostQuestGUIType.ObjectDescription: UpdateObjectDescription((PostQuestTextGUIComponent)comp.component); break;

            case PostQuestGUIType.CloseBack: UpdateCloseBack((PostQuestSpriteGUIComponent)comp.component); break;
            case PostQuestGUIType.CloseText: UpdateCloseText((PostQuestTextGUIComponent)comp.component); break;
        }
    }

    /// <summary>
    /// All repaints go through dirty flags, so there is nothing to redo here.
    /// </summary>
    protected override void UpdateAllGUIComponents()
    {
        // Empty
    }

    /// <summary>
    /// Dirties the close sprite and text on every hover call, even when already hovered.
    /// </summary>
    private bool OnCloseHover()
    {
        closeHovered = true;
        SetComponentsDirty((int)PostQuestGUIType.CloseBack);
        SetComponentsDirty((int)PostQuestGUIType.CloseText);
        return true;
    }

    /// <summary>
    /// Hides before firing, so listeners already see IsShown as false.
    /// </summary>
    private bool OnCloseClick()
    {
        HideGUI();
        simEventManager.Fire(SimulationEvent.EventType.PostquestGUIClosed);
        return true;
    }

    protected override void Init()
    {
        SetAllComponentsDirty();
    }

}
