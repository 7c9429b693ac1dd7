/*
 * Draws one selectable option row of an event popup and passes its input to the owning
 * EventsGUIManager. Fill writes the description and decides which optional groups appear: the
 * required skill with its minimum level, and the success chance. SetEnabled then restyles the row
 * with colors, sprites and alpha values shared through EventGUISingleton. The manager tells rows
 * apart by GetGuiID, which is GUIType cast to int, and by GetGuiIndex, which is the UIIndex set on
 * the object.
 */
using UnityEngine;

public class EventOptionGUIComponent : GUIComponent
{
	public GameObject UISpriteBackground; // SpriteRenderer
	public GameObject UITextDescription; // TextMesh
	public GameObject UISpriteMinLevelBack; // SpriteRenderer
	public GameObject UITextMinLevel; // TextMesh
	public GameObject UISpriteRequiredSkill; // SpriteRenderer
	public GameObject UITextChance; // TextMesh
	public GameObject UIGroupMinSkill; // Object
	public GameObject UIGroupChance; // Object
	public GameObject UISpriteOverlay; // Object

	/// <summary>
	/// Position of this row among rows of the same GUIType; GetGuiIndex returns it so the manager
	/// can tell those rows apart.
	/// </summary>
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

	public override bool OnHover()
	{
		// The cast throws if Manager is not an EventsGUIManager, so these rows must be attached to
		// that manager; its answer is returned unchanged.
		EventsGUIManager manager = (EventsGUIManager)Manager;
		return manager.OnMouseOver(this);
	}

	public override bool OnClick(bool mainAction)
	{
		// Only the main action reaches the manager; any other click returns false without touching
		// it.
		if (mainAction) {
			EventsGUIManager manager = (EventsGUIManager)Manager;
			return manager.OnClick(this);
		}
		return false;
	}

	/// <summary>
	/// GetComponentsInChildren includes obj itself and by default skips inactive objects, so a
	/// group hidden by Fill keeps its old alpha until it is shown and SetEnabled runs again.
	/// </summary>
	private void ChangeAlphaToAllSprites(GameObject obj, float alpha)
	{
		SpriteRenderer[] children = obj.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer child in children) {
			Color color = child.color;
			color.a = alpha;
			child.color = color;
		}
	}

	private void ChangeAlphaToAllTexts(GameObject obj, float alpha)
	{
		TextMesh[] children = obj.GetComponentsInChildren<TextMesh>();
		foreach (TextMesh child in children) {
			Color color = child.color;
			color.a = alpha;
			child.color = color;
		}
	}

	/// <summary>
	/// The values -1 and null mean absent. Fill("Repair", 75, 3, icon) shows the skill group with
	/// level text 3 and the chance group with 75, while Fill("Leave") hides both groups; minLevel
	/// is ignored whenever skillIcon is null.
	/// </summary>
	public void Fill(string desc, int chance = -1, int minLevel = -1, Sprite skillIcon = null)
	{
		UITextDescription.GetComponent<TextMesh>().text = desc;

		if (skillIcon == null) {
			UIGroupMinSkill.SetActive(false);
		} else {
			UIGroupMinSkill.SetActive(true);

			// With a skill icon but no level, the level text is cleared and its backing sprite
			// hidden, so a level from an earlier Fill does not linger.
			if (minLevel != -1) {
				UITextMinLevel.GetComponent<TextMesh>().text = minLevel.ToString();
				UISpriteMinLevelBack.SetActive(true);
			} else {
				UITextMinLevel.GetComponent<TextMesh>().text = string.Empty;
				UISpriteMinLevelBack.SetActive(false);
			}

			UISpriteRequiredSkill.GetComponent<SpriteRenderer>().sprite = skillIcon;
		}

		if (chance == -1) {
			UIGroupChance.SetActive(false);
		} else {
			UIGroupChance.SetActive(true);
			UITextChance.GetComponent<TextMesh>().text = chance.ToString();
		}
	}

	/// <summary>
	/// Disabled wins over highlight: SetEnabled(false, true, true) still uses the inactive look and
	/// hides the overlay. Blinking only shows the overlay in the enabled, non-highlighted state,
	/// and the overlay object is optional.
	/// </summary>
	public void SetEnabled(bool enabled, bool highlight, bool blinking)
	{
		if (!enabled) {
			UISpriteBackground.GetComponent<SpriteRenderer>().sprite = Singleton<EventGUISingleton>.Instance.InactiveOptionBack;
			UITextDescription.GetComponent<TextMesh>().color = Singleton<EventGUISingleton>.Instance.InactiveTextColor;

			ChangeAlphaToAllSprites(UIGroupMinSkill, Singleton<EventGUISingleton>.Instance.DisabledSpriteAlpha);
			ChangeAlphaToAllSprites(UIGroupChance, Singleton<EventGUISingleton>.Instance.DisabledSpriteAlpha);

			ChangeAlphaToAllTexts(UIGroupMinSkill, Singleton<EventGUISingleton>.Instance.DisabledSpriteAlpha);
			ChangeAlphaToAllTexts(UIGroupChance, Singleton<EventGUISingleton>.Instance.DisabledSpriteAlpha);

			if (UISpriteOverlay != null) UISpriteOverlay.SetActive(false);
		} else if (highlight) {
			UISpriteBackground.GetComponent<SpriteRenderer>().sprite = Singleton<EventGUISingleton>.Instance.SelectedOptionBack;
			UITextDescription.GetComponent<TextMesh>().color = Singleton<EventGUISingleton>.Instance.SelectedTextColor;

			ChangeAlphaToAllSprites(UIGroupMinSkill, Singleton<EventGUISingleton>.Instance.EnabledSpriteAlpha);
			ChangeAlphaToAllSprites(UIGroupChance, Singleton<EventGUISingleton>.Instance.EnabledSpriteAlpha);

			ChangeAlphaToAllTexts(UIGroupMinSkill, Singleton<EventGUISingleton>.Instance.EnabledSpriteAlpha);
			ChangeAlphaToAllTexts(UIGroupChance, Singleton<EventGUISingleton>.Instance.EnabledSpriteAlpha);

			if (UISpriteOverlay != null) UISpriteOverlay.SetActive(false);
		} else {
			UISpriteBackground.GetComponent<SpriteRenderer>().sprite = Singleton<EventGUISingleton>.Instance.UnselectedOptionBack;
			UITextDescription.GetComponent<TextMesh>().color = Singleton<EventGUISingleton>.Instance.UnselectedTextColor;

			ChangeAlphaToAllSprites(UIGroupMinSkill, Singleton<EventGUISingleton>.Instance.EnabledSpriteAlpha);
			ChangeAlphaToAllSprites(UIGroupChance, Singleton<EventGUISingleton>.Instance.EnabledSpriteAlpha);

			ChangeAlphaToAllTexts(UIGroupMinSkill, Singleton<EventGUISingleton>.Instance.EnabledSpriteAlpha);
			ChangeAlphaToAllTexts(UIGroupChance, Singleton<EventGUISingleton>.Instance.EnabledSpriteAlpha);

			if (UISpriteOverlay != null) UISpriteOverlay.SetActive(blinking);
		}
	}

	/// <summary>
	/// Needs a TooltipComponent on this same GameObject; without one, GetComponent returns null and
	/// the assignment throws.
	/// </summary>
	public void SetTooltip(string tooltipText)
	{
		TooltipComponent tooltip = GetComponent<TooltipComponent>();
		tooltip.TooltipText = tooltipText;
	}
}
