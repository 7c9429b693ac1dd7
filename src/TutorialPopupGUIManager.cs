/*
 * Renders the tutorial popup's pages and its Prev, Next and Close buttons from the state held by
 * TutorialPopupManager. Components are redrawn per GUI id through UpdateGUIComponent after being
 * marked dirty, so every action that changes the page or the highlight calls SetAllComponentsDirty
 * or SetComponentsDirty. A hover stores the hovered button's GameObject in highlightObject, and
 * each sprite or text picks its highlight, idle or disabled look by comparing its parent object
 * against it. Page lookups match both CurrentPopup and CurrentPopupIndex against the Items list.
 */
using System.Linq;
using UnityEngine;

public class TutorialPopupGUIManager : GUIManager
{
    public enum TutorialPopupGUIType
    {
        Background, Title, Subtitle, Description,
        PrevButton, PrevSprite, PrevText,
        NextButton, NextSprite, NextText,
        CloseButton, CloseSprite, CloseText
    }

    /// <summary>
    /// Objects shown or hidden together with the popup; UpdateBackground also moves every one of
    /// them to the current page's Position.
    /// </summary>
    public GameObject[] GuiObjects;

    private TutorialPopupManager PopupManager;
    private GameObject highlightObject = null;
    private bool hide = false;

    /// <summary>
    /// Found once in OnLevelLoaded; all update, hover and click paths dereference it, so they
    /// require a level to have loaded first.
    /// </summary>
    protected override void OnLevelLoaded()
    {
        base.OnLevelLoaded();
        PopupManager = GameObject.FindObjectOfType<TutorialPopupManager>();
        Init();
    }

    public override void ShowGUI()
    {
        base.ShowGUI();
        UpdateVisibility();
    }

    /// <summary>
    /// Activation follows IsPopupActive rather than the Show or Hide call itself, so HideGUI still
    /// leaves the objects visible while a popup is active.
    /// </summary>
    private void UpdateVisibility()
    {
        foreach (var item in GuiObjects)
        {
            item.SetActive(PopupManager.IsPopupActive());
        }
    }

    public override void HideGUI()
    {
        base.HideGUI();
        UpdateVisibility();
    }

    /// <summary>
    /// The passed component is not used; all GuiObjects are repositioned. First throws
    /// InvalidOperationException if no item matches the current popup type and index, so every page
    /// needs an Items entry.
    /// </summary>
    private void UpdateBackground(TutorialPopupSpriteGUIComponent guiComp)
    {
        foreach (var item in GuiObjects)
        {
            if (PopupManager.IsPopupActive())
            {
                item.transform.localPosition = 
                    PopupManager.Items.First(i => i.PopupType == PopupManager.CurrentPopup 
                        && i.PopupIndex == PopupManager.CurrentPopupIndex).Position;
            }
        }
    }

    private void UpdateTitle(TutorialPopupTextGUIComponent guiComp)
    {
        if (!PopupManager.IsPopupActive())
        {
            guiComp.Change(string.Empty);
            return;
        }

        // Titles are keyed by popup type only, so all pages of one popup share a title; a type
        // with no entry makes First throw.
        guiComp.Change(PopupManager.Titles.First(t => t.PopupType == PopupManager.CurrentPopup).Title);
    }

    private void UpdateSubtitle(TutorialPopupTextGUIComponent guiComp)
    {
        if (!PopupManager.IsPopupActive())
        {
            guiComp.Change(string.Empty);
            return;
        }

        var page = PopupManager.Items.First(i => i.PopupType == PopupManager.CurrentPopup 
            && i.PopupIndex == PopupManager.CurrentPopupIndex);

        guiComp.Change(page.Subtitle);
    }

    private void UpdateDescription(TutorialPopupTextGUIComponent guiComp)
    {
        if (!PopupManager.IsPopupActive())
        {
            guiComp.Change(string.Empty);
            return;
        }

        var page = PopupManager.Items.First(i => i.PopupType == PopupManager.CurrentPopup
            && i.PopupIndex == PopupManager.CurrentPopupIndex);

        guiComp.Change(page.Description);
    }

    private void UpdatePrevSprite(TutorialPopupSpriteGUIComponent guiComp)
    {
        if (!PopupManager.IsPopupActive())
        {
            guiComp.Change(null);
            return;
        }

        // With no previous page the button shows the disabled sprite regardless of hover.
        // Otherwise the highlight applies when this sprite's parent is the hovered button object:
        // hovering PrevButton sets highlightObject to that button, and its child PrevSprite then
        // draws ButtonHighlight.
        if (!PopupManager.HasPreviousPage())
        {
            guiComp.Change(Singleton<TutorialPopupGUISingleton>.Instance.ButtonDisabled);
        }
        else
        {
            guiComp.Change(
                guiComp.transform.parent.gameObject == highlightObject
                ? Singleton<TutorialPopupGUISingleton>.Instance.ButtonHighlight
                : Singleton<TutorialPopupGUISingleton>.Instance.ButtonIdle);
        }
    }

