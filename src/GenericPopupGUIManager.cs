/*
 * Shows and runs the generic modal popup. ShowPopup stores the popup type and an optional caller,
 * pauses the simulation when one exists, turns on the popup objects and marks all components
 * dirty. UpdateGUIComponent then dispatches on each component's ID. Title, description and button
 * texts come from the static popup specs, and button art and text color depend on which button
 * index is hovered. Clicks invoke the Button1 or Button2 event of the matching GenericPopup held
 * by GenericPopupManager. Hide only sets a flag; LateUpdate then turns the objects off and fires
 * POPUP_CLOSED.
 */
using System;
using System.Linq;
using UnityEngine;

public class GenericPopupGUIManager : GUIManager
{
	public enum PopupGUIType
	{
		Title,
		Description,
		ButtonText,
		Button
	}

	public GameObject GUIObject;
	public GameObject GUIBackgroundObject;
	
	GenericPopupManager popupManager;
	SimulationEventManager simEventManager;

	int buttonHighlight;
	GenericPopupManager.PopupType currentPopup;
	/// <summary>
	/// Gets a SendMessage for at most one button callback per showing, because FireCallback clears
	/// it after sending.
	/// </summary>
	MonoBehaviour popupCaller;

	bool hide = false; // EndOfFrame hack to prevent disable/enable in the same frame

	protected override void OnLevelLoaded()
	{
		base.OnLevelLoaded();
		popupManager = FindObjectOfType<GenericPopupManager>();
		simEventManager = FindObjectOfType<SimulationEventManager>();
	}
	
	public void ShowPopup(GenericPopupManager.PopupType popup, MonoBehaviour caller = null)
	{
		currentPopup = popup;
		popupCaller = caller;
		// Clearing the flag here stops a Hide from earlier in the same frame from closing the
		// popup that was just shown.
		hide = false;

		if(simEventManager != null)
		{
			simEventManager.SetPause(true);
		}

		GUIObject.SetActive(true);
		GUIBackgroundObject.SetActive(true);

		Init();

		ShowGUI();
	}

	void FireCallback(string callback)
	{
		if(popupCaller != null)
		{
			popupCaller.SendMessage(callback);
			// Because the caller is cleared here, a second FireButton call after the first does
			// nothing.
			popupCaller = null;
		}
	}

	public void FireButton1Callback()
	{
		FireCallback("OnPopupButton1");
	}

	public void FireButton2Callback()
	{
		FireCallback("OnPopupButton2");
	}

	public void Hide()
	{
		hide = true;
	}

	public bool IsPopupActive()
	{
		return GUIObject.activeInHierarchy;
	}

	void UpdateTitle(GenericPopupTextGUIComponent guiComp)
	{
		// First throws when no PopupSpec matches currentPopup, so every PopupType that is shown
		// needs an entry in the static popup list.
		PopupSpec popup = gameStaticDB.Popups.Popups.First(p => p.Type == currentPopup);

		guiComp.Change(popup.Title);
	}

	void UpdateDescription(GenericPopupTextGUIComponent guiComp)
	{
		PopupSpec popup = gameStaticDB.Popups.Popups.First(p => p.Type == currentPopup);
		
		guiComp.Change(popup.Description);
	}

	void UpdateButtonText(GenericPopupTextGUIComponent guiComp)
	{
		PopupSpec popup = gameStaticDB.Popups.Popups.First(p => p.Type == currentPopup);
		
		// UIIndex indexes both ButtonsText and ButtonsTooltips, so each spec needs at least as
		// many entries in each array as there are button text components.
		guiComp.Change(popup.ButtonsText[guiComp.UIIndex]);
		guiComp.ChangeColor(guiComp.UIIndex == buttonHighlight ? Singleton<GenericPopupGUISingleton>.Instance.ButtonTextColorActive : Singleton<GenericPopupGUISingleton>.Instance.ButtonTextColorInactive);
		guiComp.SetTooltipText(popup.ButtonsTooltips[guiComp.UIIndex]);
	}

	void UpdateButton(GenericPopupButtonGUIComponent guiComp)
	{
		// The button whose index equals buttonHighlight gets the active sprite. A value of -1
		// matches no button, so every button shows the inactive sprite.
		guiComp.Change(guiComp.UIIndex == buttonHighlight ? Singleton<GenericPopupGUISingleton>.Instance.ButtonActive : Singleton<GenericPopupGUISingleton>.Instance.ButtonInactive);
	}

	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		switch((PopupGUIType)comp.ID)
		{
		case PopupGUIType.Title: UpdateTitle((GenericPopupTextGUIComponent)comp.component); break;
		case PopupGUIType.Description: UpdateDescription((GenericPopupTextGUIComponent)comp.component); break;
		case PopupGUIType.ButtonText: UpdateButtonText((GenericPopupTextGUIComponent)comp.component); break;
		case PopupGUIType.Button: UpdateButton((GenericPopupButtonGUIComponent)comp.component); break;
		}
	}

	protected override void UpdateAllGUIComponents()
	{
		
	}

	protected override void OnHoverNothing()
	{
		// Skips the dirty marking when no button is highlighted, so nothing is refreshed again
		// while the pointer stays off the buttons.
		if(buttonHighlight != -1)
		{
			buttonHighlight = -1;
			SetComponentsDirty((int)PopupGUIType.Button);
			SetComponentsDirty((int)PopupGUIType.ButtonText);
		}
	}

	public bool OnHover(GenericPopupButtonGUIComponent guiComp)
	{
		buttonHighlight = guiComp.UIIndex;
		// Both sprites and texts are refreshed because both read buttonHighlight.
		SetComponentsDirty((int)PopupGUIType.Button);
		SetComponentsDirty((int)PopupGUIType.ButtonText);
		return true;
	}

	public bool OnClick(GenericPopupButtonGUIComponent guiComp)
	{
		GenericPopup popup = popupManager.Popups.First(p => p.Type == currentPopup);

		// Index 0 invokes Button1, and any other index, for example 1, invokes Button2. First
		// throws when Popups has no entry for currentPopup.
		if(guiComp.UIIndex == 0){ popup.Button1.Invoke(); }
		else { popup.Button2.Invoke(); }
		
		return true;
	}

	protected override void Init()
	{
		// -1 means no button is highlighted. Dirtying everything refills the title, the
		// description and both buttons for the new popup type.
		buttonHighlight = -1;
		SetAllComponentsDirty();
	}

	void LateUpdate()
	{
		if(hide)
		{
			hide = false;
			GUIObject.SetActive(false);
			GUIBackgroundObject.SetActive(false);
			
			if(simEventManager != null)
			{
				// POPUP_CLOSED fires after the objects are inactive, so listeners such as
				// GenericPopupManager's spawn check see IsPopupActive return false.
				simEventManager.Fire(SimulationEventManager.EventType.POPUP_CLOSED);
			}
		}
	}

}
