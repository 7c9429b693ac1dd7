/*
 * Fills the main body of the secondary event popup with a description plus one of three things,
 * chosen by the Fill overload: an image, an effect icon with text, or a crew summary with effect
 * text. When the description's TextMesh also carries a TextMeshExtra, the text goes through the
 * TextSizeHelper on Manager with a -1 argument before display; otherwise it is shown as given. The
 * icon and crew parts are optional objects, so the visibility helpers skip any that are null.
 */
using UnityEngine;

/// <summary>
/// Events popup 2, can have effects
/// </summary>
public class EventPopup2GUIComponent : GUIComponent
{
	public GameObject UITextDesctiption; // TextMesh
	public GameObject UISpriteImage; // SpriteRenderer
	public GameObject UISpriteEffect; // SpriteRenderer
	public GameObject UITextEffect; // TextMesh
	public GameObject UICrewTextName; // TextMesh
	public GameObject UICrewSpriteClass; // SpriteRenderer
	public GameObject UICrewTextLevel; // TextMesh
	public GameObject UICrewLevelObject; // Object
	public GameObject UICrewCompHealthBar; // HorizScaleSliceController

	public int UIIndex;
	public EventsGUIManager.EventsGUIType GUIType;
	
	public override int GetGuiID()
	{
		return (int)GUIType;
	}
	
	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	private void SetIconActive(bool active)
	{
		if (UISpriteEffect != null) UISpriteEffect.SetActive(active);
	}

	private void SetCrewActive(bool active)
	{
		if (UICrewTextName != null) UICrewTextName.SetActive(active);
		if (UICrewSpriteClass != null) UICrewSpriteClass.SetActive(active);
		if (UICrewTextLevel != null) UICrewTextLevel.SetActive(active);
		if (UICrewCompHealthBar != null) UICrewCompHealthBar.SetActive(active);
		if (UICrewLevelObject != null) UICrewLevelObject.SetActive(active);
	}
	
	/// <summary>
	/// The only overload that sets UISpriteImage; it blanks the effect text and hides the icon and
	/// crew parts, leaving the description and image.
	/// </summary>
	public void Fill(string description, Sprite image)
	{
		if (UITextEffect != null) UITextEffect.GetComponent<TextMesh>().text = string.Empty;
		TextMesh textMesh = UITextDesctiption.GetComponent<TextMesh>();
		TextMeshExtra textExtra = UITextDesctiption.GetComponent<TextMeshExtra>();
		if(textExtra != null) {
			TextSizeHelper helper = Manager.GetComponent<TextSizeHelper>();
			textMesh.text = helper.GetTextInBounds(description, -1);
		} else {
			textMesh.text = description;
		}
		UISpriteImage.GetComponent<SpriteRenderer>().sprite = image;
		SetIconActive(false);
		SetCrewActive(false);
	}

	/// <summary>
	/// This overload writes to UISpriteEffect and UITextEffect directly, not through the
	/// null-checking helper, so both must be assigned on prefabs that use it.
	/// </summary>
	public void Fill(string description, Sprite icon, string effectText)
	{
		UISpriteEffect.GetComponent<SpriteRenderer>().sprite = icon;
		UITextEffect.GetComponent<TextMesh>().text = effectText;
		TextMesh textMesh = UITextDesctiption.GetComponent<TextMesh>();
		TextMeshExtra textExtra = UITextDesctiption.GetComponent<TextMeshExtra>();
		if(textExtra != null) {
			TextSizeHelper helper = Manager.GetComponent<TextSizeHelper>();
			textMesh.text = helper.GetTextInBounds(description, -1);
		} else {
			textMesh.text = description;
		}
		SetIconActive(true);
		SetCrewActive(false);
	}

	/// <summary>
	/// Uses every crew object and UITextEffect directly, so a prefab using this overload needs them
	/// all; a crewLevel of 0 shows an empty level text.
	/// </summary>
	public void Fill(string description, string crewName, Sprite crewClass, int crewLevel, float HPRatio, float HPMaxRatio, string effectText)
	{
		UICrewTextName.GetComponent<TextMesh>().text = crewName;
		UICrewSpriteClass.GetComponent<SpriteRenderer>().sprite = crewClass;
		UICrewTextLevel.GetComponent<TextMesh>().text = crewLevel == 0 ? string.Empty : crewLevel.ToString();
		HorizScaleSliceController healthMeter = UICrewCompHealthBar.GetComponent<HorizScaleSliceController>();
		healthMeter.SliceFactor = HPRatio;
		healthMeter.ScaleFactor = HPMaxRatio;
		healthMeter.UpdateMaterial();
		UITextEffect.GetComponent<TextMesh>().text = effectText;
		TextMesh textMesh = UITextDesctiption.GetComponent<TextMesh>();
		TextMeshExtra textExtra = UITextDesctiption.GetComponent<TextMeshExtra>();
		if(textExtra != null) {
			TextSizeHelper helper = Manager.GetComponent<TextSizeHelper>();
			textMesh.text = helper.GetTextInBounds(description, -1);
		} else {
			textMesh.text = description;
		}
		SetIconActive(false);
		SetCrewActive(true);
	}
}
