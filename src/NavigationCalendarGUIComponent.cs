using UnityEngine;

/// <summary>
/// The calendar's date: the date and, while sailing a known sea area, its name; while the time is
/// stopped, the paused (or levelling up) label over its back image.
/// </summary>
public class NavigationCalendarGUIComponent : GUIComponent
{
	public GameObject UIDateObject;
	public GameObject UISeaAreaObject;
	public GameObject UIArmadaObject;
	public GameObject UIPausedObject;
	public GameObject UIPausedTextObject;
	public GameObject UIPausedBackObject;
	public GameObject UIBlinkObject;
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

	public void Fill(string date)
	{
		Fill(date, string.Empty);
	}

	public void Fill(string date, string seaArea)
	{
		UIDateObject.GetComponent<TextMesh>().text = date;
		if (UISeaAreaObject != null)
		{
			UISeaAreaObject.GetComponent<TextMesh>().text = seaArea;
		}
	}

	/// <summary>
	/// The tooltips of the date and of the armada, the armada's colour, and the paused label shown
	/// while the time is stopped.
	/// </summary>
	public void FillTooltips(string dateTooltip, string armadaTooltip, Color armadaColor, bool paused, Sprite pausedBack, string pausedText, Color pausedTextColor, string pausedTooltip)
	{
		SetTooltip(UIDateObject, dateTooltip);
		if (UIArmadaObject != null)
		{
			SetTooltip(UIArmadaObject, armadaTooltip);
			UIArmadaObject.GetComponent<SpriteRenderer>().color = armadaColor;
		}
		if (UIPausedObject != null)
		{
			UIPausedObject.SetActive(paused);
			UIPausedTextObject.GetComponent<TextMesh>().text = paused ? pausedText : string.Empty;
			UIPausedTextObject.GetComponent<TextMesh>().color = pausedTextColor;
			UIPausedBackObject.GetComponent<SpriteRenderer>().sprite = pausedBack;
			SetTooltip(UIPausedObject, pausedTooltip);
		}
	}

	public void BlinkDate()
	{
		if (UIBlinkObject != null)
		{
			Animator animator = UIBlinkObject.GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetTrigger("Blink");
			}
		}
	}

	static void SetTooltip(GameObject target, string text)
	{
		TooltipComponent tooltip = target.GetComponent<TooltipComponent>();
		if (tooltip != null)
		{
			tooltip.TooltipText = text;
		}
	}
}
