/*
 * Runs the bug and feedback report dialog. Button components route hover and click events here,
 * which change the report kind, the anonymous flag, description editing and the highlighted
 * object, then mark components dirty so UpdateGUIComponent repaints checkbox sprites, button
 * sprites and text colors. ShowGUI resets this state through Init and clears the editable text,
 * and Cancel sets a flag that LateUpdate turns into HideGUI. Report hands the choices and text to
 * BugReporter with three callbacks that hide and restore scene objects and close the dialog at the
 * end. Hover and click input is ignored while a tutorial popup is active.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using Smooth.Slinq;

public class BugReportGUIManager : GUIManager {
	
	public enum BugReportGUIType 
	{
		BugFeedbackButton,
		BugFeedbackCheckBox,

		DescriptionTextBox,
		Description,

		AnonymousButton,
		AnonymousCheckBox,

		CancelButton,
		CancelSprite,
		CancelText,
		
		ReportButton,
		ReportSprite,
		ReportText	
	};

	/// <summary>
	/// Toggled together by ShowGUI and HideGUI; IsShown reads only the first element, so the array
	/// must not be empty when it is called.
	/// </summary>
	public GameObject[] GUIObjects;
	public MainMenuGUIManager MainMenuGUI;
	public TextSizeHelper TxtSizeHelper;
	public GameObject PleaseWaitText;

	public TextMesh DescriptionTextMesh;

	/// <summary>
	/// Deactivated by the before-screenshot callback and reactivated by both later callbacks.
	/// </summary>
	public List<GameObject> ToHide;

	public EditableTextManager EditableText;

	public GameObject BugFeedbackBlink;
	public GameObject DescriptionBlink;
	public GameObject AnonymousBlink;
	public GameObject ReportBlink;
		
	private BugReporter reporter;

	/// <summary>
	/// GameObject of the hovered button, or null; sprite and text updates use their active look
	/// only for a component on this same GameObject.
	/// </summary>
	private GameObject highlightObject;

	/// <summary>
	/// False for a bug report, true for feedback; set by the BugFeedbackButton pair and reset by
	/// Init.
	/// </summary>
	private bool reportIsFeedback;
	private bool anonymous;

	private TutorialPopupManager tutorialPopup;
	/// <summary>
	/// Set by Cancel and consumed by LateUpdate, which hides the dialog and clears the flag.
	/// </summary>
	private bool close = false;	
	
	/// <summary>
	/// Finds the reporter and tutorial popup by type; OnHover, OnClick and OnReportClick use them
	/// without null checks, so the scene needs one of each.
	/// </summary>
	protected override void OnLevelLoaded()
	{					
		base.OnLevelLoaded();	
		
		reporter = FindObjectOfType<BugReporter>();

		tutorialPopup = FindObjectOfType<TutorialPopupManager>();
	}		
	
	public override void HideGUI()
	{
		GUIObjects.Slinq().ForEach(o => o.SetActive(false));		
		MainMenuGUI.OnBack();
		base.HideGUI();
	}
	
	public override void ShowGUI()
	{
		GUIObjects.Slinq().ForEach(o => o.SetActive(true));		
		// Init runs before the base ShowGUI, so the report kind, anonymous and close flags start
		// false each time the dialog opens.
		Init();
		EditableText.ClearText();
		base.ShowGUI();
	}

	public bool IsShown() {
		return GUIObjects[0].activeInHierarchy;
	}

	
	#region GUI Updating

	/// <summary>
	/// With reportIsFeedback false, index 0 gives true ^ true = false and is drawn checked, while
	/// index 1 gives false ^ true = true and is drawn unchecked; feedback flips both, so exactly
	/// one of the pair shows checked.
	/// </summary>
	private void UpdateBugCheckBox(BugReportSpriteGUIComponent guiComp) {
		if((guiComp.UIIndex == 0) ^ !reportIsFeedback) {
			guiComp.Change(highlightObject == guiComp.gameObject ? Singleton<BugReportGUISingleton>.Instance.ActiveCheckBoxUnchecked : Singleton<BugReportGUISingleton>.Instance.InactiveCheckBoxUnchecked);
		}else {
			guiComp.Change(highlightObject == guiComp.gameObject ? Singleton<BugReportGUISingleton>.Instance.ActiveCheckBoxChecked : Singleton<BugReportGUISingleton>.Instance.InactiveCheckBoxChecked);
		}
	}

	/// <summary>
	/// While EditableText is editing, shows its formatted string in the default color; at any other
	/// time shows the placeholder text and color from BugReportGUISingleton.
	/// </summary>
	private void UpdateDescription(BugReportTextGUIComponent guiComp) {
		if(EditableText.IsEditing()) {
			guiComp.Change (EditableText.GetFormattedString());
			guiComp.ChangeColor(Singleton<BugReportGUISingleton>.Instance.DefaultStringColor);
		}else {
			guiComp.Change(Singleton<BugReportGUISingleton>.Instance.EmptyStringDescription);
			guiComp.ChangeColor(Singleton<BugReportGUISingleton>.Instance.EmptyStringColor);
		}
	}

		
	#region Anonymous
	private void UpdateAnonymousCheckBox(BugReportSpriteGUIComponent guiComp) {
		if(anonymous) {
			guiComp.Change(highlightObject == guiComp.gameObject ? Singleton<BugReportGUISingleton>.Instance.ActiveCheckBoxChecked : Singleton<BugReportGUISingleton>.Instance.InactiveCheckBoxChecked);
		}else {
			guiComp.Change(highlightObject == guiComp.gameObject ? Singleton<BugReportGUISingleton>.Instance.ActiveCheckBoxUnchecked : Singleton<BugReportGUISingleton>.Instance.InactiveCheckBoxUnchecked);
		}
	}
	#endregion

	#region Cancel
	private void UpdateCancelSprite(BugReportSpriteGUIComponent guiComp) {
		guiComp.Change(highlightObject == guiComp.gameObject ? Singleton<BugReportGUISingleton>.Instance.ActiveButton : Singleton<BugReportGUISingleton>.Instance.InactiveButton);
	}

	private void UpdateCancelText(BugReportTextGUIComponent guiComp) {
		guiComp.ChangeColor(highlightObject == guiComp.gameObject ? Singleton<BugReportGUISingleton>.Instance.ActiveButtonTextColor : Singleton<BugReportGUISingleton>.Instance.InactiveButtonTextColor);
	}
	
	#endregion

	#region Report
	private void UpdateReportSprite(BugReportSpriteGUIComponent guiComp) {
		guiComp.Change(highlightObject == guiComp.gameObject ? Singleton<BugReportGUISingleton>.Instance.ActiveButton : Singleton<BugReportGUISingleton>.Instance.InactiveButton);
	}

	private void UpdateReportText(BugReportTextGUIComponent guiComp) {
		guiComp.ChangeColor(highlightObject == guiComp.gameObject ? Singleton<BugReportGUISingleton>.Instance.ActiveButtonTextColor : Singleton<BugReportGUISingleton>.Instance.InactiveButtonTextColor);
	}
	#endregion

	protected override void UpdateAllGUIComponents()
	{
	}

	/// <summary>
	/// Dispatches on the component's ID, which is its GUIType cast to int; button types have no
	/// case and are not repainted, and each cast expects the component class that matches the type,
	/// otherwise it throws InvalidCastException.
	/// </summary>
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		switch(comp.ID) 
		{
			case (int)BugReportGUIType.BugFeedbackCheckBox:
				UpdateBugCheckBox((BugReportSpriteGUIComponent)comp.component);
				break;			
			case (int)BugReportGUIType.Description:	
				UpdateDescription((BugReportTextGUIComponent)comp.component);
				break;
			case (int)BugReportGUIType.AnonymousCheckBox:	
				UpdateAnonymousCheckBox((BugReportSpriteGUIComponent)comp.component);
				break;
			case (int)BugReportGUIType.CancelSprite:	
				UpdateCancelSprite((BugReportSpriteGUIComponent)comp.component);
				break;			
			case (int)BugReportGUIType.CancelText:	
				UpdateCancelText((BugReportTextGUIComponent)comp.component);
				break;	
			case (int)BugReportGUIType.ReportSprite:
				UpdateReportSprite((BugReportSpriteGUIComponent)comp.component);
				break;
			case (int)BugReportGUIType.ReportText:
				UpdateReportText((BugReportTextGUIComponent)comp.component);
				break;
		}
	}

	/// <summary>
	/// Called for each keystroke forwarded by a text component; everything is marked dirty because
	/// the description text may have changed.
	/// </summary>
	public void OnKeyStroke() {
		EditableText.OnKeyDown();
		SetAllComponentsDirty();
		return;
	}

	public void OnSpecialKeyStroke() {
		EditableText.OnSpecialKeyDown();
		SetAllComponentsDirty();
		return;
	}
		
	#endregion

	#region Mouse events
	
	/// <summary>
	/// Dirties components only when a highlight is actually cleared, so hovering empty space
	/// repeatedly causes no repaint.
	/// </summary>
	protected override void OnHoverNothing()
	{
		if(highlightObject != null) {
			highlightObject = null;
			SetAllComponentsDirty();
		}
	}

	/// <summary>
	/// Returns false without highlighting while the tutorial popup is active or for a type with no
	/// case, such as the checkbox and text types.
	/// </summary>
	public bool OnHover(BugReportButtonGUIComponent guiComp) {
		if(!tutorialPopup.IsPopupActive()) {
			switch(guiComp.GUIType) 
			{
				case BugReportGUIType.BugFeedbackButton: return OnBugFeedbackHover(guiComp);
				case BugReportGUIType.DescriptionTextBox: return OnDescriptionHover(guiComp);
				case BugReportGUIType.AnonymousButton: return OnAnonymousHover(guiComp);					
				case BugReportGUIType.CancelButton: return OnCancelHover(guiComp);
				case BugReportGUIType.ReportButton: return OnReportHover(guiComp);			
			}			
		}

		return false;
	}

	/// <summary>
	/// Stores the hovered object and dirties everything so both the previous and the new highlight
	/// redraw.
	/// </summary>
	private void HighlightStatic(GameObject obj) {
		highlightObject = obj;
		SetAllComponentsDirty();
	}
	
	private bool OnBugFeedbackHover(BugReportButtonGUIComponent guiComp) {
		HighlightStatic (guiComp.gameObject);		
		return true;
	}
	
	/// <summary>
	/// The description box gets no hover highlight and reports the hover as unhandled.
	/// </summary>
	private bool OnDescriptionHover(BugReportButtonGUIComponent guiComp) {
		return false;
	}

	private bool OnAnonymousHover(BugReportButtonGUIComponent guiComp) {
		HighlightStatic (guiComp.gameObject);
		return true;
	}

	private bool OnCancelHover(BugReportButtonGUIComponent guiComp) {
		HighlightStatic (guiComp.gameObject);
		return true;
	}
	
	private bool OnReportHover(BugReportButtonGUIComponent guiComp) {
		HighlightStatic (guiComp.gameObject);
		return true;
	}
	
	public bool OnClick(BugReportButtonGUIComponent guiComp) {
		if(!tutorialPopup.IsPopupActive()) {
			switch(guiComp.GUIType) 
			{
				case BugReportGUIType.BugFeedbackButton: return OnBugFeedbackClick(guiComp);
				case BugReportGUIType.DescriptionTextBox: return OnDescriptionClick(guiComp);					
				case BugReportGUIType.AnonymousButton: return OnAnonymousClick(guiComp);					
				case BugReportGUIType.CancelButton: return OnCancelClick(guiComp);
				case BugReportGUIType.ReportButton: return OnReportClick(guiComp);
			}
		}		
		return false;
	}	
	
	/// <summary>
	/// The BugFeedbackButton with UIIndex 1 selects feedback; any other index selects a bug report.
	/// </summary>
	private bool OnBugFeedbackClick(BugReportButtonGUIComponent guiComp) {
		reportIsFeedback = (guiComp.UIIndex == 1);
		SetAllComponentsDirty();
		
		return true;
	}

	private bool OnDescriptionClick(BugReportButtonGUIComponent guiComp) {
		EditableText.OnStartEdit(guiComp.gameObject, DescriptionTextMesh);
		SetAllComponentsDirty();
		return false;
	}

	/// <summary>
	/// The checkbox shows the new state the next time components are marked dirty.
	/// </summary>
	private bool OnAnonymousClick(BugReportButtonGUIComponent guiComp) {
		anonymous = !anonymous;
		return true;
	}

	/// <summary>
	/// Stops editing at once; hiding waits for LateUpdate through the close flag.
	/// </summary>
	private bool OnCancelClick(BugReportButtonGUIComponent guiComp) {
		close = true;
		EditableText.StopEdit();
		return true;
	}
	
	private bool OnReportClick(BugReportButtonGUIComponent guiComp) {
		// The report kind is the int cast to BugReporter.ReportType, 1 for feedback and 0
		// otherwise; the description string is read before editing stops.
		reporter.ReportBugFeedbackBackground((BugReporter.ReportType)(reportIsFeedback ? 1 : 0), anonymous, EditableText.GetString(), 
		                       OnBugReportBeforeScreenshot, OnBugReportAfterScreenshot, OnBugReportFinished);
		EditableText.StopEdit();
		return true;
	}

	void OnBugReportBeforeScreenshot() {
		ToHide.ForEach(o => o.SetActive(false));
	}		

	/// <summary>
	/// Restores ToHide and shows PleaseWaitText until OnBugReportFinished clears it.
	/// </summary>
	void OnBugReportAfterScreenshot() {
		ToHide.ForEach(o => o.SetActive(true));
		PleaseWaitText.SetActive(true);
	}

	/// <summary>
	/// Restores objects, removes the wait text and closes the dialog, which also calls
	/// MainMenuGUI.OnBack.
	/// </summary>
	void OnBugReportFinished() {
		ToHide.ForEach(o => o.SetActive(true));
		PleaseWaitText.SetActive(false);
		HideGUI();
	}

	
	#endregion

	
	/// <summary>
	/// Resets the form to a bug report that is not anonymous and not closing.
	/// </summary>
	protected override void Init()
	{
		reportIsFeedback = false;
		anonymous = false;
		close = false;
		SetAllComponentsDirty();
		
	}
	
	/// <summary>
	/// While editing, only the Description component is dirtied each frame so typed text stays
	/// current; a pending close hides the dialog once and clears the flag.
	/// </summary>
	private void LateUpdate() {
		if(EditableText.IsEditing()) {
			SetComponentsDirty((int)BugReportGUIType.Description);			
		}

		if(close) {			
			HideGUI();
			close = false;
		}
	}
	
}
