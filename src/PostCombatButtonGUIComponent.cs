using UnityEngine;

/// <summary>
/// Post combat button GI component.
/// </summary>
public class PostCombatButtonGUIComponent : GUIComponent 
{
	public GameObject UISpriteObject;
	public int UIIndex;
	public PostCombatGUIManager.PostCombatGUIType GUIType;

	/// <summary>
	/// Get the GUI ID.
	/// </summary>
	/// <returns>The GUI ID.</returns>
	public override int GetGuiID()
	{
		// The GUI type's enum value serves as the GUI ID, so reordering the enum changes the IDs.
		return (int)GUIType;
	}

	/// <summary>
	/// Get the index of the GUI.
	/// </summary>
	/// <returns>The GUI index.</returns>
	public override int GetGuiIndex()
	{
		// UIIndex tells apart buttons that share the same GUIType.
		return UIIndex;
	}

	/// <summary>
	/// On left-click action, when hovering on this component.
	/// </summary>
	/// <param name="mainAction">If set to <c>true</c> main action.</param>
	public override bool OnClick(bool mainAction)
	{
		// Only the main action reaches the manager; any other click reports the event as
		// unhandled.
		if (mainAction) {
			// The cast assumes this button is owned by a PostCombatGUIManager and throws if
			// Manager is another type.
			PostCombatGUIManager manager = (PostCombatGUIManager)Manager;
			return manager.OnClick(this);
		}
		return false;
	}
	/// <summary>
	/// On left-click-and-hold action, when hovering on this component.
	/// </summary>
	/// <param name="mainAction">If set to <c>true</c> main action.</param>
	public override bool OnClickHold(bool mainAction)
	{
		if (mainAction) {
			PostCombatGUIManager manager = (PostCombatGUIManager)Manager;
			return manager.OnClickHold(this);
		}	
		return false;
	}
	/// <summary>
	/// On hover action, when hovering on this component.
	/// </summary>
	public override bool OnHover()
	{
		// Hover is always forwarded, with no main-action check.
		PostCombatGUIManager manager = (PostCombatGUIManager)Manager;
		return manager.OnHover(this);
	}
	
	/// <summary>
	/// Change the sprite.
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	public void Change(Sprite sprite)
	{
		SpriteRenderer sprite_rd = UISpriteObject.GetComponent<SpriteRenderer> ();
		sprite_rd.sprite = sprite;
	}
}
