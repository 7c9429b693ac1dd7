/*
 * Drives the skills window for either the captain (PersonIndex -1) or one hired crew member, in
 * one of four SkillsGUIState views. Selection lives in a few index fields: -1 means "nothing
 * chosen", and skill slots use a flat UI index of branch * 3 + level. Hover and click handlers
 * change those fields and mark component IDs dirty; the base GUIManager then calls
 * UpdateGUIComponent, which sends each dirty component to an Update* method that rebuilds its
 * sprite, text and tooltip from the fields and the skill databases. Hover highlights last only
 * until the next LateUpdate, which clears them and queues redraws, and a close request is also
 * carried out there.
 */
using UnityEngine;
using Smooth.Slinq;
using System.Collections.Generic;
using System.Text;
using System.Linq;

public class SkillsGUIManager : GUIManager
{
	public enum SkillIconState
	{
		InactiveUnselected,
		InactiveSelected,
		ActiveUnselected,
		ActiveSelected,
	}
	
	/// <summary>
	/// UpdateGUIComponent compares comp.ID with these values cast to int, so each value's position
	/// in this list sets the component ID it matches; OnHover and OnClick compare GUIType against
	/// them directly.
	/// </summary>
	public enum SkillsGUIType
	{
		WorkingSkillButton,
		WorkingSkillName,
		WorkingSkillIcon,
		ClassIcon,
		SkillIcon,
		SkillActiveBorder,
		SkillButton_old,
		SkillName,
		SkillDescription,
		UnlockButton,
		UnlockBorder,
		UnlockText,
		TabButton,
		TabSprite,
		CabinBoyUpgradeButton,
		CabinBoyUpgradeBorder,
		WorkingSkillBorder,
		CloseButton,
		CloseIcon,
		SubSkillLeftIcon,
		SubSkillRightIcon,
		SubSkillRightButton,
		BranchName,
		SkillButton,
		BranchIcon,
		BranchButton,
		ClassChoiceButton,
		ClassChoiceIcon,
		SubSkillRightText,
		CabinBoyUpgradeText,
		PointsLeft,
		HelpButton,
		HelpIcon,
	}

	/// <summary>
	/// Sets which parts of the window react. ShowBranch and ChooseBranch let hovering a skill
	/// select it. CaptainSkills and ChooseClass need a click to select and only highlight on hover.
	/// </summary>
	public enum SkillsGUIState
	{
		ChooseBranch,
		ShowBranch,
		ChooseClass,
		CaptainSkills,
	}

	public GameObject WorkingClassHighlightObject;
	private GenericPopupManager popupManager;
	private SimulationEventManager simEventManager;
	private TutorialPopupManager tutorialPopupManager;
	/// <summary>
	/// The selected class tab gets ClassTabZOrderEnabled as its sortingOrder; every other tab gets
	/// ClassTabZOrderDisabled.
	/// </summary>
	public int ClassTabZOrderEnabled;
	public int ClassTabZOrderDisabled;

	/// <summary>
	/// Index of the chosen class, or -1 for none. It is cast to CrewClassDB.ClassType and to
	/// WorkingSkillType, and it indexes the working-skill icon arrays, so those must share one
	/// numbering.
	/// </summary>
	private int CurrentWorkingSkillIndex;
	/// <summary>
	/// Hovered class tab or class choice, or -1. LateUpdate clears it every frame.
	/// </summary>
	private int HighlightWorkingSkillIndex;

	public SkillsGUIState GuiState;
	public GameObject BlinkSkills;
	public GameObject BlinkClassTabs;
	public GameObject BlinkUnlockAssign;
	/// <summary>
	/// Flat UI index of the selected skill (branch * 3 + level), or -1. In ShowBranch it holds only
	/// the level, 0 to 2.
	/// </summary>
	private int CurrentSkillIndex;
	/// <summary>
	/// Selected branch index within the current class, or -1 when no branch is chosen.
	/// </summary>
	private int CurrentBranchIndex;
	/// <summary>
	/// -1 stands for the captain. Any other value is passed to gameDB.GetHiredMember and to the
	/// DBUtils checks as the crew member's index.
	/// </summary>
	public int PersonIndex;

	/// <summary>
	/// The hover flags below are set by OnHover and cleared in LateUpdate. A highlight therefore
	/// shows only while OnHover keeps setting it again.
	/// </summary>
	private bool HighlightedUnlockButton;
	private int CabinBoyButtonHighlight;
	private int BranchHighlight;
	private int SkillHighlight;
	private int SubSkillRightIconHighlight;
	/// <summary>
	/// Set by OnCloseClick. LateUpdate calls HideGUI when it sees it, so the window closes outside
	/// the click handler.
	/// </summary>
	private bool close;
	
	private bool closeHovered;
	private bool helpHovered;

	/// <summary>
	/// Keys for GetTooltip and GetFilledTooltip, made from the key strings once when the instance
	/// is created.
	/// </summary>
	private int tp_SKILL_00                     = "SKILL_00"           .GetHashCode();
	private int tp_SKILL_01                     = "SKILL_01"           .GetHashCode();
	private int tp_SKILL_02                     = "SKILL_02"           .GetHashCode();
	private int tp_SKILL_03                     = "SKILL_03"           .GetHashCode();
	private int tp_SKILL_04                     = "SKILL_04"           .GetHashCode();
	private int tp_SKILL_05                     = "SKILL_05"           .GetHashCode();
	private int tp_SKILL_06                     = "SKILL_06"           .GetHashCode();
	private int tp_SKILL_07                     = "SKILL_07"           .GetHashCode();
	private int tp_CLOSE_00                     = "CLOSE_00"           .GetHashCode();
	private int tp_CAPTAINSKILL_00              = "CAPTAINSKILL_00"    .GetHashCode();
	private int tp_CAPTAINSKILL_01              = "CAPTAINSKILL_01"    .GetHashCode();
	private int tp_CAPTAINSKILL_02              = "CAPTAINSKILL_02"    .GetHashCode();
	private int tp_CAPTAINSKILL_03              = "CAPTAINSKILL_03"    .GetHashCode();
	private int tp_CAPTAINSKILL_04              = "CAPTAINSKILL_04"    .GetHashCode();
	private int tp_CAPTAINSKILL_05              = "CAPTAINSKILL_05"    .GetHashCode();
	private int tp_CAPTAINSKILL_06              = "CAPTAINSKILL_06"    .GetHashCode();
	private int tp_CAPTAINSKILL_07              = "CAPTAINSKILL_07"    .GetHashCode();
	private int tp_CAPTAINSKILL_08              = "CAPTAINSKILL_08"    .GetHashCode();
	private int tp_CAPTAINSKILL_09              = "CAPTAINSKILL_09"    .GetHashCode();
	private int tp_CAPTAINSKILL_10              = "CAPTAINSKILL_10"    .GetHashCode();
	private int tp_CAPTAINSKILL_11              = "CAPTAINSKILL_11"    .GetHashCode();
	private int tp_HELP_00                       = "HELP_00"            .GetHashCode();
	private int tp_HELP_01                       = "HELP_01"            .GetHashCode();

	protected override void OnLevelLoaded()
	{
		// Loading a level runs the same setup as showing the window.
		OnShowUI();
	}

	public void OnShowUI()
	{
		// Runs the base level-load setup before finding the scene managers.
		base.OnLevelLoaded();
		
		if(popupManager == null)
		{ // will be loaded when the GUI is shown but not in the first level
			popupManager = FindObjectOfType<GenericPopupManager>();
		}

		if(tutorialPopupManager == null)
		{ // will be loaded when the GUI is shown but not in the first level
			tutorialPopupManager = FindObjectOfType<TutorialPopupManager>();
		}

		if(simEventManager == null)
		{ // will be loaded when the GUI is shown but not in the first level
			simEventManager = FindObjectOfType<SimulationEventManager>();
		}

		// Init runs last and sets the selection back to class 0 and skill 0.
		Init();
	}
	
