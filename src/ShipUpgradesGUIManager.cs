/*
 * Drives the ship-upgrades screen of a harbor: a ship picture whose compartments show installed
 * upgrades, a strip of upgrade slots, a detail panel for one selected upgrade, requirement icons,
 * a research button, a close button and a tab back to the shipwright screen. OnGUIShow activates
 * the objects and calls Init, which picks a starting selection and rebuilds the ship model. Hover
 * and click handlers change the selection and hover fields, then mark every component dirty.
 * UpdateGUIComponent then redraws each tagged component from those fields and the game data. An
 * upgrade level runs from 0, meaning not installed, up to a maximum of 5.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class ShipUpgradesGUIManager : GUIManager
{
    /// <summary>
    /// Tag IDs for the screen's components; UpdateGUIComponent switches on comp.ID against these
    /// values. The button values (CompartmentButton, CurrentCompartmentResearchButton, CloseButton,
    /// TabButton, UpgradeButton) are not drawn there; they reach OnHover and OnClick through the
    /// component's GUIType.
    /// </summary>
    public enum ShipUpgradesGUIType : int
    {
        CompartmentIcon = 0,
        CompartmentLevelBack = 1,
        CompartmentLevel = 2,
        CompartmentButton = 3,
        Cash = 4,
        CurrentCompartmentLevelIcon = 5,
        CurrentCompartmentTitle = 6,
        CurrentCompartmentDescription = 7,
        CurrentCompartmentCostDuration = 8,
        CurrentCompartmentResearchButton = 9,
        CurrentCompartmentResearchButtonBackground = 10,
        CloseButton = 11,
        TabButton = 12,
        UpgradeIcon = 13,
        UpgradeLevelBack = 14,
        UpgradeLevel = 15,
        UpgradeButton = 16,
        CurrentCompartmentLevelText = 17,
        CurrentCompartmentName = 18,
        CurrentCompartmentDescriptionBack = 19,
        RequirementsText = 20,
        RequirementIcon = 21,
        CurrentCompartmentResearchText = 22,
        CurrentCompartmentDaysText = 23,
        CloseSprite = 24,
        TabSprite = 25
    }
    /// <summary>
    /// Reasons an upgrade can't be researched. The values also serve as the UIIndex of the
    /// requirement icons, so icon 0 is the skill icon, icon 1 the cash icon, and so on.
    /// </summary>
    public enum RequirementType : int
    {
        MissingSkill = 0,
        NotEnoughCash = 1,
        ShipDoesNotSupport = 2,
        AlreadyResearchingInCity = 3,
        AlreadyResearchingInOtherCity = 4
    }

    /// <summary>
    /// Root objects of this screen; Hide, OnGUIShow and OnCloseClick switch all of them on or off
    /// together.
    /// </summary>
    public GameObject[] GUIObjects;
    public ShipwrightGUIManager ShipwrightGuiManager;
    public GameObject ShipObject;
    /// <summary>
    /// Marker moved over the compartment icon whose upgrade is being researched in the current
    /// city, and hidden when that city has no research running.
    /// </summary>
    public GameObject ResearchingUpgradeHighlight;

    /// <summary>
    /// Looked up in OnGUIShow, so OnCloseClick needs OnGUIShow to have run first.
    /// </summary>
    private HarborEventManager harborEventManager;

    /// <summary>
    /// Upgrade type, as an int, shown in the detail panel, or -1 for none; every detail-panel
    /// update returns early on -1.
    /// </summary>
    private int SelectedUpgradeIndex;
    /// <summary>
    /// Upgrade type under the cursor, or -1 once OnHoverNothing runs; icons whose type matches this
    /// or the selection use their "selected" sprite.
    /// </summary>
    private int HoveredUpgradeIndex;
    private bool ResearchButtonHovered = false;
    private bool closeHovered = false;
    private bool shipwrightHovered = false; 
    /// <summary>
    /// Missing requirements for the selected upgrade. Init sets this to null, so the requirement
    /// icons stay blank until a compartment click or a research click recomputes it.
    /// </summary>
    private List<RequirementType> SelectedUpgradeRequirements;

    /// <summary>
    /// Tooltip keys, built by hashing the key name once per instance and passed to GetTooltip or
    /// GetFilledTooltip.
    /// </summary>
    int tp_UPGRADE_00 = "UPGRADE_00".GetHashCode();
    int tp_UPGRADE_01 = "UPGRADE_01".GetHashCode();
    int tp_UPGRADE_02 = "UPGRADE_02".GetHashCode();
    int tp_UPGRADE_03 = "UPGRADE_03".GetHashCode();
    int tp_UPGRADE_04 = "UPGRADE_04".GetHashCode();
    int tp_UPGRADE_05 = "UPGRADE_05".GetHashCode();
    int tp_UPGRADE_06 = "UPGRADE_06".GetHashCode();

    int tp_CURRENTUPGRADE_00 = "CURRENTUPGRADE_00".GetHashCode();
    int tp_NEXTUPGRADE_00 = "NEXTUPGRADE_00".GetHashCode();
    int tp_RESEARCHBUTTON_00 = "RESEARCHBUTTON_00".GetHashCode();
    int tp_RESEARCHBUTTON_01 = "RESEARCHBUTTON_01".GetHashCode();
    int tp_RESEARCHBUTTON_02 = "RESEARCHBUTTON_02".GetHashCode();

    int tp_UPGRADEREQUIREMENT_00 = "UPGRADEREQUIREMENT_00".GetHashCode();
    int tp_UPGRADEREQUIREMENT_01 = "UPGRADEREQUIREMENT_01".GetHashCode();
    int tp_REQUIREMENTSKILL_00 = "REQUIREMENTSKILL_00".GetHashCode();
    int tp_REQUIREMENTCASH_00  = "REQUIREMENTCASH_00".GetHashCode();
    int tp_REQUIREMENTSHIP_00  = "REQUIREMENTSHIP_00".GetHashCode();
    int tp_REQUIREMENTCITY_00  = "REQUIREMENTCITY_00".GetHashCode();
    int tp_REQUIREMENTOTHERCITY_00  = "REQUIREMENTOTHERCITY_00".GetHashCode();

    int tp_CLOSEUPGRADES_00 = "CLOSEUPGRADES_00".GetHashCode();
    int tp_SHIPWRIGHTTAB_00 = "SHIPWRIGHTTAB_00".GetHashCode();


	
    /// <summary>
    /// Only deactivates the root objects; the selection and hover fields are kept for the next
    /// OnGUIShow, which rebuilds them in Init anyway.
    /// </summary>
    public void Hide()
    {
        foreach (GameObject go in GUIObjects)
            go.SetActive(false);
    }

    /// <summary>
    /// The shipwright screen is hidden first, so only one of the two screens is active. Init runs
    /// last because it needs the objects active and rebuilds the ship model.
    /// </summary>
    public void OnGUIShow()
    {
        ShipwrightGuiManager.HideGUI();

        foreach (GameObject go in GUIObjects)
            go.SetActive(true);
        harborEventManager = Object.FindObjectOfType<HarborEventManager>();
        Init();
    }

    /// <summary>
    /// Builds the list of RequirementType values that block the given upgrade; an empty list means
    /// nothing is missing. The caller keeps the result in SelectedUpgradeRequirements for the
    /// requirement icons.
    /// </summary>
    private List<RequirementType> GetMissingRequirementsForUpgrade(ShipsDB.ShipUpgradeType upgrade)
    {
        List<RequirementType> missingReq = new List<RequirementType>();

        // The Contains checks keep each requirement at most once, however many researches match. A
        // research in the current city adds AlreadyResearchingInCity even for a different upgrade.
        foreach (ResearchingUpgrade res in gameDB.Ship.CurrentResearches)
        {
            if (res.City == gameDB.CurrentCity && !missingReq.Contains(RequirementType.AlreadyResearchingInCity))
                missingReq.Add(RequirementType.AlreadyResearchingInCity);

            // Added when any running research is for this same upgrade type, whatever its city.
            if (res.Upgrade == upgrade && !missingReq.Contains(RequirementType.AlreadyResearchingInOtherCity))
                missingReq.Add(RequirementType.AlreadyResearchingInOtherCity);
        }

        ShipUpgradeTypeDB shipUpgradeTypeDB = gameStaticDB.Ships.GetShipUpgradeType(upgrade);

        // The cash check applies only below level 5, because a maxed upgrade has no next level to
        // price. Example: at level 2, the price of level 3 is compared with the captain's cash.
        int upgradeLevel = gameDB.Ship.UpgradeLevels[(int)upgrade];
        if (upgradeLevel < 5)
        {
            ShipUpgradeLevelDB shipUpgradeLevelDB = gameStaticDB.Ships.GetShipUpgradeLevel(upgradeLevel + 1);
            if (shipUpgradeLevelDB.Price > gameDB.Captain.Cash)
                missingReq.Add(RequirementType.NotEnoughCash);
        }

        // The skill prerequisite is checked only for an upgrade not yet installed (level 0); once
        // it is installed, further levels don't re-check the skill.
        if (shipUpgradeTypeDB.PrerequisiteSkill != SkillsDB.SkillLevelType.NoSkill &&
            upgradeLevel == 0 &&
            !DBUtils.Instance.IsSkillActive(shipUpgradeTypeDB.PrerequisiteSkill))
        {
            missingReq.Add(RequirementType.MissingSkill);
        }

        // Checks against the current ship type's list of supported upgrades, so an upgrade
        // installed on a ship of another type can still be flagged.
        ShipTypeDB shipType = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
        if (!shipType.AvailableUpgrades.Contains(upgrade))
        {
            missingReq.Add(RequirementType.ShipDoesNotSupport);
        }

        return missingReq;
    }

    /// <summary>
    /// Swaps the ship model under ShipObject for the prefab that matches the current ship type,
    /// then points every GUIComponent under this object, including those in the new model, at this
    /// manager.
    /// </summary>
    private void UpdateShip()
    {
        // Unity defers Destroy to the end of the frame, so childCount stays the same during the
        // loop; deactivating each child first hides it at once.
        for(int i = 0; i < ShipObject.transform.childCount; i++)
        {
            Transform child = ShipObject.transform.GetChild(i);
            child.gameObject.SetActive(false);
            GameObject.Destroy(child.gameObject);
        }

        // The prefab list is indexed by the ship type's enum value, so its order has to follow
        // that enum.
        Transform t = Singleton<ShipUpgradesGUISingleton>.Instance.ShipPrefabs[(int)gameDB.Ship.Ship];
        Transform newShip = Object.Instantiate(t);
        newShip.parent = ShipObject.transform;
        // Needed so components inside the freshly instantiated model send hover and click events
        // to this manager.
        GUIComponent[] comps = gameObject.GetAllComponentsInChildren<GUIComponent>();
        foreach (GUIComponent comp in comps)
            comp.Manager = this;

        // Parenting alone keeps the world position; resetting localPosition puts the model exactly
        // at ShipObject.
        newShip.transform.localPosition = Vector3.zero;
        newShip.gameObject.SetActive(true);
    }

    /// <summary>
    /// Draws one compartment on the ship model. Here UIIndex is the upgrade type itself, not a slot
    /// position. Only installed upgrades (level &gt; 0) get a sprite and tooltip; the others are
    /// blanked.
    /// </summary>
    private void UpdateCompartmentIcon(ShipUpgradesSpriteGUIComponent guiComp)
    {
        // The highlight is hidden when the city has no research, and shown again further down only
        // if an installed compartment's upgrade is the one being researched here.
        if (Singleton<DBUtils>.Instance.GetResearchingUpgradesInCity(gameDB.CurrentCity).Count == 0) {
            ResearchingUpgradeHighlight.SetActive(false);
        }

        if (gameDB.Ship.UpgradeLevels[guiComp.UIIndex] > 0)
        {
            ShipsDB.ShipUpgradeType upgradeType = (ShipsDB.ShipUpgradeType)guiComp.UIIndex;

            if (Singleton<DBUtils>.Instance.IsUpgradeCurrentlyResearchedInCurrentCity(upgradeType))
            {
                ResearchingUpgradeHighlight.SetActive(true);
                ResearchingUpgradeHighlight.transform.position = guiComp.transform.position;
            }

            ShipUpgradeGUIElements elements = Singleton<ShipUpgradesGUISingleton>.Instance.GetGUIElements(upgradeType);

            // Either a click selection or a hover gives the selected sprite, so hovering previews
            // without changing the detail panel.
            if (guiComp.UIIndex == SelectedUpgradeIndex || guiComp.UIIndex == HoveredUpgradeIndex)
                guiComp.Change(elements.InShipSelected);
            else
                guiComp.Change(elements.InShipUnselected);

            ShipUpgradeTypeDB shipUpgradeTypeDB = gameStaticDB.Ships.GetShipUpgradeType(upgradeType);

            // Tooltip = bold upgrade name with its level, a newline, then one of two texts
            // depending on whether the upgrade can be researched now.
            string tooltip = string.Empty;	
            tooltip += GetFilledTooltip(
                tp_UPGRADE_00,
                new string[] {
                    shipUpgradeTypeDB.Name.ToBold(),
                    gameDB.Ship.UpgradeLevels[guiComp.UIIndex].ToString() 
                }
            );
            tooltip += "\n";

            if (DBUtils.Instance.CanResearchUpgrade(upgradeType))
                tooltip += GetTooltip(tp_UPGRADE_01);
            else
                tooltip += GetTooltip(tp_UPGRADE_02);

            guiComp.SetTooltipText(tooltip);
        }
        else
        {
            // Uninstalled compartments get no sprite and no tooltip, so they look empty on the
            // ship.
            guiComp.Change((Sprite)null);
            guiComp.SetTooltipText(string.Empty);
        }
    }

    /// <summary>
    /// Shows the level badge background only when the compartment's upgrade is installed; UIIndex
    /// is the upgrade type.
    /// </summary>
    private void UpdateCompartmentLevelBack(ShipUpgradesSpriteGUIComponent guiComp)
    {
        int level = gameDB.Ship.UpgradeLevels[guiComp.UIIndex];

        if (level > 0)
            guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.DefaultLevelBack);
        else
            guiComp.Change((Sprite)null);
    }

    /// <summary>
    /// Level number for the compartment badge, empty at level 0 so a blank badge isn't left showing
    /// a 0.
    /// </summary>
    private void UpdateCompartmentLevel(ShipUpgradesTextGUIComponent guiComp)
    {
        int level = gameDB.Ship.UpgradeLevels[guiComp.UIIndex];

        if (level > 0)
            guiComp.Change(level.ToString());
        else
            guiComp.Change(string.Empty);
    }

    /// <summary>
    /// Draws one slot of the upgrade strip. UIIndex is a position in the list from
    /// GetNotInstalledUpgrades for the ship type, and the upgrade type is read from that list.
    /// Slots past the end of the list are blanked. The sprite has three families: installed,
    /// researchable and not researchable, each with a selected and an unselected variant.
    /// </summary>
    private void UpdateUpgradeIcon(ShipUpgradesSpriteGUIComponent guiComp)
    {
		List<ShipsDB.ShipUpgradeType> notInstalledUpgrades = Singleton<DBUtils>.Instance.GetNotInstalledUpgrades(gameDB.Ship.Ship);
        // Example: with three entries in the list, slots 3 and up get no sprite and no tooltip.
        if (guiComp.UIIndex >= notInstalledUpgrades.Count)
        {
            guiComp.Change((Sprite)null);
            guiComp.SetTooltipText(string.Empty);
            return;
        }

        ShipsDB.ShipUpgradeType upgradeType = notInstalledUpgrades[guiComp.UIIndex];
        ShipUpgradeGUIElements elements = Singleton<ShipUpgradesGUISingleton>.Instance.GetGUIElements(upgradeType);
        ShipUpgradeTypeDB shipUpgradeTypeDB = gameStaticDB.Ships.GetShipUpgradeType(upgradeType);
        ShipTypeDB shipType = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
        string tooltip = string.Empty;	
        tooltip += GetFilledTooltip(tp_UPGRADE_03, new string[] { shipUpgradeTypeDB.Name.ToBold() });
        tooltip += "\n";
        // The list entry may still have level > 0; those get the installed sprite and a tooltip
        // line that depends on whether the current ship type supports the upgrade.
        if (gameDB.Ship.UpgradeLevels[(int)upgradeType] > 0)
        {
            if ((int)upgradeType == SelectedUpgradeIndex || (int)upgradeType == HoveredUpgradeIndex)
                guiComp.Change(elements.InstalledSelected);
            else
                guiComp.Change(elements.InstalledUnselected);

            if (shipType.AvailableUpgrades.Contains(upgradeType))
            {
                tooltip += GetTooltip(tp_UPGRADE_04);
            } 
            else
            {
                tooltip += GetTooltip(tp_UPGRADE_05);
            }

            tooltip += "\n";
        }
        else
        {
            // Level-0 entries get the researchable sprite when CanResearchUpgrade allows it,
            // otherwise the non-installable one.
            tooltip += GetTooltip(tp_UPGRADE_05);
            tooltip += "\n";
            if (DBUtils.Instance.CanResearchUpgrade(upgradeType))
            {
                if ((int)upgradeType == SelectedUpgradeIndex || (int)upgradeType == HoveredUpgradeIndex)
                    guiComp.Change(elements.UninstalledSelected);
                else
                    guiComp.Change(elements.UninstalledUnselected);
            }
            else
            {
                if ((int)upgradeType == SelectedUpgradeIndex || (int)upgradeType == HoveredUpgradeIndex)
                    guiComp.Change(elements.NonInstallableSelected);
                else
                    guiComp.Change(elements.NonInstallableUnselected);
            }
        }

        // Both branches end with the research-availability line, the same wording the compartment
        // tooltips use.
        if (DBUtils.Instance.CanResearchUpgrade(upgradeType))
            tooltip += GetTooltip(tp_UPGRADE_01);
        else
            tooltip += GetTooltip(tp_UPGRADE_02);

        tooltip += "\n";
        // For an upgrade the current ship doesn't support, the tooltip adds a separator and a
        // phrased list of the bold names of every ship type that does support it.
        if (!shipType.AvailableUpgrades.Contains(upgradeType))
        {
            tooltip += "----\n";
            List<string> shipNames = gameStaticDB.Ships.ShipTypes.Where(
                s => s.AvailableUpgrades.Contains(upgradeType)).Select(s => s.Name.ToBold()).ToList();

            tooltip += GetFilledTooltip(tp_UPGRADE_06, new string[] { Utils.GetPhrasedList(shipNames) });
        }


        // Trim removes the trailing newline left by the last section.
        guiComp.SetTooltipText(tooltip.Trim());
    }

    /// <summary>
    /// Badge background for an upgrade strip slot: the normal back once installed, a level-up icon
    /// when level 0 but researchable now, else nothing. Slots past the list end are blanked.
    /// </summary>
    private void UpdateUpgradeLevelBack(ShipUpgradesSpriteGUIComponent guiComp)
    {
		List<ShipsDB.ShipUpgradeType> notInstalledUpgrades = Singleton<DBUtils>.Instance.GetNotInstalledUpgrades(gameDB.Ship.Ship);
        if (guiComp.UIIndex >= notInstalledUpgrades.Count)
        {
            guiComp.Change((Sprite)null);
            return;
        }

        ShipsDB.ShipUpgradeType upgradeType = notInstalledUpgrades[guiComp.UIIndex];

        int level = gameDB.Ship.UpgradeLevels[(int)upgradeType];

        if (level > 0)
            guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.DefaultLevelBack);
        else if (DBUtils.Instance.CanResearchUpgrade(upgradeType))
            guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.UpgradeLevelUpIcon);
        else
            guiComp.Change((Sprite)null);
    }

    /// <summary>
    /// Level number for an upgrade strip slot, using the same slot-to-type lookup as
    /// UpdateUpgradeIcon; empty for level 0 or slots past the list end.
    /// </summary>
    private void UpdateUpgradeLevel(ShipUpgradesTextGUIComponent guiComp)
    {
		List<ShipsDB.ShipUpgradeType> notInstalledUpgrades = Singleton<DBUtils>.Instance.GetNotInstalledUpgrades(gameDB.Ship.Ship);

        if (guiComp.UIIndex >= notInstalledUpgrades.Count)
        {
            guiComp.Change(string.Empty);
            return;
        }

        ShipsDB.ShipUpgradeType upgradeType = notInstalledUpgrades[guiComp.UIIndex];

        int level = gameDB.Ship.UpgradeLevels[(int)upgradeType];

        if (level > 0)
            guiComp.Change(level.ToString());
        else
            guiComp.Change(string.Empty);
    }

    /// <summary>
    /// Example: 1200 cash is shown as "1200$".
    /// </summary>
    private void UpdateCash(ShipUpgradesTextGUIComponent guiComp)
    {
        int playerCash = gameDB.Captain.Cash;
        guiComp.Change(playerCash.ToString() + "$");
    }

    /// <summary>
    /// Two level icons in the detail panel: UIIndex 0 is the current level and any other index is
    /// the next level. Each falls back to NoLevelBack when that level doesn't exist (level 0 for
    /// current, level 5 for next).
    /// </summary>
    private void UpdateCurrentCompartmentLevelIcon(ShipUpgradesSpriteGUIComponent guiComp)
    {
        if (SelectedUpgradeIndex == -1)
        {
            guiComp.Change((Sprite)null);
            return;
        }

        int level = gameDB.Ship.UpgradeLevels[SelectedUpgradeIndex];

        if (guiComp.UIIndex == 0)
        {
            if (level > 0)
                guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.CurrentLevelBack);
            else
                guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.NoLevelBack);
        }
        else
        {
            if (level < 5)
                guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.NextLevelBack);
            else
                guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.NoLevelBack);
        }
    }

    /// <summary>
    /// Level numbers for the detail panel. Example: at level 3, index 0 shows "3" and index 1 shows
    /// "4"; at level 0 index 0 is empty, and at level 5 index 1 is empty.
    /// </summary>
    private void UpdateCurrentCompartmentLevelText(ShipUpgradesTextGUIComponent guiComp)
    {
        if (SelectedUpgradeIndex == -1)
        {
            guiComp.Change(string.Empty);
            return;
        }

        int level = gameDB.Ship.UpgradeLevels[SelectedUpgradeIndex];
        guiComp.Change(level.ToString());

        // This chain decides the final text, replacing the value set just above.
        if (guiComp.UIIndex == 0 && level > 0)
        {
            guiComp.Change(level.ToString());
        }
        else if (guiComp.UIIndex == 1 && level < 5)
        {
            guiComp.Change((level + 1).ToString());
        }
        else
            guiComp.Change(string.Empty);
    }

    /// <summary>
    /// Header of the detail panel: the plain name of the selected upgrade type.
    /// </summary>
    private void UpdateCurrentCompartmentTitle(ShipUpgradesTextGUIComponent guiComp)
    {
        if (SelectedUpgradeIndex == -1)
        {
            guiComp.Change(string.Empty);
            return;
        }

        ShipsDB.ShipUpgradeType upgrade = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
        ShipUpgradeTypeDB typeDB = gameStaticDB.Ships.GetShipUpgradeType(upgrade);
        guiComp.Change(typeDB.Name);
    }

    /// <summary>
    /// Full name of the current (UIIndex 0) or next (UIIndex 1) level, built as the level's
    /// NamePrefix, a space, then the type's NameSuffix. A side whose level doesn't exist is left
    /// with empty text and tooltip.
    /// </summary>
    private void UpdateCurrentCompartmentName(ShipUpgradesTextGUIComponent guiComp)
    {
        if (SelectedUpgradeIndex == -1)
        {
            guiComp.Change(string.Empty);
            guiComp.SetTooltipText(string.Empty);
            return;
        }

        string name = string.Empty;
        int level = gameDB.Ship.UpgradeLevels[SelectedUpgradeIndex];
        string tooltip = string.Empty;	

        if ((guiComp.UIIndex == 0 && level > 0) ||
            (guiComp.UIIndex == 1 && level < 5))
        {
            ShipsDB.ShipUpgradeType upgrade = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
            ShipUpgradeTypeDB typeDB = gameStaticDB.Ships.GetShipUpgradeType(upgrade);

            // Example: at level 2, index 0 takes the prefix of level 2 and index 1 the prefix of
            // level 3.
            ShipUpgradeLevelDB levelDB = gameStaticDB.Ships.GetShipUpgradeLevel(guiComp.UIIndex == 0 ? level : level + 1);
            name += levelDB.NamePrefix + " " + typeDB.NameSuffix;
            tooltip += GetTooltip(guiComp.UIIndex == 0 ? tp_CURRENTUPGRADE_00 : tp_NEXTUPGRADE_00);
        }

        guiComp.Change(name);
        guiComp.SetTooltipText(tooltip);
    }

    /// <summary>
    /// Effect text for the current or next level: the type's RoomEffect format string with that
    /// level's Parameter in place of {0}.
    /// </summary>
    private void UpdateCurrentCompartmentDescription(ShipUpgradesTextGUIComponent guiComp)
    {
        if (SelectedUpgradeIndex == -1)
        {
            guiComp.Change(string.Empty);
            return;
        }

        int level = gameDB.Ship.UpgradeLevels[SelectedUpgradeIndex];
        if ((guiComp.UIIndex == 0 && level > 0) ||
            (guiComp.UIIndex == 1 && level < 5))
        {
            ShipsDB.ShipUpgradeType upgrade = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
            int upgradeLevel = guiComp.UIIndex == 0 ? level : level + 1;
            ShipUpgradeDB upgradeDB = gameStaticDB.Ships.GetShipUpgradeFromLevel(upgrade, upgradeLevel);
            ShipUpgradeTypeDB typeDB = gameStaticDB.Ships.GetShipUpgradeType(upgrade);

            string param = string.Empty;
            // Parameter is stored untyped; ParameterType decides whether it is cast to float and
            // shown as a percentage or cast to int and shown as a whole number. A mismatch between
            // the two would make the cast throw.
            if (typeDB.ParameterType == typeof(float))
            {
                float val = (float)upgradeDB.Parameter;
                param = val.ToStringPerc();
            }
            else
                param = ((int)upgradeDB.Parameter).ToString();

            guiComp.Change(string.Format(typeDB.RoomEffect, param));
        }
        else
            guiComp.Change(string.Empty);
    }

    /// <summary>
    /// Background of each description box, shown only when its text in
    /// UpdateCurrentCompartmentDescription is shown too (same level tests).
    /// </summary>
    private void UpdateCurrentCompartmentDescriptionBack(ShipUpgradesSpriteGUIComponent guiComp)
    {
        if (SelectedUpgradeIndex == -1)
        {
            guiComp.Change((Sprite)null);
            return;
        }

        int level = gameDB.Ship.UpgradeLevels[SelectedUpgradeIndex];

        if (guiComp.UIIndex == 0 && level > 0)
            guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.CurrentLevelDescriptionBack);
        else if (guiComp.UIIndex == 1 && level < 5)
            guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.NextLevelDescriptionBack);
        else
            guiComp.Change((Sprite)null);
    }

    /// <summary>
    /// Shows "price$ / days" for the next level. Example: a level with Price 500 and BuildDays 3
    /// gives "500$ / 3". Empty once the upgrade is maxed or already being researched in this city.
    /// </summary>
    private void UpdateCurrentCompartmentCostDuration(ShipUpgradesTextGUIComponent guiComp)
    {
        if (SelectedUpgradeIndex == -1)
        {
            guiComp.Change(string.Empty);
            return;
        }

        int level = gameDB.Ship.UpgradeLevels[SelectedUpgradeIndex];
        ShipsDB.ShipUpgradeType upgrade = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;

        if (level < 5 && 
            !DBUtils.Instance.IsUpgradeCurrentlyResearchedInCurrentCity(upgrade))
        {
            ShipUpgradeLevelDB levelDB = gameStaticDB.Ships.GetShipUpgradeLevel(level + 1);
            string costDuration = levelDB.Price + "$ / " + levelDB.BuildDays;
            guiComp.Change(costDuration);
            // The text keeps being shown when research is blocked; only its color switches to the
            // inactive one.
            guiComp.ChangeColor(DBUtils.Instance.CanResearchUpgrade(upgrade)
                              ? Singleton<ShipUpgradesGUISingleton>.Instance.ActiveButtonColor
                              : Singleton<ShipUpgradesGUISingleton>.Instance.InactiveButtonColor);
        }
        else
            guiComp.Change(string.Empty);
    }

    /// <summary>
    /// On -1 the sprite is left as it was, not cleared.
    /// </summary>
    private void UpdateCurrentCompartmentResearchButtonBackground(ShipUpgradesSpriteGUIComponent guiComp)
    {
        if (SelectedUpgradeIndex == -1)
            return;

        ShipsDB.ShipUpgradeType upgrade = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
        // The active background needs both a hover and a researchable upgrade, so hovering a
        // blocked upgrade keeps the button looking inactive.
        if (ResearchButtonHovered && DBUtils.Instance.CanResearchUpgrade(upgrade))
            guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.ResearchButtonActive);
        else
            guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.ResearchButtonInactive);
    }

    /// <summary>
    /// The requirements caption is shown whenever something is selected, even while the icons are
    /// blank because SelectedUpgradeRequirements is still null.
    /// </summary>
    private void UpdateRequirementsText(ShipUpgradesTextGUIComponent guiComp)
    {
        guiComp.gameObject.SetActive(SelectedUpgradeIndex != -1);
    }

    /// <summary>
    /// Draws one requirement icon; UIIndex is cast to RequirementType. Every icon is drawn for the
    /// selection; the alpha tells apart met requirements from unmet ones, and the tooltip names the
    /// requirement.
    /// </summary>
    private void UpdateRequirementIcon(ShipUpgradesSpriteGUIComponent guiComp)
    {
        if (SelectedUpgradeRequirements == null ||
            SelectedUpgradeIndex == -1)
        {
            guiComp.Change((Sprite)null);
            guiComp.SetTooltipText(string.Empty);
            return;
        }

        // Looked up once here and used by both the skill icon and the skill tooltip below.
        RequirementType requirement = (RequirementType)guiComp.UIIndex;

        ShipUpgradeTypeDB typeDB = gameStaticDB.Ships.GetShipUpgradeType((ShipsDB.ShipUpgradeType)SelectedUpgradeIndex);
        if (requirement == RequirementType.MissingSkill)
        {
            if (typeDB.PrerequisiteSkill == SkillsDB.SkillLevelType.NoSkill)
                guiComp.Change((Sprite)null);
            else
            {
                // The skill icon is picked by the prerequisite skill's enum value; an upgrade
                // without a skill gets no icon in this slot.
                Sprite skillSprite = Singleton<SkillsGUISingleton>.Instance.SmallUnselectedSkillLevelIcons[(int)typeDB.PrerequisiteSkill];
                guiComp.Change(skillSprite);
            }
        }
        else
        {
            // First throws InvalidOperationException if the singleton has no Requirement entry for
            // this type, so each non-skill RequirementType needs one entry there.
            Sprite sprite = Singleton<ShipUpgradesGUISingleton>.Instance.Requirement.First(r => r.Requirement == requirement).Icon;
            guiComp.Change(sprite);
        }

        // Membership in the missing list means unmet, so a requirement not in the list is drawn
        // with the met alpha.
        guiComp.ChangeAlpha(SelectedUpgradeRequirements.Contains(requirement)
                          ? Singleton<ShipUpgradesGUISingleton>.Instance.UnmetRequirementIconAlpha
                          : Singleton<ShipUpgradesGUISingleton>.Instance.MetRequirementIconAlpha);

        string tooltip = SelectedUpgradeRequirements.Contains(requirement) ? GetTooltip(tp_UPGRADEREQUIREMENT_01) : GetTooltip(tp_UPGRADEREQUIREMENT_00);
        tooltip += "\n";
        // Second tooltip line: which requirement this icon stands for. The skill case names the
        // skill and is left empty when the upgrade has no skill.
        switch (requirement)
        {
            case RequirementType.MissingSkill:
                if (typeDB.PrerequisiteSkill != SkillsDB.SkillLevelType.NoSkill)
                {
                    SkillLevelInfo levelInfo = gameStaticDB.Skills.GetSkillLevel(typeDB.PrerequisiteSkill);
                    tooltip += GetFilledTooltip(tp_REQUIREMENTSKILL_00, new string[] { levelInfo.Name.ToBold() });
                }
                break;

            case RequirementType.NotEnoughCash:
                tooltip += GetTooltip(tp_REQUIREMENTCASH_00);
                break;

            case RequirementType.ShipDoesNotSupport:
                tooltip += GetTooltip(tp_REQUIREMENTSHIP_00);
                break;

            case RequirementType.AlreadyResearchingInCity:
                tooltip += GetTooltip(tp_REQUIREMENTCITY_00);
                break;

            case RequirementType.AlreadyResearchingInOtherCity:
                tooltip += GetTooltip(tp_REQUIREMENTOTHERCITY_00);
                break;

            default:
                break;
        }

        guiComp.SetTooltipText(tooltip);
    }

    /// <summary>
    /// Toggles the text object itself instead of changing its text: hidden with no selection, at
    /// level 5, or while this upgrade is already being researched in the current city; otherwise
    /// colored by whether it can be researched.
    /// </summary>
    private void UpdateCurrentCompartmentDaysText(ShipUpgradesTextGUIComponent guiComp)
    {
        if (SelectedUpgradeIndex == -1 ||
            gameDB.Ship.UpgradeLevels[SelectedUpgradeIndex] == 5)
        {
            guiComp.UITextObject.gameObject.SetActive(false);
            return;
        }

        ShipsDB.ShipUpgradeType upgradeType = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;
        if (DBUtils.Instance.IsUpgradeCurrentlyResearchedInCurrentCity(upgradeType))
            guiComp.UITextObject.gameObject.SetActive(false);
        else
        {
            guiComp.UITextObject.gameObject.SetActive(true);
            guiComp.ChangeColor(DBUtils.Instance.CanResearchUpgrade(upgradeType)
                              ? Singleton<ShipUpgradesGUISingleton>.Instance.ActiveButtonColor
                              : Singleton<ShipUpgradesGUISingleton>.Instance.InactiveButtonColor);
        }
    }

    /// <summary>
    /// Research button caption and tooltip, with three states checked in this order: already
    /// researching here (label plus short end date), researchable now, or not researchable.
    /// </summary>
    private void UpdateCurrentCompartmentResearchText(ShipUpgradesTextGUIComponent guiComp)
    {
        if (SelectedUpgradeIndex == -1)
        {
            guiComp.Change(string.Empty);
            return;
        }

        ShipsDB.ShipUpgradeType upgradeType = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;

        string tooltip = string.Empty;
        // Checked first, so a running research always shows its end date even when
        // CanResearchUpgrade would also be false.
        if (DBUtils.Instance.IsUpgradeCurrentlyResearchedInCurrentCity(upgradeType))
        {
            TimeStamp researchEnd = DBUtils.Instance.GetResearchEndDate(upgradeType);
            string endDay = DBUtils.Instance.GetShortDateString(researchEnd);

            guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.ResearchingText + endDay);
            tooltip += GetTooltip(tp_RESEARCHBUTTON_01);
        }
        else if (DBUtils.Instance.CanResearchUpgrade(upgradeType))
        {
            guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.ResearchText);
            tooltip += GetTooltip(tp_RESEARCHBUTTON_00);
        }
        else
        {
            guiComp.Change(Singleton<ShipUpgradesGUISingleton>.Instance.NotResearchableText);
            tooltip += GetTooltip(tp_RESEARCHBUTTON_02);
        }

        guiComp.SetTooltipText(tooltip);
        // Color depends only on CanResearchUpgrade, independent of which caption was chosen above.
        guiComp.ChangeColor(DBUtils.Instance.CanResearchUpgrade(upgradeType)
                          ? Singleton<ShipUpgradesGUISingleton>.Instance.ActiveButtonColor
                          : Singleton<ShipUpgradesGUISingleton>.Instance.InactiveButtonColor);
    }

    /// <summary>
    /// Uses the shipwright screen's sprites so both screens' close buttons look the same.
    /// </summary>
    private void UpdateCloseSprite(ShipUpgradesSpriteGUIComponent guiComp)
    {
        guiComp.Change(closeHovered ? Singleton<ShipwrightGUISingleton>.Instance.CloseButtonActive : Singleton<ShipwrightGUISingleton>.Instance.CloseButtonInactive);
        guiComp.SetTooltipText(GetTooltip(tp_CLOSEUPGRADES_00));
    }

    /// <summary>
    /// UIIndex 1 is always drawn active and gets no tooltip; any other index lights up only while
    /// the tab is hovered.
    /// </summary>
    private void UpdateShipwrightTab(ShipUpgradesSpriteGUIComponent guiComp)
    {
        guiComp.Change((shipwrightHovered || guiComp.UIIndex == 1) ? Singleton<ShipwrightGUISingleton>.Instance.TabButtonActive : Singleton<ShipwrightGUISingleton>.Instance.TabButtonInactive);
        guiComp.SetTooltipText(guiComp.UIIndex == 1 ? string.Empty : GetTooltip(tp_SHIPWRIGHTTAB_00));
    }

    /// <summary>
    /// Sends each dirty component to its update method by tag ID. The casts assume sprite or text
    /// components match the tag; a mismatch throws InvalidCastException. IDs without a case, such
    /// as the button types, are ignored.
    /// </summary>
    protected override void UpdateGUIComponent(TaggedGUIComponent comp)
    {
        switch (comp.ID)
        {
            case (int)ShipUpgradesGUIType.CompartmentIcon:
                UpdateCompartmentIcon((ShipUpgradesSpriteGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.CompartmentLevelBack:
                UpdateCompartmentLevelBack((ShipUpgradesSpriteGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.CompartmentLevel:
                UpdateCompartmentLevel((ShipUpgradesTextGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.UpgradeIcon:
                UpdateUpgradeIcon((ShipUpgradesSpriteGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.UpgradeLevelBack:
                UpdateUpgradeLevelBack((ShipUpgradesSpriteGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.UpgradeLevel:
                UpdateUpgradeLevel((ShipUpgradesTextGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.Cash:
                UpdateCash((ShipUpgradesTextGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.CurrentCompartmentLevelIcon:
                UpdateCurrentCompartmentLevelIcon((ShipUpgradesSpriteGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.CurrentCompartmentLevelText:
                UpdateCurrentCompartmentLevelText((ShipUpgradesTextGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.CurrentCompartmentTitle:
                UpdateCurrentCompartmentTitle((ShipUpgradesTextGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.CurrentCompartmentName:
                UpdateCurrentCompartmentName((ShipUpgradesTextGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.CurrentCompartmentDescription:
                UpdateCurrentCompartmentDescription((ShipUpgradesTextGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.CurrentCompartmentDescriptionBack:
                UpdateCurrentCompartmentDescriptionBack((ShipUpgradesSpriteGUIComponent)comp.component);
                break;
                
            case (int)ShipUpgradesGUIType.CurrentCompartmentCostDuration:
                UpdateCurrentCompartmentCostDuration((ShipUpgradesTextGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.CurrentCompartmentResearchButtonBackground:
                UpdateCurrentCompartmentResearchButtonBackground((ShipUpgradesSpriteGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.RequirementsText:
                UpdateRequirementsText((ShipUpgradesTextGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.RequirementIcon:
                UpdateRequirementIcon((ShipUpgradesSpriteGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.CurrentCompartmentDaysText:
                UpdateCurrentCompartmentDaysText((ShipUpgradesTextGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.CurrentCompartmentResearchText:
                UpdateCurrentCompartmentResearchText((ShipUpgradesTextGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.CloseSprite:
                UpdateCloseSprite((ShipUpgradesSpriteGUIComponent)comp.component);
                break;

            case (int)ShipUpgradesGUIType.TabSprite:
                UpdateShipwrightTab((ShipUpgradesSpriteGUIComponent)comp.component);
                break;

            default:
                break;
        }
    }


    /// <summary>
    /// Clears every hover flag and redraws, so no button stays highlighted after the cursor leaves.
    /// </summary>
    protected override void OnHoverNothing()
    {
        ResearchButtonHovered = false;
        HoveredUpgradeIndex = -1;
        closeHovered = false;
        shipwrightHovered = false;
        SetAllComponentsDirty();
    }

    /// <summary>
    /// Records what the cursor is over and redraws everything. Always returns false.
    /// </summary>
    public bool OnHover(ShipUpgradesButtonGUIComponent guiComp)
    {
        switch (guiComp.GUIType)
        {
            case ShipUpgradesGUIType.CurrentCompartmentResearchButton:
                ResearchButtonHovered = true;
                SetAllComponentsDirty();
                break;

            // Converts the strip slot to an upgrade type so it can be compared with compartment
            // UIIndex values. Example: if the list is [type 4, type 1], hovering slot 1 sets
            // HoveredUpgradeIndex to 1 and highlights the compartment with UIIndex 1 too. A slot
            // past the list end leaves the old value.
            case ShipUpgradesGUIType.UpgradeButton:
                List<ShipsDB.ShipUpgradeType> notInstalledUpgrades = Singleton<DBUtils>.Instance.GetNotInstalledUpgrades(gameDB.Ship.Ship);
                if (guiComp.UIIndex < notInstalledUpgrades.Count)
                    HoveredUpgradeIndex = (int)notInstalledUpgrades[guiComp.UIIndex];

                SetAllComponentsDirty();
                break;

            // Compartment buttons already use the upgrade type as UIIndex, so no conversion is
            // needed.
            case ShipUpgradesGUIType.CompartmentButton:
                HoveredUpgradeIndex = guiComp.UIIndex;
                SetAllComponentsDirty();
                break;

            case ShipUpgradesGUIType.CloseButton:
                closeHovered = true;
                SetAllComponentsDirty();
                break;

            case ShipUpgradesGUIType.TabButton:
                shipwrightHovered = true;
                SetAllComponentsDirty();
                break;
                
            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// Sends clicks to the matching handler; types without a case do nothing. Always returns false.
    /// </summary>
    public bool OnClick(ShipUpgradesButtonGUIComponent guiComp)
    {
        switch(guiComp.GUIType)
        {
            // Both strip slots and compartments select an upgrade; OnComparmentClick tells them
            // apart by GUIType.
            case ShipUpgradesGUIType.UpgradeButton:
            case ShipUpgradesGUIType.CompartmentButton:
                OnComparmentClick(guiComp);
                break;

            case ShipUpgradesGUIType.CurrentCompartmentResearchButton:
                OnCurrentComparmentResearchClick();
                break;

            case ShipUpgradesGUIType.CloseButton:
                OnCloseClick();
                break;

            case ShipUpgradesGUIType.TabButton:
                OnShipwrightTabClick();
                break;
        }

        return false;
    }

    /// <summary>
    /// Changes the selection and recomputes its missing requirements. A strip slot past the list
    /// end or an uninstalled compartment leaves the previous selection in place.
    /// </summary>
    private void OnComparmentClick(ShipUpgradesButtonGUIComponent guiComp)
    {
        if (guiComp.GUIType == ShipUpgradesGUIType.UpgradeButton)
        {
            List<ShipsDB.ShipUpgradeType> notInstalledUpgrades = Singleton<DBUtils>.Instance.GetNotInstalledUpgrades(gameDB.Ship.Ship);
            if (guiComp.UIIndex < notInstalledUpgrades.Count)
                SelectedUpgradeIndex = (int)notInstalledUpgrades[guiComp.UIIndex];
        }
        else if (gameDB.Ship.UpgradeLevels[guiComp.UIIndex] > 0)
            SelectedUpgradeIndex = guiComp.UIIndex;

        // Requirements are recomputed for whichever upgrade is selected now, even if the click
        // left the old one; with no selection at all nothing is redrawn.
        if (SelectedUpgradeIndex != -1)
        {
            SelectedUpgradeRequirements = GetMissingRequirementsForUpgrade((ShipsDB.ShipUpgradeType)SelectedUpgradeIndex);
            SetAllComponentsDirty();
        }
    }

    /// <summary>
    /// Starts research of the selected upgrade through DBUtils, then refreshes the screen.
    /// </summary>
    private void OnCurrentComparmentResearchClick()
    {
        if (SelectedUpgradeIndex == -1)
        {
            return;
        }

        ShipsDB.ShipUpgradeType upgradeType = (ShipsDB.ShipUpgradeType)SelectedUpgradeIndex;

        Singleton<DBUtils>.Instance.StartResearchShipUpgrade(upgradeType);

        // Recomputed after the research starts, so the icons show the new AlreadyResearching
        // entries right away.
        SelectedUpgradeRequirements = GetMissingRequirementsForUpgrade((ShipsDB.ShipUpgradeType)SelectedUpgradeIndex);

        SetAllComponentsDirty();
    }

    /// <summary>
    /// Fires event 8 on the harbor event manager found in OnGUIShow, then deactivates this screen's
    /// objects.
    /// </summary>
    private void OnCloseClick()
    {
        harborEventManager.Fire(8);
        foreach (GameObject go in GUIObjects)
            go.SetActive(false);
    }

    /// <summary>
    /// Switches to the shipwright screen; the selection stays as it is, since Init runs again on
    /// the next OnGUIShow.
    /// </summary>
    private void OnShipwrightTabClick()
    {
        Hide();
        ShipwrightGuiManager.ShowGUI();
    }

    protected override void UpdateAllGUIComponents()
    {
    }

    /// <summary>
    /// Picks the starting selection, resets hover and requirement state, rebuilds the ship model
    /// and redraws everything.
    /// </summary>
    protected override void Init()
    {
        // First choice is the first upgrade being researched in the current city, so an open
        // research is shown at once.
        List<ShipsDB.ShipUpgradeType> researchingUpgrades = Singleton<DBUtils>.Instance.GetResearchingUpgradesInCity(gameDB.CurrentCity);

        if (researchingUpgrades.Count > 0)
        {
            SelectedUpgradeIndex = (int)researchingUpgrades[0];
        }
        else
        {
            ShipTypeDB shipType = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);

            // Otherwise one installed upgrade that the ship type supports is picked at random;
            // with none installed, nothing is selected (-1).
            List<ShipsDB.ShipUpgradeType> installedUpgrades = shipType.AvailableUpgrades.Where(u => gameDB.Ship.UpgradeLevels[(int)u] > 0).ToList();

            if (installedUpgrades.Count > 0)
            {
                SelectedUpgradeIndex = (int)Utils.GetRandomListElement(installedUpgrades);
            }
            else
            {
                SelectedUpgradeIndex = -1;
            }
        }

        ResearchButtonHovered = false;
        // Leaves the requirement icons blank until a click fills this list again.
        SelectedUpgradeRequirements = null;

        // The model is rebuilt before the components are marked dirty, so components inside the
        // new model get a Manager and are drawn in the same refresh.
        UpdateShip();
        SetAllComponentsDirty();
    }
}
