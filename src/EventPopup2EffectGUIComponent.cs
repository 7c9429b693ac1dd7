/*
 * Shows one effect row of the secondary event popup in one of three layouts, chosen by which Fill
 * overload is called: an icon with text, a crew member's name, class, level and health bar with
 * text, or a row of resource slots. Each overload turns its own groups on and the others off
 * through the private Set...Active helpers, so any Fill fully replaces the previous layout.
 */
using UnityEngine;

/// <summary>
/// Events popup 2, can have effects
/// </summary>
public class EventPopup2EffectGUIComponent : GUIComponent
{
	public GameObject UISpriteEffect; // Sprite
	public GameObject UISpriteTextBack; // Sprite
	public GameObject UITextEffect; // TextMesh
	/// <summary>
	/// The three resource arrays are parallel: slot i uses element i of each, and the slot loop
	/// walks UISpriteResources, so the other two must be at least as long.
	/// </summary>
	public GameObject[] UISpriteResourceBorders; // Sprite
	public GameObject[] UISpriteResources; // Sprite
	public GameObject[] UITextResourcesAmount; // TextMesh
	public GameObject UICrewTextName; // TextMesh
	public GameObject UICrewSpriteClass; // Sprite
	public GameObject UICrewSpriteBorder; // Sprite
	public GameObject UICrewTextLevel; // TextMesh
	public GameObject UICrewLevelObject; // Sprite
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
		UISpriteEffect.SetActive(active);
	}

	private void SetCrewActive(bool active)
	{
		UICrewTextName.SetActive(active);
		UICrewSpriteClass.SetActive(active);
		UICrewTextLevel.SetActive(active);
		UICrewCompHealthBar.SetActive(active);
		UICrewLevelObject.SetActive(active);
		UICrewSpriteBorder.SetActive(active);
	}

	private void SetTextActive(bool active)
	{
		UISpriteTextBack.SetActive(active);
		UITextEffect.SetActive(active);
	}

	private void SetResourceActive(bool active)
	{
		for (int i = 0; i < UISpriteResources.Length; ++i) {
			UISpriteResources[i].SetActive(active);
		}
		for (int i = 0; i < UITextResourcesAmount.Length; ++i) {
			UITextResourcesAmount[i].SetActive(active);
		}
		for (int i = 0; i < UISpriteResourceBorders.Length; ++i) {
			UISpriteResourceBorders[i].SetActive(active);
		}
	}
	
	public void Fill(Sprite icon, string effectText)
	{
		UISpriteEffect.GetComponent<SpriteRenderer>().sprite = icon;
		UITextEffect.GetComponent<TextMesh>().text = effectText;
		SetIconActive(true);
		SetCrewActive(false);
		SetResourceActive(false);
		SetTextActive(true);
	}

	public void Fill(string crewName, Sprite crewClass, int crewLevel, float HPRatio, float HPMaxRatio, string effectText)
	{
		UICrewTextName.GetComponent<TextMesh>().text = crewName;
		UICrewSpriteClass.GetComponent<SpriteRenderer>().sprite = crewClass;
		// A level of 0 leaves the level text empty instead of printing 0.
		UICrewTextLevel.GetComponent<TextMesh>().text = crewLevel == 0 ? string.Empty : crewLevel.ToString();
		HorizScaleSliceController healthMeter = UICrewCompHealthBar.GetComponent<HorizScaleSliceController>();
		healthMeter.SliceFactor = HPRatio;
		healthMeter.ScaleFactor = HPMaxRatio;
		healthMeter.UpdateMaterial();
		UITextEffect.GetComponent<TextMesh>().text = effectText;
		SetIconActive(false);
		SetCrewActive(true);
		SetResourceActive(false);
		SetTextActive(true);
	}

	/// <summary>
	/// Entry k of resources is the amount for the k-th ShipDB.ResourceType value, so the list
	/// follows the enum's order and cannot be longer than it. Nonzero amounts are packed into slots
	/// from left to right and zeros are skipped. With resources [0, 5, -2] and three slots, slot 0
	/// shows type 1, slot 1 shows type 2, and slot 2 is an empty inactive slot. Nonzero amounts
	/// beyond the slot count are not shown.
	/// </summary>
	public void Fill(System.Collections.Generic.List<int> resources)
	{
		UISpriteEffect.GetComponent<SpriteRenderer>().sprite = Singleton<EventGUISingleton>.Instance.ResourcePopup2Icon;
		ShipDB.ResourceType[] availableResources = (ShipDB.ResourceType[])System.Enum.GetValues(typeof(ShipDB.ResourceType));

		SetIconActive(true);
		SetCrewActive(false);
		SetTextActive(false);

		int currentRes = 0;
		for (int i = 0; i < UISpriteResources.Length; ++i) {
			bool resourceFound = false;
			// currentRes persists across slots, so each slot resumes scanning where the previous
			// one stopped.
			while (!resourceFound && currentRes < resources.Count) {
				if (resources[currentRes] != 0) {
					UISpriteResources[i].SetActive(true);
					UITextResourcesAmount[i].SetActive(true);
					UISpriteResourceBorders[i].SetActive(true);
					UISpriteResources[i].GetComponent<SpriteRenderer>().sprite = Singleton<ResourcesGUISingleton>.Instance.GetIcon(availableResources[currentRes], false);
					UITextResourcesAmount[i].GetComponent<TextMesh>().text = Utils.GetSignedNumber(resources[currentRes]);
					UISpriteResourceBorders[i].GetComponent<SpriteRenderer>().sprite = Singleton<EventGUISingleton>.Instance.ResourceSlotPopup2Active;
					resourceFound = true;
				}
				++currentRes;
			}
			// An unused slot keeps its sprite object and border active but clears the sprite,
			// hides the amount and uses the inactive border.
			if (!resourceFound) {
				UISpriteResources[i].SetActive(true);
				UISpriteResources[i].GetComponent<SpriteRenderer>().sprite = null;
				UITextResourcesAmount[i].SetActive(false);
				UISpriteResourceBorders[i].SetActive(true);
				UISpriteResourceBorders[i].GetComponent<SpriteRenderer>().sprite = Singleton<EventGUISingleton>.Instance.ResourceSlotPopup2Inactive;
			}
		}
	}

	/// <summary>
	/// Requires a TooltipComponent on this GameObject.
	/// </summary>
	public void SetTooltip(string tooltipText)
	{
		TooltipComponent tooltip = GetComponent<TooltipComponent>();
		tooltip.TooltipText = tooltipText;
	}
}
