/*
 * Runs the jobs page of the harbor newspaper, which shows the current city's quests by newspaper
 * slot with their rewards, prerequisites, status, travel estimate and the accept and abandon
 * buttons. ShowGUI is registered for the OpenQuests harbor event; it activates GUIObjects and runs
 * Init, which resets hover state, computes travel-day estimates for slots 0 and 1 and marks every
 * component dirty. UpdateGUIComponent sends each component, by its ID, to one Update method, and
 * each of those looks up its quest again with GetQuestAtSlot, so the display follows gameDB. Hover
 * and click handlers change hover fields or gameDB, then mark the affected components dirty so
 * they are redrawn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class JobsGUIManager : GUIManager
{
	public GameObject[] GUIObjects;
	/// <summary>
	/// When set, the close button is drawn disabled, ignores hover and OnCloseClick refuses to hide
	/// the page.
	/// </summary>
	public bool CantClose;
	/// <summary>
	/// When set, the newspaper tab is drawn disabled and OnNewsClick does nothing.
	/// </summary>
	public bool CantSwitchToNews;
	/// <summary>
	/// Gates the accept overlay: with this false, UpdateQuestAcceptOverlay keeps every overlay
	/// hidden.
	/// </summary>
	public bool BlinkAccept;
	public SoundManager soundManager;
	public GenericPopupGUIManager PopupManager;
	/// <summary>
	/// Seconds between the starts of successive reward text animations; reward row i starts after i
	/// times this value.
	/// </summary>
	public float RewardTextAnimationDelay;
	/// <summary>
	/// Used only by InitQuestDurations to build routes from the current city to each quest target.
	/// </summary>
	public VisibilityGraphPathfinding Pathfinding;
	
	private QuestManager questManager;
	private HarborEventManager harborEventManager;
	private TutorialPopupManager tutorialPopupManager;
	
	/// <summary>
	/// Slot whose accept button is under the pointer, or -1 for none; Init and OnHoverNothing reset
	/// it to -1.
	/// </summary>
	private int acceptHovered;
	private bool newsHovered;
	private bool closeHovered;
	private bool helpHovered;
	/// <summary>
	/// Same convention as acceptHovered, for the abandon buttons.
	/// </summary>
	private int abandonHovered;
	/// <summary>
	/// Slot of the last abandon click, kept so that OnPopupButton1 knows which quest to fail after
	/// the popup closes.
	/// </summary>
	private int abandonSelected;
	
	private bool opened;
	/// <summary>
	/// Estimated travel days per slot, filled by InitQuestDurations and read by UpdateQuestDuration
	/// with the slot as index.
	/// </summary>
	private int[] questDurationDays;
	/// <summary>
	/// Set by Init so that reward text effects are hidden on their next redraw; triggersReset
	/// records that a redraw used it, and LateUpdate then clears both flags.
	/// </summary>
	private bool resetTriggers;
	private bool triggersReset;
	
	/// <summary>
	/// Tooltip keys: the hash of each key string is passed to GetTooltip or GetFilledTooltip.
	/// </summary>
	private int tp_JOBSREQUIREMENT_00 = "JOBSREQUIREMENT_00".GetHashCode();
	private int tp_JOBSREQUIREMENT_01 = "JOBSREQUIREMENT_01".GetHashCode();
	private int tp_JOBSREQUIREMENT_02 = "JOBSREQUIREMENT_02".GetHashCode();
	private int tp_JOBSREQUIREMENT_03 = "JOBSREQUIREMENT_03".GetHashCode();
	private int tp_JOBSREQUIREMENT_04 = "JOBSREQUIREMENT_04".GetHashCode();
	
	private int tp_JOBSREWARD_00 = "JOBSREWARD_00".GetHashCode();
	private int tp_JOBSREWARD_01 = "JOBSREWARD_01".GetHashCode();
	private int tp_JOBSREWARD_02 = "JOBSREWARD_02".GetHashCode();
	private int tp_JOBSREWARD_03 = "JOBSREWARD_03".GetHashCode();
	
	private int tp_JOBSACCEPT_00 = "JOBSACCEPT_00".GetHashCode();
	private int tp_JOBSACCEPT_01 = "JOBSACCEPT_01".GetHashCode();
	private int tp_JOBSACCEPT_02 = "JOBSACCEPT_02".GetHashCode();
	private int tp_JOBSACCEPT_03 = "JOBSACCEPT_03".GetHashCode();
	private int tp_JOBSACCEPT_04 = "JOBSACCEPT_04".GetHashCode();
	private int tp_JOBSACCEPT_05 = "JOBSACCEPT_05".GetHashCode();
	
	private int tp_CLOSENEWSPAPER_00 = "CLOSENEWSPAPER_00".GetHashCode();
	private int tp_NEWSPAPERTAB_00 = "NEWSPAPERTAB_00".GetHashCode();
	
	private int tp_JOBSABORT_00 = "JOBSABORT_00".GetHashCode();
	private int tp_JOBSABORT_01 = "JOBSABORT_01".GetHashCode();
	
	private int tp_HELP_00 = "HELP_00".GetHashCode();
	private int tp_HELP_01 = "HELP_01".GetHashCode();
	
	/// <summary>
	/// Animator trigger set on reward text effects when a quest is rewarded.
	/// </summary>
	private int anim_StartText = Animator.StringToHash("StartText");
	
	/// <summary>
	/// Components carry these values as their integer ID, and UpdateGUIComponent and
	/// SetComponentsDirty convert between the two, so reordering members changes which handler a
	/// component gets.
	/// </summary>
	public enum JobsGUIType
	{
		Background,
		Date,
		Subtitle,
		QuestIcon,
		QuestTitle,
		QuestDescription,
		QuestRewardIcon,
		QuestRewardValueBack,
		QuestRewardValue,
		QuestPrerequisiteIcon,
		QuestPrerequisiteValueBack,
		QuestPrerequisiteValue,
		QuestAcceptButton,
		
		NewsButton,
		JobsButton,
		CloseButton,
		
		PrerequisiteTitle,
		QuestPrerequisiteStatusIcon,
		QuestStatusIcon,
		QuestAcceptOverlay,
		
		HelpButton,
		
		QuestRewardTextEffect,
		AbandonButton,
		QuestDuration
	}
	
	public bool WasOpenedThisVisit
	{
		// Only Init sets this flag, to true; nothing in this class clears it.
		get { return opened; }
	}

	void OnEnable()
    {
        // Subscribes ShowGUI so that the OpenQuests harbor event opens this page; OnDisable
        // removes the same handler.
        harborEventManager = FindObjectOfType<HarborEventManager>();
        harborEventManager.RegisterTo(ShowGUI, HarborEventManager.HarborEvent.OpenQuests);
    }
	void OnDisable()
    {
        harborEventManager.UnregisterTo(ShowGUI, HarborEventManager.HarborEvent.OpenQuests);
    }

	protected override void OnLevelLoaded()
	{
		base.OnLevelLoaded();
		// The tutorial popup manager is looked up again on each level load, and OnHelpClick uses
		// it.
		tutorialPopupManager = FindObjectOfType<TutorialPopupManager>();
	}

	void Start()
	{
		questManager = FindObjectOfType<QuestManager>();
		
		// The page starts hidden; it is shown only through ShowGUI.
		foreach (var go in GUIObjects) go.SetActive(false);
	}

	public override void ShowGUI()
	{
		// Objects are activated before Init so that the components it marks dirty are live when
		// they redraw.
		foreach (var go in GUIObjects)
			go.SetActive(true);
		Init();
		base.ShowGUI();
	}

	public bool IsShown()
	{
		// The page counts as shown if any one of its objects is active in the hierarchy.
		foreach (var go in GUIObjects)
			if (go.activeInHierarchy) return true;
		return false;
	}

	private Quest GetQuestAtSlot(int slot)
	{
		// A slot has no fixed quest: the quest types configured for this newspaper slot are
		// collected, and the slot shows the first active quest in the current city with one of
		// those types, or null if there is none. Every Update method and handler calls this again,
		// so the result follows the current gameDB.
		var slotTypes = gameStaticDB.QuestSpecs.MinorQuestsCreationParams.Where(p => p.NewspaperSlot == slot).Select(p => p.QuestType).ToList();
		var cityQuests = gameDB.ActiveQuests.Quests.Where(q => q.City == gameDB.CurrentCity).ToList();
		return cityQuests.FirstOrDefault(q => slotTypes.Contains(q.Type));
	}

	private bool CanAcceptQuest(Quest quest)
	{
		// A quest can be accepted only while Available, not yet in AcceptedQuests, and with all
		// its prerequisites satisfied.
		if (quest.Status != QuestsSpecsDB.QuestStatusType.Available) return false;
		
		if (gameDB.ActiveQuests.AcceptedQuests.Contains(quest.ID)) return false;
		
		var prereqs = questManager.GetPrerequisites(quest);
		if (!Singleton<DBUtils>.Instance.AreQuestPrerequisitesSatisfied(prereqs)) return false;
		
		return true;
	}
	
	private bool CanRewardQuest(Quest quest)
	{
		// A quest can be rewarded only once: it must be in Success status and its ID not yet in
		// RewardedQuests.
		if (quest.Status != QuestsSpecsDB.QuestStatusType.Success) return false;
		
		if (gameDB.ActiveQuests.RewardedQuests.Contains(quest.ID)) return false;
		
		return true;
	}
	
	/// <summary>
	/// The accept button serves both actions, so it is enabled when either applies.
	/// </summary>
	private bool IsAcceptButtonEnabled(Quest quest)
	{
		return CanAcceptQuest(quest) || CanRewardQuest(quest);
	}

	private void UpdateBackground(JobsSpriteGUIComponent guiComp)
	{
		// With exactly one quest in the current city the single-quest background is used; with
		// zero, or two or more, the two-quest background is used.
		var currentQuestNumber = gameDB.ActiveQuests.Quests.Count(q => q.City == gameDB.CurrentCity);
		if (currentQuestNumber == 1) guiComp.Change(JobsGUISingleton.Instance.OneQuestBackground);
		else guiComp.Change(JobsGUISingleton.Instance.TwoQuestsBackground);
	}
	
	private void UpdateDate(JobsTextGUIComponent guiComp)
	{
		// The month name is taken from MonthNames indexed directly by the current month value and
		// joined with the year.
		var status = gameStaticDB.CalendarInfo.MonthNames[gameDB.CurrentTime.Month] + ", " + gameDB.CurrentTime.Year;
		guiComp.Change(status);
	}

	private void UpdateQuestIcon(JobsSpriteGUIComponent guiComp)
	{
		// Slot-level components use UIIndex as the slot number itself, and an empty slot clears
		// the icon.
		var quest = GetQuestAtSlot(guiComp.UIIndex);
		if (quest == null)
		{
			guiComp.Change(null);
			return;
		}
		// First throws if no quest element is configured for this quest type.
		guiComp.Change(JobsGUISingleton.Instance.QuestElements.First(q => q.Quest == quest.Type).Icon);
	}
	
	private void UpdateQuestTitle(JobsTextGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex);
		if (quest == null)
		{
			guiComp.Change(string.Empty);
			return;
		}
		guiComp.Change(quest.Title);
	}
	
	private void UpdateQuestDescription(JobsTextGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex);
		if (quest == null)
		{
			guiComp.Change(string.Empty);
			return;
		}
		guiComp.Change(quest.Description);
	}
	
	private void UpdateQuestRewardIcon(JobsSpriteGUIComponent guiComp)
	{
		// Reward and prerequisite rows pack slot and row into UIIndex: slot is UIIndex / 3 and row
		// is UIIndex % 3. For example, UIIndex 4 is slot 1, row 1. Rows past the quest's reward
		// count are cleared.
		var quest = GetQuestAtSlot(guiComp.UIIndex / 3);
		if (quest == null)
		{
			guiComp.Change(null);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		
		var rewards = questManager.GetRewards(quest);
		var rewardIndex = guiComp.UIIndex % 3;
		
		if (rewardIndex >= rewards.Count)
		{
			guiComp.Change(null);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		
		// is rewarded
		if ((quest.Status == QuestsSpecsDB.QuestStatusType.Success && gameDB.ActiveQuests.RewardedQuests.Contains(quest.ID)) ||
		    quest.Status == QuestsSpecsDB.QuestStatusType.Completed)
		{
			guiComp.Change(JobsGUISingleton.Instance.RewardElements.First(r => r.Reward == rewards[rewardIndex].Reward).IconCompleted);
		}
		// not rewarded
		else
		{
			guiComp.Change(JobsGUISingleton.Instance.RewardElements.First(r => r.Reward == rewards[rewardIndex].Reward).Icon);
		}
		
		// set tooltip text
		var tooltipText = new StringBuilder(100);
		// The tooltip is a header line followed by a line for the reward type; a type not listed
		// in the switch gets only the header.
		tooltipText.AppendLine(GetTooltip(tp_JOBSREWARD_03));
		switch (rewards[rewardIndex].Reward)
		{
			case QuestsSpecsDB.QuestRewardType.Money:
				// Money amounts are signed and end with a dollar sign; prestige and XP amounts are
				// signed only.
				tooltipText.Append(GetFilledTooltip(tp_JOBSREWARD_00, Utils.GetSignedNumber(rewards[rewardIndex].Amount) + "$"));
				break;
			case QuestsSpecsDB.QuestRewardType.Prestige:
				tooltipText.Append(GetFilledTooltip(tp_JOBSREWARD_01, Utils.GetSignedNumber(rewards[rewardIndex].Amount)));
				break;
			case QuestsSpecsDB.QuestRewardType.XP:
				tooltipText.Append(GetFilledTooltip(tp_JOBSREWARD_02, Utils.GetSignedNumber(rewards[rewardIndex].Amount)));
				break;
		}
		
		guiComp.SetTooltipText(tooltipText.ToString());
	}
	
	private void UpdateQuestRewardValueBack(JobsSpriteGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex / 3);
		if (quest == null)
		{
			guiComp.Change(null);
			return;
		}
		
		var rewards = questManager.GetRewards(quest);
		var rewardIndex = guiComp.UIIndex % 3;
		
		if (rewardIndex >= rewards.Count)
		{
			guiComp.Change(null);
			return;
		}
		
		// Amounts with at least MinRewardDigitsForBigNumberBack digits get the wide backing and
		// shorter ones get the small one. If that minimum is 4, an amount of 1500 gets the wide
		// backing and 250 the small one.
		int digits = Utils.GetDigitCount(rewards[rewardIndex].Amount);
		if (digits >= JobsGUISingleton.Instance.MinRewardDigitsForBigNumberBack)
		{
			guiComp.Change(JobsGUISingleton.Instance.BigNumberBack);
		}
		else
		{
			guiComp.Change(JobsGUISingleton.Instance.SmallNumberBackActive);
		}
	}
	
	private void UpdateQuestRewardValue(JobsTextGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex / 3);
		if (quest == null)
		{
			guiComp.Change(string.Empty);
			return;
		}
		
		var rewards = questManager.GetRewards(quest);
		var rewardIndex = guiComp.UIIndex % 3;
		
		if (rewardIndex >= rewards.Count)
		{
			guiComp.Change(string.Empty);
			return;
		}
		
		guiComp.Change(Utils.GetSignedNumber(rewards[rewardIndex].Amount));
	}
	
	private void UpdateQuestPrerequisiteTitle(JobsTextGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex);
		// The prerequisites heading is hidden when the slot is empty or the quest has no
		// prerequisites.
		if (quest == null || questManager.GetPrerequisites(quest).Count == 0)
		{
			guiComp.Change(string.Empty);
			return;
		}
		guiComp.Change(JobsGUISingleton.Instance.PrerequisitesTitle);
	}
	
	private void UpdateQuestPrerequisiteIcon(JobsSpriteGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex/3);
		if (quest == null)
		{
			guiComp.Change(null);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		
		var prereqs = questManager.GetPrerequisites(quest);
		var reqIndex = guiComp.UIIndex % 3;
		
		if (reqIndex >= prereqs.Count)
		{
			guiComp.Change(null);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		
		guiComp.Change(JobsGUISingleton.Instance.PrerequisiteElements.First(r => r.Prerequisite == prereqs[reqIndex].Prerequisite).Icon);
		
		var tooltipText = string.Empty;
		// The tooltip's first line says whether this prerequisite is met, the second gives its
		// kind and required amount; kinds not in the switch get only the first line.
		if (Singleton<DBUtils>.Instance.IsQuestPrerequisiteSatisfied(prereqs[reqIndex]))
		{
			tooltipText += GetTooltip(tp_JOBSREQUIREMENT_00);			
		}
		else
		{
			tooltipText += GetTooltip(tp_JOBSREQUIREMENT_01);
		}
		tooltipText += "\n";

		switch (prereqs[reqIndex].Prerequisite)
		{
			case QuestsSpecsDB.QuestPrerequisiteType.Cargo:
				tooltipText += GetFilledTooltip(tp_JOBSREQUIREMENT_02, prereqs[reqIndex].Amount.ToString());
				break;
			case QuestsSpecsDB.QuestPrerequisiteType.Prestige:
				tooltipText += GetFilledTooltip(tp_JOBSREQUIREMENT_03, prereqs[reqIndex].Amount.ToString());
				break;
			case QuestsSpecsDB.QuestPrerequisiteType.Level:
				tooltipText += GetFilledTooltip(tp_JOBSREQUIREMENT_04, prereqs[reqIndex].Amount.ToString());
				break;
		}
		
		guiComp.SetTooltipText(tooltipText);
	}
	
	private void UpdateQuestPrerequisiteValueBack(JobsSpriteGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex / 3);
		if (quest == null)
		{
			guiComp.Change(null);
			return;
		}
		
		var prereqs = questManager.GetPrerequisites(quest);
		var reqIndex = guiComp.UIIndex % 3;
		
		if (reqIndex >= prereqs.Count)
		{
			guiComp.Change(null);
			return;
		}
		
		// The backing, the value colour and the status icon all use the same satisfied check per
		// row, so the three always agree.
		if (Singleton<DBUtils>.Instance.IsQuestPrerequisiteSatisfied(prereqs[reqIndex]))
		{
			guiComp.Change(JobsGUISingleton.Instance.SmallNumberBackActive);
		}
		else
		{
			guiComp.Change(JobsGUISingleton.Instance.SmallNumberBackInactive);
		}
	}
	
	private void UpdateQuestPrerequisiteValue(JobsTextGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex / 3);
		if (quest == null)
		{
			// The cast selects the string overload of Change for the null argument.
			guiComp.Change((string) null);
			return;
		}

		var prereqs = questManager.GetPrerequisites(quest);
		var reqIndex = guiComp.UIIndex % 3;
		
		if (reqIndex >= prereqs.Count)
		{
			guiComp.Change((string) null);
			return;
		}

		if (Singleton<DBUtils>.Instance.IsQuestPrerequisiteSatisfied(prereqs[reqIndex]))
		{
			guiComp.Change(prereqs[reqIndex].Amount.ToString(), JobsGUISingleton.Instance.NumberActive);
		}
		else
		{
			guiComp.Change(prereqs[reqIndex].Amount.ToString(), JobsGUISingleton.Instance.NumberInactive);
		}
	}
	
	private void UpdateQuestPrerequisiteStatusIcon(JobsSpriteGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex/3);
		if (quest == null)
		{
			guiComp.Change(null);
			return;
		}
		
		var prereqs = questManager.GetPrerequisites(quest);
		var reqIndex = guiComp.UIIndex % 3;
		
		if (reqIndex >= prereqs.Count)
		{
			guiComp.Change(null);
			return;
		}
		
		if (Singleton<DBUtils>.Instance.IsQuestPrerequisiteSatisfied(prereqs[reqIndex]))
		{
			guiComp.Change(JobsGUISingleton.Instance.PrerequisiteMetStatusIcon);
		}
		else
		{
			guiComp.Change(JobsGUISingleton.Instance.PrerequisiteUnmetStatusIcon);
		}
	}
	
	private void UpdateQuestAcceptOverlay(JobsSpriteGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex);
		if (quest == null)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		
		bool buttonEnabled = IsAcceptButtonEnabled(quest);
		// The overlay appears only for an enabled button that is not hovered, so hovering the
		// button hides it.
		guiComp.gameObject.SetActive(buttonEnabled && acceptHovered != guiComp.UIIndex && BlinkAccept);
	}
	
	private void UpdateQuestAcceptButton(JobsButtonGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex);
		if (quest == null)
		{
			guiComp.ChangeBack(null);
			guiComp.Change(string.Empty);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		
		bool buttonEnabled = IsAcceptButtonEnabled(quest);
		
		// Three looks: enabled and hovered, enabled and not hovered, or disabled.
		if (buttonEnabled)
		{
			if (acceptHovered == guiComp.UIIndex)
			{
				guiComp.ChangeBack(JobsGUISingleton.Instance.AcceptBackActive);
				guiComp.ChangeTextColor(JobsGUISingleton.Instance.ActiveButtonColor);
			}
			else
			{
				guiComp.ChangeBack(JobsGUISingleton.Instance.AcceptBackInactive);
				guiComp.ChangeTextColor(JobsGUISingleton.Instance.InactiveButtonColor);
			}
		}
		else
		{
			guiComp.ChangeBack(JobsGUISingleton.Instance.AcceptBackDisabled);
			guiComp.ChangeTextColor(JobsGUISingleton.Instance.DisabledButtonColor);
		}
		
		// status text and tooltip
		string tooltip = string.Empty;
		// Label and tooltip follow quest status. An Available quest that has been accepted reads
		// as accepted; a Success quest reads as rewarded or as ready to reward depending on
		// RewardedQuests; Fail sets a label and leaves the tooltip empty.
		switch (quest.Status)
		{
			case QuestsSpecsDB.QuestStatusType.Available:
				if (gameDB.ActiveQuests.AcceptedQuests.Contains(quest.ID))
				{
					guiComp.Change(JobsGUISingleton.Instance.AcceptedButtonText);
					tooltip += GetTooltip(tp_JOBSACCEPT_02);
				}
				else
				{
					guiComp.Change(JobsGUISingleton.Instance.AcceptButtonText);
					if (buttonEnabled)
					{
						tooltip += GetTooltip(tp_JOBSACCEPT_00);
					}
					else
					{
						tooltip += GetTooltip(tp_JOBSACCEPT_01);						
					}
				}
				break;
			case QuestsSpecsDB.QuestStatusType.Going:
				guiComp.Change(JobsGUISingleton.Instance.OngoingButtonText);
				tooltip += GetTooltip(tp_JOBSACCEPT_03);
				break;
			case QuestsSpecsDB.QuestStatusType.Success:
				if (gameDB.ActiveQuests.RewardedQuests.Contains(quest.ID))
				{
					guiComp.Change(JobsGUISingleton.Instance.RewardedButtonText);
					tooltip += GetTooltip(tp_JOBSACCEPT_05);
				}
				else
				{
					guiComp.Change(JobsGUISingleton.Instance.RewardButtonText);
					tooltip += GetTooltip(tp_JOBSACCEPT_04);
				}
				break;
			case QuestsSpecsDB.QuestStatusType.Completed:
				guiComp.Change(JobsGUISingleton.Instance.RewardedButtonText);
				tooltip += GetTooltip(tp_JOBSACCEPT_05);
				break;
			case QuestsSpecsDB.QuestStatusType.Fail:
				guiComp.Change(JobsGUISingleton.Instance.FailButtonText);
				break;
		}
		
		guiComp.SetTooltipText(tooltip);
	}
	
	private void UpdateQuestStatusIcon(JobsSpriteGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex);
		if (quest == null)
		{
			guiComp.Change(null);
			return;
		}
		
		// Accepted-but-Available and Success-not-yet-rewarded quests show the ongoing icon, like
		// Going; Available quests not yet accepted show no icon.
		switch (quest.Status)
		{
			case QuestsSpecsDB.QuestStatusType.Available:
				if (gameDB.ActiveQuests.AcceptedQuests.Contains(quest.ID))
					guiComp.Change(JobsGUISingleton.Instance.QuestOngoingStatusIcon);
				else guiComp.Change(null);
				break;
			case QuestsSpecsDB.QuestStatusType.Going:
				guiComp.Change(JobsGUISingleton.Instance.QuestOngoingStatusIcon);
				break;
			case QuestsSpecsDB.QuestStatusType.Success:
				if (gameDB.ActiveQuests.RewardedQuests.Contains(quest.ID))
					guiComp.Change(JobsGUISingleton.Instance.QuestCompletedStatusIcon);
				else guiComp.Change(JobsGUISingleton.Instance.QuestOngoingStatusIcon);
				break;
			case QuestsSpecsDB.QuestStatusType.Completed:
				guiComp.Change(JobsGUISingleton.Instance.QuestCompletedStatusIcon);
				break;
			case QuestsSpecsDB.QuestStatusType.Fail:
				guiComp.Change(JobsGUISingleton.Instance.QuestAbandonedStatusIcon);
				break;
		}
	}
	
	private void UpdateNewsButton(JobsButtonGUIComponent guiComp)
	{
		// A disabled tab ignores hover, since OnNewsHover never sets newsHovered while
		// CantSwitchToNews is true.
		if (CantSwitchToNews)
		{
			guiComp.ChangeBack(NewspaperGUISingleton.Instance.DisabledTabButton);
			guiComp.ChangeTextColor(NewspaperGUISingleton.Instance.DisabledTextColor);
		}
		else
		{
			guiComp.ChangeBack(newsHovered ? NewspaperGUISingleton.Instance.ActiveTabButton : NewspaperGUISingleton.Instance.InactiveTabButton);
			guiComp.ChangeTextColor(newsHovered ? NewspaperGUISingleton.Instance.ActiveTextColor : NewspaperGUISingleton.Instance.InactiveTextColor);
		}

		guiComp.Change(NewspaperGUISingleton.Instance.NewsTabText);
		guiComp.SetTooltipText(GetTooltip(tp_NEWSPAPERTAB_00));
	}
	
	private void UpdateJobsButton(JobsButtonGUIComponent guiComp)
	{
		// The jobs tab is the page being shown, so it is always drawn active and has no hover
		// state.
		guiComp.ChangeBack(NewspaperGUISingleton.Instance.ActiveTabButton);
		guiComp.ChangeTextColor(NewspaperGUISingleton.Instance.ActiveTextColor);
		
		guiComp.Change(NewspaperGUISingleton.Instance.JobsTabText);
	}
	
	private void UpdateCloseButton(JobsButtonGUIComponent guiComp)
	{
		if (CantClose)
		{
			guiComp.ChangeBack(NewspaperGUISingleton.Instance.DisabledCloseButton);
			guiComp.ChangeTextColor(NewspaperGUISingleton.Instance.DisabledTextColor);
		}
		else
		{
			guiComp.ChangeBack(closeHovered ? NewspaperGUISingleton.Instance.ActiveCloseButton : NewspaperGUISingleton.Instance.InactiveCloseButton);
			guiComp.ChangeTextColor(closeHovered ? NewspaperGUISingleton.Instance.ActiveTextColor : NewspaperGUISingleton.Instance.InactiveTextColor);	
		}

		guiComp.Change(NewspaperGUISingleton.Instance.CloseTabText);
		guiComp.SetTooltipText(GetTooltip(tp_CLOSENEWSPAPER_00));
	}
	
	private void UpdateHelpButton(JobsButtonGUIComponent guiComp)
	{
		// During the tutorial the help button is drawn disabled with its own tooltip, matching
		// OnHelpClick, which refuses to open help then.
		if (gameDB.Tutorial)
		{
			guiComp.ChangeBack(TutorialPopupGUISingleton.Instance.HelpDisabled);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_01));
		}
		else
		{
			guiComp.ChangeBack(helpHovered ? TutorialPopupGUISingleton.Instance.HelpHighlight : TutorialPopupGUISingleton.Instance.HelpIdle);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_00));
		}
	}
	
	private void UpdateQuestRewardEffectText(JobsTextGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex/3);
		// The effect text is written through the TextOutline component on the text object instead
		// of through the component's own Change.
		TextOutline background = guiComp.UITextObject.GetComponent<TextOutline>();
		
		// Right after Init, every reward effect that redraws is hidden and records triggersReset
		// so that LateUpdate can end the reset phase. Rewarding a quest later shows the effect
		// again through TriggerTextAnimation.
		if (resetTriggers)
		{
			triggersReset = true;
			background.gameObject.SetActive(false);
		}
		
		if (quest == null)
		{
			background.Change(string.Empty);
			return;
		}
		
		var rewards = questManager.GetRewards(quest);
		var rewardIndex = guiComp.UIIndex%3;
		
		if (rewardIndex >= rewards.Count)
		{
			background.Change(string.Empty);
			return;
		}
		var textElement = JobsGUISingleton.Instance.RewardElements.First(r => r.Reward == rewards[rewardIndex].Reward);
		// TextEffectFormat receives the unsigned amount as its only argument.
		background.Change(string.Format(textElement.TextEffectFormat, rewards[rewardIndex].Amount.ToString()));
	}
	
	private bool CanAbandonQuest(Quest quest)
	{
		// Abandoning is blocked during the tutorial and is allowed only for quests in progress:
		// Going, or Available and already accepted.
		return !gameDB.Tutorial &&
			   (quest.Status == QuestsSpecsDB.QuestStatusType.Going ||
			    (quest.Status == QuestsSpecsDB.QuestStatusType.Available &&
			     gameDB.ActiveQuests.AcceptedQuests.Contains(quest.ID)));
	}
		
	private void UpdateAbandonButton(JobsButtonGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex);
		// Quests that cannot be abandoned show no abandon button at all, rather than a disabled
		// one.
		if (quest == null || !CanAbandonQuest(quest))
		{
			guiComp.ChangeBack(null);
			guiComp.Change(string.Empty);
			guiComp.SetTooltipText(string.Empty);
			return;
		}
		if (abandonHovered == guiComp.UIIndex)
		{
			guiComp.ChangeBack(JobsGUISingleton.Instance.AbandonBackActive);
			guiComp.ChangeTextColor(JobsGUISingleton.Instance.ActiveButtonColor);
		}
		else
		{
			guiComp.ChangeBack(JobsGUISingleton.Instance.AbandonBackInactive);
			guiComp.ChangeTextColor(JobsGUISingleton.Instance.InactiveButtonColor);
		}
		guiComp.Change(JobsGUISingleton.Instance.AbandonText);
		
		var tooltip = new StringBuilder(100);
		// The tooltip is two lines, from two separate keys.
		tooltip.AppendLine(GetTooltip(tp_JOBSABORT_00));
		tooltip.Append(GetTooltip(tp_JOBSABORT_01));
		guiComp.SetTooltipText(tooltip.ToString());
	}

	private void UpdateQuestDuration(JobsTextGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex);
		// Finished or failed quests show no duration.
		if (quest == null || quest.Status == QuestsSpecsDB.QuestStatusType.Success || quest.Status == QuestsSpecsDB.QuestStatusType.Completed ||
			quest.Status == QuestsSpecsDB.QuestStatusType.Fail)
		{
			guiComp.Change(string.Empty);
			return;
		}

		var textElement = JobsGUISingleton.Instance.QuestElements.First(q => q.Quest == quest.Type);
		// The day count is indexed by slot. questDurationDays holds two entries, so this needs
		// UIIndex 0 or 1 and an Init that has already run.
		guiComp.Change(string.Format(textElement.DurationStringPattern, questDurationDays[guiComp.UIIndex]));
	}
	
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		// Subtitle has no case, so components with that ID are never changed here; IDs outside the
		// enum are ignored too.
		switch ((JobsGUIType)comp.ID)
		{
			case JobsGUIType.Background: UpdateBackground((JobsSpriteGUIComponent)comp.component); break;
			case JobsGUIType.Date: UpdateDate((JobsTextGUIComponent)comp.component); break;
			case JobsGUIType.QuestIcon: UpdateQuestIcon((JobsSpriteGUIComponent)comp.component); break;
			case JobsGUIType.QuestTitle: UpdateQuestTitle((JobsTextGUIComponent)comp.component); break;
			case JobsGUIType.QuestDescription: UpdateQuestDescription((JobsTextGUIComponent)comp.component); break;
			case JobsGUIType.QuestRewardIcon: UpdateQuestRewardIcon((JobsSpriteGUIComponent)comp.component); break;
			case JobsGUIType.QuestRewardValueBack: UpdateQuestRewardValueBack((JobsSpriteGUIComponent)comp.component); break;
			case JobsGUIType.QuestRewardValue: UpdateQuestRewardValue((JobsTextGUIComponent)comp.component); break;
			case JobsGUIType.PrerequisiteTitle: UpdateQuestPrerequisiteTitle((JobsTextGUIComponent)comp.component); break;
			case JobsGUIType.QuestPrerequisiteIcon: UpdateQuestPrerequisiteIcon((JobsSpriteGUIComponent)comp.component); break;
			case JobsGUIType.QuestPrerequisiteValueBack: UpdateQuestPrerequisiteValueBack((JobsSpriteGUIComponent)comp.component); break;
			case JobsGUIType.QuestPrerequisiteValue: UpdateQuestPrerequisiteValue((JobsTextGUIComponent)comp.component); break;
			case JobsGUIType.QuestPrerequisiteStatusIcon: UpdateQuestPrerequisiteStatusIcon((JobsSpriteGUIComponent)comp.component); break;
			case JobsGUIType.QuestAcceptButton: UpdateQuestAcceptButton((JobsButtonGUIComponent)comp.component); break;
			case JobsGUIType.QuestAcceptOverlay: UpdateQuestAcceptOverlay((JobsSpriteGUIComponent)comp.component); break;
			case JobsGUIType.QuestStatusIcon: UpdateQuestStatusIcon((JobsSpriteGUIComponent)comp.component); break;
			case JobsGUIType.NewsButton: UpdateNewsButton((JobsButtonGUIComponent)comp.component); break;
			case JobsGUIType.JobsButton: UpdateJobsButton((JobsButtonGUIComponent)comp.component); break;
			case JobsGUIType.CloseButton:  UpdateCloseButton((JobsButtonGUIComponent)comp.component); break;
			case JobsGUIType.HelpButton: UpdateHelpButton((JobsButtonGUIComponent)comp.component); break;
			case JobsGUIType.QuestRewardTextEffect: UpdateQuestRewardEffectText((JobsTextGUIComponent)comp.component); break;
			case JobsGUIType.AbandonButton: UpdateAbandonButton((JobsButtonGUIComponent)comp.component); break;
			case JobsGUIType.QuestDuration: UpdateQuestDuration((JobsTextGUIComponent)comp.component); break;
		}
	}
	
	/// <summary>
	/// Intentionally empty: redraws go through per-component dirty marking and UpdateGUIComponent.
	/// </summary>
	protected override void UpdateAllGUIComponents()
	{
	}
		
	/// <summary>
	/// Returns whatever the matching hover handler returns, which for most buttons is whether they
	/// can act now; other button types return false.
	/// </summary>
	public bool OnHover(JobsButtonGUIComponent guiComp)
	{
		switch (guiComp.GUIType)
		{
			case JobsGUIType.QuestAcceptButton:
				return OnQuestAcceptHover(guiComp);
			case JobsGUIType.NewsButton:
				return OnNewsHover(guiComp);
			case JobsGUIType.CloseButton:
				return OnCloseHover(guiComp);
			case JobsGUIType.HelpButton:
				return OnHelpHover(guiComp);
			case JobsGUIType.AbandonButton:
				return OnAbandonHover(guiComp);
		}
		return false;
	}
	
	/// <summary>
	/// Returns the handler's result. Only accepting a quest, opening news, closing, opening help or
	/// starting an abandon returns true.
	/// </summary>
	public bool OnClick(JobsButtonGUIComponent guiComp)
	{
		switch (guiComp.GUIType)
		{
			case JobsGUIType.QuestAcceptButton:
				return OnQuestAcceptClick(guiComp);
			case JobsGUIType.NewsButton:
				return OnNewsClick(guiComp);
			case JobsGUIType.CloseButton:
				return OnCloseClick(guiComp);
			case JobsGUIType.HelpButton:
				return OnHelpClick(guiComp);
			case JobsGUIType.AbandonButton:
				return OnAbandonClick(guiComp);
		}
		return false;
	}

	protected override void OnHoverNothing()
	{
		// Each hover flag is cleared, and its components marked dirty, only if it was set, so
		// moving over empty space does not redraw untouched buttons.
		if (acceptHovered != -1)
		{
			acceptHovered = -1;
			SetComponentsDirty((int)JobsGUIType.QuestAcceptButton);
			SetComponentsDirty((int)JobsGUIType.QuestAcceptOverlay);
		}
		if (abandonHovered != -1)
		{
			abandonHovered = -1;
			SetComponentsDirty((int)JobsGUIType.AbandonButton);
		}
		if (newsHovered)
		{
			newsHovered = false;
			SetComponentsDirty((int)JobsGUIType.NewsButton);
		}
		if (closeHovered)
		{
			closeHovered = false;
			SetComponentsDirty((int)JobsGUIType.CloseButton);
		}
		if (helpHovered)
		{
			helpHovered = false;
			SetComponentsDirty((int)JobsGUIType.HelpButton);
		}
	}
	
	private bool OnQuestAcceptHover(JobsButtonGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex);
		if (quest == null) return false;
		// The hover is recorded even on a disabled button so that its overlay hides, while the
		// returned value reports whether the button is enabled.
		acceptHovered = guiComp.UIIndex;
		SetComponentsDirty((int)JobsGUIType.QuestAcceptButton);
		SetComponentsDirty((int)JobsGUIType.QuestAcceptOverlay);
		return CanAcceptQuest(quest) || CanRewardQuest(quest);
	}
	
	private bool OnAbandonHover(JobsButtonGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex);
		if (quest == null) return false;
		abandonHovered = guiComp.UIIndex;
		SetComponentsDirty((int)JobsGUIType.AbandonButton);
		return CanAbandonQuest(quest);
	}

	private bool OnNewsHover(JobsButtonGUIComponent guiComp)
	{
		if (!CantSwitchToNews)
		{
			newsHovered = true;
			SetComponentsDirty((int)JobsGUIType.NewsButton);
			return true;
		}
		return false;
	}

	private bool OnCloseHover(JobsButtonGUIComponent guiComp)
	{
		if (!CantClose)
		{
			closeHovered = true;
			SetComponentsDirty((int)JobsGUIType.CloseButton);
			return true;
		}
		return false;
	}
	
	private bool OnHelpHover(JobsButtonGUIComponent guiComp)
	{
		// Hover is recorded even in tutorial mode, where the disabled sprite ignores it, but the
		// return value is false then.
		helpHovered = true;
        SetComponentsDirty((int)JobsGUIType.HelpButton);
		return !gameDB.Tutorial;
	}
	
	private bool OnHelpClick(JobsButtonGUIComponent guiComp)
	{
		if (!gameDB.Tutorial)
		{
			// Opens the newspaper tutorial popup; the meaning of the second argument is not
			// visible here.
			tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.Newspaper, 1);
            SetComponentsDirty((int)JobsGUIType.HelpButton);
			return true;
		}
		return false;
	}
	
	private bool OnAbandonClick(JobsButtonGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex);
		if (quest == null) return false;
		if (CanAbandonQuest(quest))
		{
			// The slot is remembered here because the confirming popup callback has no button
			// argument.
			abandonSelected = guiComp.UIIndex;
			PopupManager.ShowPopup(GenericPopupManager.PopupType.AbandonQuest, this);
			return true;
		}
		return false;
	}
	
	private void OnPopupButton1()
	{
		// Confirmed abandon: the stored slot's quest is marked Fail, taken out of AcceptedQuests,
		// and the captain gains AbandonQuestPrestigeBonus. Redrawing waits until the next frame.
		var quest = GetQuestAtSlot(abandonSelected);
		questManager.ChangeQuestStatus(quest, QuestsSpecsDB.QuestStatusType.Fail);
		gameDB.ActiveQuests.AcceptedQuests.Remove(quest.ID);
		
		gameDB.Captain.QuestsPrestige += gameStaticDB.QuestSpecs.AbandonQuestPrestigeBonus;
		SetAllComponentsDirtyNextFrame();
	}
	
	private void OnPopupButton2()
	{
		// Cancelled abandon: nothing changes, and all components redraw to clear hover state left
		// from the popup.
		SetAllComponentsDirty();
	}
	
	private bool OnQuestAcceptClick(JobsButtonGUIComponent guiComp)
	{
		var quest = GetQuestAtSlot(guiComp.UIIndex);
		if (quest == null) return false;
		// Accepting is checked first. A Success quest cannot pass CanAcceptQuest, so a single
		// click never both accepts and rewards.
		if (CanAcceptQuest(quest))
		{
			gameDB.ActiveQuests.AcceptedQuests.Add(quest.ID);
			questManager.AcceptQuest(quest);
			SetAllComponentsDirty();
			return true;
		}
		else if (CanRewardQuest(quest))
		{
			// The quest is recorded as rewarded before the rewards are granted, so that any redraw
			// or repeat click sees it as done.
			gameDB.ActiveQuests.RewardedQuests.Add(quest.ID);
			var rewards = questManager.GetRewards(quest);
			Singleton<DBUtils>.Instance.GetRewards(rewards);
			questManager.RestoreActiveQuests();
			
			SetAllComponentsDirty();
			
			soundManager.PlaySound(SoundManager.SoundType.Effect2);
			// The slot's effect components are sorted by index and started one after another. With
			// RewardTextAnimationDelay 0.25, rows 0, 1 and 2 start after 0, 0.25 and 0.5 seconds.
			var rewardComponents = GetGUIComponentsByID((int)JobsGUIType.QuestRewardTextEffect).Where(c => c.index/3 == guiComp.UIIndex).OrderBy(c => c.index).ToList();
			for (var i = 0; i < rewardComponents.Count; i++)
			{
				TriggerTextAnimation(rewardComponents[i].component, anim_StartText, RewardTextAnimationDelay * i);
			}
			
			harborEventManager.Fire(HarborEventManager.HarborEvent.QuestRewarded);
		}
		
		// The reward path also ends here and returns false; only accepting returns true.
		return false;
	}

	private void TriggerTextAnimation(GUIComponent component, int triggerHash, float delay)
	{
		// The search includes inactive children, because effect objects may be hidden since Init;
		// the found object is activated before its trigger coroutine starts. A component without
		// an Animator is skipped.
		Animator anim = component.GetComponentInChildren<Animator>(true);
		if (anim != null)
		{
			anim.gameObject.SetActive(true);
			StartCoroutine(TriggerAnimationInternal(anim, triggerHash, delay)); 
		}
	}

	private bool OnNewsClick(JobsButtonGUIComponent guiComp)
	{
		if (CantSwitchToNews) return false;
		
		// Switching to news only deactivates the objects. Unlike HideGUI, it does not fire
		// CloseQuests or call base.HideGUI, and it fires OpenNewspaper instead.
		foreach (var go in GUIObjects) go.SetActive(false);
		
		harborEventManager.Fire(HarborEventManager.HarborEvent.OpenNewspaper);
		
		return true;
	}

	public override void HideGUI()
	{
		// CloseQuests fires before the objects are deactivated and before the base class hides the
		// page.
		harborEventManager.Fire(HarborEventManager.HarborEvent.CloseQuests);
		
		foreach (var go in GUIObjects)
			go.SetActive(false);
		base.HideGUI();
	}
	
	private bool OnCloseClick(JobsButtonGUIComponent guiComp)
	{
		if (CantClose) return false;
		
		HideGUI();
		return true;
	}

	/// <summary>
	/// Takes the quest of each slot (slot 0, then slot 1, null for an empty slot) and gives each
	/// one a day estimate. UpdateQuestDuration indexes this array by UIIndex, the slot.
	/// </summary>
	private void InitQuestDurations()
	{
		var cityQuests = new List<Quest>();
		// Slots 0 and 1 are the only ones given estimates; an empty slot stays null and keeps 0
		// days.
		for (var i = 0; i < 2; i++)
		{
			cityQuests.Add(GetQuestAtSlot(i));
		}
		
		questDurationDays = new int[cityQuests.Count];
		List<Vector2> path = null;
		var captainPosition = Singleton<DBUtils>.Instance.GetCityPosition(gameDB.CurrentCity);
		for (var i = 0; i < cityQuests.Count; i++)
		{
			// The path is cleared for each slot so that a slot with no route never reuses the
			// previous slot's path.
			path = null;
			if (cityQuests[i] == null)
				continue;
			
			switch (cityQuests[i].Type)
			{
				case QuestsSpecsDB.QuestType.LegendaryCreature:
					var creature = gameDB.Modifiers.LegendaryCreature.Creatures.First(c => c.ID == cityQuests[i].IDRef);
					// The creature's map tile is turned into a grid cell and then into that cell's
					// centre point, which is the route target.
					path = Pathfinding.GetPath(captainPosition, gameDB.CurrentCity, 0,
						Pathfinding.GraphData.Grid.GetCellCenter(Pathfinding.GraphData.Grid.GetCellFromMapTile(creature.Cell)), false);
					break;
				case QuestsSpecsDB.QuestType.WhalingArea:
					var curDiscovery = gameDB.ActiveQuests.WhalingAreas.First(a => a.ID == cityQuests[i].IDRef);
					Vector2 areaPosition = Vector2.zero;
					// A discovered area points either to a real whaling area, found through its
					// news appearance order and then its modifier's position, or to a non-whaling
					// area with its own position.
					if (curDiscovery.RealWhalingArea)
					{
						var curArea = gameDB.Modifiers.WhalesInAreas.First(a => a.NewsAppearanceOrder == curDiscovery.IDRef);
						var curModifier = gameDB.Modifiers.Modifiers.First(m => m.ID == curArea.IDModifier);
						areaPosition = curModifier.Position;
					}
					else
					{
						var curArea = gameDB.Modifiers.NonWhalingAreas.First(a => a.ID == curDiscovery.IDRef);
						areaPosition = curArea.Position;
					}
					
					path = Pathfinding.GetPath(captainPosition, gameDB.CurrentCity, 0, areaPosition, false);
					break;
				case QuestsSpecsDB.QuestType.Shipwreck:
					// Unlike the other cases, a missing shipwreck is tolerated: the path stays
					// null and the slot gets 0 days.
					var shipwreck = gameDB.Modifiers.Shipwrecks.Shipwrecks.FirstOrDefault(c => c.ID == cityQuests[i].IDRef);
					if (shipwreck != null)
					{
						var destinationCenter = Singleton<DBUtils>.Instance.GetCityPosition(shipwreck.Destination);
						path = Pathfinding.GetPath(captainPosition, gameDB.CurrentCity, 0, destinationCenter, shipwreck.Destination);
					}
					break;
				case QuestsSpecsDB.QuestType.Delivery:
					var delivery = gameDB.ActiveQuests.Deliveries.First(d => d.ID == cityQuests[i].IDRef);
					var destCenter = Singleton<DBUtils>.Instance.GetCityPosition(delivery.Destination);
					path = Pathfinding.GetPath(captainPosition, gameDB.CurrentCity, 0, destCenter, delivery.Destination);
					break;
			}
			
			// Quest types without a case, or without a path, get 0 days.
			float dist = 0;
			if (path != null)
			{
				dist = Singleton<DBUtils>.Instance.EstimateDaysLeft(path);
			}
			// Fractional estimates are rounded up, so 3.2 days shows as 4 and an exact 3.0 stays
			// 3.
			questDurationDays[i] = Mathf.CeilToInt(dist);
		}
	}

	protected override void Init()
	{
		// Hover state is reset for a fresh opening; helpHovered is not reset here.
		abandonHovered = -1;
		acceptHovered = -1;
		newsHovered = false;
		closeHovered = false;

		opened = true;
		
		// Durations are computed before marking everything dirty, so duration labels read the new
		// values.
		InitQuestDurations();
		
		// Starts the reset phase in which reward text effects hide themselves on their next
		// redraw.
		resetTriggers = true;
		SetAllComponentsDirty();
	}

	void LateUpdate()
	{
		// The reset phase ends only after a reward effect component has redrawn and set
		// triggersReset; until then resetTriggers stays set.
		if (triggersReset)
		{
			triggersReset = false;
			resetTriggers = false;
		}
	}
}
