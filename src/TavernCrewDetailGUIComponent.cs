/*
 * Fills the tavern's detail panel for one crew member, or blanks it through FillUnselected when
 * none is selected. Fill writes the text fields, illustration and nationality, and loads skill,
 * trait and state icons into fixed lists of sprite slots. The panel overrides no input handlers;
 * it only reports its GUIType and UIIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TavernCrewDetailGUIComponent : GUIComponent
{
	public GameObject UISpriteNationality;
	public GameObject UITextClassName;
	public GameObject UITextLevel;
	public GameObject UITextPrestigeUsed;
	public GameObject UITextHP;
	public GameObject UITextSkillName;
	public GameObject UITextWorkingSkill;
	public GameObject UITextMorale;
	public GameObject UITextLay;
	public List<GameObject> UISpritesSkill;
	public List<GameObject> UISpritesTrait;
	public List<GameObject> UISpritesState;
	public GameObject UISpriteObject;
	public GameObject UITextCrewName;
	public GameObject UISpriteCrewIllustration;

	public int UIIndex;

	public TavernGUIManager.TavernGUIType GUIType;


	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public void Fill(string ClassName, Sprite Nationality, int HPCurrent, int HPMax, string SkillName, int Level, int PrestigeUsed, int workingSkill, int Morale, int Lay, List<Sprite> skills, List<Sprite> traits, List<Sprite> states, Sprite obj, string name, Sprite Illustration)
	{
		UITextClassName.GetComponent<TextMesh>().text = ClassName;
		UISpriteNationality.GetComponent<SpriteRenderer>().sprite = Nationality;
		// HP is written as current/max; for example, 12 and 20 give "12/20".
		UITextHP.GetComponent<TextMesh>().text = HPCurrent.ToString() + "/" + HPMax.ToString();
		// An empty skill name hides both skill objects. Otherwise both are shown and the name gets
		// a trailing colon, for example "Sailing:".
		if (SkillName == string.Empty)
		{
			UITextWorkingSkill.SetActive(false);
			UITextSkillName.SetActive(false);
		}
		else
		{
			UITextWorkingSkill.SetActive(true);
			UITextSkillName.SetActive(true);
			UITextWorkingSkill.GetComponent<TextMesh>().text = workingSkill.ToString();
			UITextSkillName.GetComponent<TextMesh>().text = SkillName + ":";
		}

		UITextLevel.GetComponent<TextMesh>().text = Level.ToString();
		UITextPrestigeUsed.GetComponent<TextMesh>().text = PrestigeUsed.ToString();
		
		// int.MaxValue means there is no morale value; the morale text is then left as it was, not
		// cleared.
		if (Morale != int.MaxValue)
			UITextMorale.GetComponent<TextMesh>().text = Morale.ToString() + "%";
		
		// Lay is shown as a percentage; for example, 15 gives "15%".
		UITextLay.GetComponent<TextMesh>().text = Lay.ToString() + "%";

		// Each slot takes the icon at its index, or null past the list's end. For example, 4 slots
		// and 2 skills set slots 0 and 1 and clear slots 2 and 3. Icons beyond the slot count are
		// not shown, and the trait and state loops below work the same way.
		for (int i = 0; i < UISpritesSkill.Count; ++i)
		{
			if (i < skills.Count)
			{
				UISpritesSkill[i].GetComponent<SpriteRenderer>().sprite = skills[i];
			}
			else
			{
				UISpritesSkill[i].GetComponent<SpriteRenderer>().sprite = null;
			}
		}

		for (int i = 0; i < UISpritesTrait.Count; ++i)
		{
			if (i < traits.Count)
			{
				UISpritesTrait[i].GetComponent<SpriteRenderer>().sprite = traits[i];
			}
			else
			{
				UISpritesTrait[i].GetComponent<SpriteRenderer>().sprite = null;
			}
		}

		for (int i = 0; i < UISpritesState.Count; ++i)
		{
			if (i < states.Count)
			{
				UISpritesState[i].GetComponent<SpriteRenderer>().sprite = states[i];
			}
			else
			{
				UISpritesState[i].GetComponent<SpriteRenderer>().sprite = null;
			}
		}

		// The object sprite is optional in this panel.
		if (UISpriteObject != null) {
			UISpriteObject.GetComponent<SpriteRenderer>().sprite = obj;
		}

		UITextCrewName.GetComponent<TextMesh>().text = name;
		UISpriteCrewIllustration.GetComponent<SpriteRenderer>().sprite = Illustration;
	}

	/// <summary>
	/// Blanks every field and deactivates the skill objects, so the panel shows nothing until the
	/// next Fill reactivates them.
	/// </summary>
	public void FillUnselected()
	{
		UITextClassName.GetComponent<TextMesh>().text = string.Empty;
		UISpriteNationality.GetComponent<SpriteRenderer>().sprite = null;
		UITextHP.GetComponent<TextMesh>().text = string.Empty;
		UITextPrestigeUsed.GetComponent<TextMesh>().text = string.Empty;
		// The morale text is optional here and is cleared only when it is assigned.
		if (UITextMorale != null)
		{
			UITextMorale.GetComponent<TextMesh>().text = string.Empty;
		}

		UITextLay.GetComponent<TextMesh>().text = string.Empty;
		UITextWorkingSkill.SetActive(false);
		UITextSkillName.SetActive(false);
		UITextLevel.GetComponent<TextMesh>().text = string.Empty;

		UISpritesSkill.ForEach(s => s.GetComponent<SpriteRenderer>().sprite = null);
		UISpritesTrait.ForEach(s => s.GetComponent<SpriteRenderer>().sprite = null);
		UISpritesState.ForEach(s => s.GetComponent<SpriteRenderer>().sprite = null);
		if (UISpriteObject != null)
		{
			UISpriteObject.GetComponent<SpriteRenderer>().sprite = null;
		}
		UITextCrewName.GetComponent<TextMesh>().text = string.Empty;
		UISpriteCrewIllustration.GetComponent<SpriteRenderer>().sprite = null;
	}
}
