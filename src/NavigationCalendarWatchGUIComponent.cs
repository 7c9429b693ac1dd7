using UnityEngine;

/// <summary>
/// The calendar's watch: a click pauses or resumes the time; its face tells whether the time runs
/// and its needles turn only while it does.
/// </summary>
public class NavigationCalendarWatchGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public GameObject UINeedlesObject;
	public GameObject UIBlinkObject;
	public Sprite RunningSprite;
	public Sprite RunningHighlightSprite;
	public Sprite PausedSprite;
	public Sprite PausedHighlightSprite;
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

	public override bool OnClick(bool mainAction)
	{
		if (mainAction)
		{
			NavigationGUIManager gm = (NavigationGUIManager)Manager;
			return gm.OnClick(this);
		}
		return false;
	}

	public override bool OnHover()
	{
		NavigationGUIManager gm = (NavigationGUIManager)Manager;
		return gm.OnHover(this);
	}

	public void ChangeSprite(bool running, bool highlight, bool blinking)
	{
		Sprite sprite = running ? (highlight ? RunningHighlightSprite : RunningSprite) : (highlight ? PausedHighlightSprite : PausedSprite);
		UISpriteObject.GetComponent<SpriteRenderer>().sprite = sprite;
		if (UIBlinkObject != null)
		{
			// Only a stopped watch blinks, to ask the player to resume
			UIBlinkObject.SetActive(blinking && !running);
		}
	}

	public void SetNeedlesActive(bool active)
	{
		if (UINeedlesObject != null)
		{
			UINeedlesObject.SetActive(active);
		}
	}
}