    private void UpdatePrevText(TutorialPopupTextGUIComponent guiComp)
    {
        // Unlike the sprite, the text is left unchanged while no popup is active; its color is
        // only set while a popup shows.
        if (!PopupManager.IsPopupActive())
        {
            return;
        }

        if (!PopupManager.HasPreviousPage())
        {
            guiComp.ChangeColor(Singleton<TutorialPopupGUISingleton>.Instance.ButtonTextDisabled);
        }
        else
        {
            guiComp.ChangeColor(
                guiComp.transform.parent.gameObject == highlightObject
                ? Singleton<TutorialPopupGUISingleton>.Instance.ButtonTextHighlight
                : Singleton<TutorialPopupGUISingleton>.Instance.ButtonTextIdle);
        }
    }

    private void UpdateNextSprite(TutorialPopupSpriteGUIComponent guiComp)
    {
        if (!PopupManager.IsPopupActive())
        {
            guiComp.Change(null);
            return;
        }

        if (!PopupManager.HasNextPage())
        {
            guiComp.Change(Singleton<TutorialPopupGUISingleton>.Instance.ButtonDisabled);
        }
        else
        {
            guiComp.Change(
                guiComp.transform.parent.gameObject == highlightObject
                ? Singleton<TutorialPopupGUISingleton>.Instance.ButtonHighlight
                : Singleton<TutorialPopupGUISingleton>.Instance.ButtonIdle);
        }
    }

    private void UpdateNextText(TutorialPopupTextGUIComponent guiComp)
    {
        if (!PopupManager.IsPopupActive())
        {
            return;
        }

        if (!PopupManager.HasNextPage())
        {
            guiComp.ChangeColor(Singleton<TutorialPopupGUISingleton>.Instance.ButtonTextDisabled);
        }
        else
        {
            guiComp.ChangeColor(
                guiComp.transform.parent.gameObject == highlightObject
                ? Singleton<TutorialPopupGUISingleton>.Instance.ButtonTextHighlight
                : Singleton<TutorialPopupGUISingleton>.Instance.ButtonTextIdle);
        }
    }

    private void UpdateCloseSprite(TutorialPopupSpriteGUIComponent guiComp)
    {
        if (!PopupManager.IsPopupActive())
        {
            guiComp.Change(null);
            return;
        }

        // Close is never disabled, so it only toggles between highlight and idle.
        guiComp.Change(
            guiComp.transform.parent.gameObject == highlightObject
            ? Singleton<TutorialPopupGUISingleton>.Instance.ButtonHighlight
            : Singleton<TutorialPopupGUISingleton>.Instance.ButtonIdle);
    }

    private void UpdateCloseText(TutorialPopupTextGUIComponent guiComp)
    {
        if (!PopupManager.IsPopupActive())
        {
            return;
        }

        guiComp.ChangeColor(
            guiComp.transform.parent.gameObject == highlightObject
            ? Singleton<TutorialPopupGUISingleton>.Instance.ButtonTextHighlight
            : Singleton<TutorialPopupGUISingleton>.Instance.ButtonTextIdle);
    }

    /// <summary>
    /// Button ids (PrevButton, NextButton, CloseButton) have no case and are not redrawn here. The
    /// casts require Background and the sprite ids to be TutorialPopupSpriteGUIComponent, and the
    /// title, subtitle, description and text ids to be TutorialPopupTextGUIComponent, or an
    /// InvalidCastException follows.
    /// </summary>
    protected override void UpdateGUIComponent(TaggedGUIComponent comp)
    {
        switch (comp.component.GetGuiID())
        {
            case (int)TutorialPopupGUIType.Background:
                UpdateBackground((TutorialPopupSpriteGUIComponent)comp.component);
                break;
            case (int)TutorialPopupGUIType.Title:
                UpdateTitle((TutorialPopupTextGUIComponent)comp.component);
                break;
            case (int)TutorialPopupGUIType.Subtitle:
                UpdateSubtitle((TutorialPopupTextGUIComponent)comp.component);
                break;
            case (int)TutorialPopupGUIType.Description:
                UpdateDescription((TutorialPopupTextGUIComponent)comp.component);
                break;
            case (int)TutorialPopupGUIType.PrevSprite:
                UpdatePrevSprite((TutorialPopupSpriteGUIComponent)comp.component);
                break;
            case (int)TutorialPopupGUIType.PrevText:
                UpdatePrevText((TutorialPopupTextGUIComponent)comp.component);
                break;
            case (int)TutorialPopupGUIType.NextSprite:
                UpdateNextSprite((TutorialPopupSpriteGUIComponent)comp.component);
                break;
            case (int)TutorialPopupGUIType.NextText:
                UpdateNextText((TutorialPopupTextGUIComponent)comp.component);
                break;
            case (int)TutorialPopupGUIType.CloseSprite:
                UpdateCloseSprite((TutorialPopupSpriteGUIComponent)comp.component);
                break;
            case (int)TutorialPopupGUIType.CloseText:
                UpdateCloseText((TutorialPopupTextGUIComponent)comp.component);
                break;
        }
    }

