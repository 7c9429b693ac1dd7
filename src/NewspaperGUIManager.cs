using System.Linq;
using UnityEngine;

/// <summary>
/// Drives the newspaper screen: each component redraws by its NewspaperGUIType when dirtied, and
/// hover flags last a single frame.
/// </summary>
public class NewspaperGUIManager : GUIManager
{
	/// <summary>
	/// Values are cast to int as component IDs, so reordering changes the IDs that existing
	/// components map to.
	/// </summary>
	public enum NewspaperGUIType
	{
		Date,
		MainTitle,
		MainImage,
		MainSubtitle,
		MinorTitle,
		UpdateMapButton,
		CloseButton,
		NewsButton,
		JobsButton,
		JobsOverlay,
		HelpButton
	}

	public GameObject[] GUIObjects;

	public bool JobsBlinking = false;
	public bool CantClose = false ;

	private HarborEventManager harborEventManager;
	private TutorialPopupManager tutorialPopupManager;

	/// <summary>
	/// Tooltip keys are kept as string hash codes and passed to GetTooltip.
	/// </summary>
	private int tp_MAPUPDATED_00 = "MAPUPDATED_00".GetHashCode();
	private int tp_CLOSENEWSPAPER_00 = "CLOSENEWSPAPER_00".GetHashCode();
	private int tp_NEWSPAPERTAB_01 = "NEWSPAPERTAB_01".GetHashCode();
	private int tp_NEWSPAPERTAB_02 = "NEWSPAPERTAB_02".GetHashCode();
	private int tp_HELP_00 = "HELP_00".GetHashCode();
	private int tp_HELP_01 = "HELP_01".GetHashCode();

	void Start ()
	{
		// Everything starts hidden until the open-newspaper event calls ShowGUI.
		foreach(GameObject guiObject in GUIObjects)
		{
			guiObject.SetActive(false);
		}

		IsCloseHovered = false;
		isJobsHovered = false;
	}

	void OnEnable()
	{
		harborEventManager = FindObjectOfType<HarborEventManager>();
		harborEventManager.RegisterTo(ShowGUI, (int)HarborEventManager.HarborEventType.OnOpenNewspaper);
	}

	void OnDisable()
	{
		harborEventManager.UnregisterTo(ShowGUI, (int)HarborEventManager.HarborEventType.OnOpenNewspaper);
	}

	protected override void OnLevelLoaded()
	{
		base.OnLevelLoaded ();
		tutorialPopupManager = FindObjectOfType<TutorialPopupManager>();
	}

	public override void ShowGUI()
	{
		// Objects are activated before Init dirties the components, so updates touch active
		// objects.
		foreach(GameObject guiObject in GUIObjects)
		{
			guiObject.SetActive(true);
		}
		Init();
		base.ShowGUI();
	}

	public override void HideGUI()
	{
		foreach(GameObject guiObject in GUIObjects)
		{
			guiObject.SetActive(false);
		}
		base.HideGUI();
	}

	private void UpdateDate(NewspaperGUITextGUIComponent guiComp)
	{
		var text = gameStaticDB.CalendarInfo.MonthNames[gameDB.Newspaper.Month] + ", " + gameDB.Newspaper.Year;
		guiComp.Change(text);
	}

	private void UpdateMainTitle(NewspaperGUITextGUIComponent guiComp)
	{
		// First throws when the issue has no story at position 0.
		var text = gameDB.Newspaper.News.First(n => n.Position == 0).Title;
		guiComp.Change(text, true);
	}
	private void UpdateMainImage(NewspaperGUISpriteGUIComponent guiComp)
	{
		var mainNews = gameDB.Newspaper.News.First(n => n.Position == 0);
		if(Singleton<DBUtils>.Instance.IsHistoricalNews(mainNews.Category))
		{
			// Historical stories take the image listed for the month and year; First
			// throws if none is listed.
			var images = gameStaticDB.News.NewsImages.First(n => n.Month == gameDB.Newspaper.Month && n.Year == gameDB.Newspaper.Year);
			guiComp.Change(images.Image);
		}
		else
		{
			var newsInfo = gameStaticDB.News.GameplayNews.First(n => n.Category == mainNews.Category);
			// Gameplay stories pick a random image of their category, so the picture can change on
			// every redraw.
			guiComp.Change(Utils.GetRandomArrayElement(newsInfo.Images));

		}
	}

	private void UpdateMainSubTitle(NewspaperGUITextGUIComponent guiComp)
	{
		var text = string.Empty;
		guiComp.Change(text);
	}

	private void UpdateMinorTitle(NewspaperGUITextGUIComponent guiComp)
	{
		// Position 0 is the lead story, so the minor title with UIIndex 0 shows position 1.
		var text = gameDB.Newspaper.News.First(n => n.Position == guiComp.UIIndex + 1).Title;
		guiComp.Change(text, true);
	}

