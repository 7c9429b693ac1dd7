/*
 * Runs the shipwright screen. It lists the ships for sale next to the player's current ship,
 * compares their stats, and lets the player buy a ship, repair the current one and start
 * compartment upgrade research. ShowGUI turns on the GUI objects for the shown shipwright level.
 * Init then resets selection and snapshots the ship, shipwright and cash, and Cancel later writes
 * that snapshot back. Button hovers and clicks arrive through OnHover and OnClick, which change
 * selection, hover or popup state and mark component IDs dirty. UpdateGUIComponent then sends each
 * dirty component by ID to an Update method that reads gameDB and gameStaticDB. A purchase passes
 * through popups in order: delivery or crew warning, resource sale, then a name popup whose OK
 * commits it.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using Smooth.Slinq;
using Smooth.Collections;


/// <summary>
/// gameDB, gameStaticDB, SetComponentsDirty, SetAllComponentsDirty, GetTooltip and GetFilledTooltip
/// are not declared in this class and are reached through GUIManager.
/// </summary>
public class ShipwrightGUIManager : GUIManager {
    #region Enums

    /// <summary>
    /// Tags every shipwright widget. UpdateGUIComponent compares a component's ID with these values
    /// cast to int, and OnHover and OnClick switch on a button's GUIType. The sprite, text and
    /// button parts of one widget get separate members, so each can be marked dirty on its own.
    /// </summary>
    public enum ShipwrightGUIType {
        PopupDelivery,
        PopupDeliveryOkSprite,
        PopupOkText,
        PopupOkButton,
        PopupResource,
        PopupResourceBorder,
        PopupResourceIcon,
        PopupResourceAmountBack,
        PopupResourceAmount,
        PopupResourceCash,
        PopupResourceOkSprite,
        PopupResourceOkText,
        PopupResourceOkButton,
        PopupResourceCancelSprite,
        PopupResourceCancelText,
        PopupResourceCancelButton,
        PopupName,
        PopupNameText,
        PopupNameTextBoxButton,
        PopupNameScrollIcon,
        PopupNameScrollButton,
		PopupNameOkSprite,
		PopupNameOkText,
		PopupNameOkButton,
		PopupNameCancelSprite,
		PopupNameCancelText,
		PopupNameCancelButton,
        PopupUpgradeTickButton,

        PopupClickShield,

        AvailableShipButton,
        AvailableShipImage,
        AvailableShipQuality,

        AvailableShipScrollLeftButton,
        AvailableShipScrollLeftBack,
        AvailableShipScrollRightButton,
        AvailableShipScrollRightBack,

        SelectedShipName,
        SelectedShipQuality,

        CompartmentIcon,
        CompartmentLevelBack,
        CompartmentLevel,
        
        RequirementsTitle,
        RequirementIcon,
        RequirementStatusIcon,
        RequirementLevelBack,
        RequirementLevel,

        AvailableShipType,
        AvailableShipSize,
        AvailableShipWhaleboats,
        AvailableShipMaxCrew,
        AvailableShipSpeed,
        AvailableShipHP,
        AvailableShipCargo,

        AvailableShipGainedCompartment,
        AvailableShipGainedCompartmentsChangeIcon,
        AvailableShipLostCompartment,
        AvailableShipLostCompartmentsChangeIcon,

        BuyButton,
        BuyShipPrice,
        BuyButtonBackground,
        BuyButtonText,

        CurrentShipName,
        CurrentShipQuality,
        CurrentShipImage,
        CurrentShipType,
        CurrentShipTypeChangeIcon,
        CurrentShipSize,
        CurrentShipSizeChangeIcon,
        CurrentShipWhaleboats,
        CurrentShipWhaleboatsChangeIcon,
        CurrentShipMaxCrew,
        CurrentShipMaxCrewChangeIcon,
        CurrentShipSpeed,
        CurrentShipSpeedChangeIcon,
        CurrentShipHP,
        CurrentShipHPChangeIcon,
        CurrentShipCargo,
        CurrentShipCargoChangeIcon,

        CurrentShipRepairPrice,
        CurrentShipRepairButton,
        CurrentShipRepairButtonBack,
        CurrentShipRepairButtonText,

        Cash,

        ConfirmButton,
        ConfirmButtonBack,
        CancelButton,
        CancelButtonBack,

        UpgradeTabButton,
        UpgradeIcon,
        UpgradeLevelBack,
        UpgradeLevel,
        UpgradeStatusIcon,

        CurrentCompartmentLevelIcon,
        CurrentCompartmentLevelText,
        CurrentCompartmentTitle,
        CurrentCompartmentSupported,
        CurrentCompartmentName,
        CurrentCompartmentDescription,
        CurrentCompartmentDescriptionBack,
        CurrentCompartmentCostDuration,
        CurrentCompartmentResearchButton,
        CurrentCompartmentResearchButtonBackground,
        CurrentCompartmentResearchButtonText,

        UpgradeRequirementsText,
        UpgradeRequirementIcon,
        UpgradeRequirementStatusIcon,

        ConfirmButtonText,
        CancelButtonText,

        SelectedShipTitle,
        AvailableShipDetailObject,
        AvailableShipBackground,
        UnselectedShipObject,
        CurrentShipTitle,
        UpgradeLevelUp,
        CurrentCompartmentUpgradable,
        CompartmentButton,
        RequirementButton,
        UpgradeIconOverlay,
        CurrentCompartmentResearchButtonOverlay,

        HelpButton,
        HelpSprite,

        PopupCrew,
        PopupCrewText,

        PopupUpgrade,
        PopupUpgradeText,
        PopupUpgradeTick,

        UpgradeResearchingIcon,
        RequirementResearchingIcon
    }

    /// <summary>
    /// Values held by currentPopup. Each UpdatePopup method for Delivery, Resource, Name, Crew and
    /// Upgrade activates its root only when currentPopup equals its own value. None therefore hides
    /// them all, and at most one popup shows at a time.
    /// </summary>
    public enum ShipwrightPopupType {
        None,
        Delivery,
        Resource,
        Name,
        Crew,
        Upgrade
    }
    #endregion
    #region Public objects

    /// <summary>
    /// One entry per shipwright level. ShowGUI activates the GameObjects of the entry whose Level
    /// matches the shown level and deactivates the others. The confirm and cancel buttons are moved
    /// under that entry's OKCancelAnchor on every refresh.
    /// </summary>
    public ShipwrightGUIObject[] GUIObjects;
    /// <summary>
    /// Moved by UpdateCompartmentIcon onto the current ship's compartment icon whose upgrade is
    /// being researched in this city, and hidden when nothing is researched here.
    /// </summary>
    public GameObject ResearchingUpgradeHighlight;
    /// <summary>
    /// Placed over the selected upgrade tab by UpdateUpgradeIcon while SelectionChanged is set.
    /// </summary>
    public GameObject TabUpgradeHighlight;
    /// <summary>
    /// Parent of the instantiated model of the selected ship for sale. UpdateShipObject replaces
    /// its children, and IsShipAvailable uses it to tell which panel a widget sits in.
    /// </summary>
    public GameObject AvailableShipObject;
    /// <summary>
    /// Parent of the current ship's model; BuyCurrentShip and Init rebuild it through
    /// UpdateShipObject.
    /// </summary>
    public GameObject CurrentShipObject;
    public KeyboardInputManager KeyboardManager;
    /// <summary>
    /// Edits the ship name in the name popup. The text box button starts it, OnKeyStroke and
    /// OnSpecialKeyStroke feed it keys, and the name popup's OK and Cancel stop it.
    /// </summary>
    public EditableTextManager EditableText;
    /// <summary>
    /// Passed to EditableText.OnStartEdit as the text mesh the edited name is typed into.
    /// </summary>
    public TextMesh PopupNameTextMesh;
    /// <summary>
    /// Round-robin order in which GetResourcesToSell takes barrels. It must hold at least one entry
    /// whenever barrels have to be sold, because the loop indexes it before wrapping with its
    /// Count.
    /// </summary>
    public List<ShipDB.ResourceType> ResourcesSellingOrder;
    /// <summary>
    /// -1 uses the current city's ShipwrightLevel. Any other value picks that level's GUI objects
    /// and OK/Cancel anchor instead, in ShowGUI, UpdateConfirmButton and UpdateCancelButton.
    /// </summary>
    public int ForceShipwrightLevel;
    /// <summary>
    /// When set, upgrade tabs and compartment buttons answer hover and click only for UIIndex 8,
    /// Init starts with no upgrade selected, and the Harpoons tab gets an overlay until it is
    /// hovered or selected.
    /// </summary>
    public bool CanClickOnlyHarpoonUpgrades;
    /// <summary>
    /// When set, the confirm and cancel buttons draw their disabled sprite and text colour, and
    /// OnHover and OnClick ignore them, so the screen cannot be left through them.
    /// </summary>
    public bool CantClose;
    /// <summary>
    /// One of the conditions for the research button overlay, together with a researchable selected
    /// upgrade and the button not being hovered.
    /// </summary>
    public bool BlinkResearch;
    public GameObject BlinkYourShip;
    public GameObject BlinkAvailableShip;
    public List<GameObject> BlinkComparisons;
    public GameObject BlinkUpgrades;

    #endregion

    #region Static configuration

    /// <summary>
    /// Reasons an upgrade cannot be researched now, collected by GetMissingRequirementsForUpgrade.
    /// The requirement widgets cast their UIIndex to this enum: widget 0 shows MissingSkill, 1
    /// NotEnoughCash, 2 AlreadyResearchingInCity and 3 AlreadyResearchingInOtherCity. Reordering
    /// the members moves them between widgets.
    /// </summary>
    public enum UpgradeRequirementType {
        MissingSkill,
        NotEnoughCash,
        AlreadyResearchingInCity,
        AlreadyResearchingInOtherCity
    }

    /// <summary>
    /// Which scroll arrow is hovered this frame. OnHover sets Left or Right, and LateUpdate puts it
    /// back to None and redraws both arrows.
    /// </summary>
    private enum ScrollHighlight {
        Left,
        Right,
        None
    }

    #endregion

    #region Static DB configuration

    /// <summary>
    /// Upgrade type, as its int value, shown in the compartment detail panel, or -1 for none. Every
    /// detail Update method checks for -1 first. Init, tab and compartment clicks, and requirement
    /// clicks set it.
    /// </summary>
    [NonSerialized] public int SelectedUpgradeIndex;

    #endregion

    #region Temporary data

    // High level logic
    private int SelectedShipIndex;
    /// <summary>
    /// Index in gameDB.Shipwright.Ships of the first visible ship slot. Slot UIIndex i shows ship
    /// ScrollOffset + i, and the scroll code keeps three ships in view, so the offset stays within
    /// 0..Count-3. SelectedShipIndex, just above, is an absolute index into the same list, with -1
    /// meaning no selection.
    /// </summary>
    private int ScrollOffset;

    /// <summary>
    /// Upgrade tab or compartment under the pointer, or -1. It draws with the same highlight as the
    /// selection, and LateUpdate resets it every frame.
    /// </summary>
    private int HoveredUpgradeIndex;

    // Highlight
    private List<UpgradeRequirementType> SelectedUpgradeRequirements;

    /// <summary>
    /// Set when the ship selection, ship hover or upgrade selection changes. UpdateUpgradeIcon
    /// moves TabUpgradeHighlight only while it is set.
    /// </summary>
    private bool SelectionChanged;
    /// <summary>
    /// Tells LateUpdate that HoveredButton was set this frame. LateUpdate then clears HoveredButton
    /// and re-dirties every button that draws a hover state.
    /// </summary>
    private bool HoveredChanged;

    private ScrollHighlight scrollHighlight;
    private bool closeHighlight;
    
    /// <summary>
    /// Set by hovering the help button and cleared by OnHoverNothing; UpdateHelp uses it to pick
    /// the highlighted help sprite outside the tutorial.
    /// </summary>
    private bool helpHighlight;
    /// <summary>
    /// Found in OnLevelLoaded; OnHelpClick opens the shipwright tutorial popup through it.
    /// </summary>
    private TutorialPopupManager tutorialPopupManager;

    /// <summary>
    /// GameObject of the button hovered this frame. Update methods compare it with their own
    /// component's GameObject to choose active or inactive art.
    /// </summary>
    private GameObject HoveredButton;
    /// <summary>
    /// Absolute index of the hovered ship for sale, or -1. The slot background of that ship lights
    /// up like the selected one's.
    /// </summary>
    private int HoveredShipIndex;
    /// <summary>
    /// Prerequisite slot under the pointer, or -1; UpdateRequirementIcon draws that slot with its
    /// selected sprite.
    /// </summary>
    private int HoveredRequirementIndex;

    /// <summary>
    /// Found in OnEnable. It opens this screen through the CaptainModal registration and is told
    /// through Close when the captain leaves the modal.
    /// </summary>
    private HarborEventManager harborEventManager;

    /// <summary>
    /// Distinct upgrade types in the order they first appear in ShipUpgrades, built once by Init.
    /// Upgrade tab widgets use their UIIndex as an index into this list.
    /// </summary>
    private List<ShipsDB.ShipUpgradeType> allUpgrades;

    #endregion

    #region Backup Data

    /// <summary>
    /// Snapshot taken by GetOldDataFromDB each time the screen opens. Cancel writes the ship,
    /// shipwright and cash back, undoing purchases, repairs and research started during the visit.
    /// </summary>
    private ShipDB oldShip;
    private ShipwrightDB oldShipwright;
    private int oldCash;

    /// <summary>
    /// The popup being shown; at most one at a time, and the purchase flow in
    /// OnAvailableShipBuyButtonClicked moves it from one popup to the next.
    /// </summary>
    private ShipwrightPopupType currentPopup;
    /// <summary>
    /// Per-resource barrel changes from GetResourcesToSell, indexed by the ShipDB.ResourceType
    /// value. Entries are zero or negative, and the field is null when no purchase is under way.
    /// OnPopupNameOkButton applies it to the ship and turns it into cash.
    /// </summary>
    private int[] sellingResources;
    /// <summary>
    /// Name given to the bought ship. It is prefilled with the offered ship's name, updated while
    /// editing, and written to gameDB.Ship.Name on OK.
    /// </summary>
    private string newShipName;

    #endregion

    #region Tooltips

    /// <summary>
    /// Tooltip keys, hashed from their string IDs and handed to GetTooltip or GetFilledTooltip. The
    /// filled variants insert arguments such as names, levels and city names into the text.
    /// </summary>
    private int tp_SHIPPANEL_00 = "SHIPPANEL_00".GetHashCode();
    private int tp_SHIPREQUIREMENT_00 = "SHIPREQUIREMENT_00".GetHashCode();
    private int tp_SHIPREQUIREMENT_01 = "SHIPREQUIREMENT_01".GetHashCode();
    private int tp_SHIPREQUIREMENT_02 = "SHIPREQUIREMENT_02".GetHashCode();
    private int tp_SHIPREQUIREMENT_03 = "SHIPREQUIREMENT_03".GetHashCode();
    private int tp_BUYSHIP_00 = "BUYSHIP_00".GetHashCode();
    private int tp_BUYSHIP_01 = "BUYSHIP_01".GetHashCode();
    private int tp_BUYSHIP_02 = "BUYSHIP_02".GetHashCode();
    private int tp_BUYSHIP_03 = "BUYSHIP_03".GetHashCode();
    private int tp_BUYSHIP_04 = "BUYSHIP_04".GetHashCode();
    private int tp_BUYSHIP_05 = "BUYSHIP_05".GetHashCode();
    private int tp_BUYSHIP_06 = "BUYSHIP_06".GetHashCode();
    private int tp_BUYSHIP_07 = "BUYSHIP_07".GetHashCode();
    private int tp_REPAIRSHIP_00 = "REPAIRSHIP_00".GetHashCode();
    private int tp_REPAIRSHIP_01 = "REPAIRSHIP_01".GetHashCode();
    private int tp_REPAIRSHIP_02 = "REPAIRSHIP_02".GetHashCode();
    private int tp_SCROLLSHIP_00 = "SCROLLSHIP_00".GetHashCode();
    private int tp_CLOSESHIPWRIGHT_00 = "CLOSESHIPWRIGHT_00".GetHashCode();
    private int tp_UPGRADE_00 = "UPGRADE_00".GetHashCode();
    private int tp_UPGRADE_01 = "UPGRADE_01".GetHashCode();
    private int tp_UPGRADE_02 = "UPGRADE_02".GetHashCode();
    private int tp_UPGRADE_03 = "UPGRADE_03".GetHashCode();
    private int tp_UPGRADE_04 = "UPGRADE_04".GetHashCode();
    private int tp_UPGRADE_05 = "UPGRADE_05".GetHashCode();
    private int tp_UPGRADE_06 = "UPGRADE_06".GetHashCode();
    private int tp_UPGRADE_07 = "UPGRADE_07".GetHashCode();
    private int tp_UPGRADE_08 = "UPGRADE_08".GetHashCode();
    private int tp_UPGRADE_09 = "UPGRADE_09".GetHashCode();
    private int tp_UPGRADE_10 = "UPGRADE_10".GetHashCode();
    private int tp_UPGRADE_11 = "UPGRADE_11".GetHashCode();
    private int tp_UPGRADE_12 = "UPGRADE_12".GetHashCode();
    private int tp_UPGRADE_13 = "UPGRADE_13".GetHashCode();
    private int tp_UPGRADE_14 = "UPGRADE_14".GetHashCode();
    private int tp_CURRENTUPGRADE_00 = "CURRENTUPGRADE_00".GetHashCode();
    private int tp_NEXTUPGRADE_00 = "NEXTUPGRADE_00".GetHashCode();
    private int tp_RESEARCHBUTTON_00 = "RESEARCHBUTTON_00".GetHashCode();
    private int tp_RESEARCHBUTTON_01 = "RESEARCHBUTTON_01".GetHashCode();
    private int tp_RESEARCHBUTTON_02 = "RESEARCHBUTTON_02".GetHashCode();
    private int tp_UPGRADEREQUIREMENT_00 = "UPGRADEREQUIREMENT_00".GetHashCode();
    private int tp_UPGRADEREQUIREMENT_01 = "UPGRADEREQUIREMENT_01".GetHashCode();
    private int tp_REQUIREMENTSKILL_00 = "REQUIREMENTSKILL_00".GetHashCode();
    private int tp_REQUIREMENTCASH_00 = "REQUIREMENTCASH_00".GetHashCode();
    private int tp_REQUIREMENTCITY_00 = "REQUIREMENTCITY_00".GetHashCode();
    private int tp_REQUIREMENTOTHERCITY_00 = "REQUIREMENTOTHERCITY_00".GetHashCode();
    private int tp_SHIPCOMPARISON_00 = "SHIPCOMPARISON_00".GetHashCode();
    private int tp_SHIPCOMPARISON_01 = "SHIPCOMPARISON_01".GetHashCode();
    private int tp_SHIPCOMPARISON_02 = "SHIPCOMPARISON_02".GetHashCode();
    private int tp_SHIPCOMPARISON_03 = "SHIPCOMPARISON_03".GetHashCode();
    private int tp_SHIPCOMPARISON_04 = "SHIPCOMPARISON_04".GetHashCode();
    private int tp_SHIPCOMPARISON_05 = "SHIPCOMPARISON_05".GetHashCode();
    private int tp_SHIPCOMPARISON_06 = "SHIPCOMPARISON_06".GetHashCode();
    private int tp_SHIPCOMPARISON_07 = "SHIPCOMPARISON_07".GetHashCode();
    private int tp_SHIPCOMPARISON_08 = "SHIPCOMPARISON_08".GetHashCode();
    private int tp_SHIP_00 = "SHIP_00".GetHashCode();
    private int tp_SHIP_01 = "SHIP_01".GetHashCode();
    private int tp_SHIP_02 = "SHIP_02".GetHashCode();
    private int tp_SHIP_03 = "SHIP_03".GetHashCode();
    private int tp_SHIP_04 = "SHIP_04".GetHashCode();
    private int tp_HELP_00 = "HELP_00".GetHashCode();
    private int tp_HELP_01 = "HELP_01".GetHashCode();

    #endregion

    /// <summary>
    /// Registers ShowGUI for the CaptainModal harbor event, so that event opens this screen. A
    /// HarborEventManager must exist in the scene, or the call on the null lookup result throws.
    /// </summary>
    private void OnEnable() {
        harborEventManager = FindObjectOfType<HarborEventManager>();
        harborEventManager.RegisterTo(ShowGUI, HarborEventManager.HarborEventType.CaptainModal);
    }

    /// <summary>
    /// Removes the registration made in OnEnable, so a disabled manager is not opened by the event.
    /// </summary>
    private void OnDisable() {
        harborEventManager.UnregisterTo(ShowGUI, HarborEventManager.HarborEventType.CaptainModal);
    }

    /// <summary>
    /// Looks up the tutorial popup manager after each level load, because OnHelpClick needs it.
    /// </summary>
    protected override void OnLevelLoaded() {
        base.OnLevelLoaded();

        tutorialPopupManager = FindObjectOfType<TutorialPopupManager>();
    }

    // Basic stuff
    public override void HideGUI() {
        // Deactivates the objects of every level entry, not only the shown one, before the base
        // HideGUI runs.
        GUIObjects.Select(o => o).ToList().ForEach(
            o => o.GUIObjects.ForEach(
                obj => obj.SetActive(false)
            )
        );

        base.HideGUI();
    }

    public override void ShowGUI() {
        // First throws if gameDB.CurrentCity has no entry in gameStaticDB.Cities.
        CityDB curCitySpec = gameStaticDB.Cities.First(c => 
            c.City == gameDB.CurrentCity
        );

        // In both branches the non-matching levels are switched off before the matching one is
        // switched on, so a GameObject listed under two levels ends up active.
        if (ForceShipwrightLevel != -1) {
            GUIObjects.Where(o => o.Level != ForceShipwrightLevel).ToList().ForEach(
                o => o.GUIObjects.ForEach(
                    obj => obj.SetActive(false)
                )
            );
            GUIObjects.Where(o => o.Level == ForceShipwrightLevel).ToList().ForEach(
                o => o.GUIObjects.ForEach(
                    obj => obj.SetActive(true)
                )
            );
        }
        else {
            GUIObjects.Where(o => o.Level != curCitySpec.ShipwrightLevel).ToList().ForEach(
                o => o.GUIObjects.ForEach(
                    obj => obj.SetActive(false)
                )
            );
            GUIObjects.Where(o => o.Level == curCitySpec.ShipwrightLevel).ToList().ForEach(
                o => o.GUIObjects.ForEach(
                    obj => obj.SetActive(true)
                )
            );
        }

        // Init must run before base.ShowGUI because it resets selection and takes the backup
        // snapshot that Cancel restores. The stock is renewed first (once a month).
        DBUtils.Instance.RefreshShipwrightShips();
        Init();
        
        base.ShowGUI();
    }

    /// <summary>
    /// Called from Init every time the screen opens. SetOldDataToDB writes these three values back
    /// when the player cancels.
    /// </summary>
    private void GetOldDataFromDB() {
        oldShip = gameDB.Ship.DeepCopy();
        oldShipwright = gameDB.Shipwright.DeepCopy();
        oldCash = gameDB.Captain.Cash;
    }

    /// <summary>
    /// Restores the snapshot objects into gameDB. It also removes all ship stats recorded today,
    /// which includes the one OnPopupNameOkButton adds with AddShipStat when a purchase completes.
    /// </summary>
    private void SetOldDataToDB() {
        gameDB.Ship = oldShip;
        gameDB.Shipwright = oldShipwright;
        gameDB.Captain.Cash = oldCash;

        DBUtils.Instance.Stats.RemoveAllShipStatsOfToday();
    }

    // Basic stuffs ends here

    private List<UpgradeRequirementType> GetMissingRequirementsForUpgrade(ShipsDB.ShipUpgradeType upgrade) {
        // Collects every reason the given upgrade cannot be researched now; an empty list means
        // all requirements are met. Tab clicks, requirement clicks, research clicks and Init store
        // the result in SelectedUpgradeRequirements.
        var missingList = new List<UpgradeRequirementType>();

        // Any research already running in the current city adds AlreadyResearchingInCity once,
        // whatever upgrade it is for.
        foreach (var currentResearch in gameDB.Ship.CurrentResearches) {
            if (currentResearch.City == gameDB.CurrentCity && !missingList.Contains(UpgradeRequirementType.AlreadyResearchingInCity))
                missingList.Add(UpgradeRequirementType.AlreadyResearchingInCity);

            if (currentResearch.Upgrade == upgrade && !missingList.Contains(UpgradeRequirementType.AlreadyResearchingInCity))
                missingList.Add(UpgradeRequirementType.AlreadyResearchingInOtherCity);
        }

        var upgradeTypeSpec = gameStaticDB.Ships.GetShipUpgradeType(upgrade);
        
        // UpgradeLevels is indexed by the upgrade type's int value.
        int curLevel = gameDB.Ship.UpgradeLevels[(int)upgrade];
        // Cash is compared with the next level's price only below level 5, so a level-5 upgrade
        // never reports NotEnoughCash. The price comes from the level table alone, so every
        // upgrade type costs the same at a given level. Example: level 2, level-3 price 800, cash
        // 500 adds NotEnoughCash.
        if (curLevel < 5) {
            ShipUpgradeLevelDB nextLevelInfo = gameStaticDB.Ships.GetShipUpgradeLevel(curLevel + 1);
            if (nextLevelInfo.Price > gameDB.Captain.Cash)
                missingList.Add(UpgradeRequirementType.NotEnoughCash);
        }

        // Upgrades without a prerequisite skill never report MissingSkill.
        if (upgradeTypeSpec.PrerequisiteSkill != SkillsDB.SkillLevelType.NoSkill)
            if(!DBUtils.Instance.IsSkillActive(upgradeTypeSpec.PrerequisiteSkill))
                missingList.Add(UpgradeRequirementType.MissingSkill);

        return missingList;
    }

    private bool GetResourcesToSell(out int[] resources) {
        // Works out which barrels must be sold so the current load fits the selected ship's cargo.
        // It returns false and null when no ship is selected or CanNewShipFitDelivery fails. On
        // success the array has one zero-or-negative entry per resource type, and all zeros mean
        // nothing has to be sold.
        var shipToBuy = GetSelectedAvailableShip();
        if (shipToBuy == null || !CanNewShipFitDelivery()) {
            resources = null;

            return false;
        }

        int newCargo = DBUtils.Instance.GetShipCargoSpace(shipToBuy.Ship, shipToBuy.Quality);
        // Free room left after moving the current barrels across; a negative value is the number
        // of barrels too many. Example: new cargo 40 with 46 barrels aboard gives -6, so six
        // barrels must go.
        int delivery = newCargo - gameDB.Ship.GetResourceBarrels();

        var types = (ShipDB.ResourceType[])Enum.GetValues(typeof(ShipDB.ResourceType));
        // One slot per resource type, in Enum.GetValues order; Array.IndexOf maps each type in the
        // selling order to its slot.
        resources = new int[types.Length];
        
        // Takes one barrel at a time, cycling through ResourcesSellingOrder. In the first round a
        // type gives a barrel only while it has more than MinResourceBarrels left. Once the order
        // wraps to index 0, minBarrels drops to 0 and any type with barrels left can give.
        // Example: order water, food; minimum 5; water 7, food 5; delivery -3. Water gives one and
        // food is spared, then with minimum 0 water and food each give one. Result: water -2, food
        // -1.
        int curResource = 0;
        int minBarrels = gameStaticDB.Ships.MinResourceBarrels;
        while (delivery < 0) {
            var curType = ResourcesSellingOrder[curResource];
            int barrels = gameDB.Ship.GetBarrelsUsed(curType);
            int index = Array.IndexOf(types, curType);            
            // Entries in resources are negative, so adding them gives the barrels still left after
            // the sales chosen so far.
            barrels += resources[index];
            
            if (barrels > minBarrels) {
                resources[index] = resources[index] - 1;
                ++delivery;
            }

            curResource = (curResource + 1) % ResourcesSellingOrder.Count;
            if (curResource == 0)
                minBarrels = 0;
        }

        return true;
    }

    private bool CanNewShipFitDelivery() {
        // The selected ship's cargo must cover gameDB.Ship.Delivery plus MinResourceBarrelsTotal.
        // Example: Delivery 30 and a total minimum of 10 need a cargo space of at least 40; with
        // no selection the answer is false.
        var shipToBuy = GetSelectedAvailableShip();
        if (shipToBuy == null)
            return false;

        int newCargo = DBUtils.Instance.GetShipCargoSpace(shipToBuy.Ship, shipToBuy.Quality);

        return newCargo >= gameDB.Ship.Delivery + gameStaticDB.Ships.MinResourceBarrelsTotal;
    }

    private bool CanNewShipFitCrew() {
        // The selected ship must have room for every hired crew member. Example: 12 hired and a
        // maximum of 10 fails, and OnAvailableShipBuyButtonClicked then shows the crew popup.
        var shipToBuy = GetSelectedAvailableShip();
        if (shipToBuy == null)
            return false;

        int newMaxCrew = DBUtils.Instance.GetShipMaxCrew(shipToBuy.Ship);

        return newMaxCrew >= gameDB.HiredCrew.Count;
    }

    private void UpdateShipObject(GameObject shipObject) {
        // Replaces the 3D ship model under one of the two panel objects. Old children are removed,
        // then the prefab for the selected ship for sale, or for the current ship, is instantiated
        // at the parent's origin. With no ship selected the available panel is left empty.
        for (int i = 0; i < shipObject.transform.childCount; ++i) {
            Transform child = shipObject.transform.GetChild(i);

            // Destroy only takes effect at the end of the frame, so childCount does not change
            // inside this loop. Deactivating first keeps the old model from showing next to the
            // new one this frame.
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }

        ShipsDB.ShipType shipType;
        if (shipObject == AvailableShipObject) {
            var shipToBuy = GetSelectedAvailableShip();
            if (shipToBuy == null)
                return;

            shipType = shipToBuy.Ship;

        } else {
            shipType = gameDB.Ship.Ship;
        }

        // ShipPrefabs is indexed by the ship type's int value. The as-cast yields null, and the
        // parent assignment then throws, if the prefab reference is not a Transform.
        var shipPrefab = ShipUpgradesGUISingleton.Instance.ShipPrefabs[(int)shipType];
        var shipInstance = Instantiate(shipPrefab) as Transform;

        shipInstance.parent = shipObject.transform;

        var components = gameObject.GetAllComponentsInChildren<GUIComponent>();
        // Just in case something in the ship prefab references this GUIManager
        foreach (var comp in components) {
            comp.Manager = this;
        }

        // Set after parenting so the model sits at the parent's origin whatever position the
        // prefab was saved with.
        shipInstance.transform.localPosition = Vector3.zero;

        // Let's do the ugly MonoBehavior on a prefab integration here
        shipInstance.gameObject.SetActive(true);
    }

    private int GetShipUIIndexFromRequirement(GUIComponent guiComp) {
        // Looks for a ShipwrightTextGUIComponent with GetComponentInParents, starting from the
        // widget's parent, and returns that component's UIIndex.
        var parentComponent = guiComp.transform.parent.gameObject.GetComponentInParents<ShipwrightTextGUIComponent>();

        return parentComponent.UIIndex;
    }
    

    // Available ships panel
    private void UpdateAvailableShipImage(ShipwrightSpriteGUIComponent guiComp) {
        // Slot UIIndex i shows ship ScrollOffset + i; slots past the end of the list get no sprite
        // and no tooltip. Example: offset 2, slot 1 shows ship 3.
        var availableShips = gameDB.Shipwright.Ships;

        int shipIndex = guiComp.UIIndex + ScrollOffset;
        if (shipIndex < availableShips.Count) {
            var shipGUISpec = ShipwrightGUISingleton.Instance.GetGUIElements(availableShips[shipIndex].Ship);

            guiComp.Change(shipGUISpec.SmallImage, false);

            // Tooltip lines: ship name, type, class and quality, then a separator and the panel
            // hint.
            var tooltip = new StringBuilder(100);
            tooltip.AppendLine(GetFilledTooltip(tp_SHIP_00, availableShips[shipIndex].Name.ToBold()));

            var shipClass = gameStaticDB.Ships.GetShipClassFromType(availableShips[shipIndex].Ship);
            var shipSpec = gameStaticDB.Ships.GetShipType(availableShips[shipIndex].Ship);
            var qualitySpec = gameStaticDB.Ships.GetShipQuality(availableShips[shipIndex].Quality);

            tooltip.AppendLine(GetFilledTooltip(tp_SHIP_01, shipSpec.Name.ToBold()));
            tooltip.AppendLine(GetFilledTooltip(tp_SHIP_03, shipClass.Name.ToBold()));
            tooltip.AppendLine(GetFilledTooltip(tp_SHIP_02, qualitySpec.Name.ToBold()));
            
            tooltip.AppendLine("----");
            tooltip.Append(GetTooltip(tp_SHIPPANEL_00));

            guiComp.SetTooltipText(tooltip.ToString());
        } else {
            guiComp.Change(null, false);

            guiComp.SetTooltipText(string.Empty);
        }
    }

    private void UpdateAvailableShipQuality(ShipwrightSpriteGUIComponent guiComp) {
        // ShipQualityIcons is indexed by the quality's int value; empty slots are cleared.
        var availableShips = gameDB.Shipwright.Ships;

        int shipIndex = guiComp.UIIndex + ScrollOffset;
        if (shipIndex < availableShips.Count) {
            guiComp.Change(ShipwrightGUISingleton.Instance.ShipQualityIcons[(int)availableShips[shipIndex].Quality], false);
        } else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateAvailableShipBackground(ShipwrightSpriteGUIComponent guiComp) {
        // A slot uses the active background when its ship is the selected one or the hovered one.
        var availableShips = gameDB.Shipwright.Ships;

        int shipIndex = guiComp.UIIndex + ScrollOffset;
        if (shipIndex < availableShips.Count) {
            if (SelectedShipIndex == shipIndex || HoveredShipIndex == shipIndex)
                guiComp.Change(ShipwrightGUISingleton.Instance.AvailableShipBackgroundActive, false);
            else
                guiComp.Change(ShipwrightGUISingleton.Instance.AvailableShipBackgroundInactive, false);
        } else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateScrollButton(ShipwrightSpriteGUIComponent guiComp, bool left) {
        // Left is disabled at offset 0. Right is disabled once the last three ships are in view,
        // that is offset >= Count - 3. Example: 5 ships at offset 2 disable right. With three or
        // fewer ships both arrows are disabled.
        var availableShips = gameDB.Shipwright.Ships;

        bool disableButton = (ScrollOffset == 0 && left) || (ScrollOffset >= availableShips.Count - 3 && !left);
        if (disableButton) {
            guiComp.Change(ShipwrightGUISingleton.Instance.ScrollButtonDisabled, left);
            guiComp.SetTooltipText(string.Empty);
        } else {
            // Only the arrow recorded in scrollHighlight this frame gets the active sprite.
            bool highlightComp = (scrollHighlight == ScrollHighlight.Left && left) || (scrollHighlight == ScrollHighlight.Right && !left);
            guiComp.Change(highlightComp ? ShipwrightGUISingleton.Instance.ScrollButtonActive : ShipwrightGUISingleton.Instance.ScrollButtonInactive, left);
            guiComp.SetTooltipText(GetTooltip(tp_SCROLLSHIP_00));
        }
    }


    // Current selected ship panel
    private bool IsShipAvailable(GUIComponent comp) {
        // Walks up from the widget and returns true if AvailableShipObject is reached before
        // CurrentShipObject. It returns false when CurrentShipObject comes first or neither is an
        // ancestor. This lets a widget type that appears in both panels tell which one it is in.
        for (var curTransform = comp.transform; curTransform != null; curTransform = curTransform.parent) {
            if (curTransform.gameObject == AvailableShipObject)
                return true;
            else if (curTransform.gameObject == CurrentShipObject)
                return false;
        }

        return false;
    }

    private void UpdateCompartmentIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Draws one compartment slot whose UIIndex is the upgrade type's int value. The art
        // depends on whether the current ship has the upgrade (level above 0) and whether it is
        // selected or hovered. The levels always come from gameDB.Ship, in both panels.
        bool isAvailable = IsShipAvailable(guiComp);
        // Only widgets in the current ship panel move the research highlight. It is hidden when
        // nothing is being researched in this city, and then placed on the icon of the upgrade
        // researched here if the ship already has it.
        if (!isAvailable && DBUtils.Instance.GetResearchingUpgradesInCity(gameDB.CurrentCity).Count == 0) {
            ResearchingUpgradeHighlight.SetActive(false);
        }

        var upgradeType = (ShipsDB.ShipUpgradeType)guiComp.UIIndex;
        var upgradeSpec = ShipUpgradesGUISingleton.Instance.GetGUIElements(upgradeType);
        if (gameDB.Ship.UpgradeLevels[guiComp.UIIndex] > 0) {
            if (!isAvailable && DBUtils.Instance.IsUpgradeCurrentlyResearchedInCurrentCity(upgradeType)) {
                ResearchingUpgradeHighlight.SetActive(true);
                ResearchingUpgradeHighlight.transform.position = guiComp.transform.position;
            }

            if (guiComp.UIIndex == SelectedUpgradeIndex || guiComp.UIIndex == HoveredUpgradeIndex) {
                guiComp.Change(upgradeSpec.InShipSelected, false);
            } else {
                guiComp.Change(upgradeSpec.InShipUnselected, false);
            }
        } else {
            if (guiComp.UIIndex == SelectedUpgradeIndex || guiComp.UIIndex == HoveredUpgradeIndex) {
                guiComp.Change(upgradeSpec.NotInShipSelected, false);
            } else {
                guiComp.Change(upgradeSpec.NotInShipUnselected, false);
            }
        }

        var upgradeTypeSpec = gameStaticDB.Ships.GetShipUpgradeType(upgradeType);
        var tooltipBuilder = new StringBuilder(100);

        // Tooltip lines: upgrade name, current level or none, effect description and suffix, then
        // a separator and the hint.
        tooltipBuilder.AppendLine(GetFilledTooltip(tp_UPGRADE_00, upgradeTypeSpec.Name.ToBold()));
        if (gameDB.Ship.UpgradeLevels[guiComp.UIIndex] > 0) {
            tooltipBuilder.AppendLine(GetFilledTooltip(tp_UPGRADE_12, gameDB.Ship.UpgradeLevels[guiComp.UIIndex].ToString()));
        }
        else {
            tooltipBuilder.AppendLine(GetTooltip(tp_UPGRADE_11));
        }

        tooltipBuilder.AppendLine(GetFilledTooltip(tp_UPGRADE_13, upgradeTypeSpec.Description));
        tooltipBuilder.AppendLine(GetFilledTooltip(tp_UPGRADE_14, upgradeTypeSpec.NameSuffix.ToBold()));

        tooltipBuilder.AppendLine("----");
        tooltipBuilder.Append(GetFilledTooltip(tp_UPGRADE_09, upgradeTypeSpec.NameSuffix.ToBold()));

        guiComp.SetTooltipText(tooltipBuilder.ToString());
    }

    private void UpdateCompartmentLevelBack(ShipwrightSpriteGUIComponent guiComp) {
        // The level backing shows only when the ship has the upgrade; level 0 shows nothing.
        int curLevel = gameDB.Ship.UpgradeLevels[guiComp.UIIndex];
        guiComp.Change(curLevel > 0 ? ShipUpgradesGUISingleton.Instance.DefaultLevelBack : null, false);
    }

    private void UpdateCompartmentLevel(ShipwrightTextGUIComponent guiComp) {
        // Level 0 leaves the text empty, matching the missing backing drawn by
        // UpdateCompartmentLevelBack.
        int curLevel = gameDB.Ship.UpgradeLevels[guiComp.UIIndex];
        if (curLevel > 0) {
            guiComp.Change(curLevel.ToString());
        } else {
            guiComp.Change(string.Empty);
        }
    }

    // Available ship panel
    private AvailableShip GetSelectedAvailableShip() {
        // Returns null for no selection (-1) and for an index at or past the end of the list.
        // Every panel method treats null as empty and clears its widget.
        if (SelectedShipIndex >= gameDB.Shipwright.Ships.Count || SelectedShipIndex == -1)
            return null;

        return gameDB.Shipwright.Ships[SelectedShipIndex];
    }

    private void UpdateSelectedShipName(ShipwrightTextGUIComponent guiComp) {
        // Shows the selected ship's name with a tooltip of name, type, class and quality; with no
        // selection both are cleared.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) { 
            guiComp.Change(availableShip.Name);

            var tooltip = new StringBuilder(100);
            tooltip.AppendLine(GetFilledTooltip(tp_SHIP_00, availableShip.Name.ToBold()));

            var shipClass = gameStaticDB.Ships.GetShipClassFromType(availableShip.Ship);
            var shipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);
            var qualitySpec = gameStaticDB.Ships.GetShipQuality(availableShip.Quality);

            tooltip.AppendLine(GetFilledTooltip(tp_SHIP_01, shipSpec.Name.ToBold()));
            tooltip.AppendLine(GetFilledTooltip(tp_SHIP_03, shipClass.Name.ToBold()));
            tooltip.Append(GetFilledTooltip(tp_SHIP_02, qualitySpec.Name.ToBold()));

            guiComp.SetTooltipText(tooltip.ToString());
        } else {
            guiComp.Change(string.Empty);

            guiComp.SetTooltipText(string.Empty);
        }
    }

    private void UpdateSelectedShipQuality(ShipwrightSpriteGUIComponent guiComp) {
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            guiComp.Change(ShipwrightGUISingleton.Instance.ShipQualityIcons[(int)availableShip.Quality], false);
        } else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateSelectedShipTitle(ShipwrightTextGUIComponent guiComp) {
        // Title is the quality name and the type name separated by a space.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var typeSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);
            var qualitySpec = gameStaticDB.Ships.GetShipQuality(availableShip.Quality);

            guiComp.Change(qualitySpec.Name + " " + typeSpec.Name);
        } else {
            guiComp.Change(string.Empty);
        }
    }

    private void UpdateRequirementsTitle(ShipwrightTextGUIComponent guiComp) {
        // The requirements heading is shown only when the selected ship type lists prerequisites.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var availableShipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);

            if (availableShipSpec.Prerequisites.Length > 0)
                guiComp.Change(ShipwrightGUISingleton.Instance.RequirementsTitle);
            else
                guiComp.Change(string.Empty);
        } else {
            guiComp.Change(string.Empty);
        }
    }

    private void UpdateRequirementIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Widget UIIndex picks one prerequisite of the selected ship type, and widgets past
        // Prerequisites.Length are cleared. A prerequisite is met when the current ship's level of
        // that upgrade is at least the required level. Example: required 3 with level 3 is met;
        // level 2 is not.
        var availableShip = GetSelectedAvailableShip();
        
        if (availableShip != null) {
            var availableShipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);
            if (guiComp.UIIndex < availableShipSpec.Prerequisites.Length) {
				// First throws if the upgrade GUI table has no entry for the prerequisite's
				// upgrade.
				var upgradeSpec = ShipUpgradesGUISingleton.Instance.Upgrades.First(u =>
                    u.Upgrade == availableShipSpec.Prerequisites[guiComp.UIIndex].Upgrade
                );

				bool requirementMet = gameDB.Ship.UpgradeLevels[(int)availableShipSpec.Prerequisites[guiComp.UIIndex].Upgrade]
                                                >= availableShipSpec.Prerequisites[guiComp.UIIndex].Level;

                // The hovered slot, tracked by HoveredRequirementIndex, uses the selected sprite.
                guiComp.Change(HoveredRequirementIndex == guiComp.UIIndex ? upgradeSpec.RequirementSelected : upgradeSpec.RequirementUnselected, false);

                // Tooltip
				string tooltip = requirementMet ? GetTooltip(tp_SHIPREQUIREMENT_00) : GetTooltip(tp_SHIPREQUIREMENT_01);
                
                tooltip += '\n';
				var upgradeTypeSpec = gameStaticDB.Ships.GetShipUpgradeType(availableShipSpec.Prerequisites[guiComp.UIIndex].Upgrade);
                var upgradeLevelSpec = gameStaticDB.Ships.GetShipUpgradeLevel(availableShipSpec.Prerequisites[guiComp.UIIndex].Level);
				tooltip += GetFilledTooltip(tp_SHIPREQUIREMENT_02, upgradeTypeSpec.NameSuffix.ToBold(), upgradeLevelSpec.NamePrefix);

                // NoCity means the prerequisite is not being researched anywhere; otherwise the
                // tooltip names the city that researches it.
                var researchingCity = DBUtils.Instance.GetCityWhereUpgradeIsBeingResearched(availableShipSpec.Prerequisites[guiComp.UIIndex].Upgrade);
                if (researchingCity != CityDB.CityID.NoCity) {
                    var researchingCitySpec = gameStaticDB.Cities.First(c =>
                        c.City == researchingCity
                    );

                    tooltip += '\n';
                    tooltip += GetFilledTooltip(tp_SHIPREQUIREMENT_03, researchingCitySpec.Name);
                }

                guiComp.SetTooltipText(tooltip);
            } else {
                guiComp.Change(null, false);

                guiComp.SetTooltipText(string.Empty);
            }
        } else {
            guiComp.Change(null, false);

            guiComp.SetTooltipText(string.Empty);
        }
    }

    private void UpdateRequirementStatusIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Shows the met or unmet status for each prerequisite slot, using the same level
        // comparison as UpdateRequirementIcon.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var availableShipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);
            if (guiComp.UIIndex < availableShipSpec.Prerequisites.Length) {
                bool requirementMet = gameDB.Ship.UpgradeLevels[(int)availableShipSpec.Prerequisites[guiComp.UIIndex].Upgrade]
                                                >= availableShipSpec.Prerequisites[guiComp.UIIndex].Level;

                guiComp.Change(requirementMet ? ShipwrightGUISingleton.Instance.RequirementMetStatusIcon : 
                                ShipwrightGUISingleton.Instance.RequirementUnmetStatusIcon, false);
            } else {
                guiComp.Change(null, false);
            }
        } else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateRequirementResearchingIcon(ShipwrightSpriteGUIComponent guiComp) {
        // The researching icon shows only for an unmet prerequisite whose upgrade is being
        // researched, in any city.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var availableShipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);
            if (guiComp.UIIndex < availableShipSpec.Prerequisites.Length) {
                bool requirementMet = gameDB.Ship.UpgradeLevels[(int)availableShipSpec.Prerequisites[guiComp.UIIndex].Upgrade] >= availableShipSpec.Prerequisites[guiComp.UIIndex].Level;
                bool requirementResearching = gameDB.Ship.CurrentResearches.FirstOrDefault(r => r.Upgrade == availableShipSpec.Prerequisites[guiComp.UIIndex].Upgrade) != null;
                
                guiComp.Change(!requirementMet && requirementResearching ? ShipUpgradesGUISingleton.Instance.UpgradeResearchingIcon : null, false);
            }
            else {
                guiComp.Change(null, false);
            }
        }
        else {
            guiComp.Change(null, false);
        }

    }

    private void UpdateRequirementLevelBack(ShipwrightSpriteGUIComponent guiComp) {
        // Backing for the required-level number, present only on slots that hold a prerequisite.
        var availableShip = GetSelectedAvailableShip();
        
        if (availableShip != null) {
            var availableShipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);
            if (guiComp.UIIndex < availableShipSpec.Prerequisites.Length) {
                guiComp.Change(ShipwrightGUISingleton.Instance.RequirementLevelBack, false);
            } else {
                guiComp.Change(null, false);
            }
        } else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateRequirementLevel(ShipwrightTextGUIComponent guiComp) {
        // Shows the required level of the prerequisite in this slot, for example 3.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var availableShipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);

            if (guiComp.UIIndex < availableShipSpec.Prerequisites.Length) {
                guiComp.Change(availableShipSpec.Prerequisites[guiComp.UIIndex].Level.ToString());
            } else {
                guiComp.Change(string.Empty);
            }
        } else {
            guiComp.Change(string.Empty);
        }
    }

    private void UpdateAvailableShipType(ShipwrightTextGUIComponent guiComp) {
        // The stats below come from different tables. Type, speed and HP come from GetShipType and
        // the quality spec, size, whaleboats and crew from the ship class, and cargo from DBUtils.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var shipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);
            guiComp.Change(shipSpec.Name);
            guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_00));
        }
        else {
            guiComp.Change(string.Empty);
            guiComp.SetTooltipText(string.Empty);
        }
    }

    private void UpdateAvailableShipSize(ShipwrightTextGUIComponent guiComp) {
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var shipSpec = gameStaticDB.Ships.GetShipClassFromType(availableShip.Ship);
            guiComp.Change(shipSpec.Name);
            guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_01));
        }
        else {
            guiComp.Change(string.Empty);
            guiComp.SetTooltipText(string.Empty);
        }
    }

    private void UpdateAvailableShipWhaleboats(ShipwrightTextGUIComponent guiComp) {
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var shipSpec = gameStaticDB.Ships.GetShipClassFromType(availableShip.Ship);
            guiComp.Change(shipSpec.Whaleboats.ToString());
            guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_02));
        } else {
            guiComp.Change(string.Empty);
            guiComp.SetTooltipText(string.Empty);
        }
    }

    private void UpdateAvailableShipMaxCrew(ShipwrightTextGUIComponent guiComp) {
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var shipSpec = gameStaticDB.Ships.GetShipClassFromType(availableShip.Ship);
            guiComp.Change(shipSpec.MaxCrew.ToString());
            guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_03));
        } else {
            guiComp.Change(string.Empty);
            guiComp.SetTooltipText(string.Empty);
        }
    }

    private void UpdateAvailableShipSpeed(ShipwrightTextGUIComponent guiComp) {
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var shipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);
            var shipQualitySpec = gameStaticDB.Ships.GetShipQuality(availableShip.Quality);

            // Speed is the type's base plus the quality's modifier. Example: base 10 with modifier
            // 2 shows 12.
            int speed = shipSpec.BaseSpeed + shipQualitySpec.SpeedModifier;
            guiComp.Change(speed.ToString());
            guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_04));
        } else {
            guiComp.Change(string.Empty);
            guiComp.SetTooltipText(string.Empty);
        }
    }

    private void UpdateAvailableShipHp(ShipwrightTextGUIComponent guiComp) {
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var shipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);
            var shipQualitySpec = gameStaticDB.Ships.GetShipQuality(availableShip.Quality);

            // HP scales the base by one plus the quality's modifier and rounds. Example: 200 × (1
            // + 0.15) shows 230.
            int hp = Mathf.RoundToInt(shipSpec.BaseHP * (1 + shipQualitySpec.HPModifier));
            guiComp.Change(hp.ToString());
            guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_05));
        } else {
            guiComp.Change(string.Empty);
            guiComp.SetTooltipText(string.Empty);
        }
    }

    private void UpdateAvailableShipCargo(ShipwrightTextGUIComponent guiComp) {
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            int cargo = DBUtils.Instance.GetShipCargoSpace(availableShip.Ship, availableShip.Quality);
            guiComp.Change(cargo.ToString());
            guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_06));
        } else {
            guiComp.Change(string.Empty);
            guiComp.SetTooltipText(string.Empty);
        }
    }

    private void UpdateAvailableShipGainedCompartment(ShipwrightSpriteGUIComponent guiComp) {
        // Lists the upgrades GetGainedUpgrades returns for going from the current ship type to the
        // selected one, one per widget by UIIndex.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip == null) {
            guiComp.Change(null, false);

            return;
        }

        var gainedUpgrades = DBUtils.Instance.GetGainedUpgrades(gameDB.Ship.Ship, availableShip.Ship);

        if (guiComp.UIIndex < gainedUpgrades.Count) {
            var upgradeSpec = ShipUpgradesGUISingleton.Instance.GetGUIElements(gainedUpgrades[guiComp.UIIndex]);

            guiComp.Change(upgradeSpec.InstalledUnselected, false);
        }
        else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateAvailableShipGainedCompartmentsChangeIcon(ShipwrightSpriteGUIComponent guiComp) {
        var availableShip = GetSelectedAvailableShip();

        if (availableShip == null) {
            guiComp.Change(null, false);
            guiComp.SetTooltipText(string.Empty);
            return;
        }

        var gainedUpgrades = DBUtils.Instance.GetGainedUpgrades(gameDB.Ship.Ship, availableShip.Ship);

        // An up arrow when the selected ship gains at least one compartment, otherwise the
        // same-arrow.
        guiComp.Change(gainedUpgrades.Count > 0 ? ShipwrightGUISingleton.Instance.ChangeUpArrow : ShipwrightGUISingleton.Instance.ChangeSameArrow, false);
        guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_08));
    }

    private void UpdateAvailableShipLostCompartment(ShipwrightSpriteGUIComponent guiComp) {
        // Lists, one per widget, the upgrades GetLostUpgrades returns for going from the current
        // ship type to the selected one.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip == null) {
            guiComp.Change(null, false);

            return;
        }

        var lostUpgrades = DBUtils.Instance.GetLostUpgrades(gameDB.Ship.Ship, availableShip.Ship);

        if (guiComp.UIIndex < lostUpgrades.Count) {
            var upgradeSpec = ShipUpgradesGUISingleton.Instance.GetGUIElements(lostUpgrades[guiComp.UIIndex]);

            guiComp.Change(upgradeSpec.InstalledUnselected, false);
        }
        else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateAvailableShipLostCompartmentsChangeIcon(ShipwrightSpriteGUIComponent guiComp) {
        var availableShip = GetSelectedAvailableShip();

        if (availableShip == null) {
            guiComp.Change(null, false);
            guiComp.SetTooltipText(string.Empty);
            return;
        }

        var lostUpgrades = DBUtils.Instance.GetLostUpgrades(gameDB.Ship.Ship, availableShip.Ship);

        // A down arrow when at least one compartment would be lost, otherwise the same-arrow.
        guiComp.Change(lostUpgrades.Count > 0 ? ShipwrightGUISingleton.Instance.ChangeDownArrow : ShipwrightGUISingleton.Instance.ChangeSameArrow, false);
        guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_07));
    }

    private void UpdateBuyShipPrice(ShipwrightTextGUIComponent guiComp) {
        // The price gets the enabled colour when cash covers GetAvailableShipCost, buying is
        // available here and the type is purchasable. UpdateBuyButtonText repeats these three
        // checks, while the button sprite follows CanBuyShip.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            guiComp.Change(DBUtils.Instance.GetAvailableShipCost(SelectedShipIndex).ToString() + "$");
        
            if (DBUtils.Instance.GetAvailableShipCost(SelectedShipIndex) <= gameDB.Captain.Cash && DBUtils.Instance.IsBuyShipAvailable() && 
                DBUtils.Instance.IsShipPurchasable(availableShip.Ship)) {
                guiComp.ChangeColor(HoveredButton == guiComp.gameObject ? ShipwrightGUISingleton.Instance.ActiveButtonColor : ShipwrightGUISingleton.Instance.InactiveButtonColor);
            } else {
                guiComp.ChangeColor(ShipwrightGUISingleton.Instance.DisabledButtonColor);
            }
        } else {
            guiComp.Change(string.Empty);
        }
    }

    private void UpdateBuyButtonBackground(ShipwrightSpriteGUIComponent guiComp) {
        // The sprite follows CanBuyShip alone. The tooltip reports a clear purchase only when the
        // ship also fits the delivery and the crew and no resource would have to be sold.
        // Otherwise it lists each failing check under a header and separator.
        bool canBuyShip = false;
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) { 
            // Tooltip
            canBuyShip = DBUtils.Instance.CanBuyShip(SelectedShipIndex);
            int[] res;
            // The return value is ignored; res stays null when no plan could be made, and the
            // checks below test for that.
            GetResourcesToSell(out res);

            bool canSell = canBuyShip && CanNewShipFitDelivery() && CanNewShipFitCrew()
                                        && res != null && res.Slinq().Count(r => r < 0) == 0;
            if (canSell) {
                guiComp.SetTooltipText(GetTooltip(tp_BUYSHIP_00));
            } else {
                var tooltip = new StringBuilder(100);
                tooltip.AppendLine(GetTooltip(tp_BUYSHIP_01));
                tooltip.AppendLine("----");

                var availableShips = gameDB.Shipwright.Ships;
                if (!DBUtils.Instance.IsBuyShipAvailable())
                    tooltip.AppendLine(GetTooltip(tp_BUYSHIP_02));
                // Indexing is within range here because GetSelectedAvailableShip returned a ship
                // for this index.
                if (!DBUtils.Instance.IsShipPurchasable(availableShips[SelectedShipIndex].Ship))
                    tooltip.AppendLine(GetTooltip(tp_BUYSHIP_03));
                if (DBUtils.Instance.GetAvailableShipCost(SelectedShipIndex) > gameDB.Captain.Cash)
                    tooltip.AppendLine(GetTooltip(tp_BUYSHIP_04));
                if (!CanNewShipFitDelivery())
                    tooltip.AppendLine(GetTooltip(tp_BUYSHIP_05));
                if (!CanNewShipFitCrew())
                    tooltip.AppendLine(GetTooltip(tp_BUYSHIP_06));
                if (res != null && res.Slinq().Count(r => r < 0) > 0)
                    tooltip.AppendLine(GetTooltip(tp_BUYSHIP_07));

                guiComp.SetTooltipText(tooltip.TrimEnd().ToString());
            }
        } else {
            guiComp.SetTooltipText(string.Empty);
        }

        // With no selection canBuyShip stays false, so the button shows its disabled sprite.
        if (canBuyShip) {
            if (HoveredButton == guiComp.gameObject) {
                guiComp.Change(ShipwrightGUISingleton.Instance.BuyButtonActive, false);
            } else {
                guiComp.Change(ShipwrightGUISingleton.Instance.BuyButtonInactive, false);
            }
        }
        else {
            guiComp.Change(ShipwrightGUISingleton.Instance.BuyButtonDisabled, false);
        }
    }

    private void UpdateBuyButtonText(ShipwrightTextGUIComponent guiComp) {
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            // Same three checks as UpdateBuyShipPrice, so the price and the title always share a
            // colour.
            bool canBuyShip = DBUtils.Instance.GetAvailableShipCost(SelectedShipIndex) <= gameDB.Captain.Cash && DBUtils.Instance.IsBuyShipAvailable() &&
                                DBUtils.Instance.IsShipPurchasable(availableShip.Ship);

            guiComp.Change(ShipwrightGUISingleton.Instance.BuyButtonTitle);
            if (canBuyShip) {
                guiComp.ChangeColor(HoveredButton == guiComp.gameObject ? ShipwrightGUISingleton.Instance.ActiveButtonColor : ShipwrightGUISingleton.Instance.InactiveButtonColor);                
            } else {
                guiComp.ChangeColor(ShipwrightGUISingleton.Instance.DisabledButtonColor);
            }
        } else {
            guiComp.Change(string.Empty);
        }
    }

    // Selected ship panel
    private void UpdateCurrentShipName(ShipwrightTextGUIComponent guiComp) {
        // Shows the current ship's name with a tooltip of name, type, class and quality.
        guiComp.Change(gameDB.Ship.Name);

        var tooltip = new StringBuilder(100);
        tooltip.AppendLine(GetFilledTooltip(tp_SHIP_00, gameDB.Ship.Name.ToBold()));

        var shipClass = gameStaticDB.Ships.GetShipClassFromType(gameDB.Ship.Ship);
        var shipSpec = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
        var qualitySpec = gameStaticDB.Ships.GetShipQuality(gameDB.Ship.ShipQuality);

        tooltip.AppendLine(GetFilledTooltip(tp_SHIP_01, shipSpec.Name.ToBold()));
        tooltip.AppendLine(GetFilledTooltip(tp_SHIP_03, shipClass.Name.ToBold()));
        tooltip.AppendLine(GetFilledTooltip(tp_SHIP_02, qualitySpec.Name.ToBold()));

        // Unless the ship is Superior, the tooltip adds the next quality, taken as the following
        // enum value, and its MinCompartmentLevel. It also adds the current compartment average
        // with one decimal and at least one integer digit, so 0.5 shows as 0.5 and 12 as 12.0.
        if (gameDB.Ship.ShipQuality != ShipsDB.ShipQualityType.Superior) {
            ShipsDB.ShipQualityType nextQuality = (ShipsDB.ShipQualityType)((int)gameDB.Ship.ShipQuality + 1);
            ShipQualityDB nextQualityDB = gameStaticDB.Ships.GetShipQuality(nextQuality);

            float average = DBUtils.Instance.GetCompartmentsAverageLevelFromType(gameDB.Ship.Ship);

            tooltip.AppendLine("----");
            tooltip.Append(GetFilledTooltip(tp_SHIP_04, ((float)average).ToString("#0.0").ToBold(), nextQualityDB.Name.ToBold(), nextQualityDB.MinCompartmentLevel.ToString().ToBold()));
        }

        guiComp.SetTooltipText(tooltip.ToString());
    }

    private void UpdateCurrentShipQuality(ShipwrightSpriteGUIComponent guiComp) {
        guiComp.Change(ShipwrightGUISingleton.Instance.ShipQualityIcons[(int)gameDB.Ship.ShipQuality], false);
    }

    private void UpdateCurrentShipTitle(ShipwrightTextGUIComponent guiComp) {
        var typeSpec = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
        var qualitySpec = gameStaticDB.Ships.GetShipQuality(gameDB.Ship.ShipQuality);

        // Title is the quality name and the type name separated by a space, as for the selected
        // ship.
        guiComp.Change(qualitySpec.Name + " " + typeSpec.Name);
    }

    private void UpdateCurrentShipImage(ShipwrightSpriteGUIComponent guiComp) {
        var shipGUISpec = ShipwrightGUISingleton.Instance.GetGUIElements(gameDB.Ship.Ship);

        guiComp.Change(shipGUISpec.Image, false);
    }

    private void UpdateCurrentShipType(ShipwrightTextGUIComponent guiComp) {
        var shipSpec = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);

        guiComp.Change(shipSpec.Name);
        guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_00));
    }

    private void UpdateShipTypeChangeIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Compares ship type enum values. The widget with UIIndex 0 points from the current ship
        // to the selected one, and any other index shows the reverse. A lower current type gives
        // up on widget 0 and down on the other, and equal types give the same-arrow on both. The
        // size, whaleboat, crew, speed, HP and cargo icons below follow the same rule.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var availableShipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);
            var curShipSpec = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);

            if (curShipSpec.Ship > availableShipSpec.Ship) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                }
            } else if (curShipSpec.Ship < availableShipSpec.Ship) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                }
            }
            else {
                guiComp.Change(ShipwrightGUISingleton.Instance.ChangeSameArrow, false);
            }
        }
        else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateCurrentShipSize(ShipwrightTextGUIComponent guiComp) {
        var shipSpec = gameStaticDB.Ships.GetShipClassFromType(gameDB.Ship.Ship);

        guiComp.Change(shipSpec.Name);
        guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_01));
    }

    private void UpdateShipSizeChangeIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Compares the ship class values of the current and selected types.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var availableShipSpec = gameStaticDB.Ships.GetShipClassFromType(availableShip.Ship);
            var curShipSpec = gameStaticDB.Ships.GetShipClassFromType(gameDB.Ship.Ship);

            if (curShipSpec.Class > availableShipSpec.Class) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                }
            }
            else if (curShipSpec.Class < availableShipSpec.Class) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                }
            }
            else {
                guiComp.Change(ShipwrightGUISingleton.Instance.ChangeSameArrow, false);
            }
        }
        else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateCurrentShipWhaleboats(ShipwrightTextGUIComponent guiComp) {
        var shipSpec = gameStaticDB.Ships.GetShipClassFromType(gameDB.Ship.Ship);

        guiComp.Change(shipSpec.Whaleboats.ToString());
        guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_02));
    }

    private void UpdateShipWhaleboatsChangeIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Compares the whaleboat counts of the two ship classes.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var availableShipSpec = gameStaticDB.Ships.GetShipClassFromType(availableShip.Ship);
            var curShipSpec = gameStaticDB.Ships.GetShipClassFromType(gameDB.Ship.Ship);

            if (curShipSpec.Whaleboats > availableShipSpec.Whaleboats) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                }
            }
            else if (curShipSpec.Whaleboats < availableShipSpec.Whaleboats) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                }
            }
            else {
                guiComp.Change(ShipwrightGUISingleton.Instance.ChangeSameArrow, false);
            }
        }
        else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateCurrentShipMaxCrew(ShipwrightTextGUIComponent guiComp) {
        var shipSpec = gameStaticDB.Ships.GetShipClassFromType(gameDB.Ship.Ship);

        guiComp.Change(shipSpec.MaxCrew.ToString());
        guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_03));
    }

    private void UpdateShipMaxCrewChangeIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Compares the maximum crew of the two ship classes.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var availableShipSpec = gameStaticDB.Ships.GetShipClassFromType(availableShip.Ship);
            var curShipSpec = gameStaticDB.Ships.GetShipClassFromType(gameDB.Ship.Ship);

            if (curShipSpec.MaxCrew > availableShipSpec.MaxCrew) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                }
            }
            else if (curShipSpec.MaxCrew < availableShipSpec.MaxCrew) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                }
            }
            else {
                guiComp.Change(ShipwrightGUISingleton.Instance.ChangeSameArrow, false);
            }
        }
        else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateCurrentShipSpeed(ShipwrightTextGUIComponent guiComp) {
        var shipSpec = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
        var shipQualitySpec = gameStaticDB.Ships.GetShipQuality(gameDB.Ship.ShipQuality);

        int speed = shipSpec.BaseSpeed + shipQualitySpec.SpeedModifier;
        guiComp.Change(speed.ToString());
        guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_04));
    }

    private void UpdateShipSpeedChangeIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Compares base speed plus quality modifier. Example: current 10 and selected 12 give up
        // on widget 0 and down on widget 1.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var availableShipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);
            var availableShipQualitySpec = gameStaticDB.Ships.GetShipQuality(availableShip.Quality);
            int availableSpeed = availableShipSpec.BaseSpeed + availableShipQualitySpec.SpeedModifier;

            var curShipSpec = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
            var curShipQualitySpec = gameStaticDB.Ships.GetShipQuality(gameDB.Ship.ShipQuality);
            int curSpeed = curShipSpec.BaseSpeed + curShipQualitySpec.SpeedModifier;

            if (curSpeed > availableSpeed) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                }
            }
            else if (curSpeed < availableSpeed) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                }
            }
            else {
                guiComp.Change(ShipwrightGUISingleton.Instance.ChangeSameArrow, false);
            }
        }
        else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateCurrentShipHp(ShipwrightTextGUIComponent guiComp) {
        var shipSpec = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
        var shipQualitySpec = gameStaticDB.Ships.GetShipQuality(gameDB.Ship.ShipQuality);

        int hp = Mathf.RoundToInt(shipSpec.BaseHP * (1 + shipQualitySpec.HPModifier));
        guiComp.Change(hp.ToString());
        guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_05));
    }

    private void UpdateShipHpChangeIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Compares HP computed with the same rounding as the HP text, so two ships that display
        // equal HP get the same-arrow.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            var availableShipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);
            var availableShipQualitySpec = gameStaticDB.Ships.GetShipQuality(availableShip.Quality);
            int availableHp = Mathf.RoundToInt(availableShipSpec.BaseHP * (1 + availableShipQualitySpec.HPModifier));

            var curShipSpec = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
            var curShipQualitySpec = gameStaticDB.Ships.GetShipQuality(gameDB.Ship.ShipQuality);
            int curHp = Mathf.RoundToInt(curShipSpec.BaseHP * (1 + curShipQualitySpec.HPModifier));

            if (curHp > availableHp) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                }
            }
            else if (curHp < availableHp) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                }
            }
            else {
                guiComp.Change(ShipwrightGUISingleton.Instance.ChangeSameArrow, false);
            }
        }
        else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateCurrentShipCargo(ShipwrightTextGUIComponent guiComp) {
        // With no arguments GetShipCargoSpace gives the current ship's cargo.
        int cargo = DBUtils.Instance.GetShipCargoSpace();
        guiComp.Change(cargo.ToString());
        guiComp.SetTooltipText(GetTooltip(tp_SHIPCOMPARISON_06));
    }

    private void UpdateShipCargoChangeIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Compares the selected ship's cargo with the current ship's cargo.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip != null) {
            int availableCargo = DBUtils.Instance.GetShipCargoSpace(availableShip.Ship, availableShip.Quality);
            int curCargo = DBUtils.Instance.GetShipCargoSpace();

            if (curCargo > availableCargo) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                }
            }
            else if (curCargo < availableCargo) {
                if (guiComp.UIIndex == 0) {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeUpArrow, false);
                } else {
                    guiComp.Change(ShipwrightGUISingleton.Instance.ChangeDownArrow, false);
                }
            }
            else {
                guiComp.Change(ShipwrightGUISingleton.Instance.ChangeSameArrow, false);
            }
        }
        else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateCurrentShipRepairPrice(ShipwrightTextGUIComponent guiComp) {
        // The price shows even when it is 0. The button counts as usable only when the repair cost
        // is above 0 and repairing is available here.
        int repairCost = DBUtils.Instance.GetRepairCost();

        guiComp.Change(repairCost.ToString());

        bool canRepairShip = DBUtils.Instance.GetRepairCost() > 0 && DBUtils.Instance.IsRepairShipAvailable();
        if (canRepairShip) {
            if (HoveredButton == guiComp.gameObject) {
                guiComp.ChangeColor(ShipwrightGUISingleton.Instance.ActiveButtonColor);
            } else {
                guiComp.ChangeColor(ShipwrightGUISingleton.Instance.InactiveButtonColor);
            }
        } else {
            guiComp.ChangeColor(ShipwrightGUISingleton.Instance.DisabledButtonColor);
        }
    }

    private void UpdateRepairButtonBackground(ShipwrightSpriteGUIComponent guiComp) {
        // Uses the same usability test as the price and text, so the three parts of the button
        // always agree.
        bool canRepairShip = DBUtils.Instance.GetRepairCost() > 0 && DBUtils.Instance.IsRepairShipAvailable();

        if (canRepairShip) {
            if (HoveredButton == guiComp.gameObject) {
                guiComp.Change(ShipwrightGUISingleton.Instance.RepairButtonActive, false);
            } else {
                guiComp.Change(ShipwrightGUISingleton.Instance.RepairButtonInactive, false);
            }
        } else {
            guiComp.Change(ShipwrightGUISingleton.Instance.RepairButtonDisabled, false);
        }

        // Button tooltip
        int maxHealth = DBUtils.Instance.GetShipMaxHealth();
        // Health is rounded before comparing, so a ship at 299.6 of 300 counts as undamaged and
        // gets the no-damage tooltip.
        int curHealth = Mathf.RoundToInt(gameDB.Ship.Health);
        int damage = maxHealth - curHealth;

        if (damage == 0) {
            guiComp.SetTooltipText(GetTooltip(tp_REPAIRSHIP_02));
        }
        else if (canRepairShip) {
            guiComp.SetTooltipText(GetTooltip(tp_REPAIRSHIP_00));
        }
        else {
            guiComp.SetTooltipText(GetTooltip(tp_REPAIRSHIP_01));
        }
    }

    private void UpdateRepairButtonText(ShipwrightTextGUIComponent guiComp) {
        bool canRepairShip = DBUtils.Instance.GetRepairCost() > 0 && DBUtils.Instance.IsRepairShipAvailable();

        guiComp.Change(ShipwrightGUISingleton.Instance.RepairButtonTitle);
        if (canRepairShip) {
            if (HoveredButton == guiComp.gameObject) {
                guiComp.ChangeColor(ShipwrightGUISingleton.Instance.ActiveButtonColor);
            } else {
                guiComp.ChangeColor(ShipwrightGUISingleton.Instance.InactiveButtonColor);
            }
        } else {
            guiComp.ChangeColor(ShipwrightGUISingleton.Instance.DisabledButtonColor);
        }
    }

    // Current compartment details panels
    private void UpdateCash(ShipwrightTextGUIComponent guiComp) {
        // Shown as "$ " followed by the whole-number cash.
        string cash = gameDB.Captain.Cash.ToString();
        guiComp.Change("$ " + cash);
    }

    private void UpdateConfirmButton(ShipwrightSpriteGUIComponent guiComp) {
        var currentCitySpec = gameStaticDB.Cities.First(c =>
            c.City == gameDB.CurrentCity
        );

        // Moves the button under the anchor of the shown level each refresh: the forced level
        // when ForceShipwrightLevel is set, otherwise the city level. Throws if no GUI object has
        // that level.
        int shownLevel = ForceShipwrightLevel != -1 ? ForceShipwrightLevel : currentCitySpec.ShipwrightLevel;
        guiComp.transform.parent = GUIObjects.First(o => o.Level == shownLevel).OKCancelAnchor.transform;
		guiComp.transform.localPosition = Vector3.zero;

        // With CantClose the disabled sprite is used and hover is ignored; the tooltip is set in
        // every case.
        if (CantClose) { 
            guiComp.Change(ShipwrightGUISingleton.Instance.CloseButtonDisabled, false);
        }
        else { 
            guiComp.Change(HoveredButton == guiComp.gameObject ? ShipwrightGUISingleton.Instance.CloseButtonActive : 
                                                                      ShipwrightGUISingleton.Instance.CloseButtonInactive, false);
        }

		guiComp.SetTooltipText(GetTooltip(tp_CLOSESHIPWRIGHT_00));
	}

	private void UpdateConfirmCancelText(ShipwrightTextGUIComponent guiComp) {
        // Text colour mirrors the button state: disabled under CantClose, otherwise active only
        // for the hovered button.
        if (CantClose) {
            guiComp.ChangeColor(ShipwrightGUISingleton.Instance.DisabledButtonColor);
        }
        else { 
            guiComp.ChangeColor(HoveredButton == guiComp.gameObject ?  ShipwrightGUISingleton.Instance.ActiveButtonColor :
                                                                       ShipwrightGUISingleton.Instance.InactiveButtonColor);
        }
	}

	private void UpdateCancelButton(ShipwrightSpriteGUIComponent guiComp) {
        // Uses the same level choice and anchor as UpdateConfirmButton and draws the same close
        // sprites.
        var currentCitySpec = gameStaticDB.Cities.First(c =>
            c.City == gameDB.CurrentCity
        );

        int shownLevel = ForceShipwrightLevel != -1 ? ForceShipwrightLevel : currentCitySpec.ShipwrightLevel;
        guiComp.transform.parent = GUIObjects.First(o => o.Level == shownLevel).OKCancelAnchor.transform;
		guiComp.transform.localPosition = Vector3.zero;

        if (CantClose) { 
            guiComp.Change(ShipwrightGUISingleton.Instance.CloseButtonDisabled, false);
        }
        else { 
            guiComp.Change(HoveredButton == guiComp.gameObject ? ShipwrightGUISingleton.Instance.CloseButtonActive : 
                                                                      ShipwrightGUISingleton.Instance.CloseButtonInactive, false);
        }

        guiComp.SetTooltipText(GetTooltip(tp_CLOSESHIPWRIGHT_00));
    }

    // Upgrade panel
    private void UpdateUpgradeIconOverlay(ShipwrightSpriteGUIComponent guiComp) {
        // Upgrade tab widgets map UIIndex through allUpgrades rather than casting it to the
        // upgrade type. The overlay shows only on the Harpoons tab while clicks are limited to it
        // and the tab is neither selected nor hovered.
        var curUpgrade = allUpgrades[guiComp.UIIndex];

        bool highlight = curUpgrade == ShipsDB.ShipUpgradeType.Harpoons && CanClickOnlyHarpoonUpgrades
                                && (int)curUpgrade != SelectedUpgradeIndex && (int)curUpgrade != HoveredUpgradeIndex;

        guiComp.gameObject.SetActive(highlight);
            
    }

    private void UpdateUpgradeIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Draws one upgrade tab and builds its tooltip. The tooltip gives the name and current
        // level or none, then whether the ship type supports it and which types do, then the
        // research status, then the hint.
        var curUpgrade = allUpgrades[guiComp.UIIndex];
        var upgradeSpec = ShipUpgradesGUISingleton.Instance.GetGUIElements(curUpgrade);
        var upgradeTypeSpec = gameStaticDB.Ships.GetShipUpgradeType(curUpgrade);
        var shipSpec = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);

        if ((int)curUpgrade == SelectedUpgradeIndex || (int)curUpgrade == HoveredUpgradeIndex) {
            guiComp.Change(upgradeSpec.TabSelected, false);
            // The tab highlight follows the selected tab only on frames where SelectionChanged is
            // set.
            if (SelectionChanged && (int)curUpgrade == SelectedUpgradeIndex) {
                TabUpgradeHighlight.SetActive(true);
                TabUpgradeHighlight.transform.position = guiComp.transform.position;
            }
        } else {
            guiComp.Change(upgradeSpec.TabUnselected, false);
        }
        
        var tooltipBuilder = new StringBuilder(200);

        tooltipBuilder.AppendLine(GetFilledTooltip(tp_UPGRADE_03, upgradeTypeSpec.NameSuffix.ToBold()));
        if (gameDB.Ship.UpgradeLevels[(int)curUpgrade] > 0) {
            ShipUpgradeLevelDB levelSpec = gameStaticDB.Ships.GetShipUpgradeLevel(gameDB.Ship.UpgradeLevels[(int)curUpgrade]);
            tooltipBuilder.AppendLine(GetFilledTooltip(tp_UPGRADE_04, levelSpec.NamePrefix.ToBold()));
        } else {
            tooltipBuilder.AppendLine(GetTooltip(tp_UPGRADE_05));
        }

        tooltipBuilder.AppendLine("----");
        tooltipBuilder.AppendLine(GetFilledTooltip(tp_UPGRADE_07, upgradeTypeSpec.Name.ToBold()));
        if (!shipSpec.AvailableUpgrades.Contains(curUpgrade)) {
            tooltipBuilder.AppendLine(GetFilledTooltip(tp_UPGRADE_08, upgradeTypeSpec.Name.ToBold()));
                                
            // Names of every ship type whose AvailableUpgrades include this upgrade, joined into a
            // phrase by Utils.GetPhrasedList.
            List<string> suitableShips = gameStaticDB.Ships.ShipTypes.Where(s => s.AvailableUpgrades.Contains(curUpgrade)).Select(s => s.Name.ToBold()).ToList();
            tooltipBuilder.AppendLine(GetFilledTooltip(tp_UPGRADE_06, upgradeTypeSpec.Name.ToBold(), Utils.GetPhrasedList(suitableShips)));
        }

        tooltipBuilder.AppendLine("----");
        
        // Status priority: an upgrade being researched anywhere shows the researching city, then
        // researchable, otherwise not researchable.
        var researchingCity = DBUtils.Instance.GetCityWhereUpgradeIsBeingResearched(curUpgrade);
        if (researchingCity != CityDB.CityID.NoCity) {
            var researchingCitySpec = gameStaticDB.Cities.First(c =>
                c.City == researchingCity
            );

            tooltipBuilder.AppendLine(GetFilledTooltip(tp_UPGRADE_10, researchingCitySpec.Name));
        }
        else if (DBUtils.Instance.CanResearchUpgrade(curUpgrade)) {
            tooltipBuilder.AppendLine(GetTooltip(tp_UPGRADE_01));
        }
        else {
            tooltipBuilder.AppendLine(GetTooltip(tp_UPGRADE_02));
        }

		tooltipBuilder.AppendLine("----");
		tooltipBuilder.Append(GetFilledTooltip(tp_UPGRADE_09, upgradeTypeSpec.NameSuffix.ToBold()));
        guiComp.SetTooltipText(tooltipBuilder.ToString());
    }

    private void UpdateUpgradeLevelBack(ShipwrightSpriteGUIComponent guiComp) {
        // The level backing appears only when the ship has this upgrade at level 1 or higher.
        var curUpgrade = allUpgrades[guiComp.UIIndex];
        var curLevel = gameDB.Ship.UpgradeLevels[(int)curUpgrade];
        if (curLevel > 0) {
            guiComp.Change(ShipUpgradesGUISingleton.Instance.DefaultLevelBack, false);
        } else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateUpgradeLevel(ShipwrightTextGUIComponent guiComp) {
        var curUpgrade = allUpgrades[guiComp.UIIndex];
        // Level 0 leaves the text empty, matching the missing backing.
        var curLevel = gameDB.Ship.UpgradeLevels[(int)curUpgrade];
        if (curLevel > 0) {
            guiComp.Change(curLevel.ToString());
        } else {
            guiComp.Change(string.Empty);
        }
    }

    private void UpdateUpgradeStatusIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Casts UIIndex straight to the upgrade type and shows whether the current ship type lists
        // it in AvailableUpgrades.
        var shipSpec = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
        if (shipSpec.AvailableUpgrades.Contains((ShipsDB.ShipUpgradeType)guiComp.UIIndex)) {
            guiComp.Change(ShipwrightGUISingleton.Instance.SupportedUpgradeIcon, false);
        }
        else {
            guiComp.Change(ShipwrightGUISingleton.Instance.UnsupportedUpgradeIcon, false);
        }
    }

    private void UpdateUpgradeLevelUp(ShipwrightSpriteGUIComponent guiComp) {
        // The level-up icon shows whenever DBUtils reports the upgrade can be researched now.
        var curUpgrade = allUpgrades[guiComp.UIIndex];

        if (DBUtils.Instance.CanResearchUpgrade(curUpgrade)) {
            guiComp.Change(ShipUpgradesGUISingleton.Instance.UpgradeLevelUpIcon, false);
        }
        else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateUpgradeResearchingIcon(ShipwrightSpriteGUIComponent guiComp) {
        // The researching icon shows when any running research, in any city, is for this tab's
        // upgrade.
        var curUpgrade = allUpgrades[guiComp.UIIndex];

        var currentResearch = gameDB.Ship.CurrentResearches.FirstOrDefault(r => r.Upgrade == curUpgrade);
        if (currentResearch != null) {
            guiComp.Change(ShipUpgradesGUISingleton.Instance.UpgradeResearchingIcon, false);
        }
        else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateCurrentCompartmentLevelIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Two widgets: UIIndex 0 is the current level, any other the next level. Widget 0 shows
        // the current backing above level 0. The next widget shows a backing only below level 5.
        if (SelectedUpgradeIndex == -1) {
            guiComp.Change(null, false);

            return;
        }

        int curLevel = gameDB.Ship.UpgradeLevels[SelectedUpgradeIndex];
        if (guiComp.UIIndex == 0) {
            if (curLevel > 0)
                guiComp.Change(ShipUpgradesGUISingleton.Instance.CurrentLevelBack, false);
            else
                guiComp.Change(ShipUpgradesGUISingleton.Instance.NoLevelBack, false);
        } else if (curLevel < 5) {
            guiComp.Change(ShipUpgradesGUISingleton.Instance.NextLevelBack, false);
        } else {
            guiComp.Change(ShipUpgradesGUISingleton.Instance.NoLevelBack, false);
        }
    }

    private void UpdateCurrentCompartmentLevelText(ShipwrightTextGUIComponent guiComp) {
        if (SelectedUpgradeIndex == -1) {
            guiComp.Change(string.Empty);

            return;
        }

        // Example: level 3 shows 3 and 4, level 0 shows empty and 1, and level 5 shows 5 and
        // empty.
        int curLevel = gameDB.Ship.UpgradeLevels[SelectedUpgradeIndex];

        guiComp.Change(curLevel.ToString());
        if (guiComp.UIIndex == 0 && curLevel > 0) {
            guiComp.Change(curLevel.ToString());
        } else if (guiComp.UIIndex == 1 && curLevel < 5) {
            guiComp.Change((curLevel + 1).ToString());
        } else {
            guiComp.Change(string.Empty);
        }
    }

    private void UpdateCurrentCompartmentTitle(ShipwrightTextGUIComponent guiComp) {
        // Heading shows the selected upgrade's name suffix, or nothing with no selection.
        if (SelectedUpgradeIndex == -1) {
            guiComp.Change(string.Empty);

            return;
        }
        
        var curUpgradeType = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
        var upgradeTypeSpec = gameStaticDB.Ships.GetShipUpgradeType(curUpgradeType);

        guiComp.Change(upgradeTypeSpec.NameSuffix);
    }

    private void UpdateCurrentCompartmentSupported(ShipwrightTextGUIComponent guiComp) {
        // Text and colour say whether the current ship type lists the selected upgrade in
        // AvailableUpgrades.
        if (SelectedUpgradeIndex == -1) {
            guiComp.Change(string.Empty);

            return;
        }

        var curUpgradeType = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
        var curShipTypeSpec = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);

        guiComp.Change(curShipTypeSpec.AvailableUpgrades.Contains(curUpgradeType) ? ShipwrightGUISingleton.Instance.SupportedUpgradeText :
                                                                                    ShipwrightGUISingleton.Instance.UnsupportedUpgradeText);
        guiComp.ChangeColor(curShipTypeSpec.AvailableUpgrades.Contains(curUpgradeType) ? ShipwrightGUISingleton.Instance.SupportedUpgradeTextColor :
                                                                                    ShipwrightGUISingleton.Instance.UnsupportedUpgradeTextColor);
    }

    private void UpdateCurrentCompartmentUpgradable(ShipwrightTextGUIComponent guiComp) {
        // Text and colour follow CanResearchUpgrade for the selected upgrade.
        if (SelectedUpgradeIndex == -1) {
            guiComp.Change(string.Empty);

            return;
        }

        var curUpgradeType = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;

        guiComp.Change(DBUtils.Instance.CanResearchUpgrade(curUpgradeType) ? ShipwrightGUISingleton.Instance.UpgradebleUpgradeText :
                                                                                    ShipwrightGUISingleton.Instance.NotUpgradebleUpgradeText);
        guiComp.ChangeColor(DBUtils.Instance.CanResearchUpgrade(curUpgradeType) ? ShipwrightGUISingleton.Instance.SupportedUpgradeTextColor :
                                                                                    ShipwrightGUISingleton.Instance.UnsupportedUpgradeTextColor);
    }

    private void UpdateCurrentCompartmentName(ShipwrightTextGUIComponent guiComp) {
        // Widget 0 names the current level and widget 1 the next, as level prefix plus type
        // suffix. A widget with no level to show, such as widget 0 at level 0 or widget 1 at level
        // 5, gets empty text and tooltip.
        if (SelectedUpgradeIndex == -1) {
            guiComp.Change(string.Empty);
            guiComp.SetTooltipText(string.Empty);

            return;
        }

        string name = string.Empty;
        int curLevel = gameDB.Ship.UpgradeLevels[SelectedUpgradeIndex];
        string tooltip = string.Empty;

        if (guiComp.UIIndex == 0 && curLevel > 0 || guiComp.UIIndex == 1 && curLevel < 5) { 
            var curUpgradeType = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
            var upgradeTypeSpec = gameStaticDB.Ships.GetShipUpgradeType(curUpgradeType);
            var upgradeLevelSpec = gameStaticDB.Ships.GetShipUpgradeLevel(guiComp.UIIndex == 0 ? curLevel : curLevel + 1);
       
            name += upgradeLevelSpec.NamePrefix + " " + upgradeTypeSpec.NameSuffix;

            tooltip += GetTooltip(guiComp.UIIndex == 0 ? tp_CURRENTUPGRADE_00 : tp_NEXTUPGRADE_00);
        }

        guiComp.Change(name);
        guiComp.SetTooltipText(tooltip);
    }

    private void UpdateCurrentCompartmentDescription(ShipwrightTextGUIComponent guiComp) {
        // Fills the upgrade's RoomEffect format with the Parameter of the current level (widget 0)
        // or the next level (widget 1), under the same level limits as the name.
        if (SelectedUpgradeIndex == -1) {
            guiComp.Change(string.Empty);

            return;
        }

        int curLevel = gameDB.Ship.UpgradeLevels[SelectedUpgradeIndex];

        if (guiComp.UIIndex == 0 && curLevel > 0 || guiComp.UIIndex == 1 && curLevel < 5) { 
            var curUpgradeType = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
            int curNextLevel = guiComp.UIIndex == 0 ? curLevel : curLevel + 1;
            var curShipUpgradeSpec = gameStaticDB.Ships.GetShipUpgradeFromLevel(curUpgradeType, curNextLevel);
            var curUpgradeTypeSpec = gameStaticDB.Ships.GetShipUpgradeType(curUpgradeType);
            string percentage = string.Empty;
            // Float parameters are formatted with ToStringPerc; any other parameter is cast to int
            // and printed as a plain number.
            if (curUpgradeTypeSpec.ParameterType == typeof(float)) {
                float pParam = (float)curShipUpgradeSpec.Parameter;
                percentage = pParam.ToStringPerc();
            }
            else {
                percentage = ((int)curShipUpgradeSpec.Parameter).ToString();
            }
            guiComp.Change(string.Format(curUpgradeTypeSpec.RoomEffect, percentage));
        } else {
            guiComp.Change(string.Empty);
        }
    }

    private void UpdateCurrentCompartmentDescriptionBack(ShipwrightSpriteGUIComponent guiComp) {
        // Description backings follow the same widget and level rules as the description text.
        if (SelectedUpgradeIndex == -1) {
            guiComp.Change(null, false);

            return;
        }

        int curLevel = gameDB.Ship.UpgradeLevels[SelectedUpgradeIndex];

        if (guiComp.UIIndex == 0 && curLevel > 0) {
            guiComp.Change(ShipUpgradesGUISingleton.Instance.CurrentLevelDescriptionBack, false);
        }
        else if (guiComp.UIIndex == 1 && curLevel < 5) {
            guiComp.Change(ShipUpgradesGUISingleton.Instance.NextLevelDescriptionBack, false);
        } else {
            guiComp.Change(null, false);
        }
    }

    private void UpdateCurrentCompartmentCostDuration(ShipwrightTextGUIComponent guiComp) {
        // Shows build days and price of the next level, unless the upgrade is at level 5 or
        // already being researched in this city. The colour follows CanResearchUpgrade and hover.
        if (SelectedUpgradeIndex == -1) {
            guiComp.Change(string.Empty);
    
            return;
        }

        int curLevel = gameDB.Ship.UpgradeLevels[SelectedUpgradeIndex];
        var curUpgrade = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
        if (curLevel < 5 && !DBUtils.Instance.IsUpgradeCurrentlyResearchedInCurrentCity(curUpgrade)) {
            var curUpgradeSpec = gameStaticDB.Ships.GetShipUpgradeLevel(curLevel + 1);
        
            guiComp.Change(string.Format(ShipwrightGUISingleton.Instance.UpgradeCostDurationText, curUpgradeSpec.BuildDays.ToString(), curUpgradeSpec.Price.ToString()));
            if (DBUtils.Instance.CanResearchUpgrade(curUpgrade)) {
                guiComp.ChangeColor(HoveredButton == guiComp.gameObject ? ShipUpgradesGUISingleton.Instance.ActiveButtonColor : 
                                                                           ShipUpgradesGUISingleton.Instance.InactiveButtonColor);
            } else { 
                guiComp.ChangeColor(ShipUpgradesGUISingleton.Instance.DisabledButtonColor);
            }
        } else {
            guiComp.Change(string.Empty);
        }        
    }

    private void UpdateCurrentCompartmentResearchButtonBackground(ShipwrightSpriteGUIComponent guiComp) {
        // With no selection it returns without touching the sprite, so the last sprite stays.
        if (SelectedUpgradeIndex == -1)
            return;

        var curUpgrade = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
        if (DBUtils.Instance.CanResearchUpgrade(curUpgrade)) {
            guiComp.Change(HoveredButton == guiComp.gameObject ? ShipUpgradesGUISingleton.Instance.ResearchButtonActive : 
                                                                      ShipUpgradesGUISingleton.Instance.ResearchButtonInactive, false);
        } else {
            guiComp.Change(ShipUpgradesGUISingleton.Instance.ResearchButtonDisabled, false);
        }
    }

    private void UpdateCurrentCompartmentResearchButtonOverlay(ShipwrightSpriteGUIComponent guiComp) {
        if (SelectedUpgradeIndex == -1) {
            guiComp.gameObject.SetActive(false);

            return;
        }

        var curUpgrade = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
        // The overlay is a child of the research button, so hover is tested on its parent's
        // GameObject.
        guiComp.gameObject.SetActive(DBUtils.Instance.CanResearchUpgrade(curUpgrade) && HoveredButton != guiComp.transform.parent.gameObject && BlinkResearch);
    }

    private void UpdateCurrentCompartmentResearchButtonText(ShipwrightTextGUIComponent guiComp) {
        // Three states. If the upgrade is being researched in this city the text is disabled and
        // shows the research end date. If it is researchable the text follows hover. Otherwise it
        // shows the not-researchable text. Each state has its own tooltip.
        if (SelectedUpgradeIndex == -1) {
            guiComp.Change(string.Empty);
            
            return;
        }

        var upgradeType = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
        var tooltip = new StringBuilder(500);

        if (DBUtils.Instance.IsUpgradeCurrentlyResearchedInCurrentCity(upgradeType)) {
            guiComp.ChangeColor(ShipUpgradesGUISingleton.Instance.DisabledButtonColor);
            
            var endDate = DBUtils.Instance.GetResearchEndDate(upgradeType);
            string date = DBUtils.Instance.GetShortDateString(endDate);
            
            guiComp.Change(ShipUpgradesGUISingleton.Instance.ResearchingText + date);

            tooltip.Append(GetTooltip(tp_RESEARCHBUTTON_01));
        } else if (DBUtils.Instance.CanResearchUpgrade(upgradeType)) {
            if (HoveredButton == guiComp.gameObject) {
                guiComp.ChangeColor(ShipUpgradesGUISingleton.Instance.ActiveButtonColor);
            } else {
                guiComp.ChangeColor(ShipUpgradesGUISingleton.Instance.InactiveButtonColor);
            }
            
            guiComp.Change(ShipUpgradesGUISingleton.Instance.ResearchText);

            tooltip.Append(GetTooltip(tp_RESEARCHBUTTON_00));
        } else {
            guiComp.ChangeColor(ShipUpgradesGUISingleton.Instance.DisabledButtonColor);
            guiComp.Change(ShipUpgradesGUISingleton.Instance.NotResearchableText);
            
            tooltip.Append(GetTooltip(tp_RESEARCHBUTTON_02));
        }
        
        guiComp.SetTooltipText(tooltip.ToString());
    }

    // Current compartment requirements panel
    private void UpdateUpgradeRequirementsText(ShipwrightTextGUIComponent guiComp) {
        // The requirements heading is hidden while no upgrade is selected.
        guiComp.gameObject.SetActive(SelectedUpgradeIndex != -1);
    }

    private void UpdateUpgradeRequirementIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Each widget stands for the requirement whose enum value equals its UIIndex. The
        // MissingSkill widget shows the prerequisite skill's icon, or nothing when the upgrade
        // needs no skill. The other widgets take their icon from the Requirement table.
        if (SelectedUpgradeRequirements == null || SelectedUpgradeIndex == -1) {
            guiComp.Change(null, false);
            guiComp.SetTooltipText(string.Empty);
            return;
        }

		var requirement = (UpgradeRequirementType)guiComp.UIIndex; 
		var curUpgradeType = gameStaticDB.Ships.GetShipUpgradeType((ShipsDB.ShipUpgradeType)SelectedUpgradeIndex);
        if (requirement == UpgradeRequirementType.MissingSkill) {
            if (curUpgradeType.PrerequisiteSkill == SkillsDB.SkillLevelType.NoSkill) {
                guiComp.Change(null, false);
            } else {
                var iconMe = SkillsGUISingleton.Instance.SmallUnselectedSkillLevelIcons[(int)curUpgradeType.PrerequisiteSkill];
                guiComp.Change(iconMe, false);
            }
        } else {
            // First throws if the Requirement table has no entry for this requirement type.
            var icon = ShipUpgradesGUISingleton.Instance.Requirement.First(r =>
                r.Requirement2 == requirement
            ).Icon;
            guiComp.Change(icon, false);
        }

        // The header says unmet when SelectedUpgradeRequirements lists this requirement, met
        // otherwise.
        string tooltip = SelectedUpgradeRequirements.Contains(requirement) ? GetTooltip(tp_UPGRADEREQUIREMENT_01) : 
                                                                             GetTooltip(tp_UPGRADEREQUIREMENT_00);
        tooltip += '\n';
        // Adds the detail line. For MissingSkill on an upgrade without a skill nothing follows the
        // newline.
        switch (requirement) {
        case UpgradeRequirementType.MissingSkill:
            if (curUpgradeType.PrerequisiteSkill != SkillsDB.SkillLevelType.NoSkill) {
                var skillSpec = gameStaticDB.Skills.GetSkillLevel(curUpgradeType.PrerequisiteSkill);
                tooltip += GetFilledTooltip(tp_REQUIREMENTSKILL_00, skillSpec.Name.ToBold());
            }
            break;
        case UpgradeRequirementType.NotEnoughCash:
            tooltip += GetTooltip(tp_REQUIREMENTCASH_00);
            break;
        case UpgradeRequirementType.AlreadyResearchingInCity:
            tooltip += GetTooltip(tp_REQUIREMENTCITY_00);
            break;
        case UpgradeRequirementType.AlreadyResearchingInOtherCity:
            tooltip += GetTooltip(tp_REQUIREMENTOTHERCITY_00);
            break;
        }

        guiComp.SetTooltipText(tooltip);
    }

    private void UpdateUpgradeRequirementStatusIcon(ShipwrightSpriteGUIComponent guiComp) {
        // Shows the unmet icon when the requirement is listed and the met icon otherwise. The
        // MissingSkill slot stays empty for upgrades that need no skill.
        if (SelectedUpgradeRequirements == null || SelectedUpgradeIndex == -1) {
            guiComp.Change(null, false);

            return;
        }

		var requirement = (UpgradeRequirementType)guiComp.UIIndex;
		var curUpgradeType = gameStaticDB.Ships.GetShipUpgradeType((ShipsDB.ShipUpgradeType)SelectedUpgradeIndex);
        if (requirement == UpgradeRequirementType.MissingSkill && curUpgradeType.PrerequisiteSkill == SkillsDB.SkillLevelType.NoSkill) {
            guiComp.Change(null, false);
            
            return;            
        }

        if (SelectedUpgradeRequirements.Contains(requirement)) {
            guiComp.Change(ShipwrightGUISingleton.Instance.RequirementUnmetStatusIcon, false);
        }
        else {
            guiComp.Change(ShipwrightGUISingleton.Instance.RequirementMetStatusIcon, false);
        }
    }

    // High level avalaibles ships panel
    private void UpdateAvailableShipDetailObject(ShipwrightTextGUIComponent guiComp) { 
        // The detail panel shows only while a ship for sale is selected;
        // UpdateUnselectedShipObject shows the opposite object.
        guiComp.gameObject.SetActive(SelectedShipIndex != -1);
    }

    // High level current ship panel
    private void UpdateUnselectedShipObject(ShipwrightTextGUIComponent guiComp) {
		guiComp.gameObject.SetActive(SelectedShipIndex == -1);
    }

    // Popups

    // Delivery
    private void UpdatePopupDelivery(ShipwrightSpriteGUIComponent guiComp) {
        // Also shown for the crew warning's shared OK button path, since PopupOkButton closes any
        // popup.
        guiComp.gameObject.SetActive(currentPopup == ShipwrightPopupType.Delivery);
    }

    private void UpdatePopupCrew(ShipwrightSpriteGUIComponent guiComp) {
        guiComp.gameObject.SetActive(currentPopup == ShipwrightPopupType.Crew);
    }

    // Upgrade
    private void UpdatePopupUpgrade(ShipwrightSpriteGUIComponent guiComp) {
        guiComp.gameObject.SetActive(currentPopup == ShipwrightPopupType.Upgrade);
    }

    private void UpdatePopupUpgradeText(ShipwrightTextGUIComponent guiComp) {
        // Describes the first upgrade researched in this city together with the build days of its
        // next level. With none it leaves the text unchanged.
        var curResearchingUpgrades = DBUtils.Instance.GetResearchingUpgradesInCity(gameDB.CurrentCity);

        if (curResearchingUpgrades.Count == 0)
            return;

        var curType = curResearchingUpgrades[0];

        var curTypeSpec = gameStaticDB.Ships.GetShipUpgradeType(curType);

        int curLevel = gameDB.Ship.UpgradeLevels[(int)curType];
        var curLevelSpec = gameStaticDB.Ships.GetShipUpgradeLevel(curLevel + 1);

        guiComp.Change(string.Format(ShipwrightGUISingleton.Instance.ConfirmResearchTechnologyPopupText, curTypeSpec.NameSuffix, curLevelSpec.BuildDays.ToString()));
    }

    private void UpdatePopupUpgradeTick(ShipwrightSpriteGUIComponent guiComp) {
        // Four sprites: the ticked or unticked state of DontShowConfirmResearchTechnology, each in
        // a hovered and an idle form.
        if (gameDB.GUIConfig.DontShowConfirmResearchTechnology) {
            guiComp.Change(HoveredButton == guiComp.gameObject ? ShipwrightGUISingleton.Instance.DontShowAgainTickedActive :
                                                                      ShipwrightGUISingleton.Instance.DontShowAgainTickedInactive, false);
        }
        else {
            guiComp.Change(HoveredButton == guiComp.gameObject ? ShipwrightGUISingleton.Instance.DontShowAgainUntickedActive :
                                                                      ShipwrightGUISingleton.Instance.DontShowAgainUntickedInactive, false);
        }
    }

    // Crew
    private void UpdatePopupCrewText(ShipwrightTextGUIComponent guiComp) {
        // Tells how many crew too many the selected ship would have. Example: 12 hired and a
        // maximum of 10 fills in 2.
        var availableShip = GetSelectedAvailableShip();

        if (availableShip == null) {
            return;
        }

        int difference = gameDB.HiredCrew.Count - DBUtils.Instance.GetShipMaxCrew(availableShip.Ship);

        guiComp.Change(string.Format(ShipwrightGUISingleton.Instance.NewShipDoesntSupportCrewPopupText, difference.ToString()));
    }

    private void UpdatePopupOkCancelButton(ShipwrightSpriteGUIComponent guiComp) {
        // Every popup OK and cancel sprite shares this look; only the hovered one is active.
        guiComp.Change(HoveredButton == guiComp.gameObject ? ShipwrightGUISingleton.Instance.CloseButtonActive : 
                                                                  ShipwrightGUISingleton.Instance.CloseButtonInactive, false);
    }

    private void UpdatePopupOkCancelText(ShipwrightTextGUIComponent guiComp) {
        guiComp.ChangeColor(HoveredButton == guiComp.gameObject ? ShipwrightGUISingleton.Instance.ActiveButtonColor :
                                                                   ShipwrightGUISingleton.Instance.InactiveButtonColor);
    }

    // Resource popup
    private void UpdatePopupResource(ShipwrightSpriteGUIComponent guiComp) {
        guiComp.gameObject.SetActive(currentPopup == ShipwrightPopupType.Resource);
    }

    private bool GetSellingResource(int index, out ShipDB.ResourceType resource, out int amount) {
        // Defaults returned when no match is found: Water and 0.
        resource = ShipDB.ResourceType.Water;
        amount = 0;
        // Finds the index-th resource with a negative entry in sellingResources, so popup widget 0
        // shows the first sold resource, widget 1 the second, and so on. Example: entries {0, -2,
        // 0, -1} give index 0 → type 1 with -2, index 1 → type 3 with -1, and index 2 → false.
        if (sellingResources == null)
            return false;

        int curIndex = -1;
        for (int i = 0; i < sellingResources.Length; ++i) {
            if (sellingResources[i] < 0) {
                ++curIndex;
            }
            if (curIndex == index) {
                resource = (ShipDB.ResourceType)i;
                amount = sellingResources[i];
                
                return true;
            }
        }

        return false;
    }

    private int GetCashGetFromSellingResources() {
        // Sums the city's sell price times barrels sold. Entries are negative, so the negation
        // makes the total positive, and zero entries add nothing. Example: 3 barrels at 20 and 1
        // at 50 give 110.
        if (sellingResources == null)
            return 0;

        int cash = 0;

        for (int i = 0; i < sellingResources.Length; ++i) {
            var resource = (ShipDB.ResourceType)i;
            int price = DBUtils.Instance.GetMerchantResourceSellPrice(resource, gameDB.CurrentCity);
            cash += price * -sellingResources[i];
        }

        return cash;
    }

    private void UpdatePopupResourceBorder(ShipwrightSpriteGUIComponent guiComp) {
        // The border is active for slots that hold a sold resource and inactive for the rest.
        ShipDB.ResourceType curResource;
        int amount;
        if (GetSellingResource(guiComp.UIIndex, out curResource, out amount)) {
            guiComp.Change(ShipwrightGUISingleton.Instance.ResourceBorderActive, false);
        } else {
            guiComp.Change(ShipwrightGUISingleton.Instance.ResourceBorderInactive, false);
        }
    }

    private void UpdatePopupResourceIcon(ShipwrightSpriteGUIComponent guiComp) {
        ShipDB.ResourceType curResource;
        int amount;
        if (GetSellingResource(guiComp.UIIndex, out curResource, out amount)) {
            guiComp.Change(ResourcesGUISingleton.Instance.GetIcon(curResource, false), false);
        } else {
            guiComp.Change(null, false);
        }
    }

    private void UpdatePopupResourceAmountBack(ShipwrightSpriteGUIComponent guiComp) {
        ShipDB.ResourceType curResource;
        int amount;
        // The amount backing is shown only on slots that hold a sold resource.
        guiComp.gameObject.SetActive(GetSellingResource(guiComp.UIIndex, out curResource, out amount));
    }

    private void UpdatePopupResourceAmount(ShipwrightTextGUIComponent guiComp) {
        ShipDB.ResourceType curResource;
        int amount;
        if (GetSellingResource(guiComp.UIIndex, out curResource, out amount)) {
            guiComp.Change(Utils.GetSignedNumber(amount));
        } else {
            guiComp.Change(string.Empty);
        }
    }

    private void UpdatePopupResourceCash(ShipwrightTextGUIComponent guiComp) {
        // Total cash the sale would bring, followed by "$".
        guiComp.Change(Utils.GetSignedNumber(GetCashGetFromSellingResources()) + "$");
    }

    // Name popup
    private void UpdatePopupName(ShipwrightSpriteGUIComponent guiComp) {
        guiComp.gameObject.SetActive(currentPopup == ShipwrightPopupType.Name);
    }

    private void UpdatePopupNameText(ShipwrightTextGUIComponent guiComp) {
        // While editing it shows the editor's formatted text and copies the plain string into
        // newShipName, which OK stores. LateUpdate keeps this widget dirty during editing so it
        // refreshes every frame.
        if (EditableText.IsEditing()) {
            guiComp.Change(EditableText.GetFormattedString());
            newShipName = EditableText.GetString();
        } else {
            guiComp.Change(newShipName);
        }
    }    

    /// <summary>
    /// Updates the help title.
    /// </summary>
    /// <param name="guiComp">The GUI comp.</param>
    private void UpdateHelp(ShipwrightSpriteGUIComponent guiComp) {
        // During the tutorial the help button is disabled and gets its own tooltip; otherwise it
        // lights while hovered.
        if (gameDB.Tutorial) {
            guiComp.Change(TutorialPopupGUISingleton.Instance.HelpDisabled, false);

            guiComp.SetTooltipText(GetTooltip(tp_HELP_01));
        } else {
            guiComp.Change(helpHighlight ? TutorialPopupGUISingleton.Instance.HelpHighlight : TutorialPopupGUISingleton.Instance.HelpIdle, false);

            guiComp.SetTooltipText(GetTooltip(tp_HELP_00));
        }
    }

    protected override void UpdateGUIComponent(TaggedGUIComponent comp) {
        // Sends a dirty component to its Update method by comparing comp.ID with ShipwrightGUIType
        // values. Each case casts the component to the sprite or text type its method expects, so
        // a tag on the wrong kind of component throws InvalidCastException. IDs without a case,
        // such as the button tags, are ignored.
        switch (comp.ID) {
        // Available ships panel
        case (int)ShipwrightGUIType.AvailableShipImage:
            UpdateAvailableShipImage((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.AvailableShipQuality:
            UpdateAvailableShipQuality((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.AvailableShipBackground:
            UpdateAvailableShipBackground((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.AvailableShipScrollLeftBack:
            UpdateScrollButton((ShipwrightSpriteGUIComponent)comp.component, true);
            break;
        case (int)ShipwrightGUIType.AvailableShipScrollRightBack:
            UpdateScrollButton((ShipwrightSpriteGUIComponent)comp.component, false);
            break;

        // Selected ship panel
        case (int)ShipwrightGUIType.SelectedShipName:
            UpdateSelectedShipName((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.SelectedShipQuality:
            UpdateSelectedShipQuality((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.SelectedShipTitle:
            UpdateSelectedShipTitle((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CompartmentIcon:
            UpdateCompartmentIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CompartmentLevel:
            UpdateCompartmentLevel((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CompartmentLevelBack:
            UpdateCompartmentLevelBack((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.RequirementsTitle:
            UpdateRequirementsTitle((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.RequirementIcon:
            UpdateRequirementIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.RequirementStatusIcon:
            UpdateRequirementStatusIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.RequirementLevelBack:
            UpdateRequirementLevelBack((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.RequirementLevel:
            UpdateRequirementLevel((ShipwrightTextGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.AvailableShipType:
            UpdateAvailableShipType((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.AvailableShipSize:
            UpdateAvailableShipSize((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.AvailableShipWhaleboats:
            UpdateAvailableShipWhaleboats((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.AvailableShipMaxCrew:
            UpdateAvailableShipMaxCrew((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.AvailableShipSpeed:
            UpdateAvailableShipSpeed((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.AvailableShipHP:
            UpdateAvailableShipHp((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.AvailableShipCargo:
            UpdateAvailableShipCargo((ShipwrightTextGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.AvailableShipGainedCompartment:
            UpdateAvailableShipGainedCompartment((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.AvailableShipGainedCompartmentsChangeIcon:
            UpdateAvailableShipGainedCompartmentsChangeIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.AvailableShipLostCompartment:
            UpdateAvailableShipLostCompartment((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.AvailableShipLostCompartmentsChangeIcon:
            UpdateAvailableShipLostCompartmentsChangeIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.BuyShipPrice:
            UpdateBuyShipPrice((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.BuyButtonBackground:
            UpdateBuyButtonBackground((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.BuyButtonText:
            UpdateBuyButtonText((ShipwrightTextGUIComponent)comp.component);
            break;

        // Current ship panel
        case (int)ShipwrightGUIType.CurrentShipName:
            UpdateCurrentShipName((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipQuality:
            UpdateCurrentShipQuality((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipTitle:
            UpdateCurrentShipTitle((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipImage:
            UpdateCurrentShipImage((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipType:
            UpdateCurrentShipType((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipTypeChangeIcon:
            UpdateShipTypeChangeIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipSize:
            UpdateCurrentShipSize((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipSizeChangeIcon:
            UpdateShipSizeChangeIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipWhaleboats:
            UpdateCurrentShipWhaleboats((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipWhaleboatsChangeIcon:
            UpdateShipWhaleboatsChangeIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipMaxCrew:
            UpdateCurrentShipMaxCrew((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipMaxCrewChangeIcon:
            UpdateShipMaxCrewChangeIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipSpeed:
            UpdateCurrentShipSpeed((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipSpeedChangeIcon:
            UpdateShipSpeedChangeIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipHP:
            UpdateCurrentShipHp((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipHPChangeIcon:
            UpdateShipHpChangeIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipCargo:
            UpdateCurrentShipCargo((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipCargoChangeIcon:
            UpdateShipCargoChangeIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.CurrentShipRepairPrice:
            UpdateCurrentShipRepairPrice((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipRepairButtonBack:
            UpdateRepairButtonBackground((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentShipRepairButtonText:
            UpdateRepairButtonText((ShipwrightTextGUIComponent)comp.component);
                
          // bottom panel
            break;
        case (int)ShipwrightGUIType.Cash:
            UpdateCash((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.ConfirmButtonBack:
            UpdateConfirmButton((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CancelButtonBack:
            UpdateCancelButton((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.ConfirmButtonText:
        // Confirm and cancel texts share one method because both only change colour.
        case (int)ShipwrightGUIType.CancelButtonText:
            UpdateConfirmCancelText((ShipwrightTextGUIComponent)comp.component);
            break;

        // Upgrades
        case (int)ShipwrightGUIType.UpgradeIcon:
            UpdateUpgradeIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.UpgradeIconOverlay:
            UpdateUpgradeIconOverlay((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.UpgradeLevelBack:
            UpdateUpgradeLevelBack((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.UpgradeLevel:
            UpdateUpgradeLevel((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.UpgradeStatusIcon:
            UpdateUpgradeStatusIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.UpgradeLevelUp:
            UpdateUpgradeLevelUp((ShipwrightSpriteGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.CurrentCompartmentLevelIcon:
            UpdateCurrentCompartmentLevelIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentCompartmentLevelText:
            UpdateCurrentCompartmentLevelText((ShipwrightTextGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.CurrentCompartmentTitle:
            UpdateCurrentCompartmentTitle((ShipwrightTextGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.CurrentCompartmentSupported:
            UpdateCurrentCompartmentSupported((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentCompartmentUpgradable:
            UpdateCurrentCompartmentUpgradable((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentCompartmentName:
            UpdateCurrentCompartmentName((ShipwrightTextGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.CurrentCompartmentDescription:
            UpdateCurrentCompartmentDescription((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentCompartmentDescriptionBack:
            UpdateCurrentCompartmentDescriptionBack((ShipwrightSpriteGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.CurrentCompartmentCostDuration:
            UpdateCurrentCompartmentCostDuration((ShipwrightTextGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.CurrentCompartmentResearchButtonBackground:
            UpdateCurrentCompartmentResearchButtonBackground((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentCompartmentResearchButtonOverlay:
            UpdateCurrentCompartmentResearchButtonOverlay((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.CurrentCompartmentResearchButtonText:
            UpdateCurrentCompartmentResearchButtonText((ShipwrightTextGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.UpgradeRequirementsText:
            UpdateUpgradeRequirementsText((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.UpgradeRequirementIcon:
            UpdateUpgradeRequirementIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.UpgradeRequirementStatusIcon:
            UpdateUpgradeRequirementStatusIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.AvailableShipDetailObject:
            UpdateAvailableShipDetailObject((ShipwrightTextGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.UnselectedShipObject:
            UpdateUnselectedShipObject((ShipwrightTextGUIComponent)comp.component);
            break;

        // Popups
        // Delivery
        case (int)ShipwrightGUIType.PopupDelivery:
            UpdatePopupDelivery((ShipwrightSpriteGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.PopupUpgrade:
            UpdatePopupUpgrade((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.PopupCrew:
            UpdatePopupCrew((ShipwrightSpriteGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.PopupCrewText:
            UpdatePopupCrewText((ShipwrightTextGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.PopupUpgradeText:
            UpdatePopupUpgradeText((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.PopupUpgradeTick:
            UpdatePopupUpgradeTick((ShipwrightSpriteGUIComponent)comp.component);
            break;

        // Resource
        case (int)ShipwrightGUIType.PopupResource:
            UpdatePopupResource((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.PopupResourceBorder:
            UpdatePopupResourceBorder((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.PopupResourceIcon:
            UpdatePopupResourceIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.PopupResourceAmountBack:
            UpdatePopupResourceAmountBack((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.PopupResourceAmount:
            UpdatePopupResourceAmount((ShipwrightTextGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.PopupResourceCash:
            UpdatePopupResourceCash((ShipwrightTextGUIComponent)comp.component);
            break;

        // Name
        case (int)ShipwrightGUIType.PopupName:
            UpdatePopupName((ShipwrightSpriteGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.PopupNameText:
            UpdatePopupNameText((ShipwrightTextGUIComponent)comp.component);
            break;

        // delivery, resource, name
        case (int)ShipwrightGUIType.PopupDeliveryOkSprite:
        // All popup OK and cancel sprites share one method, because HoveredButton decides which of
        // them is lit.
        case (int)ShipwrightGUIType.PopupResourceOkSprite:
        case (int)ShipwrightGUIType.PopupResourceCancelSprite:
        case (int)ShipwrightGUIType.PopupNameOkSprite:
        case (int)ShipwrightGUIType.PopupNameCancelSprite:
            UpdatePopupOkCancelButton((ShipwrightSpriteGUIComponent)comp.component);
            break;

		// Text, resource, name
        case (int)ShipwrightGUIType.PopupOkText:
        // All popup OK and cancel texts share one colour rule, keyed on HoveredButton like the
        // sprites.
        case (int)ShipwrightGUIType.PopupNameCancelText:
		case (int)ShipwrightGUIType.PopupResourceOkText:
		case (int)ShipwrightGUIType.PopupResourceCancelText:
		case (int)ShipwrightGUIType.PopupNameOkText:
			UpdatePopupOkCancelText((ShipwrightTextGUIComponent)comp.component);
			break;

        case (int)ShipwrightGUIType.HelpSprite:
            UpdateHelp((ShipwrightSpriteGUIComponent)comp.component);
            break;

        case (int)ShipwrightGUIType.UpgradeResearchingIcon:
            UpdateUpgradeResearchingIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        case (int)ShipwrightGUIType.RequirementResearchingIcon:
            UpdateRequirementResearchingIcon((ShipwrightSpriteGUIComponent)comp.component);
            break;
        default:
            break;
        } 
    }

    #region Events

    protected override void OnHoverNothing() {
        // Runs when the pointer is over no button. It clears ship, requirement and help hover, and
        // only states that were set cause a redraw.
        if (HoveredShipIndex != -1) {
            HoveredShipIndex = -1;
            SelectionChanged = true;

            SetComponentsDirty((int)ShipwrightGUIType.AvailableShipBackground);
        }

        if (HoveredRequirementIndex != -1) {
            HoveredRequirementIndex = -1;
            SetComponentsDirty((int)ShipwrightGUIType.RequirementIcon);
        }

        if (helpHighlight) {
            helpHighlight = false;
            SetComponentsDirty((int)ShipwrightGUIType.HelpSprite);
        }
    }

    private bool OnBuyHover(ShipwrightButtonGUIComponent guiComp) {
        // Records the hover, then returns true only when a resource plan exists, CanBuyShip
        // passes, the delivery fits and no resource would have to be sold.
        if (SelectedShipIndex == -1) {
            return false;
        }

        HoveredButton = guiComp.gameObject;
        HoveredChanged = true;
        SetMainComponentsDirty();

        int[] res;
        bool canDeliver = GetResourcesToSell(out res);

        // res is not null here, because canDeliver is false whenever GetResourcesToSell returns
        // null and the && stops before Slinq.
        return canDeliver && DBUtils.Instance.CanBuyShip(SelectedShipIndex) && CanNewShipFitDelivery() && res.Slinq().Count(r => r < 0) == 0;
    }

    private bool OnCurrentShipRepairHover(ShipwrightButtonGUIComponent guiComp) {
        // Repair hover reports true only when repairing is available and the cost is above 0.
        HoveredButton = guiComp.gameObject;
        HoveredChanged = true;
        SetMainComponentsDirty();

        return DBUtils.Instance.IsRepairShipAvailable() && DBUtils.Instance.GetRepairCost() > 0;
    }

    private bool OnCurrentCompartmentResearchHover(ShipwrightButtonGUIComponent guiComp) {
        // Research hover reports true only for a selected, researchable upgrade.
        if (SelectedUpgradeIndex == -1) {
            return false;
        }

        HoveredButton = guiComp.gameObject;
        HoveredChanged = true;
        SetMainComponentsDirty();

        var upgradeType = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;

        return DBUtils.Instance.CanResearchUpgrade(upgradeType);
    }

    private bool OnPopupUpgradeTickHover(ShipwrightButtonGUIComponent guiComp) {
        // The tick button can always be hovered; only its own sprite needs redrawing.
        HoveredButton = guiComp.gameObject;
        HoveredChanged = true;
        SetComponentsDirty((int)ShipwrightGUIType.PopupUpgradeTick);

        return true;
    }

    private void SetMainComponentsDirty() {
        // Marks the buy, repair and research widgets whose art depends on HoveredButton.
        SetComponentsDirty((int)ShipwrightGUIType.BuyButtonBackground);
        SetComponentsDirty((int)ShipwrightGUIType.BuyButtonText);
        SetComponentsDirty((int)ShipwrightGUIType.BuyShipPrice);

        SetComponentsDirty((int)ShipwrightGUIType.CurrentShipRepairButtonBack);
        SetComponentsDirty((int)ShipwrightGUIType.CurrentShipRepairPrice);
        SetComponentsDirty((int)ShipwrightGUIType.CurrentShipRepairButtonText);

        SetComponentsDirty((int)ShipwrightGUIType.CurrentCompartmentResearchButtonBackground);
        SetComponentsDirty((int)ShipwrightGUIType.CurrentCompartmentResearchButtonOverlay);
        SetComponentsDirty((int)ShipwrightGUIType.CurrentCompartmentResearchButtonText);
        SetComponentsDirty((int)ShipwrightGUIType.CurrentCompartmentCostDuration);
    }

    // True if hovered
    public bool OnHover(ShipwrightButtonGUIComponent guiComp) {
        // Each case reports whether the button counts as hovered. Confirm and Cancel under
        // CantClose, and tabs other than UIIndex 8 under CanClickOnlyHarpoonUpgrades, fall through
        // to false. Hover state set here is cleared again by LateUpdate.
        switch (guiComp.GUIType) {
        case ShipwrightGUIType.AvailableShipButton:
            return OnAvailableShipSelectButtonHover(guiComp);
        case ShipwrightGUIType.BuyButton:
            return OnBuyHover(guiComp);

        case ShipwrightGUIType.CurrentShipRepairButton:
            return OnCurrentShipRepairHover(guiComp);

        case ShipwrightGUIType.CurrentCompartmentResearchButton:
            return OnCurrentCompartmentResearchHover(guiComp);

        case ShipwrightGUIType.AvailableShipScrollLeftButton:
            scrollHighlight = ScrollHighlight.Left;
            SetComponentsDirty((int)ShipwrightGUIType.AvailableShipScrollLeftBack);
            return true;
        case ShipwrightGUIType.AvailableShipScrollRightButton:
            scrollHighlight = ScrollHighlight.Right;
            SetComponentsDirty((int)ShipwrightGUIType.AvailableShipScrollRightBack);
            return true;

        case ShipwrightGUIType.ConfirmButton:
        case ShipwrightGUIType.CancelButton:
            if (!CantClose) { 
                HoveredButton = guiComp.gameObject;
                HoveredChanged = true;
                SetComponentsDirty((int)ShipwrightGUIType.ConfirmButtonBack);
                SetComponentsDirty((int)ShipwrightGUIType.CancelButtonBack);
                SetComponentsDirty((int)ShipwrightGUIType.ConfirmButtonText);
                SetComponentsDirty((int)ShipwrightGUIType.CancelButtonText);
                return true;
            }
            break;

        case ShipwrightGUIType.UpgradeTabButton:
        case ShipwrightGUIType.CompartmentButton:
            // Under CanClickOnlyHarpoonUpgrades only the tab or compartment with UIIndex 8 reacts.
            if (!CanClickOnlyHarpoonUpgrades || guiComp.UIIndex == 8) {
                HoveredUpgradeIndex = guiComp.UIIndex;
                SetComponentsDirty((int)ShipwrightGUIType.UpgradeIcon);
                SetComponentsDirty((int)ShipwrightGUIType.UpgradeIconOverlay);
                return true;
            }
            break;

        case ShipwrightGUIType.RequirementButton:
            var availableShip = GetSelectedAvailableShip();
            if (availableShip == null)
                return false;

            // The index is recorded even for empty slots, but only a slot that holds a
            // prerequisite reports the hover.
            HoveredRequirementIndex = guiComp.UIIndex;
            SetComponentsDirty((int)ShipwrightGUIType.RequirementIcon);

            var availableShipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);
            return HoveredRequirementIndex < availableShipSpec.Prerequisites.Length;
            
        // popups
        case ShipwrightGUIType.PopupNameOkButton:
        case ShipwrightGUIType.PopupNameCancelButton:
        case ShipwrightGUIType.PopupResourceOkButton:
        case ShipwrightGUIType.PopupResourceCancelButton:
        case ShipwrightGUIType.PopupOkButton:
            HoveredButton = guiComp.gameObject;
            HoveredChanged = true;
            // Only one HoveredButton exists, so every popup button part is redrawn to drop the old
            // highlight and show the new one.
            SetComponentsDirty((int)ShipwrightGUIType.PopupDeliveryOkSprite);
            SetComponentsDirty((int)ShipwrightGUIType.PopupResourceOkSprite);
            SetComponentsDirty((int)ShipwrightGUIType.PopupResourceCancelSprite);
            SetComponentsDirty((int)ShipwrightGUIType.PopupNameOkSprite);
            SetComponentsDirty((int)ShipwrightGUIType.PopupNameCancelSprite);
            SetComponentsDirty((int)ShipwrightGUIType.PopupOkText);
            SetComponentsDirty((int)ShipwrightGUIType.PopupResourceOkText);
            SetComponentsDirty((int)ShipwrightGUIType.PopupResourceCancelText);
            SetComponentsDirty((int)ShipwrightGUIType.PopupNameOkText);
            SetComponentsDirty((int)ShipwrightGUIType.PopupNameCancelText);
            return true;

        case ShipwrightGUIType.HelpButton:
            helpHighlight = true;
            SetComponentsDirty((int)ShipwrightGUIType.HelpSprite);

            // Help lights up on hover in every case, but reports the hover only outside the
            // tutorial.
            return !gameDB.Tutorial;

        case ShipwrightGUIType.PopupUpgradeTickButton:
            return OnPopupUpgradeTickHover(guiComp);
        }

        return false;
    }

    public bool OnClick(ShipwrightButtonGUIComponent guiComp) {
        // Returns whether the click was handled. Confirm, Cancel and restricted tabs fall through
        // to false under the same conditions as in OnHover.
        switch (guiComp.GUIType) {
        case ShipwrightGUIType.AvailableShipButton:
            return OnAvailableShipSelectButtonClicked(guiComp);
        case ShipwrightGUIType.BuyButton:
            return OnAvailableShipBuyButtonClicked(guiComp);

        case ShipwrightGUIType.AvailableShipScrollLeftButton:
            return OnAvailableShipScrollLeftButtonClicked(guiComp);
        
        case ShipwrightGUIType.AvailableShipScrollRightButton:
            return OnAvailableShipScrollRightButtonClicked(guiComp);

        case ShipwrightGUIType.CurrentShipRepairButton:
            return OnCurrentShipRepairButtonClicked(guiComp);

        case ShipwrightGUIType.ConfirmButton:
            if (!CantClose) {
                return OnConfirmButtonClicked(guiComp);
            }
            break;
        case ShipwrightGUIType.CancelButton:
            if (!CantClose) {
                return OnCancelButtonClicked(guiComp);
            }
            break;

        case ShipwrightGUIType.UpgradeTabButton:
        case ShipwrightGUIType.CompartmentButton:
            if (!CanClickOnlyHarpoonUpgrades || guiComp.UIIndex == 8) {
                return OnShipUpgradesTabClick(guiComp);
            }
            break;

        case ShipwrightGUIType.RequirementButton:
            return OnRequirementClick(guiComp);

        case ShipwrightGUIType.CurrentCompartmentResearchButton:
            return OnCurrentComparmentResearchClick();

        case ShipwrightGUIType.PopupOkButton:
            return OnPopupDeliveryOkButton(guiComp);

        case ShipwrightGUIType.PopupResourceOkButton:
            return OnPopupResourceOkButton(guiComp);
        case ShipwrightGUIType.PopupResourceCancelButton:
            return OnPopupResourceCancelButton(guiComp);

        case ShipwrightGUIType.PopupNameTextBoxButton:
            return OnPopupNameTextBoxButton(guiComp);
		case ShipwrightGUIType.PopupNameOkButton:
			return OnPopupNameOkButton(guiComp);
		case ShipwrightGUIType.PopupNameCancelButton:
			return OnPopupNameCancelButton(guiComp);

        case ShipwrightGUIType.HelpButton:
            return OnHelpClick(guiComp);

        case ShipwrightGUIType.PopupUpgradeTickButton:
            return OnPopupUpgradeTickClick(guiComp);
        }

        return false;
    }

    private bool OnPopupUpgradeTickClick(ShipwrightButtonGUIComponent guiComp) {
        // Flips the setting that decides whether OnCurrentComparmentResearchClick opens the
        // research confirmation popup.
        gameDB.GUIConfig.DontShowConfirmResearchTechnology = !gameDB.GUIConfig.DontShowConfirmResearchTechnology;
        SetComponentsDirty((int)ShipwrightGUIType.PopupUpgradeTick);

        return true;
    }

    private bool OnHelpClick(ShipwrightButtonGUIComponent guiComp) {
        // Opens the shipwright tutorial popup at page 0, only outside the tutorial.
        if (!gameDB.Tutorial) {
            tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.Shipwright, 0);
            SetComponentsDirty((int)ShipwrightGUIType.HelpButton);

            return true;
        }

        return false;
    }

    private bool OnAvailableShipSelectButtonClicked(ShipwrightButtonGUIComponent guiComp) {
        // Selects the ship in the clicked slot and rebuilds its 3D model; an empty slot is
        // ignored.
        var availableShips = gameDB.Shipwright.Ships;
        int shipIndex = guiComp.UIIndex + ScrollOffset;
        
        if (shipIndex < availableShips.Count) {
            SelectedShipIndex = shipIndex;
            SelectionChanged = true;
            
            UpdateShipObject(AvailableShipObject);

            SetAllComponentsDirty();
            return true;
        }

        return false;
    }

    private bool OnAvailableShipSelectButtonHover(ShipwrightButtonGUIComponent guiComp) {
        // Hovering a filled slot records its ship's absolute index and lights its background.
        var availableShips = gameDB.Shipwright.Ships;
        int shipIndex = guiComp.UIIndex + ScrollOffset;
       
        if (shipIndex < availableShips.Count) {
            HoveredShipIndex = shipIndex;
            SelectionChanged = true;

            SetComponentsDirty((int)ShipwrightGUIType.AvailableShipButton);
            SetComponentsDirty((int)ShipwrightGUIType.AvailableShipBackground);
            return true;
        }

        return false;
    }

    private void BuyCurrentShip() {
        // After DBUtils.BuyShip succeeds, the list of ships for sale is read again. The selection
        // and the scroll offset are clamped into its new range, and both ship models are rebuilt.
        // Example: ship 4 selected and the list now holding 4 ships gives selection 3 and an
        // offset of at most 1.
        if (DBUtils.Instance.BuyShip(SelectedShipIndex)) {
            var availableShips = gameDB.Shipwright.Ships;

            SelectedShipIndex = Mathf.Clamp(SelectedShipIndex, 0, availableShips.Count - 1);
            ScrollOffset = Mathf.Clamp(ScrollOffset, 0, Mathf.Max(0, availableShips.Count - 3));
            SelectionChanged = true;
			
			// Have to update the Ship prefabs
			UpdateShipObject(CurrentShipObject);
			UpdateShipObject(AvailableShipObject);

            SetAllComponentsDirty();
        }
    }

    private bool OnAvailableShipBuyButtonClicked(ShipwrightButtonGUIComponent guiComp) {
        // Runs the purchase as a chain of popups: a delivery warning if cargo cannot hold the
        // delivery, a crew warning if the crew is too large, the resource popup if barrels must be
        // sold, otherwise straight to the name popup. Only OnPopupNameOkButton completes the
        // purchase.
        if (SelectedShipIndex == -1) {
            return false;
        }

        if (!DBUtils.Instance.CanBuyShip(SelectedShipIndex))
            return false;

        if (!CanNewShipFitDelivery()) {
            currentPopup = ShipwrightPopupType.Delivery;
            
            SetAllComponentsDirty();

            return true;
        }

        if (!CanNewShipFitCrew()) { 
            currentPopup = ShipwrightPopupType.Crew;

            SetAllComponentsDirty();

            return true;
        }

        var availableShips = gameDB.Shipwright.Ships;
        // The name popup starts with the offered ship's name; the editor is cleared to that text.
        newShipName = availableShips[SelectedShipIndex].Name;
        EditableText.ClearText(newShipName);

        // Fills sellingResources, which the resource popup displays and OnPopupNameOkButton
        // applies.
        if (!GetResourcesToSell(out sellingResources))
            return false;

        if (sellingResources.Slinq().Count(r => r < 0) > 0) {
            currentPopup = ShipwrightPopupType.Resource;
            
            SetAllComponentsDirty();

            return true;
        }

        currentPopup = ShipwrightPopupType.Name;
        
        SetAllComponentsDirty();

		return true;
    }

    private bool OnPopupDeliveryOkButton(ShipwrightButtonGUIComponent guiComp) {
        // Closes whichever popup is open; the delivery and crew warnings both end here and the
        // purchase is dropped.
        currentPopup = ShipwrightPopupType.None;
        
        SetAllComponentsDirty();

        return true;
    }

    private bool OnPopupResourceOkButton(ShipwrightButtonGUIComponent guiComp) {
        // Accepting the sale keeps sellingResources and moves on to the name popup.
        currentPopup = ShipwrightPopupType.Name;

        SetAllComponentsDirty();

        return true;
    }

    private bool OnPopupResourceCancelButton(ShipwrightButtonGUIComponent guiComp) {
        // Declining the sale drops the plan and the purchase.
        sellingResources = null;

        currentPopup = ShipwrightPopupType.None;

        SetAllComponentsDirty();

        return true;
    }

    private bool OnPopupNameTextBoxButton(ShipwrightButtonGUIComponent guiComp) {
        // The keys go to this manager's OnKeyStroke and OnSpecialKeyStroke.
        EditableText.OnStartEdit(this.gameObject, PopupNameTextMesh);

        SetAllComponentsDirty();

        return true;
    }

    private bool OnPopupNameOkButton(ShipwrightButtonGUIComponent guiComp) {
        // Completes the purchase in this order: buy, rename, apply the planned barrel changes, add
        // the sale cash, stop editing and record a ship stat. Cancel on the main screen undoes all
        // of it through the snapshot.
        BuyCurrentShip();

        gameDB.Ship.Name = newShipName;
        gameDB.Ship.ApplyResourceChanges(sellingResources);
        DBUtils.Instance.AddCash(GetCashGetFromSellingResources());

        sellingResources = null;

        currentPopup = ShipwrightPopupType.None;
        
        EditableText.StopEdit();

        DBUtils.Instance.Stats.AddShipStat();

        SetAllComponentsDirty();

        return true;
    }

	private bool OnPopupNameCancelButton(ShipwrightButtonGUIComponent guiComp) {
		// Drops the purchase and the sale plan and stops the name editor.
		sellingResources = null;
        currentPopup = ShipwrightPopupType.None;

        EditableText.StopEdit();

        SetAllComponentsDirty();

		return true;
	}

    private bool OnAvailableShipScrollLeftButtonClicked(ShipwrightButtonGUIComponent guiComp) {
        // Moves the window one ship left and pulls the selection into the three visible ships;
        // with no selection (-1) this selects the first visible ship. Example: offset 2 with ship
        // 4 selected becomes offset 1 with ship 3 selected.
        ScrollOffset = Mathf.Max(0, ScrollOffset - 1);
        var availableShips = gameDB.Shipwright.Ships;
        SelectedShipIndex = Mathf.Clamp(SelectedShipIndex, ScrollOffset, Mathf.Min(availableShips.Count - 1, ScrollOffset + 2));
        SelectionChanged = true;
        
        UpdateShipObject(AvailableShipObject);

        SetAllComponentsDirty();
        return true;
    }

    private bool OnAvailableShipScrollRightButtonClicked(ShipwrightButtonGUIComponent guiComp) {
        // Moves the window one ship right, stopping at Count - 3, and pulls the selection into
        // view. Example: 6 ships, offset 2, ship 2 selected becomes offset 3, ship 3 selected, and
        // further clicks keep offset 3.
        var availableShips = gameDB.Shipwright.Ships;
        ScrollOffset = Mathf.Clamp(ScrollOffset + 1, 0, Mathf.Max(0, availableShips.Count - 3));
        SelectedShipIndex = Mathf.Clamp(SelectedShipIndex, ScrollOffset, Mathf.Min(availableShips.Count - 1, ScrollOffset + 2));
        SelectionChanged = true;

        UpdateShipObject(AvailableShipObject);

        SetAllComponentsDirty();
        return true;
    }

    private bool OnCurrentShipRepairButtonClicked(ShipwrightButtonGUIComponent guiComp) {
        
        // Redraws only when DBUtils reports a repair took place.
        if (DBUtils.Instance.RepairShip()) {
            SetAllComponentsDirty();
            return true;
        }

        return false;
    }

    private bool OnShipUpgradesTabClick(ShipwrightButtonGUIComponent guiComp) {
        // Selects the clicked upgrade and recomputes its missing requirements for the detail
        // panel.
        SelectionChanged = true;

        SelectedUpgradeIndex = guiComp.UIIndex;
        SelectedUpgradeRequirements = GetMissingRequirementsForUpgrade((ShipsDB.ShipUpgradeType)SelectedUpgradeIndex);

        SetAllComponentsDirty();

        return true;
    }

    private bool OnRequirementClick(ShipwrightButtonGUIComponent guiComp) {
        // Clicking a prerequisite slot jumps to that upgrade; an empty slot or no selection
        // returns false.
        var availableShip = GetSelectedAvailableShip();
        if (availableShip != null) {
            var availableShipSpec = gameStaticDB.Ships.GetShipType(availableShip.Ship);

            if (guiComp.UIIndex < availableShipSpec.Prerequisites.Length) {
                // Jumps to the compartment for the prerequisite and refreshes
                // SelectedUpgradeRequirements for it.
                SelectedUpgradeIndex = (int)availableShipSpec.Prerequisites[guiComp.UIIndex].Upgrade;
                SelectedUpgradeRequirements = GetMissingRequirementsForUpgrade((ShipsDB.ShipUpgradeType)SelectedUpgradeIndex);

                SetAllComponentsDirty();

                return true;
            } 
        }

        return false;
    }

    private bool OnCurrentComparmentResearchClick() {
        // Starts research and refreshes the requirement list, since running research and the cost
        // now count against it. The confirmation popup opens only when the research is now running
        // in this city, the start succeeded, the player has not opted out and no tutorial is
        // running.
        if (SelectedUpgradeIndex == -1) {
            return false;
        }

        var curUpgradeType = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
        bool change = DBUtils.Instance.StartResearchShipUpgrade(curUpgradeType);

        SelectedUpgradeRequirements = GetMissingRequirementsForUpgrade((ShipsDB.ShipUpgradeType)SelectedUpgradeIndex);

        if (DBUtils.Instance.IsUpgradeCurrentlyResearchedInCurrentCity(curUpgradeType) && change && !gameDB.GUIConfig.DontShowConfirmResearchTechnology 
            && !gameDB.Tutorial) {
            currentPopup = ShipwrightPopupType.Upgrade;
        }

        SetAllComponentsDirty();

        return change;
    }

    public void Close() {
        // Fires CaptainOutOfModal before hiding, so listeners hear it while this GUI is still up.
        harborEventManager.Fire(HarborEventManager.HarborEventType.CaptainOutOfModal);

        HideGUI();
    }

    private bool OnConfirmButtonClicked(ShipwrightButtonGUIComponent guiComp) {
        // Confirm keeps every change made during the visit.
        Close();

        return true;
    }

    private bool OnCancelButtonClicked(ShipwrightButtonGUIComponent guiComp) {
        // Cancel restores the snapshot taken in Init, then closes.
        SetOldDataToDB();

        Close();

        return true;
    }
    #endregion

    #region Keyboard input data

    public void OnKeyStroke() {
        // Each key press goes to the name editor, and everything is redrawn.
        EditableText.OnKeyDown();

        SetAllComponentsDirty();
    }

    public void OnSpecialKeyStroke() {
        EditableText.OnSpecialKeyDown();

        SetAllComponentsDirty();
    }

    #endregion

    #region Basic stuffs
    protected override void UpdateAllGUIComponents() { }

    protected override void Init() {
        // Resets selection, hover, scroll and popup state. It rebuilds both models, with the
        // available panel left empty because nothing is selected, and picks upgrade 0, or none
        // when only harpoon upgrades are clickable. It then snapshots gameDB for Cancel and marks
        // everything dirty.
        SelectedShipIndex = -1;
        HoveredShipIndex = -1;
        HoveredRequirementIndex = -1;
        ScrollOffset = 0;

        HoveredButton = null;
        HoveredChanged = false;

        // Built only once, since the static upgrade list does not change between visits.
        if (allUpgrades == null) {
            allUpgrades = gameStaticDB.Ships.ShipUpgrades.Select(u => u.Upgrade).Distinct().ToList();
        }


        UpdateShipObject(AvailableShipObject);
        UpdateShipObject(CurrentShipObject);
        if (CanClickOnlyHarpoonUpgrades) {
            SelectedUpgradeIndex = -1;
            SelectedUpgradeRequirements = new List<UpgradeRequirementType>();
        } else {
            SelectedUpgradeIndex = 0;
            SelectedUpgradeRequirements = GetMissingRequirementsForUpgrade((ShipsDB.ShipUpgradeType)SelectedUpgradeIndex);
        }

        currentPopup = ShipwrightPopupType.None;
        sellingResources = null;

        // The snapshot is taken last, after the shipwright stock has been refreshed in ShowGUI, so
        // Cancel returns to the state shown on opening.
        GetOldDataFromDB();
        SetAllComponentsDirty();
    }

    /// <summary>
    /// Ends each frame's hover. Hover handlers set HoveredButton, scrollHighlight and
    /// HoveredUpgradeIndex during the frame, and here they are cleared and their widgets
    /// re-dirtied. A hover not reported again next frame therefore disappears.
    /// </summary>
    private void LateUpdate() {

        if (HoveredChanged) {
            HoveredButton = null;
            HoveredChanged = false;
            SetComponentsDirty((int)ShipwrightGUIType.BuyButtonBackground);
            SetComponentsDirty((int)ShipwrightGUIType.BuyButtonText);
            SetComponentsDirty((int)ShipwrightGUIType.BuyShipPrice);
            SetComponentsDirty((int)ShipwrightGUIType.CurrentShipRepairButtonBack);
            SetComponentsDirty((int)ShipwrightGUIType.CurrentShipRepairPrice);
            SetComponentsDirty((int)ShipwrightGUIType.CurrentShipRepairButtonText);
            SetComponentsDirty((int)ShipwrightGUIType.CurrentCompartmentResearchButtonBackground);
            SetComponentsDirty((int)ShipwrightGUIType.CurrentCompartmentResearchButtonText);
            SetComponentsDirty((int)ShipwrightGUIType.CurrentCompartmentResearchButtonOverlay);
            SetComponentsDirty((int)ShipwrightGUIType.CurrentCompartmentCostDuration);
            SetComponentsDirty((int)ShipwrightGUIType.ConfirmButtonBack);
            SetComponentsDirty((int)ShipwrightGUIType.CancelButtonBack);
            SetComponentsDirty((int)ShipwrightGUIType.ConfirmButtonText);
            SetComponentsDirty((int)ShipwrightGUIType.CancelButtonText);
            SetComponentsDirty((int)ShipwrightGUIType.PopupDeliveryOkSprite);
            SetComponentsDirty((int)ShipwrightGUIType.PopupResourceOkSprite);
            SetComponentsDirty((int)ShipwrightGUIType.PopupResourceCancelSprite);
            SetComponentsDirty((int)ShipwrightGUIType.PopupNameOkSprite);
            SetComponentsDirty((int)ShipwrightGUIType.PopupNameCancelSprite);
            SetComponentsDirty((int)ShipwrightGUIType.PopupOkText);
            SetComponentsDirty((int)ShipwrightGUIType.PopupResourceOkText);
            SetComponentsDirty((int)ShipwrightGUIType.PopupResourceCancelText);
            SetComponentsDirty((int)ShipwrightGUIType.PopupNameOkText);
            SetComponentsDirty((int)ShipwrightGUIType.PopupNameCancelText);
            SetComponentsDirty((int)ShipwrightGUIType.PopupUpgradeTick);
        }

        if (scrollHighlight != ScrollHighlight.None) {
            scrollHighlight = ScrollHighlight.None;
            SetComponentsDirty((int)ShipwrightGUIType.AvailableShipScrollLeftBack);
            SetComponentsDirty((int)ShipwrightGUIType.AvailableShipScrollRightBack);
        }

        if (closeHighlight) {
            closeHighlight = false;
            SetComponentsDirty((int)ShipwrightGUIType.ConfirmButtonBack);
        }

        if (HoveredUpgradeIndex != -1) {
            HoveredUpgradeIndex = -1;
            SetComponentsDirty((int)ShipwrightGUIType.UpgradeIcon);
            SetComponentsDirty((int)ShipwrightGUIType.UpgradeIconOverlay);
        }

        // Keeps the name text refreshing every frame while the editor is active, so edits show
        // right away.
        if (EditableText.IsEditing()) {
            SetComponentsDirty((int)ShipwrightGUIType.PopupNameText);
        }
    }

    #endregion
}
