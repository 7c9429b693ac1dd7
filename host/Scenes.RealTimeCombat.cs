/*
 * Builds the real-time combat scene in code: a perspective camera, a CombatConfig with tuning
 * values and whale collision rules, a CombatLog, a sea object, and an inactive manager object
 * whose event, collision, combat, GUI, factory and debug components are wired to each other by
 * field. Entity and command-icon prefabs are made inactive under an inactive CombatPrefabs child,
 * so they serve only as templates for the factory. The order of steps matters: every reference is
 * set before the manager object is activated, the whale is instantiated only after that, and the
 * level object is activated last. Small helpers build rules, child objects, animators, clips,
 * entities, men and icons on layers 8, 9 and 10.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Combat rules part, the older real-time combat as the TestLevel held it: the manager object
    /// (CombatManager, its factory with the entity and command prefabs, the collision and event
    /// managers, the command screen CombatGUIManager with the play button's CombatUIGUIManager, the
    /// debug panel), the CombatConfig and CombatLog singletons, and a whale placed in the sea. The
    /// player's whaleboats, crew and ship come from the game's GameDB when the combat starts.
    /// </summary>
    public static partial class Scenes
    {
        // The layers of the combat: entities, entities that collide, and the command icons.
        const int RtEntityLayer = 8;
        /// <summary>
        /// Each layer becomes a mask bit through 1 &lt;&lt; layer, so layer 8 gives 256, 9 gives
        /// 512 and 10 gives 1024; the combat GUI mask ORs all three into 1792.
        /// </summary>
        const int RtCollidableLayer = 9;
        const int RtIconLayer = 10;

        /// <summary>
        /// A partial method of this form is implicitly private and returns void; this declaration
        /// and the implementation below let the other parts of Scenes call it.
        /// </summary>
        static partial void BuildRealTimeCombat();

        static partial void BuildRealTimeCombat()
        {
            // The combat's camera looks at the sea in perspective (the debug panel tilts it).
            Camera camera = Camera.main;
            camera.orthographic = false;
            camera.fieldOfView = 60;

            // CombatConfig and CombatLog sit on their own active objects outside the manager, so
            // they exist before any component under the manager wakes.
            var config = new GameObject("CombatConfig").AddComponent<CombatConfig>();
            // With the layer constants, EntityMask is 256 and CollidableEntityMask is 512.
            config.EntityMask = 1 << RtEntityLayer;
            config.CollidableEntityMask = 1 << RtCollidableLayer;
            config.SecondsPerTurn = 3f;
            config.MinDistanceRaysInBox = 0.25f;
            config.WhaleBoatBaseMinDistance = 0.5f;
            config.WhaleBoatBaseMaxDistance = 3f;
            config.WhaleBoatBaseMaxAngle = 60;
            config.PxDForFinalAngle = 0.5f;
            config.TrajectoryPoints = 10;
            config.CurvatureFactor = 0.5f;
            config.EpsilonAngle = 1f;
            config.HarpoonBaseMaxDistance = 5f;
            config.HarpoonBaseMaxAngle = 60;
            config.HarpoonBaseDamage = 10;
            config.HarpoonOverboardBaseDamage = 5;
            config.HarpoonCriticalChanceMultiplier = 0.05f;
            config.HarpoonChanceToHitCloseEntites = 0.5f;
            config.QuickturnTargetOffset = 1f;
            config.QuickturnCurveAngle = 90f;
            config.AbandonWhaleboatMinDistance = 0.6f;
            config.AbandonWhaleboatMaxIterations = 10;
            config.AbandonWhaleboatMaxDistanceMultiplier = 3;
            config.SwimBaseMaxDistance = 1f;
            config.GetOnBoardBaseMaxDistance = 1f;
            config.RightBaseMaxDistance = 1f;
            config.AmphibiousAttackBaseMaxDistance = 1.5f;
            config.ShootBaseMaxDistance = 4f;
            config.EscapeBaseMaxDistance = 3f;
            config.OnHitDamageRatio = 0.5f;
            config.OnHitMoveAwayDistance = 1f;
            config.OnHitMoveAwayAngleMultiplier = 1f;
            config.OnHitBreakRopeChanceRatio = 0.5f;
            // EaseInOut and Linear both run from (0, 0) to (1, 1): a move eases at its start and
            // end and keeps a constant rate in its middle.
            config.AccelOnStart = AnimationCurve.EaseInOut(0, 0, 1, 1);
            config.AccelOnMid = AnimationCurve.Linear(0, 0, 1, 1);
            config.AccelOnEnd = AnimationCurve.EaseInOut(0, 0, 1, 1);
            // The whale hits what it meets; the boats and swimmers are pushed away, the ship holds.
            config.CollisionRules.Add(RtRule(CombatManager.Entity.Whale, CombatManager.Entity.WhaleBoat, CollisionRule.MovementReactions.Continue, CollisionRule.MovementReactions.MoveAway));
            // Every rule comes from RtRule, so the whale, always the first entity here, takes no
            // damage, the second takes damage proportional to his distance, and all three carry
            // NotApplyIfImmersed.
            config.CollisionRules.Add(RtRule(CombatManager.Entity.Whale, CombatManager.Entity.ManOverBoard, CollisionRule.MovementReactions.Continue, CollisionRule.MovementReactions.MoveAway));
            config.CollisionRules.Add(RtRule(CombatManager.Entity.Whale, CombatManager.Entity.Ship, CollisionRule.MovementReactions.MoveAway, CollisionRule.MovementReactions.Stop));

            CombatLog log = new GameObject("CombatLog").AddComponent<CombatLog>();
            // The log toggles on the L key and spaces its items 20 pixels apart; the colours are
            // six hex digits with no leading hash.
            log.ShowHideKey = KeyCode.L;
            log.PixelsBetweenItems = 20;
            log.CommandColor = "ffcc00";
            log.EntityColor = "66ccff";
            log.EffectColor = "ff6666";

            var sea = new GameObject("Sea");
            sea.AddComponent<SpriteRenderer>();
            // The sea has a SpriteRenderer with no sprite assigned and sits at z = 1, one unit off
            // the z = 0 plane where the whale and the play button are placed.
            sea.transform.position = new Vector3(0, 0, 1);

            // The manager object, built inactive so that every reference is set before the Awakes.
            var root = new GameObject("CombatManager");
            root.SetActive(false);
            // Because the root is inactive, none of these components wakes as it is added; they
            // all wake together when the root is activated.
            CombatEventManager events = root.AddComponent<CombatEventManager>();
            CombatCollisionManager collisions = root.AddComponent<CombatCollisionManager>();
            collisions.FutureBoxesScaleFactor = 1f;
            CombatManager manager = root.AddComponent<CombatManager>();
            manager.collisionManager = collisions;
            // The rect starts at (-9, -5) and is 18 by 10, so it spans x from -9 to 9 and y from
            // -5 to 5, centred on the origin near where the whale is placed.
            manager.mapRect = new Rect(-9, -5, 18, 10);
            CombatGUIManager gui = root.AddComponent<CombatGUIManager>();
            // The main and UI cameras are the same camera, and GUILayer 1792 covers the entity,
            // collidable and icon layers together.
            gui.Cameras.Add(camera);
            gui.GUILayer = (1 << RtEntityLayer) | (1 << RtCollidableLayer) | (1 << RtIconLayer);
            gui.CombatMainCamera = camera;
            gui.CombatUICamera = camera;
            CombatFactory factory = root.AddComponent<CombatFactory>();
            // The factory and the manager point at each other; nothing else here sets these links,
            // so they must be in place before the root is activated.
            factory.GuiManager = gui;
            factory.CombatManager = manager;
            manager.Factory = factory;

            var prefabs = new GameObject("CombatPrefabs");
            // The holder is inactive and every prefab under it is also made inactive, so the
            // templates never wake; copies must be activated explicitly, as the whale is below.
            prefabs.SetActive(false);
            prefabs.transform.SetParent(root.transform);
            // EntityPrefabs is read by (int)CombatManager.Entity, as the whale is below, so the
            // order of adds (whale, whaleboat, men on board, men overboard, ship) has to match
            // that enum.
            factory.EntityPrefabs.Add(new EntityPrefabs { Prefabs = new[] { RtWhale(prefabs, manager, gui).transform } });
            factory.EntityPrefabs.Add(new EntityPrefabs { Prefabs = new[] { RtWhaleboat(prefabs, gui).transform } });
            var men = new List<Transform>();
            var swimmers = new List<Transform>();
            // For each crew class, in the order Enum.GetValues returns, one man on board and one
            // man overboard are built; the class number is both appended to the name, as in
            // ManOnBoard0, and stored as SubType.
            foreach (CrewClassDB.ClassType type in System.Enum.GetValues(typeof(CrewClassDB.ClassType)))
            {
                men.Add(RtMan<ManOnBoardCombatEntity, ManOnBoardCombatGUIComponent, ManOnBoardAnimationNotifier>(prefabs, gui, "ManOnBoard", CombatGUIManager.CombatGUIType.ManOnBoard, (int)type).transform);
                swimmers.Add(RtMan<ManOverBoardCombatEntity, ManOverBoardCombatGUIComponent, ManOverBoardAnimationNotifier>(prefabs, gui, "ManOverBoard", CombatGUIManager.CombatGUIType.ManOverBoard, (int)type).transform);
            }
            factory.EntityPrefabs.Add(new EntityPrefabs { Prefabs = men.ToArray() });
            factory.EntityPrefabs.Add(new EntityPrefabs { Prefabs = swimmers.ToArray() });
            factory.EntityPrefabs.Add(new EntityPrefabs { Prefabs = new[] { RtShip(prefabs, gui).transform } });

            // One icon per player command, in the order of CombatManager.Command.
            factory.CommandPrefabs = new[]
            {
                RtIcon<MoveCommandIconGUIComponent>(prefabs, gui, "Move", CombatGUIManager.CombatGUIType.MoveCommand),
                RtIcon<HarpoonCommandIconGUIComponent>(prefabs, gui, "Harpoon", CombatGUIManager.CombatGUIType.HarpoonCommand),
                RtIcon<QuickturnCommandIconGUIComponent>(prefabs, gui, "QuickTurn", CombatGUIManager.CombatGUIType.QuickturnCommand),
                RtIcon<HarpoonRopeCommandIconGUIComponent>(prefabs, gui, "HarpoonWithRope", CombatGUIManager.CombatGUIType.HarpoonRopeCommand),
                RtIcon<CutRopeCommandIconGUIComponent>(prefabs, gui, "CutRope", CombatGUIManager.CombatGUIType.CutRopeCommand),
                RtIcon<HealCommandIconGUIComponent>(prefabs, gui, "Heal", CombatGUIManager.CombatGUIType.HealCommand),
                RtIcon<AbandonWhaleboatCommandIconGUIComponent>(prefabs, gui, "AbandonWhaleboat", CombatGUIManager.CombatGUIType.AbandonWhaleboatCommand),
                RtIcon<SwimCommandIconGUIComponent>(prefabs, gui, "Swim", CombatGUIManager.CombatGUIType.SwimCommand),
                RtIcon<GetOnBoardCommandIconGUIComponent>(prefabs, gui, "GetOnBoard", CombatGUIManager.CombatGUIType.GetOnBoardCommand),
                RtIcon<RightWhaleboatCommandIconGUIComponent>(prefabs, gui, "RightWhaleboat", CombatGUIManager.CombatGUIType.RightWhaleboatCommand),
                RtIcon<AmphibiousAttackCommandIconGUIComponent>(prefabs, gui, "AmphibiousAttack", CombatGUIManager.CombatGUIType.AmphibiousAttackCommand),
                RtIcon<ShootCommandIconGUIComponent>(prefabs, gui, "Shoot", CombatGUIManager.CombatGUIType.ShootCommand),
                RtIcon<EscapeCommandIconGUIComponent>(prefabs, gui, "Escape", CombatGUIManager.CombatGUIType.EscapeCommand),
            };

            // The play button of the combat HUD, on its own GUI object.
            GameObject hudObject = RtChild(root, "CombatHUD");
            // The HUD has its own GUI manager on a child object, and its GUILayer holds only the
            // icon layer, 1024.
            CombatUIGUIManager hud = hudObject.AddComponent<CombatUIGUIManager>();
            hud.Cameras.Add(camera);
            hud.GUILayer = 1 << RtIconLayer;
            var play = new GameObject("PlayButton");
            play.layer = RtIconLayer;
            play.transform.SetParent(hudObject.transform);
            // At (7.5, 4) the button sits near the top-right corner (9, 5) of the map rect.
            play.transform.position = new Vector3(7.5f, 4f, 0);
            play.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
            CombatCalendarWatchGUIComponent watch = play.AddComponent<CombatCalendarWatchGUIComponent>();
            watch.Manager = hud;
            watch.GUIType = CombatUIGUIManager.CombatUIGUIType.PlayButton;
            watch.UISpriteWatch = RtChild(play, "Watch");
            watch.UISpriteWatch.AddComponent<SpriteRenderer>();
            // The play and pause sprites are created with names only and no texture.
            watch.PlaySprite = new Sprite { name = "watch_play" };
            watch.PauseSprite = new Sprite { name = "watch_pause" };

            CombatDebugGUI debug = root.AddComponent<CombatDebugGUI>();
            debug.Sea = sea;
            debug.MainCamera = camera.gameObject;

            // The camera's controller registers with the event manager when enabled: the camera is
            // held under the manager object, so that it wakes after it.
            camera.transform.SetParent(root.transform);
            // The camera is now under the inactive root, so this controller also waits for the
            // root's activation; the controller's distance limits are 5 and 20, with a step of 1.
            CombatCameraController cameraController = camera.gameObject.AddComponent<CombatCameraController>();
            cameraController.EventManager = events;
            cameraController.combatManager = manager;
            cameraController.minDist = 5;
            cameraController.maxDist = 20;
            cameraController.cameraZoomStepChange = 1;

            // Activation wakes the manager components, the HUD and the camera together; the prefab
            // holder stays inactive because its own active flag is false.
            root.SetActive(true);

            // The whale that the scene placed in the sea, facing the boats.
            GameObject whale = Object.Instantiate(factory.EntityPrefabs[(int)CombatManager.Entity.Whale].Prefabs[0]).gameObject;
            whale.name = "Whale";
            whale.transform.position = new Vector3(1.2f, 0.8f, 0);
            whale.transform.eulerAngles = new Vector3(0, 0, 180);
            whale.GetComponent<CombatEntity>().Name = "Sperm Whale";
            whale.SetActive(true);

            // The level, last: its Awake announces the level, and the factory reads the game's DB.
            var levelObject = new GameObject("TestLevel");
            levelObject.SetActive(false);
            LevelBehaviour level = levelObject.AddComponent<LevelBehaviour>();
            level.levelType = LevelManager.LevelType.TestLevel;
            // The root is the only object registered for the level-loaded notice, and it is
            // already active when the level object wakes.
            level.RegisteredToLevelLoaded.Add(root);
            levelObject.SetActive(true);
        }

        /// <summary>
        /// The caller chooses the movement reactions; damage and info are fixed: entity 1 takes
        /// none, entity 2 takes damage proportional to his distance. Each rule gets a new Info
        /// list, so no two rules share one.
        /// </summary>
        static CollisionRule RtRule(CombatManager.Entity a, CombatManager.Entity b, CollisionRule.MovementReactions ra, CollisionRule.MovementReactions rb)
        {
            return new CollisionRule
            {
                Entity1 = a, Entity2 = b, Reaction1 = ra, Reaction2 = rb,
                Damage1 = CollisionRule.DamageType.NoDamage, Damage2 = CollisionRule.DamageType.ProportionalToHisDistance,
                Info = new List<CollisionRule.AdditionalInfo> { CollisionRule.AdditionalInfo.NotApplyIfImmersed },
            };
        }

        /// <summary>
        /// The child takes the parent's layer only when it is created; later changes to the
        /// parent's layer do not reach it. The default localPosition is zero, which puts the child
        /// on its parent.
        /// </summary>
        static GameObject RtChild(GameObject parent, string name, Vector3 localPosition = default(Vector3))
        {
            var go = new GameObject(name);
            go.layer = parent.layer;
            go.transform.SetParent(parent.transform);
            go.transform.localPosition = localPosition;
            return go;
        }

        /// <summary>
        /// Each animator gets an Idle state and then one state per given name, each paired with an
        /// AddTransition call that names it; none of these states carries a clip. The animator is
        /// returned so that callers can keep it, as the whaleboat does for its helm, oars and
        /// sinking parts.
        /// </summary>
        static Animator RtAnimator(GameObject go, params string[] states)
        {
            Animator animator = go.AddComponent<Animator>();
            var controller = new RuntimeAnimatorController();
            controller.AddState(0, "Idle", null);
            foreach (string s in states)
            {
                controller.AddState(0, s, null);
                controller.AddTransition(0, null, s, s);
            }
            animator.runtimeAnimatorController = controller;
            return animator;
        }

        static AnimationClip RtClip(string name, float length, params string[] events)
        {
            var clip = new AnimationClip(name, length);
            for (int i = 0; i < events.Length; i++)
                clip.AddEvent(new AnimationEvent { time = length * (i + 1) / (events.Length + 1), functionName = events[i] });
            return clip;
        }

        /// <summary>An entity prefab: its body collider on the entity layer and its GUI component.</summary>
        static GameObject RtEntity<TGui>(GameObject parent, GUIManager gui, string name, CombatGUIManager.CombatGUIType type, Vector2 size, int slots)
            where TGui : CombatEntityGUIComponent
        {
            // The prefab is inactive from the start, and its layer is set before RtChild runs, so
            // UICenter and the slots inherit layer 8.
            var go = new GameObject(name);
            go.SetActive(false);
            go.layer = RtEntityLayer;
            go.transform.SetParent(parent.transform);
            go.AddComponent<BoxCollider2D>().size = size;
            TGui comp = go.AddComponent<TGui>();
            comp.Manager = gui;
            comp.GUIType = type;
            comp.UICenter = RtChild(go, "UICenter").transform;
            comp.CommandSlots = new Transform[slots];
            // Slots sit 1.2 above UICenter, one unit apart starting at x = -1.5: six slots give
            // -1.5, -0.5, 0.5, 1.5, 2.5, 3.5. With zero slots, as for the whale, the array is
            // empty and the loop is skipped.
            for (int i = 0; i < slots; i++)
                comp.CommandSlots[i] = RtChild(comp.UICenter.gameObject, "Slot" + i, new Vector3(-1.5f + i, 1.2f, 0)).transform;
            return go;
        }

        static GameObject RtWhale(GameObject parent, CombatManager manager, GUIManager gui)
        {
            GameObject go = RtEntity<WhaleCombatGUIComponent>(parent, gui, "Whale", CombatGUIManager.CombatGUIType.Whale, new Vector2(3f, 1f), 0);
            // The whale and the whaleboat carry a kinematic Rigidbody2D, so physics forces do not
            // move them; the men and the ship have none.
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            WhaleCombatEntity whale = go.AddComponent<WhaleCombatEntity>();
            whale.Manager = manager;
            whale.HealthMax = 30;
            // The whale starts at full health, 30 of 30.
            whale.Health = 30;
            whale.WhaleType = EnemiesDB.EnemyCategory.SpermWhale;
            whale.WhaleAge = EnemiesDB.EnemyAge.Adult;
            whale.SlowdownTiedFactor = 0.5f;
            whale.TurnEaseIn = AnimationCurve.EaseInOut(0, 0, 1, 1);
            whale.AngleThreshold2Phases = 45;
            whale.MaxTurningAngle = 30;
            whale.EntityObject = RtChild(go, "WhaleModel");
            RtAnimator(whale.EntityObject, "Hit_Left", "Hit_Right", "Die", "Hit", "Blow", "Immerse", "Emerge", "Jump", "TailSlap");
            // Links the GUI component made by RtEntity back to its entity, the same pairing every
            // entity prefab gets.
            go.GetComponent<WhaleCombatGUIComponent>().entity = whale;

            WhaleCombatAIController ai = go.AddComponent<WhaleCombatAIController>();
            ai.Manager = manager;
            // These are the only commands the whale's AI is given.
            ai.AvailableCommands.AddRange(new[]
            {
                CombatManager.Command.AI_Move, CombatManager.Command.AI_Charge, CombatManager.Command.AI_Immerse, CombatManager.Command.AI_Emerge,
                CombatManager.Command.AI_Blow, CombatManager.Command.AI_Jump, CombatManager.Command.AI_DoNothing, CombatManager.Command.AI_TailSlap,
            });

            // The points where harpoons stick, along the whale's back.
            HarpoonTargetController targets = go.AddComponent<HarpoonTargetController>();
            // Three targets at x = -1, 0 and 1 lie inside the whale's 3-unit-wide collider, which
            // spans -1.5 to 1.5.
            for (int i = 0; i < 3; i++)
                targets.TargetsAvailable.Add(RtChild(go, "HarpoonTarget" + i, new Vector3(-1f + i, 0, 0)));
            return go;
        }

        static GameObject RtWhaleboat(GameObject parent, GUIManager gui)
        {
            GameObject go = RtEntity<WhaleboatCombatGUIComponent>(parent, gui, "Whaleboat", CombatGUIManager.CombatGUIType.Whaleboat, new Vector2(1.5f, 0.5f), 6);
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            // The rope: the joint holds the boat at its distance from the whale it is tied to.
            DistanceJoint2D rope = go.AddComponent<DistanceJoint2D>();
            // With maxDistanceOnly the joint acts as a slack rope: the boat may come closer than 2
            // units but not go farther.
            rope.maxDistanceOnly = true;
            rope.distance = 2f;
            WhaleboatCombatEntity boat = go.AddComponent<WhaleboatCombatEntity>();
            boat.EntityModel = RtChild(go, "WhaleboatModel");
            // The model object serves as both EntityModel and EntityObject.
            boat.EntityObject = boat.EntityModel;
            RtAnimator(boat.EntityModel, "Hit", "Capsize", "Right_Left", "Right_Right", "Die");
            boat.HelmController = RtAnimator(RtChild(go, "Helm"), "Turn");
            boat.OarsController = RtAnimator(RtChild(go, "Oars"), "Hit", "Row", "EndTurn");
            GameObject hull = RtChild(go, "SinkHull");
            boat.SinkHullController = RtAnimator(hull, "Sink");
            // The sinking parts are switched off right after their animators are set up, so they
            // start hidden.
            hull.SetActive(false);
            GameObject rests = RtChild(go, "SinkRests");
            boat.SinkRestsController = RtAnimator(rests, "Sink");
            rests.SetActive(false);
            // The seats, in the order of ManOnBoardCombatEntity.CrewType: harpooner at the bow.
            boat.MenOnBoard = new[] { RtChild(go, "HarpoonerSeat", new Vector3(0.6f, 0, 0)), RtChild(go, "OarsmanSeat", new Vector3(0, 0, 0)), RtChild(go, "HelmsmanSeat", new Vector3(-0.6f, 0, 0)) };
            go.GetComponent<WhaleboatCombatGUIComponent>().entity = boat;

            HarpoonController harpoons = go.AddComponent<HarpoonController>();
            // The harpoon model is a child of the prefab holder, not of the boat, so it takes the
            // holder's layer and is not part of the boat's hierarchy when the boat is
            // instantiated.
            GameObject harpoon = RtChild(parent, "HarpoonModel");
            harpoon.AddComponent<SpriteRenderer>();
            // The harpoon takes line point 1 and the pivot takes point 0, so the two form the ends
            // of the same line.
            harpoon.AddComponent<LinePointController>().PointIndex = 1;
            harpoons.HarpoonObject = harpoon.transform;
            GameObject ropeLine = RtChild(go, "Rope");
            harpoons.RopeObject = ropeLine.AddComponent<LineRenderer>();
            // The rope line starts inactive.
            ropeLine.SetActive(false);
            // The pivot at x = 0.7 sits just ahead of the harpooner's seat at 0.6.
            harpoons.HarpoonBoatPivot = RtChild(go, "HarpoonPivot", new Vector3(0.7f, 0, 0));
            harpoons.HarpoonBoatPivot.AddComponent<LinePointController>().PointIndex = 0;
            return go;
        }

        static GameObject RtShip(GameObject parent, GUIManager gui)
        {
            GameObject go = RtEntity<ShipCombatGUIComponent>(parent, gui, "Ship", CombatGUIManager.CombatGUIType.Ship, new Vector2(3f, 1f), 1);
            // The hull lies behind the boats, which are lowered from its side.
            go.GetComponent<BoxCollider2D>().offset = new Vector2(0, -1.2f);
            ShipCombatEntity ship = go.AddComponent<ShipCombatEntity>();
            ship.EntityObject = RtChild(go, "ShipModel");
            RtAnimator(ship.EntityObject, "Hit", "Die");
            go.GetComponent<ShipCombatGUIComponent>().entity = ship;
            return go;
        }

        /// <summary>A man in a whaleboat or in the water: his model's animator raises the throw, rope-cut and jump events.</summary>
        static GameObject RtMan<TEntity, TGui, TNotifier>(GameObject parent, GUIManager gui, string name, CombatGUIManager.CombatGUIType type, int subType)
            where TEntity : CombatEntity where TGui : CombatEntityGUIComponent where TNotifier : MonoBehaviour
        {
            // Men get a 0.3 by 0.3 box and four command slots; the name carries the class number,
            // as in ManOverBoard2.
            GameObject go = RtEntity<TGui>(parent, gui, name + subType, type, new Vector2(0.3f, 0.3f), 4);
            TEntity man = go.AddComponent<TEntity>();
            man.SubType = subType;
            man.EntityObject = RtChild(go, "Model");
            man.RightHandSocket = RtChild(man.EntityObject, "RightHand", new Vector3(0.1f, 0.1f, 0));
            // The animator is built inline rather than through RtAnimator because these states
            // carry clips with events.
            Animator animator = man.EntityObject.AddComponent<Animator>();
            var controller = new RuntimeAnimatorController();
            controller.AddState(0, "Idle", null);
            controller.AddState(0, "Throw", RtClip("Throw", 0.6f, "OnThrowStart", "OnTossHarpoon", "OnThrowEnd"));
            controller.AddTransition(0, null, "Throw", "Throw");
            // A man in the boat cuts the rope and jumps out at his clips' events.
            foreach (string[] clip in new[] { new[] { "CutRope", "OnCutRopeStart" }, new[] { "JumpOut_Left", "OnJumpOutStart" }, new[] { "JumpOut_Right", "OnJumpOutStart" } })
            {
                // Each pair holds a state name and its single event, which RtClip places at
                // mid-clip, 0.3 seconds; JumpOut_Left and JumpOut_Right share OnJumpOutStart, and
                // both men on board and swimmers get all three states.
                controller.AddState(0, clip[0], RtClip(clip[0], 0.6f, clip[1]));
                controller.AddTransition(0, null, clip[0], clip[0]);
            }
            animator.runtimeAnimatorController = controller;
            // The notifier goes on the model object, the same object as the Animator whose clips
            // raise the events.
            man.EntityObject.AddComponent<TNotifier>();
            go.GetComponent<TGui>().entity = man;
            return go;
        }

        /// <summary>A command icon: its sprite, the line to its target and a collider on the icon layer.</summary>
        static Transform RtIcon<T>(GameObject parent, GUIManager gui, string name, CombatGUIManager.CombatGUIType type) where T : CommandIconGUIComponent
        {
            var go = new GameObject(name);
            // Icons, like entity prefabs, are built inactive under the holder, on layer 1024's
            // layer 10, with a 0.6 by 0.6 collider.
            go.SetActive(false);
            go.layer = RtIconLayer;
            go.transform.SetParent(parent.transform);
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
            T icon = go.AddComponent<T>();
            icon.Manager = gui;
            icon.GUIType = type;
            icon.UISpriteCommand = RtChild(go, "Sprite");
            // The sprite is created empty and named after the command, as in icon_Harpoon.
            icon.UISpriteCommand.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "icon_" + name };
            icon.UILines = RtChild(go, "Lines");
            // The Lines child starts with a LineRenderer that has no points set here.
            icon.UILines.AddComponent<LineRenderer>();
            return go.transform;
        }
    }
}
