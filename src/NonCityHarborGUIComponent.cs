/*
 * Defines three widgets for the non-city harbor popup: a header image, an option row and a help
 * button. Each one reports its HarborGUIType as its GUI ID and its UIIndex as its index, and the
 * manager uses these to find it. The option and help widgets pass hover and main clicks to the
 * manager, which decides whether to accept them.
 */
using UnityEngine;

public class NonCityHarborHeaderGUIComponent : GUIComponent {
	public GameObject UISpriteImage;
	public int UIIndex;
	public NonCityHarborGUIManager.HarborGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public void SetImage(Sprite image)
	{
		// Expects a SpriteRenderer on UISpriteImage.
		SpriteRenderer sprite = UISpriteImage.GetComponent<SpriteRenderer>();
		sprite.sprite = image;
	}
}

public class NonCityHarborOptionGUIComponent : GUIComponent {
	public GameObject UITextDescription;
	public GameObject UISpriteLeft;
	public GameObject UISpriteRight;
	public GameObject UITextBoxRight;
	public GameObject UITextRight;
	public GameObject UISpritePrice;
	public GameObject UITextPrice;
	public int UIIndex;
	public NonCityHarborGUIManager.HarborGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)GUIType;
	}
	
	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	/// <summary>
	/// Manager must be a NonCityHarborGUIManager, or the cast throws; the manager decides whether
	/// the hover counts.
	/// </summary>
	public override bool OnHover()
	{
		NonCityHarborGUIManager manager = (NonCityHarborGUIManager)Manager;
		return manager.OnMouseOver(this);
	}
	
	/// <summary>
	/// Only the main action reaches the manager; any other click is rejected.
	/// </summary>
	public override bool OnClick(bool mainAction)
	{
		if (mainAction) {
			NonCityHarborGUIManager manager = (NonCityHarborGUIManager)Manager;
			return manager.OnClick(this);
		} else {
			return false;
		}
	}

	/// <summary>
	/// Redraws the row. The text colour follows enabled, and null icons clear their sprites. A
	/// rightNumber of -1 hides the right number box, and a price of 0 hides both the price icon and
	/// the price text. Example: a price of 25 shows "25$".
	/// </summary>
	public void Change(bool enabled, string description, Sprite leftIcon = null, int price = 0, Sprite rightIcon = null, int rightNumber = -1)
	{
		TextMesh UITextDescriptionText = UITextDescription.GetComponent<TextMesh>();
		UITextDescriptionText.text = description;
		UITextDescriptionText.color = enabled ? NonCityHarborGUISingleton.Instance.EnabledOptionTextColor : NonCityHarborGUISingleton.Instance.DisabledOptionTextColor;
		
		SpriteRenderer spriteLeft = UISpriteLeft.GetComponent<SpriteRenderer>();
		spriteLeft.sprite = leftIcon;

		SpriteRenderer spriteRight = UISpriteRight.GetComponent<SpriteRenderer>();
		spriteRight.sprite = rightIcon;

		if (rightNumber != -1) {
			UITextBoxRight.SetActive(true);
			TextMesh UITextRightText = UITextRight.GetComponent<TextMesh>();
			UITextRightText.text = rightNumber.ToString();
		} else {
			UITextBoxRight.SetActive(false);
		}

		if (price != 0) {
			UISpritePrice.SetActive(true);
			UITextPrice.SetActive(true);
			TextMesh UITextPriceText = UITextPrice.GetComponent<TextMesh>();
			UITextPriceText.text = price.ToString()+"$";
		} else {
			UISpritePrice.SetActive(false);
			UITextPrice.SetActive(false);
		}
	}
}

public class NonCityHarborHelpGUIComponent : GUIComponent {
	public GameObject UIHighlightObject;
	public int UIIndex;
	public NonCityHarborGUIManager.HarborGUIType GUIType;
	
	public override int GetGuiID()
	{
		return (int)GUIType;
	}
	
	public override int GetGuiIndex()
	{
		return UIIndex;
	}
	
	public override bool OnHover()
	{
		NonCityHarborGUIManager manager = (NonCityHarborGUIManager)Manager;
		return manager.OnMouseOver(this);
	}
	
	public override bool OnClick(bool mainAction)
	{
		if (mainAction) {
			NonCityHarborGUIManager manager = (NonCityHarborGUIManager)Manager;
			return manager.OnClick(this);
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Swaps the sprite on the highlight object; the manager chooses the disabled, idle or
	/// highlighted sprite.
	/// </summary>
	public void Change(Sprite sprite)
	{
		SpriteRenderer highlight = UIHighlightObject.GetComponent<SpriteRenderer>();
		highlight.sprite = sprite;
	}
	
	/// <summary>
	/// Toggles that same object, so hiding it also hides whatever sprite Change set.
	/// </summary>
	public void ShowHighlight(bool highlighted)
	{
		UIHighlightObject.SetActive(highlighted);
	}
}
