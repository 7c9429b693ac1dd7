/*
 * Drives the tutorial overlay. Button components pass hover and main-action clicks to
 * TutorialGUIManager. The manager keeps which button is highlighted and calls the Next and End
 * Tutorial actions. Each tagged component is refreshed by its GUI id from the active TutorialItem
 * and the highlight state. Hover changes dirty only the button visuals, while advancing a step
 * dirties everything. Init and OnLevelLoaded turn the objects on or off from gameDB.Tutorial, and
 * OnLevelLoaded finds the TutorialManager and popup manager first, since the updates read them.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Its GUI id is its GUIType and its index is UIIndex. Clicks that are not the main action return
/// false without reaching the manager.
/// </summary>
public class TutorialButtonGUIComponent : GUIComponent
{
    public int UIIndex;
    public TutorialGUIManager.TutorialGUIType GUIType;

    public override int GetGuiID()
    {
        return (int)GUIType;
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }

    public override bool OnClick(bool mainAction)
    {
        if (mainAction)
        {
            // The cast throws if the component's Manager is not a TutorialGUIManager.
            TutorialGUIManager man = (TutorialGUIManager)Manager;
            return man.OnClick(this);
        }
        return false;
    }

    public override bool OnHover()
    {
        TutorialGUIManager man = (TutorialGUIManager)Manager;
        return man.OnHover(this);
    }
}

public class TutorialGUIManager : GUIManager
{
    /// <summary>
    /// The values double as integer GUI ids, through GetGuiID and SetComponentsDirty, so reordering
    /// them changes which components those ids match.
    /// </summary>
    public enum TutorialGUIType
    {
        Background,
        Title,
        Description,
        GoalTitle,
        GoalCheckBox,
        EndTutorialButton,
        EndTutorialBack,
        EndTutorialText,
        NextButton,
        NextBack,
        NextText,
        NextOverlay,
    }
    public GameObject[] GUIObjects;

    /// <summary>
    /// Found on level load; every update reads the active tutorial item from it.
    /// </summary>
    private TutorialManager Manager;
    /// <summary>
    /// The hovered button type; Background means no button is highlighted.
    /// </summary>
    private TutorialGUIType HighlightObjectType;
    private GenericPopupGUIManager PopupGUIManager;

    protected override void OnLevelLoaded()
    {
        base.OnLevelLoaded();
        Manager = FindObjectOfType<TutorialManager>();
        PopupGUIManager = FindObjectOfType<GenericPopupGUIManager>();
        Init();
        if (gameDB.Tutorial)
        {
            SetAllComponentsDirty();
        }
    }

    public bool IsShown()
    {
        // True when at least one of the GUI objects is active in the hierarchy.
        return GUIObjects.Count(o => o.activeInHierarchy) > 0;
    }

    /// <summary>
    /// Hides this background, then shows it again only if its UIIndex equals the active item's goal
    /// count. With 3 goals, only the background with UIIndex 3 stays visible, moved to the item's
    /// UIPosition.
    /// </summary>
    private void UpdateBackground(TutorialSpriteGUIComponent guiComp)
    {
        guiComp.UISpriteObject.gameObject.SetActive(false);
        TutorialItem item = Manager.GetActiveTutorial();
        if(item == null)
        {
            return;
        }
        if(item.GetGoalCount() == guiComp.UIIndex)
        {
            bool changed = !guiComp.UISpriteObject.gameObject.activeInHierarchy;
            guiComp.UISpriteObject.gameObject.SetActive(true);
            guiComp.transform.localPosition = item.UIPosition;
            if(changed)
            {
                SetAllComponentsDirty();
            }
        }
    }

    private void UpdateTitle(TutorialTextGUIComponent guiComp)
    {
        TutorialItem item = Manager.GetActiveTutorial();
        if(item == null)
        {
            guiComp.Change(string.Empty);
            return;
        }
        guiComp.Change(item.Title);
    }

    private void UpdateDescription(TutorialTextGUIComponent guiComp)
    {
        TutorialItem item = Manager.GetActiveTutorial();
        if(item == null)
        {
            guiComp.Change(string.Empty);
            return;
        }
        guiComp.Change(item.Description);
    }

    private void UpdateGoalTitle(TutorialTextGUIComponent guiComp)
    {
        TutorialItem item = Manager.GetActiveTutorial();
        // Goal slots past the item's goal count are blanked.
        if(item == null || guiComp.UIIndex >= item.GoalTexts.Length)
        {
            guiComp.Change(string.Empty);
            return;
        }
        guiComp.Change(item.GoalTexts[guiComp.UIIndex]);
    }

    /// <summary>
    /// Goals before CurrentActiveGoal are checked, and goals up to and including it use the active
    /// colour. With CurrentActiveGoal 2, slots 0 and 1 are checked and active, slot 2 is unchecked
    /// but active, and slot 3 is unchecked and inactive.
    /// </summary>
    private void UpdateGoalCheckBox(TutorialSpriteGUIComponent guiComp)
    {
        TutorialItem item = Manager.GetActiveTutorial();
        if(item == null)
        {
            guiComp.Change(null);
            return;
        }
        if(guiComp.UIIndex < item.CurrentActiveGoal)
        {
            guiComp.Change(Singleton<TutorialGUISingleton>.Instance.CheckBoxChecked);
        }
        else
        {
            guiComp.Change(Singleton<TutorialGUISingleton>.Instance.CheckBoxUnchecked);
        }

        if (guiComp.UIIndex <= item.CurrentActiveGoal)
        {
            guiComp.ChangeColor(Singleton<TutorialGUISingleton>.Instance.CheckBoxColorActive);
        }
        else
        {
            guiComp.ChangeColor(Singleton<TutorialGUISingleton>.Instance.CheckBoxColorInactive);
        }
        
    }

    private void UpdateEndTutorialBack(TutorialSpriteGUIComponent guiComp)
    {
        guiComp.Change(HighlightObjectType == TutorialGUIType.EndTutorialButton ? Singleton<TutorialGUISingleton>.Instance.EndTutorialBackSelected : Singleton<TutorialGUISingleton>.Instance.EndTutorialBackIdle);
    }

    private void UpdateEndTutorialText(TutorialTextGUIComponent guiComp)
    {
        guiComp.ChangeColor(HighlightObjectType == TutorialGUIType.EndTutorialButton ? Singleton<TutorialGUISingleton>.Instance.ButtonTextColorSelected : Singleton<TutorialGUISingleton>.Instance.ButtonTextColorIdle);
    }

    /// <summary>
    /// The Next button looks usable only while the item waits for Next and has an OnNext action;
    /// otherwise it shows the inactive sprite.
    /// </summary>
    private void UpdateNextBack(TutorialSpriteGUIComponent guiComp)
    {
        TutorialItem item = Manager.GetActiveTutorial();
        if(item == null)
        {
            guiComp.Change(null);
            return;
        }
        if (item.State == TutorialManager.TutorialState.WaitingNext && item.HasOnNext)
        {
            guiComp.Change(HighlightObjectType == TutorialGUIType.NextButton ? Singleton<TutorialGUISingleton>.Instance.NextBackSelected : Singleton<TutorialGUISingleton>.Instance.NextBackIdle);
        }
        else
        {
            guiComp.Change(Singleton<TutorialGUISingleton>.Instance.NextBackInactive);
        }
    }

    /// <summary>
    /// With no active item the text colour is left unchanged.
    /// </summary>
    private void UpdateNextText(TutorialTextGUIComponent guiComp)
    {
        TutorialItem item = Manager.GetActiveTutorial();
        if (item == null)
        {
            return;
        }
        if (item.State == TutorialManager.TutorialState.WaitingNext && item.HasOnNext)
        {
            guiComp.ChangeColor(HighlightObjectType == TutorialGUIType.NextButton ? Singleton<TutorialGUISingleton>.Instance.ButtonTextColorSelected : Singleton<TutorialGUISingleton>.Instance.ButtonTextColorIdle);
        }
        else
        {
            guiComp.ChangeColor(Singleton<TutorialGUISingleton>.Instance.ButtonTextColorInactive);
        }
    }

    /// <summary>
    /// The overlay shows while Next is available and the Next button is not hovered.
    /// </summary>
    private void UpdateNextOverlay(TutorialSpriteGUIComponent guiComp)
    {
        TutorialItem item = Manager.GetActiveTutorial();
        if (item == null)
        {
            guiComp.gameObject.SetActive(false);
            return;
        }
        guiComp.gameObject.SetActive(item.State == TutorialManager.TutorialState.WaitingNext && item.HasOnNext && HighlightObjectType != TutorialGUIType.NextButton);
    }

    /// <summary>
    /// Left empty; each component is refreshed on its own through UpdateGUIComponent.
    /// </summary>
    protected override void UpdateAllGUIComponents()
    {
    }

    protected override void UpdateGUIComponent(TaggedGUIComponent comp)
    {
        // Ids with no case, such as the two button types, are left alone. Each cast needs the
        // component of that id to be the matching sprite or text type.
        switch ((TutorialGUIType)comp.component.GetGuiID())
        {
            case TutorialGUIType.Background:
                UpdateBackground((TutorialSpriteGUIComponent)comp.component);
                break;
            case TutorialGUIType.Title:
                UpdateTitle((TutorialTextGUIComponent)comp.component);
                break;
            case TutorialGUIType.Description:
                UpdateDescription((TutorialTextGUIComponent)comp.component);
                break;
            case TutorialGUIType.GoalTitle:
                UpdateGoalTitle((TutorialTextGUIComponent)comp.component);
                break;
            case TutorialGUIType.GoalCheckBox:
                UpdateGoalCheckBox((TutorialSpriteGUIComponent)comp.component);
                break;
            case TutorialGUIType.EndTutorialBack:
                UpdateEndTutorialBack((TutorialSpriteGUIComponent)comp.component);
                break;
            case TutorialGUIType.EndTutorialText:
                UpdateEndTutorialText((TutorialTextGUIComponent)comp.component);
                break;
            case TutorialGUIType.NextBack:
                UpdateNextBack((TutorialSpriteGUIComponent)comp.component);
                break;
            case TutorialGUIType.NextText:
                UpdateNextText((TutorialTextGUIComponent)comp.component);
                break;
            case TutorialGUIType.NextOverlay:
                UpdateNextOverlay((TutorialSpriteGUIComponent)comp.component);
                break;
        }
    }

    /// <summary>
    /// Resets the highlight and dirties the buttons only when something was highlighted, so
    /// repeated hovers over nothing do no work.
    /// </summary>
    protected override void OnHoverNothing()
    {
        if (HighlightObjectType != TutorialGUIType.Background)
        {
            HighlightObjectType = TutorialGUIType.Background;
            SetButtonsDirty();
        }
    }

    public bool OnHover(TutorialButtonGUIComponent guiComp)
    {
        switch (guiComp.GUIType)
        {
            case TutorialGUIType.EndTutorialButton:
                return OnEndTutorialHover(guiComp);
            case TutorialGUIType.NextButton:
                return OnNextHover(guiComp);
        }
        return false;
    }

    public bool OnClick(TutorialButtonGUIComponent guiComp)
    {
        switch(guiComp.GUIType)
        {
            case TutorialGUIType.EndTutorialButton:
                return OnEndTutorialClick(guiComp);
            case TutorialGUIType.NextButton:
                return OnNextClick(guiComp);
        }
        return false;
    }

    private bool OnEndTutorialHover(TutorialButtonGUIComponent guiComp)
    {
        HighlightObjectType = guiComp.GUIType;
        SetButtonsDirty();
        return true;
    }

    /// <summary>
    /// Next is highlighted only while the active item waits for Next; otherwise the hover returns
    /// false.
    /// </summary>
    private bool OnNextHover(TutorialButtonGUIComponent guiComp)
    {
        TutorialItem item = Manager.GetActiveTutorial();
        if(item == null || item.State != TutorialManager.TutorialState.WaitingNext)
        {
            return false;
        }
        HighlightObjectType = guiComp.GUIType;
        SetButtonsDirty();
        return true;
    }

    private bool OnEndTutorialClick(TutorialButtonGUIComponent guiComp)
    {
        // Asks for confirmation through the popup rather than ending the tutorial here.
        PopupGUIManager.ShowPopup(GenericPopupManager.PopupType.EndTutorial, null);
        return true;
    }

    /// <summary>
    /// Advances the active item and dirties every component, since its title, goals and buttons may
    /// all change.
    /// </summary>
    private bool OnNextClick(TutorialButtonGUIComponent guiComp)
    {
        TutorialItem item = Manager.GetActiveTutorial();
        if (item == null || item.State != TutorialManager.TutorialState.WaitingNext)
        {
            return false;
        }
        item.OnNextPressed();
        SetAllComponentsDirty();
        return true;
    }

    /// <summary>
    /// Only the button visuals depend on HighlightObjectType, so only their ids are dirtied.
    /// </summary>
    private void SetButtonsDirty()
    {
        SetComponentsDirty((int) TutorialGUIType.EndTutorialBack);
        SetComponentsDirty((int) TutorialGUIType.EndTutorialText);
        SetComponentsDirty((int) TutorialGUIType.NextBack);
        SetComponentsDirty((int) TutorialGUIType.NextText);
        SetComponentsDirty((int) TutorialGUIType.NextOverlay);
    }

    /// <summary>
    /// Resets the highlight, then sets each GUI object active per gameDB.Tutorial. When the
    /// tutorial is on, ShowGUI is called once for each object.
    /// </summary>
    protected override void Init()
    {
        HighlightObjectType = TutorialGUIType.Background;
        foreach (GameObject go in GUIObjects)
        {
            go.SetActive(gameDB.Tutorial);
            if(gameDB.Tutorial)
            {
                ShowGUI();
            }
        }
    }
}