	private void UpdateUpdateMapButton(NewspaperGUIButtonGUIComponent guiComp)
	{
		// The marker at UIIndex n refers to the story at position n, lead included.
		var newsType = gameDB.Newspaper.News.First(n => n.Position == guiComp.UIIndex).Category;

		if (Singleton<DBUtils>.Instance.HasNewsUpdatedMap(newsType))
		{
			guiComp.ChangeBack(Singleton<NewspaperGUISingleton>.Instance.InactiveUpdateMapButton);
			guiComp.Change(Singleton<NewspaperGUISingleton>.Instance.PressedUpdateMapText);
			guiComp.SetTooltipText(GetTooltip(tp_MAPUPDATED_00));
		}
		else
		{
			// The marker is blanked with no sprite, no text and no tooltip.
			guiComp.Change(string.Empty);
			guiComp.ChangeBack(null);
			guiComp.SetTooltipText(string.Empty);
		}

	} 
	private void UpdateNewsButton(NewspaperGUIButtonGUIComponent guiComp)
	{
		guiComp.ChangeBack(Singleton<NewspaperGUISingleton>.Instance.ActiveTabButton);
		guiComp.Change(Singleton<NewspaperGUISingleton>.Instance.NewsTabText);
		guiComp.ChangeColor(Singleton<NewspaperGUISingleton>.Instance.ActiveTextColor);
	}

	private void UpdateJobsOverlay(NewspaperGUISpriteGUIComponent guiComp)
	{
		// The blinking overlay is hidden while the jobs tab is hovered so it does not cover the
		// highlight.
		guiComp.gameObject.SetActive(JobsBlinking && !isJobsHovered);
	}

	private void UpdateJobsButton(NewspaperGUIButtonGUIComponent guiComp)
	{
		var currentCity = gameStaticDB.Cities.First(c => c.City == gameDB.CurrentCity);
		// Jobs tab is disabled at NewspaperLevel 1; hover and click require a level above 1.
		if (currentCity.NewspaperLevel == 1)
		{
			guiComp.ChangeBack(Singleton<NewspaperGUISingleton>.Instance.DisabledTabButton);
			guiComp.ChangeColor(Singleton<NewspaperGUISingleton>.Instance.DisabledTextColor);
			guiComp.SetTooltipText(GetTooltip(tp_NEWSPAPERTAB_02));
			
		}
		else
		{
			// Highlight lasts one frame; LateUpdate clears isJobsHovered and redraws.
			guiComp.ChangeBack(isJobsHovered? Singleton<NewspaperGUISingleton>.Instance.ActiveTabButton: Singleton<NewspaperGUISingleton>.Instance.InactiveTabButton);
			guiComp.ChangeColor(isJobsHovered?Singleton<NewspaperGUISingleton>.Instance.ActiveTextColor : Singleton<NewspaperGUISingleton>.Instance.InactiveTextColor);
			guiComp.SetTooltipText(GetTooltip(tp_NEWSPAPERTAB_01));
		}
		guiComp.Change(Singleton<NewspaperGUISingleton>.Instance.JobsTabText);
	}

	private void UpdateCloseButton(NewspaperGUIButtonGUIComponent guiComp)
	{
		if (CantClose)
		{
			guiComp.ChangeBack(Singleton<NewspaperGUISingleton>.Instance.DisabledCloseButton);
			guiComp.ChangeColor(Singleton<NewspaperGUISingleton>.Instance.DisabledTextColor);
		}
		else
		{ 
			guiComp.ChangeBack(IsCloseHovered ? Singleton<NewspaperGUISingleton>.Instance.ActiveCloseButton : Singleton<NewspaperGUISingleton>.Instance.InactiveCloseButton);
			guiComp.ChangeColor(IsCloseHovered ? Singleton<NewspaperGUISingleton>.Instance.ActiveTextColor : Singleton<NewspaperGUISingleton>.Instance.InactiveTextColor);
		}
		guiComp.SetTooltipText(GetTooltip(tp_CLOSENEWSPAPER_00));
	}

