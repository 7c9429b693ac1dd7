/*
 * A job button that forwards clicks and hovers to its JobsGUIManager, passing itself so the
 * manager can tell which button fired, and lets callers swap its background sprite, text and text
 * colour.
 */
using UnityEngine;

public class JobsButtonGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public GameObject UITextObject;
	public int UIIndex;
	public JobsGUIManager.JobsGUIType GUIType;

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
		// Only the main action reaches the manager; any other click returns false without
		// handling.
		if (mainAction)
		{
			// The cast means a button whose Manager is not a JobsGUIManager throws
			// InvalidCastException.
			JobsGUIManager jobsGUIManager = (JobsGUIManager)Manager;
			return jobsGUIManager.OnClick(this);
		}
		return false;
	}

	public override bool OnHover()
	{
		JobsGUIManager jobsGUIManager = (JobsGUIManager)Manager;
		return jobsGUIManager.OnHover(this);
	}

	public void ChangeBack(Sprite sprite)
	{
		SpriteRenderer spriteRenderer = UISpriteObject.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = sprite;
	}

	public void Change(string text)
	{
		TextMesh textMesh = UITextObject.GetComponent<TextMesh>();
		textMesh.text = text;
	}

	public void ChangeTextColor(Color col)
	{
		TextMesh textMesh = UITextObject.GetComponent<TextMesh>();
		textMesh.color = col;
	}
}
