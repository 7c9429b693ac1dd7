/*
 * Builds the whole Navigation level in code at runtime. A root GameObject is made inactive, every
 * manager, map object, template and GUI element is added under it and wired field by field, and
 * only then is the root switched on, so each component's Awake and OnEnable run with its
 * references already set. The map's data comes from text assets read through Resources by NavCsv
 * and NavFloat, and becomes one VisibilityGraphData that the map, the pathfinders, the fog, the
 * modifiers, the sea areas and the map info panel all share. Each builder appends the objects that
 * must hear the level loaded to the static navLevelLoaded list, and the order of that list becomes
 * the order handed to the LevelBehaviour, which is made last. Repeated objects (quest marks, wind
 * arrows, modifiers, pirates, safe docks) are built as inactive templates and given to factories,
 * while small helpers place nodes, texts and GUI elements and tie each GUI component to its
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Navigation part: the Navigation level as its scene held it. The sea map with its grid and
    /// visibility graph (from src/Data/Navigation, generated as the editor's "Generate Visibility
    /// Graph" menus did), the harbours on it (CityComponent with colliders), the sea areas, the
    /// player's ship (ShipNavigation, its fog of war and route preview), the winds, the modifiers,
    /// pirates, notifications and oil price managers, the map camera, and the calendar bar with its
    /// GUI manager, singletons and components. Everything is built under an inactive root and
    /// switched on at the end, the level's LevelBehaviour last.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Each layer number serves both as a GameObject's layer and, shifted as 1 &lt;&lt; n, as
        /// one bit of a mask: the GUI layer 5 gives the mask 32, the map layer 10 gives 1024, and
        /// the map GUI layer 15 gives 32768.
        /// </summary>
        const int NavUILayer = 5;        // the GUI components, seen by the GUI camera only
        const int NavCityLayer = 11;     // the harbours on the map
        const int NavMapLayer = 10;     // the sea map
        const int NavObstacleLayer = 12; // the land
        const int NavQuestMapLayer = 13; // the quest marks
        const int NavModifierLayer = 14; // the modifiers' areas
        const int NavMapGUILayer = 15;   // the GUI components that stand on the map (route flag, popups)

        // The GUI camera looks at this spot, far from the map, so its components never overlap it.
        static readonly Vector3 NavGUIOrigin = new Vector3(1000f, 0f, 0f);

        /// <summary>
        /// The objects that must be told the level is loaded, in the order they are told. The list
        /// is static and cleared at the start of each build. BuildNavigation and the builders it
        /// calls append to it as they create things, and the LevelBehaviour receives a copy, so
        /// clearing the list on a later build leaves that level's lists untouched.
        /// </summary>
        static readonly List<GameObject> navLevelLoaded = new List<GameObject>();

        /// <summary>
        /// Declared here and given its body at the end of the class. BuildNavigation never calls
        /// it; its summary there names its caller.
        /// </summary>
        static partial void AddNavReport(Transform r, Camera camera);

        /// <summary>
        /// Order matters throughout, because each step reads objects made earlier: the event
        /// manager, the cameras, the graph data, the ship, the sound controller and the cities
        /// holder. The order of the navLevelLoaded.Add calls is the order kept for the level-loaded
        /// message. Nothing under the root wakes until the root is switched on, so fields may be
        /// filled in any order before that, and the LevelBehaviour is made only after the root is
        /// active.
        /// </summary>
        static partial void BuildNavigation()
        {
            // Without this, a second build would keep the previous build's entries ahead of the
            // new ones, and the level would be handed both.
            navLevelLoaded.Clear();
            // Names the layer numbers before anything uses them. Layer 5 is Unity's built-in UI
            // layer, so it is not named here.
            LayerMask.HostDefineLayer(NavCityLayer, "City");
            LayerMask.HostDefineLayer(NavMapLayer, "Map");
            LayerMask.HostDefineLayer(NavObstacleLayer, "Obstacle");
            LayerMask.HostDefineLayer(NavQuestMapLayer, "QuestMap");
            LayerMask.HostDefineLayer(NavModifierLayer, "Modifier");
            LayerMask.HostDefineLayer(NavMapGUILayer, "MapGUI");

            var root = new GameObject("Navigation");
            // Inactive from the start. A component added to an inactive hierarchy gets no Awake or
            // OnEnable until the hierarchy becomes active, so none of the components below runs
            // before root.SetActive(true). By then every reference assigned in this method is set.
            root.SetActive(false);
            Transform r = root.transform;

            // The bus and clock of the simulation, first so that every OnEnable finds it awake.
            SimulationEventManager sim = NavNode("SimulationEventManager", r).AddComponent<SimulationEventManager>();

            // What the pointer is over, by layer priority: the GUI blocks the harbours and the map.
            ColliderManager colliders = NavNode("ColliderManager", r).AddComponent<ColliderManager>();
            // Listed from highest priority down. Per their flags, the GUI and map GUI layers hide
            // anything beneath them, while the city, quest mark and map layers let lower layers be
            // found as well. The obstacle and modifier layers have no entry in this list.
            colliders.MasksPriority = new List<ColliderManager.MaskItem> {
                new ColliderManager.MaskItem { Mask = 1 << NavUILayer, BlocksLowerLayers = true },
                new ColliderManager.MaskItem { Mask = 1 << NavMapGUILayer, BlocksLowerLayers = true },
                new ColliderManager.MaskItem { Mask = 1 << NavCityLayer, BlocksLowerLayers = false },
                new ColliderManager.MaskItem { Mask = 1 << NavQuestMapLayer, BlocksLowerLayers = false },
                new ColliderManager.MaskItem { Mask = 1 << NavMapLayer, BlocksLowerLayers = false },
            };

            // The cameras: the map camera (the scene's main camera) and the GUI camera.
            Camera mapCamera = Camera.main;
            // All layers but the GUI layer. The map camera still draws the map GUI layer 15, so
            // the route flag and the map popups appear in the map view, while the bar, the journal
            // and the other panels at the GUI origin are left to the GUI camera.
            mapCamera.cullingMask = ~(1 << NavUILayer);
            GameObject guiCameraObject = NavNode("GUICamera", r);
            // The new camera keeps the default rotation and looks along +z. Placing it at z = -10
            // puts the GUI elements, which sit at z = 0 around NavGUIOrigin, ten units in front of
            // it.
            guiCameraObject.transform.position = NavGUIOrigin + new Vector3(0f, 0f, -10f);
            Camera guiCamera = guiCameraObject.AddComponent<Camera>();
            guiCamera.orthographic = true;
            // Copied once at build time, so both views start at the same scale; nothing here keeps
            // them in step afterwards.
            guiCamera.orthographicSize = mapCamera.orthographicSize;
            // Cameras draw in increasing depth order, so with depth 1 the GUI camera draws after
            // any map camera of lower depth, and its elements land on top of the map.
            guiCamera.depth = 1;
            guiCamera.cullingMask = 1 << NavUILayer;
            NavigationCameraController cameraController = NavNode("CameraController", r).AddComponent<NavigationCameraController>();
            cameraController.MainCamera = mapCamera;
            // The main camera's object is not under the inactive root. This component is therefore
            // added to an active object and wakes at once, rather than when the root is switched
            // on.
            mapCamera.gameObject.AddComponent<MouseWheelZoomController>();

            // Built once and shared by reference: the map collider, every pathfinder, the fog, the
            // modifiers, the sea areas and the map info panel all read this same instance.
            VisibilityGraphData graphData = NavGraphData();
            DBUtils dbUtils = UnityEngine.Object.FindObjectOfType<DBUtils>();
            // FindObjectOfType returns null when the scene has no active DBUtils; the graph data
            // is then not handed to it, and the build goes on.
            if (dbUtils != null)
                dbUtils.GraphData = graphData;

            // The sea map and the land.
            GameObject map = NavNode("Map", r);
            map.layer = NavMapLayer;
            BoxCollider2D mapCollider = map.AddComponent<BoxCollider2D>();
            // The collider covers exactly the grid's rectangle. For Bounds x = -10, y = -5, width
            // 20, height 10, the size is (20, 10) and the offset is the centre (0, 0). The map
            // sits at the root's origin, so this offset is also a world position.
            mapCollider.size = graphData.Grid.Bounds.size;
            mapCollider.offset = graphData.Grid.Bounds.center;
            map.AddComponent<SpriteRenderer>();
            // One child per land polygon, on the obstacle layer. Its PolygonCollider2D takes the
            // polygon's vertices as local points, and because each child sits at the map's origin
            // those points are world coordinates.
            for (int p = 0; p < graphData.GraphData.Polygons.Length; p++)
            {
                GameObject land = NavNode("Land" + p, map.transform);
                land.layer = NavObstacleLayer;
                land.AddComponent<PolygonCollider2D>().points = graphData.GraphData.Polygons[p].Vertices;
            }
            VisibilityGraphDataHandler graphHandler = map.AddComponent<VisibilityGraphDataHandler>();
            graphHandler.GraphData = graphData;

            // The pathfinders of the ship and of the route preview (each its own instance).
            VisibilityGraphPathfinding shipPathfinding = NavNode("ShipPathfinding", r).AddComponent<VisibilityGraphPathfinding>();
            shipPathfinding.GraphData = graphData;
            VisibilityGraphPathfinding ghostPathfinding = NavNode("RoutePathfinding", r).AddComponent<VisibilityGraphPathfinding>();
            ghostPathfinding.GraphData = graphData;

            // The harbours.
            GameObject cities = NavNode("Cities", r);
            cities.AddComponent<TooltipCache>();
            // The holder is registered before the harbours, so it hears the level loaded ahead of
            // each of them.
            navLevelLoaded.Add(cities);
            // Each row holds the city ID name, the safe dock ID, x and y. Enum.Parse throws for a
            // name that is not a CityDB.CityID member, and int.Parse throws for a non-numeric ID;
            // either stops the whole build. NavGraphData reads the same rows, so a harbour's x and
            // y must equal the place of a visibility graph node for the harbour to get that node.
            foreach (string[] row in NavCsv("MapCities"))
            {
                var cityId = (CityDB.CityID)Enum.Parse(typeof(CityDB.CityID), row[0]);
                GameObject city = NavNode(row[0], cities.transform);
                city.layer = NavCityLayer;
                // Set as a world position. The holder and the root both sit at the origin, so the
                // local position is the same.
                city.transform.position = new Vector3(NavFloat(row[2]), NavFloat(row[3]), 0f);
                CityComponent comp = city.AddComponent<CityComponent>();
                comp.City = cityId;
                comp.IDSafeDock = int.Parse(row[1]);
                comp.UnselectedIcon = Resources.Load<Sprite>("CityIcon");
                comp.SelectedIcon = Resources.Load<Sprite>("CityIconSelected");
                // A 0.5 by 0.5 box on the city layer. The ColliderManager's city entry finds it,
                // and the two GUI layers above it in the priority list block it.
                city.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
                NavNode("Icon", city.transform).AddComponent<SpriteRenderer>();
                GameObject blink = NavNode("Blink", city.transform);
                // The blink overlay starts hidden; CityComponent is only handed the object.
                blink.SetActive(false);
                comp.BlinkObject = blink;
                // Each harbour is registered on its own, after its holder.
                navLevelLoaded.Add(city);
            }

            // Runs after NavGraphData, because the sea areas select grid cells, and those cells
            // exist only once the grid has been built from the graph.
            AddSeaAreas(NavNode("SeaAreas", r), graphData);

            // The sounds of the map.
            NavigationSoundController sound = NavNode("NavigationSound", r).AddComponent<NavigationSoundController>();
            sound.SimEventManager = sim;
            navLevelLoaded.Add(sound.gameObject);
            // Every public AudioSource field of NavigationSoundController gets a child of the same
            // name with its own AudioSource, so a new public AudioSource field is filled here with
            // no further change. Type.GetFields() without flags returns public fields only, so a
            // non-public AudioSource field is left empty.
            foreach (var field in typeof(NavigationSoundController).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
            {
                AudioSource source = NavNode(field.Name, sound.transform).AddComponent<AudioSource>();
                source.clip = AudioClip.Create(field.Name, 44100, 1, 44100, false);   // a blank second of sound
                // SetValue writes the new source into the controller's field, the same as
                // assigning it by name.
                field.SetValue(sound, source);
            }

            // The player's ship.
            GameObject shipObject = NavNode("Ship", r);
            shipObject.AddComponent<Rigidbody2D>();
            GameObject shipSprite = NavNode("ShipSprite", shipObject.transform);
            shipSprite.AddComponent<SpriteRenderer>();
            Animator shipAnimator = shipSprite.AddComponent<Animator>();
            GameObject shipBlink = NavNode("ShipBlink", shipObject.transform);
            shipBlink.SetActive(false);
            // ShipNavigation is added after its sprite and blink children exist, so its Animator
            // and Blink fields can be filled at once. Its Pathfinding is the ship's own instance.
            ShipNavigation ship = shipObject.AddComponent<ShipNavigation>();
            ship.Pathfinding = shipPathfinding;
            ship.AnimatorController = shipAnimator;
            ship.Blink = shipBlink;
            ship.questRadius = 1f;
            ship.bigQuestRadius = 2f;
            sound.Ship = ship;
            navLevelLoaded.Add(shipObject);

            // The fog of war: the explored mask around the ship and the fog manager.
            FogOfWarProcessor fogProcessor = NavNode("FogOfWarProcessor", r).AddComponent<FogOfWarProcessor>();
            // One texel a hundredth of a map unit, over the whole map; the ship's sight is a
            // round mask of MaskWorldSize units.
            fogProcessor.TextureWidth = Mathf.RoundToInt(graphData.Grid.Bounds.width * 100f);
            // A map 20.5 units wide gives RoundToInt(2050) = 2050 texels, and one 9.996 units high
            // rounds to 1000.
            fogProcessor.TextureHeight = Mathf.RoundToInt(graphData.Grid.Bounds.height * 100f);
            // A 300 by 300 texture. Spread over the ship's MaskWorldSize of 3 units, that is 100
            // texels a unit, the same density the texture size above uses, so the three numbers
            // agree with each other.
            fogProcessor.ShipMask = NavRoundMask(300);
            GameObject mapRender = NavNode("MapRenderer", map.transform);
            MeshRenderer mapRenderer = mapRender.AddComponent<MeshRenderer>();
            // Each renderer gets its own Material instance, so a value set on the map's material
            // does not reach the water's.
            mapRenderer.material = new Material(Shader.Find("FogOfWar"));
            GameObject waterRender = NavNode("WaterRenderer", map.transform);
            MeshRenderer waterRenderer = waterRender.AddComponent<MeshRenderer>();
            waterRenderer.material = new Material(Shader.Find("FogOfWar"));
            // Added on the ship's own object, beside ShipNavigation. It shares the graph data and
            // both renderers made just above.
            ShipFogOfWarComponent shipFog = shipObject.AddComponent<ShipFogOfWarComponent>();
            shipFog.MaskWorldSize = 3f;
            shipFog.MapSize = graphData.Grid.Bounds.size;
            shipFog.EventManager = sim;
            shipFog.MapRenderer = mapRenderer;
            shipFog.WaterRenderer = waterRenderer;
            shipFog.GraphData = graphData;
            FogOfWarManager fog = NavNode("FogOfWarManager", r).AddComponent<FogOfWarManager>();
            fog.Ship = ship;
            fog.SimEventManager = sim;
            fog.GraphData = graphData;
            fog.TilesContainerRows = 2;
            fog.TilesContainerColumns = 2;
            // Only the fog manager is registered; the processor and the ship's fog component are
            // not in the list.
            navLevelLoaded.Add(fog.gameObject);

            // The quest marks on the map.
            QuestMapManager questMap = NavNode("QuestMapManager", r).AddComponent<QuestMapManager>();
            questMap.EventManager = sim;
            // A mask, not a layer number: 1 << 13 = 8192.
            questMap.QuestMapLayer = 1 << NavQuestMapLayer;
            GameObject questMark = NavNode("QuestMark", questMap.transform);
            questMark.layer = NavQuestMapLayer;
            questMark.AddComponent<SpriteRenderer>();
            questMark.AddComponent<CircleCollider2D>().radius = 0.5f;
            // The mark's blink overlay is its first child; its tooltip's texts come from the cache on the manager.
            NavNode("Blink", questMark.transform).SetActive(false);
            questMark.AddComponent<TooltipComponent>();
            questMap.gameObject.AddComponent<TooltipCache>();
            questMark.AddComponent<QuestMapObject>();
            // The template is switched off before activation, so it does not wake as a live mark
            // when the root is switched on. It stays a child of the manager.
            questMark.SetActive(false);
            questMap.QuestMapObjectFactory = questMap.gameObject.AddComponent<GameObjectFactory>();
            questMap.QuestMapObjectFactory.Base = questMark;
            questMap.QuestMapObjectFactory.PoolRange = 4;
            // The ship and the route preview share this one quest manager.
            ship.QuestMapManager = questMap;

            // The route preview that follows the pointer.
            ShipGhostRouteComponent ghost = NavNode("ShipGhostRoute", r).AddComponent<ShipGhostRouteComponent>();
            ghost.Ship = ship;
            ghost.CameraController = cameraController;
            ghost.EventManager = sim;
            ghost.Pathfinding = ghostPathfinding;
            ghost.QuestMapManager = questMap;
            GameObject routeLine = NavNode("RouteLine", ghost.transform);
            SpriteRenderer routeLineRenderer = routeLine.AddComponent<SpriteRenderer>();
            routeLineRenderer.sprite = Resources.Load<Sprite>("RouteLine");
            // The line's sprite is loaded now, but its renderer starts disabled, so no line shows
            // until something turns it on.
            routeLineRenderer.enabled = false;
            routeLine.AddComponent<SpriteRepeatingController>();
            ghost.RouteLineObject = routeLine;

            // The winds and the arrows of the prevailing ones.
            NavFillWinds();
            // NavFillWinds, called just before, runs while the root is still inactive, so the
            // winds reach the static database before any component here wakes. It fills them only
            // when the database has none.
            WindsManager winds = NavNode("WindsManager", r).AddComponent<WindsManager>();
            winds.MaxDistanceForWindward = 2;
            winds.SimEventManager = sim;
            winds.Ship = ship;
            // The sound controller was made earlier without a winds manager and receives it here,
            // once one exists.
            sound.WindManager = winds;
            GameObject windRoot = NavNode("Winds", r);
            // The wind template is a direct child of the root, not of Winds. It is switched off
            // below so it never shows as a wind itself, and WindRoot is the separate holder given
            // to the manager.
            GameObject windTemplate = NavNode("WindTemplate", r);
            windTemplate.AddComponent<SpriteRenderer>();
            WindMapObject windArrow = windTemplate.AddComponent<WindMapObject>();
            GameObject windBlink = NavNode("WindBlink", windTemplate.transform);
            windBlink.SetActive(false);
            windArrow.Blink = windBlink;
            windTemplate.SetActive(false);
            winds.WindTemplate = windTemplate;
            winds.WindRoot = windRoot;
            navLevelLoaded.Add(winds.gameObject);

            // The modifiers on the map and the day's simulation.
            GameObject modifiersParent = NavNode("Modifiers", r);
            // The manager is given the Modifiers holder, the ship, the mask 1 << 14 = 16384 and
            // the graph. Its AllMapCells are the grid's Sea cells only, and they exist because
            // NavGraphData built the grid first.
            NavigationModifiersManager modifiers = NavNode("NavigationModifiersManager", r).AddComponent<NavigationModifiersManager>();
            modifiers.ModifiersParent = modifiersParent;
            modifiers.Ship = ship;
            modifiers.ModifierLayer = 1 << NavModifierLayer;
            modifiers.GraphData = graphData;
            modifiers.AreaBaseZOrder = 10;
            modifiers.IconBaseZOrder = 20;
            navLevelLoaded.Add(modifiers.gameObject);
            // The sea cells the modifiers may take, as the "Update All Map Cells" menu left them.
            modifiers.AllMapCells = graphData.Grid.Cells.Where(c => c.CellType == GridCell.GridCellType.Sea).Select(c => c.ToMapTileDB()).ToList();
            modifiers.gameObject.AddComponent<TooltipCache>();
            ModifierTooltipManager modifierTooltips = modifiers.gameObject.AddComponent<ModifierTooltipManager>();
            // The tooltip list needs the manager first, because each entry's callback is bound to
            // it.
            modifierTooltips.Tooltips = NavModifierTooltips(modifierTooltips);
            GameObjectFactory modifierFactory = modifiersParent.AddComponent<GameObjectFactory>();
            // The template is built under the root and left inactive, while the factory sits on
            // the Modifiers holder that the manager receives as ModifiersParent.
            modifierFactory.Base = NavModifierTemplate(r, graphData);
            modifierFactory.PoolRange = 8;
            NavModifierArt(r);

            // The pirates' ships.
            PiratesManager pirates = NavNode("PiratesManager", r).AddComponent<PiratesManager>();
            pirates.gameObject.AddComponent<TooltipCache>();
            GameObjectFactory pirateFactory = pirates.gameObject.AddComponent<GameObjectFactory>();
            // The pirate template receives the graph for its own pathfinder and the sound
            // controller made above.
            pirateFactory.Base = NavPirateTemplate(r, graphData, sound);
            pirateFactory.PoolRange = 4;
            pirates.PiratesFactory = pirateFactory;
            navLevelLoaded.Add(pirates.gameObject);
            // The monthly roll that brings new pirates to the map's pirate areas and captures some.
            NewspaperNavigationManager newspaper = NavNode("NewspaperNavigationManager", r).AddComponent<NewspaperNavigationManager>();
            newspaper.ModifierManager = modifiers;
            newspaper.PiratesManager = pirates;
            navLevelLoaded.Add(newspaper.gameObject);

            // The notifications: their conditions, texts, click and trigger handlers and the bar.
            BuildNotifications(r, sim, cameraController, cities, guiCamera);

            // The oil price and the game over watch.
            OilPriceManager oil = NavNode("OilPriceManager", r).AddComponent<OilPriceManager>();
            oil.eventManager = sim;
            navLevelLoaded.Add(oil.gameObject);
            // Not added to navLevelLoaded, unlike the oil manager above.
            NavNode("NavigationGameOverManager", r).AddComponent<NavigationGameOverManager>().SimEventManager = sim;

            // The calendar bar and the map's popups.
            NavigationGUIManager gui = BuildNavigationGUI(r, sim, ship, cameraController, winds, sound, mapCamera, guiCamera);

            // The panel that tells what lies under the pointer.
            BuildMapInfoGUI(r, sim, fog, modifiers, graphData, cameraController, guiCamera);

            // The coordinator of the map's panels; the captain, crew, ship, skills and inventory
            // panels join it from their part (AddCrewScreens).
            NavigationGUICoordinator coordinator = NavNode("NavigationGUICoordinator", r).AddComponent<NavigationGUICoordinator>();
            coordinator.NavigationGUI = gui;
            coordinator.EventManager = sim;
            coordinator.QuestMapManager = questMap;
            coordinator.Ship = ship;
            // The harbour popup is built here and handed straight to the coordinator; its builder
            // registers it in navLevelLoaded itself.
            coordinator.NonCityHarborGUI = BuildNonCityHarborGUI(r, ship, cameraController, mapCamera);

            // The popup at the ship when it stops at sea, the safe dock sites and their factory.
            NavSafeDockSlots(r, shipPathfinding);
            BuildMapPopupGUI(r, sim, ship, cameraController, sound, mapCamera, cities);

            // The journal, then the quests (their handlers and states, the harbour part's builder):
            // the journal hears the level loaded first, as the quests accepted in the harbour
            // change it as soon as they hear it.
            coordinator.JournalGUI = BuildJournalGUI(r, sim, questMap, winds, guiCamera);
            // BuildQuests must return an object carrying a QuestManager; otherwise GetComponent
            // gives null and this line throws.
            GameObject quests = BuildQuests(r);
            // The quests get a fourth VisibilityGraphPathfinding of their own, after the ship's,
            // the route preview's and the pirates', all on the same graph data.
            quests.GetComponent<QuestManager>().Pathfinding = NavNode("QuestPathfinding", r).AddComponent<VisibilityGraphPathfinding>();
            quests.GetComponent<QuestManager>().Pathfinding.GraphData = graphData;
            navLevelLoaded.Add(quests);
            // The quest icons are added once QuestMapManager is complete; this call only appends
            // to its QuestIcons.
            NavQuestIcons(questMap);
            navLevelLoaded.Add(coordinator.gameObject.AddComponent<HourglassManager>().gameObject);   // the coordinator calls its own GetComponent<HourglassManager>()

            // The day's simulation last, so the other listeners of the day hear it first.
            SimulationManager simulation = NavNode("SimulationManager", r).AddComponent<SimulationManager>();
            simulation.simEventManager = sim;
            simulation.modManager = modifiers;
            simulation.Sound = sound;
            simulation.Ship = ship;
            simulation.ShipNotConsideredDestroyedLeeway = 5f;
            navLevelLoaded.Add(simulation.gameObject);

            // Wakes the whole hierarchy at once. Objects left inactive above (templates, blink
            // overlays, hidden layouts and windows) stay asleep until something switches them on.
            root.SetActive(true);

            // The level itself, last: its Awake tells the LevelManager that the level is loaded.
            var levelObject = new GameObject("NavigationLevel");
            // Made inactive and outside the root, so its three lists can be filled before its
            // Awake runs.
            levelObject.SetActive(false);
            LevelBehaviour level = levelObject.AddComponent<LevelBehaviour>();
            level.levelType = LevelManager.LevelType.Navigation;
            // A copy, because navLevelLoaded is static and the next build clears it; that must not
            // empty this level's list.
            level.RegisteredToLevelLoaded = new List<GameObject>(navLevelLoaded);
            // The unloading and saving lists are drawn from the same registered objects by
            // ReceiversOf, which is given the message name each list is for.
            level.RegisteredToLevelUnloaded = ReceiversOf(navLevelLoaded, "OnLevelUnloaded");
            level.RegisteredToGameSaving = ReceiversOf(navLevelLoaded, "OnBeforeGameSaving");
            // Switched on last; every registered object is already awake by now.
            levelObject.SetActive(true);
        }

        // ---------------------------------------------------------------- the calendar bar

        static NavigationGUIManager BuildNavigationGUI(Transform r, SimulationEventManager sim, ShipNavigation ship, NavigationCameraController cameraController,
            WindsManager winds, NavigationSoundController sound, Camera mapCamera, Camera guiCamera)
        {
            // The look of the calendar bar, the wind rose, the map popup and the popup options is
            // kept on four singleton components that share one object.
            GameObject singletons = NavNode("NavigationSingletons", r);
            NavigationCalendarSingleton calendarArt = singletons.AddComponent<NavigationCalendarSingleton>();
            calendarArt.TimePausedText = "Time paused";
            calendarArt.TimePausedColor = Color.white;
            calendarArt.LevelingUpText = "Leveling up";
            calendarArt.LevelingUpColor = Color.yellow;
            calendarArt.GameSpeedColorSelected = Color.white;
            calendarArt.GameSpeedColorHighlight = Color.yellow;
            calendarArt.GameSpeedColorUnselected = Color.grey;
            calendarArt.MenuTextColorSelected = Color.yellow;
            calendarArt.MenuTextColorUnselected = Color.white;
            calendarArt.MenuTextColorDisabled = Color.grey;
            WindsGUISingleton windArt = singletons.AddComponent<WindsGUISingleton>();
            windArt.SpriteColorUnpaused = Color.white;
            windArt.SpriteColorPaused = Color.grey;
            // NavMapPopupArt fills the map popup's texts, colours and prerequisite icons.
            NavMapPopupArt(singletons.AddComponent<MapPopupGUISingleton>());
            NavigationPopupOptionsSingleton optionColors = singletons.AddComponent<NavigationPopupOptionsSingleton>();
            optionColors.SelectedColor = Color.yellow;
            optionColors.UnselectedColor = Color.white;

            GameObject guiObject = NavNode("NavigationGUI", r);
            guiObject.AddComponent<TooltipCache>();
            NavigationGUIManager gui = guiObject.AddComponent<NavigationGUIManager>();
            // Both GUI layers: (1 << 5) | (1 << 15) = 32 | 32768 = 32800. This manager's elements
            // sit both in the bar, seen by the GUI camera, and on the map, seen by the map camera,
            // and its two cameras match that.
            gui.GUILayer = (1 << NavUILayer) | (1 << NavMapGUILayer);
            gui.Cameras.Add(guiCamera);
            gui.Cameras.Add(mapCamera);
            gui.Ship = ship;
            gui.CameraController = cameraController;
            gui.WindManager = winds;
            gui.SoundController = sound;
            gui.MinViewportMap = new Vector2(0f, 0f);
            gui.MaxViewportMap = new Vector2(1f, 0.85f);
            gui.MaxStandardDelay = 1f;
            gui.MaxDaysLeft = 99;
            gui.MaxDaysLate = 99;
            // The two blink overlays start hidden.
            gui.BlinkAll = NavInactive("BlinkAll", guiObject.transform);
            gui.BlinkWindRose = NavInactive("BlinkWindRose", guiObject.transform);
            navLevelLoaded.Add(guiObject);
            Transform g = guiObject.transform;

            // The date and the sea area.
            GameObject calendar = NavGUINode("Calendar", g, new Vector2(-7f, 4.8f), new Vector2(4f, 0.6f));
            // NavGUINode places by world position, so (-7, 4.8) becomes (993, 4.8, 0) in the GUI
            // camera's view whatever the parent's place. The collider is 4 by 0.6, centred there.
            NavigationCalendarGUIComponent date = calendar.AddComponent<NavigationCalendarGUIComponent>();
            date.GUIType = NavigationGUIManager.NavigationGUIType.Calendar;
            // The Date and SeaArea texts take the calendar's GUI layer, because NavText copies the
            // parent's layer.
            date.UIDateObject = NavText("Date", calendar.transform);
            date.UISeaAreaObject = NavText("SeaArea", calendar.transform);
            date.UIArmadaObject = NavNode("Armada", calendar.transform);
            date.UIArmadaObject.AddComponent<SpriteRenderer>();
            // The pause text and its back sit under one Paused object, so showing or hiding that
            // object handles both.
            date.UIPausedObject = NavNode("Paused", calendar.transform);
            date.UIPausedTextObject = NavText("PausedText", date.UIPausedObject.transform);
            date.UIPausedBackObject = NavNode("PausedBack", date.UIPausedObject.transform);
            date.UIPausedBackObject.AddComponent<SpriteRenderer>();
            date.UIBlinkObject = NavNode("DateBlink", calendar.transform);
            date.UIBlinkObject.AddComponent<Animator>();
            NavGUI(date, gui);

            // The watch: pause and resume.
            GameObject watch = NavGUINode("Watch", g, new Vector2(-4.5f, 4.8f), new Vector2(0.8f, 0.8f));
            NavigationCalendarWatchGUIComponent watchComp = watch.AddComponent<NavigationCalendarWatchGUIComponent>();
            watchComp.GUIType = NavigationGUIManager.NavigationGUIType.CalendarWatch;
            watchComp.UISpriteObject = NavNode("WatchFace", watch.transform);
            watchComp.UISpriteObject.AddComponent<SpriteRenderer>();
            watchComp.UINeedlesObject = NavNode("Needles", watch.transform);
            // The watch's blink is made inactive, while the date's blink above is an active object
            // with an Animator.
            watchComp.UIBlinkObject = NavInactive("WatchBlink", watch.transform);
            NavGUI(watchComp, gui);

            // The game speed buttons, slow and fast.
            int[] speeds = { 10, 5 };
            // Seconds per in-game day for each button: x1 takes 10 seconds a day and x2 takes 5,
            // so x2 runs twice as fast. These labels and the speeds must stay the same length.
            string[] speedLabels = { "x1", "x2" };
            var speedButtons = new List<GameSpeedButton>();
            for (int i = 0; i < speeds.Length; i++)
            {
                // Each button is one unit right of the last: x1 at (-3.5, 4.8), x2 at (-2.5, 4.8).
                GameObject speed = NavGUINode("GameSpeed" + speedLabels[i], g, new Vector2(-3.5f + i, 4.8f), new Vector2(0.8f, 0.6f));
                NavigationGameSpeedGUIComponent speedComp = speed.AddComponent<NavigationGameSpeedGUIComponent>();
                speedComp.GUIType = NavigationGUIManager.NavigationGUIType.GameSpeed;
                // The component's UIIndex i is the same i as the GameSpeedButton added below, and
                // that shared number is how a button and its speed correspond.
                speedComp.UIIndex = i;
                speedComp.UISpriteObject = NavNode("Back", speed.transform);
                speedComp.UISpriteObject.AddComponent<SpriteRenderer>();
                speedComp.UITextObject = NavText("Label", speed.transform);
                speedComp.UITextObject.GetComponent<TextMesh>().text = speedLabels[i];
                NavGUI(speedComp, gui);
                speedButtons.Add(new GameSpeedButton { UIIndex = i, SecondsPerDay = speeds[i] });
            }
            gui.GameSpeedButtons = speedButtons.ToArray();

            // The wind rose and its flags.
            GameObject rose = NavGUINode("WindRose", g, new Vector2(-1f, 4.6f), new Vector2(1f, 1f));
            WindsCalendarGUIComponent roseComp = rose.AddComponent<WindsCalendarGUIComponent>();
            roseComp.GUIType = NavigationGUIManager.NavigationGUIType.Wind;
            // One direction object per entry of WindsManager.DirectionAngles, so the rose follows
            // that array's length.
            roseComp.UIDirectionObjects = new GameObject[WindsManager.DirectionAngles.Length];
            for (int i = 0; i < roseComp.UIDirectionObjects.Length; i++)
            {
                roseComp.UIDirectionObjects[i] = NavNode("Direction" + i, rose.transform);
                roseComp.UIDirectionObjects[i].AddComponent<SpriteRenderer>();
            }
            roseComp.UIWindArrowObject = NavNode("WindArrow", rose.transform);
            roseComp.UIBlinkObject = NavInactive("RoseBlink", rose.transform);
            NavGUI(roseComp, gui);
            var flags = new List<WindFlagObject>();
            // One flag per pair of intensity and sailing status, named after both; three
            // intensities and three statuses would give nine flags. Enum.GetValues lists every
            // declared name, so two names with one value would give two flags for the same pair.
            foreach (WindsManager.Intensity intensity in Enum.GetValues(typeof(WindsManager.Intensity)))
            {
                foreach (WindsManager.SailingStatus status in Enum.GetValues(typeof(WindsManager.SailingStatus)))
                {
                    GameObject flag = NavNode("Flag" + intensity + status, rose.transform);
                    flag.AddComponent<SpriteRenderer>();
                    flags.Add(new WindFlagObject { Intensity = intensity, Status = status, Object = flag });
                }
            }
            gui.FlagObjects = flags.ToArray();

            // The sea button: centres the map on the ship.
            GameObject sea = NavGUINode("Sea", g, new Vector2(1f, 4.8f), new Vector2(1f, 0.6f));
            NavigationCalendarSeaGUIComponent seaComp = sea.AddComponent<NavigationCalendarSeaGUIComponent>();
            seaComp.GUIType = NavigationGUIManager.NavigationGUIType.Sea;
            seaComp.UISpriteObject = NavNode("Back", sea.transform);
            seaComp.UISpriteObject.AddComponent<SpriteRenderer>();
            seaComp.UITextObject = NavText("Label", sea.transform);
            seaComp.UITextObject.GetComponent<TextMesh>().text = "Sea";
            NavGUI(seaComp, gui);

            // The days left button: pause and play while sailing.
            GameObject daysLeft = NavGUINode("DaysLeft", g, new Vector2(2.5f, 4.8f), new Vector2(0.8f, 0.8f));
            NavigationPopupDaysLeftGUIComponent daysLeftComp = daysLeft.AddComponent<NavigationPopupDaysLeftGUIComponent>();
            daysLeftComp.GUIType = NavigationGUIManager.NavigationGUIType.DaysLeft;
            daysLeftComp.UISpriteObject = NavNode("Icon", daysLeft.transform);
            daysLeftComp.UISpriteObject.AddComponent<SpriteRenderer>();
            daysLeftComp.UISpriteOverlay = NavInactive("Overlay", daysLeft.transform);
            NavGUI(daysLeftComp, gui);

            // The route's target flag on the map, with its days left.
            GameObject target = NavNode("RouteTarget", g);
            // Made with NavNode, so the flag stays at the bar holder's origin until moved. On the
            // map GUI layer it is drawn by the map camera and found by the ColliderManager's map
            // GUI entry, which blocks the layers below.
            target.layer = NavMapGUILayer;
            target.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
            NavigationRouteTargetGUIComponent targetComp = target.AddComponent<NavigationRouteTargetGUIComponent>();
            targetComp.GUIType = NavigationGUIManager.NavigationGUIType.RouteTarget;
            targetComp.UIIndex = -1;
            targetComp.UISpriteFlagObject = NavNode("Flag", target.transform);
            targetComp.UISpriteFlagObject.AddComponent<SpriteRenderer>();
            targetComp.UITextDaysLeftObject = NavText("DaysLeftText", target.transform);
            targetComp.UITextDelayObject = NavText("DelayText", target.transform);
            NavGUI(targetComp, gui);

            // The map popup of a harbour: enter or sail away.
            GameObject popups = NavNode("PopupOptions", g);
            // The layer is set before NavText creates DefaultText, because NavText copies the
            // parent's layer at creation.
            popups.layer = NavMapGUILayer;
            TooltipObjectsManager popupManager = popups.AddComponent<TooltipObjectsManager>();
            popupManager.IgnoreTooltipObjectsSize = true;
            popupManager.DefaultTextMesh = NavText("DefaultText", popups.transform).GetComponent<TextMesh>();
            GameObject popup = NavNode("HarborPopup", popups.transform);
            // The same rule applies here: the popup's layer is set before its Text child is made.
            popup.layer = NavMapGUILayer;
            TooltipObject popupTooltip = popup.AddComponent<TooltipObject>();
            popupTooltip.LineNumber = -1;
            popupTooltip.ArrowDirection = TooltipObject.TooltipDirection.ArrowDown;
            NavText("Text", popup.transform).AddComponent<TextMeshExtra>().lineWidth = 3f;
            NavNode("Back", popup.transform).AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("PopupBack");
            NavigationPopupOptionsGUIComponent options = popup.AddComponent<NavigationPopupOptionsGUIComponent>();
            options.GUIType = NavigationGUIManager.NavigationGUIType.PopupOptionGroup;
            // The group component joins the manager before its two options, which NavPopupOption
            // builds and registers in turn.
            NavGUI(options, gui);
            // The options stand 0.4 apart, at local y 0.6 and 0.2. Each option's UIIndex is its
            // Selection value cast to int.
            options.UITextOption1 = NavPopupOption(popup.transform, "Option1", NavigationPopupOptionsGUIComponent.Selection.Option1, new Vector2(0f, 0.6f), gui);
            options.UITextOption2 = NavPopupOption(popup.transform, "Option2", NavigationPopupOptionsGUIComponent.Selection.Option2, new Vector2(0f, 0.2f), gui);
            // Switched off only after all its components are in place.
            popup.SetActive(false);
            // One TooltipObjectsManager serves both the harbour's popup options and the days-left
            // popup.
            gui.PopupOptionsManager = popupManager;
            gui.PopupOptionHighlightObject = NavInactive("PopupOptionHighlight", g);
            gui.DaysLeftPopupManager = popupManager;
            return gui;
        }

        /// <summary>
        /// The option's text object is also the clickable option: it carries a 2 by 0.35 box, a
        /// tooltip and the option component, all on the popup's layer, which NavText copied.
        /// </summary>
        static GameObject NavPopupOption(Transform popup, string name, NavigationPopupOptionsGUIComponent.Selection option, Vector2 offset, GUIManager gui)
        {
            GameObject o = NavText(name, popup);
            o.transform.localPosition = offset;
            o.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.35f);
            o.AddComponent<TooltipComponent>();
            NavigationPopupOptionGUIComponent comp = o.AddComponent<NavigationPopupOptionGUIComponent>();
            comp.Option = option;
            comp.GUIType = NavigationGUIManager.NavigationGUIType.PopupOption;
            comp.UIIndex = (int)option;
            NavGUI(comp, gui);
            return o;
        }

        // ---------------------------------------------------------------- the map info panel

        /// <summary>
        /// The panel in the corner that tells what lies under the pointer: the sea area or land,
        /// the fog, the prevailing wind, the whale area (whales there now or not) and the warnings
        /// (the hazards' names), each a text with its warning icon, over one of two backgrounds
        /// (sea or land) that stand at one of two anchors (with or without the map header).
        /// </summary>
        static void BuildMapInfoGUI(Transform r, SimulationEventManager sim, FogOfWarManager fog, NavigationModifiersManager modifiers,
            VisibilityGraphData graphData, NavigationCameraController cameraController, Camera guiCamera)
        {
            MapInfoGUISingleton art = NavNode("MapInfoGUISingleton", r).AddComponent<MapInfoGUISingleton>();
            art.WarningIcon = Resources.Load<Sprite>("MapInfoWarning");
            var items = new List<MapInfoItem>();
            // Entry slot 0, the area row: one entry per cell type, indexed by the type's value.
            // Land shows the fixed text Land, and every other type carries a {0} placeholder.
            foreach (GridCell.GridCellType cell in Enum.GetValues(typeof(GridCell.GridCellType)))
                items.Add(new MapInfoItem { EntrySlot = 0, EntryIndex = (int)cell, Text = cell == GridCell.GridCellType.Land ? "Land" : "{0}", TextColor = Color.white });
            // Slot 1, the fog row: Sailing reads In sight, Explored reads Explored, and every
            // other level reads Unexplored.
            foreach (FogOfWarManager.FogOfWarLevel level in Enum.GetValues(typeof(FogOfWarManager.FogOfWarLevel)))
                items.Add(new MapInfoItem { EntrySlot = 1, EntryIndex = (int)level, Text = level == FogOfWarManager.FogOfWarLevel.Sailing ? "In sight"
                    : level == FogOfWarManager.FogOfWarLevel.Explored ? "Explored" : "Unexplored", TextColor = Color.white });
            // Slot 2, the wind row: one inactive entry with no index for no prevailing wind, then
            // one active entry per direction, its text built from the enum name.
            items.Add(new MapInfoItem { EntrySlot = 2, EntryActive = false, Text = "No prevailing wind", TextColor = Color.white });
            foreach (WindsManager.Direction direction in Enum.GetValues(typeof(WindsManager.Direction)))
                items.Add(new MapInfoItem { EntrySlot = 2, EntryActive = true, EntryIndex = (int)direction, Text = "Prevailing wind: " + direction, TextColor = Color.white });
            // Slot 3, the whales row: an inactive entry with index 0 when no whales are known,
            // then for each whale modifier an active entry in white and an inactive one in grey,
            // both indexed by the modifier's value.
            items.Add(new MapInfoItem { EntrySlot = 3, EntryActive = false, EntryIndex = 0, Text = "No whales known", TextColor = Color.white });
            foreach (ModifierInfo.ModifierType whales in new[] { ModifierInfo.ModifierType.WhaleFeedingArea, ModifierInfo.ModifierType.WhaleMatingArea, ModifierInfo.ModifierType.WhaleMigrationRoute })
            {
                // Any type other than feeding or mating is named a migration route; only the three
                // types in the array reach this line.
                string name = whales == ModifierInfo.ModifierType.WhaleFeedingArea ? "Whale feeding area"
                    : whales == ModifierInfo.ModifierType.WhaleMatingArea ? "Whale mating area" : "Whale migration route";
                items.Add(new MapInfoItem { EntrySlot = 3, EntryActive = true, EntryIndex = (int)whales, Text = name + ": whales now", TextColor = Color.white });
                items.Add(new MapInfoItem { EntrySlot = 3, EntryActive = false, EntryIndex = (int)whales, Text = name + ": no whales now", TextColor = Color.grey });
            }
            // Slot 4, the warnings row: EntryIndex is the number of warnings, and the number of
            // placeholders matches it, so two warnings pick "Warnings: {0} and {1}". Entries exist
            // for no more than three warnings.
            items.Add(new MapInfoItem { EntrySlot = 4, EntryActive = false, Text = "No warnings", TextColor = Color.white });
            items.Add(new MapInfoItem { EntrySlot = 4, EntryActive = true, EntryIndex = 1, Text = "Warning: {0}", TextColor = Color.red, HasWarning = true });
            items.Add(new MapInfoItem { EntrySlot = 4, EntryActive = true, EntryIndex = 2, Text = "Warnings: {0} and {1}", TextColor = Color.red, HasWarning = true });
            items.Add(new MapInfoItem { EntrySlot = 4, EntryActive = true, EntryIndex = 3, Text = "Warnings: {0}, {1} and {2}", TextColor = Color.red, HasWarning = true });
            art.Items = items.ToArray();

            GameObject holder = NavNode("MapInfoGUI", r);
            holder.layer = NavUILayer;
            MapInfoGUIManager gui = holder.AddComponent<MapInfoGUIManager>();
            gui.GUILayer = 1 << NavUILayer;
            gui.Cameras.Add(guiCamera);
            gui.SimEventManager = sim;
            gui.FogOfWar = fog;
            gui.ModifierManager = modifiers;
            gui.GraphData = graphData;
            gui.CameraController = cameraController;
            navLevelLoaded.Add(holder);

            GameObject panel = NavNode("MapInfo", holder.transform);
            panel.layer = NavUILayer;
            // Placed by world position at (992.5, -3, 0), in the GUI camera's view, and hidden;
            // GUIObjects lists it for the manager.
            panel.transform.position = NavGUIOrigin + new Vector3(-7.5f, -3f, 0f);
            panel.SetActive(false);
            gui.GUIObjects = new[] { panel };
            // Two anchors under the panel, the one with a header 0.6 lower. The backgrounds are
            // parented to the anchor without a header.
            gui.WithHeaderAnchor = NavNode("MapInfoAnchorWithHeader", panel.transform);
            gui.WithHeaderAnchor.transform.localPosition = new Vector3(0f, -0.6f, 0f);
            gui.WithoutHeaderAnchor = NavNode("MapInfoAnchor", panel.transform);
            for (int i = 0; i < 2; i++)
            {
                // Index 0 is the sea background and index 1 the land one.
                GameObject back = NavNode(i == 0 ? "MapInfoSeaBack" : "MapInfoLandBack", gui.WithoutHeaderAnchor.transform);
                back.layer = NavUILayer;
                MapInfoSpriteGUIComponent backComp = back.AddComponent<MapInfoSpriteGUIComponent>();
                backComp.GUIType = MapInfoGUIManager.MapInfoGUIType.Background;
                backComp.UIIndex = i;
                backComp.UISpriteObject = back;
                back.AddComponent<SpriteRenderer>();
                NavGUI(backComp, gui);
            }
            // The row order matches the EntrySlot numbers above: area 0, fog 1, wind 2, whales 3,
            // warnings 4. Each row's text and icon take the row's number as their UIIndex.
            string[] slots = { "MapInfoArea", "MapInfoFog", "MapInfoWind", "MapInfoWhales", "MapInfoWarnings" };
            for (int i = 0; i < slots.Length; i++)
            {
                GameObject text = NavText(slots[i], panel.transform);
                // Rows stand 0.4 apart from y 1.6 down: 1.6, 1.2, 0.8, 0.4 and 0.0. Each text
                // stands 0.3 right of its icon.
                text.transform.localPosition = new Vector3(0.3f, 1.6f - 0.4f * i, 0f);
                MapInfoTextGUIComponent textComp = text.AddComponent<MapInfoTextGUIComponent>();
                textComp.GUIType = MapInfoGUIManager.MapInfoGUIType.TextItem;
                textComp.UIIndex = i;
                textComp.UITextObject = text;
                NavGUI(textComp, gui);
                GameObject icon = NavNode(slots[i] + "Icon", panel.transform);
                icon.layer = NavUILayer;
                icon.transform.localPosition = new Vector3(0f, 1.6f - 0.4f * i, 0f);
                icon.AddComponent<SpriteRenderer>();
                MapInfoSpriteGUIComponent iconComp = icon.AddComponent<MapInfoSpriteGUIComponent>();
                iconComp.GUIType = MapInfoGUIManager.MapInfoGUIType.IconItem;
                iconComp.UIIndex = i;
                iconComp.UISpriteObject = icon;
                NavGUI(iconComp, gui);
            }
        }

        // ---------------------------------------------------------------- the journal

        // The journal's rows: the main quest, then the side and the minor ones, each category
        // with its up and down scroll buttons.
        static readonly QuestsSpecsDB.QuestCategoryType[] NavJournalCategories = {
            QuestsSpecsDB.QuestCategoryType.Main, QuestsSpecsDB.QuestCategoryType.Side, QuestsSpecsDB.QuestCategoryType.Minor };
        /// <summary>
        /// The number of rows per category, in the order of NavJournalCategories: one main, three
        /// side and three minor, seven rows numbered 0 to 6 across the categories.
        /// </summary>
        static readonly int[] NavJournalSpaces = { 1, 3, 3 };

        /// <summary>Each quest type's icons in the journal and on the map.</summary>
        static void NavQuestIcons(QuestMapManager questMap)
        {
            // Enum.GetValues gives one value per declared name, so names sharing a value would
            // repeat it; Distinct keeps one icon set per value. Each icon is looked up by a name
            // built from the type, and Resources.Load gives null for one that is missing.
            foreach (QuestsSpecsDB.QuestType type in Enum.GetValues(typeof(QuestsSpecsDB.QuestType)).Cast<QuestsSpecsDB.QuestType>().Distinct())
                questMap.QuestIcons.Add(new QuestCategoryIcons { Quest = type, Number = -1,
                    ActiveIcon = Resources.Load<Sprite>("Quest" + type + "Active"), InactiveIcon = Resources.Load<Sprite>("Quest" + type),
                    ActiveMapIcon = Resources.Load<Sprite>("QuestMap" + type + "Active"), InactiveMapIcon = Resources.Load<Sprite>("QuestMap" + type),
                    PostQuestIcon = Resources.Load<Sprite>("PostQuest" + type) });
        }

        /// <summary>
        /// The journal: its widget in the calendar bar with the whales and winds filters, the
        /// expanded list of quests by category (icon, status, title, back, overlay, button per
        /// row, scroll buttons), the close, hourglass and help buttons, and the popup of the
        /// selected quest (title, description, go-to button, rewards, close).
        /// </summary>
        static JournalGUIManager BuildJournalGUI(Transform r, SimulationEventManager sim, QuestMapManager questMap, WindsManager winds, Camera guiCamera)
        {
            JournalGUISingleton art = NavNode("JournalGUISingleton", r).AddComponent<JournalGUISingleton>();
            // Every public Sprite field of JournalGUISingleton is loaded from "Journal" plus its
            // field name, so a new Sprite field needs a resource of that name or it stays null.
            foreach (var f in typeof(JournalGUISingleton).GetFields().Where(f => f.FieldType == typeof(Sprite)))
                f.SetValue(art, Resources.Load<Sprite>("Journal" + f.Name));
            foreach (QuestsSpecsDB.QuestType type in Enum.GetValues(typeof(QuestsSpecsDB.QuestType)).Cast<QuestsSpecsDB.QuestType>().Distinct())
                art.SideQuestsGUIElements.Add(new SideQuestCategoryGUIElements { Class = type, UnselectedBack = Resources.Load<Sprite>("JournalSideBack" + type) });
            // One reward element per reward type, its icon named JournalReward plus the type.
            art.RewardElements = Enum.GetValues(typeof(QuestsSpecsDB.QuestRewardType)).Cast<QuestsSpecsDB.QuestRewardType>()
                .Select(t => new JournalRewardGUIElements { Reward = t, Icon = Resources.Load<Sprite>("JournalReward" + t) }).ToArray();
            art.SelectedTextColor = Color.yellow;
            art.UnselectedTextColor = Color.white;
            art.InactiveTextColor = Color.grey;
            art.MinRewardDigitsForBigNumberBack = 4;

            GameObject holder = NavNode("JournalGUI", r);
            holder.layer = NavUILayer;
            holder.AddComponent<TooltipCache>();
            JournalGUIManager gui = holder.AddComponent<JournalGUIManager>();
            gui.GUILayer = 1 << NavUILayer;
            gui.Cameras.Add(guiCamera);
            gui.QuestMapManager = questMap;
            gui.EventManager = sim;
            gui.WindManager = winds;
            gui.BlinkQuest = -1;
            gui.FiltersBlink = NavInactive("FiltersBlink", holder.transform);
            gui.MainBlink = NavInactive("MainBlink", holder.transform);
            gui.MinorBlink = NavInactive("MinorBlink", holder.transform);
            gui.SideBlink = NavInactive("SideBlink", holder.transform);
            gui.DetailBlink = NavInactive("DetailBlink", holder.transform);
            navLevelLoaded.Add(holder);
            Transform h = holder.transform;

            // The widget and the filters, in the calendar bar.
            GameObject widget = NavJournalButton("JournalWidget", h, JournalGUIManager.JournalGUIType.WidgetButton, 0, new Vector2(4f, 4.8f), new Vector2(1.2f, 0.6f), gui);
            // Widget and filter positions are GUI-camera positions set through NavGUINode: the
            // widget at x 4, the whales filter at x 5.2 and the winds filter at x 6.1, all at y
            // 4.8.
            NavJournalSprite("JournalWidgetSprite", widget.transform, JournalGUIManager.JournalGUIType.WidgetSprite, 0, gui);
            // The overlays start hidden, but their sprite components are registered with the
            // manager before that.
            NavJournalSprite("JournalWidgetOverlay", widget.transform, JournalGUIManager.JournalGUIType.WidgetOverlay, 0, gui).SetActive(false);
            NavText("JournalWidgetText", widget.transform).GetComponent<TextMesh>().text = "Journal";
            GameObject whales = NavJournalButton("WhalesFilter", h, JournalGUIManager.JournalGUIType.FilterButton, 0, new Vector2(5.2f, 4.8f), new Vector2(0.8f, 0.6f), gui);
            NavJournalSprite("WhalesFilterSprite", whales.transform, JournalGUIManager.JournalGUIType.FilterSprite, 0, gui);
            NavJournalSprite("WhalesFilterOverlay", whales.transform, JournalGUIManager.JournalGUIType.FilterOverlay, 0, gui).SetActive(false);
            GameObject windsFilter = NavJournalButton("WindsFilter", h, JournalGUIManager.JournalGUIType.WindsButton, 0, new Vector2(6.1f, 4.8f), new Vector2(0.8f, 0.6f), gui);
            NavJournalSprite("WindsFilterOverlay", windsFilter.transform, JournalGUIManager.JournalGUIType.WindsOverlay, 0, gui).SetActive(false);

            // The expanded journal.
            GameObject expanded = NavNode("JournalExpanded", h);
            expanded.layer = NavUILayer;
            gui.ExpandedGUI = expanded;
            Transform e = expanded.transform;
            NavNode("JournalBack", e).AddComponent<SpriteRenderer>();
            // These buttons are children of the expanded journal, so they hide with it, but they
            // are placed by world position, so their place does not depend on it.
            GameObject close = NavJournalButton("JournalClose", e, JournalGUIManager.JournalGUIType.CloseButton, 0, new Vector2(-2.4f, 4f), new Vector2(0.35f, 0.35f), gui);
            NavJournalSprite("JournalCloseIcon", close.transform, JournalGUIManager.JournalGUIType.CloseIcon, 0, gui);
            GameObject hourglass = NavJournalButton("JournalHourglass", e, JournalGUIManager.JournalGUIType.HourglassButton, 0, new Vector2(-2.9f, 4f), new Vector2(0.35f, 0.35f), gui);
            NavJournalSprite("JournalHourglassIcon", hourglass.transform, JournalGUIManager.JournalGUIType.HourglassIcon, 0, gui);
            NavJournalButton("JournalHelp", e, JournalGUIManager.JournalGUIType.HelpButton, 0, new Vector2(-3.4f, 4f), new Vector2(0.35f, 0.35f), gui);

            // slot counts the rows across all categories, and y is the next row's height. Traced:
            // main's row 0 is at 3.5, followed by a 0.2 gap; side's rows 1 to 3 are at 2.85, 2.40
            // and 1.95; minor's rows 4 to 6 are at 1.30, 0.85 and 0.40.
            int slot = 0;
            float y = 3.5f;
            for (int c = 0; c < NavJournalCategories.Length; c++)
            {
                // The scroll indexes are 2c and 2c + 1: main 0 and 1, side 2 and 3, minor 4 and 5.
                // The scroll buttons below get the same numbers.
                gui.CategoryGUIParams.Add(new QuestCategoryGUIParameters { Category = NavJournalCategories[c], Spaces = NavJournalSpaces[c],
                    UpScrollUIIndex = 2 * c, DownScrollUIIndex = 2 * c + 1 });
                NavJournalButton("JournalScrollUp" + NavJournalCategories[c], e, JournalGUIManager.JournalGUIType.ScrollButton, 2 * c, new Vector2(-2.4f, y), new Vector2(0.3f, 0.3f), gui);
                // The loop steps slot and y together, 0.45 down per row, so when it ends y is one
                // step below the last row.
                for (int i = 0; i < NavJournalSpaces[c]; i++, slot++, y -= 0.45f)
                {
                    GameObject row = NavJournalButton("JournalQuest" + slot, e, JournalGUIManager.JournalGUIType.QuestButton, slot, new Vector2(-6f, y), new Vector2(3.6f, 0.4f), gui);
                    NavJournalSprite("JournalQuestBack" + slot, row.transform, JournalGUIManager.JournalGUIType.QuestBack, slot, gui);
                    NavJournalSprite("JournalQuestOverlay" + slot, row.transform, JournalGUIManager.JournalGUIType.QuestOverlay, slot, gui).SetActive(false);
                    NavJournalSprite("JournalQuestIcon" + slot, row.transform, JournalGUIManager.JournalGUIType.QuestIcon, slot, gui);
                    NavJournalSprite("JournalQuestStatus" + slot, row.transform, JournalGUIManager.JournalGUIType.QuestStatusIcon, slot, gui);
                    NavJournalText("JournalQuestTitle" + slot, row.transform, JournalGUIManager.JournalGUIType.QuestTitle, slot, gui);
                }
                // Adding 0.45 brings the down button back to the last row's height; the up button
                // shares the first row's height.
                NavJournalButton("JournalScrollDown" + NavJournalCategories[c], e, JournalGUIManager.JournalGUIType.ScrollButton, 2 * c + 1, new Vector2(-2.4f, y + 0.45f), new Vector2(0.3f, 0.3f), gui);
                // An extra 0.2 gap between categories.
                y -= 0.2f;
            }

            // The selected quest's popup, placed at its row when it opens; its parts stand to
            // the right of the list.
            GameObject popup = NavNode("JournalPopup", e);
            popup.layer = NavUILayer;
            gui.PopupObject = popup;
            Transform p = popup.transform;
            NavNode("JournalPopupBack", p).AddComponent<SpriteRenderer>();
            NavJournalText("JournalPopupTitle", p, JournalGUIManager.JournalGUIType.PopupQuestTitle, 0, gui).transform.localPosition = new Vector3(4.5f, 0f, 0f);
            GameObject description = NavJournalText("JournalQuestDescription", p, JournalGUIManager.JournalGUIType.QuestDescription, 0, gui);
            description.transform.localPosition = new Vector3(4.5f, -0.5f, 0f);
            // NavJournalButton first puts the button at the GUI origin. The local position set
            // next replaces that, so the button moves with the popup.
            GameObject goTo = NavJournalButton("JournalGoToQuest", p, JournalGUIManager.JournalGUIType.GoToQuestButton, 0, Vector2.zero, new Vector2(1.5f, 0.35f), gui);
            goTo.transform.localPosition = new Vector3(4.5f, -1.6f, 0f);
            NavJournalText("JournalGoToQuestText", goTo.transform, JournalGUIManager.JournalGUIType.GoToQuestText, 0, gui).GetComponent<TextMesh>().text = "Go to quest";
            NavJournalSprite("JournalGoToQuestOverlay", goTo.transform, JournalGUIManager.JournalGUIType.GoToQuestOverlay, 0, gui).SetActive(false);
            // Three reward slots 0.7 apart, at local x 3.8, 4.5 and 5.2, each with its text back
            // and its text as children.
            for (int i = 0; i < 3; i++)
            {
                GameObject reward = NavJournalSprite("JournalReward" + i, p, JournalGUIManager.JournalGUIType.RewardIcon, i, gui);
                reward.transform.localPosition = new Vector3(3.8f + 0.7f * i, -2.1f, 0f);
                NavJournalSprite("JournalRewardBack" + i, reward.transform, JournalGUIManager.JournalGUIType.RewardTextBack, i, gui);
                NavJournalText("JournalRewardText" + i, reward.transform, JournalGUIManager.JournalGUIType.RewardText, i, gui);
            }
            GameObject popupClose = NavJournalButton("JournalPopupClose", p, JournalGUIManager.JournalGUIType.PopupCloseButton, 0, Vector2.zero, new Vector2(0.35f, 0.35f), gui);
            popupClose.transform.localPosition = new Vector3(6.5f, 0f, 0f);
            // Both are hidden only after all their parts are registered with the manager.
            popup.SetActive(false);
            expanded.SetActive(false);
            return gui;
        }

        /// <summary>A clickable part of the journal: its collider and its own sprite.</summary>
        static GameObject NavJournalButton(string name, Transform parent, JournalGUIManager.JournalGUIType type, int index, Vector2 at, Vector2 size, GUIManager gui)
        {
            // Clickable through the collider NavGUINode gives it. The visible sprite is a child
            // named Sprite, so the button's collider and its picture are separate objects.
            GameObject o = NavGUINode(name, parent, at, size);
            JournalButtonGUIComponent comp = o.AddComponent<JournalButtonGUIComponent>();
            comp.GUIType = type;
            comp.UIIndex = index;
            comp.UISpriteObject = NavNode("Sprite", o.transform);
            comp.UISpriteObject.AddComponent<SpriteRenderer>();
            NavGUI(comp, gui);
            return o;
        }

        /// <summary>
        /// The object is its own UISpriteObject. Unlike a button it has no collider, and it sits at
        /// its parent's origin until moved.
        /// </summary>
        static GameObject NavJournalSprite(string name, Transform parent, JournalGUIManager.JournalGUIType type, int index, GUIManager gui)
        {
            GameObject o = NavNode(name, parent);
            o.layer = NavUILayer;
            o.AddComponent<SpriteRenderer>();
            o.AddComponent<TooltipComponent>();
            JournalSpriteGUIComponent comp = o.AddComponent<JournalSpriteGUIComponent>();
            comp.GUIType = type;
            comp.UIIndex = index;
            comp.UISpriteObject = o;
            NavGUI(comp, gui);
            return o;
        }

        static GameObject NavJournalText(string name, Transform parent, JournalGUIManager.JournalGUIType type, int index, GUIManager gui)
        {
            GameObject o = NavText(name, parent);
            o.layer = NavUILayer;
            o.AddComponent<TooltipComponent>();
            JournalTextGUIComponent comp = o.AddComponent<JournalTextGUIComponent>();
            comp.GUIType = type;
            comp.UIIndex = index;
            comp.UITextObject = o;
            NavGUI(comp, gui);
            return o;
        }

        // ---------------------------------------------------------------- non-city harbours

        /// <summary>
        /// The popup of a whaling station or safe dock, over the ship: its header, its four work
        /// options, the close and help buttons.
        /// </summary>
        static NonCityHarborGUIManager BuildNonCityHarborGUI(Transform r, ShipNavigation ship, NavigationCameraController cameraController, Camera mapCamera)
        {
            NonCityHarborGUISingleton art = NavNode("NonCityHarborGUISingleton", r).AddComponent<NonCityHarborGUISingleton>();
            art.EnabledOptionTextColor = Color.white;
            art.DisabledOptionTextColor = Color.grey;
            art.GetOilDescription = "Treat blubber";
            art.HuntFoodDescription = "Hunt food";
            art.FindWaterDescription = "Find water";
            art.ChopWoodDescription = "Chop wood";
            art.ResourceObtainedDescription = "Obtained";

            // The popup's own box, which only measures whether it fits on screen, stays on the
            // default layer: on the map's GUI layer it would block the clicks on the map where the
            // hidden popup stands.
            GameObject popup = NavNode("NonCityHarbor", r);
            // A 3 by 2.5 box centred on the popup, reaching 1.5 to each side and 1.25 up and down.
            popup.AddComponent<BoxCollider2D>().size = new Vector2(3f, 2.5f);
            popup.AddComponent<GUISoundComponent>();
            NonCityHarborGUIManager gui = popup.AddComponent<NonCityHarborGUIManager>();
            // The manager looks only at the map GUI layer through the map camera, where its
            // header, options and buttons are.
            gui.GUILayer = 1 << NavMapGUILayer;
            gui.Cameras.Add(mapCamera);
            gui.Ship = ship;
            gui.CameraController = cameraController;
            gui.OptionHighlightObject = NavInactive("OptionHighlight", popup.transform);
            navLevelLoaded.Add(popup);

            GameObject header = NavNode("NonCityHarborHeader", popup.transform);
            header.layer = NavMapGUILayer;
            // The header sits 1 unit above the popup's centre. The options and the close and help
            // buttons are its children, so they move with it.
            header.transform.localPosition = new Vector3(0f, 1f, 0f);
            NonCityHarborHeaderGUIComponent headerComp = header.AddComponent<NonCityHarborHeaderGUIComponent>();
            headerComp.GUIType = NonCityHarborGUIManager.HarborGUIType.HarborHeader;
            headerComp.UISpriteImage = NavNode("Image", header.transform);
            headerComp.UISpriteImage.AddComponent<SpriteRenderer>();
            NavGUI(headerComp, gui);

            // Four options 0.45 apart under the header, at local y -0.4, -0.85, -1.3 and -1.75.
            // From the popup's centre that is 0.6, 0.15, -0.3 and -0.75, all inside its box.
            for (int i = 0; i < 4; i++)
            {
                // The layer is set before the NavText children are made, so they inherit the map
                // GUI layer.
                GameObject option = NavNode("NonCityHarborOption" + i, header.transform);
                option.layer = NavMapGUILayer;
                option.transform.localPosition = new Vector3(0f, -0.4f - 0.45f * i, 0f);
                option.AddComponent<BoxCollider2D>().size = new Vector2(2.8f, 0.4f);
                option.AddComponent<TooltipComponent>();
                NonCityHarborOptionGUIComponent comp = option.AddComponent<NonCityHarborOptionGUIComponent>();
                comp.GUIType = NonCityHarborGUIManager.HarborGUIType.HarborOption;
                comp.UIIndex = i;
                comp.UITextDescription = NavText("Description", option.transform);
                comp.UISpriteLeft = NavNode("LeftIcon", option.transform);
                comp.UISpriteLeft.AddComponent<SpriteRenderer>();
                comp.UISpriteRight = NavNode("RightIcon", option.transform);
                comp.UISpriteRight.AddComponent<SpriteRenderer>();
                comp.UITextBoxRight = NavNode("RightBox", option.transform);
                // The Obtained text sits inside RightBox rather than directly under the option.
                comp.UITextRight = NavText("Obtained", comp.UITextBoxRight.transform);
                comp.UISpritePrice = NavNode("PriceIcon", option.transform);
                comp.UISpritePrice.AddComponent<SpriteRenderer>();
                comp.UITextPrice = NavText("Price", option.transform);
                NavGUI(comp, gui);
            }

            GameObject close = NavNode("NonCityHarborClose", header.transform);
            close.layer = NavMapGUILayer;
            // Close stands at local (1.3, 0.3) from the header and help at (0.9, 0.3).
            close.transform.localPosition = new Vector3(1.3f, 0.3f, 0f);
            close.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
            NonCityHarborCloseGUIComponent closeComp = close.AddComponent<NonCityHarborCloseGUIComponent>();
            closeComp.GUIType = NonCityHarborGUIManager.HarborGUIType.HarborCloseButton;
            closeComp.UIHighlightObject = NavInactive("Highlight", close.transform);
            NavGUI(closeComp, gui);

            GameObject help = NavNode("NonCityHarborHelp", header.transform);
            help.layer = NavMapGUILayer;
            help.transform.localPosition = new Vector3(0.9f, 0.3f, 0f);
            help.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
            NonCityHarborHelpGUIComponent helpComp = help.AddComponent<NonCityHarborHelpGUIComponent>();
            helpComp.GUIType = NonCityHarborGUIManager.HarborGUIType.HelpButton;
            helpComp.UIHighlightObject = NavNode("Highlight", help.transform);
            helpComp.UIHighlightObject.AddComponent<SpriteRenderer>();
            NavGUI(helpComp, gui);
            return gui;
        }

        // ---------------------------------------------------------------- the map popup and safe docks

        /// <summary>The map popup's texts, colours and the icons of its prerequisites (IDs 0 to 3).</summary>
        static void NavMapPopupArt(MapPopupGUISingleton art)
        {
            art.DropAnchorText = "Drop anchor";
            art.HuntWhalesText = "Hunt whales";
            art.ExploreAreaText = "Explore the area";
            art.CreateSafeDockText = "Create safe dock";
            art.SailAwayText = "Sail away";
            art.SafeDockNameText = "Name";
            art.BackText = "Back";
            art.ActiveColor = Color.white;
            art.InactiveColor = Color.grey;
            art.AmountBackground = Resources.Load<Sprite>("AmountBackground");
            art.HuntWhalesPrerequisiteSatisfied = Resources.Load<Sprite>("HuntWhalesOn");
            art.HuntWhalesPrerequisiteUnsatisfied = Resources.Load<Sprite>("HuntWhalesOff");
            // IDs 0 to 3 here must match the IDs of the SafeDockPrerequisite entries and the
            // UIIndex of the four prerequisite icons in BuildMapPopupGUI. Each icon pair is loaded
            // as PrerequisiteOn or PrerequisiteOff plus the ID.
            for (int i = 0; i < 4; i++)
                art.PrerequisitesGUIElements.Add(new SafeDockPrerequisiteGUIElements { ID = i, SatisfiedIcon = Resources.Load<Sprite>("PrerequisiteOn" + i), UnsatisfiedIcon = Resources.Load<Sprite>("PrerequisiteOff" + i) });
        }

        /// <summary>
        /// The sites where a safe dock may be built, as markers under their filler; its editor menus
        /// ("Get Safe Dock Slots from Child Objects", then "Put Quest Marks in DB") numbered them in
        /// order and put them in the static database.
        /// </summary>
        static void NavSafeDockSlots(Transform r, VisibilityGraphPathfinding pathfinding)
        {
            SafeDockSlotDBFiller filler = NavNode("SafeDockSlots", r).AddComponent<SafeDockSlotDBFiller>();
            // Called from BuildNavigation while the root is still inactive, so
            // LevelManager.Instance and its gameStaticDB must already exist when the level is
            // built.
            filler.gameStaticDB = LevelManager.Instance.gameStaticDB;
            filler.Pathfinding = pathfinding;
            // Rows hold x and y. Each slot becomes a child named by its position in the file, so
            // its index is the slot's ID, the same index NavGraphData gives the slot's node.
            List<string[]> slots = NavCsv("SafeDockSlots");
            for (int i = 0; i < slots.Count; i++)
            {
                GameObject slot = NavNode("SafeDockSlot" + i, filler.transform);
                // A local position under the filler, which sits at the root's origin, so the local
                // place is also the world place that NavGraphData matches against.
                slot.transform.localPosition = new Vector3(NavFloat(slots[i][0]), NavFloat(slots[i][1]), 0f);
                slot.AddComponent<SafeDockSlotItem>();
            }
            // Calls two non-public instance methods of the filler by name, in this order, at build
            // time while the filler is still asleep. With these binding flags a public method of
            // the same name is not found, and GetMethod then returns null.
            foreach (string menu in new[] { "GetSafeDockSlots", "PutSafeDockSlots" })
                typeof(SafeDockSlotDBFiller).GetMethod(menu, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(filler, null);
        }

        /// <summary>
        /// The popup at the ship when it stops at sea: the Basic layout (drop anchor, hunt whales
        /// with its icon, create safe dock with its four prerequisite icons, the wood's amount, and
        /// sail away) and the CreatingSafeDock one (the name, edited in place, create and back);
        /// its prerequisites (each wired to the handler's methods), the name editor, and the
        /// factory of safe docks with its prefab (a harbour with its name label).
        /// </summary>
        static void BuildMapPopupGUI(Transform r, SimulationEventManager sim, ShipNavigation ship, NavigationCameraController cameraController,
            NavigationSoundController sound, Camera mapCamera, GameObject cities)
        {
            SafeDockPrerequisiteHandler prerequisites = NavNode("SafeDockPrerequisites", r).AddComponent<SafeDockPrerequisiteHandler>();
            // Each row names the handler's prerequisite method and its amount method, in ID order
            // 0 to 3. Only the wood check has an amount method other than NoAmount.
            string[][] checks = {
                new[] { "SafeDockSkill_Prerequisite", "NoAmount" }, new[] { "Wood_Prerequisite", "Wood_Amount" },
                new[] { "SafeDockSquare_Prerequisite", "NoAmount" }, new[] { "FreeSafeDock_Prerequisite", "NoAmount" },
            };
            for (int i = 0; i < checks.Length; i++)
            {
                // The ID is the row's index, so the row order decides which icon and which art
                // entry each check belongs to.
                var prerequisite = new SafeDockPrerequisite { ID = i, PrerequisiteCallback = new UnityEngine.Events.UnityEvent(), AmountCallback = new UnityEngine.Events.UnityEvent() };
                // The method is named by a string on the handler, so each name must match a method
                // of SafeDockPrerequisiteHandler.
                prerequisite.PrerequisiteCallback.AddPersistentCall(prerequisites, checks[i][0]);
                prerequisite.AmountCallback.AddPersistentCall(prerequisites, checks[i][1]);
                prerequisites.Prerequisites.Add(prerequisite);
            }
            navLevelLoaded.Add(prerequisites.gameObject);

            // The safe docks: a harbour on the map like the others, with its name under it.
            GameObject dock = NavInactive("SafeDock", r);
            // The safe dock template starts inactive under the root and sits on the city layer
            // like the harbours, so the ColliderManager's city entry finds it.
            dock.layer = NavCityLayer;
            // The lines below fetch the CityComponent again with GetComponent; it is the one added
            // here.
            dock.AddComponent<CityComponent>().UnselectedIcon = Resources.Load<Sprite>("SafeDockIcon");
            dock.GetComponent<CityComponent>().SelectedIcon = Resources.Load<Sprite>("SafeDockIconSelected");
            dock.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            NavNode("Icon", dock.transform).AddComponent<SpriteRenderer>();
            dock.GetComponent<CityComponent>().BlinkObject = NavInactive("Blink", dock.transform);
            // The name label, 0.4 below the icon, inherits the city layer from the dock.
            NavText("SafeDockName", dock.transform).transform.localPosition = new Vector3(0f, -0.4f, 0f);
            // The factory's holder is a child of Cities, so safe docks share a parent with the
            // harbours.
            GameObject docks = NavNode("SafeDocks", cities.transform);
            SafeDockFactory factory = docks.AddComponent<SafeDockFactory>();
            factory.SimEventManager = sim;
            factory.Factory = docks.AddComponent<GameObjectFactory>();
            factory.Factory.Base = dock;
            factory.Factory.PoolRange = 2;
            navLevelLoaded.Add(docks);

            // The name editor: one line, the keys that move in it.
            EditableTextManager editable = EditableTextOn(NavNode("MapPopupKeyboard", r), 1);

            // The popup's own box, which only measures whether it fits on screen, stays on the
            // default layer, as the harbour popup's does.
            GameObject popup = NavNode("MapPopup", r);
            // The same 3 by 2.5 box as the harbour popup.
            popup.AddComponent<BoxCollider2D>().size = new Vector2(3f, 2.5f);
            popup.AddComponent<GUISoundComponent>();
            popup.AddComponent<TooltipCache>();
            MapPopupGUIManager gui = popup.AddComponent<MapPopupGUIManager>();
            gui.GUILayer = 1 << NavMapGUILayer;
            gui.Cameras.Add(mapCamera);
            gui.simEventManager = sim;
            gui.prerequisitesHandler = prerequisites;
            gui.factory = factory;
            gui.CameraController = cameraController;
            gui.Ship = ship;
            gui.Sound = sound;
            gui.EditableText = editable;
            gui.HighlightObject = NavInactive("MapPopupHighlight", popup.transform);
            navLevelLoaded.Add(popup);

            // Two layouts, both starting inactive, each listed with its PopupType.
            GameObject basic = NavInactive("MapPopupBasic", popup.transform);
            GameObject creating = NavInactive("MapPopupCreateSafeDock", popup.transform);
            gui.GUIObjects.Add(new PopupGUIObject { Type = MapPopupGUIManager.PopupType.Basic, GUIObject = basic });
            gui.GUIObjects.Add(new PopupGUIObject { Type = MapPopupGUIManager.PopupType.CreatingSafeDock, GUIObject = creating });
            // Four Basic options 0.4 apart at local y 1.9, 1.5, 1.1 and 0.7, with UIIndex 0 to 3.
            for (int i = 0; i < 4; i++)
                NavMapPopupOption(basic.transform, "MapPopupOption" + i, i, new Vector2(0f, 1.9f - 0.4f * i), gui);
            // The hunt whales icon stands at (1.3, 1.5), the height of option 1, with its own 0.3
            // box for its tooltip.
            GameObject hunt = NavMapPopupSprite(basic.transform, "HuntWhalesIcon", MapPopupGUIManager.MapPopupGUIType.HuntWhalesIcon, 0, new Vector2(1.3f, 1.5f), gui);
            hunt.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
            // The four prerequisite icons stand in a row at y 0.8 and x -0.6, -0.2, 0.2 and 0.6,
            // and index i belongs to the prerequisite with ID i. Each icon has a number back and a
            // number text offset by (0.15, -0.15).
            for (int i = 0; i < 4; i++)
            {
                GameObject icon = NavMapPopupSprite(basic.transform, "SafeDockPrerequisite" + i, MapPopupGUIManager.MapPopupGUIType.PrerequisiteIcon, i, new Vector2(-0.6f + 0.4f * i, 0.8f), gui);
                icon.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
                NavMapPopupSprite(icon.transform, "SafeDockPrerequisiteAmountBack" + i, MapPopupGUIManager.MapPopupGUIType.PrerequisiteNumberBack, i, new Vector2(0.15f, -0.15f), gui);
                // The amount text inherits the icon's map GUI layer, which NavMapPopupSprite set
                // before this.
                GameObject amount = NavText("SafeDockPrerequisiteAmount" + i, icon.transform);
                amount.transform.localPosition = new Vector3(0.15f, -0.15f, 0f);
                MapPopupTextGUIComponent amountComp = amount.AddComponent<MapPopupTextGUIComponent>();
                amountComp.UnregisterOnDisable = true;
                amountComp.GUIType = MapPopupGUIManager.MapPopupGUIType.PrerequisiteNumber;
                amountComp.UIIndex = i;
                amountComp.UITextObject = amount;
                NavGUI(amountComp, gui);
            }
            // The CreatingSafeDock layout reuses indexes 0 to 2 at the same heights as the first
            // three Basic options. UnregisterOnDisable keeps the hidden layout's components out of
            // the manager.
            for (int i = 0; i < 3; i++)
                NavMapPopupOption(creating.transform, "SafeDockOption" + i, i, new Vector2(0f, 1.9f - 0.4f * i), gui);
            // The popup and its layouts are never given a layer, so they stay on the default one.
            // The name text copied that from its parent, and its layer is therefore set by hand.
            GameObject name = NavText("SafeDockNameEdit", creating.transform);
            name.layer = NavMapGUILayer;
            // At (0.6, 1.9), beside option 0 of this layout.
            name.transform.localPosition = new Vector3(0.6f, 1.9f, 0f);
            MapPopupTextGUIComponent nameComp = name.AddComponent<MapPopupTextGUIComponent>();
            nameComp.UnregisterOnDisable = true;
            nameComp.GUIType = MapPopupGUIManager.MapPopupGUIType.EditableText;
            nameComp.UITextObject = name;
            NavGUI(nameComp, gui);
            gui.SafeDockNameTextMesh = name.GetComponent<TextMesh>();
        }

        /// <summary>
        /// An option of the map popup: its button and its text (with its tooltip). The two layouts
        /// give the same indexes to their options, so each component leaves the manager while its
        /// layout is hidden.
        /// </summary>
        static void NavMapPopupOption(Transform layout, string name, int index, Vector2 at, MapPopupGUIManager gui)
        {
            GameObject button = NavNode(name, layout);
            button.layer = NavMapGUILayer;
            button.transform.localPosition = at;
            // A 2.4 by 0.35 box; the options stand 0.4 apart, so neighbouring boxes leave a 0.05
            // gap.
            button.AddComponent<BoxCollider2D>().size = new Vector2(2.4f, 0.35f);
            MapPopupButtonGUIComponent buttonComp = button.AddComponent<MapPopupButtonGUIComponent>();
            buttonComp.UnregisterOnDisable = true;
            buttonComp.GUIType = MapPopupGUIManager.MapPopupGUIType.OptionButton;
            buttonComp.UIIndex = index;
            NavGUI(buttonComp, gui);
            // The text inherits the button's layer, set just before.
            GameObject text = NavText(name + "Text", button.transform);
            text.AddComponent<TooltipComponent>();
            MapPopupTextGUIComponent textComp = text.AddComponent<MapPopupTextGUIComponent>();
            textComp.UnregisterOnDisable = true;
            textComp.GUIType = MapPopupGUIManager.MapPopupGUIType.OptionText;
            textComp.UIIndex = index;
            textComp.UITextObject = text;
            NavGUI(textComp, gui);
            // The button learns its text last, after both are registered.
            buttonComp.UITextObject = text;
        }

        /// <summary>
        /// Sprite parts of the map popup sit on the map GUI layer at a local place, act as their
        /// own UISpriteObject and leave the manager while hidden.
        /// </summary>
        static GameObject NavMapPopupSprite(Transform parent, string name, MapPopupGUIManager.MapPopupGUIType type, int index, Vector2 at, MapPopupGUIManager gui)
        {
            GameObject o = NavNode(name, parent);
            o.layer = NavMapGUILayer;
            o.transform.localPosition = at;
            o.AddComponent<SpriteRenderer>();
            o.AddComponent<TooltipComponent>();
            MapPopupSpriteGUIComponent comp = o.AddComponent<MapPopupSpriteGUIComponent>();
            comp.UnregisterOnDisable = true;
            comp.GUIType = type;
            comp.UIIndex = index;
            comp.UISpriteObject = o;
            NavGUI(comp, gui);
            return o;
        }

        // ---------------------------------------------------------------- notifications

        static readonly NotificationsDB.NotificationType[] NavNotificationsHandled = {
            NotificationsDB.NotificationType.States, NotificationsDB.NotificationType.LowHP, NotificationsDB.NotificationType.LowMorale,
            NotificationsDB.NotificationType.ShipLowHP, NotificationsDB.NotificationType.LowResource, NotificationsDB.NotificationType.UpgradeReady,
            NotificationsDB.NotificationType.LevelUp, NotificationsDB.NotificationType.CrewUpgrade, NotificationsDB.NotificationType.Quarterdeck,
            NotificationsDB.NotificationType.Quests,
        };

        /// <summary>
        /// The notifications manager with its four handlers (each kind's condition, strings and
        /// click wired to the handler's methods of that kind) and the bar of icons on the GUI
        /// camera, one button per icon.
        /// </summary>
        static void BuildNotifications(Transform r, SimulationEventManager sim, NavigationCameraController cameraController, GameObject cities, Camera guiCamera)
        {
            GameObject holder = NavNode("Notifications", r);
            NotificationsManager manager = holder.AddComponent<NotificationsManager>();
            manager.SimEventManager = sim;
            // The four handlers share the holder's object with the manager.
            manager.ConditionHandler = holder.AddComponent<NotificationConditionsHandler>();
            manager.StringsHandler = holder.AddComponent<NotificationStringsHandler>();
            manager.ClickHandler = holder.AddComponent<NotificationOnClickHandler>();
            manager.TriggerHandler = holder.AddComponent<NotificationTriggerHandler>();
            manager.ClickHandler.CameraController = cameraController;
            manager.ClickHandler.CitiesParentObject = cities;
            // For each kind in NavNotificationsHandled, three callbacks are bound by names built
            // from the kind. For LowHP these are GetLowHPNotifications, GetLowHPStrings and
            // OnLowHPClick, so each handler needs a method of that name for every kind listed.
            foreach (NotificationsDB.NotificationType type in NavNotificationsHandled)
            {
                var condition = new ConditionCallback { NotificationType = type, Callback = new UnityEngine.Events.UnityEvent() };
                condition.Callback.AddPersistentCall(manager.ConditionHandler, "Get" + type + "Notifications");
                manager.ConditionHandler.Callbacks.Add(condition);
                var strings = new StringCallback { NotificationType = type, Callback = new UnityEngine.Events.UnityEvent() };
                strings.Callback.AddPersistentCall(manager.StringsHandler, "Get" + type + "Strings");
                manager.StringsHandler.Callbacks.Add(strings);
                var click = new ClickCallback { NotificationType = type, Callback = new UnityEngine.Events.UnityEvent() };
                click.Callback.AddPersistentCall(manager.ClickHandler, "On" + type + "Click");
                manager.ClickHandler.Callbacks.Add(click);
            }
            // Sick crew is told through the crew states' texts: its condition raises nothing.
            manager.ConditionHandler.Callbacks.Add(new ConditionCallback { NotificationType = NotificationsDB.NotificationType.MemberState, Callback = new UnityEngine.Events.UnityEvent() });
            // Only LevelUp has a trigger, and only when it is added, bound to OnAddLevelUp on the
            // trigger handler; its remove event stays empty.
            var levelUp = new TriggerCallback { NotificationType = NotificationsDB.NotificationType.LevelUp,
                OnAddCallback = new UnityEngine.Events.UnityEvent(), OnRemoveCallback = new UnityEngine.Events.UnityEvent() };
            levelUp.OnAddCallback.AddPersistentCall(manager.TriggerHandler, "OnAddLevelUp");
            manager.TriggerHandler.TriggerCallbacks.Add(levelUp);
            navLevelLoaded.Add(holder);

            NotificationsGUISingleton art = holder.AddComponent<NotificationsGUISingleton>();
            // Art is made for every notification kind, not only the handled ones: the inactive
            // background is named Notification plus the kind, and the active one adds Active.
            foreach (NotificationsDB.NotificationType type in Enum.GetValues(typeof(NotificationsDB.NotificationType)))
                art.GUIElements.Add(new NotificationGUIElements { Notification = type,
                    ActiveBackground = Resources.Load<Sprite>("Notification" + type + "Active"), InactiveBackground = Resources.Load<Sprite>("Notification" + type) });
            art.IssueNewIcon = Resources.Load<Sprite>("NotificationIssueNew");
            art.NewsNewIcon = Resources.Load<Sprite>("NotificationNewsNew");
            art.NewIssuesNotificationHeader = "{0}: {1} new";
            art.NoIssuesNotificationHeader = "{0}";
            art.NewNewsNotificationHeader = "{0}: {1} new";
            art.NoNewsNotificationHeader = "{0}";

            GameObject bar = NavNode("NotificationsGUI", r);
            bar.AddComponent<TooltipCache>();
            NotificationsGUIManager gui = bar.AddComponent<NotificationsGUIManager>();
            gui.GUILayer = 1 << NavUILayer;
            gui.Cameras.Add(guiCamera);
            gui.notificationsManager = manager;
            gui.MaxTooltipRows = 8;
            gui.Blink = NavInactive("Blink", bar.transform);
            // The manager and its GUI refer to each other; the manager learns its GUI only here.
            manager.GUIManager = gui;
            navLevelLoaded.Add(bar);
            // Six icons down the right of the GUI view, 0.9 apart, at world x 1008.8 and y 3.5,
            // 2.6, 1.7, 0.8, -0.1 and -1.0.
            for (int i = 0; i < 6; i++)
            {
                GameObject icon = NavNode("NotificationIcon" + i, bar.transform);
                icon.layer = NavUILayer;
                icon.transform.position = NavGUIOrigin + new Vector3(8.8f, 3.5f - 0.9f * i, 0f);
                icon.AddComponent<SpriteRenderer>();
                icon.AddComponent<TooltipComponent>();
                NotificationsSpriteGUIComponent iconComp = icon.AddComponent<NotificationsSpriteGUIComponent>();
                iconComp.GUIType = NotificationsGUIManager.NotificationsGUIType.NotificationIcon;
                iconComp.UIIndex = i;
                iconComp.UISpriteObject = icon;
                NavGUI(iconComp, gui);

                // The new marker and the button are children of the icon and share its index i.
                // The button's 0.8 box leaves 0.1 between neighbouring icons.
                GameObject isNew = NavNode("NotificationNew" + i, icon.transform);
                isNew.layer = NavUILayer;
                isNew.AddComponent<SpriteRenderer>();
                NotificationsSpriteGUIComponent newComp = isNew.AddComponent<NotificationsSpriteGUIComponent>();
                newComp.GUIType = NotificationsGUIManager.NotificationsGUIType.NotificationNewIcon;
                newComp.UIIndex = i;
                newComp.UISpriteObject = isNew;
                NavGUI(newComp, gui);

                GameObject button = NavNode("NotificationButton" + i, icon.transform);
                button.layer = NavUILayer;
                button.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
                NotificationsButtonGUIComponent buttonComp = button.AddComponent<NotificationsButtonGUIComponent>();
                buttonComp.GUIType = NotificationsGUIManager.NotificationsGUIType.NotificationButton;
                buttonComp.UIIndex = i;
                NavGUI(buttonComp, gui);
            }
        }

        // ---------------------------------------------------------------- pirates

        /// <summary>
        /// A pirate ship: its own pathfinder, its sprite (first child) and animator, its state
        /// machine's callbacks for each status, its fog of war rules and its tooltip.
        /// </summary>
        static GameObject NavPirateTemplate(Transform r, VisibilityGraphData graphData, NavigationSoundController sound)
        {
            // One pathfinder object under the root, which the template references.
            GameObject pathfinder = NavNode("PiratePathfinding", r);
            VisibilityGraphPathfinding pathfinding = pathfinder.AddComponent<VisibilityGraphPathfinding>();
            pathfinding.GraphData = graphData;

            GameObject pirate = NavNode("Pirate", r);
            // Switched off before anything is added to it, so the template never wakes.
            pirate.SetActive(false);
            GameObject sprite = NavNode("PirateSprite", pirate.transform);
            sprite.AddComponent<SpriteRenderer>();
            Animator animator = sprite.AddComponent<Animator>();
            pirate.AddComponent<Rigidbody2D>();
            pirate.AddComponent<TooltipComponent>();
            PirateBehaviour behaviour = pirate.AddComponent<PirateBehaviour>();
            behaviour.Pathfinding = pathfinding;
            behaviour.AnimatorController = animator;
            behaviour.Blink = NavInactive("Blink", pirate.transform);
            behaviour.Sound = sound;
            // One entry per PirateStatus, with its three callbacks bound by names built from the
            // status: a status S binds S_Start, S_Update and S_DateChanged on PirateBehaviour, so
            // every status needs all three methods.
            foreach (PirateBehaviour.PirateStatus status in Enum.GetValues(typeof(PirateBehaviour.PirateStatus)))
            {
                var callback = new PirateStatusCallback {
                    Status = status,
                    StartCallback = new UnityEngine.Events.UnityEvent(),
                    UpdateCallback = new UnityEngine.Events.UnityEvent(),
                    DayChangedCallback = new UnityEngine.Events.UnityEvent()
                };
                callback.StartCallback.AddPersistentCall(behaviour, status + "_Start");
                callback.UpdateCallback.AddPersistentCall(behaviour, status + "_Update");
                callback.DayChangedCallback.AddPersistentCall(behaviour, status + "_DateChanged");
                behaviour.StatusCallbacks.Add(callback);
            }
            // The fog of war rules are chosen by method name on the component itself. A pirate
            // uses its current transform and current tile, pirate rules for visibility and
            // spotting, and counts as active as its GameObject does.
            FogOfWarComponent fog = pirate.AddComponent<FogOfWarComponent>();
            fog.PositionCallback.AddPersistentCall(fog, "Position_CurrentTransform");
            fog.SetVisibilityCallback.AddPersistentCall(fog, "SetVisibility_Pirate");
            fog.GetTilesCallback.AddPersistentCall(fog, "GetTiles_CurrentTile");
            fog.IsSpottedCallback.AddPersistentCall(fog, "IsSpotted_Pirate");
            fog.SetSpottedCallback.AddPersistentCall(fog, "SetSpotted_Pirate");
            fog.IsActiveCallback.AddPersistentCall(fog, "IsActive_GameObject");
            return pirate;
        }

        // ---------------------------------------------------------------- the modifiers

        /// <summary>A modifier on the map: its icon and area, its pin and label, its collider,
        /// its fog of war rules and its tooltip.</summary>
        static GameObject NavModifierTemplate(Transform r, VisibilityGraphData graphData)
        {
            GameObject mod = NavNode("Modifier", r);
            // On the modifier layer, the layer given to the manager as ModifierLayer. The
            // BoxCollider2D keeps Unity's default size.
            mod.layer = NavModifierLayer;
            mod.AddComponent<BoxCollider2D>();
            mod.AddComponent<Rigidbody2D>();
            NavigationModifierComponent comp = mod.AddComponent<NavigationModifierComponent>();
            comp.GraphData = graphData;
            comp.MainImageObject = NavNode("Icon", mod.transform);
            comp.MainImageObject.AddComponent<SpriteRenderer>();
            GameObject area = NavNode("Area", mod.transform);
            area.AddComponent<SpriteRenderer>();
            comp.AreaObjects.Add(area);
            GameObject pin = NavNode("Pin", mod.transform);
            pin.AddComponent<SpriteRenderer>();
            GameObject label = NavText("Label", mod.transform);
            // The pin and the label are the two attachments, in that order.
            comp.Attachments = new[] { new ModifierAttachment { AttachmentObject = pin }, new ModifierAttachment { AttachmentObject = label } };
            comp.Blink = NavInactive("Blink", mod.transform);
            // Unlike the pirate's, its tiles come from its box collider, and its visibility,
            // spotting and activity use the modifier methods.
            FogOfWarComponent fog = mod.AddComponent<FogOfWarComponent>();
            fog.PositionCallback.AddPersistentCall(fog, "Position_CurrentTransform");
            fog.SetVisibilityCallback.AddPersistentCall(fog, "SetVisibility_Modifier");
            fog.GetTilesCallback.AddPersistentCall(fog, "GetTiles_BoxCollider");
            fog.IsSpottedCallback.AddPersistentCall(fog, "IsSpotted_Modifier");
            fog.SetSpottedCallback.AddPersistentCall(fog, "SetSpotted_Modifier");
            fog.IsActiveCallback.AddPersistentCall(fog, "IsActive_Modifier");
            mod.AddComponent<ModifierTooltipComponent>();
            // Switched off last. The root is inactive anyway, but this keeps the template itself
            // off after the root is activated.
            mod.SetActive(false);
            return mod;
        }

        /// <summary>The art of each kind of modifier: its icons and one area.</summary>
        static void NavModifierArt(Transform r)
        {
            ModifierGUISingleton art = NavNode("ModifierGUI", r).AddComponent<ModifierGUISingleton>();
            // One element per modifier type, with its icon, its selected icon and a single area
            // sprite without attachments, each named Modifier plus the type.
            foreach (ModifierInfo.ModifierType type in Enum.GetValues(typeof(ModifierInfo.ModifierType)))
            {
                art.Elements.Add(new ModifierGUIElements {
                    Type = type,
                    Icon = Resources.Load<Sprite>("Modifier" + type),
                    SelectedIcon = Resources.Load<Sprite>("Modifier" + type + "Selected"),
                    AreaInfos = new[] { new ModifierAreaInfo { AreaSprite = Resources.Load<Sprite>("Modifier" + type + "Area"), Attachments = new Transform[0] } }
                });
            }
            foreach (WhaleRouteInfo.RoutePieceSize size in Enum.GetValues(typeof(WhaleRouteInfo.RoutePieceSize)))
                art.WhaleRouteElements.Add(new WhaleRoutePiece { Size = size, ColliderSize = new Vector2(1f + (int)size, 0.5f) });
            art.WhaleAreaActiveAlpha = 1f;
            art.WhaleAreaInactiveAlpha = 0.4f;
        }

        /// <summary>The tooltip of each kind of modifier: its tooltip keys (a whale area's: name,
        /// whales there now or not, its season, its whales) and the way it is built.</summary>
        static ModifierTooltip[] NavModifierTooltips(ModifierTooltipManager manager)
        {
            var tooltips = new List<ModifierTooltip>();
            foreach (ModifierInfo.ModifierType type in Enum.GetValues(typeof(ModifierInfo.ModifierType)))
            {
                bool whales = type == ModifierInfo.ModifierType.WhaleFeedingArea || type == ModifierInfo.ModifierType.WhaleMatingArea
                    || type == ModifierInfo.ModifierType.WhaleMigrationRoute;
                var tooltip = new ModifierTooltip { Modifier = type, GetTooltipFunc = new UnityEngine.Events.UnityEvent() };
                // Whale types get five keys, the fourth naming the type, so WhaleFeedingArea gives
                // MODIFIER_03_WHALEFEEDINGAREA. Every other type gets one key, MODIFIER_ plus its
                // name in upper case. ToUpperInvariant keeps the key the same under any culture.
                tooltip.TooltipKeys = whales
                    ? new[] { "MODIFIER_00", "MODIFIER_01", "MODIFIER_02", "MODIFIER_03_" + type.ToString().ToUpperInvariant(), "MODIFIER_04" }
                    : new[] { "MODIFIER_" + type.ToString().ToUpperInvariant() };
                tooltip.GetTooltipFunc.AddPersistentCall(manager, whales ? "GetTooltip_WhaleArea" : "GetTooltip_Basic");
                tooltips.Add(tooltip);
            }
            return tooltips.ToArray();
        }

        // ---------------------------------------------------------------- the map's data

        /// <summary>
        /// The sea areas: the cells of each area, as the editor's "Fill areas info" left them. The
        /// harbour holds them too (a legendary creature job's creation places its creature there).
        /// </summary>
        public static SeaAreasManager AddSeaAreas(GameObject holder, VisibilityGraphData graphData)
        {
            // Both components go on the given holder, and the filler is given the areas manager
            // and the graph.
            SeaAreasManager seaAreas = holder.AddComponent<SeaAreasManager>();
            SeaAreasFiller seaFiller = holder.AddComponent<SeaAreasFiller>();
            seaFiller.SeaAreas = seaAreas;
            seaFiller.GraphData = graphData;
            // A fresh list on every call, so the areas come only from the file.
            seaAreas.Areas = new List<AreaNavigationInfo>();
            foreach (string[] row in NavCsv("SeaAreas"))
            {
                // Each row holds the area name, then the x, y, width and height of a rectangle
                // whose x, y is its lower left corner. An unknown name makes Enum.Parse throw.
                var area = (SeaAreasDB.SeaAreaType)Enum.Parse(typeof(SeaAreasDB.SeaAreaType), row[0]);
                var rect = new Rect(NavFloat(row[1]), NavFloat(row[2]), NavFloat(row[3]), NavFloat(row[4]));
                // The areas' z order follows their order in the file.
                seaAreas.SeaCollidersZOrder.Add(area);
                // A cell belongs to an area when it is not land and its centre lies in the
                // rectangle. Rect.Contains includes the left and lower edges but not the right and
                // upper ones, so for (0, 0, 2, 2) a centre at (0, 1) is in and one at (2, 1) is
                // not. A cell inside overlapping rectangles joins each area.
                seaAreas.Areas.Add(new AreaNavigationInfo {
                    SeaArea = area,
                    Cells = graphData.Grid.Cells.Where(c => c.CellType != GridCell.GridCellType.Land && rect.Contains(graphData.Grid.GetCellCenter(c))).ToList()
                });
            }
            return seaAreas;
        }

        /// <summary>
        /// The visibility graph as the editor generated it: the land polygons, their convex corners
        /// as nodes ("Generate Visibility Graph"), the corners that join other polygons marked
        /// CrossPolygon and their edges made ("Use current nodes"), then the grid's cells and the
        /// nodes each sees ("Reset Visibility Cache"); the harbours are the nodes at their places.
        /// </summary>
        static VisibilityGraphData NavGraphData()
        {
            // A ScriptableObject made at runtime, not loaded from an asset.
            VisibilityGraphData data = ScriptableObject.CreateInstance<VisibilityGraphData>();
            // MapGrid holds one row after its header: the x, y, width and height of the bounds,
            // then the rows and columns. First throws if the file has no data row.
            string[] grid = NavCsv("MapGrid").First();
            data.Grid = new GridMap();
            data.Grid.Bounds = new Rect(NavFloat(grid[0]), NavFloat(grid[1]), NavFloat(grid[2]), NavFloat(grid[3]));
            data.Grid.Rows = int.Parse(grid[4]);
            data.Grid.Columns = int.Parse(grid[5]);
            // These are layer masks, not layer numbers.
            data.CityLayer = 1 << NavCityLayer;
            data.ObstacleLayer = 1 << NavObstacleLayer;
            data.MapLayer = 1 << NavMapLayer;
            data.MaxDistanceFromCity = 0.15f;

            // Each row holds the polygon index, x, y, and whether the corner is a cross-polygon
            // node.
            List<string[]> corners = NavCsv("VisibilityGraph");
            // The polygon count is the highest index plus one, so indexes 0, 0, 0, 2 give three
            // polygons, the middle one with no vertices. Max throws on a file with no rows.
            int polygonCount = corners.Max(c => int.Parse(c[0])) + 1;
            var polygons = new Polygon[polygonCount];
            // Vertices keep their file order within each polygon.
            for (int p = 0; p < polygonCount; p++)
                polygons[p] = new Polygon(corners.Where(c => int.Parse(c[0]) == p).Select(c => new Vector2(NavFloat(c[1]), NavFloat(c[2]))).ToArray());

            var graph = new Graph();
            // The graph builds its nodes from the polygons, within the grid's bounds.
            graph.CreateGraphFromPolygons(polygons, data.Grid.Bounds);
            // Marking comes after the nodes exist and before CreateEdges, the order the summary's
            // menus follow. A flagged corner marks every node at its place, compared with
            // Vector2's ==, which Unity makes tolerant of tiny float differences.
            foreach (string[] c in corners.Where(c => bool.Parse(c[3])))
            {
                var at = new Vector2(NavFloat(c[1]), NavFloat(c[2]));
                foreach (GraphNode node in graph.Nodes.Where(n => n.Vertex == at))
                    node.CrossPolygon = true;
            }
            graph.CreateEdges();

            var cityNodes = new List<CityNode>();
            // The same rows as the harbours in BuildNavigation. Each harbour takes the index of
            // the first node at its place, or -1 when no node is there.
            foreach (string[] row in NavCsv("MapCities"))
            {
                var at = new Vector2(NavFloat(row[2]), NavFloat(row[3]));
                int index = Array.FindIndex(graph.Nodes, n => n.Vertex == at);
                cityNodes.Add(new CityNode {
                    City = (CityDB.CityID)Enum.Parse(typeof(CityDB.CityID), row[0]),
                    IDSafeDock = int.Parse(row[1]),
                    VertexIndex = index
                });
            }
            // The safe dock slots stand on coast corners too, each a node of the custom safe dock
            // with the slot's ID (the slots are numbered in order, see NavSafeDockSlots).
            List<string[]> slots = NavCsv("SafeDockSlots");
            // Slot i gets ID i, the same numbering as the children NavSafeDockSlots makes from the
            // same rows.
            for (int i = 0; i < slots.Count; i++)
            {
                var at = new Vector2(NavFloat(slots[i][0]), NavFloat(slots[i][1]));
                cityNodes.Add(new CityNode { City = CityDB.CityID.CustomSafeDock, IDSafeDock = i, VertexIndex = Array.FindIndex(graph.Nodes, n => n.Vertex == at) });
            }
            graph.CityNodes = cityNodes.ToArray();
            data.GraphData = graph;
            // The grid is filled from the finished graph last, once the city nodes are set. The
            // cells that BuildNavigation and AddSeaAreas read exist only from here on.
            data.Grid.CreateFromGraph(graph);
            return data;
        }

        /// <summary>
        /// The winds of the map, which the scene's static database held: each wind's area, the
        /// speed bonuses and the daily chances.
        /// </summary>
        static void NavFillWinds()
        {
            GameStaticDB staticDB = UnityEngine.Object.FindObjectOfType<GameStaticDB>();
            // Leaves the database alone when no GameStaticDB is found or when it already has at
            // least one wind spec; only an empty database is filled.
            if (staticDB == null || (staticDB.Winds != null && staticDB.Winds.Specs != null && staticDB.Winds.Specs.Length > 0))
                return;
            var winds = new WindsSpecsDB();
            // Each row holds the ID, the prevailing type, the direction and the affected tiles.
            // Tiles are x:y pairs joined by semicolons, so 3:4;5:6 gives the tiles (3, 4) and (5,
            // 6).
            winds.Specs = NavCsv("Winds").Select(row => new WindSpec {
                ID = int.Parse(row[0]),
                Prevailing = (WindsManager.PrevailingWindType)Enum.Parse(typeof(WindsManager.PrevailingWindType), row[1]),
                Direction = (WindsManager.Direction)Enum.Parse(typeof(WindsManager.Direction), row[2]),
                AffectedTiles = row[3].Split(';').Select(t => t.Split(':')).Select(t => new WindSpec.Tile { X = int.Parse(t[0]), Y = int.Parse(t[1]) }).ToArray()
            }).ToArray();
            // Each row holds an intensity, a sailing status and a whole-number speed bonus.
            winds.SpeedBonuses = NavCsv("WindSpeedBonuses").Select(row => new WindSpeedBonus {
                Intensity = (WindsManager.Intensity)Enum.Parse(typeof(WindsManager.Intensity), row[0]),
                Status = (WindsManager.SailingStatus)Enum.Parse(typeof(WindsManager.SailingStatus), row[1]),
                SpeedBonus = int.Parse(row[2])
            }).ToArray();
            // Read without a header row, each row a name and a whole number. ToDictionary throws
            // on a repeated name, and each lookup below throws if its name is missing.
            var param = NavCsv("WindParams", false).ToDictionary(row => row[0], row => int.Parse(row[1]));
            winds.DirectionChangeDailyChance = param["DirectionChangeDailyChance"];
            winds.IntensityChangeDailyChanceDefault = param["IntensityChangeDailyChanceDefault"];
            winds.IntensityChangeBackDailyChance = param["IntensityChangeBackDailyChance"];
            // Assigned only after every part has been parsed, so a file that fails to parse leaves
            // the database unchanged.
            staticDB.Winds = winds;
        }

        // ---------------------------------------------------------------- helpers

        /// <summary>The art of the ship's sight: opaque inside the circle, clear outside.</summary>
        static Texture2D NavRoundMask(int size)
        {
            var mask = new Texture2D(size, size);
            var pixels = new Color[size * size];
            // The circle fills the texture: its radius is half the size, and it is centred in the
            // middle.
            float radius = size * 0.5f;
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    // The distance from the texture's centre to the pixel's centre. With size 300,
                    // pixel (150, 150) is 0.71 away and opaque, while the corner pixel (0, 0) is
                    // about 211 away, beyond 150, and clear.
                    float d = new Vector2(x + 0.5f - radius, y + 0.5f - radius).magnitude;
                    // Every pixel is white and only the alpha changes. The row-major index x + y *
                    // size is the order SetPixels expects.
                    pixels[x + y * size] = new Color(1f, 1f, 1f, d <= radius ? 1f : 0f);
                }
            mask.SetPixels(pixels);
            // Apply uploads the pixels to the GPU; without it the texture would not show the new
            // values.
            mask.Apply();
            return mask;
        }

        /// <summary>The rows of src/Data/Navigation/NAME.csv (without the header row).</summary>
        static List<string[]> NavCsv(string name, bool header = true)
        {
            // Loads Navigation/NAME as a TextAsset through Resources. A missing asset gives null,
            // and .text then throws.
            string text = Resources.Load<TextAsset>("Navigation/" + name).text;
            // Lines are trimmed, which also drops a trailing carriage return, and empty lines are
            // removed before the header is skipped, so a blank first line never counts as the
            // header. Fields are split on every comma, so no field may contain one.
            return text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Skip(header ? 1 : 0)
                .Select(l => l.Split(',')).ToList();
        }

        static float NavFloat(string s)
        {
            // Invariant culture, so "1.5" parses as one and a half even where the current culture
            // writes decimals with a comma.
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        static GameObject NavNode(string name, Transform parent)
        {
            var o = new GameObject(name);
            // With worldPositionStays false, the new object starts at its parent's origin with no
            // rotation or scale of its own, and on layer 0.
            o.transform.SetParent(parent, false);
            return o;
        }

        static GameObject NavInactive(string name, Transform parent)
        {
            GameObject o = NavNode(name, parent);
            o.SetActive(false);
            return o;
        }

        static GameObject NavText(string name, Transform parent)
        {
            GameObject o = NavNode(name, parent);
            // The text takes the parent's layer as it is at this moment; a later change to the
            // parent's layer does not reach it, so callers set the parent's layer first.
            o.layer = parent.gameObject.layer;
            o.AddComponent<MeshRenderer>();
            o.AddComponent<TextMesh>();
            return o;
        }

        /// <summary>A GUI element at a spot of the GUI camera's view, with its collider.</summary>
        static GameObject NavGUINode(string name, Transform parent, Vector2 at, Vector2 size)
        {
            GameObject o = NavNode(name, parent);
            o.layer = NavUILayer;
            // A world position, not a local one: the element lands at NavGUIOrigin plus at,
            // whatever its parent, inside the GUI camera's view.
            o.transform.position = NavGUIOrigin + (Vector3)at;
            o.AddComponent<BoxCollider2D>().size = size;
            o.AddComponent<TooltipComponent>();
            return o;
        }

        static void NavGUI(GUIComponent comp, GUIManager manager)
        {
            // The only link made here between a component and its manager; every builder calls it
            // after filling the component's fields.
            comp.Manager = manager;
        }

        /// <summary>
        /// The navigation report of the Harbor level (called from BuildHarbor): its singleton, the
        /// oil price manager it hands the sold barrels to, and NavReportGUIManager with its window:
        /// the captain's portrait, name, level, health, traits (with their scroll buttons) and
        /// states, a row per crew slot, the cargo sold and the lays, the news, and the close and
        /// help buttons.
        /// </summary>
        static partial void AddNavReport(Transform r, Camera camera)
        {
            NavReportGUISingleton look = Node("NavReportGUISingleton", r).AddComponent<NavReportGUISingleton>();
            look.CloseActiveColor = Color.white;
            look.CloseInactiveColor = Color.gray;
            look.NotificationGUIElements = new List<HarborNotificationGUIElements> {
                new HarborNotificationGUIElements { Type = HarborNotification.HarborNotificationType.UpgradeReadyToInstall, BaseText = "An upgrade is ready to be installed at the shipwright.", HighPriority = true },
            };
            // Added with no fields set here.
            Node("OilPriceManagerHarbor", r).AddComponent<OilPriceManagerHarbor>();

            NavReportGUIManager m = Manager<NavReportGUIManager>(r, "NavReportGUIManager", camera);
            // TraitSlots also sets how many trait sprites the loop below makes, so the manager's
            // count and the built sprites agree.
            m.TraitSlots = 3;
            GameObject window = Node("NavReportWindow", m.transform);
            // The window is hidden and listed as the manager's only GUI object.
            window.SetActive(false);
            m.GUIObjects = new[] { window };
            Transform w = window.transform;
            ReportComp<NavReportSpriteGUIComponent>(w, "ReportCaptainPortrait", m, NavReportGUIManager.NavReportGUIType.CaptainPortrait, 0);
            ReportComp<NavReportTextGUIComponent>(w, "ReportCaptainName", m, NavReportGUIManager.NavReportGUIType.CaptainName, 0);
            ReportComp<NavReportTextGUIComponent>(w, "ReportCaptainLevel", m, NavReportGUIManager.NavReportGUIType.CaptainLevel, 0);
            ReportComp<NavReportHealthBarGUIComponent>(w, "ReportCaptainHealth", m, NavReportGUIManager.NavReportGUIType.CaptainHealthBar, 0);
            for (int i = 0; i < m.TraitSlots; i++)
                Comp<NavReportSpriteGUIComponent>(w, "ReportCaptainTrait" + i, m, NavReportGUIManager.NavReportGUIType.CaptainTrait, i, true);   // hovered for its tooltip
            // Three captain state sprites, indexes 0 to 2.
            for (int i = 0; i < 3; i++)
                ReportComp<NavReportSpriteGUIComponent>(w, "ReportCaptainState" + i, m, NavReportGUIManager.NavReportGUIType.CaptainModifier, i);
            // Two trait scroll buttons, indexes 0 and 1, each with its icon.
            for (int i = 0; i < 2; i++)
            {
                Comp<NavReportButtonGUIComponent>(w, "ReportTraitScroll" + i, m, NavReportGUIManager.NavReportGUIType.TraitScrollButton, i, true);
                ReportComp<NavReportSpriteGUIComponent>(w, "ReportTraitScrollIcon" + i, m, NavReportGUIManager.NavReportGUIType.TraitScrollIcon, i);
            }
            // Six crew rows, with index i on all seven parts of a row; the skill icon is also
            // given the TooltipCrewComponent type.
            for (int i = 0; i < 6; i++)
            {
                Comp<NavReportSpriteGUIComponent>(w, "ReportCrewSkill" + i, m, NavReportGUIManager.NavReportGUIType.CrewSkillIcon, i, false, typeof(TooltipCrewComponent));
                ReportComp<NavReportTextGUIComponent>(w, "ReportCrewName" + i, m, NavReportGUIManager.NavReportGUIType.CrewName, i);
                ReportComp<NavReportTextGUIComponent>(w, "ReportCrewLevel" + i, m, NavReportGUIManager.NavReportGUIType.CrewLevel, i);
                ReportComp<NavReportSpriteGUIComponent>(w, "ReportCrewLevelBack" + i, m, NavReportGUIManager.NavReportGUIType.CrewLevelBack, i);
                ReportComp<NavReportHealthBarGUIComponent>(w, "ReportCrewHealth" + i, m, NavReportGUIManager.NavReportGUIType.CrewHealthBar, i);
                ReportComp<NavReportTextGUIComponent>(w, "ReportCrewNews" + i, m, NavReportGUIManager.NavReportGUIType.CrewNewsText, i);
                ReportComp<NavReportSpriteGUIComponent>(w, "ReportCrewNewsBack" + i, m, NavReportGUIManager.NavReportGUIType.CrewNewsPriorityImage, i);
            }
            ReportComp<NavReportTextGUIComponent>(w, "ReportBlubber", m, NavReportGUIManager.NavReportGUIType.BlubberAmount, 0);
            ReportComp<NavReportTextGUIComponent>(w, "ReportBlubberCash", m, NavReportGUIManager.NavReportGUIType.BlubberCash, 0);
            ReportComp<NavReportTextGUIComponent>(w, "ReportOil", m, NavReportGUIManager.NavReportGUIType.OilAmount, 0);
            ReportComp<NavReportTextGUIComponent>(w, "ReportOilCash", m, NavReportGUIManager.NavReportGUIType.OilCash, 0);
            ReportComp<NavReportTextGUIComponent>(w, "ReportTotalCash", m, NavReportGUIManager.NavReportGUIType.TotalCash, 0);
            ReportComp<NavReportTextGUIComponent>(w, "ReportCaptainLay", m, NavReportGUIManager.NavReportGUIType.CaptainLay, 0);
            ReportComp<NavReportTextGUIComponent>(w, "ReportCrewLay", m, NavReportGUIManager.NavReportGUIType.CrewLay, 0);
            // Four news lines, each with its priority back.
            for (int i = 0; i < 4; i++)
            {
                ReportComp<NavReportTextGUIComponent>(w, "ReportNews" + i, m, NavReportGUIManager.NavReportGUIType.NewsText, i);
                ReportComp<NavReportSpriteGUIComponent>(w, "ReportNewsBack" + i, m, NavReportGUIManager.NavReportGUIType.NewsPriorityImage, i);
            }
            Comp<NavReportButtonGUIComponent>(w, "ReportClose", m, NavReportGUIManager.NavReportGUIType.CloseButton, 0, true);
            ReportComp<NavReportSpriteGUIComponent>(w, "ReportCloseBack", m, NavReportGUIManager.NavReportGUIType.CloseSprite, 0);
            ReportComp<NavReportTextGUIComponent>(w, "ReportCloseText", m, NavReportGUIManager.NavReportGUIType.CloseText, 0).Change("Continue");
            Comp<NavReportButtonGUIComponent>(w, "ReportHelp", m, NavReportGUIManager.NavReportGUIType.HelpButton, 0, true);
            ReportComp<NavReportSpriteGUIComponent>(w, "ReportHelpIcon", m, NavReportGUIManager.NavReportGUIType.HelpSprite, 0);
        }

        /// <summary>A component of the report that only shows; its text or sprite holder carries its name.</summary>
        static T ReportComp<T>(Transform parent, string name, GUIManager manager, NavReportGUIManager.NavReportGUIType type, int index) where T : GUIComponent
        {
            // Built through Comp, after which every public GameObject field of T is renamed to
            // name, so the component's text or sprite holder carries the same name as the
            // component. Each such field must already hold an object, because the cast and the
            // rename run without a check.
            T c = Comp<T>(parent, name, manager, type, index, false);
            foreach (var f in typeof(T).GetFields().Where(f => f.FieldType == typeof(GameObject)))
                ((GameObject)f.GetValue(c)).name = name;
            return c;
        }
    }
}