	public override void HideGUI()
	{
		// Clearing the three indices makes every Update* method fall back to its empty state if it
		// runs while hidden.
		CurrentWorkingSkillIndex = -1;
		CurrentBranchIndex = -1;
		CurrentSkillIndex = -1;
		transform.GetChild(0).gameObject.SetActive(false);
		// The coordinator is told only when the captain's skills window closes. A crew member's
		// window closes without telling it.
		if(PersonIndex == -1)
		{
			Singleton<NavigationGUICoordinator>.Instance.OnCaptainSkillsClosed();
		}
		base.HideGUI();
	}
	
	public void OnPersonChange()
	{
		// Returns at once while inactive, so a person change leaves the selection alone while the
		// window is hidden.
		if(!gameObject.activeInHierarchy)
		{
			return;
		}
		// fix the working skill
		if(PersonIndex != -1)
		{ // this is a crew member, just set it to the current class
			CrewMember selectedCrew = gameDB.GetHiredMember(PersonIndex);
			if(selectedCrew != null)
			{
				// A classed crew member can stay in ChooseBranch only while they have no active
				// branch, and in ShowBranch only once they have one. Any other combination closes
				// the window.
				if(selectedCrew.Class != CrewClassDB.ClassType.CabinBoy)
				{
					if(GuiState == SkillsGUIState.ChooseBranch)
					{
						if(selectedCrew.ActiveBranch == SkillsDB.SkillType.NoSkill)
						{
							CurrentWorkingSkillIndex = (int)(selectedCrew.Class);
							CurrentSkillIndex = -1;
							CurrentBranchIndex = -1;
						}
						else
						{
							HideGUI();
						}
					}
					else if(GuiState == SkillsGUIState.ShowBranch)
					{
						if(selectedCrew.ActiveBranch != SkillsDB.SkillType.NoSkill)
						{
							CurrentWorkingSkillIndex = (int)(selectedCrew.Class);
							// Reuses the skill the crew screen has selected, if any, so both
							// screens show the same level slot. With nothing selected there, the
							// first level is shown.
							if(Singleton<NavigationGUICoordinator>.Instance.CrewGUI2.SkillSelected != -1)
							{
								CurrentSkillIndex = Singleton<NavigationGUICoordinator>.Instance.CrewGUI2.SkillSelected;
							}
							else
							{
								CurrentSkillIndex = 0;
							}
							CurrentBranchIndex = -1;
						}
						else
						{
							HideGUI();
						}
					}
					else if(GuiState == SkillsGUIState.ChooseClass)
					{
						HideGUI();
					}
				}
				else
				{
					// A cabin boy can only be in ChooseClass. The class choice is cleared so the
					// player picks again; any other state closes the window.
					if(GuiState == SkillsGUIState.ChooseClass)
					{
						CurrentWorkingSkillIndex = -1;
						CurrentBranchIndex = -1;
						CurrentSkillIndex = -1;
					}
					else
					{
						HideGUI();
					}
				}
			}
		}
		else
		{ // this is the captain, so don't mess with the currently selected working skill
			if(CurrentWorkingSkillIndex == -1)
			{
				CurrentWorkingSkillIndex = 0;
			}
			if(CurrentSkillIndex == -1)
			{
				CurrentSkillIndex = 0;
			}
		}
		// Runs in every branch, including when GetHiredMember returned null, so the window always
		// redraws.
		SetAllComponentsDirty();
	}
	
	/// <summary>
	/// skillIndex counts into the captain's active skills or the crew member's unlocked skills. An
	/// index past the end of that list changes nothing, but the window is still redrawn.
	/// </summary>
	public void OnSkillSelected(int skillIndex)
	{
		List<SkillsDB.SkillLevelType> unlockedSkills = (PersonIndex == -1) ? Singleton<DBUtils>.Instance.GetCaptainActiveSkills() : Singleton<DBUtils>.Instance.GetPersonUnlockedSkills(PersonIndex);
		if(skillIndex < unlockedSkills.Count)
		{
			SkillLevelInfo levelInfo = gameStaticDB.Skills.GetSkillLevel(unlockedSkills[skillIndex]);
			SkillInfo skillInfo = gameStaticDB.Skills.GetSkill(levelInfo.Skill);
			// Switches the window to the class that owns the skill, so the skill's slot appears
			// under the right tab.
			CurrentWorkingSkillIndex = (int)skillInfo.Class;
			// GetUIIndexFromSkill keeps only the level in ShowBranch, so other views keep the
			// flat index. For example, UI index 7 (branch 2, level 1) stays 7.
			CurrentSkillIndex = GetUIIndexFromSkill(unlockedSkills[skillIndex]);
		}
		SetAllComponentsDirty();
	}
	