    /// <summary>
    /// Left empty; redrawing happens per component through UpdateGUIComponent.
    /// </summary>
    protected override void UpdateAllGUIComponents()
    {
    }

    /// <summary>
    /// Only clears and redraws when something was highlighted, so hovering empty space repeatedly
    /// marks nothing dirty.
    /// </summary>
    protected override void OnHoverNothing()
    {
        if (highlightObject != null) 
        {
            highlightObject = null;
            SetComponentsDirty((int)TutorialPopupGUIType.CloseSprite);
            SetComponentsDirty((int)TutorialPopupGUIType.CloseText);
            SetComponentsDirty((int)TutorialPopupGUIType.NextSprite);
            SetComponentsDirty((int)TutorialPopupGUIType.NextText);
            SetComponentsDirty((int)TutorialPopupGUIType.PrevSprite);
            SetComponentsDirty((int)TutorialPopupGUIType.PrevText);
        }
    }

    /// <summary>
    /// Returns whether the hovered button is usable; non-button ids return false.
    /// </summary>
    public bool OnHover(TutorialPopupButtonGUIComponent guiComp)
    {
        switch (guiComp.GUIType)
        {
            case TutorialPopupGUIType.PrevButton:
                return OnPrevHover(guiComp);
            case TutorialPopupGUIType.NextButton:
                return OnNextHover(guiComp);
            case TutorialPopupGUIType.CloseButton:
                return OnCloseHover(guiComp);
            default:
                return false;
        }
    }

    /// <summary>
    /// The highlight is set even when no previous page exists; the disabled look still wins in
    /// UpdatePrevSprite, and the return value reports that the button does nothing.
    /// </summary>
    private bool OnPrevHover(TutorialPopupButtonGUIComponent guiComp)
    {
        highlightObject = guiComp.gameObject;
        SetAllComponentsDirty();
        return PopupManager.HasPreviousPage();
    }

    private bool OnNextHover(TutorialPopupButtonGUIComponent guiComp)
    {
        highlightObject = guiComp.gameObject;
        SetAllComponentsDirty();
        return PopupManager.HasNextPage();
    }

    private bool OnCloseHover(TutorialPopupButtonGUIComponent guiComp)
    {
        highlightObject = guiComp.gameObject;
        SetAllComponentsDirty();
        return true;
    }

    public bool OnClick(TutorialPopupButtonGUIComponent guiComp)
    {
        switch (guiComp.GUIType)
        {
            case TutorialPopupGUIType.PrevButton:
                return OnPrevClick(guiComp);
            case TutorialPopupGUIType.NextButton:
                return OnNextClick(guiComp);
            case TutorialPopupGUIType.CloseButton:
                return OnCloseClick(guiComp);
            default:
                return false;
        }
    }

    /// <summary>
    /// A click on the first page returns false and changes nothing; otherwise the manager steps
    /// back and all components redraw for the new page.
    /// </summary>
    private bool OnPrevClick(TutorialPopupButtonGUIComponent guiComp)
    {
        if (!PopupManager.HasPreviousPage())
        {
            return false;
        }

        PopupManager.OnPrev();
        SetAllComponentsDirty();
        return true;
    }

    private bool OnNextClick(TutorialPopupButtonGUIComponent guiComp)
    {
        if (!PopupManager.HasNextPage())
        {
            return false;
        }

        PopupManager.OnNext();
        SetAllComponentsDirty();
        return true;
    }

    /// <summary>
    /// Closing is deferred: the flag is read in LateUpdate, so PopupManager.OnClose runs after this
    /// click handler has returned rather than inside it.
    /// </summary>
    private bool OnCloseClick(TutorialPopupButtonGUIComponent guiComp)
    {
        hide = true;
        return true;
    }

    /// <summary>
    /// Marks everything dirty so the first redraw fills all components; OnLevelLoaded calls this
    /// after finding PopupManager, which every update method needs.
    /// </summary>
    protected override void Init()
    {
        SetAllComponentsDirty();
    }

    private void LateUpdate()
    {
        // The flag is cleared before closing so one click closes once, then every component is
        // redrawn for the closed state.
        if (hide)
        {
            hide = false;
            PopupManager.OnClose();
            SetAllComponentsDirty();
        }
    }   
}
