using UnityEngine;

/// <summary>
/// The wind rose of the calendar: one sprite per compass direction (windward or leeward, lit for
/// the ship's heading), the arrow of the wind over the ship, and the wind's tooltips.
/// </summary>
public class WindsCalendarGUIComponent : GUIComponent
{
	public GameObject[] UIDirectionObjects;
	public GameObject UIWindArrowObject;
	public GameObject UIBlinkObject;
	public GameObject UIIntensityObject;
	public GameObject UIStatusObject;
	public int UIIndex;
	public NavigationGUIManager.NavigationGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	/// <summary>
	/// directionColor is 1 for a windward direction and -1 for a leeward one; an invalid wind
	/// vector hides the arrow.
	/// </summary>
	public void Fill(Sprite[] directionSprites, float[] directionColor, Vector2 wind, Color color, bool blinking)
	{
		for (int i = 0; i < UIDirectionObjects.Length && i < directionSprites.Length; i++)
		{
			SpriteRenderer sr = UIDirectionObjects[i].GetComponent<SpriteRenderer>();
			sr.sprite = directionSprites[i];
			sr.color = color;
		}
		if (UIWindArrowObject != null)
		{
			bool hasWind = !float.IsNaN(wind.x) && !float.IsNaN(wind.y);
			UIWindArrowObject.SetActive(hasWind);
			if (hasWind)
			{
				UIWindArrowObject.transform.rotation = Quaternion.Euler(0f, 0f, Vector2.right.AngleCCW(wind));
			}
		}
		if (UIBlinkObject != null)
		{
			UIBlinkObject.SetActive(blinking);
		}
	}

	public void FillTooltips(string intensityTooltip, string statusTooltip)
	{
		SetTooltip(UIIntensityObject, intensityTooltip);
		SetTooltip(UIStatusObject, statusTooltip);
	}

	static void SetTooltip(GameObject target, string text)
	{
		if (target == null)
		{
			return;
		}
		TooltipComponent tooltip = target.GetComponent<TooltipComponent>();
		if (tooltip != null)
		{
			tooltip.TooltipText = text;
		}
	}
}
