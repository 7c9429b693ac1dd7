/*
 * Builds, in code, the combat GUI of the Navigation level: a dedicated orthographic camera, a
 * CombatGUISingleton with one entry per enum value, the Combat2GUIManager tree, the controllers
 * beside it, and the post-combat screen. Each element is a CsChild object on CsLayer with a GUI
 * component, and its GUIType and UIIndex tell its manager which element it is. The existing
 * objects the managers point at are found with FindObjectOfType and may be null. Root objects are
 * made inactive, filled in, and switched on only at the end, once every reference is set. The new
 * managers are then handed to the objects that use them: the GUI coordinator, the level's load
 * list, the auto-combat manager, every effect spec and the navigation combat manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Combat screen part: the combat GUI that the Navigation scene held (hidden until a combat
    /// starts): Combat2GUIManager with its cards, command cards and buttons, its singleton, the
    /// highlight and animation controllers, the combat sounds and log, the post-combat screen, and
    /// the camera that renders them.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The layer of the combat GUI's colliders (the combat camera renders it).</summary>
        public const int CsLayer = 9;

        /// <summary>Slots of actor cards made per category (crew gets one more: the deployment preview).</summary>
        const int CsCardsPerCategory = 3;
        /// <summary>
        /// The number of crew-member cards built. Every other category gets CsCardsPerCategory
        /// cards.
        /// </summary>
        const int CsCrewSlots = 10;
        /// <summary>
        /// Sets both the number of command cards and the length of every CommandZOrders list, so
        /// the two stay the same size.
        /// </summary>
        const int CsCommandCards = 12;
        /// <summary>
        /// Deployment cards are laid out in rows of five, so the first ten fill two rows.
        /// </summary>
        const int CsDeployCards = 10;
        /// <summary>
        /// The number of crew rows on the post-combat screen, below the captain's row.
        /// </summary>
        const int CsPostCombatRows = 10;

        static partial void AddCombatScreen(int level)
        {
            // Every level other than Navigation returns at once and gets no combat screen.
            if (level != Navigation)
                return;

            // Any of these may be null when the level lacks that object. Only manager is tested,
            // when deciding whether to switch on the animation and sound objects.
            NewCombatManager manager = UnityEngine.Object.FindObjectOfType<NewCombatManager>();
            NewCombatUtils utils = UnityEngine.Object.FindObjectOfType<NewCombatUtils>();
            NewCombatSpecs specs = UnityEngine.Object.FindObjectOfType<NewCombatSpecs>();
            NavigationCombatManager navCombat = UnityEngine.Object.FindObjectOfType<NavigationCombatManager>();
            SimulationEventManager simEvents = UnityEngine.Object.FindObjectOfType<SimulationEventManager>();

            // The camera is built first because the manager object and the post-combat object are
            // both placed relative to it.
            Camera camera = CsBuildCamera();
            CsBuildGUISingleton();

            // The manager object; its first child is the whole screen (ShowGUI/HideGUI toggle it).
            var guiObject = new GameObject("Combat2GUIManager");
            // Stays inactive while its fields are filled in and is switched on only once the whole
            // screen is built.
            guiObject.SetActive(false);
            guiObject.layer = CsLayer;
            // (100, 0, -10) plus (0, 0, 10) puts the manager at (100, 0, 0), straight in front of
            // the combat camera.
            guiObject.transform.position = camera.transform.position + new Vector3(0, 0, 10);
            Combat2GUIManager gui = guiObject.AddComponent<Combat2GUIManager>();
            NavigationGUICoordinator coordinator = UnityEngine.Object.FindObjectOfType<NavigationGUICoordinator>();
            if (coordinator != null)
                coordinator.CombatGUI = gui;
            gui.Cameras.Add(camera);
            // A bit mask of the GUI layer: 1 << 9 is 512, the same value as the camera's culling
            // mask.
            gui.GUILayer = 1 << CsLayer;
            gui.AllowDuplicateComponents = true;
            gui.CombatManager = manager;
            gui.CombatUtils = utils;
            gui.CombatSpecs = specs;
            gui.NavCombatManager = navCombat;
            gui.SimEventManager = simEvents;
            gui.PopupManager = UnityEngine.Object.FindObjectOfType<GenericPopupGUIManager>();
            gui.MainMenu = UnityEngine.Object.FindObjectOfType<MainMenuGUIManager>();
            gui.CantClickOnCommandsExcept = -2;
            gui.BlinkCabinBoyDiceSwitcher = -1;
            gui.BlinkCommand = -1;
            // The dice tooltip's command card is built with this index further down, apart from
            // the indices 0 to 11 of the regular command cards.
            gui.CommandTooltipGUIIndex = 99;
            gui.DiceTooltipDelay = 0.5f;
            gui.FooterColorProperty = "_FooterColor";
            // One ActorCardInfo per card index, naming the shader parameters _isCard0, _isCard1
            // and _isCard2.
            for (int i = 0; i < CsCardsPerCategory; i++)
                gui.CardInfo.Add(new ActorCardInfo { CardIndex = i, Color = Color.white, ColorParamName = "_isCard" + i });
            // This order fixes each category's GuiIndex, from Boat 0 to PirateGuard 4. The actor
            // cards' backgrounds use the same index as their UIIndex.
            var categories = new[] {
                NewCombatActorSpec.ActorCategory.Boat, NewCombatActorSpec.ActorCategory.CrewMember,
                NewCombatActorSpec.ActorCategory.SeaCreature, NewCombatActorSpec.ActorCategory.Indigenous,
                NewCombatActorSpec.ActorCategory.PirateGuard };
            for (int i = 0; i < categories.Length; i++)
                gui.ActorCategories.Add(new ActorCategory { Category = categories[i], GuiIndex = i });
            // For each selected command there is a list of twelve z orders: 2 for the selected
            // card and 1 for every other. For selected 3 the list reads 1, 1, 1, 2, 1, and so on.
            for (int selected = 0; selected < CsCommandCards; selected++)
            {
                var order = new CommandZOrder { IndexSelected = selected, ZOrders = new List<int>() };
                for (int i = 0; i < CsCommandCards; i++)
                    order.ZOrders.Add(i == selected ? 2 : 1);
                gui.CommandZOrders.Add(order);
            }

            // The debug key that starts a test combat against the debug settings' custom enemy.
            CombatGUITest test = guiObject.AddComponent<CombatGUITest>();
            // The test component sits on the manager's object, so it only becomes active when that
            // object is switched on at the end.
            test.ShowHideKey = KeyCode.F8;
            test.NewCombat = true;
            test.NavCombatManager = navCombat;
            test.MusicManager = UnityEngine.Object.FindObjectOfType<NavigationMusicManager>();
            test.CombatSpecs2 = specs;
            test.CombatUtils = utils;

            // Auto assign: any crew member, the highest level first, in any whaleboat place or on deck.
            var anyCrew = new AutoassignChoiceRule { Abilities = new List<NewCombatAbilitySpec.AbilityType>(), HighestFirst = true,
                Classes = new List<NewCombatDice.FaceType>((NewCombatDice.FaceType[])Enum.GetValues(typeof(NewCombatDice.FaceType))) };
            // One rule object, with Classes filled from every FaceType value and an empty
            // Abilities list, is shared by this whaleboat entry and both deck entries.
            gui.AutoassignHelper.WhaleboatChoiceRules.Add(new AutoassignWhaleboatChoiceRule { PlaceIndex = -1, Rule = anyCrew, Priority = 0 });
            gui.AutoassignHelper.DeckChoiceRules.Add(new AutoassignDeckChoiceRule { Rule = anyCrew, Priority = 0 });
            // The deck's default rule (priority -1) fills the places left after the ranked rules.
            gui.AutoassignHelper.DeckChoiceRules.Add(new AutoassignDeckChoiceRule { Rule = anyCrew, Priority = -1 });

            // Must be the first child made under guiObject, so nothing else may be parented to
            // guiObject before this line.
            GameObject screen = CsChild(guiObject, "CombatScreen");
            screen.SetActive(false);

            // Where the cards sit: one place per card index, card count, side and sea/deck.
            GameObject places = CsChild(screen, "CardPlaces");
            // Places are made for every count from 1 to 3 and every index below it, on sea and on
            // deck, for each side: 2 × 2 × (1 + 2 + 3) = 24 places. The x value centres a row: a
            // count of 3 puts indices 0, 1 and 2 at -3, 0 and 3, and a count of 2 at -1.5 and 1.5.
            // Player places sit at y -2.5 and enemy places at 2.5.
            foreach (bool onSea in new[] { true, false })
                foreach (NewCombatManager.CombatSide side in new[] { NewCombatManager.CombatSide.Player, NewCombatManager.CombatSide.Enemy })
                    for (int count = 1; count <= CsCardsPerCategory; count++)
                        for (int index = 0; index < count; index++)
                        {
                            GameObject place = CsChild(places, "Place_" + side + "_" + (onSea ? "Sea" : "Deck") + "_" + count + "_" + index,
                                new Vector3((index - (count - 1) * 0.5f) * 3f, side == NewCombatManager.CombatSide.Player ? -2.5f : 2.5f, 0));
                            gui.ParentActorTransforms.Add(new ParentActorTransform { parentIndex = index, parentsCount = count, onSea = onSea, side = side, Object = place });
                        }
            // The crew's seats in the boats, a card's width apart, so that no card covers another's buttons.
            for (int parent = 0; parent < CsCardsPerCategory; parent++)
                for (int child = 0; child < CsCardsPerCategory; child++)
                    gui.ChildActorTransforms.Add(new ChildActorTransform { parentIndex = parent, childIndex = child,
                        Object = CsChild(places, "Seat_" + parent + "_" + child, new Vector3((parent - 1) * 6.6f + (child - 1) * 2.2f, -4f, 0)) });
            // The nine seats above sit at x = (parent - 1) × 6.6 + (child - 1) × 2.2, from -8.8
            // through 0 to 8.8, all at y -4. The deployment preview sits to their right at (8, 1).
            gui.DeploymentSelectedActorBase = CsChild(places, "DeploymentSelected", new Vector3(8f, 1f, 0));

            // The slots the command cards move to.
            GameObject slots = CsChild(screen, "CommandSlots");
            // Each of three actors, first at sea and then on deck, gets one defensive slot plus
            // three assignable and three offensive slots, 42 in all. Sea and deck slots share
            // positions. For actor 0, slot i sits at x = -3 + (i - 1) × 0.9, giving -3.9, -3 and
            // -2.1.
            foreach (bool onDeck in new[] { false, true })
                for (int actor = 0; actor < CsCardsPerCategory; actor++)
                {
                    CsAddSlot(gui, slots, CardSlot.SlotType.DefensiveSlot, onDeck, actor, 0, new Vector3((actor - 1) * 3f, 1.2f, 0));
                    for (int i = 0; i < CsCardsPerCategory; i++)
                    {
                        CsAddSlot(gui, slots, CardSlot.SlotType.AssignableSlot, onDeck, actor, i, new Vector3((actor - 1) * 3f + (i - 1) * 0.9f, -0.8f, 0));
                        CsAddSlot(gui, slots, CardSlot.SlotType.OffensiveSlot, onDeck, actor, i, new Vector3((actor - 1) * 3f + (i - 1) * 0.9f, 0.6f, 0));
                    }
                }

            // Texts and buttons of the board.
            CsSprite(gui, screen, "CombatBackground", Combat2GUIManager.CombatGUIType.CombatBackground, 0, Vector3.zero, false);
            // The background is made without a collider. The condition texts sit in the top left,
            // the victory text in the top right, and the round and phase texts in the top centre.
            CsText(gui, screen, "RandomCondition", Combat2GUIManager.CombatGUIType.RandomConditionName, 0, new Vector3(-7f, 4.6f, 0));
            CsText(gui, screen, "RandomConditionDescription", Combat2GUIManager.CombatGUIType.RandomConditionDescription, 0, new Vector3(-7f, 4.2f, 0));
            CsText(gui, screen, "VictoryCondition", Combat2GUIManager.CombatGUIType.VictoryConditionDescription, 0, new Vector3(7f, 4.6f, 0));
            CsText(gui, screen, "Round", Combat2GUIManager.CombatGUIType.RoundDescription, 0, new Vector3(0, 4.6f, 0));
            CsText(gui, screen, "Phase", Combat2GUIManager.CombatGUIType.PhaseName, 0, new Vector3(0, 4.2f, 0));
            // Continue sits on the right edge and Retreat mirrors it on the left, both at y -1.5.
            CsAddButton(gui, screen, "Continue", Combat2GUIManager.CombatGUIType.ContinueButton, Combat2GUIManager.CombatGUIType.ContinueBack,
                Combat2GUIManager.CombatGUIType.ContinueText, new Vector3(8f, -1.5f, 0));
            CsAddButton(gui, screen, "Retreat", Combat2GUIManager.CombatGUIType.RetreatButton, Combat2GUIManager.CombatGUIType.RetreatBack,
                Combat2GUIManager.CombatGUIType.RetreatText, new Vector3(-8f, -1.5f, 0));

            // Deployment: the hired crew's cards and the window's buttons.
            GameObject deployment = CsSprite(gui, screen, "DeploymentWindow", Combat2GUIManager.CombatGUIType.DeploymentWindow, 0, new Vector3(0, -1f, 0), false).gameObject;
            // Ten cards in two rows of five. x = (i % 5 - 2) × 1.6 runs from -3.2 to 3.2, the
            // first five sit at y 0.6 and the rest at -0.6, so card 7 lands at (0, -0.6).
            for (int i = 0; i < CsDeployCards; i++)
            {
                CombatSpriteGUIComponent back = CsSprite(gui, deployment, "DeployCard" + i, Combat2GUIManager.CombatGUIType.DeployActorBackground, i,
                    new Vector3((i % 5 - 2) * 1.6f, i < 5 ? 0.6f : -0.6f, 0), false);
                CsText(gui, back.gameObject, "DeployName" + i, Combat2GUIManager.CombatGUIType.DeployActorName, i, new Vector3(0, 0.3f, 0));
                CsText(gui, back.gameObject, "DeployHealth" + i, Combat2GUIManager.CombatGUIType.DeployActorHealth, i, new Vector3(0, -0.3f, 0));
                CsButton(gui, back.gameObject, "DeployActor" + i, Combat2GUIManager.CombatGUIType.DeployActorButton, i, Vector3.zero);
            }
            // The four window buttons sit 2 units apart along y -1.6, below the two card rows.
            CsAddButton(gui, deployment, "AutoAssign", Combat2GUIManager.CombatGUIType.AutoAssignButton, Combat2GUIManager.CombatGUIType.AutoAssignBack,
                Combat2GUIManager.CombatGUIType.AutoAssignText, new Vector3(-3f, -1.6f, 0));
            CsAddButton(gui, deployment, "Assign", Combat2GUIManager.CombatGUIType.AssignButton, Combat2GUIManager.CombatGUIType.AssignBack,
                Combat2GUIManager.CombatGUIType.AssignText, new Vector3(-1f, -1.6f, 0));
            CsAddButton(gui, deployment, "Unassign", Combat2GUIManager.CombatGUIType.UnassignButton, Combat2GUIManager.CombatGUIType.UnassignBack,
                Combat2GUIManager.CombatGUIType.UnassignText, new Vector3(1f, -1.6f, 0));
            CsAddButton(gui, deployment, "Clear", Combat2GUIManager.CombatGUIType.ClearButton, Combat2GUIManager.CombatGUIType.ClearBack,
                Combat2GUIManager.CombatGUIType.ClearText, new Vector3(3f, -1.6f, 0));

            // The actor cards: one group per category, a card per slot. The card's root holds the
            // background (its index is the category's) and the name (its index is the slot), as
            // the card prefabs did; the health, dice and button sit below it.
            GameObject cards = CsChild(screen, "ActorCards");
            // Card objects are named after the category and slot, such as BoatCard0 or
            // CrewMemberCard9, so they can be told apart by name.
            for (int c = 0; c < categories.Length; c++)
            {
                int slotCount = categories[c] == NewCombatActorSpec.ActorCategory.CrewMember ? CsCrewSlots : CsCardsPerCategory;
                for (int slot = 0; slot < slotCount; slot++)
                    CsBuildActorCard(gui, cards, categories[c], c, slot);
            }

            // The command cards, indexed in the order the manager sorts the commands, and the
            // card that the dice tooltip shows.
            GameObject commands = CsChild(screen, "CsCommandCards");
            // Command cards are named Command0 to Command11 and use the card index as their
            // UIIndex.
            for (int i = 0; i < CsCommandCards; i++)
                CsBuildCommandCard(gui, commands, "Command" + i, i);
            // The tooltip holder sits at (0, 3) and is hidden after its card is built. Its card
            // uses CommandTooltipGUIIndex instead of an index from 0 to 11.
            gui.DiceTooltip = CsChild(screen, "DiceTooltip", new Vector3(0, 3f, 0));
            CsBuildCommandCard(gui, gui.DiceTooltip, "TooltipCommand", gui.CommandTooltipGUIIndex);
            gui.DiceTooltip.SetActive(false);

            // The end popup: its name's object holds the popup, shown once the combat has a result.
            GameObject popup = CsText(gui, screen, "EndPopupName", Combat2GUIManager.CombatGUIType.EndPopupName, 0, new Vector3(0, 1.2f, -1f)).gameObject;
            // The popup's name text is the parent of its back, title, description and close
            // button. It sits at z -1, nearer the camera than the board at z 0.
            CsSprite(gui, popup, "EndPopupBack", Combat2GUIManager.CombatGUIType.EndPopupBack, 0, new Vector3(0, -1.2f, 0), false);
            CsText(gui, popup, "EndPopupTitle", Combat2GUIManager.CombatGUIType.EndPopupTitle, 0, new Vector3(0, -0.6f, 0));
            CsText(gui, popup, "EndPopupDescription", Combat2GUIManager.CombatGUIType.EndPopupDescription, 0, new Vector3(0, -1.2f, 0));
            CsAddButton(gui, popup, "EndPopupClose", Combat2GUIManager.CombatGUIType.EndPopupCloseButton, Combat2GUIManager.CombatGUIType.EndPopupCloseBack,
                Combat2GUIManager.CombatGUIType.EndPopupCloseText, new Vector3(0, -2.4f, 0));

            // The arrow from a command to its target.
            GameObject arrowObject = CsChild(screen, "Arrow");
            // Hidden until a command needs it. Only the body gets a renderer and a slice
            // controller. ArrowBody and ArrowPointBase both hang under ArrowPivot.
            arrowObject.SetActive(false);
            ArrowGUIController arrow = arrowObject.AddComponent<ArrowGUIController>();
            arrow.ArrowBase = CsChild(arrowObject, "ArrowBase");
            arrow.ArrowPivot = CsChild(arrowObject, "ArrowPivot");
            arrow.ArrowBody = CsChild(arrow.ArrowPivot, "ArrowBody");
            arrow.ArrowBody.AddComponent<SpriteRenderer>();
            arrow.ArrowBody.AddComponent<HorizScaleSliceController>();
            arrow.ArrowPointBase = CsChild(arrow.ArrowPivot, "ArrowPointBase");
            arrow.ArrowPoint = CsChild(arrow.ArrowPointBase, "ArrowPoint");
            arrow.ArrowBaseDir = Vector2.right;
            // The arrow is laid out along Vector2.right with a base length of 1 unit and kept
            // between 0.5 and 20 units, measured through the combat camera.
            arrow.ArrowBaseLength = 1f;
            arrow.MinLength = 0.5f;
            arrow.MaxLength = 20f;
            arrow.TargetCamera = camera;
            gui.Arrow = arrow;

            // The controllers beside the manager.
            var highlightObject = new GameObject("NewCombatGUIHighlightManager");
            // Stays inactive like the manager. Its rules array is empty, and the highlight
            // priority order runs Highlight, HighlightOnHover, Shaded.
            highlightObject.SetActive(false);
            NewCombatGUIHighlightManager highlight = highlightObject.AddComponent<NewCombatGUIHighlightManager>();
            highlight.GuiManager = gui;
            highlight.Manager = manager;
            highlight.ModifierManager = UnityEngine.Object.FindObjectOfType<NewCombatModifierManager>();
            highlight.Specs = specs;
            highlight.CombatUtils = utils;
            highlight.Rules = new HighlightRulesRound[0];
            highlight.HighlightPriority = new[] { NewCombatGUIHighlightManager.Highlighting.Highlight, NewCombatGUIHighlightManager.Highlighting.HighlightOnHover,
                NewCombatGUIHighlightManager.Highlighting.Shaded };
            gui.HighlightManager = highlight;

            // The effects object is made active at once and gets no references; it is only handed
            // to the animation controller below.
            var effectsObject = new GameObject("CombatGraphicEffectsManager");
            CombatGraphicEffectsManager effects = effectsObject.AddComponent<CombatGraphicEffectsManager>();

            var animationObject = new GameObject("NewCombatAnimationController");
            animationObject.SetActive(false);
            // The animation controller is linked both ways: it holds the GUI manager, and the GUI
            // and highlight managers hold it.
            NewCombatAnimationController animation = animationObject.AddComponent<NewCombatAnimationController>();
            animation.Manager = manager;
            animation.GUIManager = gui;
            animation.Specs = specs;
            animation.CombatUtils = utils;
            animation.EffectManager = effects;
            animation.TextManager = UnityEngine.Object.FindObjectOfType<FloatingTextManager2>();
            gui.AnimationController = animation;
            highlight.AnimController = animation;

            var soundObject = new GameObject("CombatSoundController");
            // The sound controller holds the combat manager and utils only, and is switched on
            // only when a NewCombatManager exists.
            soundObject.SetActive(false);
            CombatSoundController sound = soundObject.AddComponent<CombatSoundController>();
            sound.Manager = manager;
            sound.CombatUtils = utils;

            var logObject = new GameObject("CombatLog");
            logObject.SetActive(false);
            CombatLog log = logObject.AddComponent<CombatLog>();
            // The log is toggled with L, puts 20 pixels between items and keeps its colours as hex
            // strings without a leading #.
            log.ShowHideKey = KeyCode.L;
            log.PixelsBetweenItems = 20;
            log.CommandColor = "ffcc00";
            log.EntityColor = "66ccff";
            log.EffectColor = "ff6666";
            log.style = new GUIStyle();

            // Built before any root is switched on here. The post-combat builder switches its own
            // root on at its end.
            CsBuildPostCombat(camera, navCombat, manager, utils, specs);

            // Switch-on order: the GUI manager first, then the highlight manager, then the
            // animation and sound objects only when a combat manager exists, and the log last.
            guiObject.SetActive(true);
            highlightObject.SetActive(true);
            if (manager != null)
            {
                animationObject.SetActive(true);
                soundObject.SetActive(true);
            }
            logObject.SetActive(true);
            // The level's OnLevelLoaded gives the two GUI managers the game's databases.
            LevelBehaviour levelBehaviour = UnityEngine.Object.FindObjectOfType<LevelBehaviour>();
            // The PostCombatGUIManager lookup finds the one CsBuildPostCombat just made, because
            // that method switched its object on before returning.
            if (levelBehaviour != null)
            {
                levelBehaviour.RegisteredToLevelLoaded.Add(guiObject);
                levelBehaviour.RegisteredToLevelLoaded.Add(UnityEngine.Object.FindObjectOfType<PostCombatGUIManager>().gameObject);
            }
            // The rules' objects that the scene pointed at this screen.
            AutoCombatManager auto = UnityEngine.Object.FindObjectOfType<AutoCombatManager>();
            // The auto-combat manager, every effect spec and the navigation combat manager are
            // pointed at the new GUI. Each assignment checks that its owner exists first.
            if (auto != null)
                auto.GuiManager = gui;
            if (specs != null && specs.EffectSpecs != null)
                foreach (NewCombatEffectSpec effectSpec in specs.EffectSpecs)
                    effectSpec.GuiManager = gui;
            if (navCombat != null)
            {
                navCombat.GuiManager = gui;
                navCombat.postCombatGuiManager = UnityEngine.Object.FindObjectOfType<PostCombatGUIManager>();
            }
        }

        /// <summary>The camera of the combat GUI: it draws the GUI layer above the map.</summary>
        static Camera CsBuildCamera()
        {
            // Orthographic size 5.4 gives a view 10.8 units tall. The camera sits at x 100 and
            // sees only CsLayer, and depth 10 draws it after cameras of lower depth.
            var cam = new GameObject("CombatCamera");
            Camera camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5.4f;
            camera.depth = 10;
            camera.cullingMask = 1 << CsLayer;
            cam.transform.position = new Vector3(100, 0, -10);
            return camera;
        }

        /// <summary>CombatGUISingleton: the looks of every actor, command, status, dice side and phase.</summary>
        static void CsBuildGUISingleton()
        {
            // Fills one entry per value of each enum, so an added actor type, command, status,
            // face, condition, result or round gets an entry without changes here.
            CombatGUISingleton single = new GameObject("CombatGUISingleton").AddComponent<CombatGUISingleton>();
            var actors = new List<ActorGUIElements>();
            foreach (NewCombatActorSpec.ActorType type in Enum.GetValues(typeof(NewCombatActorSpec.ActorType)))
                actors.Add(new ActorGUIElements { Actor2 = type, SpecialCardImages = new SpecialActorImage[0] });
            single.ActorsElements = actors.ToArray();
            var commands = new List<CommandGUIElements>();
            foreach (NewCombatCommandSpec.CommandType type in Enum.GetValues(typeof(NewCombatCommandSpec.CommandType)))
                commands.Add(new CommandGUIElements { Command2 = type, PanelMaterial = new Material(), EffectElements = new CommandEffectGUIElements[0] });
            single.CommandsElements = commands.ToArray();
            // Each status shows its enum name as its text, with white icon and overlay colours.
            foreach (NewCombatStatusSpec.StatusType type in Enum.GetValues(typeof(NewCombatStatusSpec.StatusType)))
                single.StatusElements.Add(new StatusGUIElements { Status2 = type, StatusString = type.ToString(), IconColor = Color.white, OverlayColor = Color.white });
            var dice = new List<DiceGUIElements>();
            var switchers = new List<DiceSwitcherInfo>();
            foreach (NewCombatDice.FaceType type in Enum.GetValues(typeof(NewCombatDice.FaceType)))
            {
                dice.Add(new DiceGUIElements { FaceType2 = type });
                // The dice switchers' shader flag of each face, as the harbor's singleton holds them.
                switchers.Add(new DiceSwitcherInfo { Side = type, SideParamName = "_" + type });
            }
            single.DiceElements = dice.ToArray();
            single.DiceSwitchers = switchers.ToArray();
            var conditions = new List<RandomConditionGUIElements>();
            foreach (NewCombatConditionSpec.ConditionType type in Enum.GetValues(typeof(NewCombatConditionSpec.ConditionType)))
                conditions.Add(new RandomConditionGUIElements { Condition2 = type });
            single.RandomConditionElements = conditions.ToArray();
            var phases = new List<CombatPhaseGUIElements>();
            // CombatPhaseElements are keyed by CombatResult, and every text except the description
            // is the result's enum name.
            foreach (NewCombatManager.CombatResult result in Enum.GetValues(typeof(NewCombatManager.CombatResult)))
                phases.Add(new CombatPhaseGUIElements { Phase = result, Name = result.ToString(), EndPopupName = result.ToString(),
                    EndPopupTitle = result.ToString(), EndPopupDescription = string.Empty });
            single.CombatPhaseElements = phases.ToArray();
            var rounds = new List<CombatRoundGUIElements>();
            // Every round gets the same Continue text and tooltip id.
            foreach (NewCombatManager.CombatRound round in Enum.GetValues(typeof(NewCombatManager.CombatRound)))
                rounds.Add(new CombatRoundGUIElements { Round = round, ExecuteText = "Continue", ExecuteTooltipID = "COMBATCONTINUE_00" });
            single.PhaseElements = rounds.ToArray();
            // The end popup's texts: one for each result of a fight against any enemy.
            var results = new List<CombatResultsSpec>();
            // Four specs are made, for Win, Lose, Escape and Fail. Win is titled Victory, Escape
            // is titled Escaped, and both Lose and Fail are titled Defeat. Each covers every
            // victory type and enemy category and names no particular actors.
            foreach (NewCombatManager.CombatResult result in new[] { NewCombatManager.CombatResult.Win, NewCombatManager.CombatResult.Lose,
                NewCombatManager.CombatResult.Escape, NewCombatManager.CombatResult.Fail })
                results.Add(new CombatResultsSpec {
                    Results = new[] { result },
                    Victories = (NewCombatOutcomeSpec.VictoryType[])Enum.GetValues(typeof(NewCombatOutcomeSpec.VictoryType)),
                    EnemyCategories = (NewCombatActorSpec.ActorCategory[])Enum.GetValues(typeof(NewCombatActorSpec.ActorCategory)),
                    EnemyActors = new NewCombatActorSpec.ActorType[0],
                    EndPopupName = result.ToString(), EndPopupTitle = result == NewCombatManager.CombatResult.Win ? "Victory" : result == NewCombatManager.CombatResult.Escape ? "Escaped" : "Defeat",
                    EndPopupDescription = string.Empty });
            single.CombatResultsSpecs = results.ToArray();
            single.DefaultExecuteText = "Continue";
            single.RetreatSeaText = "Retreat";
            single.RetreatDeckText = "Retreat";
            single.DeploymentText = "Deployment";
            // These are format strings: RoundNumberText with 3 gives "Round 3", and
            // RandomConditionText puts the name and description around a colon.
            single.RoundNumberText = "Round {0}";
            single.RandomConditionText = "{0}: {1}";
            single.DefaultSpriteColor = Color.white;
            single.ShadedSpriteColor = Color.gray;
            single.DisabledColor = Color.gray;
            single.SelectedColor = Color.yellow;
            single.UnselectedColor = Color.white;
        }

        /// <summary>
        /// Builds one actor card. The root holds a sprite, a switched-off collider, the background
        /// keyed by category index and the name keyed by slot. Level, health text, health bar,
        /// image and button hang below it, along with six die sides for crew cards only and two
        /// dice switchers.
        /// </summary>
        static void CsBuildActorCard(Combat2GUIManager gui, GameObject parent, NewCombatActorSpec.ActorCategory category, int categoryIndex, int slot)
        {
            string name = category + "Card" + slot;
            GameObject card = CsChild(parent, name);
            card.layer = CsLayer;
            card.AddComponent<SpriteRenderer>();
            // The card itself takes clicks only while it is a whaleboat's deployment slot.
            BoxCollider2D cardCollider = card.AddComponent<BoxCollider2D>();
            // The collider is 2 by 2.4 and starts switched off, so Show does not list the card as
            // clickable until the game enables it.
            cardCollider.size = new Vector2(2f, 2.4f);
            cardCollider.enabled = false;
            CombatSpriteGUIComponent back = card.AddComponent<CombatSpriteGUIComponent>();
            back.Manager = gui;
            back.UISpriteObject = card;
            back.GUIType = Combat2GUIManager.CombatGUIType.ActorBackground;
            back.UIIndex = categoryIndex;
            // The name's TextMesh lives on a child at y 0.9, but its text component sits on the
            // card itself and reaches the child through UITextObject.
            GameObject nameText = CsChild(card, name + "Name", new Vector3(0, 0.9f, 0));
            nameText.AddComponent<TextMesh>();
            CombatTextGUIComponent actorName = card.AddComponent<CombatTextGUIComponent>();
            actorName.Manager = gui;
            actorName.UITextObject = nameText;
            actorName.GUIType = Combat2GUIManager.CombatGUIType.ActorName;
            actorName.UIIndex = slot;

            // Level and health texts share the card's bottom edge at y -0.9, and the health bar
            // runs down the left edge at x -0.9.
            CsText(gui, card, name + "Level", Combat2GUIManager.CombatGUIType.ActorLevel, slot, new Vector3(0.6f, -0.9f, 0));
            CsText(gui, card, name + "Health", Combat2GUIManager.CombatGUIType.ActorHealth, slot, new Vector3(-0.6f, -0.9f, 0));
            GameObject bar = CsChild(card, name + "HealthBar", new Vector3(-0.9f, 0, 0));
            bar.AddComponent<SpriteRenderer>();
            bar.AddComponent<VertScaleSliceController>();
            CombatHealthBarGUIComponent health = bar.AddComponent<CombatHealthBarGUIComponent>();
            health.Manager = gui;
            health.UIHealthBarObject = bar;
            health.GUIType = Combat2GUIManager.CombatGUIType.ActorHealthBar;
            health.UIIndex = slot;
            CsSprite(gui, card, name + "Image", Combat2GUIManager.CombatGUIType.ActorImage, slot, Vector3.zero, false);
            // The card's button is 1.2 by 0.6, because CsButton makes height half the size, and
            // sits at y 0.3.
            GameObject cardButton = CsButton(gui, card, name + "Button", Combat2GUIManager.CombatGUIType.ActorButton, slot, new Vector3(0, 0.3f, 0), 1.2f).gameObject;
            // The die's sides sit below the card's button, which a click on a side is handed to;
            // only the crew's cards have them, as only the crew have dice.
            for (int side = 0; side < 6 && category == NewCombatActorSpec.ActorCategory.CrewMember; side++)
            {
                // Sides sit at x = -0.75 + side × 0.3, from -0.75 to 0.75, at y -0.8. Each carries
                // a 0.25 by 0.125 button and is a child of the card's button.
                CombatSpriteGUIComponent face = CsSprite(gui, cardButton, name + "Dice" + side, Combat2GUIManager.CombatGUIType.ActorDiceSide, side,
                    new Vector3(-0.75f + side * 0.3f, -0.8f, 0), false);
                CsButton(gui, face.gameObject, name + "DiceSide" + side, Combat2GUIManager.CombatGUIType.ActorDiceSideButton, side, Vector3.zero, 0.25f);
            }
            // The dice switchers (a cabin boy has two dice): the button and the die's icon on one
            // object, the blinking overlay below it.
            for (int dice = 0; dice < 2; dice++)
            {
                // Two switchers at x 1 and y 0.4 and -0.1. Each has a 0.4 square collider, with
                // the button, renderer and icon on the same object.
                GameObject switcher = CsChild(card, name + "DiceSwitcher" + dice, new Vector3(1f, 0.4f - dice * 0.5f, 0));
                switcher.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
                CombatButtonGUIComponent button = switcher.AddComponent<CombatButtonGUIComponent>();
                button.Manager = gui;
                button.GUIType = Combat2GUIManager.CombatGUIType.ActorDiceButton;
                button.UIIndex = dice;
                switcher.AddComponent<SpriteRenderer>();
                CombatSpriteGUIComponent icon = switcher.AddComponent<CombatSpriteGUIComponent>();
                icon.Manager = gui;
                icon.UISpriteObject = switcher;
                icon.GUIType = Combat2GUIManager.CombatGUIType.ActorDiceIcon;
                icon.UIIndex = dice;
                CsSprite(gui, switcher, name + "DiceSwitcherOverlay" + dice, Combat2GUIManager.CombatGUIType.ActorDiceOverlay, dice, Vector3.zero, false);
            }
        }

        /// <summary>
        /// A command card's background, name and button all share its index. The button is 0.8 by
        /// 0.4 and sits at the card's centre.
        /// </summary>
        static void CsBuildCommandCard(Combat2GUIManager gui, GameObject parent, string name, int index)
        {
            GameObject card = CsChild(parent, name);
            card.layer = CsLayer;
            card.AddComponent<SpriteRenderer>();
            card.AddComponent<ZOrderController>();
            CombatSpriteGUIComponent back = card.AddComponent<CombatSpriteGUIComponent>();
            back.Manager = gui;
            back.UISpriteObject = card;
            back.GUIType = Combat2GUIManager.CombatGUIType.CommandBackground;
            back.UIIndex = index;
            CsText(gui, card, name + "Name", Combat2GUIManager.CombatGUIType.CommandName, index, new Vector3(0, 0.2f, 0));
            CsButton(gui, card, name + "Button", Combat2GUIManager.CombatGUIType.CommandButton, index, Vector3.zero, 0.8f);
        }

        /// <summary>
        /// Each slot is one object named from its type, place, actor and index, such as
        /// OffensiveSlot_Deck_2_1. It is the only entry in its slot's SlotObjects.
        /// </summary>
        static void CsAddSlot(Combat2GUIManager gui, GameObject parent, CardSlot.SlotType type, bool onDeck, int actor, int index, Vector3 position)
        {
            GameObject place = CsChild(parent, type + (onDeck ? "_Deck_" : "_Sea_") + actor + "_" + index, position);
            var slot = new CardSlot { Type = type, OnDeck = onDeck, ActorIndex = actor, Index = index };
            slot.SlotObjects = new List<GameObject> { place };
            gui.CardSlots.Add(slot);
        }

        /// <summary>A button as the screen held it: the clickable part, its back and its label.</summary>
        static void CsAddButton(Combat2GUIManager gui, GameObject parent, string name, Combat2GUIManager.CombatGUIType button,
            Combat2GUIManager.CombatGUIType back, Combat2GUIManager.CombatGUIType text, Vector3 position)
        {
            // The back sprite is the parent, and the label and the clickable part sit on it at the
            // same spot. The clickable part takes the plain name, so "click Continue" hits the
            // button rather than its back.
            CombatSpriteGUIComponent sprite = CsSprite(gui, parent, name + "Back", back, 0, position, false);
            CsText(gui, sprite.gameObject, name + "Text", text, 0, Vector3.zero);
            CsButton(gui, sprite.gameObject, name, button, 0, Vector3.zero, 1.2f);
        }

        /// <summary>
        /// The layer is set on every new object, since a new child does not take its parent's
        /// layer. This keeps each piece visible to the combat camera, and Player's camera lookup
        /// picks that camera for them. The default position is the parent's origin.
        /// </summary>
        static GameObject CsChild(GameObject parent, string name, Vector3 localPosition = default(Vector3))
        {
            var go = new GameObject(name);
            go.layer = CsLayer;
            go.transform.parent = parent.transform;
            go.transform.localPosition = localPosition;
            return go;
        }

        /// <summary>
        /// Adds a collider only when clickable is true. A collider added here keeps its default
        /// size.
        /// </summary>
        static CombatSpriteGUIComponent CsSprite(Combat2GUIManager gui, GameObject parent, string name, Combat2GUIManager.CombatGUIType type, int index,
            Vector3 position, bool clickable)
        {
            GameObject go = CsChild(parent, name, position);
            go.AddComponent<SpriteRenderer>();
            if (clickable)
                go.AddComponent<BoxCollider2D>();
            CombatSpriteGUIComponent comp = go.AddComponent<CombatSpriteGUIComponent>();
            comp.Manager = gui;
            comp.UISpriteObject = go;
            comp.GUIType = type;
            comp.UIIndex = index;
            return comp;
        }

        /// <summary>
        /// The TextMesh and the component that fills it sit on the same object.
        /// </summary>
        static CombatTextGUIComponent CsText(Combat2GUIManager gui, GameObject parent, string name, Combat2GUIManager.CombatGUIType type, int index, Vector3 position)
        {
            GameObject go = CsChild(parent, name, position);
            go.AddComponent<TextMesh>();
            CombatTextGUIComponent comp = go.AddComponent<CombatTextGUIComponent>();
            comp.Manager = gui;
            comp.UITextObject = go;
            comp.GUIType = type;
            comp.UIIndex = index;
            return comp;
        }

        /// <summary>
        /// The button has a collider but no renderer. For a size of 1.2 the collider is 1.2 by 0.6.
        /// </summary>
        static CombatButtonGUIComponent CsButton(Combat2GUIManager gui, GameObject parent, string name, Combat2GUIManager.CombatGUIType type, int index,
            Vector3 position, float size = 1f)
        {
            GameObject go = CsChild(parent, name, position);
            go.AddComponent<BoxCollider2D>().size = new Vector2(size, size * 0.5f);
            CombatButtonGUIComponent comp = go.AddComponent<CombatButtonGUIComponent>();
            comp.Manager = gui;
            comp.GUIType = type;
            comp.UIIndex = index;
            return comp;
        }

        /// <summary>The post-combat screen: the crew's rows, the loot and the close button, and the outcome boxes' prefabs.</summary>
        static void CsBuildPostCombat(Camera camera, NavigationCombatManager navCombat, NewCombatManager manager, NewCombatUtils utils, NewCombatSpecs specs)
        {
            // These patterns are format strings: ResourceDaysLeftPattern with 5 gives "5 days".
            // One day left and an endless supply have their own fixed texts.
            PostCombatGUISingleton single = new GameObject("PostCombatGUISingleton").AddComponent<PostCombatGUISingleton>();
            single.CloseTextSelected = Color.yellow;
            single.CloseTextUnselected = Color.white;
            single.ResourceValuePattern = "{0}";
            single.ResourceDaysLeftPattern = "{0} days";
            single.ResourceOneDayLeft = "1 day";
            single.ResourceInfiniteDaysLeft = "-";
            single.TakeText = "Take";
            single.LeaveText = "Leave";
            single.LeftText = "Left";
            single.TakenText = "Taken";

            var postObject = new GameObject("PostCombatGUIManager");
            postObject.SetActive(false);
            postObject.layer = CsLayer;
            // z 9 puts the post-combat root at (100, 0, -1), one unit nearer the combat camera
            // than the combat GUI at z 0.
            postObject.transform.position = camera.transform.position + new Vector3(0, 0, 9);
            PostCombatGUIManager post = postObject.AddComponent<PostCombatGUIManager>();
            NavigationGUICoordinator coordinator = UnityEngine.Object.FindObjectOfType<NavigationGUICoordinator>();
            if (coordinator != null)
                coordinator.PostCombatGUI = post;
            post.Cameras.Add(camera);
            post.GUILayer = 1 << CsLayer;
            post.NavCombatManager = navCombat;
            post.PopupManager = UnityEngine.Object.FindObjectOfType<GenericPopupGUIManager>();
            post.NewCombat = true;
            post.CombatManager2 = manager;
            post.CombatUtils2 = utils;
            post.CombatSpecs2 = specs;
            // Captain boxes wrap after four per line, with 0.1 between boxes.
            post.CaptainBoxesPerLine = 4;
            post.OffsetBetweenBoxes = 0.1f;

            GameObject main = CsChild(postObject, "PostCombatScreen");
            // The screen under the manager starts hidden and is kept as MainGUIObject.
            main.SetActive(false);
            post.MainGUIObject = main;

            CsPostText(post, main, "CaptainName", PostCombatGUIManager.PostCombatGUIType.CaptainName, 0, new Vector3(-6f, 4f, 0));
            CsPostText(post, main, "CaptainLevel", PostCombatGUIManager.PostCombatGUIType.CaptainLevel, 0, new Vector3(-4f, 4f, 0));
            CsPostHealth(post, main, "CaptainHealth", PostCombatGUIManager.PostCombatGUIType.CaptainHealth, 0, new Vector3(-2f, 4f, 0));
            post.CaptainBoxStartPositions.Add(CsChild(main, "CaptainBoxes", new Vector3(1f, 4f, 0)));
            // Row i sits at y = 3.2 - i × 0.6, so row 0 is at 3.2 and row 9 at -2.2, below the
            // captain's row at 4. Every crew health bar also gets a crew tooltip.
            for (int i = 0; i < CsPostCombatRows; i++)
            {
                float y = 3.2f - i * 0.6f;
                CsPostText(post, main, "CrewName" + i, PostCombatGUIManager.PostCombatGUIType.CrewName, i, new Vector3(-6f, y, 0));
                CsPostText(post, main, "CrewLevel" + i, PostCombatGUIManager.PostCombatGUIType.CrewLevel, i, new Vector3(-4f, y, 0));
                CsPostHealth(post, main, "CrewHealth" + i, PostCombatGUIManager.PostCombatGUIType.CrewHealth, i, new Vector3(-2f, y, 0))
                    .gameObject.AddComponent<TooltipCrewComponent>();
                post.CrewBoxStartPositions.Add(CsChild(main, "CrewBoxes" + i, new Vector3(1f, y, 0)));
            }
            // One row per ResourceType, using the same y steps as the crew rows. The take and
            // leave buttons at 5.8 and 6.4 sit between the two value columns at 5 and 7.
            for (int r = 0; r < Enum.GetValues(typeof(ShipDB.ResourceType)).Length; r++)
            {
                float y = 3.2f - r * 0.6f;
                CsPostText(post, main, "ResourceYours" + r, PostCombatGUIManager.PostCombatGUIType.ResourceYours, r, new Vector3(5f, y, 0));
                CsPostText(post, main, "ResourceEnemy" + r, PostCombatGUIManager.PostCombatGUIType.ResourceEnemy, r, new Vector3(7f, y, 0));
                CsPostButton(post, main, "TakeResource" + r, PostCombatGUIManager.PostCombatGUIType.MoveResourceToYours, r, new Vector3(5.8f, y, 0));
                CsPostButton(post, main, "LeaveResource" + r, PostCombatGUIManager.PostCombatGUIType.MoveResourceToEnemy, r, new Vector3(6.4f, y, 0));
            }
            CsPostText(post, main, "Hold", PostCombatGUIManager.PostCombatGUIType.Hold, 0, new Vector3(6f, -3.5f, 0));
            // The close text and the close button share one position, so the button's collider
            // covers the text.
            CsPostText(post, main, "PostCombatCloseText", PostCombatGUIManager.PostCombatGUIType.CloseText, 0, new Vector3(7f, -4.5f, 0));
            CsPostButton(post, main, "PostCombatClose", PostCombatGUIManager.PostCombatGUIType.CloseButton, 0, new Vector3(7f, -4.5f, 0));

            // One box prefab per outcome type, made through EngineLoop.NewPrefab with a text child
            // and a sprite child. Its tooltip is the outcome's name followed by a {0} placeholder.
            foreach (CombatActorOutcome.OutcomeType outcome in Enum.GetValues(typeof(CombatActorOutcome.OutcomeType)))
            {
                GameObject prefab = EngineLoop.NewPrefab("Box" + outcome);
                GameObject text = new GameObject("BoxText");
                text.transform.parent = prefab.transform;
                text.AddComponent<TextMesh>();
                GameObject sprite = new GameObject("BoxSprite");
                sprite.transform.parent = prefab.transform;
                sprite.AddComponent<SpriteRenderer>();
                prefab.AddComponent<TooltipComponent>();
                PostCombatBoxGUIComponent box = prefab.AddComponent<PostCombatBoxGUIComponent>();
                box.UITextObject = text;
                box.UISpriteObject = sprite;
                box.BaseTooltip = outcome + " {0}";
                post.BoxPrefabs.Add(new BoxPrefab { Outcome = outcome, Prefab = prefab.transform });
            }
            // Switched on only after every field and prefab is set, which also lets the lookup in
            // AddCombatScreen find it.
            postObject.SetActive(true);
        }

        /// <summary>
        /// The post-combat text keeps its TextMesh on its own object and registers with the post
        /// manager.
        /// </summary>
        static void CsPostText(PostCombatGUIManager post, GameObject parent, string name, PostCombatGUIManager.PostCombatGUIType type, int index, Vector3 position)
        {
            GameObject go = CsChild(parent, name, position);
            go.AddComponent<TextMesh>();
            PostCombatTextGUIComponent comp = go.AddComponent<PostCombatTextGUIComponent>();
            comp.Manager = post;
            comp.UITextObject = go;
            comp.GUIType = type;
            comp.UIIndex = index;
        }

        /// <summary>
        /// Health bars get a horizontal slice controller. This one is returned so callers can add
        /// components to it, such as the crew rows' tooltip.
        /// </summary>
        static PostCombatHealthGUIComponent CsPostHealth(PostCombatGUIManager post, GameObject parent, string name, PostCombatGUIManager.PostCombatGUIType type, int index, Vector3 position)
        {
            GameObject go = CsChild(parent, name, position);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<HorizScaleSliceController>();
            PostCombatHealthGUIComponent comp = go.AddComponent<PostCombatHealthGUIComponent>();
            comp.Manager = post;
            comp.UIHealthBarObject = go;
            comp.GUIType = type;
            comp.UIIndex = index;
            return comp;
        }

        /// <summary>
        /// Post-combat buttons are 0.5 square and have a renderer of their own, unlike the combat
        /// buttons.
        /// </summary>
        static void CsPostButton(PostCombatGUIManager post, GameObject parent, string name, PostCombatGUIManager.PostCombatGUIType type, int index, Vector3 position)
        {
            GameObject go = CsChild(parent, name, position);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            PostCombatButtonGUIComponent comp = go.AddComponent<PostCombatButtonGUIComponent>();
            comp.Manager = post;
            comp.UISpriteObject = go;
            comp.GUIType = type;
            comp.UIIndex = index;
        }
    }
}
