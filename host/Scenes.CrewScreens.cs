/*
 * Builds the Navigation level's captain, crew, ship, skills, inventory, post-quest and tooltip
 * panels in code, under one root that stays inactive until every object is wired. It then hands
 * the managers to the NavigationGUICoordinator and registers them with the level's LevelBehaviour.
 * AddCrewScreens fixes the order: singletons and art come first, because later steps read them.
 * Each panel is then made through CrewManager (manager object, layer mask, camera, registration)
 * and CrewPanel (one component per GUI enum value, typed by CrewPanelKinds and counted by
 * CrewPanelCounts). CrewWireFields fills the manager's remaining GameObject fields. Every node
 * goes on NavUILayer through CrewNode, and links to objects built later, such as the combat
 * engine, are made by a one-shot BeforeUpdate handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Harbour part: the crew, captain, skills, inventory and ship panels. They report to the
    /// NavigationGUICoordinator, so only the Navigation level held them: the captain's widget and
    /// its expanded sheet, the ship's compact bar and its expanded deck with the ship models (one
    /// per ship type, each room a compartment with its crew slots), the crew list and sheet, the
    /// four skills panels (captain, crew branch choice, crew skill tooltip, cabin boy's class
    /// choice), the captain's and the crew's inventories, their singletons, the DragDropManager,
    /// and the crew and compartment tooltips. Each GUI type of a panel gets the component class
    /// that its manager casts it to, named after the type; buttons get a collider in a cell of
    /// their own on the GUI camera's view.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Running count of button cells, shared by every CrewPanel call of one build and reset to
        /// zero at its start, so each collider gets its own grid position.
        /// </summary>
        static int crewCell;

        // Each panel's GUI types and the component kind its manager casts them to
        // (Text, Sprite, HealthBar, Compartment; the rest are buttons).
        static readonly Dictionary<string, string> CrewPanelKinds = new Dictionary<string, string> {
            { "Captain", "Name:Text Portrait:Sprite Level:Text Prestige:Text Cash:Text Lay:Text Object:Sprite Skill:Sprite Trait:Sprite Modifier:Sprite HealthBar:HealthBar WorkingSkillNotification:Sprite WorkingSkill:Text PointsLeft:Text SwitchUISprite:Sprite SkillBox:Sprite WidgetBackground:Sprite SkillsNotification:Sprite HourglassIcon:Sprite CloseIcon:Sprite DiceFace:Sprite DiceSwitcher:Sprite HPChangeIcon:Sprite WorkingSkillChangeIcon:Sprite HealthText:Text XPBar:HealthBar XPText:Text ObjectSlot:Sprite WorkingSkillUpIcon:Sprite HelpIcon:Sprite TraitScrollIcon:Sprite" },
            { "Crew", "MemberName:Text MemberLevel:Text MemberWorkingSkill:Sprite MemberHealth:HealthBar Class:Text HP:Text WorkingSkillName:Text WorkingSkillValue:Text Morale:Text Lay:Text Object:Sprite Trait:Sprite Modifier:Sprite Skill:Sprite SwitchUISprite:Sprite DiceSprite:Sprite PromoteSkillsSprite:Sprite PromoteSkillsText:Text DiceFace:Sprite DiceValue:Text DiceValueBack:Sprite Level:Text NationalityIcon:Sprite WorkingSkillChangeIcon:Sprite HPChangeIcon:Sprite MemberBack:Sprite ObjectSlot:Sprite SkillSlot:Sprite ObjectNotification:Sprite MemberOverlay:Sprite TraitScrollIcon:Sprite XPBar:HealthBar XPText:Text CrewNotification:Sprite PanelComplete:Sprite PanelEmpty:Sprite" },
            { "Ship", "ShipType:Text Speed:Text Hull:Text Morale:Text Crew:Text ShipName:Text CargoNumber:Text CargoLeft:Text TabSprite:Sprite HourglassIcon:Sprite CloseIcon:Sprite ExpandSprite:Sprite CargoIcon:Sprite RationingIcon:Sprite CargoCurrent:Text CargoTotal:Text HullCompact:Text ShipIcon:Sprite ShipQualityIcon:Sprite HullChangeIcon:Sprite DeliveryCargoNumber:Text ExpandText:Text ExpandOverlay:Sprite HelpIcon:Sprite StatusIcon:Sprite ResourceNotification:Sprite" },
            { "Skills", "WorkingSkillName:Text WorkingSkillIcon:Sprite ClassIcon:Sprite SkillIcon:Sprite SkillActiveBorder:Sprite SkillName:Text SkillDescription:Text UnlockBorder:Sprite UnlockText:Text CabinBoyUpgradeBorder:Sprite WorkingSkillBorder:Sprite CloseIcon:Sprite SubSkillLeftIcon:Sprite SubSkillRightIcon:Sprite BranchName:Text BranchIcon:Sprite ClassChoiceIcon:Sprite CabinBoyUpgradeText:Text PointsLeft:Text HelpIcon:Sprite" },
            { "PostQuest", "QuestTitle:Text QuestImage:Sprite QuestDescription:Text ObjectName:Text ObjectImage:Sprite ObjectDescription:Text CloseBack:Sprite CloseText:Text" },
            { "Inventory", "ObjectIcon:Sprite ObjectSubIconLeft:Sprite ObjectSubIconRight:Sprite ObjectName:Text ObjectDescription:Text AssignBack:Sprite AssignText:Text CloseIcon:Sprite HelpIcon:Sprite" },
        };

        // How many of a GUI type a panel holds (UIIndex 0..n-1); one when not named.
        static readonly Dictionary<string, int> CrewPanelCounts = new Dictionary<string, int> {
            { "Captain.Skill", 3 }, { "Captain.SkillButton", 3 }, { "Captain.SkillBox", 3 }, { "Captain.Trait", 3 }, { "Captain.Modifier", 3 },
            { "Captain.WorkingSkill", 4 }, { "Captain.WorkingSkillUp", 4 }, { "Captain.WorkingSkillUpIcon", 4 }, { "Captain.WorkingSkillChangeIcon", 4 },
            { "Captain.WorkingSkillNotification", 4 }, { "Captain.DiceFace", 6 }, { "Captain.DiceFaceButton", 6 }, { "Captain.DiceSwitcher", 3 },
            { "Captain.DiceSwitcherButton", 3 }, { "Captain.TraitScrollButton", 2 }, { "Captain.TraitScrollIcon", 2 },
            { "Crew.Member", 12 }, { "Crew.MemberName", 12 }, { "Crew.MemberLevel", 12 }, { "Crew.MemberWorkingSkill", 12 }, { "Crew.MemberHealth", 12 },
            { "Crew.MemberBack", 12 }, { "Crew.MemberOverlay", 12 }, { "Crew.Trait", 3 }, { "Crew.Modifier", 3 }, { "Crew.Skill", 3 }, { "Crew.SkillButton", 3 },
            { "Crew.SkillSlot", 3 }, { "Crew.DiceFace", 6 }, { "Crew.DiceValue", 6 }, { "Crew.DiceValueBack", 6 }, { "Crew.TraitScrollButton", 2 }, { "Crew.TraitScrollIcon", 2 },
            { "Ship.TabButton", 2 }, { "Ship.TabSprite", 2 }, { "Ship.CargoNumber", 7 }, { "Ship.CargoIcon", 7 }, { "Ship.RationingButton", 3 }, { "Ship.RationingIcon", 3 },
            { "Ship.CargoLeft", 7 }, { "Ship.ResourceNotification", 7 }, { "Ship.StatusIcon", 4 }, { "Ship.CrewBox", 1 },
            { "Skills.WorkingSkillButton", 4 }, { "Skills.WorkingSkillName", 4 }, { "Skills.WorkingSkillIcon", 4 }, { "Skills.WorkingSkillBorder", 4 },
            { "Skills.SkillIcon", 9 }, { "Skills.SkillActiveBorder", 9 }, { "Skills.SkillButton", 9 }, { "Skills.SubSkillLeftIcon", 9 }, { "Skills.SubSkillRightIcon", 9 },
            { "Skills.SubSkillRightButton", 9 }, { "Skills.SubSkillRightText", 9 }, { "Skills.TabButton", 4 }, { "Skills.TabSprite", 4 },
            { "Skills.BranchName", 3 }, { "Skills.BranchIcon", 3 }, { "Skills.BranchButton", 3 }, { "Skills.ClassChoiceButton", 4 }, { "Skills.ClassChoiceIcon", 4 },
            { "Inventory.ObjectIcon", 6 }, { "Inventory.ObjectIconButton", 6 }, { "Inventory.ObjectSubIconLeft", 6 }, { "Inventory.ObjectSubIconRight", 6 },
            { "Inventory.ObjectSubIconRightButton", 6 },
        };

        // The captain's and the ship's GUI types shown in their compact widget; the rest are in
        // the expanded sheet.
        static readonly string[] CaptainCompact = { "Name", "Portrait", "Level", "HealthBar", "WidgetBackground", "WidgetButton", "PortraitButton", "HealthBarButton", "SkillsNotification", "HourglassButton", "HourglassIcon" };
        /// <summary>
        /// Any name not in these two arrays goes to the expanded sheet or deck, which is hidden
        /// after building. Hiding the expanded part therefore never hides the compact widget.
        /// </summary>
        static readonly string[] ShipCompact = { "ExpandButton", "ExpandSprite", "ExpandText", "ExpandOverlay", "ShipIcon", "HullCompact", "CargoCurrent", "CargoTotal", "StatusIcon", "ResourceNotification", "HourglassButton", "HourglassIcon" };

        /// <summary>
        /// Runs once per level load. Each step assumes the objects made by the steps before it, so
        /// the order of the blocks below matters.
        /// </summary>
        static partial void AddCrewScreens(int level)
        {
            // Every other level keeps no crew panels. This check and the coordinator check below
            // return before any object is created.
            if (level != Navigation)
                return;
            NavigationGUICoordinator coordinator = UnityEngine.Object.FindObjectOfType<NavigationGUICoordinator>();
            // Without the coordinator nothing could receive the managers, so nothing is built.
            if (coordinator == null)
                return;
            // Restarting at zero makes the button grid the same on every load of the level.
            crewCell = 0;
            // Uses the navigation GUI's first camera when there is one, and otherwise falls back
            // to the main camera. The result is shared by every manager and the UI tooltip layer.
            Camera guiCamera = coordinator.NavigationGUI != null && coordinator.NavigationGUI.Cameras.Count > 0 ? coordinator.NavigationGUI.Cameras[0] : Camera.main;

            var root = new GameObject("CrewScreens");
            // Components added under an inactive root get no Awake until it is activated further
            // down, so every field set here is in place when the panels first run.
            root.SetActive(false);
            // Under the level's objects, so that the panels awake before the level's
            // LevelBehaviour announces the level to them.
            GameObject navigationRoot = GameObject.Find("Navigation");
            // If no "Navigation" object exists, the root stays at the top of the scene and the
            // comment above no longer holds.
            if (navigationRoot != null)
                root.transform.SetParent(navigationRoot.transform, false);
            Transform r = root.transform;
            var registered = new List<GameObject>();

            // The singletons come first: the inventory block below looks up a child that
            // BuildCrewSingletons must have created.
            GameObject singletons = CrewNode("CrewSingletons", r);
            BuildCrewSingletons(singletons.transform);
            BuildShipGUISingleton(singletons.transform);
            TraitLooks(CrewNode("TraitGUISingleton", singletons.transform).AddComponent<TraitGUISingleton>());
            // The ship's upgrades that the ship panel names (the shipwright's art).
            ShipwrightGUISingleton shipwrightArt = CrewNode("ShipwrightGUISingleton", singletons.transform).AddComponent<ShipwrightGUISingleton>();
            // One quality icon per ShipQualityType name, in the enum's declared order, so the
            // array index matches the enum's ordinal as long as the values run from zero in steps
            // of one.
            shipwrightArt.ShipQualityIcons = Enum.GetNames(typeof(ShipsDB.ShipQualityType)).Select(q => Art("Ships/Quality" + q)).ToArray();
            // Assumes a child named exactly "InventoryGUISingleton" carrying that component.
            // Otherwise this line or the next throws.
            InventoryGUISingleton inventoryArt = singletons.transform.Find("InventoryGUISingleton").GetComponent<InventoryGUISingleton>();
            inventoryArt.AssignText = "Assign";
            inventoryArt.UnassignText = "Unassign";
            // Appends one entry per object type, using the same art for all four sizes. The ??
            // starts from an empty array when the field is still null, so a value already present
            // is kept and extended.
            foreach (ObjectsDB.ObjectType obj in Enum.GetValues(typeof(ObjectsDB.ObjectType)))
                inventoryArt.ObjectGUIElements = (inventoryArt.ObjectGUIElements ?? new ObjectIcons[0]).Concat(new[] { new ObjectIcons { ObjectType = obj,
                    BigSelected = Art("Objects/" + obj), BigUnselected = Art("Objects/" + obj), SmallSelected = Art("Objects/" + obj), SmallUnselected = Art("Objects/" + obj) } }).ToArray();

            // The captain: the widget and the expanded sheet.
            CaptainGUIManager captain = CrewManager<CaptainGUIManager>(r, "CaptainGUI", guiCamera, registered);
            // These values are set while the root is still inactive, so they are in place before
            // the manager's Awake.
            captain.TraitSlots = 3;
            captain.SkillSelected = -1;
            // The expanded sheet is a child of the captain's object. Deactivating it hides only
            // the sheet, while the compact widget stays under the captain's own transform.
            captain.ExpandedGUI = CrewNode("CaptainExpanded", captain.transform);
            // The lambda sends each GUI type either to the captain root or to the expanded sheet.
            // For example, "Portrait" is in CaptainCompact and goes to the root, while "Cash" goes
            // to the sheet.
            CrewPanel(captain, "Captain", typeof(CaptainGUIManager.CaptainGUIType), n => Array.IndexOf(CaptainCompact, n) >= 0 ? captain.transform : captain.ExpandedGUI.transform);
            // ExpandedGUI is already assigned here, so CrewWireFields, which fills only null
            // GameObject fields, leaves it alone.
            CrewWireFields(captain);
            captain.ExpandedGUI.SetActive(false);
            // The combat engine that the captain's dice read is built by the combat rules after
            // these panels: linked before the level's first frame.
            Action linkSpecs = null;
            linkSpecs = () =>
            {
                EngineLoop.BeforeUpdate -= linkSpecs;
                // Unity's equality makes a destroyed captain compare equal to null, so a panel
                // torn down before the first frame is not written to.
                if (captain == null)
                    return;
                captain.CombatSpecs = UnityEngine.Object.FindObjectOfType<NewCombatSpecs>();
                captain.CombatUtils = UnityEngine.Object.FindObjectOfType<NewCombatUtils>();
                captain.CombatManager = UnityEngine.Object.FindObjectOfType<NewCombatManager>();
            };
            EngineLoop.BeforeUpdate += linkSpecs;

            // The ship: the compact bar, the expanded deck with the ship model, the dragged slot.
            ShipGUIManager ship = CrewManager<ShipGUIManager>(r, "ShipGUI", guiCamera, registered);
            // The ship data and the winds come from the existing scene. A missing WindsManager
            // leaves the field null.
            ship.Ship = coordinator.Ship;
            ship.WindManager = UnityEngine.Object.FindObjectOfType<WindsManager>();
            ship.ClosedGUI = CrewNode("ShipClosed", ship.transform);
            ship.ExpandedGUI = CrewNode("ShipExpanded", ship.transform);
            ship.ShipUI = CrewNode("ShipUI", ship.ExpandedGUI.transform);
            // Places the deck's ship model below and to the left of NavGUIOrigin, for example 4
            // units left and 3 down.
            ship.ShipUI.transform.position = NavGUIOrigin + new Vector3(-4f, -3f, 0f);
            // Returning null skips a type. Compartment and Slot come from the ship models built in
            // BuildShipGUISingleton, DraggingSlot from the DragSlot below, and Ship from the model
            // itself.
            CrewPanel(ship, "Ship", typeof(ShipGUIManager.ShipGUIType), n => n == "Compartment" || n == "Slot" || n == "DraggingSlot" || n == "Ship" ? null
                : Array.IndexOf(ShipCompact, n) >= 0 ? ship.ClosedGUI.transform : ship.ExpandedGUI.transform);
            // The dragged slot's collider is the area that it is dropped on.
            ship.DragSlot = CrewShipSlot(ship.transform, "DragSlot", ShipGUIManager.ShipGUIType.DraggingSlot, 0, true);
            // Only the drag slot gets its manager here. The slots inside the ship models are not
            // given one in this file.
            ship.DragSlot.GetComponent<ShipSlotGUIComponent>().Manager = ship;
            ship.DragSlot.SetActive(false);
            // Wired after DragSlot, ClosedGUI, ExpandedGUI and ShipUI are set, so only the
            // manager's other GameObject fields get generated holders.
            CrewWireFields(ship);
            // ClosedGUI is left active, so the compact bar shows and the deck stays hidden.
            ship.ExpandedGUI.SetActive(false);

            // The crew: the list and the member's sheet, shown with the expanded ship.
            CrewGUIManager crew = CrewManager<CrewGUIManager>(r, "CrewGUI", guiCamera, registered);
            crew.TraitSlots = 3;
            crew.SkillSelected = -1;
            // Set before Awake, like the captain's values above. SkillSelected and CrewBlinking
            // both start at -1.
            crew.CrewBlinking = -1;
            crew.DiceTooltipDelay = 0.5f;
            // Each panel holds the other's GameObject, so the captain and crew panels can reach
            // each other without a scene search.
            crew.UICaptain = captain.gameObject;
            captain.UICrew = crew.gameObject;
            // Every crew GUI type goes under the crew object itself. The crew panel has no
            // compact/expanded split.
            CrewPanel(crew, "Crew", typeof(CrewGUIManager.CrewGUIType), n => crew.transform);
            CrewWireFields(crew);

            // The skills panels and the inventories, each with its content as its first child.
            SkillsGUIManager skillsCaptain = CrewSkills(r, "SkillsCaptainGUI", guiCamera, registered, -1, SkillsGUIManager.SkillsGUIState.CaptainSkills);
            SkillsGUIManager skillsChoice = CrewSkills(r, "SkillsCrewSelectionGUI", guiCamera, registered, 0, SkillsGUIManager.SkillsGUIState.ChooseBranch);
            SkillsGUIManager skillsTooltip = CrewSkills(r, "SkillsCrewTooltipGUI", guiCamera, registered, 0, SkillsGUIManager.SkillsGUIState.ShowBranch);
            SkillsGUIManager classChoice = CrewSkills(r, "CrewClassChoiceGUI", guiCamera, registered, 0, SkillsGUIManager.SkillsGUIState.ChooseClass);
            // The bool marks the captain's inventory. It also picks the name prefix of the nodes
            // that CrewInventory creates.
            InventoryGUIManager captainInventory = CrewInventory(r, "CaptainInventoryGUI", guiCamera, registered, true);
            InventoryGUIManager crewInventory = CrewInventory(r, "CrewInventoryGUI", guiCamera, registered, false);

            // The manager that carries a dragged sprite over DragDropComponents.
            GameObject dragDrop = CrewNode("DragDropManager", r);
            // The SpriteRenderer is added before the manager, so it is already present when the
            // manager is added.
            dragDrop.AddComponent<SpriteRenderer>();
            // A one-bit mask on the UI layer, the same bit CrewNode gives every node here. For
            // example, if NavUILayer were 8, the mask would be 256.
            dragDrop.AddComponent<DragDropManager>().DraggableLayer = 1 << NavUILayer;

            // The coordinator receives every manager only after all of them are built, so none of
            // its fields is ever set to a half-wired panel.
            coordinator.CaptainGUI2 = captain;
            coordinator.CrewGUI2 = crew;
            coordinator.ShipGUI2 = ship;
            coordinator.SkillsCaptainGUI = skillsCaptain;
            coordinator.SkillsCrewSelectionGUI = skillsChoice;
            coordinator.SkillsCrewTooltipGUI = skillsTooltip;
            coordinator.CrewClassChoiceGUI = classChoice;
            coordinator.CaptainInventoryGUI = captainInventory;
            coordinator.CrewInventoryGUI = crewInventory;
            coordinator.ActiveCrewCaptainButton = Art("Crew/ActiveButton");
            coordinator.InactiveCrewCaptainButton = Art("Crew/InactiveButton");
            // The navigation GUI gets the ship panel as well. It is skipped when the coordinator
            // has no navigation GUI.
            if (coordinator.NavigationGUI != null)
                coordinator.NavigationGUI.ShipGui = ship;

            // The harbours' tooltip art and texts that CityComponent reads.
            CityGUISingleton cityArt = CrewNode("CityGUISingleton", singletons.transform).AddComponent<CityGUISingleton>();
            // Reflection fills every public Sprite field with the art named after the field, such
            // as "City/" plus the field's name, so a Sprite field added to CityGUISingleton is
            // covered with no change here.
            foreach (var f in typeof(CityGUISingleton).GetFields().Where(f => f.FieldType == typeof(Sprite)))
                f.SetValue(cityArt, Art("City/" + f.Name));
            cityArt.UpgradeReady = "Upgrade ready";
            // {0} is a composite-format slot, filled with a count of days wherever the text is
            // formatted.
            cityArt.UpgradeInProgress = "Upgrade in {0} days";
            cityArt.NoUpgradeInProgress = "No upgrade in progress";
            cityArt.NoUpgradePossible = "No upgrade possible";
            cityArt.CityNotVisited = "Not visited yet";
            cityArt.CityNotVisitedOverText = "?";
            // One icon per upgrade value, appended to the lists already held by the new singleton.
            foreach (ShipsDB.ShipUpgradeType upgrade in Enum.GetValues(typeof(ShipsDB.ShipUpgradeType)))
                cityArt.UpgradeElements.Add(new UpgradeGUIElements { Upgrade = upgrade, Icon = Art("Upgrades/" + upgrade) });
            // Adds four entries, for levels 0 to 3 inclusive, each with its matching stars art.
            for (int stars = 0; stars <= 3; stars++)
                cityArt.BuildingLevelElements.Add(new BuildingLevelGUIElements { Level = stars, Stars = Art("Harbor/Level" + stars + "Stars") });

            // The tooltips of the crew, the compartments, the harbours and the routes.
            GameObject tooltips = CrewNode("Tooltips", r);
            TooltipObjectsManager tooltipObjects = tooltips.AddComponent<TooltipObjectsManager>();
            // The default text mesh comes from a child node made by TooltipTextNode.
            tooltipObjects.DefaultTextMesh = TooltipTextNode("DefaultTooltipText", tooltips.transform).GetComponent<TextMesh>();
            TooltipManager tooltipManager = tooltips.AddComponent<TooltipManager>();
            tooltipManager.TargetCamera = guiCamera;
            tooltipManager.TimeBeforeShowTooltip = 0.5f;
            tooltipManager.PreferredDirection = TooltipObject.TooltipDirection.ArrowUp;
            // Two pick layers: the UI layer is seen through the GUI camera, and the harbour, map
            // GUI, map and modifier layers through the main camera. A tooltip target only counts
            // on a layer listed with the camera that renders it.
            tooltipManager.TooltipLayers.Add(new TooltipLayer { LayerMask = 1 << NavUILayer, Camera = guiCamera });
            tooltipManager.TooltipLayers.Add(new TooltipLayer { LayerMask = (1 << NavCityLayer) | (1 << NavMapGUILayer) | (1 << NavMapLayer) | (1 << NavModifierLayer), Camera = Camera.main });
            WireTooltipCallbacks(tooltipManager);
            BuildTooltipPanels(tooltips.transform);
            // Each harbour of the map carries its tooltip (CityComponent fills it).
            foreach (CityComponent city in UnityEngine.Object.FindObjectsOfType<CityComponent>())
                if (city.GetComponent<TooltipCityComponent>() == null)
                    city.gameObject.AddComponent<TooltipCityComponent>();
            // The route's target flag carries the route tooltip (the navigation GUI fills its text).
            foreach (NavigationRouteTargetGUIComponent target in UnityEngine.Object.FindObjectsOfType<NavigationRouteTargetGUIComponent>())
                if (target.GetComponent<TooltipComponent>() == null)
                    target.gameObject.AddComponent<TooltipRouteComponent>();

            // Runs while the root is still inactive and adds its manager to the same registered
            // list, so the post-quest panel is registered with the others below.
            BuildQuestRoutesAndPostQuest(r, singletons.transform, guiCamera, registered);

            // This activation triggers the Awake of every panel built above. The children
            // deactivated earlier keep their inactive state.
            root.SetActive(true);
            // The crew panel is deactivated only after the root is active, so its components get
            // their Awake first and then wait hidden.
            crew.gameObject.SetActive(false);
            // The panels hear the level's loading and unloading as the scene's objects did.
            LevelBehaviour levelObject = UnityEngine.Object.FindObjectsOfType<LevelBehaviour>().FirstOrDefault(l => l.levelType == LevelManager.LevelType.Navigation);
            if (levelObject != null)
            {
                levelObject.RegisteredToLevelLoaded.AddRange(registered);
                // Every manager object hears the loading, but only those that ReceiversOf picks
                // for "OnLevelUnloaded" are put on the unload list.
                levelObject.RegisteredToLevelUnloaded.AddRange(ReceiversOf(registered, "OnLevelUnloaded"));
            }
        }

        /// <summary>
        /// The routes that quests draw on the sea map (a free ShipwreckRouteComponent is claimed by
        /// a delivery, a shipwreck or the main quest), and the post-quest screen that a finished
        /// story quest opens with its rewarded object (the quest state handlers and the cutscenes
        /// hand it the quest).
        /// </summary>
        static void BuildQuestRoutesAndPostQuest(Transform r, Transform singletons, Camera guiCamera, List<GameObject> registered)
        {
            // The four route components are made inactive with the root and become active with it.
            GameObject routes = CrewNode("QuestRoutes", r);
            for (int i = 0; i < 4; i++)
                CrewNode("QuestRoute" + i, routes.transform).AddComponent<ShipwreckRouteComponent>();

            // The art is created only when no PostQuestGUISingleton is found. If one is found, its
            // art is kept.
            if (UnityEngine.Object.FindObjectOfType<PostQuestGUISingleton>() == null)
            {
                PostQuestGUISingleton art = CrewNode("PostQuestGUISingleton", singletons).AddComponent<PostQuestGUISingleton>();
                art.CloseActive = Art("PostQuest/CloseActive");
                art.CloseInactive = Art("PostQuest/CloseInactive");
                art.CloseColorActive = Color.white;
                art.CloseColorInactive = Color.gray;
            }
            // The scene's SimulationEventManager and QuestMapManager are looked up here. A missing
            // one leaves its field null.
            PostQuestGUIManager postQuest = CrewManager<PostQuestGUIManager>(r, "PostQuestGUI", guiCamera, registered);
            postQuest.simEventManager = UnityEngine.Object.FindObjectOfType<SimulationEventManager>();
            postQuest.questMapManager = UnityEngine.Object.FindObjectOfType<QuestMapManager>();
            postQuest.MainGUIObject = CrewNode("PostQuestGUIContent", postQuest.transform);
            // Every post-quest GUI type goes under MemberGUIObject's content node, which is hidden
            // right after, so the screen starts closed.
            CrewPanel(postQuest, "PostQuest", typeof(PostQuestGUIManager.PostQuestGUIType), n => postQuest.MainGUIObject.transform);
            postQuest.MainGUIObject.SetActive(false);
            CutsceneManager cutscenes = UnityEngine.Object.FindObjectOfType<CutsceneManager>();
            // The cutscene manager gets the post-quest panel only when one exists in the scene.
            if (cutscenes != null)
                cutscenes.PostQuestManager = postQuest;
        }

        // The skills panels' GUI types that belong to another state's panel: the crew's branch
        // choice, the cabin boy's class choice, the captain's points and sub-skill markers.
        static readonly Dictionary<SkillsGUIManager.SkillsGUIState, string[]> SkillsNotInPanel = new Dictionary<SkillsGUIManager.SkillsGUIState, string[]> {
            { SkillsGUIManager.SkillsGUIState.CaptainSkills, new[] { "BranchName", "BranchIcon", "BranchButton", "ClassChoiceButton", "ClassChoiceIcon", "CabinBoyUpgradeButton", "CabinBoyUpgradeBorder", "CabinBoyUpgradeText" } },
            { SkillsGUIManager.SkillsGUIState.ChooseBranch, new[] { "SubSkillLeftIcon", "SubSkillRightIcon", "SubSkillRightButton", "SubSkillRightText", "PointsLeft", "ClassChoiceButton", "ClassChoiceIcon", "CabinBoyUpgradeButton", "CabinBoyUpgradeBorder", "CabinBoyUpgradeText" } },
            { SkillsGUIManager.SkillsGUIState.ShowBranch, new[] { "SubSkillLeftIcon", "SubSkillRightIcon", "SubSkillRightButton", "SubSkillRightText", "PointsLeft", "BranchButton", "ClassChoiceButton", "ClassChoiceIcon", "CabinBoyUpgradeButton", "CabinBoyUpgradeBorder", "CabinBoyUpgradeText" } },
            { SkillsGUIManager.SkillsGUIState.ChooseClass, new[] { "SubSkillLeftIcon", "SubSkillRightIcon", "SubSkillRightButton", "SubSkillRightText", "PointsLeft", "BranchName", "BranchIcon", "BranchButton" } },
        };

        /// <summary>
        /// Makes one skills panel. The state decides, through SkillsNotInPanel, which GUI types are
        /// skipped, and the rest go under a content node that starts hidden.
        /// </summary>
        static SkillsGUIManager CrewSkills(Transform r, string name, Camera camera, List<GameObject> registered, int person, SkillsGUIManager.SkillsGUIState state)
        {
            SkillsGUIManager m = CrewManager<SkillsGUIManager>(r, name, camera, registered);
            m.PersonIndex = person;
            m.GuiState = state;
            GameObject content = CrewNode(name + "Content", m.transform);
            // Indexing SkillsNotInPanel throws for a state with no entry, and all four states used
            // here have one. Node names use the panel name without "GUI", for example
            // "SkillsCaptain" from "SkillsCaptainGUI".
            CrewPanel(m, "Skills", typeof(SkillsGUIManager.SkillsGUIType), n => Array.IndexOf(SkillsNotInPanel[state], n) >= 0 ? null : content.transform, name.Replace("GUI", ""));
            CrewWireFields(m);
            // The content is hidden after CrewWireFields, so the generated holders under the
            // manager are not inside it.
            content.SetActive(false);
            return m;
        }

        /// <summary>
        /// Same shape as CrewSkills, but with no per-state filtering: every inventory GUI type is
        /// built under the content node.
        /// </summary>
        static InventoryGUIManager CrewInventory(Transform r, string name, Camera camera, List<GameObject> registered, bool captain)
        {
            InventoryGUIManager m = CrewManager<InventoryGUIManager>(r, name, camera, registered);
            m.CaptainInventory = captain;
            GameObject content = CrewNode(name + "Content", m.transform);
            CrewPanel(m, "Inventory", typeof(InventoryGUIManager.InventoryGUIType), n => content.transform, captain ? "CaptainInventory" : "CrewInventory");
            CrewWireFields(m);
            content.SetActive(false);
            return m;
        }

        /// <summary>
        /// The ship panel's art, and one ship model per ship type as its prefab held it: the
        /// ship's GUI component, then one room per compartment, each with its slots (from the
        /// compartments' table), side by side.
        /// </summary>
        static void BuildShipGUISingleton(Transform r)
        {
            // All per-class, per-compartment and per-ship-type arrays are indexed by enum ordinal,
            // with the art named after the index, for example "Ship/Compartment2" and
            // "Ship/Compartment2Selected".
            ShipGUISingleton art = CrewNode("ShipGUISingleton", r).AddComponent<ShipGUISingleton>();
            int classes = Enum.GetValues(typeof(CrewClassDB.ClassType)).Length;
            int compartments = Enum.GetValues(typeof(ShipsDB.ShipCompartmentType)).Length;
            art.MemberInSlotClassSprites = Enumerable.Range(0, classes).Select(i => Art("Ship/Class" + i)).ToArray();
            art.UnselectedCompartmentSprite = Enumerable.Range(0, compartments).Select(i => Art("Ship/Compartment" + i)).ToArray();
            art.SelectedCompartmentSprite = Enumerable.Range(0, compartments).Select(i => Art("Ship/Compartment" + i + "Selected")).ToArray();
            art.ShipIcons = Enumerable.Range(0, Enum.GetValues(typeof(ShipsDB.ShipType)).Length).Select(i => Art("Ship/Icon" + i)).ToArray();
            art.DefaultSlotSpriteColor = Color.white;
            // The dragged slot's color is white at half opacity, so the slot under it shows
            // through.
            art.DragSlotSpriteColor = new Color(1f, 1f, 1f, 0.5f);
            art.DefaultTextColor = Color.white;
            art.CargoDefaultTextColor = Color.white;
            art.AlarmedTextColor = Color.red;
            art.ResourceChangeUpColor = Color.green;
            art.ResourceChangeDownColor = Color.red;
            art.NoBonusAvailableText = "No bonus";
            art.NoUpgradesInProgress = "No upgrades in progress";
            art.UpgradingInCity = "Upgrading in {0}";
            // One status icon per status, per modifier type for the ones a modifier sets, and per
            // wind intensity and sailing status for the winds.
            var status = new List<ShipStatusGUIElements>();
            // Each status gets its icons in one of three ways: one per modifier type for the
            // modifier-driven statuses, one per combination for the winds, and a single one
            // otherwise.
            foreach (ShipGUIManager.ShipStatusType st in Enum.GetValues(typeof(ShipGUIManager.ShipStatusType)))
            {
                // Index1 holds the modifier type's ordinal, so the three modifier-driven statuses
                // share one icon set, keyed by status and modifier.
                if (st == ShipGUIManager.ShipStatusType.WeatherModifier || st == ShipGUIManager.ShipStatusType.NavigationModifier || st == ShipGUIManager.ShipStatusType.Whaling)
                    foreach (ModifierInfo.ModifierType mod in Enum.GetValues(typeof(ModifierInfo.ModifierType)))
                        status.Add(new ShipStatusGUIElements { Status = st, Index1 = (int)mod, Icon = Art("Ship/Status" + mod), TooltipKey = "SHIPSTATUS_" + st });
                else if (st == ShipGUIManager.ShipStatusType.WindsAndSailing)
                    foreach (WindsManager.Intensity wind in Enum.GetValues(typeof(WindsManager.Intensity)))
                        foreach (WindsManager.SailingStatus sailing in Enum.GetValues(typeof(WindsManager.SailingStatus)))
                            status.Add(new ShipStatusGUIElements { Status = st, Index1 = (int)wind, Index2 = (int)sailing, Icon = Art("Ship/Wind" + wind + sailing), TooltipKey = "SHIPSTATUS_" + st });
                else
                    status.Add(new ShipStatusGUIElements { Status = st, Icon = Art("Ship/Status" + st), TooltipKey = "SHIPSTATUS_" + st });
            }
            art.StatusGuiElements = status.ToArray();

            // Reads the compartments' slot counts from the level manager's static data.
            // LevelManager.Instance must already exist when this runs.
            GameStaticDB statics = LevelManager.Instance.gameStaticDB;
            var prefabs = new List<Transform>();
            foreach (ShipsDB.ShipType type in Enum.GetValues(typeof(ShipsDB.ShipType)))
            {
                GameObject model = CrewNode("ShipModel" + type, art.transform);
                // The models are inactive templates, kept under the singleton as ShipPrefabs.
                model.SetActive(false);
                ShipGUIComponent shipComp = model.AddComponent<ShipGUIComponent>();
                shipComp.ShipType = type;
                shipComp.GUIType = ShipGUIManager.ShipGUIType.Ship;
                int index = 0;
                // The same rooms are built for every ship type. The model's ShipType is the only
                // field that differs between models.
                foreach (ShipsDB.ShipCompartmentType compartment in Enum.GetValues(typeof(ShipsDB.ShipCompartmentType)))
                {
                    ShipCompartmentDB data = statics.Ships.GetCompartment(compartment);
                    // Compartments without data get no room, and index is not advanced. UIIndex
                    // therefore counts only the rooms actually built.
                    if (data == null)
                        continue;
                    GameObject room = CrewNode("Room" + compartment, model.transform);
                    // Rooms sit 1.2 units apart along x: room 0 at 0, room 1 at 1.2, room 2 at
                    // 2.4.
                    room.transform.localPosition = new Vector3(index * 1.2f, 0f, 0f);
                    room.AddComponent<SpriteRenderer>();
                    ShipCompartmentGUIComponent roomComp = room.AddComponent<ShipCompartmentGUIComponent>();
                    roomComp.GUIType = ShipGUIManager.ShipGUIType.Compartment;
                    roomComp.UIIndex = index;
                    roomComp.CompartmentsAllowed = new List<ShipsDB.ShipCompartmentType> { compartment };
                    // Each room accepts only its own compartment type and starts with
                    // NoCompartment as its current compartment.
                    roomComp.CurrentCompartment = ShipsDB.ShipCompartmentType.NoCompartment;
                    roomComp.Slots = data.Slots;
                    for (int s = 0; s < data.Slots; s++)
                    {
                        GameObject slot = CrewShipSlot(room.transform, compartment + "Slot" + s, ShipGUIManager.ShipGUIType.Slot, s, true);
                        // Slots hang below the room, 0.4 apart: slot 0 at -0.4, slot 2 at -1.2.
                        slot.transform.localPosition = new Vector3(0f, -0.4f * (s + 1), 0f);
                    }
                    index++;
                }
                prefabs.Add(model.transform);
            }
            art.ShipPrefabs = prefabs.ToArray();
        }

        /// <summary>
        /// Makes one slot, with a compartment tooltip and a ShipSlotGUIComponent. The slot gets a
        /// collider only when clickable is true.
        /// </summary>
        static GameObject CrewShipSlot(Transform parent, string name, ShipGUIManager.ShipGUIType type, int index, bool clickable)
        {
            GameObject slot = CrewNode(name, parent);
            slot.AddComponent<TooltipShipCompartmentComponent>();
            ShipSlotGUIComponent comp = slot.AddComponent<ShipSlotGUIComponent>();
            comp.GUIType = type;
            comp.UIIndex = index;
            WireChildren(comp);
            // UISpriteOverlay is used right after WireChildren, so that call must leave it
            // non-null or this line throws.
            comp.UISpriteOverlay.name = "Overlay";
            if (clickable)
                slot.AddComponent<BoxCollider2D>().size = new Vector2(0.35f, 0.35f);
            return slot;
        }

        /// <summary>
        /// Every manager gets a TooltipCache, the UI layer mask and the given camera, and its
        /// object is recorded in registered so that it can later be handed to the level's loading
        /// list.
        /// </summary>
        static T CrewManager<T>(Transform parent, string name, Camera camera, List<GameObject> registered) where T : GUIManager
        {
            GameObject g = CrewNode(name, parent);
            g.AddComponent<TooltipCache>();
            T m = g.AddComponent<T>();
            m.GUILayer = 1 << NavUILayer;
            m.Cameras.Add(camera);
            registered.Add(g);
            return m;
        }

        /// <summary>
        /// Every GUI type of a panel: the component class of its kind (Captain + Text + GUIComponent,
        /// ...), its manager, type and index, its child holders, and for buttons a collider.
        /// </summary>
        static void CrewPanel(GUIManager m, string prefix, Type guiType, Func<string, Transform> under, string names = null)
        {
            // Parses entries like "Name:Text" into Name → Text. A repeated name in one row makes
            // ToDictionary throw, and an unknown prefix throws on lookup.
            var kinds = CrewPanelKinds[prefix].Split(' ').Select(p => p.Split(':')).ToDictionary(p => p[0], p => p[1]);
            foreach (object value in Enum.GetValues(guiType))
            {
                string name = value.ToString();
                Transform parent = under(name);
                // A null parent from the caller's lambda, or a name ending in _OLD or _old, means
                // the type is not built here.
                if (parent == null || name.EndsWith("_OLD") || name.EndsWith("_old"))
                    continue;
                string kind;
                // Types not named in the kinds table are buttons. For example,
                // "Captain.SkillButton" becomes CaptainButtonGUIComponent.
                if (!kinds.TryGetValue(name, out kind))
                    kind = "Button";
                // The class is found by this exact full name in GUIManager's assembly, for example
                // "CaptainTextGUIComponent". If the lookup fails, compType is null and the
                // AddComponent below cannot succeed.
                Type compType = typeof(GUIManager).Assembly.GetType(prefix + kind + "GUIComponent");
                int count;
                if (!CrewPanelCounts.TryGetValue(prefix + "." + name, out count))
                    count = 1;
                for (int i = 0; i < count; i++)
                {
                    // Indexed types get a numeric suffix. For example, Captain.Skill with count 3
                    // gives CaptainSkill0 to CaptainSkill2, while a type with count 1 gets no
                    // digit.
                    GameObject g = CrewNode((names ?? prefix) + name + (count > 1 ? i.ToString() : ""), parent);
                    // Only the crew list's member rows get the crew tooltip. Every other node gets
                    // the plain one.
                    if (prefix == "Crew" && name == "Member")
                        g.AddComponent<TooltipCrewComponent>();
                    else
                        g.AddComponent<TooltipComponent>();
                    var c = (GUIComponent)g.AddComponent(compType);
                    c.Manager = m;
                    // GUIType and UIIndex are set by name through SetField, because the enum type
                    // differs for each manager class.
                    SetField(c, "GUIType", value);
                    SetField(c, "UIIndex", i);
                    WireChildren(c);
                    // Buttons, and the trait icons that show their tooltip under the pointer.
                    if (kind == "Button" || name == "Trait")
                    {
                        // Each cell is 0.4 units wide, 45 cells to a row. For example, cell 47
                        // lands at x = -9 + 2×0.4 = -8.2 and y = -0.5 - 1×0.4 = -0.9 from
                        // NavGUIOrigin.
                        int cell = crewCell++;
                        g.transform.position = NavGUIOrigin + new Vector3(-9f + (cell % 45) * 0.4f, -0.5f - (cell / 45) * 0.4f, 0f);
                        // The 0.3 collider is smaller than the 0.4 cell spacing, so neighbouring
                        // colliders never overlap.
                        g.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
                    }
                }
            }
        }

        /// <summary>The manager's own GameObject fields (blinks, highlights): inactive holders with their animator.</summary>
        static void CrewWireFields(GUIManager m)
        {
            // Only the public GameObject fields that are still unset get a holder. Fields assigned
            // before this call, such as ExpandedGUI, are kept.
            foreach (var f in m.GetType().GetFields().Where(f => f.FieldType == typeof(GameObject)))
                if (f.GetValue(m) == null || (UnityEngine.Object)f.GetValue(m) == null)
                {
                    GameObject g = CrewNode(f.Name, m.transform);
                    g.AddComponent<SpriteRenderer>();
                    g.AddComponent<Animator>();
                    // Each holder starts hidden, with a SpriteRenderer and an Animator, and is
                    // assigned back into the field it was made for.
                    g.SetActive(false);
                    f.SetValue(m, g);
                }
        }

        static GameObject CrewNode(string name, Transform parent)
        {
            GameObject g = Node(name, parent);
            // Every node is put on NavUILayer so that the 1 << NavUILayer masks on the managers,
            // the drag manager and the UI tooltip layer all match it.
            g.layer = NavUILayer;
            return g;
        }
    }
}
