using UnityEngine;

/// <summary>
/// Shared assets for the inventory screen, set in the inspector; one instance serves every
/// inventory GUI component through the singleton accessor.
/// </summary>
public class InventoryGUISingleton : Singleton<InventoryGUISingleton>
{
	protected InventoryGUISingleton() {} // guarantee this will be always a singleton only - can't use the constructor!

	public ObjectIcons[] ObjectGUIElements;

	public Sprite AssignButtonUnselected;
	public Sprite AssignButtonSelected;
	public Sprite AssignButtonDisabled;

	public Sprite AssignedSubIcon;
	public Sprite AssignableSubIconUnselected;
	public Sprite AssignableSubIconSelected;

	public string AssignText;
	public string UnassignText;

	public Color AssignUnselected;
	public Color AssignSelected;
	public Color AssignDisabled;
}
