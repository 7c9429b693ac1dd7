/*
 * Runs the screen shown after a fight. It lays out outcome boxes beside the captain and each hired
 * crew member and shows their health. It also lets the player shift barrels either way between the
 * ship and a loot pool built from dead sea creatures and resource outcomes. ShowGUI calls Init,
 * which rebuilds the boxes, recomputes the pool and its movable flags, zeroes the per-resource
 * moved counters and marks every component dirty. The base class then calls UpdateGUIComponent for
 * dirty components, while the click, hold and hover handlers change the counters or the
 * highlighted object and mark components dirty again. The ship's stored cargo is only changed on
 * the close path, through ApplyResourceChanges.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// NewCombat chooses which set of combat sources Init, InitBoxes and the close path read. The
/// captain and crew health, portrait and tooltip updates read CombatManager2 in either case.
/// </summary>
public class PostCombatGUIManager : GUIManager
{
	/// <summary>
	/// UpdateGUIComponent casts each value to int and matches it against TaggedGUIComponent.ID, and
	/// the click and hover handlers compare it with the button's GUIType. Inserting or reordering
	/// values changes the integers being matched.
	/// </summary>
	public enum PostCombatGUIType
	{
		CaptainName,
		CaptainPortrait,
		CaptainLevel,
		CaptainHealth,
		CaptainSkill,
		CrewSkillIcon,
		CrewLevel,
		CrewLevelBack,
		CrewName,
		CrewHealth,
		ResourceYours,
		ResourceEnemy,
		MoveResourceToYours,
		MoveResourceToEnemy,
		Hold,
		CloseButton,
		CloseBack,
		CloseText,
		MoveResourceToYoursOverlay,
		CloseOverlay,
		Help,
		ResourceIcon,
		YourResourceDuration,
		TakeLeaveText
	}

	public GameObject MainGUIObject;
	
	/// <summary>
	/// InstantiateBox takes the first entry whose Outcome or Outcome_old equals the requested
	/// outcome, so a later entry with the same outcome is never used.
	/// </summary>
	public List<BoxPrefab> BoxPrefabs;
	/// <summary>
	/// Indexed by the hired-member index from gameDB.GetHiredMemberIndexFromID, so entry i holds
	/// the boxes of hired member i.
	/// </summary>
	public List<GameObject> CrewBoxStartPositions;
	/// <summary>
	/// One parent per line of captain boxes; GetBoxParentObject puts boxes past the last line on
	/// the last entry.
	/// </summary>
	public List<GameObject> CaptainBoxStartPositions;

	/// <summary>
	/// Scanned in order by GetNumberOfResourceToBeMoved; the first range [MinTime, MaxTime) that
	/// holds the click-hold duration gives the barrels moved per call.
	/// </summary>
	public List<BuySellVelocity> BarrelVelocities;
	
	/// <summary>
	/// Used as an integer divisor in GetBoxParentObject, so it must be above zero.
	/// </summary>
	public int CaptainBoxesPerLine;
	/// <summary>
	/// Horizontal gap added between the right edge of the rightmost box and the left edge of the
	/// next one in InitBoxes.
	/// </summary>
	public float OffsetBetweenBoxes;
	
	public CombatUtils CombatUtils;
	public CombatState CombatState;
	public NavigationCombatManager NavCombatManager;
	public GenericPopupGUIManager PopupManager;

	public bool NewCombat;
	public NewCombatUtils CombatUtils2;
	public NewCombatSpecs CombatSpecs2;
	public NewCombatManager CombatManager2;

	private SimulationEventManager simEventManager;
	private TutorialPopupManager tutorialPopupManager;
	
	/// <summary>
	/// Net barrels moved into the ship this session, per resource. Moving to the enemy decrements
	/// them, so a negative value means the ship has given that many barrels away. Init zeroes them,
	/// and ApplyResourceChanges commits them on close.
	/// </summary>
	private int blubberBarrelsGot = 0;
	private int foodBarrelsGot = 0;
	private int waterBarrelsGot = 0;
	private int oilBarrelsGot = 0;
	private int grogBarrelsGot = 0;
	private int woodBarrelsGot = 0;
	
	/// <summary>
	/// Loot pool totals per resource, rebuilt by Init. The barrels still in the pool equal the
	/// total minus the matching counter above.
	/// </summary>
	private int blubberWhale = 0;
	private int foodWhale = 0;
	private int waterWhale = 0;
	private int oilWhale = 0;
	private int grogWhale = 0;
	private int woodWhale = 0;
	
	/// <summary>
	/// False when the last resource outcome for that type had AILooted false. A false flag blocks
	/// moves in both directions and switches the take/leave labels and the close check.
	/// </summary>
	private bool blubberMovable;
	private bool foodMovable;
	private bool waterMovable;
	private bool oilMovable;
	private bool grogMovable;
	private bool woodMovable;

	/// <summary>
	/// When true, CanMoveBarrelToEnemy refuses every move, so the ship cannot give barrels away.
	/// </summary>
	public bool BlockUnload;
	/// <summary>
	/// Shows the blinking overlays over the move-to-ship buttons that still allow a move.
	/// </summary>
	public bool BlinkLoad;
	/// <summary>
	/// Shows the blinking overlay over the close button unless that button is highlighted.
	/// </summary>
	public bool BlinkClose;
	/// <summary>
	/// When true, OnCloseClick ignores clicks and the close background and text never take their
	/// selected look.
	/// </summary>
	public bool BlockClose;

	/// <summary>
	/// The button under the pointer, set by the hover handlers and cleared by OnHoverNothing. The
	/// update methods compare against it to pick selected or unselected sprites.
	/// </summary>
	private GameObject HighlightObject;
	
	/// <summary>
	/// Hash codes of tooltip key strings, passed as keys to GetTooltip and GetFilledTooltip.
	/// </summary>
	private int tp_CAPTAIN_00 = "CAPTAIN_00".GetHashCode();
	private int tp_CAPTAIN_01 = "CAPTAIN_01".GetHashCode();
	private int tp_CAPTAIN_02 = "CAPTAIN_02".GetHashCode();
	private int tp_CAPTAIN_03 = "CAPTAIN_03".GetHashCode();
	private int tp_SKILL_00 = "SKILL_00".GetHashCode();
	
	private int tp_MEMBER_02 = "MEMBER_02".GetHashCode();
	private int tp_MEMBER_03 = "MEMBER_03".GetHashCode();
	
	private int tp_POSTCOMBAT_00 = "POSTCOMBAT_00".GetHashCode();
	private int tp_POSTCOMBAT_01 = "POSTCOMBAT_01".GetHashCode();
	private int tp_POSTCOMBAT_02 = "POSTCOMBAT_02".GetHashCode();
	private int tp_POSTCOMBAT_03 = "POSTCOMBAT_03".GetHashCode();
	private int tp_POSTCOMBAT_04 = "POSTCOMBAT_04".GetHashCode();
	private int tp_POSTCOMBAT_05 = "POSTCOMBAT_05".GetHashCode();
	private int tp_POSTCOMBAT_06 = "POSTCOMBAT_06".GetHashCode();
	private int tp_POSTCOMBAT_07 = "POSTCOMBAT_07".GetHashCode();
	private int tp_POSTCOMBAT_08 = "POSTCOMBAT_08".GetHashCode();
	private int tp_POSTCOMBAT_09 = "POSTCOMBAT_09".GetHashCode();
	private int tp_POSTCOMBAT_10 = "POSTCOMBAT_10".GetHashCode();
	private int tp_POSTCOMBAT_11 = "POSTCOMBAT_11".GetHashCode();
	
	private int tp_RESOURCES_00 = "RESOURCES_00".GetHashCode();
	private int tp_RESOURCES_01 = "RESOURCES_01".GetHashCode();

	private int tp_HELP_00 = "HELP_00".GetHashCode();
	private int tp_HELP_01 = "HELP_01".GetHashCode();
	
	/// <summary>
	/// Pool total minus the net barrels taken. For example, a pool of 8 food with 3 taken gives 5,
	/// and with 2 given away it gives 10.
	/// </summary>
	public int GetWhaleCurrentBarrels(ShipDB.ResourceType resource)
	{
		int count = GetWhaleResource(resource);
		
		count -= GetResourceBarrelsGot(resource);
		
		return count;
	}
	
	/// <summary>
	/// Any resource type outside the six handled here counts as 0 moved.
	/// </summary>
	private int GetResourceBarrelsGot(ShipDB.ResourceType resource)
	{
		switch (resource)
		{
			case ShipDB.ResourceType.Food:
				return foodBarrelsGot;
			case ShipDB.ResourceType.Grog:
				return grogBarrelsGot;
			case ShipDB.ResourceType.Water:
				return waterBarrelsGot;
			case ShipDB.ResourceType.Wood:
				return woodBarrelsGot;
			case ShipDB.ResourceType.Blubber:
				return blubberBarrelsGot;
			case ShipDB.ResourceType.Oil:
				return oilBarrelsGot;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Performs no bounds check itself and may drive the counter below zero; the click handler
	/// calls CanMoveBarrelToEnemy before each call.
	/// </summary>
	private void MoveBarrelToEnemy(ShipDB.ResourceType resource)
	{
		switch (resource)
		{
			case ShipDB.ResourceType.Food:
				foodBarrelsGot--;
				break;
			case ShipDB.ResourceType.Grog:
				grogBarrelsGot--;
				break;
			case ShipDB.ResourceType.Water:
				waterBarrelsGot--;
				break;
			case ShipDB.ResourceType.Wood:
				woodBarrelsGot--;
				break;
			case ShipDB.ResourceType.Blubber:
				blubberBarrelsGot--;
				break;
			case ShipDB.ResourceType.Oil:
				oilBarrelsGot--;
				break;
		}
	}
	
	/// <summary>
	/// Performs no bounds check itself; the click handler calls CanMoveBarrelToShip before each
	/// call, which enforces pool size and cargo space.
	/// </summary>
	private void MoveBarrelToShip(ShipDB.ResourceType resource)
	{
		switch (resource)
		{
			case ShipDB.ResourceType.Food:
				foodBarrelsGot++;
				break;
			case ShipDB.ResourceType.Grog:
				grogBarrelsGot++;
				break;
			case ShipDB.ResourceType.Water:
				waterBarrelsGot++;
				break;
			case ShipDB.ResourceType.Wood:
				woodBarrelsGot++;
				break;
			case ShipDB.ResourceType.Blubber:
				blubberBarrelsGot++;
				break;
			case ShipDB.ResourceType.Oil:
				oilBarrelsGot++;
				break;
		}
	}
	
	/// <summary>
	/// Any resource type outside the six handled here has an empty pool.
	/// </summary>
	private int GetWhaleResource(ShipDB.ResourceType resource)
	{
		switch (resource)
		{
			case ShipDB.ResourceType.Food:
				return foodWhale;
			case ShipDB.ResourceType.Blubber:
				return blubberWhale;
			case ShipDB.ResourceType.Water:
				return waterWhale;
			case ShipDB.ResourceType.Grog:
				return grogWhale;
			case ShipDB.ResourceType.Wood:
				return woodWhale;
			case ShipDB.ResourceType.Oil:
				return oilWhale;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Any resource type outside the six handled here is treated as not movable.
	/// </summary>
	private bool IsResourceMovable(ShipDB.ResourceType resource)
	{
		switch (resource)
		{
			case ShipDB.ResourceType.Food:
				return foodMovable;
			case ShipDB.ResourceType.Blubber:
				return blubberMovable;
			case ShipDB.ResourceType.Water:
				return waterMovable;
			case ShipDB.ResourceType.Grog:
				return grogMovable;
			case ShipDB.ResourceType.Wood:
				return woodMovable;
			case ShipDB.ResourceType.Oil:
				return oilMovable;
		}
		
		return false;
	}
	
	/// <summary>
	/// True as soon as one of the six flags is false.
	/// </summary>
	private bool IsAnyResourceNotMovable()
	{
		return !foodMovable || !blubberMovable || !waterMovable || !grogMovable || !woodMovable || !oilMovable;
	}
	
	/// <summary>
	/// Barrels the ship would carry if the screen closed now. This is the stored barrel count plus
	/// the net moved counters, so barrels given away lower it.
	/// </summary>
	private int GetSessionCargo()
	{
		var count = gameDB.Ship.GetResourceBarrels();
		
		count += blubberBarrelsGot + foodBarrelsGot + waterBarrelsGot + oilBarrelsGot + grogBarrelsGot + woodBarrelsGot;
		
		return count;
	}
	
	/// <summary>
	/// Decides whether closing should first show the loot-not-taken popup. It never does when any
	/// resource is locked. Otherwise it needs both free cargo space and at least one resource with
	/// fewer barrels taken than its pool total.
	/// </summary>
	private bool IsThereLeftOverLoot()
	{
		if (IsAnyResourceNotMovable())
		{
			return false;
		}
		
		int cargoSpace = Singleton<DBUtils>.Instance.GetShipCargoSpace();
		
		return GetSessionCargo() < cargoSpace &&
			( blubberBarrelsGot < blubberWhale ||
			 foodBarrelsGot < foodWhale  ||
			 grogBarrelsGot < grogWhale  ||
			 waterBarrelsGot < waterWhale ||
			 woodBarrelsGot < woodWhale  ||
			 oilBarrelsGot < oilWhale );
	}
	
	/// <summary>
	/// Clones the prefab of the first entry matching the outcome; returns null when no entry
	/// matches.
	/// </summary>
	private GameObject InstantiateBox(CombatActorOutcome.OutcomeType outcome)
	{
		foreach (var box in BoxPrefabs)
		{
			if (box.Outcome == outcome)
			{
				var clone = (Transform)Instantiate(box.Prefab);
				return clone.gameObject;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Same lookup as the overload above, but matches against Outcome_old for the older outcome
	/// type.
	/// </summary>
	private GameObject InstantiateBox(CombatEntityOutcome.OutcomeType outcome)
	{
		foreach (var box in BoxPrefabs)
		{
			if (box.Outcome_old == outcome)
			{
				var clone = (Transform)Instantiate(box.Prefab);
				return clone.gameObject;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The captain uses IDRef -1 and spreads its boxes over lines; every other actor maps to the
	/// start position of its hired-member slot.
	/// </summary>
	private GameObject GetBoxParentObject(CombatActor actor, int boxIndex)
	{
		if (actor.IDRef == -1)
		{
			var toUtilize = Mathf.Min(boxIndex / CaptainBoxesPerLine, CaptainBoxStartPositions.Count - 1);
			return CaptainBoxStartPositions[toUtilize];
		}
		else
		{
			var memberIndex = gameDB.GetHiredMemberIndexFromID(actor.IDRef);
			return CrewBoxStartPositions[memberIndex];
		}
	}
	
	/// <summary>
	/// Returns null when the actor is not a hired member, and InitBoxes then skips its box.
	/// </summary>
	private GameObject GetBoxParentObject(NewCombatActor actor, int boxIndex)
	{
		if (actor.IDRef == -1)
		{
			var toUtilize = Mathf.Min(boxIndex / CaptainBoxesPerLine, CaptainBoxStartPositions.Count - 1);
			return CaptainBoxStartPositions[toUtilize];
		}
		else
		{
			var memberIndex = gameDB.GetHiredMemberIndexFromID(actor.IDRef);
			
			if (memberIndex == -1)
			{
				return null;
			}
			else
			{
				return CrewBoxStartPositions[memberIndex];
			}
		}
	}
	
	/// <summary>
	/// Activates the root before Init so the box and component setup runs on an active hierarchy.
	/// It also pauses the simulation while the screen is up.
	/// </summary>
	public override void ShowGUI()
	{
		MainGUIObject.SetActive(true);
		
		Init();
		
		base.ShowGUI();
		
		if (simEventManager == null)
		{
			simEventManager = FindObjectOfType<SimulationEventManager>();
		}
		
		// Runs on every show; nothing in this class resumes the simulation.
		simEventManager.SetPause(true);
		
		if (tutorialPopupManager == null)
		{
			tutorialPopupManager = FindObjectOfType<TutorialPopupManager>();
		}
	}
	
	public override void HideGUI()
	{
		MainGUIObject.SetActive(false);
		
		base.HideGUI();
	}
	
	/// <summary>
	/// Reflects activeInHierarchy, so it is also false when a parent of MainGUIObject is inactive.
	/// </summary>
	public bool IsShown()
	{
		return MainGUIObject.activeInHierarchy;
	}
	
	private void UpdateCaptainPortrait(PostCombatSpriteGUIComponent guiComp)
	{
		guiComp.Change(Singleton<DBUtils>.Instance.GetCombatCaptainPortrait());
		
		var tooltip = string.Empty;
		
		tooltip += GetFilledTooltip(tp_CAPTAIN_00, new string[] { gameDB.Captain.Name });
		tooltip += "\n";
		tooltip += GetFilledTooltip(tp_CAPTAIN_01, new string[] { Singleton<DBUtils>.Instance.GetCaptainAge().ToString() });
		tooltip += "\n";
		tooltip += GetFilledTooltip(tp_CAPTAIN_02, new string[] { Singleton<DBUtils>.Instance.GetCaptainLevel().ToString() });
		tooltip += "\n";
		
		// The captain's combat actor is the crew-member actor with IDRef -1. When none is found,
		// the stored captain HP is used.
		var actor = CombatManager2.Actors.FirstOrDefault(a => CombatUtils2.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.CrewMember) && a.IDRef == -1);
		var hp = Mathf.RoundToInt(actor != null ? actor.HP : gameDB.Captain.HP);
		var maxHP = Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetCaptainMaxHealth());
		
		tooltip += GetFilledTooltip(tp_CAPTAIN_03, new string[] { hp.ToString(), maxHP.ToString() });
		
		guiComp.SetTooltipText(tooltip);
	}

	private void UpdateCaptainName(PostCombatTextGUIComponent guiComp)
	{
		var name = gameDB.Captain.Name;
		
		guiComp.Change(name);
	}
	
	private void UpdateCaptainLevel(PostCombatTextGUIComponent guiComp)
	{
		var level = Singleton<DBUtils>.Instance.GetCaptainLevel();
		
		guiComp.Change(level.ToString());
	}
	
	private void UpdateCaptainHealthBar(PostCombatHealthGUIComponent guiComp)
	{
		var actor = CombatManager2.Actors.FirstOrDefault(a => CombatUtils2.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.CrewMember) && a.IDRef == -1);
		var hp = actor != null ? actor.HP : gameDB.Captain.HP;
		var maxHP = Singleton<DBUtils>.Instance.GetCaptainMaxHealth();
		
		// Fill is the fraction of max health, for example 30 of 120 HP gives 0.25.
		guiComp.SetHealth(hp / maxHP, 1.0f);
	}

	private void UpdateCaptainSkill(PostCombatSpriteGUIComponent guiComp)
	{
		// Slots beyond the captain's active skill count are cleared, so there can be more skill
		// slots than active skills.
		if (guiComp.UIIndex >= gameDB.Captain.ActiveSkills.Count)
		{
			guiComp.Change(null);
			guiComp.SetTooltipText(string.Empty);
		}
		else
		{
			var activeSkill = gameDB.Captain.ActiveSkills[guiComp.UIIndex];
			
			var skillIcon = Singleton<SkillsGUISingleton>.Instance.SmallUnselectedSkillLevelIcons[(int)activeSkill.Skill];
			guiComp.Change(skillIcon);
			
			var skillLevel = gameStaticDB.Skills.GetSkillLevel(activeSkill.Skill);
			
			guiComp.SetTooltipText(GetFilledTooltip(tp_SKILL_00, new string[] { skillLevel.Name.ToBold() }));
		}
	}
	
	private void UpdateCrewSkill(PostCombatSpriteGUIComponent guiComp)
	{
		var member = gameDB.GetHiredMember(guiComp.UIIndex);
		
		if (member != null)
		{
			// With no active branch, the class icon at index 1 is shown instead of a branch icon.
			if (member.ActiveBranch == SkillsDB.SkillType.NoSkill)
			{
				var classData = gameStaticDB.GetClassFromType(member.Class);
				guiComp.Change(classData.Icons[1]);
			}
			else
			{
				guiComp.Change(Singleton<SkillsGUISingleton>.Instance.SmallUnselectedBranchIcons[(int)member.ActiveBranch]);
			}
		}
		else
		{
			guiComp.Change(null);
		}
	}
	
	private void UpdateCrewName(PostCombatTextGUIComponent guiComp)
	{
		var member = gameDB.GetHiredMember(guiComp.UIIndex);
		
		if (member != null)
		{
			guiComp.Change(member.Name);
		}
		else
		{
			guiComp.Change(string.Empty);
		}
	}
	
	private void UpdateCrewLevel(PostCombatTextGUIComponent guiComp)
	{
		var member = gameDB.GetHiredMember(guiComp.UIIndex);
		
		if (member != null)
		{
			var level = Singleton<DBUtils>.Instance.GetCrewMemberLevel(member);
			
			// A level of 0 shows an empty label rather than "0".
			if (level == 0)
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
	
	private void UpdateCrewLevelBack(PostCombatSpriteGUIComponent guiComp)
	{
		var member = gameDB.GetHiredMember(guiComp.UIIndex);
		
		guiComp.gameObject.SetActive(member != null);
	}
	
	private void UpdateCrewHealthBar(PostCombatHealthGUIComponent guiComp)
	{
		var member = gameDB.GetHiredMember(guiComp.UIIndex);
		// The tooltip component is also written in the no-member branch, so every crew health bar
		// needs a TooltipCrewComponent.
		var tooltip = guiComp.GetComponent<TooltipCrewComponent>();
		
		if (member != null)
		{
			// The HP comes from the matching combat actor when it exists, otherwise from the
			// stored member, the same way as for the captain.
			var actor = CombatManager2.Actors.FirstOrDefault(a => CombatUtils2.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.CrewMember) && a.IDRef == member.ID);
			var hp = actor != null ? actor.HP : member.HP;
			var maxHP = Singleton<DBUtils>.Instance.GetMemberMaxHealth(member);
			
			guiComp.SetHealth(hp / maxHP, 1.0f);
			
			// + tooltip
			var nationality = Singleton<CrewGUISingleton>.Instance.NationIcons.First(n => n.Nation == member.Nationality);
			// The First lookups above throw if no icon entry matches the member's nationality or
			// class.
			tooltip.Nationality = nationality.IconInactive;
			
			var memberClass = Singleton<CrewGUISingleton>.Instance.ClassIcons.First(n => n.Class == member.Class);
			tooltip.Class = memberClass.TooltipImage;
			
			tooltip.Name = member.Name;
			
			var memberLevel = Singleton<DBUtils>.Instance.GetCrewMemberLevel(member);
			tooltip.Level = memberLevel.ToString();
			
			tooltip.HP = GetFilledTooltip(tp_MEMBER_02, new string[] { Mathf.RoundToInt(hp).ToString(), 
				Mathf.RoundToInt(maxHP).ToString() });
			
			var morale = Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetMemberMorale(member));
			tooltip.Morale = GetFilledTooltip(tp_MEMBER_03, new string[] { Utils.GetSignedNumber(morale) });
			
			var compartments = new List<Sprite>();
			var menIcons = new List<Sprite>();
			var menLevels = new List<string>();
			var backs = new List<Sprite>();
			var descriptions = new List<string>();
		
			// The tooltip has one row per compartment tied to the member's class. The row for the
			// compartment the member sits in gets the member icon, the level (blank at 0), the
			// active back and a bold bonus line.
			var classCompartments = Singleton<DBUtils>.Instance.GetCompartmentsRelatedToClass(member.Class);
			var memberSlot = ShipsDB.ShipCompartmentType.NoCompartment;
				
			Singleton<DBUtils>.Instance.GetCompartmentTheMemberIsIn(member.ID, ref memberSlot);	
				
			for (var j = 0; j < classCompartments.Count; j++)
			{
				var active = memberSlot == classCompartments[j];
				compartments.Add(Singleton<ShipGUISingleton>.Instance.UnselectedCompartmentSprite[(int)classCompartments[j]]);
				var bonusText = Singleton<DBUtils>.Instance.GetCompartmentManBonusText(classCompartments[j], memberLevel);
				var tempTooltip = 
					GetFilledTooltip(Singleton<CrewGUISingleton>.Instance.CompartmentElements.First(c => c.Compartment == 
							classCompartments[j]).Tooltip, new string[] { bonusText });
				
				if (active)
				{
					menIcons.Add(Singleton<ShipGUISingleton>.Instance.MemberInSlotClassSprites[(int)member.Class]);
					if (memberLevel > 0)
					{
						menLevels.Add(memberLevel.ToString());
					}
					else
					{
						menLevels.Add(string.Empty);
					}
					
					backs.Add(Singleton<CrewGUISingleton>.Instance.TooltipBonusBackActive);
					descriptions.Add(tempTooltip.ToBold());
				}
				else
				{
					menIcons.Add(null);
					menLevels.Add(string.Empty);
					backs.Add(Singleton<CrewGUISingleton>.Instance.TooltipBonusBackInactive);
					descriptions.Add(tempTooltip);
				}
			}
			
			tooltip.Compartments = compartments.ToArray();
			tooltip.CompartmentMen = menIcons.ToArray();
			tooltip.CompartmentMenLevels = menLevels.ToArray();
			tooltip.BonusBacks = backs.ToArray();
			tooltip.BonusDescriptions = descriptions.ToArray();
		}
		else
		{
			guiComp.Deactivate();
			tooltip.Name = string.Empty;
		}
	}
	
	/// <summary>
	/// Shows the ship's stock rounded up plus the net barrels moved; for example, 4.2 water with 2
	/// taken shows 7.
	/// </summary>
	private void UpdateYourResource(PostCombatTextGUIComponent guiComp)
	{
		var resType = (ShipDB.ResourceType)guiComp.UIIndex;
		int res = Mathf.CeilToInt(gameDB.Ship.GetResource(resType));
		
		res += GetResourceBarrelsGot((ShipDB.ResourceType)guiComp.UIIndex);
		
		guiComp.Change(res.ToString());
		guiComp.SetTooltipText(GetFilledTooltip(tp_POSTCOMBAT_00, new string[] { resType.ToString().ToBold() }));
	}
	
	/// <summary>
	/// Uses the unrounded stock plus net moved barrels. Vital resources show days left at the
	/// current consumption, and others show an average value.
	/// </summary>
	private void UpdateYourResourceDuration(PostCombatTextGUIComponent guiComp)
	{
		var resType = (ShipDB.ResourceType)guiComp.UIIndex;
		float resources = gameDB.Ship.GetResource(resType);
		resources += GetResourceBarrelsGot(resType);
		
		if (ShipDB.IsVitalResource(resType))
		{
			var averageQuantity = Singleton<DBUtils>.Instance.GetResourceConsumedPerDay((ShipDB.ResourceType)guiComp.UIIndex, false);
			var quantity = Mathf.Max(resources, 0f);
			quantity = Mathf.Max(quantity, 0f);
			
			// Near-zero consumption would make the division meaningless, so an infinite-days text
			// is shown.
			if (averageQuantity < Mathf.Epsilon)
			{
				guiComp.Change(Singleton<PostCombatGUISingleton>.Instance.ResourceInfiniteDaysLeft);
			}
			else
			{
				// This rounds up for fractional results. With 10 units at 3 per day, 3.33 plus 1
				// truncates to 4; with exactly 9 units, 3 plus 1 minus epsilon truncates to 3.
				var days = (int)(quantity / averageQuantity + 1.0f - Mathf.Epsilon);
				
				// Anything below one day's consumption, including 0, shows the one-day text
				// instead of the pattern.
				if (quantity < averageQuantity)
				{
					guiComp.Change(Singleton<PostCombatGUISingleton>.Instance.ResourceOneDayLeft);
				}
				else
				{
					guiComp.Change(string.Format(Singleton<PostCombatGUISingleton>.Instance.ResourceDaysLeftPattern, days.ToString()));
				}
			}
		}
		else
		{
			var value = Singleton<DBUtils>.Instance.GetResourceAverageValue(resType, resources);
			guiComp.Change(string.Format(Singleton<PostCombatGUISingleton>.Instance.ResourceValuePattern, Mathf.RoundToInt(value)));
		}
	}
	
	/// <summary>
	/// The tooltip says either how to move a barrel or why it can't be moved. Below a "----"
	/// separator it lists the locked-resource reason and the full-hold reason, one or both.
	/// </summary>
	private void UpdateYourResourceButton(PostCombatButtonGUIComponent guiComp)
	{
		var resType = (ShipDB.ResourceType)guiComp.UIIndex;
		
		var tooltip = new StringBuilder(200);
		
		if (CanMoveBarrelToShip(resType))
		{	
			guiComp.Change(HighlightObject == guiComp.gameObject ? Singleton<PostCombatGUISingleton>.Instance.MoveResourceSelected : 
				Singleton<PostCombatGUISingleton>.Instance.MoveResourceUnselected);
			
			tooltip.AppendLine(GetFilledTooltip(tp_POSTCOMBAT_02, new string[] { resType.ToString().ToBold() }));
			tooltip.AppendLine(GetTooltip(tp_POSTCOMBAT_03));
		}
		else
		{
			guiComp.Change(Singleton<PostCombatGUISingleton>.Instance.MoveResourceDisabled);
			
			tooltip.AppendLine(GetFilledTooltip(tp_POSTCOMBAT_08, new string[] { resType.ToString().ToBold() }));
			
			var resourceNotMovable = !IsResourceMovable(resType);
			var noCargo = GetSessionCargo() >= Singleton<DBUtils>.Instance.GetShipCargoSpace();
			
			if (resourceNotMovable || noCargo)
			{
				tooltip.AppendLine("----");
				
				if (resourceNotMovable)
				{
					tooltip.AppendLine(GetTooltip(tp_POSTCOMBAT_10));
				}
				
				if (noCargo)
				{
					tooltip.AppendLine(GetTooltip(tp_POSTCOMBAT_11));
				}
			}
		}
		
		guiComp.SetTooltipText(tooltip.TrimEnd().ToString());
	}
	
	/// <summary>
	/// The overlay sits on a child of the button, which is why it compares the parent with
	/// HighlightObject; it hides while the button is hovered.
	/// </summary>
	private void UpdateYourResourceButtonOverlay(PostCombatSpriteGUIComponent guiComp)
	{
		var resType = (ShipDB.ResourceType)guiComp.UIIndex;
		
		guiComp.gameObject.SetActive(HighlightObject != guiComp.transform.parent.gameObject && CanMoveBarrelToShip(resType) &&
			BlinkLoad);
	}
	
	/// <summary>
	/// Pool total minus net barrels taken; it can exceed the total when the ship has given barrels
	/// away.
	/// </summary>
	private void UpdateEnemyResource(PostCombatTextGUIComponent guiComp)
	{
		var resType = (ShipDB.ResourceType)guiComp.UIIndex;
		int res = GetWhaleResource(resType);
		
		// The tooltip key depends only on the movable flag and not on BlockUnload.
		res -= GetResourceBarrelsGot(resType);
		
		guiComp.Change(res.ToString());
		
		if (IsResourceMovable(resType))
		{
			guiComp.SetTooltipText(GetFilledTooltip(tp_POSTCOMBAT_01, new string[] { resType.ToString().ToBold() }));
		}
		else
		{
			guiComp.SetTooltipText(GetFilledTooltip(tp_POSTCOMBAT_07, new string[] { resType.ToString().ToBold() }));
		}
	}

	private void UpdateEnemyResourceButton(PostCombatButtonGUIComponent guiComp)
	{
		var resType = (ShipDB.ResourceType)guiComp.UIIndex;
		
		var tooltip = new StringBuilder(200);
		
		if (CanMoveBarrelToEnemy(resType))
		{	
			guiComp.Change(HighlightObject == guiComp.gameObject ? Singleton<PostCombatGUISingleton>.Instance.MoveResourceSelected : 
				Singleton<PostCombatGUISingleton>.Instance.MoveResourceUnselected);
			
			tooltip.AppendLine(GetFilledTooltip(tp_POSTCOMBAT_04, new string[] { resType.ToString().ToBold() }));
			tooltip.AppendLine(GetTooltip(tp_POSTCOMBAT_05));
		}
		else
		{
			guiComp.Change(Singleton<PostCombatGUISingleton>.Instance.MoveResourceDisabled);
			
			tooltip.AppendLine(GetFilledTooltip(tp_POSTCOMBAT_09, new string[] { resType.ToString().ToBold() }));
			
			var resourceNotMovable = !IsResourceMovable(resType);
			
			if (resourceNotMovable)
			{
				tooltip.AppendLine("----");
				tooltip.AppendLine(GetTooltip(tp_POSTCOMBAT_10));
			}
		}
		
		guiComp.SetTooltipText(tooltip.TrimEnd().ToString());
	}
	
	/// <summary>
	/// Shown as session cargo over capacity, for example "42/50".
	/// </summary>
	private void UpdateHold(PostCombatTextGUIComponent guiComp)
	{
		var maxCargo = Singleton<DBUtils>.Instance.GetShipCargoSpace();
		
		guiComp.Change(GetSessionCargo().ToString() + "/" + maxCargo.ToString());
	}
	
	/// <summary>
	/// The selected look needs both a hover and BlockClose off.
	/// </summary>
	private void UpdateCloseBack(PostCombatSpriteGUIComponent guiComp)
	{
		guiComp.Change(HighlightObject == guiComp.gameObject && !BlockClose ? Singleton<PostCombatGUISingleton>.Instance.CloseBackgroundSelected : 
			Singleton<PostCombatGUISingleton>.Instance.CloseBackgroundUnselected);

		guiComp.SetTooltipText(GetTooltip(tp_POSTCOMBAT_06));
	}
	
	private void UpdateCloseText(PostCombatTextGUIComponent guiComp)
	{
		guiComp.Change(HighlightObject == guiComp.gameObject && !BlockClose ? Singleton<PostCombatGUISingleton>.Instance.CloseTextSelected : 
			Singleton<PostCombatGUISingleton>.Instance.CloseTextUnselected);
	}
	
	private void UpdateCloseOverlay(PostCombatSpriteGUIComponent guiComp)
	{
		guiComp.gameObject.SetActive(HighlightObject != guiComp.transform.parent.gameObject && BlinkClose);
	}
	
	/// <summary>
	/// When the simulation manager refuses tutorial popups, the disabled sprite and tooltip are
	/// shown whatever the hover state.
	/// </summary>
	private void UpdateHelp(PostCombatButtonGUIComponent guiComp)
	{
		if (!simEventManager.CanShowTutorialPopup())
		{
			guiComp.Change(Singleton<TutorialPopupGUISingleton>.Instance.HelpDisabled);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_01));
		}
		else
		{
			guiComp.Change(HighlightObject == guiComp.gameObject ? Singleton<TutorialPopupGUISingleton>.Instance.HelpHighlight : 
				Singleton<TutorialPopupGUISingleton>.Instance.HelpIdle);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_00));
		}
	}
	
	private void UpdateResourceIcon(PostCombatSpriteGUIComponent guiComp)
	{
		// Taking the index modulo 6 lets several rows of icons map onto the same six resource
		// types; for example, UIIndex 7 maps to type 1.
		var resType = (ShipDB.ResourceType)(guiComp.UIIndex % 6);
		
		int res = Mathf.CeilToInt(gameDB.Ship.GetResource(resType));
		res += GetResourceBarrelsGot(resType);
		
		var tooltip = new StringBuilder(100);
		
		tooltip.AppendLine(GetFilledTooltip(tp_RESOURCES_00, new string[] { res.ToString(), EnumUtil<ShipDB.ResourceType>.ToString(resType).ToBold() }));
		
		var resInfo = gameStaticDB.Resources.Resources.First(r => r.ResourceType == resType);
		tooltip.Append(GetFilledTooltip(tp_RESOURCES_01, new string[] { resInfo.Description }));
		
		guiComp.SetTooltipText(tooltip.ToString());
	}
	
	/// <summary>
	/// Index 0 is the ship-side label and any other index the pool-side label; each switches when
	/// any resource is locked.
	/// </summary>
	private void UpdateTakeLeaveText(PostCombatTextGUIComponent guiComp)
	{
		if (guiComp.UIIndex == 0)
		{
			guiComp.Change(IsAnyResourceNotMovable() ? Singleton<PostCombatGUISingleton>.Instance.LeftText :
			    Singleton<PostCombatGUISingleton>.Instance.TakeText);
		}
		else
		{
			guiComp.Change(IsAnyResourceNotMovable() ? Singleton<PostCombatGUISingleton>.Instance.TakenText :
			    Singleton<PostCombatGUISingleton>.Instance.LeaveText);
		}
	}
	
	/// <summary>
	/// The ship can give a barrel while its rounded-up stock plus net moved stays above 0. For
	/// example, 2.3 water rounds to 3 and allows three moves, after which the counter is -3 and the
	/// sum is 0.
	/// </summary>
	private bool CanMoveBarrelToEnemy(ShipDB.ResourceType resource)
	{
		if (BlockUnload)
		{
			return false;
		}
		
		int res = Mathf.CeilToInt(gameDB.Ship.GetResource(resource));
		res += GetResourceBarrelsGot(resource);
		
		return IsResourceMovable(resource) && res > 0;
	}
	
	/// <summary>
	/// Taking needs a movable resource, a barrel still in the pool and free cargo. For example,
	/// with pool 5 and 2 given away the count is 7, so the given barrels can be taken back.
	/// </summary>
	private bool CanMoveBarrelToShip(ShipDB.ResourceType resource)
	{
		int count = GetWhaleResource(resource);
		
		count -= GetResourceBarrelsGot(resource);
		
		return IsResourceMovable(resource) && count > 0 && GetSessionCargo() < Singleton<DBUtils>.Instance.GetShipCargoSpace();
	}
	
	/// <summary>
	/// Falls back to 1 barrel when no range holds the current hold duration, or when the list is
	/// empty.
	/// </summary>
	private int GetNumberOfResourceToBeMoved()
	{
		var clickHoldDur = GetClickHoldDuration();
			
		for (var i = 0; i < BarrelVelocities.Count; i++)
		{
			if (clickHoldDur >= BarrelVelocities[i].MinTime && 
					clickHoldDur < BarrelVelocities[i].MaxTime)
			{
				return BarrelVelocities[i].BarrelsPerUpdate;
			}
		}
		
		return 1;
	}
	
	/// <summary>
	/// CanMoveBarrelToShip is checked again before every barrel, so a burst stops at the first
	/// barrel that would break a limit. It returns true if at least one barrel moved.
	/// </summary>
	private bool OnMoveResourceToYoursClick(PostCombatButtonGUIComponent guiComp)
	{
		var barrelsToBeMoved = GetNumberOfResourceToBeMoved();
		var moved = false;
		
		for (var i = 0; i < barrelsToBeMoved; i++)
		{
			if (CanMoveBarrelToShip((ShipDB.ResourceType)guiComp.UIIndex))
			{
				MoveBarrelToShip((ShipDB.ResourceType)guiComp.UIIndex);
				SetAllComponentsDirty();
				moved = true;
			}
			else
			{
				break;
			}
		}
		
		return moved;
	}
	
	/// <summary>
	/// Only buttons that currently allow a move take the highlight.
	/// </summary>
	private bool OnMoveResourceToYoursHover(PostCombatButtonGUIComponent guiComp)
	{
		if (CanMoveBarrelToShip((ShipDB.ResourceType)guiComp.UIIndex))
		{
			HighlightObject = guiComp.gameObject;
			SetAllComponentsDirty();
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same burst logic as OnMoveResourceToYoursClick, checked per barrel against
	/// CanMoveBarrelToEnemy.
	/// </summary>
	private bool OnMoveResourceToEnemyClick(PostCombatButtonGUIComponent guiComp)
	{
		var barrelsToBeMoved = GetNumberOfResourceToBeMoved();
		var moved = false;
		
		for (var i = 0; i < barrelsToBeMoved; i++)
		{
			if (CanMoveBarrelToEnemy((ShipDB.ResourceType)guiComp.UIIndex))
			{
				MoveBarrelToEnemy((ShipDB.ResourceType)guiComp.UIIndex);
				SetAllComponentsDirty();
				moved = true;
			}
			else
			{
				break;
			}
		}
		
		return moved;
	}
	
	/// <summary>
	/// Only buttons that currently allow a move take the highlight.
	/// </summary>
	private bool OnMoveResourceToEnemyHover(PostCombatButtonGUIComponent guiComp)
	{
		if (CanMoveBarrelToEnemy((ShipDB.ResourceType)guiComp.UIIndex))
		{
			HighlightObject = guiComp.gameObject;
			SetAllComponentsDirty();
			return true;
		}
		
		return false;
	}
	
	private void ApplyResourceChanges()
	{
		// This array is in ShipDB.ResourceType order (water, food, grog, wood, blubber, oil), the
		// order that Ship.ApplyResourceChanges reads.
		gameDB.Ship.ApplyResourceChanges(new int[] { waterBarrelsGot, foodBarrelsGot, grogBarrelsGot, woodBarrelsGot,
			blubberBarrelsGot, oilBarrelsGot } );
	}
	
	/// <summary>
	/// Runs the same finish sequence as OnCloseClick's no-loot path: notify the navigation combat
	/// manager, commit the moved barrels, then hide.
	/// </summary>
	private void OnPopupButton1()
	{
		if (NewCombat)
		{
			NavCombatManager.OnPostCombatFinished2();
		}
		else
		{
			NavCombatManager.OnPostCombatFinished();
		}
		
		ApplyResourceChanges();
		
		HideGUI();
	}
	
	/// <summary>
	/// Returns true whenever BlockClose is off, whether it opened the loot popup or finished the
	/// screen.
	/// </summary>
	private bool OnCloseClick()
	{
		if (BlockClose)
		{
			return false;
		}
		
		// The popup gets this manager as its owner; the screen stays open and the barrels stay
		// uncommitted.
		if (IsThereLeftOverLoot())
		{
			PopupManager.ShowPopup(GenericPopupManager.PopupType.LootNotTakenPostCombat, this);
		}
		else
		{
			if (NewCombat)
			{
				NavCombatManager.OnPostCombatFinished2();
			}
			else
			{
				NavCombatManager.OnPostCombatFinished();
			}
			
			ApplyResourceChanges();
			
			HideGUI();
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns false and does nothing when tutorial popups are not allowed.
	/// </summary>
	private bool OnHelpClick()
	{
		if (simEventManager.CanShowTutorialPopup())
		{
			tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.PostCombat);
			SetComponentsDirty(20);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Only the two move buttons repeat while held, so holding close or help does not re-trigger
	/// them.
	/// </summary>
	public bool OnClickHold(PostCombatButtonGUIComponent guiComp)
	{
		switch (guiComp.GUIType)
		{
			case PostCombatGUIType.MoveResourceToYours:
			case PostCombatGUIType.MoveResourceToEnemy:
				return OnClick(guiComp);
			default:
				return false;
		}
	}
	
	public bool OnClick(PostCombatButtonGUIComponent guiComp)
	{
		switch (guiComp.GUIType)
		{
			case PostCombatGUIType.MoveResourceToYours:
				return OnMoveResourceToYoursClick(guiComp);
			case PostCombatGUIType.MoveResourceToEnemy:
				return OnMoveResourceToEnemyClick(guiComp);
			case PostCombatGUIType.CloseButton:
				return OnCloseClick();
			case PostCombatGUIType.Help:
				return OnHelpClick();
			default:
				return false;
		}
	}
	
	/// <summary>
	/// Close and help take the highlight unconditionally. Help reports true only when a tutorial
	/// popup can be shown.
	/// </summary>
	public bool OnHover(PostCombatButtonGUIComponent guiComp)
	{
		switch (guiComp.GUIType)
		{
			case PostCombatGUIType.MoveResourceToYours:
				return OnMoveResourceToYoursHover(guiComp);
			case PostCombatGUIType.MoveResourceToEnemy:
				return OnMoveResourceToEnemyHover(guiComp);
			case PostCombatGUIType.CloseButton:
				HighlightObject = guiComp.gameObject;
				SetAllComponentsDirty();
				return true;
			case PostCombatGUIType.Help:
				HighlightObject = guiComp.gameObject;
				SetAllComponentsDirty();
				return simEventManager.CanShowTutorialPopup();
			default:
				return false;
		}
	}
	
	/// <summary>
	/// Marks everything dirty only when a highlight actually existed, so an idle pointer causes no
	/// extra updates.
	/// </summary>
	protected override void OnHoverNothing()
	{
		if (HighlightObject != null)
		{
			HighlightObject = null;
			SetAllComponentsDirty();
		}
	}

	/// <summary>
	/// Each component is cast to the type its update method expects. A tag paired with the wrong
	/// component type passes null to that method.
	/// </summary>
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		switch (comp.ID) 
		{
			case (int)PostCombatGUIType.CaptainName:
				UpdateCaptainName(comp.component as PostCombatTextGUIComponent);
				break;
			case (int)PostCombatGUIType.CaptainPortrait:
				UpdateCaptainPortrait(comp.component as PostCombatSpriteGUIComponent);
				break;
			case (int)PostCombatGUIType.CaptainLevel:
				UpdateCaptainLevel(comp.component as PostCombatTextGUIComponent);
				break;
			case (int)PostCombatGUIType.CaptainHealth:
				UpdateCaptainHealthBar(comp.component as PostCombatHealthGUIComponent);
				break;
			case (int)PostCombatGUIType.CaptainSkill:
				UpdateCaptainSkill(comp.component as PostCombatSpriteGUIComponent);
				break;
			case (int)PostCombatGUIType.CrewSkillIcon:
				UpdateCrewSkill(comp.component as PostCombatSpriteGUIComponent);
				break;
			case (int)PostCombatGUIType.CrewName:
				UpdateCrewName(comp.component as PostCombatTextGUIComponent);
				break;
			case (int)PostCombatGUIType.CrewLevel:
				UpdateCrewLevel(comp.component as PostCombatTextGUIComponent);
				break;
			case (int)PostCombatGUIType.CrewLevelBack:
				UpdateCrewLevelBack(comp.component as PostCombatSpriteGUIComponent);
				break;
			case (int)PostCombatGUIType.CrewHealth:
				UpdateCrewHealthBar(comp.component as PostCombatHealthGUIComponent);
				break;
			case (int)PostCombatGUIType.ResourceYours:
				UpdateYourResource(comp.component as PostCombatTextGUIComponent);
				break;
			case (int)PostCombatGUIType.ResourceEnemy:
				UpdateEnemyResource(comp.component as PostCombatTextGUIComponent);
				break;
			case (int)PostCombatGUIType.MoveResourceToYours:
				UpdateYourResourceButton(comp.component as PostCombatButtonGUIComponent);
				break;
			case (int)PostCombatGUIType.MoveResourceToYoursOverlay:
				UpdateYourResourceButtonOverlay(comp.component as PostCombatSpriteGUIComponent);
				break;
			case (int)PostCombatGUIType.MoveResourceToEnemy:
				UpdateEnemyResourceButton(comp.component as PostCombatButtonGUIComponent);
				break;
			case (int)PostCombatGUIType.Hold:
				UpdateHold(comp.component as PostCombatTextGUIComponent);
				break;
			case (int)PostCombatGUIType.CloseBack:
				UpdateCloseBack(comp.component as PostCombatSpriteGUIComponent);
				break;
			case (int)PostCombatGUIType.CloseText:
				UpdateCloseText(comp.component as PostCombatTextGUIComponent);
				break;
			case (int)PostCombatGUIType.CloseOverlay:
				UpdateCloseOverlay(comp.component as PostCombatSpriteGUIComponent);
				break;
			case (int)PostCombatGUIType.Help:
				UpdateHelp(comp.component as PostCombatButtonGUIComponent);
				break;
			case (int)PostCombatGUIType.ResourceIcon:
				UpdateResourceIcon(comp.component as PostCombatSpriteGUIComponent);
				break;
			case (int)PostCombatGUIType.YourResourceDuration:
				UpdateYourResourceDuration(comp.component as PostCombatTextGUIComponent);
				break;
			case (int)PostCombatGUIType.TakeLeaveText:
				UpdateTakeLeaveText(comp.component as PostCombatTextGUIComponent);
				break;
		}
	}

	/// <summary>
	/// Left empty because all updates arrive through UpdateGUIComponent for dirty components.
	/// </summary>
	protected override void UpdateAllGUIComponents()
	{
		//empty
	}
	
	/// <summary>
	/// Rebuilds every outcome box from the navigation combat manager's actor outcomes. Each box is
	/// placed to the right of the boxes already under its parent.
	/// </summary>
	private void InitBoxes()
	{
		var boxes = gameObject.GetAllComponentsInChildren<PostCombatBoxGUIComponent>();
		
		foreach (var box in boxes)
		{
			Destroy(box.gameObject);
			// Destroy takes effect at the end of the frame, so detaching keeps the old boxes out
			// of the GetAllComponentsInChildren calls below.
			box.transform.parent = null;
		}
		
		// An outcome's position among its own actor's outcomes is its box index, which picks the
		// captain line in GetBoxParentObject.
		for (var i = 0; i < NavCombatManager.ActorOutcomes.Count; i++)
		{
			var curOutcome = NavCombatManager.ActorOutcomes[i];
			var actorOutcomes = NewCombat ? NavCombatManager.ActorOutcomes.Where(o => o.Actor2.IDRef == curOutcome.Actor2.IDRef).ToArray() : 
				NavCombatManager.ActorOutcomes.Where(o => o.Actor.IDRef == curOutcome.Actor.IDRef).ToArray();
			
			var parentObject = NewCombat ? GetBoxParentObject(curOutcome.Actor2, Array.IndexOf(actorOutcomes, curOutcome)) :
				GetBoxParentObject(curOutcome.Actor, Array.IndexOf(actorOutcomes, curOutcome));
			
			if (parentObject != null)
			{				
				var clone = InstantiateBox(curOutcome.Outcome);
				var cloneBoxComp = clone.GetComponent<PostCombatBoxGUIComponent>();
				
				// Collected before the clone is parented, so the clone is not its own neighbour.
				var otherBoxes = parentObject.GetAllComponentsInChildren<PostCombatBoxGUIComponent>();
				
				clone.transform.parent = parentObject.transform;
				
				PostCombatBoxGUIComponent rightmost = null;
				
				foreach (var other in otherBoxes)
				{
					if (rightmost == null || other.transform.localPosition.x > rightmost.transform.localPosition.x)
					{
						rightmost = other;
					}
				}
				
				// The first box's centre is one half-width in, putting its left edge at 0. For
				// example, with the rightmost box at 10, half-widths of 5 and an offset of 2, the
				// new box goes to 22.
				float xPos = cloneBoxComp.GetBoxHalfWidth();
				
				if (rightmost != null)
				{
					xPos += rightmost.transform.localPosition.x + rightmost.GetBoxHalfWidth() + OffsetBetweenBoxes;
				}
				
				clone.transform.localPosition = new Vector3(xPos, 0, 0);
				
				// The box shows the magnitude of the applied plus unapplied bonus, so a -3 total
				// reads "3".
				cloneBoxComp.Change(Mathf.Abs(curOutcome.Bonus + curOutcome.NotAppliedBonus).ToString(), 
						curOutcome.Tooltip);
			}
		}
	}
	
	/// <summary>
	/// Sums blubber and meat over dead sea creatures in the older combat state. Only the blubber
	/// and food totals are set here.
	/// </summary>
	private void InitWhaleResources()
	{
		var whales = CombatState.Actors.Where(a => CombatActorSpec.IsSeaCreature(a.Actor) && a.ActiveStatuses.Count(s => s.Status == 
			CombatActorStatus.ActorStatusType.Dead) > 0).ToList();
		
		blubberWhale = 0;
		foodWhale = 0;
		
		foreach (var whale2 in whales)
		{
			var whaleSpec = CombatUtils.GetActorSpec(whale2) as CombatWhaleActorSpec;
			
			blubberWhale += whaleSpec.Blubber;
			foodWhale += whaleSpec.Meat;
		}
	}
	
	/// <summary>
	/// Builds the pool for the new combat path from dead sea creatures, removed actors and resource
	/// outcomes. It resets all six totals and sets every flag to movable before summing.
	/// </summary>
	private void InitWhaleResources2()
	{
		var whales = CombatManager2.Actors.Where(a => CombatUtils2.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.SeaCreature) &&
			CombatManager2.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID)).ToList();
		
		// Removed actors count toward the pool together with the dead ones still present.
		whales.AddRange(CombatManager2.ActorsRemoved);
		
		blubberWhale = 0;
		foodWhale = 0;
		waterWhale = 0;
		oilWhale = 0;
		grogWhale = 0;
		woodWhale = 0;
		blubberMovable = true;
		foodMovable = true;
		waterMovable = true;
		oilMovable = true;
		grogMovable = true;
		woodMovable = true;
		
		foreach (var whale2 in whales)
		{
			var whaleSpec = CombatSpecs2.GetActorSpec(whale2);
			
			blubberWhale += whaleSpec.Blubber;
			foodWhale += whaleSpec.Meat;
		}
		
		// Amounts from several outcomes of the same resource add up, but the movable flag follows
		// the last one.
		for (var outcomeIndex = 0; outcomeIndex < NavCombatManager.ResourceOutcomes.Count; outcomeIndex++)
		{
			var outcome = NavCombatManager.ResourceOutcomes[outcomeIndex];
			
			switch (outcome.Resource)
			{
				case ShipDB.ResourceType.Blubber:
					blubberWhale += outcome.Amount;
					blubberMovable = outcome.AILooted;
					break;
				case ShipDB.ResourceType.Food:
					foodWhale += outcome.Amount;
					foodMovable = outcome.AILooted;
					break;
				case ShipDB.ResourceType.Water:
					waterWhale += outcome.Amount;
					waterMovable = outcome.AILooted;
					break;
				case ShipDB.ResourceType.Oil:
					oilWhale += outcome.Amount;
					oilMovable = outcome.AILooted;
					break;
				case ShipDB.ResourceType.Grog:
					grogWhale += outcome.Amount;
					grogMovable = outcome.AILooted;
					break;
				case ShipDB.ResourceType.Wood:
					woodWhale += outcome.Amount;
					woodMovable = outcome.AILooted;
					break;
			}
		}
	}
	
	/// <summary>
	/// The pool is rebuilt before the counters are zeroed, and both happen before the final dirty
	/// mark, so the first update sees a fresh session.
	/// </summary>
	protected override void Init()
	{
		InitBoxes();
		
		if (NewCombat)
		{
			InitWhaleResources2();
		}
		else
		{
			InitWhaleResources();
		}
		
		blubberBarrelsGot = 0;
		foodBarrelsGot = 0;
		waterBarrelsGot = 0;
		oilBarrelsGot = 0;
		grogBarrelsGot = 0;
		woodBarrelsGot = 0;
		
		SetAllComponentsDirty();
	}
}
