/*
 * A slot on the tavern screen that forwards drag-over and drop events to the owning
 * TavernGUIManager. It switches its box sprite and caption between active, highlighted and
 * inactive looks taken from TavernCrewSlotSingleton.
 */
using UnityEngine;

public class TavernCrewSlotGUIComponent : GUIComponent
{
	public GameObject UISpriteBox;
	public GameObject UITextCaption;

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

	/// <summary>
	/// Returns the manager's result for this slot.
	/// </summary>
	public override bool OnDragOver()
	{
		TavernGUIManager manager = (TavernGUIManager)Manager;
		return manager.OnDragOver(this);
	}

	public override bool OnDrop()
	{
		TavernGUIManager manager = (TavernGUIManager)Manager;
		return manager.OnDrop(this);
	}

	/// <summary>
	/// highlight matters only when active is true; an inactive slot always shows the inactive
	/// sprite. The caption's color and text depend on active alone.
	/// </summary>
	public void SetSlotActive(bool active, bool highlight)
	{
		if (active)
		{
			if (highlight)
			{
				UISpriteBox.GetComponent<SpriteRenderer>().sprite = Singleton<TavernCrewSlotSingleton>.Instance.HighlightSprite;
			}
			else
			{
				UISpriteBox.GetComponent<SpriteRenderer>().sprite = Singleton<TavernCrewSlotSingleton>.Instance.ActiveSprite;
			}
		}
		else
		{
			UISpriteBox.GetComponent<SpriteRenderer>().sprite = Singleton<TavernCrewSlotSingleton>.Instance.InactiveSprite;
		}

		TextMesh text = UITextCaption.GetComponent<TextMesh>();
		text.color = active ? Singleton<TavernCrewSlotSingleton>.Instance.ActiveTextColor
			: Singleton<TavernCrewSlotSingleton>.Instance.InactiveTextColor;
		text.text = active ? Singleton<TavernCrewSlotSingleton>.Instance.ActiveText
			: Singleton<TavernCrewSlotSingleton>.Instance.InactiveText;
	}
}
