/*
 * Builds the whole harbour level in code, from nothing, each time BuildHarbor runs. It first
 * creates the shared bus, state, coordinator, collider priorities and pathfinding. It then builds
 * each screen's manager and GUI components through the Manager, Comp, WireChildren and InCell
 * helpers, and hands the managers to the coordinator. Two static fields carry state across the
 * helpers: harborCell numbers the pointer cells, and harborLevelLoaded collects the objects that
 * must hear the level load. The level object is built last from that list. Reflection fills
 * fields, children and callbacks by name, so renaming an enum value, field or method changes what
 * gets built or wired, without any compile error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Harbour part: the Harbor level as its scene held it. The city view (background, the four
    /// buildings with their buttons, the sail-away button, the calendar, the menu and help
    /// buttons), the harbour's state and event bus, each building's screen (tavern, merchant,
    /// newspaper and jobs board, shipwright and ship upgrades) with its manager, singleton and GUI
    /// components, colliders and text meshes, the quests and the tooltips.
    /// Everything is built under inactive roots and switched on at the end, the level's
    /// LevelBehaviour last, so that each Awake/OnEnable finds the objects it looks for.
    /// </summary>
    public static partial class Scenes
    {
        const int HarborUILayer = 5;        // the screens' GUI components
        const int HarborBuildingLayer = 8;  // the city view's buildings

        // Each clickable object gets its own cell of the screen so that clicks reach it alone.
        static int harborCell;
        /// <summary>
        /// Objects whose components must hear the level load. Manager, the background, the
        /// notifications handler and the quest builders fill it while the level is built.
        /// BuildHarbor copies it into the level at the end and clears it at the start, so a second
        /// build never carries objects from the first.
        /// </summary>
        static readonly List<GameObject> harborLevelLoaded = new List<GameObject>();

        /// <summary>
        /// Order matters here: bus, state and coordinator first, then colliders, navigation data,
        /// singletons, background, screens, quests and tooltips. The root is switched on only after
        /// all of them exist, and the level object comes after that.
        /// </summary>
        static partial void BuildHarbor()
        {
            // Resetting the counter puts the first clickable object of every build in cell 0, the
            // top-left one, at (-9, 5).
            harborCell = 0;
            harborLevelLoaded.Clear();
            // Camera.main is read once and handed to every manager and to the tooltips; if no
            // camera is tagged main this is null for all of them.
            Camera camera = Camera.main;

            var root = new GameObject("Harbor");
            // While the root is inactive, none of the components added below runs Awake or
            // OnEnable, so their fields can be set in any order first.
            root.SetActive(false);
            Transform r = root.transform;

            // The harbour's event bus, state and coordinator.
            HarborEventManager events = Node("HarborEventManager", r).AddComponent<HarborEventManager>();
            HarborGameManager game = Node("HarborGameManager", r).AddComponent<HarborGameManager>();
            HarborGUICoordinator coordinator = Node("HarborGUICoordinator", r).AddComponent<HarborGUICoordinator>();
            // The coordinator receives the bus and the game manager here; the screens' managers
            // are assigned to it further down as each builder returns.
            coordinator.EventManager = events;
            coordinator.HarborManager = game;

            // What the pointer is over, by layer priority: the screens block the buildings.
            ColliderManager colliders = Node("ColliderManager", r).AddComponent<ColliderManager>();
            // The list is in priority order: a hit on the GUI layer (5) stops the search, while
            // the buildings' layer (8) does not block whatever lies below it.
            colliders.MasksPriority = new List<ColliderManager.MaskItem> {
                new ColliderManager.MaskItem { Mask = 1 << HarborUILayer, BlocksLowerLayers = true },
                new ColliderManager.MaskItem { Mask = 1 << HarborBuildingLayer, BlocksLowerLayers = false },
            };

            // The static winds table (the jobs board's days to a destination read its speed
            // bonuses), filled once whichever level comes first.
            NavFillWinds();
            // The sea's graph, for the routes of the jobs (days to a quest's destination).
            VisibilityGraphData graph = NavGraphData();
            // FindObjectOfType only sees active objects, so a DBUtils that lives outside the scene
            // or is inactive gets no graph. The graph is then still handed to the pathfinding
            // component below.
            DBUtils dbUtils = UnityEngine.Object.FindObjectOfType<DBUtils>();
            if (dbUtils != null)
                dbUtils.GraphData = graph;
            VisibilityGraphPathfinding pathfinding = Node("Pathfinding", r).AddComponent<VisibilityGraphPathfinding>();
            pathfinding.GraphData = graph;
            // The sea areas sit under their own node, below the inactive root, like everything
            // else here.
            AddSeaAreas(Node("SeaAreas", r), graph);

            BuildHarborSingletons(r);
            // The coordinator and the game manager share one background controller; the game
            // manager reads it from the coordinator's field right after it is set.
            coordinator.HarborBack = BuildHarborBackground(r, game);
            game.HarborBack = coordinator.HarborBack;

            coordinator.TavernGUI = BuildTavern(r, camera);
            coordinator.MerchantGUI = BuildMerchant(r, camera);
            coordinator.NewspaperGUI = BuildNewspaper(r, camera);
            coordinator.JobsGUI = BuildJobs(r, camera);
            coordinator.JobsGUI.Pathfinding = pathfinding;
            coordinator.ShipwrightGUI = BuildShipwright(r, camera);
            // The upgrades screen gets the shipwright's manager, so it has to be built after the
            // shipwright.
            coordinator.ShipUpgradesGUI = BuildShipUpgrades(r, camera, coordinator.ShipwrightGUI);
            BuildHarborQuests(r).Pathfinding = pathfinding;
            BuildHarborTooltips(r, camera);
            AddNavReport(r, camera);

            // Activating the root runs Awake/OnEnable on everything built above, while the level
            // object below does not exist yet.
            root.SetActive(true);

            // The level itself, last: its Awake tells the LevelManager that the level is loaded.
            var levelObject = new GameObject("HarborLevel");
            // The level object is a separate root, kept inactive until both registration lists are
            // set, so its Awake reads the filled lists.
            levelObject.SetActive(false);
            LevelBehaviour level = levelObject.AddComponent<LevelBehaviour>();
            level.levelType = LevelManager.LevelType.Harbor;
            // A copy of the static list, so the Clear at the next BuildHarbor cannot empty the
            // level's own list.
            level.RegisteredToLevelLoaded = new List<GameObject>(harborLevelLoaded);
            level.RegisteredToLevelUnloaded = ReceiversOf(harborLevelLoaded, "OnLevelUnloaded");
            // Switching it on last makes the level's Awake run after every harbour component has
            // already woken.
            levelObject.SetActive(true);
        }

        // ---------------------------------------------------------------- the city view

        static HarborBackgroundController BuildHarborBackground(Transform r, HarborGameManager game)
        {
            // Builds the city view: the background controller with its day/night and animated
            // backgrounds, a hover/click sound pair per building, the four clickable buildings,
            // their highlight art and the newspaper boy. Only the day background starts visible.
            // Both the background and the notifications handler are registered to hear the level
            // load.
            GameObject back = Node("HarborBackground", r);
            HarborBackgroundController controller = back.AddComponent<HarborBackgroundController>();
            // A layer mask, not a layer index: 1 << 8 = 256 selects only the buildings' layer.
            controller.Layer = 1 << HarborBuildingLayer;
            back.AddComponent<TooltipCache>();
            // The background object is the one registered, because its controller is the component
            // that must hear the level load.
            harborLevelLoaded.Add(back);

            controller.BackgroundObject = SpriteNode("Background", back.transform);
            controller.BackgroundNightObject = SpriteNode("BackgroundNight", back.transform);
            controller.BackgroundAnimatedObject = SpriteNode("BackgroundAnimated", back.transform);
            controller.BackgroundNightAnimatedObject = SpriteNode("BackgroundNightAnimated", back.transform);
            controller.BackgroundNightObject.SetActive(false);
            controller.BackgroundAnimatedObject.SetActive(false);
            controller.BackgroundNightAnimatedObject.SetActive(false);
            controller.LightBackground = Art("Harbor/LightBackground");
            controller.DarkBackground = Art("Harbor/DarkBackground");
            controller.TavernState = BuildingHighlightType.Default;
            controller.NewspaperState = BuildingHighlightType.Default;
            controller.MerchantState = BuildingHighlightType.Default;
            controller.ShipwrightState = BuildingHighlightType.Default;

            // The handler is created under the harbour root, not under the background, and every
            // building button below gets a reference to it.
            HarborNotificationsHandler notifications = Node("HarborNotificationsHandler", r).AddComponent<HarborNotificationsHandler>();
            harborLevelLoaded.Add(notifications.gameObject);

            controller.BuildingSounds = Node("HarborBuildingsSound", back.transform).AddComponent<HarborBuildingsSound>();
            // One sound child per HarborItem value, each with two AudioSources: one for hover and
            // one for click. Adding a value to the enum adds its sounds without any change here.
            foreach (HarborBackgroundController.HarborItem item in Enum.GetValues(typeof(HarborBackgroundController.HarborItem)))
            {
                GameObject s = Node("Sound" + item, controller.BuildingSounds.transform);
                controller.BuildingSounds.Sounds.Add(new BuildingSound { Building = item, OnHover = s.AddComponent<AudioSource>(), OnClick = s.AddComponent<AudioSource>() });
            }

            // The buildings stand on one row at x = -6, -2, 2 and 6. With their 3x3 colliders,
            // each box spans x±1.5, which leaves a one-unit gap between neighbours, so no two
            // buildings overlap under the pointer.
            controller.TavernButton = Building(back.transform, "Tavern", HarborBackgroundController.HarborItem.Tavern, "HARBOR_00", notifications, new Vector2(-6, 1));
            controller.NewspaperButton = Building(back.transform, "Newspaper", HarborBackgroundController.HarborItem.Newspaper, "HARBOR_01", notifications, new Vector2(-2, 1));
            controller.MerchantButton = Building(back.transform, "Merchant", HarborBackgroundController.HarborItem.Merchant, "HARBOR_02", notifications, new Vector2(2, 1));
            controller.ShipwrightButton = Building(back.transform, "Shipwright", HarborBackgroundController.HarborItem.Shipwright, "HARBOR_03", notifications, new Vector2(6, 1));

            // Each building's art, day and night, shown while it is hovered or open.
            controller.TavernObject = SpriteNode("TavernArt", back.transform);
            controller.NewspaperObject = SpriteNode("NewspaperArt", back.transform);
            controller.MerchantObject = SpriteNode("MerchantArt", back.transform);
            controller.ShipwrightObject = SpriteNode("ShipwrightArt", back.transform);
            controller.TavernNightObject = SpriteNode("TavernNightArt", back.transform);
            controller.NewspaperNightObject = SpriteNode("NewspaperNightArt", back.transform);
            controller.MerchantNightObject = SpriteNode("MerchantNightArt", back.transform);
            controller.ShipwrightNightObject = SpriteNode("ShipwrightNightArt", back.transform);
            // All eight highlight sprites start hidden; per the note above, they appear only while
            // a building is hovered or open.
            foreach (GameObject art in new[] { controller.TavernObject, controller.NewspaperObject, controller.MerchantObject, controller.ShipwrightObject,
                controller.TavernNightObject, controller.NewspaperNightObject, controller.MerchantNightObject, controller.ShipwrightNightObject })
                art.SetActive(false);

            GameObject boy = Node("NewspaperBoy", back.transform);
            // The animator is added to a list on the controller, so more newspaper-boy animators
            // could sit beside this one.
            controller.NewspaperBoyAnimators.Add(boy.AddComponent<Animator>());
            return controller;
        }

        /// <summary>
        /// Makes one clickable building: a sprite, a 3x3 collider on the buildings' layer, and a
        /// tooltip with the given ID. It also sets the state sprites loaded from
        /// "Harbor/&lt;name&gt;Active", "Inactive" and "Disabled", plus the shared star sprites for
        /// levels 1 to 3.
        /// </summary>
        static HarborButtonComponent Building(Transform parent, string name, HarborBackgroundController.HarborItem item, string tooltip,
            HarborNotificationsHandler notifications, Vector2 position)
        {
            GameObject b = Node(name, parent);
            // The layer is set before any child is made, so the Notification, Overlay and Level
            // children below inherit layer 8 through Node.
            b.layer = HarborBuildingLayer;
            // A world position. The parent's local transform stays at its origin, so for example
            // the Tavern lands at (-6, 1, 0).
            b.transform.position = new Vector3(position.x, position.y, 0);
            b.AddComponent<SpriteRenderer>();
            BoxCollider2D box = b.AddComponent<BoxCollider2D>();
            box.size = new Vector2(3, 3);
            b.AddComponent<TooltipComponent>();
            HarborButtonComponent button = b.AddComponent<HarborButtonComponent>();
            button.NotificationsHandler = notifications;
            button.BuildingType = item;
            button.TooltipID = tooltip;
            button.Active = Art("Harbor/" + name + "Active");
            button.Inactive = Art("Harbor/" + name + "Inactive");
            button.Disabled = Art("Harbor/" + name + "Disabled");
            button.Level1Stars = Art("Harbor/Level1Stars");
            button.Level2Stars = Art("Harbor/Level2Stars");
            button.Level3Stars = Art("Harbor/Level3Stars");
            // The notification marker and the overlay start hidden; the button component decides
            // when to show them.
            button.Notification = SpriteNode("Notification", b.transform);
            button.Notification.SetActive(false);
            button.Overlay = SpriteNode("Overlay", b.transform);
            button.Overlay.SetActive(false);
            button.Level = SpriteNode("Level", b.transform).GetComponent<SpriteRenderer>();
            button.LevelBack = SpriteNode("LevelBack", b.transform).GetComponent<SpriteRenderer>();
            return button;
        }

        // ---------------------------------------------------------------- the screens' resources

        static void BuildHarborSingletons(Transform r)
        {
            // Creates every GUI singleton that the harbour screens read: texts, format patterns,
            // colours and sprite tables. Each table is built by walking an enum, so it holds one
            // entry per enum value, in value order. Art returns null for any missing sprite path;
            // that leaves the entry's slot empty but keeps the entry.
            Transform s = Node("Singletons", r).transform;

            TavernGUISingleton tavern = Node("TavernGUISingleton", s).AddComponent<TavernGUISingleton>();
            // The "{0}/{1}" strings are string.Format patterns with two slots, for example current
            // and maximum: 7 and 10 give "7/10".
            tavern.CaptainHPString = "{0}/{1}";
            tavern.CaptainXPString = "{0}/{1}";
            tavern.PrestigeUsedString = "{0}/{1}";
            tavern.FireButtonText = "Fire";
            tavern.HireButtonText = "Hire";
            tavern.ReHireButtonText = "Rehire";
            tavern.LetGoButtonText = "Let go";
            tavern.ConfirmPopupTitle = "Let {0} go?";
            tavern.FirePrestigeBonusText = "-1";
            tavern.RehirePrestigeBonusText = "+1";
            // One entry per building, in the same four as the city view's buttons, each with the
            // name and description shown for it.
            tavern.BuildingElements = new[] {
                new BuildingInfo { Building = HarborBackgroundController.HarborItem.Tavern, Name = "Tavern", Description = "Hire and fire your crew." },
                new BuildingInfo { Building = HarborBackgroundController.HarborItem.Newspaper, Name = "Newspaper", Description = "The news and the jobs of the city." },
                new BuildingInfo { Building = HarborBackgroundController.HarborItem.Merchant, Name = "Merchant", Description = "Buy and sell supplies." },
                new BuildingInfo { Building = HarborBackgroundController.HarborItem.Shipwright, Name = "Shipwright", Description = "Buy, repair and upgrade ships." },
            };

            BuildCrewSingletons(s);
            Node("TavernClassTabSingleton", s).AddComponent<TavernClassTabSingleton>();
            Node("TavernCrewSlotSingleton", s).AddComponent<TavernCrewSlotSingleton>();
            BuildShipGUISingleton(s);
            TraitLooks(Node("TraitGUISingleton", s).AddComponent<TraitGUISingleton>());
            // The dice looks that the tavern's dice read (the combat screen holds the same object).
            CombatGUISingleton combat = Node("CombatGUISingleton", s).AddComponent<CombatGUISingleton>();
            var dice = new List<DiceGUIElements>();
            var switchers = new List<DiceSwitcherInfo>();
            // One die-look entry and one switcher per face type. For each face, the sprite path is
            // "Dice/<face>" and the switcher's parameter name is "_<face>".
            foreach (NewCombatDice.FaceType face in Enum.GetValues(typeof(NewCombatDice.FaceType)))
            {
                dice.Add(new DiceGUIElements { FaceType2 = face, SmallDiceSide = Art("Dice/" + face) });
                switchers.Add(new DiceSwitcherInfo { Side = face, SideParamName = "_" + face });
            }
            combat.DiceElements = dice.ToArray();
            combat.DiceSwitchers = switchers.ToArray();
            Node("JournalGUISingleton", s).AddComponent<JournalGUISingleton>();
            JobsGUISingleton jobs = Node("JobsGUISingleton", s).AddComponent<JobsGUISingleton>();
            // Reflection fills every public Sprite field of the jobs singleton from "Jobs/<field
            // name>". A new Sprite field therefore loads its art with no change here, as long as a
            // sprite of that name exists.
            foreach (var f in typeof(JobsGUISingleton).GetFields().Where(f => f.FieldType == typeof(Sprite)))
                f.SetValue(jobs, Art("Jobs/" + f.Name));
            foreach (QuestsSpecsDB.QuestType type in Enum.GetValues(typeof(QuestsSpecsDB.QuestType)))
                jobs.QuestElements.Add(new QuestGUIElements { Quest = type, Icon = Art("Jobs/Quest" + type), DurationStringPattern = "{0} days" });
            foreach (QuestsSpecsDB.QuestPrerequisiteType type in Enum.GetValues(typeof(QuestsSpecsDB.QuestPrerequisiteType)))
                jobs.PrerequisiteElements.Add(new PrerequisiteGUIElements { Prerequisite = type, Icon = Art("Jobs/Prerequisite" + type) });
            foreach (QuestsSpecsDB.QuestRewardType type in Enum.GetValues(typeof(QuestsSpecsDB.QuestRewardType)))
                jobs.RewardElements.Add(new RewardGUIElements { Reward = type, Icon = Art("Jobs/Reward" + type), IconCompleted = Art("Jobs/Reward" + type + "Completed"), TextEffectFormat = "+{0}" });
            // The value 4 is passed on as the minimum digit count for the big-number back; how it
            // is applied belongs to the jobs screen.
            jobs.MinRewardDigitsForBigNumberBack = 4;
            jobs.NumberActive = Color.white;
            jobs.NumberInactive = Color.gray;
            jobs.ActiveButtonColor = Color.white;
            jobs.InactiveButtonColor = Color.gray;
            jobs.DisabledButtonColor = Color.gray;
            jobs.AcceptButtonText = "Accept";
            jobs.AcceptedButtonText = "Accepted";
            jobs.OngoingButtonText = "Ongoing";
            jobs.RewardButtonText = "Reward";
            jobs.RewardedButtonText = "Rewarded";
            jobs.FailButtonText = "Failed";
            jobs.PrerequisitesTitle = "Requirements";
            jobs.AbandonText = "Abandon";
            Node("PostQuestGUISingleton", s).AddComponent<PostQuestGUISingleton>();
            Node("TutorialPopupGUISingleton", s).AddComponent<TutorialPopupGUISingleton>();

            MerchantGUISingleton merchant = Node("MerchantGUISingleton", s).AddComponent<MerchantGUISingleton>();
            merchant.BuyString = "Buy";
            merchant.BuyReturnString = "Return";
            merchant.SellString = "Sell";
            merchant.SellReturnString = "Return";
            // %PRICE% is a token the merchant screen replaces, not a string.Format slot.
            merchant.BarrelPriceHeader = "Price: %PRICE%";

            NewspaperGUISingleton news = Node("NewspaperGUISingleton", s).AddComponent<NewspaperGUISingleton>();
            news.NewsTabText = "News";
            news.JobsTabText = "Jobs";
            news.CloseTabText = "Close";

            ShipwrightGUISingleton shipwright = Node("ShipwrightGUISingleton", s).AddComponent<ShipwrightGUISingleton>();
            shipwright.BuyButtonTitle = "Buy";
            shipwright.RepairButtonTitle = "Repair";
            shipwright.RequirementsTitle = "Requirements";
            shipwright.ResearchText = "Research";
            shipwright.ResearchingText = "Researching";
            shipwright.NotResearchableText = "Not researchable";
            shipwright.ShortDateString = "{0}/{1}/{2}";
            shipwright.UpgradeCostDurationText = "{0} days, {1}$";
            // One slot per ship quality value, indexed by the quality's position in the enum; the
            // slots are left empty here.
            shipwright.ShipQualityIcons = new Sprite[Enum.GetValues(typeof(ShipsDB.ShipQualityType)).Length];
            var shipElements = new List<ShipGUIElements>();
            // One look per ship type, with a big and a small image, from "Ships/<type>" and
            // "Ships/<type>Small".
            foreach (ShipsDB.ShipType ship in Enum.GetValues(typeof(ShipsDB.ShipType)))
                shipElements.Add(new ShipGUIElements { ShipType = ship, Image = Art("Ships/" + ship), SmallImage = Art("Ships/" + ship + "Small") });
            shipwright.ShipElements = shipElements.ToArray();

            ShipUpgradesGUISingleton upgrades = Node("ShipUpgradesGUISingleton", s).AddComponent<ShipUpgradesGUISingleton>();
            upgrades.ResearchText = "Research";
            upgrades.ResearchingText = "Researching until ";
            upgrades.NotResearchableText = "Not researchable";
            upgrades.MetRequirementIconAlpha = 1f;
            upgrades.UnmetRequirementIconAlpha = 0.5f;
            foreach (ShipsDB.ShipUpgradeType upgrade in Enum.GetValues(typeof(ShipsDB.ShipUpgradeType)))
                upgrades.Upgrades.Add(new ShipUpgradeGUIElements { Upgrade = upgrade, InShipSelected = Art("Upgrades/" + upgrade), InShipUnselected = Art("Upgrades/" + upgrade) });
            foreach (ShipUpgradesGUIManager.RequirementType req in Enum.GetValues(typeof(ShipUpgradesGUIManager.RequirementType)))
                upgrades.Requirement.Add(new ShipUpgradesGUISingleton.RequirementGUIElements { Requirement = req, Requirement2 = (ShipwrightGUIManager.UpgradeRequirementType)(int)req, Icon = Art("Upgrades/Requirement" + req) });
            var prefabs = new List<Transform>();
            // One inactive node per ship type, in enum order, so ShipPrefabs[i] belongs to the
            // i-th ship type that Enum.GetValues returns.
            foreach (ShipsDB.ShipType ship in Enum.GetValues(typeof(ShipsDB.ShipType)))
            {
                GameObject model = Node("ShipModel" + ship, s);
                model.SetActive(false);
                prefabs.Add(model.transform);
            }
            upgrades.ShipPrefabs = prefabs.ToArray();
        }

        /// <summary>Each trait's icons, which the tavern's and the sea map's panels show.</summary>
        static void TraitLooks(TraitGUISingleton traits)
        {
            // Four icons per trait (small, small selected, big, big selected), found by suffixing
            // the trait's name under "Traits/".
            foreach (CrewTraitSpecsDB.CrewTraitType trait in Enum.GetValues(typeof(CrewTraitSpecsDB.CrewTraitType)))
                traits.Elements.Add(new TraitGUIElements { Type = trait, Icon = Art("Traits/" + trait), IconSelected = Art("Traits/" + trait + "Selected"),
                    BigIcon = Art("Traits/" + trait + "Big"), BigIconSelected = Art("Traits/" + trait + "BigSelected") });
        }

        /// <summary>The crew's, captain's, skills' and inventory's art, which the tavern and the sea map's panels read.</summary>
        static void BuildCrewSingletons(Transform s)
        {
            // One nation icon per NationType, using the same sprite for active and inactive. A
            // separate no-nation entry is appended after them.
            CrewGUISingleton crew = Node("CrewGUISingleton", s).AddComponent<CrewGUISingleton>();
            foreach (NationDB.NationType nation in Enum.GetValues(typeof(NationDB.NationType)))
                crew.NationIcons.Add(new NationalityGUIElements { Nation = nation, IconActive = Art("Nations/" + nation), IconInactive = Art("Nations/" + nation) });
            crew.NationIcons.Add(new NationalityGUIElements { Nation = Utils.Nationality.NoNation, IconActive = Art("Nations/None"), IconInactive = Art("Nations/None") });
            // Four looks per crew class, from "Classes/<class>", "<class>Big",
            // "<class>TabSelected" and "<class>Tab".
            foreach (CrewClassDB.ClassType cls in Enum.GetValues(typeof(CrewClassDB.ClassType)))
                crew.ClassIcons.Add(new ClassGUIElements { Class = cls, TooltipImage = Art("Classes/" + cls), BigImage = Art("Classes/" + cls + "Big"),
                    SelectedTabUp = Art("Classes/" + cls + "TabSelected"), UnselectedTabUp = Art("Classes/" + cls + "Tab") });
            // The bonus line that each compartment gives a member's tooltip.
            foreach (ShipsDB.ShipCompartmentType compartment in Enum.GetValues(typeof(ShipsDB.ShipCompartmentType)))
                crew.CompartmentElements.Add(new CompartmentTooltipGUIElements { Compartment = compartment, TooltipID = "COMPARTMENTBONUS_" + compartment });

            CaptainGUISingleton captain = Node("CaptainGUISingleton", s).AddComponent<CaptainGUISingleton>();
            captain.HPText = "{0}/{1}";
            captain.XPText = "{0}/{1}";
            // Four portraits per context, indexed 0 to 3 by age. The paths run
            // "Captain/Navigation0" to "Captain/Navigation3", and the same for Harbor and Combat.
            captain.NavigationPortraits = new Sprite[4];
            captain.HarborPortraits = new Sprite[4];
            captain.CombatPortraits = new Sprite[4];
            for (int age = 0; age < 4; age++)
            {
                captain.NavigationPortraits[age] = Art("Captain/Navigation" + age);
                captain.HarborPortraits[age] = Art("Captain/Harbor" + age);
                captain.CombatPortraits[age] = Art("Captain/Combat" + age);
            }

            Node("StateGUISingleton", s).AddComponent<StateGUISingleton>();
            SkillsGUISingleton skills = Node("SkillsGUISingleton", s).AddComponent<SkillsGUISingleton>();
            // The four branch lists grow in step, one entry per skill, so the same index in each
            // list refers to the same skill.
            foreach (SkillsDB.SkillType skill in Enum.GetValues(typeof(SkillsDB.SkillType)))
            {
                skills.UnselectedBranchIcons.Add(Art("Skills/" + skill));
                skills.SelectedBranchIcons.Add(Art("Skills/" + skill + "Selected"));
                skills.SmallUnselectedBranchIcons.Add(Art("Skills/" + skill + "Small"));
                skills.SmallSelectedBranchIcons.Add(Art("Skills/" + skill + "SmallSelected"));
            }
            foreach (SkillsDB.SkillLevelType level in Enum.GetValues(typeof(SkillsDB.SkillLevelType)))
            {
                // Each skill level loads one sprite and shares it across all six level-icon lists.
                Sprite icon = Art("Skills/" + level);
                skills.InactiveUnselectedSkillLevelIcons.Add(icon);
                skills.InactiveSelectedSkillLevelIcons.Add(icon);
                skills.ActiveUnselectedSkillLevelIcons.Add(icon);
                skills.ActiveSelectedSkillLevelIcons.Add(icon);
                skills.SmallUnselectedSkillLevelIcons.Add(icon);
                skills.SmallSelectedSkillLevelIcons.Add(icon);
            }
            foreach (CrewClassDB.WorkingSkillType working in Enum.GetValues(typeof(CrewClassDB.WorkingSkillType)))
            {
                skills.SelectedWorkingSkillIcons.Add(Art("Skills/" + working + "Selected"));
                skills.UnselectedWorkingSkillIcons.Add(Art("Skills/" + working));
            }
            // The postfixes hold %LEVEL%, %COST% and %PREVSKILL% tokens for the skills screen to
            // replace; PointsLeft is a string.Format pattern, so 3 gives "3 skill points left".
            skills.UnlockSkillButtonText = "Unlock";
            skills.ActivateSkillButtonText = "Activate";
            skills.UnlockBranchButtonText = "Choose";
            skills.UnlockedSkillNamePostfix = " (at level %LEVEL%)";
            skills.SkillCostPostfix = " (%COST% points)";
            skills.SkillRequiredPostfix = " (needs %PREVSKILL%)";
            skills.PointsLeft = "{0} skill points left";

            Node("ResourcesGUISingleton", s).AddComponent<ResourcesGUISingleton>();
            Node("InventoryGUISingleton", s).AddComponent<InventoryGUISingleton>();
        }

        // ---------------------------------------------------------------- tavern

        static TavernGUIManager BuildTavern(Transform r, Camera camera)
        {
            // Builds the tavern screen. City-view controls sit directly under the manager and stay
            // visible. Everything else goes into one hidden window that the manager shows.
            // Components are wired by GUI type and UIIndex. Clickable ones get their own pointer
            // cell, and trait icons inside detail panels get cells as well. Finally the help
            // highlights, the dragged-crew box and the fire-box highlight are added.
            TavernGUIManager m = Manager<TavernGUIManager>(r, "TavernGUIManager", camera);
            // Three trait-scroll pairs use UIIndex 0 and 1 under the same GUI type (six
            // components, two index values), so duplicates must be allowed.
            m.AllowDuplicateComponents = true;   // the three trait scrolls share their indices
            m.SailAwayHighlight = BuildingHighlightType.Default;
            m.IDOnlyForcedCrew = -1;
            m.TraitSlots = 3;
            m.DiceTooltipDelay = 0.5f;
            Transform t = m.transform;
            var TT = typeof(TavernGUIManager.TavernGUIType);

            // In the city view: sail away, calendar, the menu and the harbour's help.
            Comp<HarborSailAwayGUIComponent>(t, "SailAway", m, TavernGUIManager.TavernGUIType.SailAwayButton, 0, true);
            Comp<HarborCalendarGUIComponent>(t, "Calendar", m, TavernGUIManager.TavernGUIType.Calendar, 0, false);
            Comp<TavernPauseMenuGUIComponent>(t, "MenuButton", m, TavernGUIManager.TavernGUIType.MainMenuButton, 0, true);
            Comp<TavernHelpGUIComponent>(t, "HarborHelp", m, TavernGUIManager.TavernGUIType.HelpButton, 0, true);

            // The tavern's window, hidden until the tavern opens (its components join the manager
            // when it first shows).
            GameObject window = Node("TavernWindow", t);
            window.SetActive(false);
            // The window is the only object the manager toggles; anything under t but outside it
            // is not affected.
            m.GUIObjects = new[] { window };
            Transform w = window.transform;
            // The tavern's help button shares the HelpButton type with the city-view one, so it
            // takes UIIndex 1 to tell them apart.
            Comp<TavernHelpGUIComponent>(w, "TavernHelp", m, TavernGUIManager.TavernGUIType.HelpButton, 1, true);
            Comp<TavernNoUpdateGUIComponent>(w, "ClickShield", m, TavernGUIManager.TavernGUIType.ClickShield, 0, false);

            TavernConfirmPopupGUIComponent popup = Comp<TavernConfirmPopupGUIComponent>(w, "ConfirmPopup", m, TavernGUIManager.TavernGUIType.ConfirmPopup, 0, false);
            OkCancel(w, "TavernOK", m, TavernOKCancelButtonGUIComponent.ButtonType.Confirm, 0);
            OkCancel(w, "TavernCancel", m, TavernOKCancelButtonGUIComponent.ButtonType.Cancel, 1);
            // The popup's yes and no buttons are its children, so they hide with it. They continue
            // the numbering at 2 and 3 after the window's own OK/Cancel at 0 and 1, all under the
            // ConfirmCancelButton type.
            OkCancel(popup.transform, "PopupYes", m, TavernOKCancelButtonGUIComponent.ButtonType.Confirm, 2);
            OkCancel(popup.transform, "PopupNo", m, TavernOKCancelButtonGUIComponent.ButtonType.Cancel, 3);

            // Slot counts for the boxes built below: 5 crew for hire, 12 hired slots, 5 fired
            // slots, and 3 dice per die row.
            const int forHire = 5, hired = 12, fired = 5, dice = 3;
            for (int i = 0; i < forHire; i++)
                CrewBox(w, "ForHire" + i, m, TavernGUIManager.TavernGUIType.CrewMemberForHire, i);
            for (int i = 0; i < hired; i++)
            {
                // Each hired index gets both a crew box and a slot with the same UIIndex, so box i
                // and slot i refer to one position.
                CrewBox(w, "Hired" + i, m, TavernGUIManager.TavernGUIType.CrewMemberHired, i);
                Comp<TavernCrewSlotGUIComponent>(w, "HiredSlot" + i, m, TavernGUIManager.TavernGUIType.CrewSlotHired, i, false);
            }
            for (int i = 0; i < fired; i++)
            {
                Comp<TavernFiredSlotGUIComponent>(w, "Fired" + i, m, TavernGUIManager.TavernGUIType.CrewSlotFired, i, true, typeof(TooltipCrewComponent));
            }
            // The trait icons show their tooltip under the pointer: each has its collider.
            Comp<TavernCrewDetailGUIComponent>(w, "ForHireDetail", m, TavernGUIManager.TavernGUIType.CrewDetailForHire, 0, false).UISpritesTrait.ForEach(InCell);
            Comp<TavernCrewDetailGUIComponent>(w, "HiredDetail", m, TavernGUIManager.TavernGUIType.CrewDetailHired, 0, false).UISpritesTrait.ForEach(InCell);
            for (int i = 0; i < dice; i++)
            {
                Comp<TavernDiceGUIComponent>(w, "ForHireDice" + i, m, TavernGUIManager.TavernGUIType.DiceForHire, i, true);
                Comp<TavernDiceGUIComponent>(w, "HiredDice" + i, m, TavernGUIManager.TavernGUIType.DiceHired, i, true);
                Comp<TavernDiceGUIComponent>(w, "CaptainDice" + i, m, TavernGUIManager.TavernGUIType.CaptainDice, i, true);
            }

            // One tab per class that the tavern hires.
            CrewClassDB.ClassType[] tabs = { CrewClassDB.ClassType.Harpooner, CrewClassDB.ClassType.Sailor, CrewClassDB.ClassType.Scientist,
                CrewClassDB.ClassType.Craftsman, CrewClassDB.ClassType.CabinBoy };
            // The tab's UIIndex is its position in this array, from Harpooner at 0 to CabinBoy at
            // 4, and Class records which class it selects.
            for (int i = 0; i < tabs.Length; i++)
            {
                TavernClassTabGUIComponent tab = Comp<TavernClassTabGUIComponent>(w, "Tab" + tabs[i], m, TavernGUIManager.TavernGUIType.ClassTab, i, true);
                tab.Class = tabs[i];
            }

            Comp<TavernCaptainGUIComponent>(w, "CaptainPanel", m, TavernGUIManager.TavernGUIType.CaptainPanel, 0, false).UISpritesTrait.ForEach(InCell);
            CrewClassDB.ClassType[] levelUps = { CrewClassDB.ClassType.Harpooner, CrewClassDB.ClassType.Sailor, CrewClassDB.ClassType.Scientist, CrewClassDB.ClassType.Craftsman };
            // Same layout as the tabs, without CabinBoy, so indices 0 to 3 match the first four
            // tabs' classes.
            for (int i = 0; i < levelUps.Length; i++)
            {
                TavernCaptainLevelUpGUIComponent up = Comp<TavernCaptainLevelUpGUIComponent>(w, "LevelUp" + levelUps[i], m, TavernGUIManager.TavernGUIType.CaptainLevelUp, i, true);
                up.Class = levelUps[i];
                // Nothing in the tavern shows them: the scene held them hidden.
                up.gameObject.SetActive(false);
            }
            Comp<TavernPrestigeUsedGUIComponent>(w, "PrestigeUsed", m, TavernGUIManager.TavernGUIType.PrestigeUsed, 0, false);

            // Fire and hire share one GUI type and differ by UIIndex, 0 and 1, and by buttonType.
            TavernFireHireButtonGUIComponent fire = Comp<TavernFireHireButtonGUIComponent>(w, "FireButton", m, TavernGUIManager.TavernGUIType.FireHireButton, 0, true);
            fire.buttonType = TavernFireHireButtonGUIComponent.ButtonType.Fire;
            TavernFireHireButtonGUIComponent hire = Comp<TavernFireHireButtonGUIComponent>(w, "HireButton", m, TavernGUIManager.TavernGUIType.FireHireButton, 1, true);
            hire.buttonType = TavernFireHireButtonGUIComponent.ButtonType.Hire;

            string[] scrolls = { "Captain", "ForHire", "Hired" };
            // Six scroll components: for each owner, "<who>TraitsUp" at index 0 and
            // "<who>TraitsDown" at index 1. The two flags tell the owners apart, and Hired is the
            // case where both are false.
            foreach (string who in scrolls)
                for (int i = 0; i < 2; i++)
                {
                    TavernTraitScrollGUIComponent scroll = Comp<TavernTraitScrollGUIComponent>(w, who + (i == 0 ? "TraitsUp" : "TraitsDown"), m, TavernGUIManager.TavernGUIType.TraitScroll, i, true);
                    scroll.IsCaptain = who == "Captain";
                    scroll.ForHire = who == "ForHire";
                }

            // Help highlights for the tavern go under the manager itself, so they stay outside the
            // toggled window.
            HelpBlinks(m, t);

            // The box that follows the pointer while a member is dragged.
            m.DraggedCrewObject = Node("DraggedCrew", t);
            // This box is built by hand rather than through Comp, so it needs its manager, type,
            // index and children set here. It gets no tooltip component and no cell.
            var dragged = m.DraggedCrewObject.AddComponent<TavernCrewBoxGUIComponent>();
            dragged.Manager = m;
            dragged.GUIType = TavernGUIManager.TavernGUIType.NoUpdateGUI;
            // 99 lies outside the 0 to 11 range of the hired boxes, so the dragged box has an
            // index of its own.
            dragged.UIIndex = 99;
            WireChildren(dragged);
            // The dragged box has a small 0.4x0.4 collider at its own position, not a cell, and
            // starts hidden until a drag begins.
            m.DraggedCrewObject.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
            m.DraggedCrewObject.SetActive(false);
            // The highlight sits inside the window, so it hides whenever the tavern does.
            m.FireBoxHighlightObject = SpriteNode("FireBoxHighlight", w);
            return m;
        }

        /// <summary>
        /// A crew box is always clickable and carries the crew tooltip component, so Comp adds no
        /// second TooltipComponent when that type is one.
        /// </summary>
        static void CrewBox(Transform parent, string name, TavernGUIManager m, TavernGUIManager.TavernGUIType type, int index)
        {
            Comp<TavernCrewBoxGUIComponent>(parent, name, m, type, index, true, typeof(TooltipCrewComponent));
        }

        /// <summary>
        /// All OK and Cancel buttons share the ConfirmCancelButton type and tell each other apart
        /// by UIIndex; buttonType picks confirm or cancel.
        /// </summary>
        static void OkCancel(Transform parent, string name, TavernGUIManager m, TavernOKCancelButtonGUIComponent.ButtonType type, int index)
        {
            TavernOKCancelButtonGUIComponent b = Comp<TavernOKCancelButtonGUIComponent>(parent, name, m, TavernGUIManager.TavernGUIType.ConfirmCancelButton, index, true);
            b.buttonType = type;
        }

        // ---------------------------------------------------------------- merchant

        static MerchantGUIManager BuildMerchant(Transform r, Camera camera)
        {
            // Builds the merchant screen: one hidden window with the hold and cash texts and a row
            // of texts, icons and buy/sell buttons per resource. These are followed by confirm,
            // cancel and help. The four block settings are passed to the manager unchanged.
            MerchantGUIManager m = Manager<MerchantGUIManager>(r, "MerchantGUIManager", camera);
            m.BlockWaterAtBarrels = -1;
            m.BlockFoodAtBarrels = -1;
            m.BlockGrogAtBarrels = -1;
            m.BlockWoodAtBarrels = -1;
            GameObject window = Node("MerchantWindow", m.transform);
            window.SetActive(false);
            m.GUIObjects = new[] { window };
            Transform w = window.transform;

            Comp<MerchantTextGUIComponent>(w, "MerchantHold", m, MerchantGUIManager.MerchantGUIType.Hold, 0, false);
            Comp<MerchantTextGUIComponent>(w, "MerchantCash", m, MerchantGUIManager.MerchantGUIType.Cash, 0, false);
            foreach (ShipDB.ResourceType res in new[] { ShipDB.ResourceType.Water, ShipDB.ResourceType.Food, ShipDB.ResourceType.Grog, ShipDB.ResourceType.Wood })
            {
                // The UIIndex is the resource's enum value, not its position in this array, so the
                // manager can turn an index straight back into a ResourceType.
                int i = (int)res;
                Comp<MerchantTextGUIComponent>(w, "Barrels" + res, m, MerchantGUIManager.MerchantGUIType.BarrelsAmount, i, false);
                Comp<MerchantTextGUIComponent>(w, "Days" + res, m, MerchantGUIManager.MerchantGUIType.BarrelsDuration, i, false);
                Comp<MerchantTextGUIComponent>(w, "Price" + res, m, MerchantGUIManager.MerchantGUIType.BarrelsPrice, i, false);
                Comp<MerchantTextGUIComponent>(w, "BuyPrice" + res, m, MerchantGUIManager.MerchantGUIType.SingleBarrelBuyPrice, i, false);
                Comp<MerchantTextGUIComponent>(w, "SellPrice" + res, m, MerchantGUIManager.MerchantGUIType.SingleBarrelSellPrice, i, false);
                Comp<MerchantSpriteGUIComponent>(w, "Warning" + res, m, MerchantGUIManager.MerchantGUIType.BarrelsWarningIcon, i, false);
                Comp<MerchantSpriteGUIComponent>(w, "Icon" + res, m, MerchantGUIManager.MerchantGUIType.ResourceIcon, i, false);
                Comp<MerchantSpriteGUIComponent>(w, "BuyOverlay" + res, m, MerchantGUIManager.MerchantGUIType.BuyOverlay, i, false);
                // Only the buttons are clickable here; texts and sprites get no collider or cell.
                Comp<MerchantButtonGUIComponent>(w, "Buy" + res, m, MerchantGUIManager.MerchantGUIType.BuyButton, i, true);
                Comp<MerchantButtonGUIComponent>(w, "Sell" + res, m, MerchantGUIManager.MerchantGUIType.SellButton, i, true);
            }
            Comp<MerchantButtonGUIComponent>(w, "MerchantOK", m, MerchantGUIManager.MerchantGUIType.ConfirmButton, 0, true);
            Comp<MerchantButtonGUIComponent>(w, "MerchantCancel", m, MerchantGUIManager.MerchantGUIType.CancelButton, 0, true);
            Comp<MerchantButtonGUIComponent>(w, "MerchantHelp", m, MerchantGUIManager.MerchantGUIType.HelpButton, 0, true);
            return m;
        }

        // ---------------------------------------------------------------- newspaper and jobs

        static NewspaperGUIManager BuildNewspaper(Transform r, Camera camera)
        {
            // Builds the newspaper screen. It adds the component that writes the news, binds one
            // callback per news category to it, and fills a hidden window with the front page, the
            // two minor titles and the tab, close, map and help buttons.
            NewspaperGUIManager m = Manager<NewspaperGUIManager>(r, "NewspaperGUIManager", camera);
            // The news writer sits on the manager's own object, so it is registered for
            // level-loaded through that object.
            NewspaperHarborManager news = m.gameObject.AddComponent<NewspaperHarborManager>();
            // Each news category calls the manager's method that writes its stories.
            foreach (NewsDB.NewsCategory category in Enum.GetValues(typeof(NewsDB.NewsCategory)))
            {
                var callback = new NewsCallback { NewsType = category, Callback = new UnityEngine.Events.UnityEvent() };
                // Five categories map to their own methods; every other category, including any
                // added later, falls through to OnStoryNews.
                string method = category == NewsDB.NewsCategory.DefeatedPirate ? "OnKilledPirateNews"
                    : category == NewsDB.NewsCategory.NewPirate ? "OnNewPirateNews"
                    : category == NewsDB.NewsCategory.CapturedPirate ? "OnCapturedPirateNews"
                    : category == NewsDB.NewsCategory.GenericPirate ? "OnGenericPirateNews"
                    : category == NewsDB.NewsCategory.WhalingStations ? "OnWhalingStationsNews" : "OnStoryNews";
                // If the writer has no parameterless method of that name, Wire adds no listener.
                // The callback is still added to the list, with an empty event.
                Wire(callback.Callback, news, method);
                news.NewsCallbacks.Add(callback);
            }
            GameObject window = Node("NewspaperWindow", m.transform);
            window.SetActive(false);
            m.GUIObjects = new[] { window };
            Transform w = window.transform;
            Comp<NewspaperGUITextGUIComponent>(w, "NewsDate", m, NewspaperGUIManager.NewspaperGUIType.Date, 0, false);
            Comp<NewspaperGUITextGUIComponent>(w, "NewsTitle", m, NewspaperGUIManager.NewspaperGUIType.MainTitle, 0, false);
            Comp<NewspaperGUISpriteGUIComponent>(w, "NewsImage", m, NewspaperGUIManager.NewspaperGUIType.MainImage, 0, false);
            Comp<NewspaperGUITextGUIComponent>(w, "NewsSubtitle", m, NewspaperGUIManager.NewspaperGUIType.MainSubtitle, 0, false);
            for (int i = 0; i < 2; i++)
                Comp<NewspaperGUITextGUIComponent>(w, "NewsMinor" + i, m, NewspaperGUIManager.NewspaperGUIType.MinorTitle, i, false);
            Comp<NewspaperGUIButtonGUIComponent>(w, "NewsUpdateMap", m, NewspaperGUIManager.NewspaperGUIType.UpdateMapButton, 0, true);
            Comp<NewspaperGUIButtonGUIComponent>(w, "NewsClose", m, NewspaperGUIManager.NewspaperGUIType.CloseButton, 0, true);
            Comp<NewspaperGUIButtonGUIComponent>(w, "NewsTab", m, NewspaperGUIManager.NewspaperGUIType.NewsButton, 0, true);
            Comp<NewspaperGUIButtonGUIComponent>(w, "JobsTab", m, NewspaperGUIManager.NewspaperGUIType.JobsButton, 0, true);
            Comp<NewspaperGUISpriteGUIComponent>(w, "JobsOverlay", m, NewspaperGUIManager.NewspaperGUIType.JobsOverlay, 0, false);
            Comp<NewspaperGUIButtonGUIComponent>(w, "NewsHelp", m, NewspaperGUIManager.NewspaperGUIType.HelpButton, 0, true);
            return m;
        }

        static JobsGUIManager BuildJobs(Transform r, Camera camera)
        {
            // Builds the jobs board: a hidden window with the date and titles, two quest slots and
            // six reward/prerequisite items, followed by the tab, close and help buttons.
            JobsGUIManager m = Manager<JobsGUIManager>(r, "JobsGUIManager", camera);
            // FindObjectOfType only sees an active SoundManager; without one the field stays null.
            m.soundManager = UnityEngine.Object.FindObjectOfType<SoundManager>();
            GameObject window = Node("JobsWindow", m.transform);
            window.SetActive(false);
            m.GUIObjects = new[] { window };
            Transform w = window.transform;
            Comp<JobsSpriteGUIComponent>(w, "JobsBackground", m, JobsGUIManager.JobsGUIType.Background, 0, false);
            Comp<JobsTextGUIComponent>(w, "JobsDate", m, JobsGUIManager.JobsGUIType.Date, 0, false);
            Comp<JobsTextGUIComponent>(w, "JobsSubtitle", m, JobsGUIManager.JobsGUIType.Subtitle, 0, false);
            Comp<JobsTextGUIComponent>(w, "PrerequisiteTitle", m, JobsGUIManager.JobsGUIType.PrerequisiteTitle, 0, false);
            // Two quest slots on the board, each with three rewards and three prerequisites
            // (UIIndex / 3 is the slot, UIIndex % 3 the item).
            for (int i = 0; i < 2; i++)
            {
                Comp<JobsSpriteGUIComponent>(w, "QuestIcon" + i, m, JobsGUIManager.JobsGUIType.QuestIcon, i, false);
                Comp<JobsTextGUIComponent>(w, "QuestTitle" + i, m, JobsGUIManager.JobsGUIType.QuestTitle, i, false);
                Comp<JobsTextGUIComponent>(w, "QuestDescription" + i, m, JobsGUIManager.JobsGUIType.QuestDescription, i, false);
                Comp<JobsSpriteGUIComponent>(w, "QuestStatus" + i, m, JobsGUIManager.JobsGUIType.QuestStatusIcon, i, false);
                Comp<JobsSpriteGUIComponent>(w, "QuestAcceptOverlay" + i, m, JobsGUIManager.JobsGUIType.QuestAcceptOverlay, i, false);
                Comp<JobsTextGUIComponent>(w, "QuestDuration" + i, m, JobsGUIManager.JobsGUIType.QuestDuration, i, false);
                Comp<JobsButtonGUIComponent>(w, "Accept" + i, m, JobsGUIManager.JobsGUIType.QuestAcceptButton, i, true);
                Comp<JobsButtonGUIComponent>(w, "Abandon" + i, m, JobsGUIManager.JobsGUIType.AbandonButton, i, true);
            }
            // Six items serve two slots. For example, UIIndex 4 is slot 4 / 3 = 1, item 4 % 3 = 1,
            // so it is the second reward of the second quest.
            for (int i = 0; i < 6; i++)
            {
                Comp<JobsSpriteGUIComponent>(w, "QuestRewardIcon" + i, m, JobsGUIManager.JobsGUIType.QuestRewardIcon, i, false);
                Comp<JobsSpriteGUIComponent>(w, "QuestRewardBack" + i, m, JobsGUIManager.JobsGUIType.QuestRewardValueBack, i, false);
                Comp<JobsTextGUIComponent>(w, "QuestReward" + i, m, JobsGUIManager.JobsGUIType.QuestRewardValue, i, false);
                Comp<JobsSpriteGUIComponent>(w, "QuestPrerequisiteIcon" + i, m, JobsGUIManager.JobsGUIType.QuestPrerequisiteIcon, i, false);
                Comp<JobsSpriteGUIComponent>(w, "QuestPrerequisiteBack" + i, m, JobsGUIManager.JobsGUIType.QuestPrerequisiteValueBack, i, false);
                Comp<JobsTextGUIComponent>(w, "QuestPrerequisite" + i, m, JobsGUIManager.JobsGUIType.QuestPrerequisiteValue, i, false);
                Comp<JobsSpriteGUIComponent>(w, "QuestPrerequisiteStatus" + i, m, JobsGUIManager.JobsGUIType.QuestPrerequisiteStatusIcon, i, false);
                JobsTextGUIComponent effect = Comp<JobsTextGUIComponent>(w, "QuestRewardEffect" + i, m, JobsGUIManager.JobsGUIType.QuestRewardTextEffect, i, false);
                // UITextObject was filled by WireChildren inside Comp, so the object exists before
                // the outline is added to it.
                effect.UITextObject.AddComponent<TextOutline>();
            }
            Comp<JobsButtonGUIComponent>(w, "JobsNews", m, JobsGUIManager.JobsGUIType.NewsButton, 0, true);
            Comp<JobsButtonGUIComponent>(w, "JobsJobs", m, JobsGUIManager.JobsGUIType.JobsButton, 0, true);
            Comp<JobsButtonGUIComponent>(w, "JobsClose", m, JobsGUIManager.JobsGUIType.CloseButton, 0, true);
            Comp<JobsButtonGUIComponent>(w, "JobsHelp", m, JobsGUIManager.JobsGUIType.HelpButton, 0, true);
            return m;
        }

        // ---------------------------------------------------------------- shipwright and upgrades

        // The shipwright's and the upgrades screen's GUI types that are texts (the rest are
        // sprites, and the buttons).
        static readonly string[] ShipwrightTexts = { "PopupOkText", "PopupResourceAmount", "PopupResourceCash", "PopupResourceOkText", "PopupResourceCancelText", "PopupNameText", "PopupNameOkText", "PopupNameCancelText", "SelectedShipName", "CompartmentLevel", "RequirementsTitle", "RequirementLevel", "AvailableShipType", "AvailableShipSize", "AvailableShipWhaleboats", "AvailableShipMaxCrew", "AvailableShipSpeed", "AvailableShipHP", "AvailableShipCargo", "BuyShipPrice", "BuyButtonText", "CurrentShipName", "CurrentShipType", "CurrentShipSize", "CurrentShipWhaleboats", "CurrentShipMaxCrew", "CurrentShipSpeed", "CurrentShipHP", "CurrentShipCargo", "CurrentShipRepairPrice", "CurrentShipRepairButtonText", "Cash", "UpgradeLevel", "CurrentCompartmentLevelText", "CurrentCompartmentTitle", "CurrentCompartmentSupported", "CurrentCompartmentName", "CurrentCompartmentDescription", "CurrentCompartmentCostDuration", "CurrentCompartmentResearchButtonText", "UpgradeRequirementsText", "ConfirmButtonText", "CancelButtonText", "SelectedShipTitle", "AvailableShipDetailObject", "UnselectedShipObject", "CurrentShipTitle", "CurrentCompartmentUpgradable", "PopupCrewText", "PopupUpgradeText" };
        /// <summary>
        /// Lookup table for the upgrades screen: a GUI type whose name is listed here gets a text
        /// component, every other non-button type gets a sprite component.
        /// </summary>
        static readonly string[] ShipUpgradesTexts = { "CompartmentLevel", "Cash", "CurrentCompartmentTitle", "CurrentCompartmentDescription", "CurrentCompartmentCostDuration", "UpgradeLevel", "CurrentCompartmentLevelText", "CurrentCompartmentName", "RequirementsText", "CurrentCompartmentResearchText", "CurrentCompartmentDaysText" };

        /// <summary>
        /// Builds the shipwright screen with one component per value of its GUI-type enum, repeated
        /// by UIIndex where a type has slots. It then moves the popup parts under their popups. The
        /// component kind is chosen from the type's name: buttons by suffix, texts by the
        /// ShipwrightTexts table, sprites for everything else.
        /// </summary>
        static ShipwrightGUIManager BuildShipwright(Transform r, Camera camera)
        {
            ShipwrightGUIManager m = Manager<ShipwrightGUIManager>(r, "ShipwrightGUIManager", camera);
            m.ForceShipwrightLevel = -1;
            m.ResourcesSellingOrder = new List<ShipDB.ResourceType> { ShipDB.ResourceType.Water, ShipDB.ResourceType.Food, ShipDB.ResourceType.Grog, ShipDB.ResourceType.Wood };
            // The keyboard manager comes from the editable text created here, so both fields point
            // at the same input path.
            m.EditableText = EditableTextOn(m.gameObject, 1);
            m.KeyboardManager = m.EditableText.KeyboardManager;
            m.PopupNameTextMesh = TextNode("PopupName", m.transform).GetComponent<TextMesh>();
            m.ResearchingUpgradeHighlight = SpriteNode("ResearchingHighlight", m.transform);
            m.TabUpgradeHighlight = SpriteNode("TabHighlight", m.transform);

            // One window per shipwright level (1 to 3, and 4 that the tutorial forces), each with
            // its close button's anchor; the components are shared between them.
            var levels = new List<ShipwrightGUIObject>();
            GameObject shared = Node("ShipwrightWindow", m.transform);
            m.AvailableShipObject = Node("AvailableShip", shared.transform);
            m.CurrentShipObject = Node("CurrentShip", shared.transform);
            // Each level's entry lists the shared window plus its own frame. When the manager
            // shows a level, the same shared components come with it; for example, level 2 shows
            // ShipwrightWindow and ShipwrightLevel2.
            for (int level = 1; level <= 4; level++)
            {
                GameObject frame = Node("ShipwrightLevel" + level, m.transform);
                frame.SetActive(false);
                levels.Add(new ShipwrightGUIObject { Level = level, GUIObjects = new List<GameObject> { shared, frame }, OKCancelAnchor = Node("OKCancelAnchor", frame.transform) });
            }
            // The frames are children of the manager, not of the shared window, so a level frame
            // and the shared window are toggled as separate objects.
            m.GUIObjects = levels.ToArray();
            Transform w = shared.transform;

            // Every element of the screen by its GUI type: buttons are clickable, texts and
            // sprites show what the manager writes. Slots repeat by UIIndex: three available
            // ships, one compartment or upgrade tab per upgrade type, four requirements.
            int upgrades = Enum.GetValues(typeof(ShipsDB.ShipUpgradeType)).Length;
            foreach (ShipwrightGUIManager.ShipwrightGUIType type in Enum.GetValues(typeof(ShipwrightGUIManager.ShipwrightGUIType)))
            {
                string name = type.ToString();
                int count = 1;
                Transform under = w;
                // The three slots hold the available ships, so "AvailableShipImage" becomes
                // ShipwrightAvailableShipImage0 to ShipwrightAvailableShipImage2.
                if (name == "AvailableShipButton" || name == "AvailableShipImage" || name == "AvailableShipQuality" || name == "AvailableShipBackground")
                    count = 3;
                else if (name.StartsWith("Compartment"))
                {
                    count = upgrades;
                    under = m.CurrentShipObject.transform;
                }
                else if (name.StartsWith("Upgrade") && !name.StartsWith("UpgradeRequirement"))
                    count = upgrades;
                else if (name.StartsWith("Requirement") && name != "RequirementsTitle" || name.StartsWith("UpgradeRequirement") && name != "UpgradeRequirementsText"
                    || name.StartsWith("AvailableShipGained") || name.StartsWith("AvailableShipLost"))
                    count = 4;
                for (int i = 0; i < count; i++)
                {
                    // A single-slot type gets no suffix, for example ShipwrightCash, while a
                    // repeated one gets its index, for example ShipwrightRequirementLevel3.
                    string objName = "Shipwright" + name + (count > 1 ? i.ToString() : "");
                    // The suffix test comes first, so a type ending in Button is always a button,
                    // even if it were also listed in ShipwrightTexts.
                    if (name.EndsWith("Button") || name.EndsWith("ClickShield"))
                        Comp<ShipwrightButtonGUIComponent>(under, objName, m, type, i, true);
                    else if (Array.IndexOf(ShipwrightTexts, name) >= 0)
                        Comp<ShipwrightTextGUIComponent>(under, objName, m, type, i, false);
                    else
                        Comp<ShipwrightSpriteGUIComponent>(under, objName, m, type, i, false);
                }
            }
            // Each popup's parts under its popup object, so that they act only while it shows; the
            // crew's and the upgrade's popups close with an OK button of their own, as the delivery's.
            Func<string, Transform> part = n => w.Find("Shipwright" + n);
            foreach (string popup in new[] { "PopupCrew", "PopupUpgrade" })
            {
                // The crew popup uses UIIndex 1 and the upgrade popup uses 2. The delivery popup's
                // own parts, made in the loop above, keep index 0, and all three share the same
                // GUI types.
                Comp<ShipwrightSpriteGUIComponent>(part(popup), "Shipwright" + popup + "OkSprite", m, ShipwrightGUIManager.ShipwrightGUIType.PopupDeliveryOkSprite, popup == "PopupCrew" ? 1 : 2, false);
                Comp<ShipwrightTextGUIComponent>(part(popup), "Shipwright" + popup + "OkText", m, ShipwrightGUIManager.ShipwrightGUIType.PopupOkText, popup == "PopupCrew" ? 1 : 2, false);
                Comp<ShipwrightButtonGUIComponent>(part(popup), "Shipwright" + popup + "OkButton", m, ShipwrightGUIManager.ShipwrightGUIType.PopupOkButton, popup == "PopupCrew" ? 1 : 2, true);
            }
            // These extra parts were created directly under their popup, not under the window, so
            // the reparenting below cannot find or move them.
            foreach (string name in Enum.GetNames(typeof(ShipwrightGUIManager.ShipwrightGUIType)))
            {
                // The delivery's three OK parts go under PopupDelivery. Any other name goes under
                // the first of the four popups whose name it starts with but does not equal:
                // PopupNameText goes under PopupName, while PopupName itself stays where it is.
                string popup = name == "PopupDeliveryOkSprite" || name == "PopupOkText" || name == "PopupOkButton" ? "PopupDelivery"
                    : new[] { "PopupResource", "PopupName", "PopupCrew", "PopupUpgrade" }.FirstOrDefault(p => name.StartsWith(p) && name != p);
                if (popup != null)
                    part(name).SetParent(part(popup), true);
            }
            HelpBlinks(m, w);
            // The shared window is switched off last; the manager switches it back on with a
            // level's frame.
            shared.SetActive(false);
            return m;
        }

        /// <summary>The help's highlights over a screen's parts, hidden until a help page shows them.</summary>
        static void HelpBlinks(GUIManager m, Transform t)
        {
            // Reflection on the manager's own type: every public GameObject field whose name
            // starts with "Blink" gets a hidden node of the same name, under the given transform.
            foreach (var f in m.GetType().GetFields().Where(f => f.Name.StartsWith("Blink") && f.FieldType == typeof(GameObject)))
            {
                GameObject blink = Node(f.Name, t);
                blink.SetActive(false);
                f.SetValue(m, blink);
            }
        }

        /// <summary>
        /// Builds the upgrades screen the same way as the shipwright, from its GUI-type enum, with
        /// names choosing counts and component kinds. It takes the shipwright's manager and has no
        /// popups or help highlights.
        /// </summary>
        static ShipUpgradesGUIManager BuildShipUpgrades(Transform r, Camera camera, ShipwrightGUIManager shipwright)
        {
            ShipUpgradesGUIManager m = Manager<ShipUpgradesGUIManager>(r, "ShipUpgradesGUIManager", camera);
            m.ShipwrightGuiManager = shipwright;
            GameObject window = Node("ShipUpgradesWindow", m.transform);
            m.GUIObjects = new[] { window };
            // The ship node and the researching highlight are plain children of the window, so
            // they toggle with it.
            m.ShipObject = Node("ShipUpgradesShip", window.transform);
            m.ResearchingUpgradeHighlight = SpriteNode("UpgradesResearchingHighlight", window.transform);
            Transform w = window.transform;
            int upgradeCount = Enum.GetValues(typeof(ShipsDB.ShipUpgradeType)).Length;
            foreach (ShipUpgradesGUIManager.ShipUpgradesGUIType type in Enum.GetValues(typeof(ShipUpgradesGUIManager.ShipUpgradesGUIType)))
            {
                string name = type.ToString();
                // Count by name: Compartment* or Upgrade* gives one per upgrade type; Requirement*
                // other than RequirementsText gives 4; Tab* gives 2; anything else gives 1.
                int count = name.StartsWith("Compartment") || name.StartsWith("Upgrade") ? upgradeCount : name.StartsWith("Requirement") && name != "RequirementsText" ? 4 : name.StartsWith("Tab") ? 2 : 1;
                for (int i = 0; i < count; i++)
                {
                    string objName = "Upgrades" + name + (count > 1 ? i.ToString() : "");
                    // Button wins over the text table, as on the shipwright; names listed in
                    // ShipUpgradesTexts become texts and everything else becomes sprites.
                    if (name.EndsWith("Button"))
                        Comp<ShipUpgradesButtonGUIComponent>(w, objName, m, type, i, true);
                    else if (Array.IndexOf(ShipUpgradesTexts, name) >= 0)
                        Comp<ShipUpgradesTextGUIComponent>(w, objName, m, type, i, false);
                    else
                        Comp<ShipUpgradesSpriteGUIComponent>(w, objName, m, type, i, false);
                }
            }
            // The window is switched off after filling. The harbour root is still inactive at this
            // point, so none of these components has woken yet.
            window.SetActive(false);
            return m;
        }

        // ---------------------------------------------------------------- quests and tooltips

        /// <summary>
        /// The quest manager with one handler per quest type (the jobs board and the journal ask
        /// it for rewards, prerequisites and positions), each with a state handler per status
        /// whose callbacks call the state's methods (Delivery_Going_Start, ...). The sea map holds
        /// the same, so this is public to the navigation builder.
        /// </summary>
        public static GameObject BuildQuests(Transform parent)
        {
            // Five main quest types get one handler each with QuestNumber -1. Each handler has six
            // callbacks bound by name, such as "Delivery_Rewards" and "Delivery_Accept". Under
            // each handler there is one state handler per status, bound to
            // "<Type>_<Status>_Start", "_Update" and "_End". A missing method leaves its callback
            // empty.
            GameObject quests = Node("QuestManager", parent);
            quests.AddComponent<QuestManager>();
            foreach (QuestsSpecsDB.QuestType type in new[] { QuestsSpecsDB.QuestType.Delivery, QuestsSpecsDB.QuestType.WhalingArea,
                QuestsSpecsDB.QuestType.Shipwreck, QuestsSpecsDB.QuestType.LegendaryCreature, QuestsSpecsDB.QuestType.Trivial })
            {
                GameObject h = Node("Quest" + type, quests.transform);
                QuestHandler handler = h.AddComponent<QuestHandler>();
                handler.QuestType = type;
                handler.QuestNumber = -1;
                Wire(handler.RewardsCallback, handler, type + "_Rewards");
                Wire(handler.PrerequisitesCallback, handler, type + "_Prerequisites");
                Wire(handler.AcceptCallback, handler, type + "_Accept");
                Wire(handler.PositionCallback, handler, type + "_Position");
                Wire(handler.VisibleCallback, handler, type + "_Visible");
                Wire(handler.RemoveCallback, handler, type + "_Remove");
                foreach (QuestsSpecsDB.QuestStatusType status in Enum.GetValues(typeof(QuestsSpecsDB.QuestStatusType)))
                {
                    // The state's node name and its method prefix are the same string, for example
                    // "Delivery_" followed by the status name.
                    GameObject st = Node(type + "_" + status, h.transform);
                    QuestStateHandler state = st.AddComponent<QuestStateHandler>();
                    state.Status = status;
                    state.Step = 0;
                    Wire(state.OnStart, state, type + "_" + status + "_Start");
                    Wire(state.OnUpdate, state, type + "_" + status + "_Update");
                    Wire(state.OnEnd, state, type + "_" + status + "_End");
                    state.EventCallbacks = QuestEventCallbacks(state, type + "_" + status);
                }
            }
            // The main and side quest handlers are added after the five typed ones, under the same
            // manager object.
            AddMainQuestHandlers(quests);
            AddSideQuestHandlers(quests);
            return quests;
        }

        /// <summary>
        /// The side quests' handlers (Hunting, Sailing, Science and Crafting, numbers 1 to 4), one
        /// per quest: each quest shows its mark (QuestMark_Position) while it goes on, and a state
        /// handler per status calls {Type}{n}_{status}_Start, _Update, _End and, on the
        /// simulation's combat and event ends, their OnCombatFinished and OnEventHappened.
        /// </summary>
        static void AddSideQuestHandlers(GameObject quests)
        {
            // Four types times four numbers gives 16 handlers, named for example QuestHunting3.
            // Each one's state methods start with "Hunting3_" followed by the status.
            foreach (QuestsSpecsDB.QuestType type in new[] { QuestsSpecsDB.QuestType.Hunting, QuestsSpecsDB.QuestType.Sailing,
                QuestsSpecsDB.QuestType.Science, QuestsSpecsDB.QuestType.Crafting })
                for (int number = 1; number <= 4; number++)
                {
                    // Only the position and visibility callbacks are bound here; rewards,
                    // prerequisites, accept and remove stay unbound for side quests.
                    GameObject h = Node("Quest" + type + number, quests.transform);
                    QuestHandler handler = h.AddComponent<QuestHandler>();
                    handler.QuestType = type;
                    handler.QuestNumber = number;
                    Wire(handler.PositionCallback, handler, "QuestMark_Position");
                    Wire(handler.VisibleCallback, handler, "AlwaysVisible");
                    foreach (QuestsSpecsDB.QuestStatusType status in Enum.GetValues(typeof(QuestsSpecsDB.QuestStatusType)))
                        AddStateHandler(h, type.ToString() + number + "_" + status, status, 0);
                }
        }

        static QuestManager BuildHarborQuests(Transform r)
        {
            // Builds the shared quest tree under the harbour root and adds the monthly quest
            // creator. Both objects are registered to hear the level load, and the quest manager
            // is returned so its pathfinding can be set.
            GameObject quests = BuildQuests(r);
            harborLevelLoaded.Add(quests);
            GameObject minor = Node("QuestMinorCreation", r);
            QuestMinorCreation creation = minor.AddComponent<QuestMinorCreation>();
            // Each quest type that the month's roll may draw calls its Create{Type}Quest.
            foreach (QuestsSpecsDB.QuestType type in Enum.GetValues(typeof(QuestsSpecsDB.QuestType)))
            {
                var callback = new QuestCreationCallback { QuestType = type, Callback = new UnityEngine.Events.UnityEvent() };
                // Wire searches public and non-public methods, but the check below uses
                // GetMethod's default public-only lookup. So a quest type enters the list only
                // when QuestMinorCreation has a public Create<Type>Quest; for example, a public
                // CreateDeliveryQuest adds the Delivery entry.
                Wire(callback.Callback, creation, "Create" + type + "Quest");
                if (typeof(QuestMinorCreation).GetMethod("Create" + type + "Quest") != null)
                    creation.QuestCreationCallbacks.Add(callback);
            }
            harborLevelLoaded.Add(minor);
            return quests.GetComponent<QuestManager>();
        }

        /// <summary>Each tooltip type calls the manager's Show{Type}Tooltip (ShowCrewTooltip, ...), as the scene's callbacks did.</summary>
        public static void WireTooltipCallbacks(TooltipManager manager)
        {
            // Every tooltip type gets a callback entry, even when the manager has no matching
            // Show<Type>Tooltip; that entry's event then stays empty.
            foreach (TooltipComponent.TooltipType type in Enum.GetValues(typeof(TooltipComponent.TooltipType)))
            {
                var callback = new ShowTooltipCallback { TooltipType = type, Callback = new UnityEngine.Events.UnityEvent() };
                Wire(callback.Callback, manager, "Show" + type + "Tooltip");
                manager.ShowTooltipCallbacks.Add(callback);
            }
        }

        /// <summary>
        /// Binds a UnityEvent to a method found by name on the target's runtime type. Only instance
        /// methods with no parameters qualify, whether public or not. If there is no such method,
        /// the event is left untouched and no error is raised.
        /// </summary>
        static void Wire(UnityEngine.Events.UnityEvent callback, object target, string method)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m != null)
                callback.AddListener(() => m.Invoke(target, null));
        }

        /// <summary>
        /// Builds the tooltip system: one object holds the objects manager and the tooltip manager.
        /// It watches both the GUI and building layers through the main camera and binds its Show
        /// callbacks. It also holds a default text, a size-fitting tooltip, and the fixed panels
        /// for every arrow direction.
        /// </summary>
        static void BuildHarborTooltips(Transform r, Camera camera)
        {
            GameObject tooltips = Node("Tooltips", r);
            TooltipObjectsManager objects = tooltips.AddComponent<TooltipObjectsManager>();
            TooltipManager manager = tooltips.AddComponent<TooltipManager>();
            manager.TargetCamera = camera;
            // A tooltip shows after the pointer has rested for half a second; the tavern's dice
            // tooltips use the same 0.5 delay.
            manager.TimeBeforeShowTooltip = 0.5f;
            manager.PreferredDirection = TooltipObject.TooltipDirection.ArrowUp;
            // Both layers are listed with the same camera, so buildings and GUI components can
            // both raise tooltips.
            manager.TooltipLayers.Add(new TooltipLayer { LayerMask = 1 << HarborUILayer, Camera = camera });
            manager.TooltipLayers.Add(new TooltipLayer { LayerMask = 1 << HarborBuildingLayer, Camera = camera });
            WireTooltipCallbacks(manager);
            objects.DefaultTextMesh = TooltipTextNode("DefaultTooltipText", tooltips.transform).GetComponent<TextMesh>();

            // The tooltip that fits its text.
            GameObject variable = Node("TooltipVariable", tooltips.transform);
            TooltipTextNode("Text", variable.transform).AddComponent<TextMeshExtra>().lineWidth = 4;
            TooltipVariableObject v = variable.AddComponent<TooltipVariableObject>();
            // As in the fixed panels below, -1 is used where no crew line count applies.
            v.LineNumber = -1;
            v.VariableSize = true;
            v.Header = SpriteNode("Header", variable.transform);
            v.Body = SpriteNode("Body", variable.transform).GetComponent<SpriteRenderer>();
            v.Footer = SpriteNode("Footer", variable.transform);
            v.Arrow = SpriteNode("Arrow", variable.transform).GetComponent<SpriteRenderer>();
            v.Width = 4; v.WidthNoBorder = 3.8f; v.MaxBodyHeight = 6; v.LineHeight = 0.25f; v.ArrowOffset = 0.2f;
            // Every arrow direction gets a zero rotation and a 0.5 position ratio, so the arrow
            // sits at the middle of its edge whichever direction is chosen.
            foreach (TooltipObject.TooltipDirection d in Enum.GetValues(typeof(TooltipObject.TooltipDirection)))
            {
                v.ArrowRotationAngles.Add(new ArrowRotation { Direction = d, ZRotation = 0 });
                v.HorizArrowPositionRatios.Add(new SecondArrowPositionRatio { Direction = d, PosRatio = 0.5f });
                v.VertArrowPositionRatios.Add(new SecondArrowPositionRatio { Direction = d, PosRatio = 0.5f });
            }
            // The variable tooltip starts hidden.
            variable.SetActive(false);

            BuildTooltipPanels(tooltips.transform);
        }

        /// <summary>
        /// The tooltip panels that the objects manager picks from, as the prefabs held them: a
        /// back sprite first, the text, and a holder per field the panel writes (texts, sprites, bars). One crew panel per
        /// count of bonus lines (the crew tooltip matches its LineNumber to the bonuses). Each panel
        /// once for each arrow direction, among which the manager picks one that fits on screen.
        /// </summary>
        public static void BuildTooltipPanels(Transform parent)
        {
            // Each of the four arrow directions gets eight panels: one standard, five crew panels
            // (0 to 4 bonus lines), one compartment and one city. That makes 32 panels in all,
            // each loading its back art from "Tooltips/<name><direction>".
            foreach (TooltipObject.TooltipDirection arrow in new[] { TooltipObject.TooltipDirection.ArrowUp, TooltipObject.TooltipDirection.ArrowDown,
                TooltipObject.TooltipDirection.ArrowLeft, TooltipObject.TooltipDirection.ArrowRight })
            {
                TooltipPanel<TooltipObject>(parent, "TooltipStandard", -1, arrow);
                // The crew panel's LineNumber equals the count in its name, so
                // TooltipCrew2ArrowLeft has LineNumber 2.
                for (int lines = 0; lines <= 4; lines++)
                    TooltipPanel<TooltipCrewObject>(parent, "TooltipCrew" + lines, lines, arrow);
                TooltipPanel<TooltipShipCompartmentObject>(parent, "TooltipCompartment", -1, arrow);
                TooltipPanel<TooltipCityObject>(parent, "TooltipCity", -1, arrow);
            }
        }

        /// <summary>
        /// Builds one hidden tooltip panel of type T. Reflection fills the fields T itself declares
        /// that are a TextMesh, SpriteRenderer or HorizScaleSliceController, or an array of one of
        /// them, each with a holder child of the matching kind. Inherited fields are skipped
        /// because of DeclaredOnly.
        /// </summary>
        static T TooltipPanel<T>(Transform parent, string name, int lines, TooltipObject.TooltipDirection arrow) where T : TooltipObject
        {
            GameObject panel = Node(name + arrow, parent);
            SpriteNode("Back", panel.transform).GetComponent<SpriteRenderer>().sprite = Art("Tooltips/" + name + arrow);
            TooltipTextNode("Text", panel.transform).AddComponent<TextMeshExtra>().lineWidth = 4;
            T tooltip = panel.AddComponent<T>();
            tooltip.LineNumber = lines;
            tooltip.ArrowDirection = arrow;
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                // For an array field the element type decides the holder kind; for a single field
                // it is the field's own type.
                Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                if (element != typeof(TextMesh) && element != typeof(SpriteRenderer) && element != typeof(HorizScaleSliceController))
                    continue;
                Func<string, Component> holder = n => element == typeof(TextMesh) ? (Component)TextNode(n, panel.transform).GetComponent<TextMesh>()
                    : element == typeof(SpriteRenderer) ? (Component)SpriteNode(n, panel.transform).GetComponent<SpriteRenderer>()
                    : SpriteNode(n, panel.transform).AddComponent<HorizScaleSliceController>();
                if (!f.FieldType.IsArray)
                {
                    f.SetValue(tooltip, holder(f.Name));
                    continue;
                }
                // Every array field gets exactly four holders, named <field>0 to <field>3,
                // whatever the panel's line count is.
                Array slots = Array.CreateInstance(element, 4);
                for (int i = 0; i < 4; i++)
                    slots.SetValue(holder(f.Name + i), i);
                f.SetValue(tooltip, slots);
            }
            // Panels start hidden; the tooltip manager decides which one to show.
            panel.SetActive(false);
            return tooltip;
        }

        // ---------------------------------------------------------------- helpers

        static GameObject Node(string name, Transform parent)
        {
            // Creates a named child that keeps its local transform at the origin under the parent
            // (false means no world-position correction) and inherits the parent's layer. With no
            // parent it lands on layer 0.
            var g = new GameObject(name);
            g.transform.SetParent(parent, false);
            g.layer = parent != null ? parent.gameObject.layer : 0;
            return g;
        }

        static GameObject SpriteNode(string name, Transform parent)
        {
            // A child with a SpriteRenderer and no sprite; callers set the sprite or leave it for
            // the component that owns the node.
            GameObject g = Node(name, parent);
            g.AddComponent<SpriteRenderer>();
            return g;
        }

        static GameObject TextNode(string name, Transform parent)
        {
            // A child for text; used directly for text holders and as the base of Child and
            // TooltipTextNode.
            GameObject g = Node(name, parent);
            g.AddComponent<TextMesh>();
            g.AddComponent<MeshRenderer>();
            return g;
        }

        /// <summary>A tooltip's text, in the small characters that fit a line of its panel's width.</summary>
        static GameObject TooltipTextNode(string name, Transform parent)
        {
            // The character size is set to 0.1 so each character stays small enough for the
            // panel's line width of 4.
            GameObject g = TextNode(name, parent);
            g.GetComponent<TextMesh>().characterSize = 0.1f;
            return g;
        }

        static Sprite Art(string path)
        {
            // Resources.Load returns null when no sprite exists at the path, so a missing art file
            // leaves its field empty instead of throwing.
            return Resources.Load<Sprite>(path);
        }

        /// <summary>A screen's manager on its own object, on the GUI layer, seen by the main camera.</summary>
        static T Manager<T>(Transform parent, string name, Camera camera) where T : GUIManager
        {
            // Every manager sits on the GUI layer with a tooltip cache, watches the GUI-layer mask
            // through the given camera, and is registered for the level load. It is therefore
            // handed the level-loaded event once the level object wakes.
            GameObject g = Node(name, parent);
            g.layer = HarborUILayer;
            g.AddComponent<TooltipCache>();
            T m = g.AddComponent<T>();
            // GUILayer is a mask, 1 << 5 = 32, not the layer index itself.
            m.GUILayer = 1 << HarborUILayer;
            m.Cameras.Add(camera);
            harborLevelLoaded.Add(g);
            return m;
        }

        /// <summary>
        /// A GUI component of a screen: its manager, GUI type and index, the child objects that
        /// its fields name (texts get a TextMesh, the rest a SpriteRenderer, bars their slicer),
        /// a tooltip, and for the ones that react to the pointer a collider in a cell of its own.
        /// </summary>
        static T Comp<T>(Transform parent, string name, GUIManager manager, object guiType, int index, bool clickable, Type tooltip = null) where T : GUIComponent
        {
            // Layer 5 is set before any child is made, so WireChildren's holders inherit the GUI
            // layer. The optional tooltip type is added before T, so the check further down finds
            // it and adds no second TooltipComponent.
            GameObject g = Node(name, parent);
            g.layer = HarborUILayer;
            if (tooltip != null)
                g.AddComponent(tooltip);
            T c = g.AddComponent<T>();
            c.Manager = manager;
            // GUIType and UIIndex are set by name because each component type declares its own
            // GUIType field with its own enum. SetField converts the enum when the field's type
            // differs.
            SetField(c, "GUIType", guiType);
            SetField(c, "UIIndex", index);
            WireChildren(c);
            // GetComponent also finds components derived from TooltipComponent, so any such
            // tooltip passed in counts and no plain one is added.
            if (g.GetComponent<TooltipComponent>() == null)
                g.AddComponent<TooltipComponent>();
            // Non-clickable components keep their local position at the parent's origin and get no
            // collider.
            if (clickable)
                InCell(g);
            return c;
        }

        /// <summary>Gives the object a collider in a cell of its own, where the pointer finds it.</summary>
        static void InCell(GameObject g)
        {
            // Every call takes the next cell number, so positions follow creation order. For
            // example, cell 31 is column 1, row 1, which puts it at (-9 + 0.6, 5 - 0.6) = (-8.4,
            // 4.4).
            int cell = harborCell++;
            // 30 columns of 0.6 world units across the screen, rows downward from the top.
            g.transform.position = new Vector3(-9f + (cell % 30) * 0.6f, 5f - (cell / 30) * 0.6f, 0);
            // A 0.5 box inside a 0.6 cell leaves 0.1 between neighbouring colliders, so one point
            // never hits two of them.
            g.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        }

        static void SetField(object target, string field, object value)
        {
            // Only public instance fields are found; if the component has no field of that name,
            // nothing is set and no error is raised.
            FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public);
            if (f != null)
                f.SetValue(target, value is Enum && f.FieldType != value.GetType() && f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, Convert.ToInt32(value)) : value);
        }

        /// <summary>
        /// The child objects that a component's GameObject fields name, as its prefab held them,
        /// each a holder of what the component draws on it; lists get six entries (a die's faces,
        /// skill, trait and state icons).
        /// </summary>
        static void WireChildren(Component c)
        {
            // Fills a component's public GameObject fields and lists with holder children named
            // after the fields. Fields already set are left alone, so a builder can assign its own
            // objects first, as the background does. Any field's list or array that is still empty
            // gets six children, for example UISpritesTrait0 to UISpritesTrait5.
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.FieldType == typeof(GameObject) && f.GetValue(c) == null)
                    f.SetValue(c, Child(f.Name, c.transform));
                else if (f.FieldType == typeof(List<GameObject>))
                {
                    // A null list is replaced by a new one and written back. A list that already
                    // has entries is kept as it is, with nothing appended.
                    var list = (List<GameObject>)f.GetValue(c) ?? new List<GameObject>();
                    if (list.Count == 0)
                        for (int i = 0; i < 6; i++)
                            list.Add(Child(f.Name + i, c.transform));
                    f.SetValue(c, list);
                }
                else if (f.FieldType == typeof(GameObject[]))
                {
                    var array = (GameObject[])f.GetValue(c);
                    // Only a null or empty array is replaced; an array that already has items is
                    // kept as it is.
                    if (array == null || array.Length == 0)
                    {
                        array = new GameObject[6];
                        for (int i = 0; i < 6; i++)
                            array[i] = Child(f.Name + i, c.transform);
                        f.SetValue(c, array);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one holder for WireChildren on its parent's layer, carrying the display
        /// components named below.
        /// </summary>
        static GameObject Child(string name, Transform parent)
        {
            // A display holder: whatever the component writes to it (sprite, text, bar, tooltip).
            GameObject g = TextNode(name, parent);
            g.AddComponent<SpriteRenderer>();
            g.AddComponent<HorizScaleSliceController>();
            g.AddComponent<TooltipComponent>();
            // A holder whose name contains "Tooltip" starts hidden.
            if (name.Contains("Tooltip"))
                g.SetActive(false);
            return g;
        }
    }
}
