using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the sprites, strings and colours of the ship upgrades screen (also read by the shipwright
/// and event screens): each upgrade's sprites, the requirement icons and the ship models.
/// </summary>
public class ShipUpgradesGUISingleton : Singleton<ShipUpgradesGUISingleton>
{
	/// <summary>
	/// The icon of one upgrade requirement, named by either screen's requirement enum.
	/// </summary>
	[Serializable]
	public class RequirementGUIElements
	{
		public ShipUpgradesGUIManager.RequirementType Requirement;
		public ShipwrightGUIManager.UpgradeRequirementType Requirement2;
		public Sprite Icon;
	}

	protected ShipUpgradesGUISingleton() { }

	public List<ShipUpgradeGUIElements> Upgrades;
	public List<RequirementGUIElements> Requirement;
	/// <summary>
	/// One ship model per ShipsDB.ShipType, in the enum's order.
	/// </summary>
	public Transform[] ShipPrefabs;

	public Sprite DefaultLevelBack;
	public Sprite CurrentLevelBack;
	public Sprite NextLevelBack;
	public Sprite NoLevelBack;
	public Sprite CurrentLevelDescriptionBack;
	public Sprite NextLevelDescriptionBack;
	public Sprite ResearchButtonActive;
	public Sprite ResearchButtonInactive;
	public Sprite ResearchButtonDisabled;
	public Sprite UpgradeLevelUpIcon;
	public Sprite UpgradeResearchingIcon;
	public float MetRequirementIconAlpha;
	public float UnmetRequirementIconAlpha;
	public Color ActiveButtonColor;
	public Color InactiveButtonColor;
	public Color DisabledButtonColor;
	public string ResearchText;
	public string ResearchingText;
	public string NotResearchableText;

	/// <summary>
	/// The first entry for the upgrade, or null when the list has none.
	/// </summary>
	public ShipUpgradeGUIElements GetGUIElements(ShipsDB.ShipUpgradeType upgrade)
	{
		return Upgrades.FirstOrDefault(u => u.Upgrade == upgrade);
	}
}
