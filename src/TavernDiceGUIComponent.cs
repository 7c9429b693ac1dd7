/*
 * Shows a die whose shader picks its look from float switches, along with face sprites and a hover
 * tooltip. Hovers go to the owning TavernGUIManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class TavernDiceGUIComponent : GUIComponent
{
	public GameObject UISpriteDice;
	public GameObject DiceTooltipObject;
	public List<GameObject> UISpritesDiceFace;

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

	public void Fill(string diceProperty, List<Sprite> diceFaces, bool highlight)
	{
		UISpriteDice.SetActive(true);
		// Sets the switch matching diceProperty to 1 and every other listed switch to 0, so at
		// most one is on.
		foreach (var diceName in Singleton<CombatGUISingleton>.Instance.AllDiceSwitcherNames)
		{
			ChangeBoolProperty(diceName, diceProperty == diceName);
		}
		ChangeBoolProperty("_isActive", highlight);

		for (int i = 0; i < UISpritesDiceFace.Count;++i )
		{
			// An empty list leaves the faces unchanged; otherwise the list needs at least one
			// sprite per face slot.
			if (diceFaces.Count > 0)
			{
				UISpritesDiceFace[i].GetComponent<SpriteRenderer>().sprite = diceFaces[i];
			}
		}
	}

	public void FillUnselected()
	{
		UISpriteDice.SetActive(false);
	}

	public void SetTooltipActive(bool active)
	{
		DiceTooltipObject.SetActive(active);
		if (active)
		{
			DiceTooltipObject.transform.position = UISpriteDice.transform.position;
		}
	}

	public override bool OnHover()
	{
		TavernGUIManager manager = (TavernGUIManager)Manager;
		return manager.OnHover(this);
	}

	public void ChangeBoolProperty(string property, bool value)
	{
		var renderer = UISpriteDice.GetComponent<Renderer>();

		// Switches missing from the material are skipped.
		if (renderer.material.HasProperty(property))
		{
			renderer.material.SetFloat(property, value ? 1f : 0f);
		}
	}
}
