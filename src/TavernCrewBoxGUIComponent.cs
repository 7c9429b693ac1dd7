/*
 * Shows one crew member as a clickable box on the tavern screen and fills its hover tooltip. Fill
 * writes name, class, level, health bar, prestige and background onto child objects and fades the
 * box when disabled; the other Fill copies those visuals from another box. Clicks and hovers are
 * passed to the owning TavernGUIManager along with this component.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TavernCrewBoxGUIComponent : GUIComponent
{
	public GameObject UITextName;
	public GameObject UITextLevel;
	public GameObject UISpriteClass;
	public GameObject UICompHealthBar;
	public GameObject UITextPrestigeUsed;
	public GameObject UISpriteBack;
	public GameObject Overlay;

	public int UIIndex;

	public TavernGUIManager.TavernGUIType GUIType;

	/// <summary>
	/// Hash of a string key, passed to Manager.GetFilledTooltip together with the current and
	/// maximum HP.
	/// </summary>
	private int tp_MEMBER_02 = "MEMBER_02".GetHashCode();
	/// <summary>
	/// Key for the morale line, built the same way.
	/// </summary>
	private int tp_MEMBER_03 = "MEMBER_03".GetHashCode();

	/// <summary>
	/// Only the main action reaches the manager; any other click returns false.
	/// </summary>
	public override bool OnClick(bool mainAction)
	{
		if (mainAction) {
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
	
	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public void Fill(string Name, Sprite Class, int level, float HPRatio, float HPMaxRatio, int prestige, Sprite background, bool disabled, bool blinking)
	{
		UITextName.GetComponent<TextMesh>().text = Name;
		UISpriteClass.GetComponent<SpriteRenderer>().sprite = Class;
		// A level of 0 shows no number.
		UITextLevel.GetComponent<TextMesh>().text = level == 0 ? string.Empty : level.ToString();
		HorizScaleSliceController slicer = UICompHealthBar.GetComponent<HorizScaleSliceController>();
		// UpdateMaterial runs only after both health-bar factors are set.
		slicer.SliceFactor = HPRatio;
		slicer.ScaleFactor = HPMaxRatio;
		slicer.UpdateMaterial();
		UITextPrestigeUsed.GetComponent<TextMesh>().text = prestige.ToString();
		UISpriteBack.GetComponent<SpriteRenderer>().sprite = background;
		// Disabled boxes fade every child sprite and text to half alpha; enabled ones go back to
		// full alpha, so a reused box is not left faded.
		SetSpriteTransparency(disabled ? 0.5f : 1f);
		// Overlay is optional and shown only while blinking is true.
		if (Overlay != null)
		{
			Overlay.SetActive(blinking);
		}

	}

	/// <summary>
	/// Copies text, sprites and bar factors from another box; transparency and overlay keep their
	/// current state.
	/// </summary>
	public void Fill(TavernCrewBoxGUIComponent otherComp)
	{
		UITextName.GetComponent<TextMesh>().text = otherComp.UITextName.GetComponent<TextMesh>().text;
		UISpriteClass.GetComponent<SpriteRenderer>().sprite = otherComp.UISpriteClass.GetComponent<SpriteRenderer>().sprite;
		UITextLevel.GetComponent<TextMesh>().text = otherComp.UITextLevel.GetComponent<TextMesh>().text;
		HorizScaleSliceController slicer = UICompHealthBar.GetComponent<HorizScaleSliceController>();
		HorizScaleSliceController otherSlicer=otherComp.UICompHealthBar.GetComponent<HorizScaleSliceController>();
		slicer.SliceFactor =otherSlicer.SliceFactor;
		slicer.ScaleFactor = otherSlicer.ScaleFactor;
		slicer.UpdateMaterial();
		UITextPrestigeUsed.GetComponent<TextMesh>().text = otherComp.UITextPrestigeUsed.GetComponent<TextMesh>().text;
		UISpriteBack.GetComponent<SpriteRenderer>().sprite = otherComp.UISpriteBack.GetComponent<SpriteRenderer>().sprite;
	}

	/// <summary>
	/// Returns early when there is no TooltipCrewComponent. First throws when the nation, class or
	/// a compartment has no CrewGUISingleton entry.
	/// </summary>
	public void ChangeTooltip(string name, CrewClassDB.ClassType classType, NationDB.NationType nationality, int level, int hp, int hpmax, int morale)
	{
		var tooltip = GetComponent<TooltipCrewComponent>();
		if (tooltip == null) {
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
		if( morale != int.MaxValue)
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
			
			// The five lists stay parallel, with one entry per compartment. No man or level is
			// shown, the bonus back is the inactive one, and only the bonus text is filled.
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

	public void ChangeClassSprite(Sprite Class)
	{
		UISpriteClass.GetComponent<SpriteRenderer>().sprite = Class;
	}

	public void SetSpriteTransparency(float alpha)
	{
		SpriteRenderer[] sprites = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
		TextMesh[] texts = gameObject.GetComponentsInChildren<TextMesh>(true);

		foreach (var sprite in sprites)
		{
			// Color is a struct, so it is copied, given the new alpha and written back, which
			// keeps the RGB values.
			Color color = sprite.color;
			color.a = alpha;
			sprite.color = color;
		}

		foreach (var tm in texts)
		{
			Color color = tm.color;
			color.a = alpha;
			tm.color = color;
		}
	}
}
