/*
 * Drives the navigation report screen. It subscribes to the nav-report harbor event, switches its
 * GUI objects on, pulls news from HarborNotificationsHandler and marks every tagged component
 * dirty. UpdateGUIComponent then routes each component by its NavReportGUIType ID to an Update
 * method, which reads captain, crew, cargo and income data from gameDB and DBUtils. Button
 * components call OnHover and OnClick, and LateUpdate clears the hover flags every frame. Trait
 * scrolling slides a window of TraitSlots over the captain's traits, and closing sells the cargo,
 * updates lays and fires the close event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NavReportGUIManager : GUIManager
{
	/// <summary>
	/// Each value is also the integer component ID that GetGuiID returns and UpdateGUIComponent
	/// matches. Unity stores enum fields by number, so inserting or reordering members would remap
	/// the types already assigned to components in scenes.
	/// </summary>
	public enum NavReportGUIType
	{
		CaptainPortrait,
		CaptainName,
		CaptainHealthBar,
		CaptainLevel,
		CaptainTrait,
		CaptainModifier,
		
		CrewSkillIcon,
		CrewLevel,
		CrewName,
		CrewHealthBar,

		BlubberAmount,
		BlubberCash,
		OilAmount,
		OilCash,
		TotalCash,

		CaptainLay,
		CrewLay,

		CloseButton,

		CrewLevelBack,

		NewsPriorityImage,
		NewsText,
		CrewNewsPriorityImage,
		CrewNewsText,

		CloseSprite,
		CloseText,

		HelpButton,
		HelpSprite,

		TraitScrollButton,
		TraitScrollIcon,
	}

	/// <summary>
	/// ShowGUI switches these objects on and HideGUI switches them off, all at once.
	/// </summary>
	public GameObject[] GUIObjects;
	
	/// <summary>
	/// Number of visible captain trait slots; it is also the window size passed to
	/// Utils.ClampScrollOffset.
	/// </summary>
	public int TraitSlots;

	/// <summary>
	/// Offset of the trait shown in slot 0: slot i displays trait traitScrollIndex + i.
	/// </summary>
	private int traitScrollIndex;
	/// <summary>
	/// Hovered scroll button: 0 for the back button, any other UIIndex for forward, -1 for none.
	/// </summary>
	private int traitScrollHighlight;

	private OilPriceManagerHarbor oilPriceManager;
	private HarborEventManager harborEventManager;
	private HarborNotificationsHandler notificationsHandler;
	private TutorialPopupManager tutorialPopupManager;
	/// <summary>
	/// InitNews replaces both lists on every ShowGUI; the empty lists made in OnEnable keep the
	/// news updaters from reading null before that.
	/// </summary>
	private List<NavReportNewsItem> NewsList;
	private List<NavReportCrewNewsItem> CrewNewsList;

	/// <summary>
	/// Set by the hover handlers and cleared again in LateUpdate every frame.
	/// </summary>
	private bool closeHighlight = false;
	private bool helpHighlight = false;

	/// <summary>
	/// Tooltip keys, the hash codes of fixed identifier strings, passed to GetTooltip and
	/// GetFilledTooltip.
	/// </summary>
	private int tp_BLUBBERAMOUNT_00 = ("BLUBBERAMOUNT_00").GetHashCode();
	private int tp_OILAMOUNT_00 = ("OILAMOUNT_00").GetHashCode();
	private int tp_BLUBBERCASH_00 = ("BLUBBERCASH_00").GetHashCode();
	private int tp_OILCASH_00 = ("OILCASH_00").GetHashCode();
	private int tp_TOTALCASH_00 = ("TOTALCASH_00").GetHashCode();
	private int tp_CAPTAINCASH_00 = ("CAPTAINCASH_00").GetHashCode();
	private int tp_CREWCASH_00 = ("CREWCASH_00").GetHashCode();

	private int tp_CLOSENAVREPORT_00 = ("CLOSENAVREPORT_00").GetHashCode();

	private int tp_CAPTAIN_00 = ("CAPTAIN_00").GetHashCode();
	private int tp_CAPTAIN_01 = ("CAPTAIN_01").GetHashCode();
	private int tp_CAPTAIN_02 = ("CAPTAIN_02").GetHashCode();
	private int tp_CAPTAIN_03 = ("CAPTAIN_03").GetHashCode();

	private int tp_TRAIT_00 = ("TRAIT_00").GetHashCode();
	private int tp_TRAIT_01 = ("TRAIT_01").GetHashCode();

	private int tp_STATE_00 = ("STATE_00").GetHashCode();
	private int tp_STATE_01 = ("STATE_01").GetHashCode();

	private int tp_MEMBER_02 = ("MEMBER_02").GetHashCode();
	private int tp_MEMBER_03 = ("MEMBER_03").GetHashCode();

	/// <summary>
	/// Caches the scene services and subscribes ShowGUI to the nav report event, so the screen
	/// opens whenever that event fires; OnDisable removes the subscription.
	/// </summary>
	private void OnEnable()
	{
		NewsList = new List<NavReportNewsItem>();
		CrewNewsList = new List<NavReportCrewNewsItem>();
		oilPriceManager = FindObjectOfType<OilPriceManagerHarbor>();
		harborEventManager = FindObjectOfType<HarborEventManager>();
		harborEventManager.RegisterTo(ShowGUI, HarborEventManager.HarborGUIType.DEF_NAV_REPORT);
		notificationsHandler = FindObjectOfType<HarborNotificationsHandler>();
		tutorialPopupManager = FindObjectOfType<TutorialPopupManager>();
	}

	private void OnDisable()
	{
		harborEventManager.UnregisterTo(ShowGUI, HarborEventManager.HarborGUIType.DEF_NAV_REPORT);
	}

	public override void ShowGUI()
	{
		foreach(var obj in GUIObjects)
		{
			obj.SetActive(true);
		}

		// Init reloads news and dirties every component after the objects are switched on and
		// before the base class handles the show.
		Init();
		
		base.ShowGUI();
	}

	public override void HideGUI()
	{
		foreach(var obj in GUIObjects)
		{
			obj.SetActive(false);
		}

		base.HideGUI();
	}

	/// <summary>
	/// Button 0 asks for traitScrollIndex - 1 and any other button for traitScrollIndex + 1. The
	/// move counts as enabled only when Utils.ClampScrollOffset returns that index unchanged.
	/// </summary>
	private bool IsScrollEnabled(int scrollIndex)
	{
		int newIdx = scrollIndex == 0
			? traitScrollIndex - 1
			: traitScrollIndex + 1;

		return newIdx == Utils.ClampScrollOffset(newIdx, gameDB.Captain.Traits.Count, TraitSlots);
	}

	/// <summary>
	/// Sets the portrait and builds a four-line tooltip: name, age, level and HP. HP values are
	/// rounded first, so 37.6 of 40.2 passes 38 and 40 to the CAPTAIN_03 template.
	/// </summary>
	private void UpdateCaptainPortrait(NavReportSpriteGUIComponent guiComp)
	{
		guiComp.Change(Singleton<DBUtils>.Instance.GetCombatCaptainPortrait());

		string tooltipNav = string.Empty;
		tooltipNav += GetFilledTooltip(tp_CAPTAIN_00, gameDB.Captain.Name);
		tooltipNav += "\n";
		tooltipNav += GetFilledTooltip(tp_CAPTAIN_01, Singleton<DBUtils>.Instance.GetCaptainAge().ToString());
		tooltipNav += "\n";
		tooltipNav += GetFilledTooltip(tp_CAPTAIN_02, Singleton<DBUtils>.Instance.GetCaptainLevel().ToString());
		tooltipNav += "\n";
		int captainHP = Mathf.RoundToInt(gameDB.Captain.HP);
		int captainHPMax = Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetCaptainMaxHealth());
		tooltipNav += GetFilledTooltip(tp_CAPTAIN_03, captainHP.ToString(), captainHPMax.ToString());
		guiComp.SetTooltipText(tooltipNav);
	}

	private void UpdateCaptainName(NavReportTextGUIComponent guiComp)
	{
		string name = gameDB.Captain.Name;
		
		guiComp.Change(name);
	}

	private void UpdateCaptainLevel(NavReportTextGUIComponent guiComp)
	{
		var level = Singleton<DBUtils>.Instance.GetCaptainLevel();
		
		guiComp.Change(level.ToString());
	}

	/// <summary>
	/// The fill is current over max HP, so 30 of 40 fills 0.75; the second argument of 1 keeps the
	/// bar at full scale.
	/// </summary>
	private void UpdateCaptainHealthBar(NavReportHealthBarGUIComponent guiComp)
	{
		float hp = gameDB.Captain.HP;
		float hpMax = Singleton<DBUtils>.Instance.GetCaptainMaxHealth();

		guiComp.SetHealth(hp / hpMax, 1f);
	}

	/// <summary>
	/// Slot UIIndex shows trait traitScrollIndex + UIIndex, so offset 2 in slot 1 shows trait 3,
	/// and slots past the end are blanked. The spec and parameter lookups use First, which throws
	/// if the static DB has no entry for that trait.
	/// </summary>
	private void UpdateCaptainTrait(NavReportSpriteGUIComponent GUIComp)
	{
		int traitIndex = traitScrollIndex + GUIComp.UIIndex;
		if(traitIndex >= gameDB.Captain.Traits.Count)
		{
			GUIComp.Change(null);
			return;
		}

		var icon = Singleton<TraitGUISingleton>.Instance.GetIcon(
			gameDB.Captain.Traits[traitIndex].Trait);
		GUIComp.Change(icon);

		string tooltipNav = string.Empty;
		TraitParamSpec tSpec =
			gameStaticDB.Traits.ParamSpecs.Where(t => t.Type == gameDB.Captain.Traits[traitIndex].Trait).First();
		tooltipNav += GetFilledTooltip(tp_TRAIT_00, tSpec.Name.ToBold());
		tooltipNav += "\n";
		tooltipNav += "----\n";
		TraitParam tPar = gameStaticDB.Traits.ParametersCaptain.Where(t =>
			t.Type == gameDB.Captain.Traits[traitIndex].Trait).First();
		tooltipNav += GetFilledTooltip(tp_TRAIT_01, tPar.Description);
		
		GUIComp.SetTooltipText(tooltipNav);
	}

	/// <summary>
	/// Inactive sprite when IsScrollEnabled rejects the move; otherwise the selected sprite for the
	/// hovered button and the unselected sprite for the other.
	/// </summary>
	private void UpdateTraitScrollIcon(NavReportSpriteGUIComponent GUIComp)
	{
		if(IsScrollEnabled(GUIComp.UIIndex))
		{
			GUIComp.Change(GUIComp.UIIndex == traitScrollHighlight
				? Singleton<JournalGUISingleton>.Instance.ScrollSelectedButton
				: Singleton<JournalGUISingleton>.Instance.ScrollUnselectedButton);
		}
		else
		{
			GUIComp.Change(
				Singleton<JournalGUISingleton>.Instance.ScrollInactiveButton);
		}
	}

	/// <summary>
	/// States are not scrolled: slot UIIndex maps straight to state UIIndex and any extra slots are
	/// blanked. The description lookup throws through First if the state type is missing from
	/// static data.
	/// </summary>
	private void UpdateCaptainState(NavReportSpriteGUIComponent GUIComp)
	{
		if (GUIComp.UIIndex >= gameDB.Captain.States.Count)
		{
			GUIComp.Change(null);
			return;
		}

		var icon = Singleton<StateGUISingleton>.Instance.GetIcon(gameDB.Captain.States[GUIComp.UIIndex].State);
		GUIComp.Change(icon);

		string tooltipNav = string.Empty;
		tooltipNav += GetFilledTooltip(tp_STATE_00, gameDB.Captain.States[GUIComp.UIIndex].State.ToString().ToBold());
		tooltipNav += "\n";
		tooltipNav += "----\n";
		State state = gameStaticDB.States.States.Where(s => s.Type == gameDB.Captain.States[GUIComp.UIIndex].State).First();
		tooltipNav += GetFilledTooltip(tp_STATE_01, state.Description);

		GUIComp.SetTooltipText(tooltipNav);
	}

	/// <summary>
	/// Sets the crew slot icon and fills the sibling TooltipCrewComponent with the hired member's
	/// nation, class, name, level, HP, morale and compartment bonuses.
	/// </summary>
	private void UpdateCrewSkill(NavReportSpriteGUIComponent guiComp)
	{
		CrewMember member = gameDB.GetHiredMember(guiComp.UIIndex);
		TooltipCrewComponent tC = guiComp.GetComponent<TooltipCrewComponent>();
		
		if(member != null)
		{
			// A member with no active skill branch shows class icon 1; any other member shows the
			// small branch icon indexed by the SkillType value.
			if (member.ActiveBranch == SkillsDB.SkillType.NoSkill)
			{
				CrewClassDB cDB = gameStaticDB.GetClassFromType(member.Class);
				guiComp.Change(cDB.Icons[1]);
			}
			else
			{
				guiComp.Change(Singleton<SkillsGUISingleton>.Instance.SmallUnselectedBranchIcons[(int)member.ActiveBranch]);
			}

			var nationIcon = Singleton<CrewGUISingleton>.Instance.NationIcons.First(n => n.Nation == member.Nationality);
			tC.Nationality = nationIcon.IconInactive;
			var classIcon = Singleton<CrewGUISingleton>.Instance.ClassIcons.First(n => n.Class == member.Class);
			tC.Class = classIcon.TooltipImage;
			tC.Name = member.Name;

			int level = Singleton<DBUtils>.Instance.GetCrewMemberLevel(member);
			tC.Level = level.ToString();

			int memberHP = Mathf.RoundToInt(member.HP);
			int memberHPMax = Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetMemberMaxHealth(member));
			tC.HP = GetFilledTooltip(tp_MEMBER_02, memberHP.ToString(), memberHPMax.ToString());

			int morale = Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetMemberMorale(member));
			tC.Morale = GetFilledTooltip(tp_MEMBER_03, Utils.GetSignedNumber(morale));

			// Parallel arrays with one entry per compartment tied to the member's class. Men are
			// null, levels are empty and bonus backs are inactive; only the bonus text, filled
			// from the member's level, varies.
			List<Sprite> compartments = new List<Sprite>();
			List<Sprite> compartmentMen = new List<Sprite>();
			List<string> compartmentMenLevels = new List<string>();
			List<Sprite> bonusBacks = new List<Sprite>();
			List<string> bonusDescriptions = new List<string>();

			List<ShipsDB.ShipCompartmentType> classCompartments = Singleton<DBUtils>.Instance.GetCompartmentsRelatedToClass(member.Class);
			for (int i = 0; i < classCompartments.Count; i++)
			{
				compartments.Add(Singleton<ShipGUISingleton>.Instance.UnselectedCompartmentSprite[(int)classCompartments[i]]);
				string bonusText = Singleton<DBUtils>.Instance.GetCompartmentManBonusText(classCompartments[i], level);
				string tooltipComp = GetFilledTooltip(Singleton<CrewGUISingleton>.Instance.CompartmentElements.First(c => c.Compartment == classCompartments[i]).Tooltip, bonusText);
				compartmentMen.Add(null);
				compartmentMenLevels.Add(string.Empty);
				bonusBacks.Add(Singleton<CrewGUISingleton>.Instance.TooltipBonusBackInactive);
				bonusDescriptions.Add(tooltipComp);
			}

			tC.Compartments = compartments.ToArray();
			tC.CompartmentMen = compartmentMen.ToArray();
			tC.CompartmentMenLevels = compartmentMenLevels.ToArray();
			tC.BonusBacks = bonusBacks.ToArray();
			tC.BonusDescriptions = bonusDescriptions.ToArray();
		}
		else
		{
			// For an empty slot only the icon and the name are cleared; the other tooltip fields
			// keep whatever was last written.
			guiComp.Change(null);
			tC.Name = string.Empty;
		}
	}

	private void UpdateCrewName(NavReportTextGUIComponent guiComp)
	{
		CrewMember member = gameDB.GetHiredMember(guiComp.UIIndex);

		if(member != null)
		{
			guiComp.Change(member.Name);
		}
		else
		{
			guiComp.Change(string.Empty);
		}
	}
	
	private void UpdateCrewLevel(NavReportTextGUIComponent guiComp)
	{
		CrewMember member = gameDB.GetHiredMember(guiComp.UIIndex);
		
		if(member != null)
		{
			int level = Singleton<DBUtils>.Instance.GetCrewMemberLevel(member);

			// A computed level of 0 shows an empty label, the same as an empty slot.
			if(level == 0)
			{
				guiComp.Change(string.Empty);
			}
			else
			{
				guiComp.Change(level.ToString());
			}
		}
		else
		{
			guiComp.Change(string.Empty);
		}
	}

	private void UpdateCrewLevelBack(NavReportSpriteGUIComponent guiComp)
	{
		CrewMember member = gameDB.GetHiredMember(guiComp.UIIndex);
		// The backdrop is shown or hidden by activating its GameObject; its sprite is not swapped.
		guiComp.gameObject.SetActive(member != null);
	}

	/// <summary>
	/// Same fill ratio as the captain bar. An empty slot hides the bar, and a later SetHealth
	/// switches it back on.
	/// </summary>
	private void UpdateCrewHealthBar(NavReportHealthBarGUIComponent guiComp)
	{
		CrewMember member = gameDB.GetHiredMember(guiComp.UIIndex);
		if(member != null)
		{
			float hp = member.HP;
			float hpMax = Singleton<DBUtils>.Instance.GetMemberMaxHealth(member);
			guiComp.SetHealth(hp / hpMax, 1f);
		}
		else
		{
			guiComp.Deactivate();
		}
	}

	/// <summary>
	/// Cargo amounts are rounded to whole numbers, while the income fields below print their values
	/// with a trailing "$".
	/// </summary>
	private void UpdateBlubberAmount(NavReportTextGUIComponent guiComp)
	{
		string blubber = Mathf.RoundToInt(gameDB.Ship.Blubber).ToString();
		guiComp.Change(blubber);
		guiComp.SetTooltipText(GetTooltip(tp_BLUBBERAMOUNT_00));
	}

	private void UpdateBlubberCash(NavReportTextGUIComponent guiComp)
	{
		guiComp.Change(Singleton<DBUtils>.Instance.GetIncomeFromBlubber().ToString() + "$");
		guiComp.SetTooltipText(GetTooltip(tp_BLUBBERCASH_00));
	}

	private void UpdateOilAmount(NavReportTextGUIComponent guiComp)
	{
		string oil = Mathf.RoundToInt(gameDB.Ship.Oil).ToString();
		guiComp.Change(oil);
		guiComp.SetTooltipText(GetTooltip(tp_OILAMOUNT_00));
	}

	private void UpdateOilCash(NavReportTextGUIComponent guiComp)
	{
		guiComp.Change(Singleton<DBUtils>.Instance.GetIncomeFromOil().ToString() + "$");
		guiComp.SetTooltipText(GetTooltip(tp_OILCASH_00));
	}

	private void UpdateTotalIncome(NavReportTextGUIComponent guiComp)
	{
		guiComp.Change(Singleton<DBUtils>.Instance.GetTotalIncome().ToString() + "$");
		guiComp.SetTooltipText(GetTooltip(tp_TOTALCASH_00));
	}
	
	private void UpdateCaptainLay(NavReportTextGUIComponent guiComp)
	{
		guiComp.Change(Singleton<DBUtils>.Instance.GetCaptainLayIncome().ToString() + "$");
		guiComp.SetTooltipText(GetTooltip(tp_CAPTAINCASH_00));
	}

	private void UpdateCrewLay(NavReportTextGUIComponent guiComp)
	{
		guiComp.Change(Singleton<DBUtils>.Instance.GetCrewLayIncome().ToString() + "$");
		guiComp.SetTooltipText(GetTooltip(tp_CREWCASH_00));
	}

	/// <summary>
	/// News maps by position: slot UIIndex shows NewsList[UIIndex], and slots beyond the list are
	/// cleared.
	/// </summary>
	private void UpdateNewsText(NavReportTextGUIComponent guiComp)
	{
		if(guiComp.UIIndex < NewsList.Count)
		{
			guiComp.Change(NewsList[guiComp.UIIndex].Text);
		}
		else
		{
			guiComp.Change(string.Empty);
		}
	}

	/// <summary>
	/// The item's HighPriority flag picks the background; null hides it for empty slots.
	/// </summary>
	private void UpdateNewsBackImage(NavReportSpriteGUIComponent guiComp)
	{
		if(guiComp.UIIndex < NewsList.Count)
		{
			if(NewsList[guiComp.UIIndex].HighPriority)
			{
				guiComp.Change(Singleton<NavReportGUISingleton>.Instance.HighPriorityNewsBackground);
			}
			else
			{
				guiComp.Change(Singleton<NavReportGUISingleton>.Instance.LowPriorityNewsBackground);
			}
		}
		else
		{
			guiComp.Change(null);
		}
	}

	private void UpdateCrewNewsText(NavReportTextGUIComponent guiComp)
	{
		// Crew news is matched by MemberIndex against the slot's UIIndex rather than by position;
		// when a member has several items only the first is shown.
		List<NavReportCrewNewsItem> items = CrewNewsList.Where(n => n.MemberIndex == guiComp.UIIndex).ToList();
		if(items.Count == 0)
		{
			guiComp.Change(string.Empty);
			return;
		}
		else
		{
			guiComp.Change(items.First().Text);
		}
	}

	private void UpdateCrewNewsBackImage(NavReportSpriteGUIComponent guiComp)
	{
		// Uses the same first matching item as UpdateCrewNewsText, so the text and background stay
		// paired; Positive picks the background.
		List<NavReportCrewNewsItem> items = CrewNewsList.Where(n => n.MemberIndex == guiComp.UIIndex).ToList();
		if(items.Count == 0)
		{
			guiComp.Change(null);
			return;
		}
		else
		{
			if(items.First().Positive)
			{
				guiComp.Change(Singleton<NavReportGUISingleton>.Instance.CrewPositiveNewsBackground);
			}
			else
			{
				guiComp.Change(Singleton<NavReportGUISingleton>.Instance.CrewNegativeNewsBackground);
			}
		}
	}

	private void UpdateCloseBackImage(NavReportSpriteGUIComponent guiComp)
	{
		guiComp.Change(closeHighlight ? Singleton<NavReportGUISingleton>.Instance.CloseActiveBackground : Singleton<NavReportGUISingleton>.Instance.CloseInactiveBackground);
		guiComp.SetTooltipText(GetTooltip(tp_CLOSENAVREPORT_00));
	}

	private void UpdateCloseText(NavReportTextGUIComponent guiComp)
	{
		guiComp.ChangeColor(closeHighlight ? Singleton<NavReportGUISingleton>.Instance.CloseActiveColor : Singleton<NavReportGUISingleton>.Instance.CloseInactiveColor); 
	}

	private void UpdateHelp(NavReportSpriteGUIComponent guiComp)
	{
		guiComp.Change(helpHighlight ? Singleton<TutorialPopupGUISingleton>.Instance.HelpHighlight : Singleton<TutorialPopupGUISingleton>.Instance.HelpIdle);
	}

	/// <summary>
	/// Hover handlers set a flag, dirty the affected components and return true to mark the hover
	/// as handled. LateUpdate resets the flag, so a highlight lasts only while hover calls keep
	/// arriving.
	/// </summary>
	private bool OnCloseHover()
	{
		closeHighlight = true;
		SetComponentsDirty((int) NavReportGUIType.CloseSprite);
		SetComponentsDirty((int) NavReportGUIType.CloseText);
		
		return true;
	}

	private bool OnHelpHover()
	{
		helpHighlight = true;
		SetComponentsDirty((int) NavReportGUIType.HelpSprite);
		
		return true;
	}

	/// <summary>
	/// Only a button that can scroll is highlighted; a disabled one returns false and keeps its
	/// inactive sprite.
	/// </summary>
	private bool OnTraitScrollHover(NavReportButtonGUIComponent guiComp)
	{
		if(IsScrollEnabled(guiComp.UIIndex))
		{
			traitScrollHighlight = guiComp.UIIndex;
			SetComponentsDirty((int)NavReportGUIType.TraitScrollIcon);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Entry point for button components. Any type other than close, help and trait scroll returns
	/// false.
	/// </summary>
	public bool OnHover(NavReportButtonGUIComponent guiComp)
	{
		switch(guiComp.GUIType)
		{
		case NavReportGUIType.CloseButton:
			return OnCloseHover();
			
		case NavReportGUIType.HelpButton:
			return OnHelpHover();

		case NavReportGUIType.TraitScrollButton:
			return OnTraitScrollHover(guiComp);

		default:
			return false;
		}
	}

	private bool OnCloseClick() 
	{
		// Hides the report first, then applies the harbor effects in a fixed order.
		HideGUI();

		Singleton<DBUtils>.Instance.CheckResearchingUpgradesToInstall();
		notificationsHandler.RemoveLeavingMembersFromCrew();

		// Barrel counts are read before SellOilBlubberAtHarbor runs, so OnBarrelsSold gets the
		// counts as they stood before the sale.
		int oilBarrelsUsed = gameDB.Ship.GetBarrelsUsed(ShipDB.ResourceType.Oil);
		int blubberBarrelsUsed = gameDB.Ship.GetBarrelsUsed(ShipDB.ResourceType.Blubber);
		Singleton<DBUtils>.Instance.SellOilBlubberAtHarbor();
		oilPriceManager.OnBarrelsSold(oilBarrelsUsed, blubberBarrelsUsed, gameDB.CurrentCity);
		Singleton<DBUtils>.Instance.UpdateAllCurrentLays();
		// Fired last, after all of the state changes above.
		harborEventManager.Fire(HarborEventManager.HarborGUIType.DEF_CLOSE_NAV_REPORT);
		
		return true;
	}

	private bool OnHelpClick()
	{
		// Opens page 0 of the navigation report tutorial and dirties the help icon.
		tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.NavigationReport, 0);
		SetComponentsDirty((int) NavReportGUIType.HelpSprite);

		return true;
	}

	/// <summary>
	/// Checks the clamp again before committing the move. Every trait slot and both scroll icons
	/// change, so all components are dirtied; at offset 1 the back button moves to offset 0 and
	/// slot 0 shows the first trait.
	/// </summary>
	private bool OnTraitScrollClick(NavReportButtonGUIComponent guiComp)
	{
		if(IsScrollEnabled(guiComp.UIIndex))
		{
			int newScrollIndex = guiComp.UIIndex == 0
				? traitScrollIndex - 1
				: traitScrollIndex + 1;

			int clamped = Utils.ClampScrollOffset(newScrollIndex, gameDB.Captain.Traits.Count, TraitSlots);
			if(newScrollIndex == clamped)
			{
				traitScrollIndex = clamped;
				SetAllComponentsDirty();

				return true;
			}
		}

		return false;
	}

	public bool OnClick(NavReportButtonGUIComponent guiComp)
	{
		switch(guiComp.GUIType)
		{
		case NavReportGUIType.CloseButton:
			return OnCloseClick();
			
		case NavReportGUIType.HelpButton:
			return OnHelpClick();

		case NavReportGUIType.TraitScrollButton:
			return OnTraitScrollClick(guiComp);

		default:
			return false;
		}
	}

	/// <summary>
	/// Casts each component to the class its type expects, so a component of another class tagged
	/// with that type throws InvalidCastException. IDs without a case, such as the three button
	/// types, are ignored.
	/// </summary>
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		switch(comp.ID)
		{
		case (int)NavReportGUIType.CaptainPortrait:
			UpdateCaptainPortrait((NavReportSpriteGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.CaptainLevel:
			UpdateCaptainLevel((NavReportTextGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.CaptainName:
			UpdateCaptainName((NavReportTextGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.CaptainHealthBar:
			UpdateCaptainHealthBar((NavReportHealthBarGUIComponent)comp.component);
			break;
			
		case (int)NavReportGUIType.CaptainTrait:
			UpdateCaptainTrait((NavReportSpriteGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.CaptainModifier:
			UpdateCaptainState((NavReportSpriteGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.CrewSkillIcon:
			UpdateCrewSkill((NavReportSpriteGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.CrewLevel:
			UpdateCrewLevel((NavReportTextGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.CrewLevelBack:
			UpdateCrewLevelBack((NavReportSpriteGUIComponent)comp.component);
			break;
					
		case (int)NavReportGUIType.CrewName:
			UpdateCrewName((NavReportTextGUIComponent)comp.component);
			break;
					
		case (int)NavReportGUIType.CrewHealthBar:
			UpdateCrewHealthBar((NavReportHealthBarGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.BlubberAmount:
			UpdateBlubberAmount((NavReportTextGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.BlubberCash:
			UpdateBlubberCash((NavReportTextGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.OilAmount:
			UpdateOilAmount((NavReportTextGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.OilCash:
			UpdateOilCash((NavReportTextGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.TotalCash:
			UpdateTotalIncome((NavReportTextGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.CaptainLay:
			UpdateCaptainLay((NavReportTextGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.CrewLay:
			UpdateCrewLay((NavReportTextGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.NewsText:
			UpdateNewsText((NavReportTextGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.NewsPriorityImage:
			UpdateNewsBackImage((NavReportSpriteGUIComponent) comp.component);
			break;

		case (int) NavReportGUIType.CrewNewsText:
			UpdateCrewNewsText((NavReportTextGUIComponent)comp.component);
			break;

		case (int)NavReportGUIType.CrewNewsPriorityImage:
			UpdateCrewNewsBackImage((NavReportSpriteGUIComponent) comp.component);
			break;

		case (int)NavReportGUIType.CloseSprite:
			UpdateCloseBackImage((NavReportSpriteGUIComponent) comp.component);
			break;

		case (int)NavReportGUIType.CloseText:
			UpdateCloseText((NavReportTextGUIComponent) comp.component);
			break;

		case (int)NavReportGUIType.HelpSprite:
			UpdateHelp((NavReportSpriteGUIComponent) comp.component);
			break;

		case (int)NavReportGUIType.TraitScrollIcon:
			UpdateTraitScrollIcon((NavReportSpriteGUIComponent) comp.component);
			break;
		}
	}
	
	protected override void UpdateAllGUIComponents()
	{
		
	}
	
	private void InitNews()
	{
		// The handler's current lists replace those created in OnEnable.
		NewsList = notificationsHandler.GetNewsItems();
		CrewNewsList = notificationsHandler.GetCrewNewsItems();
	}

	/// <summary>
	/// Runs on every ShowGUI: reloads news, clears the scroll highlight and dirties everything.
	/// traitScrollIndex is not reset, so the trait window keeps its last position between openings.
	/// </summary>
	protected override void Init()
	{
		InitNews();

		traitScrollHighlight = -1;

		SetAllComponentsDirty();
	}

	/// <summary>
	/// Clears each hover flag once per frame and dirties the matching components, so highlights
	/// revert when hovering stops; a hover in a later frame sets them again.
	/// </summary>
	private void LateUpdate()
	{
		if (closeHighlight)
		{
			closeHighlight = false;
			SetComponentsDirty((int)NavReportGUIType.CloseSprite);
			SetComponentsDirty((int)NavReportGUIType.CloseText);
		}

		if (helpHighlight)
		{
			helpHighlight = false;
			SetComponentsDirty((int)NavReportGUIType.HelpSprite);
		}

		if (traitScrollHighlight != -1)
		{
			traitScrollHighlight = -1;
			SetComponentsDirty((int)NavReportGUIType.TraitScrollIcon);
		}
	}
}