	/// <summary>
	/// Tries three DBUtils actions in order and stops at the first that returns true: assign the
	/// selected skill into the captain screen's chosen slot, then unlock the selected branch, then
	/// unlock the selected skill. Returns false when all three refuse.
	/// </summary>
	private bool UnlockSkill()
	{
		if(Singleton<DBUtils>.Instance.AssignSkill(PersonIndex, Singleton<NavigationGUICoordinator>.Instance.CaptainGUI2.SkillSelected, GetSkillFromUIIndex(CurrentSkillIndex)))
		{
			Singleton<NavigationGUICoordinator>.Instance.OnCaptainSkillUnlocked();
			return true;
		}
		
		if(Singleton<DBUtils>.Instance.UnlockBranch(PersonIndex, GetBranchFromUIIndex(CurrentBranchIndex)))
		{
			Singleton<NavigationGUICoordinator>.Instance.OnCrewSkillUnlocked();
			return true;
		}
		
		if(Singleton<DBUtils>.Instance.UnlockSkill(PersonIndex, GetSkillFromUIIndex(CurrentSkillIndex)))
		{
			Singleton<NavigationGUICoordinator>.Instance.OnCaptainSkillUnlocked();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Lists the three UI indices in the same row as index. For example, 7 gives firstIndex (7 / 3)
	/// * 3 = 6, so it returns 6, 7 and 8.
	/// </summary>
	private List<int> GetSkillIndexesOfTheSameBranch(int index)
	{
		List<int> indexes = new List<int>();
		int firstIndex = (index / 3) * 3;
		for(int i=0;i<3;i++)
		{
			indexes.Add(firstIndex + i);
		}
		return indexes;
	}
	
	/// <summary>
	/// Turns a flat UI index into a skill level. In ShowBranch the branch is the crew member's
	/// active branch. Elsewhere it is branch index / 3 of the current class. The level is index %
	/// 3. For example, 5 outside ShowBranch gives branch 1, level 2.
	/// </summary>
	private SkillLevelInfo GetSkillFromUIIndex(int index)
	{
		if(index == -1)
		{
			return null;
		}

		SkillsDB.SkillType branch;
		if(GuiState == SkillsGUIState.ShowBranch)
		{
			CrewMember selectedCrew = gameDB.GetHiredMember(PersonIndex);
			// An index of -1 and a missing crew member both give null, and callers treat null as
			// "nothing to show".
			if(selectedCrew == null) return null;
			branch = selectedCrew.ActiveBranch;
		}
		else
		{
			int branchIndex = index / 3;
			SkillInfo[] branches = gameStaticDB.Skills.GetSkillBranches((CrewClassDB.ClassType)CurrentWorkingSkillIndex);
			branch = branches[branchIndex].Skill;
		}
		
		SkillLevelInfo[] levels = gameStaticDB.Skills.GetSkillLevels(branch);
		
		int levelIndex = index % 3;
		// A branch with fewer than three levels gives null for the slots past its end.
		if(levelIndex >= levels.Length) return null;
		return levels[levelIndex];
	}
	
	/// <summary>
	/// In ShowBranch the index only has to be something other than -1, because the branch always
	/// comes from the crew member. Elsewhere it picks from the current class's branches, and null
	/// means out of range.
	/// </summary>
	private SkillInfo GetBranchFromUIIndex(int index)
	{
		if(index == -1)
		{
			return null;
		}

		if(GuiState == SkillsGUIState.ShowBranch)
		{
			CrewMember selectedCrew = gameDB.GetHiredMember(PersonIndex);
			if(selectedCrew == null) return null;
			return gameStaticDB.Skills.GetSkill(selectedCrew.ActiveBranch);
		}
		
		SkillInfo[] branches = gameStaticDB.Skills.GetSkillBranches((CrewClassDB.ClassType)CurrentWorkingSkillIndex);
		if(index >= branches.Length) return null;
		return branches[index];
	}
	
	/// <summary>
	/// Inverse of GetSkillFromUIIndex: finds the branch's position in its class, multiplies by 3
	/// and adds the level. For example, branch position 1 at level 2 gives 5. If no branch matches,
	/// the branch part stays 0.
	/// </summary>
	private int GetUIIndexFromSkill(SkillsDB.SkillLevelType skill)
	{
		SkillLevelInfo skillInfo = gameStaticDB.Skills.GetSkillLevel(skill);
		SkillInfo branch = gameStaticDB.Skills.GetSkill(skillInfo.Skill);
		
		SkillInfo[] branches = gameStaticDB.Skills.GetSkillBranches(branch.Class);
		
		int branchIndex = 0;
		for(int i=0;i<branches.Length;i++)
		{
			if(branches[i].Skill == branch.Skill)
			{
				branchIndex = i * 3;
			}
		}
		
		branchIndex += skillInfo.Level;

		if(GuiState == SkillsGUIState.ShowBranch)
		{ // always show them as displayed row (only show level index)
			branchIndex = branchIndex % 3;
		}
		
		return branchIndex;
	}
	
	/// <summary>
	/// The button only carries a tooltip, filled with the class name linked to this working skill.
	/// </summary>
	private void UpdateWorkingSkill(SkillsButtonGUIComponent guiComp)
	{
		StringBuilder sb = new StringBuilder(100);
		CrewClassDB wSkill = gameStaticDB.GetMainClassFromSkill((CrewClassDB.WorkingSkillType)guiComp.UIIndex);
		sb.Append(GetFilledTooltip(tp_CAPTAINSKILL_11, new string[] {wSkill.ClassName}));
		
		guiComp.SetTooltipText(sb.ToString());
	}
	
	private void UpdateWorkingSkillName(SkillsTextGUIComponent guiComp)
	{
		CrewClassDB wSkill = gameStaticDB.GetMainClassFromSkill((CrewClassDB.WorkingSkillType)guiComp.UIIndex);
		// Name color: selected, or, when not selected, inactive for a crew member (who cannot
		// switch classes) and unselected for the captain.
		if(CurrentWorkingSkillIndex == guiComp.UIIndex)
		{
			guiComp.Change(wSkill.SkillName, Singleton<SkillsGUISingleton>.Instance.SelectedWorkingSkillColor);
		}
		else
		{
			if(PersonIndex != -1)
			{
				guiComp.Change(wSkill.SkillName, Singleton<SkillsGUISingleton>.Instance.InactiveWorkingSkillColor);
			}
			else
			{
				guiComp.Change(wSkill.SkillName, Singleton<SkillsGUISingleton>.Instance.UnselectedWorkingSkillColor);
			}			
		}
	}
	
	private void UpdateWorkingSkillIcon(SkillsSpriteGUIComponent guiComp)
	{
		SpriteRenderer sr = guiComp.UISpriteObject.GetComponent<SpriteRenderer>();
		// Finds the icon set for this tab's class. UIIndex is read as a ClassType here.
		ClassGUIElements curElem = Singleton<CrewGUISingleton>.Instance.ClassIcons.Slinq().First(c => c.Class == (CrewClassDB.ClassType) guiComp.UIIndex);
		// Captain view uses the right-hand tab sprites. The selected tab is drawn at the enabled
		// order; a hovered tab looks selected but keeps the disabled order.
		if(GuiState == SkillsGUIState.CaptainSkills)
		{
			if(CurrentWorkingSkillIndex == guiComp.UIIndex)
			{
				sr.sortingOrder = ClassTabZOrderEnabled;
				guiComp.Change(curElem.SelectedTabRight);
			}
			else
			if(HighlightWorkingSkillIndex == guiComp.UIIndex)
			{
				sr.sortingOrder = ClassTabZOrderDisabled;
				guiComp.Change(curElem.SelectedTabRight);
			}
			else if(PersonIndex != -1)
			{
				sr.sortingOrder = ClassTabZOrderDisabled;
				guiComp.Change(curElem.InactiveTabRight);
			}
			else
			{
				sr.sortingOrder = ClassTabZOrderDisabled;
				guiComp.Change(curElem.UnselectedTabRight);
			}
		
		}
		else if(GuiState == SkillsGUIState.ChooseBranch)
		{
			if(CurrentWorkingSkillIndex == guiComp.UIIndex || HighlightWorkingSkillIndex == guiComp.UIIndex)
			{
				sr.sortingOrder = ClassTabZOrderEnabled;
				guiComp.Change(curElem.SelectedTabLeft);
			}
			else
			if(HighlightWorkingSkillIndex == guiComp.UIIndex)
			{
				sr.sortingOrder = ClassTabZOrderDisabled;
				guiComp.Change(curElem.SelectedTabLeft);
			}
			else
			{
				sr.sortingOrder = ClassTabZOrderDisabled;
				guiComp.Change(curElem.InactiveTabLeft);
			}
		}
	}
	
	private void UpdateClassIcon(SkillsSpriteGUIComponent guiComp)
	{
		// With no class chosen the icon is hidden and its tooltip cleared. Otherwise it shows that
		// class's icon and a tooltip with the bold class name, a separator line, then the
		// description.
		if(CurrentWorkingSkillIndex == -1)
		{
			guiComp.gameObject.SetActive(false);
			guiComp.SetTooltipText(string.Empty);
		}
		else
		{
			guiComp.gameObject.SetActive(true);
			guiComp.Change(Singleton<SkillsGUISingleton>.Instance.UnselectedWorkingSkillIcons[CurrentWorkingSkillIndex]);

			CrewClassDB mainClassType = gameStaticDB.GetMainClassFromSkill((CrewClassDB.WorkingSkillType) CurrentWorkingSkillIndex);

			string tooltipBuilder = string.Empty;

			tooltipBuilder += GetFilledTooltip(tp_CAPTAINSKILL_06, new string[]{mainClassType.ClassName.ToBold()});
			tooltipBuilder += "\n";
			tooltipBuilder += "----\n";
			tooltipBuilder += GetFilledTooltip(tp_CAPTAINSKILL_07, new string[]{mainClassType.Description});
			guiComp.SetTooltipText(tooltipBuilder);				
		}
	}
	
	private void UpdateSkillIcon(SkillsSpriteGUIComponent guiComp)
	{
		if(CurrentWorkingSkillIndex == -1)
		{
			guiComp.gameObject.SetActive(false);
			guiComp.SetTooltipText(string.Empty);
		}
		else
		{
			// A slot that has no skill level returns here and keeps whatever it showed before.
			SkillLevelInfo skill = GetSkillFromUIIndex(guiComp.UIIndex);
			if (skill == null) return;
			
			guiComp.gameObject.SetActive(true);
			SkillsDB.SkillLevelType levelType = skill.SkillLevel;
			
			Sprite icon;
			// The icon comes from one of four arrays, chosen by selected-or-hovered and by
			// unlocked for this person, and indexed by the skill level's enum value.
			if(guiComp.UIIndex == CurrentSkillIndex || guiComp.UIIndex == SkillHighlight)
			{ // selected			
				if(Singleton<DBUtils>.Instance.IsSkillUnlocked(PersonIndex, levelType))
				{ // active
					icon = Singleton<SkillsGUISingleton>.Instance.ActiveSelectedSkillLevelIcons[(int)levelType];
				}
				else
				{ // inactive
					icon = Singleton<SkillsGUISingleton>.Instance.InactiveSelectedSkillLevelIcons[(int)levelType];
				}
			}
			else
			{ // unselected
				if(Singleton<DBUtils>.Instance.IsSkillUnlocked(PersonIndex, levelType))
				{ // active
					icon = Singleton<SkillsGUISingleton>.Instance.ActiveUnselectedSkillLevelIcons[(int)levelType];
				}
				else
				{ // inactive
					icon = Singleton<SkillsGUISingleton>.Instance.InactiveUnselectedSkillLevelIcons[(int)levelType];
				}
			}

			guiComp.Change(icon);

			string tooltipBuilder = string.Empty;
			// Captain tooltip line: active wins over unlocked, and unlocked wins over locked.
			if(PersonIndex == -1)
			{
				tooltipBuilder += GetFilledTooltip(tp_CAPTAINSKILL_00, new string[]{skill.Name.ToBold()});
				tooltipBuilder += "\n";
				if(Singleton<DBUtils>.Instance.IsCaptainSkillActive(levelType))
				{
					tooltipBuilder += GetTooltip(tp_CAPTAINSKILL_03);
				}
				else if(Singleton<DBUtils>.Instance.IsSkillUnlocked(PersonIndex, levelType))
				{
					tooltipBuilder += GetTooltip(tp_CAPTAINSKILL_02);
				}
				else
				{
					tooltipBuilder += GetTooltip(tp_CAPTAINSKILL_01);
				}
				tooltipBuilder += "\n";
			}
			else
			{
				tooltipBuilder += GetFilledTooltip(tp_SKILL_00, new string[]{skill.Name.ToBold()});
				tooltipBuilder += "\n";
				// The crew level needed depends only on the slot within the row. For example,
				// UIIndex 4 uses LevelsToUnlockSkills[1].
				int levelToReach = gameStaticDB.CrewInfo.LevelsToUnlockSkills[guiComp.UIIndex % 3];
				if(Singleton<DBUtils>.Instance.IsSkillUnlocked(PersonIndex, levelType))
				{
					tooltipBuilder += GetFilledTooltip(tp_SKILL_01, new string[]{levelToReach.ToString()});
				}
				else
				{
					tooltipBuilder += GetFilledTooltip(tp_SKILL_02, new string[]{levelToReach.ToString()});
				}
				tooltipBuilder += "\n";
			}

			// show description
			if(GuiState != SkillsGUIState.ShowBranch)
			{
				tooltipBuilder += "----\n";
				tooltipBuilder += GetTooltip(tp_SKILL_03);
			}
			// TrimEnd drops the trailing newline left when the description part is skipped in
			// ShowBranch.
			guiComp.SetTooltipText(tooltipBuilder.TrimEnd());
		}
	}

	private void UpdateSubSkillLeftIcon(SkillsSpriteGUIComponent guiComp)
	{
		// Only the captain has this marker. It appears, with its tooltip, only for a skill that is
		// currently active.
		if(CurrentWorkingSkillIndex == -1 ||
		   PersonIndex != -1)
		{
			guiComp.Change(null);
			guiComp.SetTooltipText(string.Empty);
		}
		else
		{
			SkillLevelInfo levelInfo = GetSkillFromUIIndex(guiComp.UIIndex);
			if(levelInfo == null)
			{
				guiComp.Change(null);
				guiComp.SetTooltipText(string.Empty);
				return;
			}
			SkillsDB.SkillLevelType skill = levelInfo.SkillLevel;
			
			Sprite icon = null;

			string tooltip = string.Empty;
			if(Singleton<DBUtils>.Instance.IsCaptainSkillActive(skill))
			{
				icon = Singleton<SkillsGUISingleton>.Instance.AssignedSubSkillIcon;
				tooltip += GetTooltip(tp_CAPTAINSKILL_10);
			}

			guiComp.Change(icon);
			guiComp.SetTooltipText(tooltip);
		}
	}
	
	private void UpdateSubSkillRightIcon(SkillsSpriteGUIComponent guiComp)
	{
		// Shown only for the captain, with a class chosen, in CaptainSkills or ChooseClass.
		if(GuiState == SkillsGUIState.ShowBranch ||
		   GuiState == SkillsGUIState.ChooseBranch ||
		   PersonIndex != -1 || 
		   CurrentWorkingSkillIndex == -1)
		{
			guiComp.gameObject.SetActive(false);
			guiComp.SetTooltipText(string.Empty);
		}
		else
		{
			guiComp.gameObject.SetActive(true);
			SkillLevelInfo skillToCheck = GetSkillFromUIIndex(guiComp.UIIndex);
			Sprite icon = null;
			string tooltip = string.Empty;
			// Activating is checked before unlocking, so a skill that could be either offers
			// activation. The hovered slot gets the active variant of either icon.
			if(skillToCheck != null && Singleton<DBUtils>.Instance.CanSkillBeActivated(PersonIndex, skillToCheck, Singleton<NavigationGUICoordinator>.Instance.CaptainGUI2.SkillSelected))
			{
					icon = SubSkillRightIconHighlight == guiComp.UIIndex ? 
						Singleton<SkillsGUISingleton>.Instance.AssignableActiveSubSkillIcon : 
						Singleton<SkillsGUISingleton>.Instance.AssignableInactiveSubSkillIcon;
	
					tooltip += GetTooltip(tp_CAPTAINSKILL_05);
			}
			else if(skillToCheck != null && Singleton<DBUtils>.Instance.CanSkillBeUnlocked(PersonIndex, skillToCheck))
			{
					icon = SubSkillRightIconHighlight == guiComp.UIIndex ? 
						Singleton<SkillsGUISingleton>.Instance.UnlockableActiveSubSkillIcon : 
						Singleton<SkillsGUISingleton>.Instance.UnlockableInactiveSubSkillIcon;
										
					tooltip += GetTooltip(tp_CAPTAINSKILL_04);
			}
			else
			{
					// Neither action is possible, so the icon is hidden. The null sprite and empty
					// tooltip are still applied below.
					guiComp.gameObject.SetActive(false);
			}
			guiComp.Change(icon);
			guiComp.SetTooltipText(tooltip);
		}
	}

	private void UpdateSkillActiveBorder(SkillsSpriteGUIComponent guiComp)
	{
	}
	
	private void UpdateSkillName(SkillsTextGUIComponent guiComp)
	{
		// The heading follows a fixed priority: selected skill, then selected branch, then the
		// chosen class (ChooseClass only), else empty.
		if(CurrentSkillIndex != -1)
		{
			SkillLevelInfo skillLevel = GetSkillFromUIIndex(CurrentSkillIndex);
			string displayName = skillLevel.Name;

			if(GuiState == SkillsGUIState.ShowBranch)
			{
				if(!Singleton<DBUtils>.Instance.IsSkillUnlocked(PersonIndex, skillLevel.SkillLevel))
				{
					// Uses CurrentSkillIndex directly as the level slot, which works because
					// ShowBranch keeps that index at 0 to 2.
					int levelToUnlockSkill = gameStaticDB.CrewInfo.LevelsToUnlockSkills[CurrentSkillIndex];
					displayName += Singleton<SkillsGUISingleton>.Instance.UnlockedSkillNamePostfix.Replace("%LEVEL%", levelToUnlockSkill.ToString());
				}
			}
			else if(GuiState == SkillsGUIState.CaptainSkills)
			{
				// A locked captain skill gets exactly one suffix. If the level below exists and is
				// still locked, the suffix names that prerequisite; otherwise it gives the cost.
				// For example, a level-2 skill whose level 1 is locked shows the level-1 name and
				// no cost.
				if(!Singleton<DBUtils>.Instance.IsSkillUnlocked(PersonIndex, skillLevel.SkillLevel))
				{
					SkillLevelInfo prevLevelInfo = skillLevel.Level > 0 ? gameStaticDB.Skills.SkillLevels.First(s => s.Skill == skillLevel.Skill && s.Level == skillLevel.Level - 1) : null;
						if(prevLevelInfo != null && !Singleton<DBUtils>.Instance.IsSkillUnlocked(PersonIndex, prevLevelInfo.SkillLevel))
						{
							displayName += Singleton<SkillsGUISingleton>.Instance.SkillRequiredPostfix.Replace("%PREVSKILL%", prevLevelInfo.Name);
						}
					if(prevLevelInfo == null || Singleton<DBUtils>.Instance.IsSkillUnlocked(PersonIndex, prevLevelInfo.SkillLevel))
					{ // it has no prev or the prev one is unlocked
						int cost = Singleton<DBUtils>.Instance.GetSkillCost(skillLevel.SkillLevel);
						displayName += Singleton<SkillsGUISingleton>.Instance.SkillCostPostfix.Replace("%COST%", cost.ToString());
					}
				}
			}
			guiComp.Change(displayName, Color.black);
		}
		else if(CurrentBranchIndex != -1)
		{
			SkillInfo skillBranch = GetBranchFromUIIndex(CurrentBranchIndex);
			guiComp.Change(skillBranch.Name, Color.black);
		}
		else if(CurrentWorkingSkillIndex != -1 && GuiState == SkillsGUIState.ChooseClass)
		{
			CrewClassDB classInfo = gameStaticDB.GetClassFromType((CrewClassDB.ClassType) CurrentWorkingSkillIndex);
			guiComp.Change(classInfo.ClassName, Color.black);
		}
		else
		{
			guiComp.Change(string.Empty, Color.black);
		}
	}
	
	private void UpdateSkillDescription(SkillsTextGUIComponent guiComp)
	{
		// Same priority as UpdateSkillName. A selected slot that has no skill level shows an empty
		// text.
		if(CurrentSkillIndex != -1)
		{
			SkillLevelInfo skill = GetSkillFromUIIndex(CurrentSkillIndex);
			if(skill != null)
			{
				guiComp.Change(skill.Description, Color.black);
			}
			else
			{
				guiComp.Change(string.Empty, Color.black);
			}
		}
		else if(CurrentBranchIndex != -1)
		{
			SkillInfo skill = GetBranchFromUIIndex(CurrentBranchIndex);
			guiComp.Change(skill.Description, Color.black);
		}
		else if(CurrentWorkingSkillIndex != -1 && GuiState == SkillsGUIState.ChooseClass)
		{
			CrewClassDB classInfo = gameStaticDB.GetClassFromType((CrewClassDB.ClassType) CurrentWorkingSkillIndex);
			guiComp.Change(classInfo.Description, Color.black);
		}
		else
		{
			guiComp.Change(string.Empty, Color.black);
		}
	}
	
	private void UpdateUnlockBorder(SkillsSpriteGUIComponent guiComp)
	{
		// Disabled while ChooseBranch has no branch chosen, or when no class is chosen. Otherwise
		// it is enabled only if the selected skill can be unlocked or activated, with the hover
		// flag picking the highlighted sprite.
		if((GuiState == SkillsGUIState.ChooseBranch && CurrentBranchIndex == -1) || CurrentWorkingSkillIndex == -1) 
		{
			guiComp.Change(Singleton<SkillsGUISingleton>.Instance.DisabledUnlockButton);
		}
		else
		{
			SkillLevelInfo LevelInfo = GetSkillFromUIIndex(CurrentSkillIndex);
			if(Singleton<DBUtils>.Instance.CanSkillBeUnlocked(PersonIndex, LevelInfo) ||
			   Singleton<DBUtils>.Instance.CanSkillBeActivated(PersonIndex, LevelInfo,Singleton<NavigationGUICoordinator>.Instance.CaptainGUI2.SkillSelected))
			{
				guiComp.Change(HighlightedUnlockButton ? Singleton<SkillsGUISingleton>.Instance.HighlightedUnlockButton : Singleton<SkillsGUISingleton>.Instance.IdleUnlockButton);
			}
			else
			{
				guiComp.Change(Singleton<SkillsGUISingleton>.Instance.DisabledUnlockButton);
			}
		}
	}
	
	private void UpdateUnlockText(SkillsTextGUIComponent guiComp)
	{
		// The captain unlocks skills and a crew member unlocks branches, so the default label
		// differs by person.
		string unlockString = (PersonIndex == -1) ? 
			Singleton<SkillsGUISingleton>.Instance.UnlockSkillButtonText : 
				Singleton<SkillsGUISingleton>.Instance.UnlockBranchButtonText;
		
		if((GuiState == SkillsGUIState.ChooseBranch && CurrentBranchIndex == -1))
		{
			guiComp.Change(unlockString, Singleton<SkillsGUISingleton>.Instance.DisabledUnlockButtonTextColor);
			guiComp.SetTooltipText(string.Empty);
		}
		else
		{
			if(CurrentWorkingSkillIndex == -1)
			{
				guiComp.Change(unlockString, Singleton<SkillsGUISingleton>.Instance.InactiveUnlockButtonTextColor);
			}
			else
			{
				// A chosen branch takes precedence over a chosen skill. Its label is enabled only
				// when the branch can be unlocked for the current class.
				if(CurrentBranchIndex != -1)
				{
					SkillsDB.SkillType branch = GetBranchFromUIIndex(CurrentBranchIndex).Skill;
					string tooltip = string.Empty;
					if(Singleton<DBUtils>.Instance.CanBranchBeUnlocked(PersonIndex, branch, (CrewClassDB.ClassType) CurrentWorkingSkillIndex))
					{
						guiComp.Change(unlockString, HighlightedUnlockButton ? Singleton<SkillsGUISingleton>.Instance.ActiveUnlockButtonTextColor : Singleton<SkillsGUISingleton>.Instance.InactiveUnlockButtonTextColor);
						tooltip += GetTooltip(tp_SKILL_04);
					}
					else
					{
						guiComp.Change(unlockString, Singleton<SkillsGUISingleton>.Instance.DisabledUnlockButtonTextColor);
					}
					guiComp.SetTooltipText(tooltip);
				}
				else
				{
					SkillLevelInfo skill = GetSkillFromUIIndex(CurrentSkillIndex);
					string tooltip = string.Empty;
					// Skill path: unlock, else activate, else (captain only) an unlocked skill
					// still shows the activate label without a tooltip, else disabled.
					if(Singleton<DBUtils>.Instance.CanSkillBeUnlocked(PersonIndex, skill))
					{
						guiComp.Change(unlockString, HighlightedUnlockButton ? Singleton<SkillsGUISingleton>.Instance.ActiveUnlockButtonTextColor : Singleton<SkillsGUISingleton>.Instance.InactiveUnlockButtonTextColor);
						tooltip += GetTooltip(tp_CAPTAINSKILL_08);
					}
					else if(Singleton<DBUtils>.Instance.CanSkillBeActivated(PersonIndex, skill, Singleton<NavigationGUICoordinator>.Instance.CaptainGUI2.SkillSelected))
					{
						guiComp.Change(Singleton<SkillsGUISingleton>.Instance.ActivateSkillButtonText, HighlightedUnlockButton ? Singleton<SkillsGUISingleton>.Instance.ActiveUnlockButtonTextColor : Singleton<SkillsGUISingleton>.Instance.InactiveUnlockButtonTextColor);
						tooltip += GetTooltip(tp_CAPTAINSKILL_09);
					}
					else if (Singleton<DBUtils>.Instance.IsSkillUnlocked(PersonIndex, skill.SkillLevel) && PersonIndex == -1)
					{
						guiComp.Change(Singleton<SkillsGUISingleton>.Instance.ActivateSkillButtonText, HighlightedUnlockButton ? Singleton<SkillsGUISingleton>.Instance.ActiveUnlockButtonTextColor : Singleton<SkillsGUISingleton>.Instance.InactiveUnlockButtonTextColor);
					}
					else
					{
						guiComp.Change(unlockString, Singleton<SkillsGUISingleton>.Instance.DisabledUnlockButtonTextColor);
					}
					guiComp.SetTooltipText(tooltip);
				}
			}
		}
	}
	
	private void UpdateCabinBoyUpgradeBorder(SkillsSpriteGUIComponent guiComp)
	{
		// The upgrade button border looks enabled once a class is chosen. It looks highlighted
		// only while the cabin boy hover index matches this button.
		if(CurrentWorkingSkillIndex != -1)
		{
			guiComp.Change(CabinBoyButtonHighlight == guiComp.UIIndex ? Singleton<SkillsGUISingleton>.Instance.HighlightedUnlockButton : Singleton<SkillsGUISingleton>.Instance.IdleUnlockButton);
		}
		else
		{
			guiComp.Change(Singleton<SkillsGUISingleton>.Instance.DisabledUnlockButton);
		}
	}
	
	private void UpdateCabinBoyUpgradeText(SkillsTextGUIComponent guiComp)
	{
		// Only the text color and tooltip change here. The label itself is left as it is.
		if(CurrentWorkingSkillIndex != -1)
		{
			guiComp.ChangeColor(CabinBoyButtonHighlight == guiComp.UIIndex ? Singleton<SkillsGUISingleton>.Instance.ActiveUnlockButtonTextColor : Singleton<SkillsGUISingleton>.Instance.InactiveUnlockButtonTextColor);
			string tooltip = GetTooltip(tp_SKILL_05);
			guiComp.SetTooltipText(tooltip);
		}
		else
		{
			guiComp.ChangeColor(Singleton<SkillsGUISingleton>.Instance.DisabledUnlockButtonTextColor);
			string tooltip = GetTooltip(tp_SKILL_06);
			guiComp.SetTooltipText(tooltip);
		}
	}
	
	private void UpdateWorkingSkillBorder(SkillsSpriteGUIComponent guiComp)
	{
		// Reuses the shipwright window's tab sprites. Hovered and selected tabs both look active.
		if(HighlightWorkingSkillIndex == guiComp.UIIndex || CurrentWorkingSkillIndex == guiComp.UIIndex)
		{
			guiComp.Change(Singleton<ShipwrightGUISingleton>.Instance.TabButtonActive);
		}
		else
		{
			guiComp.Change(Singleton<ShipwrightGUISingleton>.Instance.TabButtonInactive);
		}
		
		string tooltip = string.Empty;
		CrewClassDB workingSkillType = gameStaticDB.GetMainClassFromSkill((CrewClassDB.WorkingSkillType)guiComp.UIIndex);
		tooltip += GetFilledTooltip(tp_CAPTAINSKILL_11, new string[]{workingSkillType.ClassName});
		guiComp.SetTooltipText(tooltip);
	}
	
	private void UpdateCloseButton(SkillsSpriteGUIComponent GUIComp)
	{
		// Sprite follows the one-frame hover flag, which LateUpdate clears.
		GUIComp.Change(closeHovered ? Singleton<CaptainGUISingleton>.Instance.CloseActive : Singleton<CaptainGUISingleton>.Instance.CloseInactive);
		
		string tooltip = string.Empty;
		tooltip += GetTooltip(tp_CLOSE_00);
		GUIComp.SetTooltipText(tooltip);
	}
	
	private void UpdateBranchText(SkillsTextGUIComponent guiComp)
	{
		if(CurrentWorkingSkillIndex == -1)
		{
			guiComp.Change(string.Empty);
		}
		else
		{
			// Out-of-range branch slots, or slots with no branch, get an empty label.
			SkillInfo branch = GetBranchFromUIIndex(guiComp.UIIndex);
			if(branch != null)
			{
				guiComp.Change(branch.Name);
			}
			else
			{
				guiComp.Change(string.Empty);
			}
		}
	}
	
	private void UpdateBranchIcon(SkillsSpriteGUIComponent guiComp)
	{
		SkillInfo skill = GetBranchFromUIIndex(guiComp.UIIndex);
		if(skill != null)
		{
			// Selected or hovered branches use the selected art. Both arrays are indexed by the
			// branch's SkillType value.
			guiComp.Change(CurrentBranchIndex == guiComp.UIIndex || BranchHighlight == guiComp.UIIndex ?
				Singleton<SkillsGUISingleton>.Instance.SelectedBranchIcons[(int)skill.Skill] : Singleton<SkillsGUISingleton>.Instance.UnselectedBranchIcons[(int)skill.Skill]);
			
			string tooltip = string.Empty;
			tooltip += GetFilledTooltip(tp_SKILL_07, new string[]{skill.Name.ToBold()});
			// show description
			if(GuiState != SkillsGUIState.ShowBranch)
			{
				tooltip += "\n";
				tooltip += "----\n";
				tooltip += GetTooltip(tp_SKILL_03);
			}
			guiComp.SetTooltipText(tooltip);
		}
		else
		{
			guiComp.Change(null);
			guiComp.SetTooltipText(string.Empty);
		}
	}
	
	private void UpdateClassChoiceIcon(SkillsSpriteGUIComponent guiComp)
	{
		// Shows the selected art for the hovered or chosen class. UIIndex indexes the icon arrays
		// and is also compared as a ClassType.
		guiComp.Change(HighlightWorkingSkillIndex == guiComp.UIIndex || CurrentWorkingSkillIndex == guiComp.UIIndex ?
			Singleton<SkillsGUISingleton>.Instance.SelectedWorkingSkillIcons[guiComp.UIIndex] : Singleton<SkillsGUISingleton>.Instance.UnselectedWorkingSkillIcons[guiComp.UIIndex]);
		
		CrewClassDB skill = gameStaticDB.Classes.Where(c => c.Class == (CrewClassDB.ClassType)guiComp.UIIndex).First();
		string tooltip = string.Empty;
		tooltip += GetFilledTooltip(tp_CAPTAINSKILL_06, new string[]{skill.ClassName.ToBold()});
		tooltip += "\n";
		tooltip += "----\n";
		tooltip += GetTooltip(tp_SKILL_03);
		guiComp.SetTooltipText(tooltip);
	}
	
	private void UpdatePointsLeft(SkillsTextGUIComponent guiComp)
	{
		// Hidden when the popup manager says the captain cannot level up, or when no points are
		// left.
		if(!popupManager.CanLevelUpCaptain())
		{
			guiComp.Change(string.Empty);
			return;
		}
		
		int points = Singleton<DBUtils>.Instance.GetCaptainSkillPointsLeft();
		if(points == 0)
		{
			guiComp.Change(string.Empty);
			return;
		}
		// The string[] is passed as string.Format's object[] argument, so {0} in the PointsLeft
		// pattern gets the count. For example, 3 points fills {0} with "3".
		guiComp.Change(string.Format(Singleton<SkillsGUISingleton>.Instance.PointsLeft, new string[]{points.ToString()}));
	}
	
	private void UpdateHelpIcon(SkillsSpriteGUIComponent guiComp)
	{
		// While a tutorial popup cannot be shown, the icon stays disabled whatever the hover
		// state.
		if(!simEventManager.CanShowTutorialPopup())
		{
			guiComp.Change(Singleton<TutorialPopupGUISingleton>.Instance.HelpDisabled);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_01));
		}
		else
		{
			guiComp.Change(helpHovered ? Singleton<TutorialPopupGUISingleton>.Instance.HelpHighlight : Singleton<TutorialPopupGUISingleton>.Instance.HelpIdle);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_00));
		}
	}
	
	/// <summary>
	/// Sends each dirty component to its Update* method by ID. The as casts give null when a
	/// component is not of the expected type. IDs with no case here, such as the button IDs, are
	/// not redrawn.
	/// </summary>
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		switch(comp.ID)
		{
		case (int)SkillsGUIType.WorkingSkillButton:
			UpdateWorkingSkill(comp.component as SkillsButtonGUIComponent);
			break;
				
		case (int)SkillsGUIType.WorkingSkillName:
			UpdateWorkingSkillName(comp.component as SkillsTextGUIComponent);
			break;
				
		case (int)SkillsGUIType.WorkingSkillIcon:
			UpdateWorkingSkillIcon(comp.component as SkillsSpriteGUIComponent);
			break;
			
		case (int)SkillsGUIType.ClassIcon:
			UpdateClassIcon(comp.component as SkillsSpriteGUIComponent);
			break;
			
		case (int)SkillsGUIType.SkillIcon:
			UpdateSkillIcon(comp.component as SkillsSpriteGUIComponent);
			break;
			
		case (int)SkillsGUIType.SkillActiveBorder:
			UpdateSkillActiveBorder(comp.component as SkillsSpriteGUIComponent);
			break;
			
		case (int)SkillsGUIType.SkillName:
			UpdateSkillName(comp.component as SkillsTextGUIComponent);
			break;
			
		case (int)SkillsGUIType.SkillDescription:
			UpdateSkillDescription(comp.component as SkillsTextGUIComponent);
			break;
			
		case (int)SkillsGUIType.UnlockBorder:
			UpdateUnlockBorder(comp.component as SkillsSpriteGUIComponent);
			break;
			
		case (int)SkillsGUIType.UnlockText:
		{
			UpdateUnlockText(comp.component as SkillsTextGUIComponent);
			break;
		}
		case (int)SkillsGUIType.CabinBoyUpgradeBorder:
			UpdateCabinBoyUpgradeBorder(comp.component as SkillsSpriteGUIComponent);
			break;
			
		case (int)SkillsGUIType.WorkingSkillBorder:
			UpdateWorkingSkillBorder(comp.component as SkillsSpriteGUIComponent);
			break;
			
		case (int)SkillsGUIType.SubSkillLeftIcon:
			UpdateSubSkillLeftIcon(comp.component as SkillsSpriteGUIComponent);
			break;
			
		case (int)SkillsGUIType.SubSkillRightIcon:
			UpdateSubSkillRightIcon(comp.component as SkillsSpriteGUIComponent);
			break;
		
		case (int)SkillsGUIType.CloseIcon:
			UpdateCloseButton(comp.component as SkillsSpriteGUIComponent);
			break;
			
		case (int)SkillsGUIType.BranchName:
			UpdateBranchText(comp.component as SkillsTextGUIComponent);
			break;
			
		case (int)SkillsGUIType.BranchIcon:
			UpdateBranchIcon(comp.component as SkillsSpriteGUIComponent);
			break;
			
		case (int)SkillsGUIType.ClassChoiceIcon:
			UpdateClassChoiceIcon(comp.component as SkillsSpriteGUIComponent);
			break;
			
		case (int)SkillsGUIType.CabinBoyUpgradeText:
			UpdateCabinBoyUpgradeText(comp.component as SkillsTextGUIComponent);
			break;
			
		case (int)SkillsGUIType.PointsLeft:
			UpdatePointsLeft(comp.component as SkillsTextGUIComponent);
			break;
			
		case (int)SkillsGUIType.HelpIcon:
			UpdateHelpIcon(comp.component as SkillsSpriteGUIComponent);
			break;
		}
	}
	
	/// <summary>
	/// Left empty on purpose: all drawing happens per component through UpdateGUIComponent.
	/// </summary>
	protected override void UpdateAllGUIComponents()
	{	
	}
	
	protected override void OnHoverNothing()
	{
		// In ShowBranch, moving off everything clears both branch and skill. In ChooseBranch only
		// the hovered skill is cleared, so a branch the player clicked stays selected.
		if(GuiState == SkillsGUIState.ShowBranch)
		{
			CurrentBranchIndex = -1;
			CurrentSkillIndex = -1;
			SetComponentsDirty((int)SkillsGUIType.SkillIcon);
			SetComponentsDirty((int)SkillsGUIType.BranchIcon);
			SetComponentsDirty((int)SkillsGUIType.SkillName);
			SetComponentsDirty((int)SkillsGUIType.SkillDescription);
		}
		else if(GuiState == SkillsGUIState.ChooseBranch)
		{
			CurrentSkillIndex = -1;
			SetComponentsDirty((int)SkillsGUIType.SkillIcon);
			SetComponentsDirty((int)SkillsGUIType.BranchIcon);
			SetComponentsDirty((int)SkillsGUIType.SkillName);
			SetComponentsDirty((int)SkillsGUIType.SkillDescription);
		}
	}
	
	/// <summary>
	/// Returns true when the hovered element reacts, and false when it has nothing to show.
	/// </summary>
	public bool OnHover(SkillsButtonGUIComponent guiComp)
	{
		if (guiComp.GUIType == SkillsGUIType.UnlockButton) 
		{
			if((GuiState == SkillsGUIState.ChooseBranch && CurrentBranchIndex == -1 && CurrentBranchIndex != -1))
			{
				return false;
			}
			
			// Hovering the unlock button highlights it only when the selected skill can be
			// unlocked or activated.
			SkillLevelInfo level = GetSkillFromUIIndex(CurrentSkillIndex);
			
			if(!Singleton<DBUtils>.Instance.CanSkillBeUnlocked(PersonIndex, level) &&
			   !Singleton<DBUtils>.Instance.CanSkillBeActivated(PersonIndex, level,Singleton<NavigationGUICoordinator>.Instance.CaptainGUI2.SkillSelected))
			{
				return false;
			}
			HighlightedUnlockButton = true;
			SetComponentsDirty((int)SkillsGUIType.UnlockBorder);
			SetComponentsDirty((int)SkillsGUIType.UnlockText);
		} 
		else if(guiComp.GUIType == SkillsGUIType.CabinBoyUpgradeButton)
		{
			// Reacts only while no class is chosen. Any other value returns false without setting
			// a highlight.
			if(CurrentWorkingSkillIndex != -1)
			{
				return false;
			}
			CabinBoyButtonHighlight = guiComp.UIIndex;
			SetComponentsDirty((int)SkillsGUIType.CabinBoyUpgradeBorder);
			SetComponentsDirty((int)SkillsGUIType.CabinBoyUpgradeText);
		}
		else if(guiComp.GUIType == SkillsGUIType.WorkingSkillButton)
		{
			HighlightWorkingSkillIndex = guiComp.UIIndex;
			SetComponentsDirty((int)SkillsGUIType.WorkingSkillBorder);
			SetComponentsDirty((int)SkillsGUIType.WorkingSkillIcon);
		}
		else if(guiComp.GUIType == SkillsGUIType.SkillButton)
		{ 
			// In the branch views, hovering a skill selects it outright and redraws everything. In
			// the other views it only highlights the icon, which LateUpdate clears.
			if(GuiState == SkillsGUIState.ShowBranch)
			{
				CurrentBranchIndex = -1;
				CurrentSkillIndex = guiComp.UIIndex;
				SetAllComponentsDirty();
			}
			else if(GuiState == SkillsGUIState.ChooseBranch)
			{
				CurrentSkillIndex = guiComp.UIIndex;
				SetAllComponentsDirty();
			}
			else
			{
				SkillHighlight = guiComp.UIIndex;
				SetComponentsDirty((int)SkillsGUIType.SkillIcon);
			}
		}
		else if(guiComp.GUIType == SkillsGUIType.SubSkillRightButton)
		{
			SubSkillRightIconHighlight = guiComp.UIIndex;
			SetComponentsDirty((int)SkillsGUIType.SubSkillRightIcon);
		}
		else if(guiComp.GUIType == SkillsGUIType.CloseButton)
		{
			closeHovered = true;
			SetComponentsDirty((int)SkillsGUIType.CloseIcon);
		}
		else if(guiComp.GUIType == SkillsGUIType.BranchButton)
		{
			// In ShowBranch, hovering a branch selects it and clears the skill. Elsewhere it only
			// sets a highlight.
			if(GuiState == SkillsGUIState.ShowBranch)
			{
				CurrentBranchIndex = guiComp.UIIndex;
				CurrentSkillIndex = -1;
			}
			else
			{
				BranchHighlight = guiComp.UIIndex;
			}
			SetComponentsDirty((int)SkillsGUIType.SkillIcon);
			SetComponentsDirty((int)SkillsGUIType.BranchIcon);
			SetComponentsDirty((int)SkillsGUIType.SkillName);
			SetComponentsDirty((int)SkillsGUIType.SkillDescription);
		}
		else if(guiComp.GUIType == SkillsGUIType.ClassChoiceButton)
		{
			HighlightWorkingSkillIndex = guiComp.UIIndex;
			SetComponentsDirty((int)SkillsGUIType.ClassChoiceIcon);
		}
		else if(guiComp.GUIType == SkillsGUIType.HelpButton)
		{
			helpHovered = true;
			SetComponentsDirty((int)SkillsGUIType.HelpIcon);
			// Returns whether help can be opened, although the hover sprite is updated in both
			// cases.
			return simEventManager.CanShowTutorialPopup();
		}
		else
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Sends the click to the handler for its GUIType. The return value says whether the click was
	/// handled, and types with no handler return false.
	/// </summary>
	public bool OnClick(SkillsButtonGUIComponent guiComp)
	{
		switch(guiComp.GUIType)
		{
		case SkillsGUIType.WorkingSkillButton:
			return OnWorkingSkillClick(guiComp);

		case SkillsGUIType.SkillButton:
			return OnSkillClick(guiComp);
			
		case SkillsGUIType.UnlockButton:
			return OnUnlockClick(guiComp);
			
		case SkillsGUIType.CabinBoyUpgradeButton:
			return OnCabinBoyUpgradeClick();
			
		case SkillsGUIType.CloseButton:
			return OnCloseClick();
			
		case SkillsGUIType.SubSkillRightButton:
			return OnSubSkillRightClick(guiComp);

		case SkillsGUIType.BranchButton:
			return OnBranchClick(guiComp);
			
		case SkillsGUIType.ClassChoiceButton:
			return OnClassChoiceClick(guiComp);
			
		case SkillsGUIType.HelpButton:
			return OnHelpClick(guiComp);

		default:
			return false;
		}
	}

	private bool OnHelpClick(SkillsButtonGUIComponent guiComp)
	{
		// Opens the tutorial for the current view at page 0. Returns false and does nothing while
		// popups cannot be shown.
		if(simEventManager.CanShowTutorialPopup())
		{
			switch(GuiState)
			{
			case SkillsGUIState.CaptainSkills:
				tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.CaptainSkills, 0);
				break;
			case SkillsGUIState.ChooseBranch:
				tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.SkillBranchSelection, 0);
				break;
			case SkillsGUIState.ChooseClass:
				tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.CabinboyClassSelection, 0);
				break;
			case SkillsGUIState.ShowBranch:
				tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.CrewSkills, 0);
				break;
			}
			
			SetComponentsDirty((int)SkillsGUIType.HelpIcon);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Choosing a class only records it. The crew member's class changes only when the upgrade
	/// button is clicked.
	/// </summary>
	private bool OnClassChoiceClick(SkillsButtonGUIComponent guiComp)
	{
		CurrentWorkingSkillIndex = guiComp.UIIndex;
		SetAllComponentsDirty();
		return true;
	}
	
	/// <summary>
	/// A new branch drops any skill selected in the previous branch.
	/// </summary>
	private bool OnBranchClick(SkillsButtonGUIComponent guiComp)
	{
		CurrentBranchIndex = guiComp.UIIndex;
		CurrentSkillIndex = -1;
		SetAllComponentsDirty();
		return true;
	}

	private bool OnSubSkillRightClick(SkillsButtonGUIComponent guiComp)
	{
		// Only the captain with a class chosen can use this shortcut. It selects the slot first,
		// because UnlockSkill reads CurrentSkillIndex.
		if(CurrentWorkingSkillIndex == -1 ||
			PersonIndex != -1)
		{
			return false;
		}
		
		CurrentSkillIndex = guiComp.UIIndex;
		SetAllComponentsDirty();
		return UnlockSkill();
	}
	
	private bool OnCloseClick()
	{
		// Only sets the flag. LateUpdate does the hiding.
		close = true;
		return true;
	}
	
	private bool OnCabinBoyUpgradeClick()
	{
		// The chosen class index is written straight into crew.Class. Combat dice are then
		// recalculated for the new class before the coordinator is told.
		if(CurrentWorkingSkillIndex != -1)
		{
			CrewMember crew = gameDB.GetHiredMember(PersonIndex);
			crew.Class = (CrewClassDB.ClassType)CurrentWorkingSkillIndex;
			Singleton<DBUtils>.Instance.UpdateCrewMemberCombatDices(crew);
			Singleton<NavigationGUICoordinator>.Instance.OnCabinBoyUpgraded();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Variant that takes the class as an argument. It refreshes the window's state through
	/// OnPersonChange instead of recalculating combat dice.
	/// </summary>
	private bool OnCabinBoyUpgradeClick(int classIndex)
	{
		CrewMember crew = gameDB.GetHiredMember(PersonIndex);
		crew.Class = (CrewClassDB.ClassType)classIndex;
		OnPersonChange();
		Singleton<NavigationGUICoordinator>.Instance.OnCabinBoyUpgraded();
		
		return true;
	}
	
	public bool IsShown()
	{
		// The window's visible content is child 0. ShowGUI and HideGUI switch that child on and
		// off.
		return transform.GetChild(0).gameObject.activeInHierarchy; 
	}
	
	public override void ShowGUI()
	{
		// The child is activated before OnShowUI, so the window is active by the time its state is
		// set up.
		transform.GetChild(0).gameObject.SetActive(true);

		OnShowUI();
		base.ShowGUI();
	}
	
	private bool OnWorkingSkillClick(SkillsButtonGUIComponent guiComp)
	{
		// Only the captain can switch classes from the tabs. For a crew member the tabs are
		// display only.
		if(PersonIndex == -1)
		{
			CurrentWorkingSkillIndex = guiComp.UIIndex;
			SetAllComponentsDirty();
			return true;
		}
		return false;
	}
	
	private bool OnSkillClick(SkillsButtonGUIComponent guiComp)
	{
		// The branch views select skills on hover instead, so clicks there are ignored.
		if(GuiState == SkillsGUIState.ShowBranch || GuiState == SkillsGUIState.ChooseBranch)
		{
			return false;
		}
		
			CurrentBranchIndex = -1;
			CurrentSkillIndex = guiComp.UIIndex;
			SetAllComponentsDirty();
			return true;
	}
	
	private bool OnUnlockClick(SkillsButtonGUIComponent guiComp)
	{
		// Nothing happens in ChooseBranch until a branch is chosen.
		if((GuiState == SkillsGUIState.ChooseBranch && CurrentBranchIndex == -1))
		{
			return false;
		}
		
		if(CurrentSkillIndex != -1 || CurrentBranchIndex != -1)
		{
			// The result of UnlockSkill is not checked. Whenever something is selected, the
			// affected components are redrawn and true is returned.
			UnlockSkill();
			SetComponentsDirty((int)SkillsGUIType.SkillIcon);
			SetComponentsDirty((int)SkillsGUIType.SkillActiveBorder);
			SetComponentsDirty((int)SkillsGUIType.SkillButton);
			SetComponentsDirty((int)SkillsGUIType.SkillName);
			SetComponentsDirty((int)SkillsGUIType.SkillDescription);
			SetComponentsDirty((int)SkillsGUIType.UnlockBorder);
			SetComponentsDirty((int)SkillsGUIType.UnlockText);
			SetComponentsDirty((int)SkillsGUIType.PointsLeft);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Sets a default selection for a fresh open: first class, first skill, no branch, and no tab
	/// or right-icon hover.
	/// </summary>
	protected override void Init()
	{
		CurrentBranchIndex = -1;
		HighlightWorkingSkillIndex = -1;
		SubSkillRightIconHighlight = -1;
		CurrentSkillIndex = 0;
		CurrentWorkingSkillIndex = 0;	
	}
	
	/// <summary>
	/// Hover highlights last one frame. Each one is cleared here and its components are marked
	/// dirty, so they redraw plain unless OnHover sets the highlight again.
	/// </summary>
	private void LateUpdate()
	{
		if(HighlightedUnlockButton)
		{
			SetComponentsDirty((int)SkillsGUIType.UnlockBorder);
			SetComponentsDirty((int)SkillsGUIType.UnlockText);
			HighlightedUnlockButton = false;
		}
		
		if(CabinBoyButtonHighlight != -1)
		{
			SetComponentsDirty((int)SkillsGUIType.CabinBoyUpgradeBorder);
			SetComponentsDirty((int)SkillsGUIType.CabinBoyUpgradeText);
			CabinBoyButtonHighlight = -1;
		}
		
		if(HighlightWorkingSkillIndex != -1)
		{
			SetComponentsDirty((int)SkillsGUIType.WorkingSkillBorder);
			SetComponentsDirty((int)SkillsGUIType.ClassChoiceIcon);
			HighlightWorkingSkillIndex = -1;
		}
		
		if(SkillHighlight != -1)
		{
			SetComponentsDirty((int)SkillsGUIType.SkillIcon);
			SkillHighlight = -1;
		}
		
		if(close)
		{
			close = false;
			HideGUI();
		}
		
		if(SubSkillRightIconHighlight != -1)
		{
			SetComponentsDirty((int)SkillsGUIType.SubSkillRightIcon);
			SubSkillRightIconHighlight = -1;
		}
		
		if(closeHovered)
		{
			SetComponentsDirty((int)SkillsGUIType.CloseIcon);
			closeHovered = false;
		}
		
		if(BranchHighlight != -1)
		{
			SetComponentsDirty((int)SkillsGUIType.BranchIcon);
			BranchHighlight = -1;
		}

		if(helpHovered)
		{
			helpHovered = false;
			SetComponentsDirty((int)SkillsGUIType.HelpIcon);
		}
	}
}
