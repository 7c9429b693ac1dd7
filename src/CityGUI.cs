/*
 * Holds the sprites and texts that city tooltips draw from, on one shared CityGUISingleton
 * instance. UpgradeGUIElements pairs an upgrade type with its icon, and BuildingLevelGUIElements
 * pairs a building level with its star sprite. Lookups take the first entry whose key matches.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UpgradeGUIElements
{
	public ShipsDB.ShipUpgradeType Upgrade;
	public Sprite Icon;
}

[System.Serializable]
public class BuildingLevelGUIElements
{
	public int Level;
	public Sprite Stars;
}

public class CityGUISingleton : Singleton<CityGUISingleton>
{
	public Sprite PriceUp;
	public Sprite PriceDown;

	public Sprite TavernActive;
	public Sprite TavernInactive;

	public Sprite ShipwrightActive;
	public Sprite ShipwrightInactive;

	public Sprite NewspaperActive;
	public Sprite NewspaperInactive;

	public Sprite MerchantActive;
	public Sprite MerchantInactive;

	public Sprite UpgradeReadyBack;
	public Sprite UpgradeInProgressBack;
	public Sprite NoUpgradeInProgressBack;
	
	public string UpgradeReady;
	public string UpgradeInProgress;
	public string NoUpgradeInProgress;
	public string NoUpgradePossible;
	public string CityNotVisited;

	public List<UpgradeGUIElements> UpgradeElements;
	public List<BuildingLevelGUIElements> BuildingLevelElements;
    public string CityNotVisitedOverText;

	protected CityGUISingleton()
	{
	}
}
