/*
 * Drives one harbor marker on the navigation map: it builds the marker's tooltips from the static
 * and save databases, shows or hides it by harbor type and discovery, swaps its sprite while
 * hovered or chosen as route end, and performs the resource actions at the harbor. Init activates
 * the object, which runs OnEnable to subscribe to date changes, and then calls OnLevelLoaded. Each
 * date change re-checks visibility and marks the tooltip dirty, and LateUpdate rebuilds it at most
 * once per frame. Hunting, water finding and wood chopping each roll a random amount, add it to
 * the ship and stamp today's date on the harbor record.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class CityComponent : MonoBehaviour
{
    /// <summary>
    /// Key of the static city record. For CustomSafeDock the displayed name comes instead from the
    /// save's harbor list, matched on IDSafeDock.
    /// </summary>
    public CityDB.CityID City;
    public int IDSafeDock;
    public Sprite UnselectedIcon;
    public Sprite SelectedIcon;
    public GameObject BlinkObject;

    GameStaticDB gameStaticDB;
    GameDB gameDB;
    SimulationEventManager simEventManager;

    NavigationSoundController sound;

    private bool hovered;
    private bool destination;

    private SpriteRenderer spriteRenderer;

    private ShipNavigation ship;

    /// <summary>
    /// Dirty flag: set by UpdateCityTooltip and consumed in LateUpdate, so several requests in one
    /// frame cause a single rebuild.
    /// </summary>
    private bool updateCityTooltip;

    /// <summary>
    /// Tooltip keys are looked up by their string hash, computed once per instance.
    /// </summary>
    int tp_CITYMAP_00 = "CITYMAP_00".GetHashCode();
    int tp_CITYMAP_01 = "CITYMAP_01".GetHashCode();
    int tp_CITYMAP_02 = "CITYMAP_02".GetHashCode();

    private string GetCityName()
    {
        if (City == CityDB.CityID.CustomSafeDock)
        {
            // First throws if no harbor in the save has this IDSafeDock, so a CustomSafeDock
            // marker needs a matching entry.
            var harbor = gameDB.NonCityHarbors.Harbors.First(s => s.IDSafeDock == IDSafeDock);
            return harbor.Name;
        }
        else
        {
            var city = gameStaticDB.GetCityRecord(City);
            return city.Name;
        }
    }

    private void OnLevelLoaded()
    {
        gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;
        gameDB = Singleton<LevelManager>.Instance.gameDB;
        
        sound = FindObjectOfType<NavigationSoundController>();

        ship = Singleton<DBUtils>.Instance.ShipNavigation;

        CityDB city = gameStaticDB.GetCityRecord(City);
        HarborTypeDB harborType = gameStaticDB.GetHarborTypeRecord(city.HarborType);

        // Format strings come from the nearest TooltipCache up the hierarchy. Each is formatted
        // with one value: the bold name, then the harbor type name, then its description.
        TooltipCache tc = gameObject.GetComponentInParents<TooltipCache>();
        
        TooltipComponent cityTooltip = GetComponent<TooltipComponent>();
        if (cityTooltip != null)
        {        
            string tooltip = "";
            tooltip += string.Format(tc.GetTooltip(tp_CITYMAP_00), GetCityName().ToBold());
            tooltip += "\n";
            tooltip += string.Format(tc.GetTooltip(tp_CITYMAP_01), harborType.Name);
            tooltip += "\n";
            tooltip += "----\n";
            tooltip += string.Format(tc.GetTooltip(tp_CITYMAP_02), harborType.Description);
            cityTooltip.TooltipText = tooltip;
        }

        // Only marks the price tooltip dirty; it is built in LateUpdate, after the fields above
        // are assigned.
        UpdateCityTooltip();

        // Fetched before SetVisibility can deactivate the children, because GetComponentInChildren
        // without includeInactive skips inactive objects.
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        spriteRenderer.sprite = UnselectedIcon;

        // Plain cities start visible. Every other harbor type starts hidden, and CheckVisibility
        // may reveal it straight away.
        SetVisibility(city.HarborType == HarborTypeDB.HarborTypeID.City);

        CheckVisibility();
    }

    public void Init()
    {
        // Activating first runs OnEnable when the object was inactive, so simEventManager is set
        // before any date change or harbor action uses it.
        gameObject.SetActive(true);
        OnLevelLoaded();
    }

    void OnEnable()
    {
        simEventManager = (SimulationEventManager)FindObjectOfType(typeof(SimulationEventManager));
        // OnDisable unsubscribes using this same manager reference, so the listener follows the
        // enabled state.
        simEventManager.RegisterTo(OnDateChanged, SimulationEventManager.SimulationEvent.DateChanged);
    }

    void OnDisable()
    {
        simEventManager.UnregisterTo(OnDateChanged, SimulationEventManager.SimulationEvent.DateChanged);
    }

    private void UpdateCityTooltip()
    {
        updateCityTooltip = true;
    }

    private void UpdateCityTooltipImmediate()
    {
        TooltipCityComponent cityTooltip = GetComponent<TooltipCityComponent>();
        if (cityTooltip != null)
        {
            CityDB city = gameStaticDB.GetCityRecord(City);
            cityTooltip.City = city.Name;

            CityHarbor cityHarbor = gameDB.CityHarbors.Cities.First(c => c.City == City);

            // The blubber price is derived from the oil price: with a ratio of 0.5 and an oil
            // price of 40, the tooltip shows 20.
            cityTooltip.BlubberPrice = gameStaticDB.Ships.BlubberOilPriceRatio * cityHarbor.OilPrice;
            cityTooltip.OilPrice = cityHarbor.OilPrice;

            // One trend picks the arrow for both prices. A trend that is neither decreasing nor
            // increasing clears all four arrow slots.
            if (cityHarbor.PricesTrend == CityHarbor.OilPriceTrend.Decreasing)
            {
                cityTooltip.BlubberPriceUp = null;
                cityTooltip.BlubberPriceDown = CityGUISingleton.Instance.PriceDown;

                cityTooltip.OilPriceUp = null;
                cityTooltip.OilPriceDown = CityGUISingleton.Instance.PriceDown;
            }
            else if (cityHarbor.PricesTrend == CityHarbor.OilPriceTrend.Increasing)
            {
                cityTooltip.BlubberPriceUp = CityGUISingleton.Instance.PriceUp;
                cityTooltip.BlubberPriceDown = null;

                cityTooltip.OilPriceUp = CityGUISingleton.Instance.PriceUp;
                cityTooltip.OilPriceDown = null;
            }
            else
            {
                cityTooltip.BlubberPriceUp = null;
                cityTooltip.BlubberPriceDown = null;

                cityTooltip.OilPriceUp = null;
                cityTooltip.OilPriceDown = null;
            }

            bool cityVisited = cityHarbor.Visited;
            
            // An unvisited harbor shows every building as inactive with the not-visited overlay
            // text and hides the real levels.
            if (!cityVisited)
            {
                cityTooltip.TavernIcon = CityGUISingleton.Instance.TavernInactive;
                cityTooltip.TavernLevelStars = null;
                cityTooltip.TavernIconOverText = CityGUISingleton.Instance.CityNotVisitedOverText;
                
                cityTooltip.ShipwrightIcon = CityGUISingleton.Instance.ShipwrightInactive;
                cityTooltip.ShipwrightLevelStars = null;
                cityTooltip.ShipwrightIconOverText = CityGUISingleton.Instance.CityNotVisitedOverText;

                cityTooltip.NewspaperIcon = CityGUISingleton.Instance.NewspaperInactive;
                cityTooltip.NewspaperLevelStars = null;
                cityTooltip.NewspaperIconOverText = CityGUISingleton.Instance.CityNotVisitedOverText;

                cityTooltip.MerchantIcon = CityGUISingleton.Instance.MerchantInactive;
                cityTooltip.MerchantLevelStars = null;
                cityTooltip.MerchantIconOverText = CityGUISingleton.Instance.CityNotVisitedOverText;

                cityTooltip.UpgradeBack = CityGUISingleton.Instance.NoUpgradeInProgressBack;
                cityTooltip.UpgradeIcon = null;
                cityTooltip.UpgradeText = CityGUISingleton.Instance.CityNotVisited;
            }
            else
            {
                if (city.TavernLevel > 0)
                {
                    cityTooltip.TavernIcon = CityGUISingleton.Instance.TavernActive;
                    // First throws if BuildingLevelElements has no entry for this level, so that
                    // list must cover every building level above 0 that is in use.
                    cityTooltip.TavernLevelStars = CityGUISingleton.Instance.BuildingLevelElements.First(l => l.Level == city.TavernLevel).Stars;
                }
                else
                {
                    cityTooltip.TavernIcon = CityGUISingleton.Instance.TavernInactive;
                    cityTooltip.TavernLevelStars = null;
                }
                cityTooltip.TavernIconOverText = "";

                if (city.ShipwrightLevel > 0)
                {
                    cityTooltip.ShipwrightIcon = CityGUISingleton.Instance.ShipwrightActive;
                    cityTooltip.ShipwrightLevelStars = CityGUISingleton.Instance.BuildingLevelElements.First(l => l.Level == city.ShipwrightLevel).Stars;
                }
                else
                {
                    cityTooltip.ShipwrightIcon = CityGUISingleton.Instance.ShipwrightInactive;
                    cityTooltip.ShipwrightLevelStars = null;
                }
                cityTooltip.ShipwrightIconOverText = "";

                if (city.NewspaperLevel > 0)
                {
                    cityTooltip.NewspaperIcon = CityGUISingleton.Instance.NewspaperActive;
                    cityTooltip.NewspaperLevelStars = CityGUISingleton.Instance.BuildingLevelElements.First(l => l.Level == city.NewspaperLevel).Stars;
                }
                else
                {
                    cityTooltip.NewspaperIcon = CityGUISingleton.Instance.NewspaperInactive;
                    cityTooltip.NewspaperLevelStars = null;
                }
                cityTooltip.NewspaperIconOverText = "";

                if (city.MerchantLevel > 0)
                {
                    cityTooltip.MerchantIcon = CityGUISingleton.Instance.MerchantActive;
                    cityTooltip.MerchantLevelStars = CityGUISingleton.Instance.BuildingLevelElements.First(l => l.Level == city.MerchantLevel).Stars;
                }
                else
                {
                    cityTooltip.MerchantIcon = CityGUISingleton.Instance.MerchantInactive;
                    cityTooltip.MerchantLevelStars = null;
                }
                cityTooltip.MerchantIconOverText = "";

				// Upgrade status is shown only from shipwright level 3 up; below that, the tooltip
				// says no upgrade is possible.
				if (city.ShipwrightLevel < 3)
				{
					cityTooltip.UpgradeBack = CityGUISingleton.Instance.NoUpgradeInProgressBack;
                    cityTooltip.UpgradeIcon = null;
                    cityTooltip.UpgradeText = CityGUISingleton.Instance.NoUpgradePossible;
				}
				else
				{
					List<ShipsDB.ShipUpgradeType> upgradesToInstall = Singleton<DBUtils>.Instance.GetUpgradesToInstall(City);
					List<ShipsDB.ShipUpgradeType> upgradesInResearch = Singleton<DBUtils>.Instance.GetResearchingUpgradesInCity(City);
					// A ready upgrade takes priority over one in research. In each case only the
					// first list entry's icon is shown.
					if (upgradesToInstall.Count > 0)
					{
						cityTooltip.UpgradeBack = CityGUISingleton.Instance.UpgradeReadyBack;
						cityTooltip.UpgradeIcon = CityGUISingleton.Instance.UpgradeElements.First(u => u.Upgrade == upgradesToInstall[0]).Icon;
						cityTooltip.UpgradeText = CityGUISingleton.Instance.UpgradeReady;
					}
					else if (upgradesInResearch.Count > 0)
					{
						TimeStamp endDate = Singleton<DBUtils>.Instance.GetResearchEndDate(upgradesInResearch[0], City);
						// Remaining research time in whole days. TimeSpan.Days truncates, so 10
						// days and 5 hours shows as 10.
						TimeSpan ts = endDate.GetDateTime().Subtract(gameDB.CurrentTime.GetDateTime());

						cityTooltip.UpgradeBack = CityGUISingleton.Instance.UpgradeInProgressBack;
						cityTooltip.UpgradeIcon = CityGUISingleton.Instance.UpgradeElements.First(u => u.Upgrade == upgradesInResearch[0]).Icon;
						cityTooltip.UpgradeText = String.Format(CityGUISingleton.Instance.UpgradeInProgress, ts.Days.ToString());
					}
					else
					{
						cityTooltip.UpgradeBack = CityGUISingleton.Instance.NoUpgradeInProgressBack;
						cityTooltip.UpgradeIcon = null;
						cityTooltip.UpgradeText = CityGUISingleton.Instance.NoUpgradeInProgress;
					}
				}
            }
        }
    }

    private void CheckVisibility()
    {
        CityDB harbor = gameStaticDB.GetCityRecord(City);

        // Unknown harbors are never revealed here, and safe docks are revealed only while the
        // SafeDocking skill is active.
        if (harbor.HarborType == HarborTypeDB.HarborTypeID.Unknown)
            return;

        if (harbor.HarborType == HarborTypeDB.HarborTypeID.SafeDock &&
            !Singleton<DBUtils>.Instance.IsSkillActive(SkillsDB.SkillLevelType.SafeDocking))
            return;

        NonCityHarbor safeDock = gameDB.NonCityHarbors.GetHarborFromCity(City, IDSafeDock);

        // A hidden harbor that has been discovered is revealed. A missing record, or one already
        // visible, leaves the marker as it is.
        if (safeDock != null && !safeDock.Visible && safeDock.Discovered)
        {
            SetVisibility(true);
            safeDock.Discovered = true;
        }
    }

    private void OnDateChanged()
    {        
        CheckVisibility();

        UpdateCityTooltip();
    }

    private void SetVisibility(bool isVisible)
    {
        // Hiding disables the collider, so hover and route-end checks no longer match, and
        // deactivates every direct child. The state is also written to the harbor record when one
        // exists.
        GetComponent<Collider2D>().enabled = isVisible;

        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject go = transform.GetChild(i).gameObject;
            go.SetActive(isVisible);
        }

        NonCityHarbor nonCityHarbor = gameDB.NonCityHarbors.GetHarborFromCity(City, IDSafeDock);
        if (nonCityHarbor != null)
        {
            nonCityHarbor.Visible = isVisible;
        }
    }

    public int GetOilTreatmentCost()
    {
        float blubber = gameDB.Ship.Blubber;
        int cash = gameDB.Captain.Cash;

        // Treatment costs 3 per barrel and is capped by cash: with 10 blubber and 12 cash, 4
        // barrels are treated at a cost of 12.
        float barrels = Mathf.Min(blubber, cash / 3.0f);
        return (int)(barrels * 3.0f);
    }

    public int GetOil()
    {
        float blubber = gameDB.Ship.Blubber;
        int cash = gameDB.Captain.Cash;

        float barrels = Mathf.Min(blubber, cash / 3.0f);
        // Uses the same barrel count as GetOilTreatmentCost. The barrels are removed from blubber,
        // barrels times the base conversion rate is added as oil, and the charge is rounded to
        // whole cash.
        float oil = barrels * gameStaticDB.Ships.BaseBlubberToOilConversionRate;

        gameDB.Ship.Oil += oil;
        gameDB.Ship.Blubber -= barrels;

        Singleton<DBUtils>.Instance.AddCash(-(Mathf.RoundToInt(barrels * 3.0f)));

        Debug.Log("Get Oil from Blubber");

        // The returned amount is truncated; the stored oil keeps the fraction.
        return (int)oil;
    }

    public int GetMaxHuntFood()
    {
        bool hireNeeded;
        CrewMember[] crew = Singleton<DBUtils>.Instance.GetMembersWithSkill(SkillsDB.SkillLevelType.Hunter, out hireNeeded);
        int skillLevel = Singleton<DBUtils>.Instance.GetMaxWorkingSkillLevel(crew, CrewClassDB.WorkingSkillType.Hunting, hireNeeded);
        // Upper bound for one hunt: the best hunting level among crew with the Hunter skill,
        // limited by free cargo barrels. For example, level 3 with 2 barrels left gives 2.
        return Mathf.Min(Singleton<DBUtils>.Instance.GetShipCargoBarrelsLeft(), skillLevel);
    }

    public int HuntFood()
    {
        // Integer Random.Range excludes its maximum, so the +1 makes the roll run from 0 to
        // GetMaxHuntFood inclusive.
        int food = UnityEngine.Random.Range(0, GetMaxHuntFood() + 1);

        Singleton<DBUtils>.Instance.AddResource(ShipDB.ResourceType.Food, food);

        // Expects a harbor record for City and IDSafeDock; its LastHuntFoodActivation is set to
        // the current day, month and year.
        NonCityHarbor nonCityHarbor = gameDB.NonCityHarbors.GetHarborFromCity(City, IDSafeDock);
        
        nonCityHarbor.LastHuntFoodActivation.Day = gameDB.CurrentTime.Day;
        nonCityHarbor.LastHuntFoodActivation.Month = gameDB.CurrentTime.Month;
        nonCityHarbor.LastHuntFoodActivation.Year = gameDB.CurrentTime.Year;

        simEventManager.NotifyWorkOnHarbor();

		Debug.Log("Hunt food");

        sound.PlayHuntFood();

        return food;
    }

    public int GetMaxWater()
    {
        bool hireNeeded;
        CrewMember[] crew = Singleton<DBUtils>.Instance.GetMembersWithSkill(SkillsDB.SkillLevelType.Rhabdomancy, out hireNeeded);
        // Same kind of bound as GetMaxHuntFood, using Rhabdomancy crew and their science level.
        int skillLevel = Singleton<DBUtils>.Instance.GetMaxWorkingSkillLevel(crew, CrewClassDB.WorkingSkillType.Science, hireNeeded);
        return Mathf.Min(Singleton<DBUtils>.Instance.GetShipCargoBarrelsLeft(), skillLevel);
    }

    public int FindWater()
    {
        // Rolls 0 to GetMaxWater inclusive and stamps the current date on the harbor's
        // LastFindWaterActivation.
        int water = UnityEngine.Random.Range(0, GetMaxWater() + 1);

        Singleton<DBUtils>.Instance.AddResource(ShipDB.ResourceType.Water, water);

        NonCityHarbor nonCityHarbor = gameDB.NonCityHarbors.GetHarborFromCity(City, IDSafeDock);

        nonCityHarbor.LastFindWaterActivation.Day = gameDB.CurrentTime.Day;
        nonCityHarbor.LastFindWaterActivation.Month = gameDB.CurrentTime.Month;
        nonCityHarbor.LastFindWaterActivation.Year = gameDB.CurrentTime.Year;

        simEventManager.NotifyWorkOnHarbor();

        Debug.Log("Find Water");

        sound.PlaySearchWater();

        return water;
    }

    public int GetMaxWood()
    {
        bool hireNeeded;
        CrewMember[] crew = Singleton<DBUtils>.Instance.GetMembersWithSkill(SkillsDB.SkillLevelType.Lumberjack, out hireNeeded);
        int skillLevel = Singleton<DBUtils>.Instance.GetMaxWorkingSkillLevel(crew, CrewClassDB.WorkingSkillType.Crafting, hireNeeded);
        return Mathf.Min(Singleton<DBUtils>.Instance.GetShipCargoBarrelsLeft(), skillLevel);
    }

    public int ChopWood()
    {
        // Rolls 0 to GetMaxWood inclusive; the amount goes to the ship's wood and the date to
        // LastChopWoodActivation.
        int water = UnityEngine.Random.Range(0, GetMaxWood() + 1);

        Singleton<DBUtils>.Instance.AddResource(ShipDB.ResourceType.Wood, water);

        NonCityHarbor nonCityHarbor = gameDB.NonCityHarbors.GetHarborFromCity(City, IDSafeDock);
        
        nonCityHarbor.LastChopWoodActivation.Day = gameDB.CurrentTime.Day;
        nonCityHarbor.LastChopWoodActivation.Month = gameDB.CurrentTime.Month;
        nonCityHarbor.LastChopWoodActivation.Year = gameDB.CurrentTime.Year;

        simEventManager.NotifyWorkOnHarbor();

        Debug.Log("Chop Wood");

        sound.PlayChopWood();

        return water;
    }
    
    private void CheckHovered()
    {
        Vector2 point = ExtensionMethods.MouseToWorldPoint(Camera.main);
        // Only the topmost collider on the city layer under the mouse counts, so among overlapping
        // markers only the top one is hovered.
        Collider2D topCollider = Singleton<ColliderManager>.Instance.GetTopCollider(point, Singleton<DBUtils>.Instance.GraphData.CityLayer);

        hovered = GetComponent<Collider2D>() == topCollider;
    }

    private void CheckDestination()
    {
        System.Collections.Generic.List<ShipSubPath> subPath = ship.GetSubPaths();

        if (subPath.Count > 0)
        {
            // The route's destination is the end of its last sub-path. This marker is the
            // destination when its collider is the one found at that point.
            Collider2D destinationCollider = Physics2D.OverlapPoint(subPath[subPath.Count-1].GetEndPosition(),(int)Singleton<DBUtils>.Instance.GraphData.CityLayer);

            destination = GetComponent<Collider2D>() == destinationCollider;
        }
        else
        {
            // No planned route means no destination highlight.
            destination = false;
        }
    }

    void Update()
    {
        CheckHovered();
        CheckDestination();
       
        // The selected sprite is set every frame while the marker is hovered or targeted, and the
        // unselected one otherwise.
        if (hovered || destination)
        {
            spriteRenderer.sprite = SelectedIcon;
        }
        else
        {
            spriteRenderer.sprite = UnselectedIcon;
        }
    }

    void LateUpdate()
    {
        if (updateCityTooltip)
        {
            UpdateCityTooltipImmediate();
            updateCityTooltip = false;
        }
    }
}