	private void UpdateHelpButton(NewspaperGUIButtonGUIComponent guiComp)
	{
		// The help button is shown disabled while gameDB.Tutorial is set.
		if (gameDB.Tutorial)
		{
			guiComp.ChangeBack(Singleton<TutorialPopupGUISingleton>.Instance.HelpDisabled);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_01));
		}
		else
		{
			guiComp.ChangeBack(isHelpHovered ? Singleton<TutorialPopupGUISingleton>.Instance.HelpHighlight : Singleton<TutorialPopupGUISingleton>.Instance.HelpIdle);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_00));
		}
	}

	private bool IsCloseHovered = false;
	private bool isJobsHovered = false;
	private bool isHelpHovered = false;

	/// <summary>
	/// Returns true only when the hover changed a component's look; a disabled close or jobs button
	/// falls through to false.
	/// </summary>
	public bool OnHover(NewspaperGUIButtonGUIComponent guiComp)
	{
		if (guiComp.GUIType == NewspaperGUIType.CloseButton)
		{
			if (!CantClose)
			{
				IsCloseHovered = true;
				SetComponentsDirty((int)NewspaperGUIType.CloseButton);
				return true;
			}
		}
		if (guiComp.GUIType == NewspaperGUIType.JobsButton)
		{
			var currentCity = gameStaticDB.Cities.First(c => c.City == gameDB.CurrentCity);
			if (currentCity.NewspaperLevel > 1)
			{
				isJobsHovered = true;
				SetComponentsDirty((int)NewspaperGUIType.JobsButton);
				SetComponentsDirty((int)NewspaperGUIType.JobsOverlay);
				return true;
			}
		}
		if (guiComp.GUIType == NewspaperGUIType.HelpButton)
		{
			// The help flag is set even during the tutorial, but the disabled sprite ignores it
			// and false is returned.
			isHelpHovered = true;
			SetComponentsDirty((int)NewspaperGUIType.HelpButton);

			return !gameDB.Tutorial;
		}


		return false;
    }

	public bool OnClick(NewspaperGUIButtonGUIComponent guiComp)
	{
		if (guiComp.GUIType == NewspaperGUIType.CloseButton)
		{
			// While CantClose is set the paper cannot be closed and no close event fires.
			if(CantClose)
				return false;
			
			// Hidden before firing the events so listeners see the paper already closed.
			HideGUI();
			harborEventManager.Fire((int)HarborEventManager.HarborEventType.OnCloseNewspaper);
			return true;
		}
		if (guiComp.GUIType == NewspaperGUIType.JobsButton)
		{
			var currentCity = gameStaticDB.Cities.First(c=>c.City == gameDB.CurrentCity);
			if (currentCity.NewspaperLevel > 1)
			{
				HideGUI();
				harborEventManager.Fire((int)HarborEventManager.HarborEventType.OnOpenJob);
				return true;
			}
		}
		if (guiComp.GUIType == NewspaperGUIType.HelpButton)
		{
			if (!gameDB.Tutorial)
			{
				tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.Newspaper);
				SetComponentsDirty((int)NewspaperGUIType.HelpButton);
				return true;
			}
		}

		return false;
	}

	protected override void UpdateGUIComponent (TaggedGUIComponent comp)
	{
		// The cast must match the component class placed for each type; a mismatch throws
		// InvalidCastException.
		switch ((NewspaperGUIType)comp.ID) {
			case NewspaperGUIType.Date:
				UpdateDate((NewspaperGUITextGUIComponent)comp.component);
				break;
			case NewspaperGUIType.MainTitle:
				UpdateMainTitle((NewspaperGUITextGUIComponent)comp.component);
				break;
			case NewspaperGUIType.MainImage:
				UpdateMainImage((NewspaperGUISpriteGUIComponent)comp.component);
				break;
			case NewspaperGUIType.MainSubtitle:
				UpdateMainSubTitle((NewspaperGUITextGUIComponent)comp.component);
				break;
			case NewspaperGUIType.MinorTitle:
				UpdateMinorTitle((NewspaperGUITextGUIComponent)comp.component);
				break;
			case NewspaperGUIType.UpdateMapButton:
				UpdateUpdateMapButton((NewspaperGUIButtonGUIComponent)comp.component);
				break;
			case NewspaperGUIType.CloseButton:
				UpdateCloseButton((NewspaperGUIButtonGUIComponent)comp.component);
				break;
			case NewspaperGUIType.NewsButton:
				UpdateNewsButton((NewspaperGUIButtonGUIComponent)comp.component);
				break;
			case NewspaperGUIType.JobsButton:
				UpdateJobsButton((NewspaperGUIButtonGUIComponent)comp.component);
				break;
			case NewspaperGUIType.JobsOverlay:
				UpdateJobsOverlay((NewspaperGUISpriteGUIComponent)comp.component);
				break;
			case NewspaperGUIType.HelpButton:
				UpdateHelpButton((NewspaperGUIButtonGUIComponent)comp.component);
				break;
		}
	}
	
	/// <summary>
	/// Left empty; redraws happen only through per-component dirty flags.
	/// </summary>
	protected override void UpdateAllGUIComponents ()
	{

	}

	protected override void Init ()
	{
		SetAllComponentsDirty();
	}

	/// <summary>
	/// Runs after the frame's hover checks: each set flag is cleared and its button redrawn as
	/// unhovered, so the highlight stays only while OnHover is reported each frame.
	/// </summary>
	private void LateUpdate()
	{
		if (IsCloseHovered)
		{
			SetComponentsDirty((int) NewspaperGUIType.CloseButton);
			IsCloseHovered = false;
		}

		if (isHelpHovered)
		{
			SetComponentsDirty((int) NewspaperGUIType.HelpButton);
			isHelpHovered = false;
		}

		if (isJobsHovered)
		{
			SetComponentsDirty( (int) NewspaperGUIType.JobsButton);
			SetComponentsDirty((int)NewspaperGUIType.JobsOverlay);
			isJobsHovered = false;
		}
	}

}
