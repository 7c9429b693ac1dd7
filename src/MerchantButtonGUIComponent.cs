/*
 * A merchant button that forwards main-action clicks, click-holds and every hover to its manager,
 * cast to MerchantGUIManager. It also lets that manager change its text, text colour and
 * background sprite. Secondary actions return false without reaching the manager, and the cast
 * throws if Manager is some other type.
 */
using UnityEngine;

public class MerchantButtonGUIComponent : GUIComponent
{
	public GameObject UITextObject;
	public GameObject UISpriteObject;
	public int UIIndex;
	public MerchantGUIManager.MerchantGUIType GUIType;

	/// <summary>
	/// The enum value as int is the ID by which the manager groups components.
	/// </summary>
	public override int GetGuiID()
	{
		return (int) GUIType;
	}
	
	public override int GetGuiIndex()
	{
		return UIIndex;
	}
	
	public override bool OnClick (bool mainAction)
	{
		if(mainAction)
		{
			MerchantGUIManager gui = (MerchantGUIManager) Manager;
			
			return gui.OnClick(this);
		}
		return false;
	}
	
	public override bool OnClickHold (bool mainAction)
	{
		if(mainAction)
		{
			MerchantGUIManager gui = (MerchantGUIManager) Manager;
			
			return gui.OnClickHold(this);
		}
		return false;
	}
	
	public override bool OnHover ()
	{
		MerchantGUIManager gui = (MerchantGUIManager) Manager;
		
		return gui.OnHover(this);
	}

	public void SetColor(Color color)
	{
		TextMesh textmesh = UITextObject.GetComponent<TextMesh>();
		textmesh.color = color;
	}

	public void ChangeBack(Sprite sprite)
	{
		SpriteRenderer renderer = UISpriteObject.GetComponent<SpriteRenderer>();
		renderer.sprite = sprite;
	}
	
	public void ChangeText(string text)
	{
		TextMesh textmesh = UITextObject.GetComponent<TextMesh>();
		textmesh.text = text;
	}
}
