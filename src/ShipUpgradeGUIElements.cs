using System;
using UnityEngine;

/// <summary>
/// The sprites of one ship upgrade (compartment) in each of its looks on the shipwright, ship
/// upgrades and event screens.
/// </summary>
[Serializable]
public class ShipUpgradeGUIElements
{
	public ShipsDB.ShipUpgradeType Upgrade;
	public Sprite InShipSelected;
	public Sprite InShipUnselected;
	public Sprite NotInShipSelected;
	public Sprite NotInShipUnselected;
	public Sprite InstalledSelected;
	public Sprite InstalledUnselected;
	public Sprite UninstalledSelected;
	public Sprite UninstalledUnselected;
	public Sprite NonInstallableSelected;
	public Sprite NonInstallableUnselected;
	public Sprite RequirementSelected;
	public Sprite RequirementUnselected;
	public Sprite TabSelected;
	public Sprite TabUnselected;
}
