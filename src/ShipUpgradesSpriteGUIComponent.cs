using UnityEngine;

/// <summary>
/// A sprite of the ship upgrades screen; ID and index identify it to ShipUpgradesGUIManager.
/// </summary>
public class ShipUpgradesSpriteGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public int UIIndex;
	public ShipUpgradesGUIManager.ShipUpgradesGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public void Change(Sprite sprite)
	{
		UISpriteObject.GetComponent<SpriteRenderer>().sprite = sprite;
	}

	public void ChangeAlpha(float alpha)
	{
		SpriteRenderer spriteRenderer = UISpriteObject.GetComponent<SpriteRenderer>();
		Color color = spriteRenderer.color;
		color.a = alpha;
		spriteRenderer.color = color;
	}
}
