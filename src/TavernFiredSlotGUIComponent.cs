/*
 * A slot on the tavern screen that shows a crew member's class and level, with a crew tooltip.
 * Fill shows the class sprite, level background and level text; Clear hides them and blanks the
 * tooltip name. Main-action clicks and double-clicks, and all hovers, are forwarded to the owning
 * TavernGUIManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TavernFiredSlotGUIComponent : GUIComponent
{
	public GameObject UISpriteClass;
	public GameObject UISpriteLevelBackground;
	public GameObject UITextLevel;

	public int UIIndex;

	public TavernGUIManager.TavernGUIType GUIType;

	/// <summary>
	/// Hash of a string key, passed to Manager.GetFilledTooltip with the current and maximum HP;
	/// the next field is the key for the morale line.
	/// </summary>
	private int tp_MEMBER_02 = "MEMBER_02".GetHashCode();
	private int tp_MEMBER_03 = "MEMBER_03".GetHashCode();

	public override bool OnClick(bool mainAction)
	{
		if (mainAction)
		{
			TavernGUIManager manager = (TavernGUIManager)Manager;
			return manager.OnClick(this);
		}
		return false;
	}

	public override bool OnHover()
	{
		TavernGUIManager manager = (TavernGUIManager)Manager;
		return manager.OnHover(this);
	}

	/// <summary>
	/// Only main-action double-clicks reach the manager; any other returns false.
	/// </summary>
	public override bool OnDoubleClick(bool mainAction)
	{
	    if (mainAction)
	    {
	        TavernGUIManager manager = (TavernGUIManager) Manager;
	        return manager.OnDoubleClick(this);
	    }

        return false;
	}

    public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	/// <summary>
	/// Reactivates the three objects that Clear hides. A level of 0 shows no number.
	/// </summary>
	public void Fill(Sprite Class, int level)
	{
		UISpriteClass.SetActive(true);
		UISpriteLevelBackground.SetActive(true);
		UITextLevel.SetActive(true);
		UISpriteClass.GetComponent<SpriteRenderer>().sprite = Class;
		UITextLevel.GetComponent<TextMesh>().text = level == 0 ? string.Empty : level.ToString();
	}

	/// <summary>
	/// Builds the same tooltip as the crew box. It returns early when there is no
	/// TooltipCrewComponent, and First throws when the nation, class or a compartment has no
	/// CrewGUISingleton entry.
	/// </summary>
	public void ChangeTooltip(string name, CrewClassDB.ClassType classType, NationDB.NationType nationality, int level, int hp, int hpmax, int morale)
	{
		var tooltip = GetComponent<TooltipCrewComponent>();
		if (tooltip == null)
		{
			return;
		}

		var natIcon = Singleton<CrewGUISingleton>.Instance.NationIcons.First(n => n.Nation == nationality);
		tooltip.Nationality = natIcon.IconInactive;

		var classIcon = Singleton<CrewGUISingleton>.Instance.ClassIcons.First(c => c.Class == classType);
		tooltip.Class = classIcon.TooltipImage;

		tooltip.Name = name;
		tooltip.Level = level.ToString();
		tooltip.HP = Manager.GetFilledTooltip(tp_MEMBER_02, hp.ToString(), hpmax.ToString());

		// int.MaxValue means there is no morale value, and the morale line is blanked.
		if (morale != int.MaxValue)
			tooltip.Morale = Manager.GetFilledTooltip(tp_MEMBER_03, morale.GetSignedNumber());

		else
			tooltip.Morale = string.Empty;

		List<Sprite> comps = new List<Sprite>();
		List<Sprite> menComp = new List<Sprite>();
		List<string> menLevels = new List<string>();
		List<Sprite> bonusBack = new List<Sprite>();
		List<string> bonusDesc = new List<string>();

		List<ShipsDB.ShipCompartmentType> classComps = Singleton<DBUtils>.Instance.GetCompartmentsRelatedToClass(classType);
		for (int i = 0; i < classComps.Count; ++i)
		{
			// The compartment enum value indexes UnselectedCompartmentSprite directly.
			comps.Add(Singleton<ShipGUISingleton>.Instance.UnselectedCompartmentSprite[(int)classComps[i]]);

			string manBonus = Singleton<DBUtils>.Instance.GetCompartmentManBonusText(classComps[i], level);
			string bonusText = Manager.GetFilledTooltip(Singleton<CrewGUISingleton>.Instance.CompartmentElements.First(c => c.Compartment == classComps[i]).Tooltip, manBonus);

			// The lists stay parallel per compartment: no man or level is shown, the bonus back is
			// the inactive one, and only the bonus text is filled.
			menComp.Add(null);
			menLevels.Add(string.Empty);
			bonusBack.Add(Singleton<CrewGUISingleton>.Instance.TooltipBonusBackInactive);
			bonusDesc.Add(bonusText);
		}

		tooltip.Compartments = comps.ToArray();
		tooltip.CompartmentMen = menComp.ToArray();
		tooltip.CompartmentMenLevels = menLevels.ToArray();
		tooltip.BonusBacks = bonusBack.ToArray();
		tooltip.BonusDescriptions = bonusDesc.ToArray();
	}

	/// <summary>
	/// Only the name is blanked; the other tooltip fields keep their old values.
	/// </summary>
	public void DisableTooltip()
	{
		var tooltip = GetComponent<TooltipCrewComponent>();
		if (tooltip == null)
		{
			return;
		}
		tooltip.Name = string.Empty;
	}

	public void Clear()
	{
		UISpriteClass.SetActive(false);
		UISpriteLevelBackground.SetActive(false);
		UITextLevel.SetActive(false);
		DisableTooltip();
	}
}
