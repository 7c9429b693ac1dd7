/*
 * Builds an "Events" object tree in code when the Navigation or Harbor level loads, and leaves it
 * hidden until everything is connected. The tree holds an EventsData component filled from text
 * assets through its descriptor, a GUI manager with prebuilt popup layouts, and an Events2Manager
 * whose handlers are bound by reflection to callback lists keyed by enum values. AddEventsOverlay
 * fixes the order: data first, then the GUI, then the manager and handlers, then the callbacks.
 * After that it adds the listeners, links the result into scene objects found by type, and only
 * then activates the root. The small helpers create named children with local positions, text
 * meshes, sprites, colliders and blank sprites, so every layout element exists before any
 * component runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace Host
{
    /// <summary>
    /// The events part of the Navigation and Harbor scenes: the events database (EventsData, filled
    /// from src/Data/Events by its descriptor as the editor did), Events2Manager with its
    /// prerequisite, chance and effect handlers and their callback lists, the day listener and the
    /// hotkeys, and EventsGUIManager with the event popups (one popup 1 per number of options, one
    /// popup 2 per number of effect rows), their text meshes and colliders.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Largest number of options a popup 1 can show. One popup 1 layout is built for each count
        /// from 1 up to this value, giving 4 layouts.
        /// </summary>
        const int EventsMaxOptions = 4;
        /// <summary>
        /// Largest number of effect rows. Popup 2 layouts are built for every count from 0 up to
        /// this value, giving 5 layouts.
        /// </summary>
        const int EventsMaxEffects = 4;
        /// <summary>
        /// Number of resource slots in one effect row. It sizes the three per-row arrays of
        /// borders, icons and amount texts.
        /// </summary>
        const int EventsResourceSlots = 3;

        /// <summary>
        /// Called for every level but returns at once unless the level is Navigation or Harbor.
        /// Everything it creates hangs under one root object.
        /// </summary>
        static partial void AddEventsOverlay(int level)
        {
            if (level != Navigation && level != Harbor)
                return;

            var root = new GameObject("Events");
            // The root starts inactive, so in Unity the components added beneath it get no Awake
            // or OnEnable until their references and callback lists are set. The activation at the
            // end of this method then starts them all together.
            root.SetActive(false);

            // Data and GUI are built before the manager, because the manager's fields take both of
            // them.
            EventsData data = BuildEventsData(root.transform);
            EventsGUIManager gui = BuildEventsGUI(root.transform);
            // Only at sea is the GUI moved onto the GUI camera and its layer. In Harbor it keeps
            // layer mask 1 and the main camera.
            if (level == Navigation)
                EventsOnNavigationGUICamera(gui);

            var managerObject = EventsChild(root.transform, "Events2Manager");
            // The manager and its three handlers share one object, so registering that object with
            // the level below reaches all four components.
            var manager = managerObject.AddComponent<Events2Manager>();
            var prerequisites = managerObject.AddComponent<EventsPrerequisitesHandler>();
            var chances = managerObject.AddComponent<EventsChanceHandler>();
            var effects = managerObject.AddComponent<EventsEffectsHandler>();
            manager.Manager = data;
            manager.GUIManager = gui;
            manager.PrerequisitesHandler = prerequisites;
            manager.ChanceHandler = chances;
            manager.EffectsHandler = effects;
            // The effect types handed to the manager as DuplicateEffectPopup2Items. All four are
            // resource effects: fixed or random, single or interval.
            manager.DuplicateEffectPopup2Items = new List<EventsData.EventEffectType>
            {
                EventsData.EventEffectType.Resource, EventsData.EventEffectType.RandomResources,
                EventsData.EventEffectType.ResourceInterval, EventsData.EventEffectType.RandomResourcesInterval
            };
            // Callbacks are wired after every handler field is set and before the root is
            // activated, so the lists are complete when the components first run.
            WireEventsCallbacks(manager, prerequisites, chances, effects);

            // The day listener follows the simulation's calendar, which only the Navigation level holds.
            if (level == Navigation)
                managerObject.AddComponent<EventsNavigation>().Manager = manager;
            // The hotkeys controller is added in both levels and holds the same manager as the day
            // listener.
            managerObject.AddComponent<EventsHotkeysController>().EventsManager = manager;

            // The scene's other objects that hold the events manager and its GUI.
            NavigationGUICoordinator coordinator = UnityEngine.Object.FindObjectOfType<NavigationGUICoordinator>();
            // Each lookup takes the first object of its type in the scene and is skipped when
            // there is none. A scene without a coordinator, modifiers manager or main menu still
            // gets working events.
            if (coordinator != null)
            {
                coordinator.EventsManager = manager;
                coordinator.EventsGUI = gui;
            }
            NavigationModifiersManager modifiers = UnityEngine.Object.FindObjectOfType<NavigationModifiersManager>();
            if (modifiers != null)
                modifiers.EventsManager = manager;
            MainMenuGUIManager menu = UnityEngine.Object.FindObjectOfType<MainMenuGUIManager>();
            if (menu != null)
                menu.EventsManager = manager;

            // The level's OnLevelLoaded reaches the manager, its handlers and the GUI manager.
            LevelBehaviour levelBehaviour = UnityEngine.Object.FindObjectOfType<LevelBehaviour>();
            if (levelBehaviour != null)
            {
                // Whole objects are registered rather than single components, so the level reaches
                // every component on the manager object and on the GUI object.
                levelBehaviour.RegisteredToLevelLoaded.Add(managerObject);
                levelBehaviour.RegisteredToLevelLoaded.Add(gui.gameObject);
            }

            // Activating the root wakes the GUI, the manager, the handlers and the data at once,
            // with all their fields already filled.
            root.SetActive(true);
        }

        /// <summary>
        /// Creates the database object, points a descriptor at it and at the event tables under
        /// Resources/Events, and has the descriptor load them into the data before it wakes.
        /// </summary>
        static EventsData BuildEventsData(Transform parent)
        {
            var go = EventsChild(parent, "EventsData");
            // Kept inactive while the tables load. Its parent root is inactive as well, so even
            // after the SetActive(true) below the data wakes only when the root is activated.
            go.SetActive(false);
            var data = go.AddComponent<EventsData>();
            var descriptor = go.AddComponent<EventsDataDescriptor>();
            descriptor.EventsDatabase = data;
            descriptor.EventPrerequisitesSpec = Resources.Load<TextAsset>("Events/EventPrerequisitesSpec");
            descriptor.EventChancesSpec = Resources.Load<TextAsset>("Events/EventChancesSpec");
            descriptor.EventEffectsSpec = Resources.Load<TextAsset>("Events/EventEffectsSpec");
            descriptor.EventCategories = Resources.Load<TextAsset>("Events/EventCategories");
            descriptor.EventSubCategories = Resources.Load<TextAsset>("Events/EventSubCategories");
            descriptor.Events = Resources.Load<TextAsset>("Events/Events");
            descriptor.EventsEffectStrings = Resources.Load<TextAsset>("Events/EventsEffectStrings");
            descriptor.EventsTargetStrings = Resources.Load<TextAsset>("Events/EventsTargetStrings");
            // Every category value gets an entry with its own blank sprite, so an image lookup by
            // category finds a sprite for every value.
            foreach (EventCategory.CategoryType category in Enum.GetValues(typeof(EventCategory.CategoryType)))
                descriptor.CategoryImages.Add(new EventCategoryImage { Category = category, Image = EventsBlankSprite() });
            // What the editor's loading of the tables left saved in the scene.
            descriptor.LoadFromCSV();
            go.SetActive(true);
            return data;
        }

        /// <summary>
        /// The callback lists as the scene set them: each type to the handler method of its name.
        /// </summary>
        static void WireEventsCallbacks(Events2Manager manager, EventsPrerequisitesHandler prerequisites, EventsChanceHandler chances, EventsEffectsHandler effects)
        {
            // Each prerequisite type gets two bindings. One is a check on the prerequisites
            // handler, added only when a method exists. The other is an icon callback on the
            // manager, always added.
            foreach (EventsData.EventPrerequisiteType type in Enum.GetValues(typeof(EventsData.EventPrerequisiteType)))
            {
                // Names are tried in order and the first public parameterless method wins. For
                // WorkingSkillValue, "OnWorkingSkillValue_New" is preferred to
                // "OnWorkingSkillValue". When neither exists, the type gets no handler entry.
                string method = EventsMethod(prerequisites, "On" + type + "_New", "On" + type);
                if (method != null)
                {
                    var cb = new PrerequisiteCallback { PrerequisiteType = type, Callback = new UnityEvent() };
                    cb.Callback.AddPersistentCall(prerequisites, method);
                    prerequisites.PrerequisiteCallBacks.Add(cb);
                }
                // For WorkingSkillValue the names tried are
                // "WorkingSkillValuePrerequisiteCallback" and then
                // "WorkingSkillPrerequisiteCallback". For any other type the second name tried is
                // the bare "PrerequisiteCallback".
                method = EventsMethod(manager, type + "PrerequisiteCallback", (type == EventsData.EventPrerequisiteType.WorkingSkillValue ? "WorkingSkill" : "") + "PrerequisiteCallback");
                var icon = new EventPrerequisiteCallback { Prerequisite = type, Callback = new UnityEvent() };
                // Unlike the handler list, the icon list gets an entry for every type. When no
                // name matched, the call goes to "NoIconPrerequisiteCallback".
                icon.Callback.AddPersistentCall(manager, method ?? "NoIconPrerequisiteCallback");
                manager.PrerequisiteCallbacks.Add(icon);
            }
            foreach (EventsData.EventOptionTarget target in Enum.GetValues(typeof(EventsData.EventOptionTarget)))
            {
                var cb = new OptionTargetCallback { TargetType = target, Callback = new UnityEvent() };
                // Option targets are bound without a lookup: every enum value gets "OnTarget"
                // followed by its name on the prerequisites handler.
                cb.Callback.AddPersistentCall(prerequisites, "OnTarget" + target);
                prerequisites.TargetCallBacks.Add(cb);
            }
            foreach (EventsData.EventChanceType type in Enum.GetValues(typeof(EventsData.EventChanceType)))
            {
                string method = EventsMethod(chances, "On" + type + "_New", "On" + type);
                // Chance types with neither an "_New" nor a plain handler method are left out of
                // the chance list.
                if (method == null)
                    continue;
                var cb = new ChanceCallback { ChanceType = type, Callback = new UnityEvent() };
                cb.Callback.AddPersistentCall(chances, method);
                chances.CallBacks.Add(cb);
            }
            // Popup method stems for the two effect types whose manager method names differ from
            // their enum names. The strings must match the method names exactly as spelled here,
            // or the lookup finds nothing. Example: RandomResources gives
            // "RandomResorucesEffectCallback".
            var popupNames = new Dictionary<EventsData.EventEffectType, string>
            {
                { EventsData.EventEffectType.RandomResources, "RandomResoruces" },
                { EventsData.EventEffectType.RandomResourcesInterval, "RandomResourceInterval" },
            };
            // The matching stems for the effects handler's methods and for the second text-method
            // name. Every other type uses its own enum name in the handler lookup.
            var handlerNames = new Dictionary<EventsData.EventEffectType, string>
            {
                { EventsData.EventEffectType.RandomResources, "RandomResource" },
                { EventsData.EventEffectType.RandomResourcesInterval, "RandomResourceInterval" },
            };
            foreach (EventsData.EventEffectType type in Enum.GetValues(typeof(EventsData.EventEffectType)))
            {
                // For RandomResources this looks up "OnRandomResource", and for Resource it looks
                // up "OnResource". A type with no match is left out of the handler list.
                string handler = EventsMethod(effects, "On" + (handlerNames.ContainsKey(type) ? handlerNames[type] : type.ToString()));
                if (handler != null)
                {
                    var cb = new EffectCallback { EffectType = type, Callback = new UnityEvent() };
                    cb.Callback.AddPersistentCall(effects, handler);
                    effects.CallBacks.Add(cb);
                }
                // Popup method name. For RandomResourcesInterval this is
                // "RandomResourceIntervalEffectCallback", and for Resource it is
                // "ResourceEffectCallback".
                string popup = EventsMethod(manager, (popupNames.ContainsKey(type) ? popupNames[type] : type.ToString()) + "EffectCallback");
                // Text method name. The type's own name is tried first. The second try is the
                // mapped stem for the two random types and the bare "EffectStringCallback" for all
                // others, so Resource tries "ResourceEffectStringCallback" and then
                // "EffectStringCallback".
                string text = EventsMethod(manager, type + "EffectStringCallback", (handlerNames.ContainsKey(type) ? handlerNames[type] : "") + "EffectStringCallback");
                // A type gets a manager entry when either method exists. When one is missing, its
                // UnityEvent is left with no call.
                if (popup == null && text == null)
                    continue;
                // Both UnityEvents are created even when only one is used, so neither field of an
                // entry is null.
                var entry = new EventEffectCallback { Effect = type, Callback = new UnityEvent(), StringCallback = new UnityEvent() };
                if (popup != null) entry.Callback.AddPersistentCall(manager, popup);
                if (text != null) entry.StringCallback.AddPersistentCall(manager, text);
                manager.EffectCallbacks.Add(entry);
            }
            // Three targets use fixed method names, and both actors share the tag method. These
            // three are added without a lookup. Every other target is looked up as its name plus
            // "TargetStringCallback" and skipped when the method is missing.
            var targetNames = new Dictionary<EventsData.EventTarget, string>
            {
                { EventsData.EventTarget.Actor1, "TagTargetStringCallback" },
                { EventsData.EventTarget.Actor2, "TagTargetStringCallback" },
                { EventsData.EventTarget.Option_Actor, "OptionActorTargetStringCallback" },
            };
            foreach (EventsData.EventTarget target in Enum.GetValues(typeof(EventsData.EventTarget)))
            {
                string method = targetNames.ContainsKey(target) ? targetNames[target] : EventsMethod(manager, target + "TargetStringCallback");
                if (method == null)
                    continue;
                var cb = new EventTargetCallback { Target = target, Callback = new UnityEvent() };
                cb.Callback.AddPersistentCall(manager, method);
                manager.TargetCallbacks.Add(cb);
            }
        }

        /// <summary>
        /// Returns the first name, in the order given, that names a public instance method with no
        /// parameters on the target's runtime type, or null when none does. Overloads that take
        /// parameters don't count, so one of them alone doesn't match.
        /// </summary>
        static string EventsMethod(object target, params string[] names)
        {
            foreach (string name in names)
                if (target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null) != null)
                    return name;
            return null;
        }

        /// <summary>
        /// At sea the map camera follows the ship: the popups stand with the other GUI components,
        /// on the GUI layer in front of the GUI camera.
        /// </summary>
        static void EventsOnNavigationGUICamera(EventsGUIManager gui)
        {
            // The GUI camera is the first camera whose culling mask is exactly the NavUILayer bit,
            // so a camera that also draws other layers doesn't match. If none is found, the popups
            // keep the default camera and layer set in BuildEventsGUI.
            Camera guiCamera = UnityEngine.Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.cullingMask == 1 << NavUILayer);
            if (guiCamera == null)
                return;
            gui.transform.position = NavGUIOrigin;
            // The true argument includes inactive objects, which here is everything, since the
            // whole tree sits under the still-inactive root.
            foreach (Transform t in gui.GetComponentsInChildren<Transform>(true))
                t.gameObject.layer = NavUILayer;
            // The mask is set to the same layer bit the objects were just given. The camera list
            // is cleared first, so the GUI camera becomes its only entry.
            gui.GUILayer = 1 << NavUILayer;
            gui.Cameras.Clear();
            gui.Cameras.Add(guiCamera);
        }

        /// <summary>
        /// Builds the GUI object with its manager and the shared style singleton, then one popup 1
        /// for each option count and one popup 2 for each effect-row count. Each layout is a fixed
        /// set of named children whose components get their references here.
        /// </summary>
        static EventsGUIManager BuildEventsGUI(Transform parent)
        {
            var go = EventsChild(parent, "EventsGUI");
            var gui = go.AddComponent<EventsGUIManager>();
            // Mask 1 is the bit for layer 0, paired with the main camera when the scene has one.
            // At sea both are replaced by EventsOnNavigationGUICamera.
            gui.GUILayer = 1;
            if (Camera.main != null)
                gui.Cameras.Add(Camera.main);
            gui.BlinkOptions = false;

            var singleton = go.AddComponent<EventGUISingleton>();
            // Text colours step down from white for the selected option to 0.8 grey when
            // unselected and 0.5 grey when inactive. Disabled sprites draw at 0.4 alpha.
            singleton.SelectedTextColor = Color.white;
            singleton.UnselectedTextColor = new Color(0.8f, 0.8f, 0.8f, 1f);
            singleton.InactiveTextColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            singleton.EnabledSpriteAlpha = 1f;
            singleton.DisabledSpriteAlpha = 0.4f;
            // Every sprite slot gets its own blank sprite, so none is left null.
            singleton.CloseActiveSprite = EventsBlankSprite();
            singleton.CloseInactiveSprite = EventsBlankSprite();
            singleton.SelectedOptionBack = EventsBlankSprite();
            singleton.UnselectedOptionBack = EventsBlankSprite();
            singleton.InactiveOptionBack = EventsBlankSprite();
            singleton.ResourcePopup2Icon = EventsBlankSprite();
            singleton.CrewPopup2Icon = EventsBlankSprite();
            singleton.ShipPopup2Icon = EventsBlankSprite();
            singleton.ResourceSlotPopup2Inactive = EventsBlankSprite();
            singleton.ResourceSlotPopup2Active = EventsBlankSprite();
            singleton.QuestPopup2Icon = EventsBlankSprite();

            // Popup 1: one layout per number of options, each with its options and help button.
            for (int n = 1; n <= EventsMaxOptions; n++)
            {
                // n runs from 1 to 4, giving EventPopup1_1 through EventPopup1_4. UIIndex and
                // NumberOptions both equal n, which ties a layout to an option count.
                var popup = EventsChild(go.transform, "EventPopup1_" + n);
                var title = popup.AddComponent<EventTitleGUIComponent>();
                title.Manager = gui;
                title.GUIType = EventsGUIManager.EventsGUIType.EventTitle;
                title.UIIndex = n;
                title.NumberOptions = n;
                title.UITextDescription = EventsText(popup.transform, "EventTitle", new Vector3(0, 2.2f, 0));
                title.UISpriteCategory = EventsSprite(popup.transform, "EventCategoryImage", new Vector3(-3, 2.2f, 0));

                // Options are indexed from 0 and stacked 0.9 units apart, so option 0 sits at y 1
                // and option 3 at y -1.7, below the title at y 2.2.
                for (int i = 0; i < n; i++)
                {
                    var optionObject = EventsChild(popup.transform, "EventOption" + i);
                    optionObject.transform.localPosition = new Vector3(0, 1f - i * 0.9f, 0);
                    // The collider is 0.8 high, 0.1 less than the row spacing, so the colliders of
                    // neighbouring options never overlap.
                    EventsCollider(optionObject, new Vector2(6f, 0.8f));
                    optionObject.AddComponent<TooltipComponent>();
                    var option = optionObject.AddComponent<EventOptionGUIComponent>();
                    option.Manager = gui;
                    option.UnregisterOnDisable = true;
                    option.GUIType = EventsGUIManager.EventsGUIType.EventOption;
                    option.UIIndex = i;
                    // The option object itself serves as its background sprite, which is why the
                    // SpriteRenderer is added to it next.
                    option.UISpriteBackground = optionObject;
                    optionObject.AddComponent<SpriteRenderer>();
                    option.UITextDescription = EventsText(optionObject.transform, "EventOption" + i + "Text", Vector3.zero);
                    option.UIGroupMinSkill = EventsChild(optionObject.transform, "MinSkill");
                    // The min-level back and its text share x 2.5, and the required-skill sprite
                    // sits just left of them at 2.2. The chance text sits at the left edge, at
                    // -2.8.
                    option.UISpriteMinLevelBack = EventsSprite(option.UIGroupMinSkill.transform, "MinLevelBack", new Vector3(2.5f, 0, 0));
                    option.UITextMinLevel = EventsText(option.UIGroupMinSkill.transform, "EventOption" + i + "MinLevel", new Vector3(2.5f, 0, 0));
                    option.UISpriteRequiredSkill = EventsSprite(option.UIGroupMinSkill.transform, "RequiredSkill", new Vector3(2.2f, 0, 0));
                    option.UIGroupChance = EventsChild(optionObject.transform, "Chance");
                    option.UITextChance = EventsText(option.UIGroupChance.transform, "EventOption" + i + "Chance", new Vector3(-2.8f, 0, 0));
                    option.UISpriteOverlay = EventsSprite(optionObject.transform, "Overlay", Vector3.zero);
                }
                EventsHelp(popup.transform, gui);
            }

            // Popup 2: one layout per number of effect rows, each with its close and help buttons.
            for (int k = 0; k <= EventsMaxEffects; k++)
            {
                // k starts at 0, so EventPopup2_0 is an outcome popup with no effect rows. Its
                // UIIndex is k, the number of rows it holds.
                var popup = EventsChild(go.transform, "EventPopup2_" + k);
                var popup2 = popup.AddComponent<EventPopup2GUIComponent>();
                popup2.Manager = gui;
                popup2.GUIType = EventsGUIManager.EventsGUIType.EventPopup2;
                popup2.UIIndex = k;
                popup2.UITextDesctiption = EventsText(popup.transform, "EventOutcome", new Vector3(0, 2.2f, 0));
                popup2.UISpriteImage = EventsSprite(popup.transform, "EventImage", new Vector3(-3, 2.2f, 0));

                // Rows are built in index order 0 to k-1, so the layout with k rows holds rows
                // EventEffect0 up to EventEffect(k-1).
                for (int j = 0; j < k; j++)
                    EventsEffectRow(popup.transform, gui, j);

                var closeObject = EventsChild(popup.transform, "EventClose");
                closeObject.transform.localPosition = new Vector3(0, -2.6f, 0);
                EventsCollider(closeObject, new Vector2(2f, 0.6f));
                closeObject.AddComponent<SpriteRenderer>();
                var close = closeObject.AddComponent<EventPopup2CloseButtonGUIComponent>();
                close.Manager = gui;
                close.UnregisterOnDisable = true;
                close.GUIType = EventsGUIManager.EventsGUIType.EventPopup2CloseButton;
                // Close and help buttons take UIIndex 0, since each popup has only one of each.
                close.UIIndex = 0;
                close.UISpriteObject = closeObject;
                close.UITextObject = EventsText(closeObject.transform, "EventCloseText", Vector3.zero);
                // The close label is the one text set in code here, "Continue".
                close.UITextObject.GetComponent<TextMesh>().text = "Continue";
                close.UIOverlayObject = EventsSprite(closeObject.transform, "Overlay", Vector3.zero);
                EventsHelp(popup.transform, gui);
            }
            return gui;
        }

        /// <summary>
        /// Builds effect row j of a popup 2, stacked like the options at y = 1 - 0.9j with the same
        /// 6 by 0.8 collider. It creates resource slots and crew parts side by side in the same
        /// row.
        /// </summary>
        static void EventsEffectRow(Transform popup, EventsGUIManager gui, int j)
        {
            var row = EventsChild(popup, "EventEffect" + j);
            row.transform.localPosition = new Vector3(0, 1f - j * 0.9f, 0);
            EventsCollider(row, new Vector2(6f, 0.8f));
            row.AddComponent<TooltipComponent>();
            var effect = row.AddComponent<EventPopup2EffectGUIComponent>();
            effect.Manager = gui;
            effect.UnregisterOnDisable = true;
            effect.GUIType = EventsGUIManager.EventsGUIType.EventEffect2;
            effect.UIIndex = j;
            effect.UISpriteEffect = EventsSprite(row.transform, "Icon", new Vector3(-2.8f, 0, 0));
            effect.UISpriteTextBack = EventsSprite(row.transform, "TextBack", Vector3.zero);
            effect.UITextEffect = EventsText(row.transform, "EventEffect" + j + "Text", Vector3.zero);
            // All three arrays are sized by EventsResourceSlots and filled in the loop below, so
            // every entry is set.
            effect.UISpriteResourceBorders = new GameObject[EventsResourceSlots];
            effect.UISpriteResources = new GameObject[EventsResourceSlots];
            effect.UITextResourcesAmount = new GameObject[EventsResourceSlots];
            for (int s = 0; s < EventsResourceSlots; s++)
            {
                // Slots sit at x -1.5, 0 and 1.5. Each amount text is 0.5 to the right, at -1, 0.5
                // and 2. The border and the icon of a slot share one position.
                var slot = new Vector3(-1.5f + s * 1.5f, 0, 0);
                effect.UISpriteResourceBorders[s] = EventsSprite(row.transform, "ResourceBorder" + s, slot);
                effect.UISpriteResources[s] = EventsSprite(row.transform, "Resource" + s, slot);
                effect.UITextResourcesAmount[s] = EventsText(row.transform, "EventEffect" + j + "Resource" + s, slot + new Vector3(0.5f, 0, 0));
            }
            // Crew parts reuse positions of other parts: the name sits at x -1.5 like slot 0, and
            // the class icon and border sit at -2.8 like the effect icon.
            effect.UICrewTextName = EventsText(row.transform, "EventEffect" + j + "Crew", new Vector3(-1.5f, 0, 0));
            effect.UICrewSpriteClass = EventsSprite(row.transform, "CrewClass", new Vector3(-2.8f, 0, 0));
            effect.UICrewSpriteBorder = EventsSprite(row.transform, "CrewBorder", new Vector3(-2.8f, 0, 0));
            effect.UICrewTextLevel = EventsText(row.transform, "EventEffect" + j + "CrewLevel", new Vector3(-2.4f, -0.3f, 0));
            effect.UICrewLevelObject = EventsSprite(row.transform, "CrewLevel", new Vector3(-2.4f, -0.3f, 0));
            effect.UICrewCompHealthBar = EventsSprite(row.transform, "CrewHealth", new Vector3(-1.5f, -0.3f, 0));
            // The health bar sprite also gets a HorizScaleSliceController.
            effect.UICrewCompHealthBar.AddComponent<HorizScaleSliceController>();
        }

        /// <summary>
        /// Adds a help button at the top right of a popup, (3.2, 2.6), with a 0.5 by 0.5 collider.
        /// Both popup kinds get one in every layout.
        /// </summary>
        static void EventsHelp(Transform popup, EventsGUIManager gui)
        {
            var helpObject = EventsChild(popup, "EventHelp");
            helpObject.transform.localPosition = new Vector3(3.2f, 2.6f, 0);
            EventsCollider(helpObject, new Vector2(0.5f, 0.5f));
            helpObject.AddComponent<SpriteRenderer>();
            var help = helpObject.AddComponent<EventsHelpGUIComponent>();
            help.Manager = gui;
            help.UnregisterOnDisable = true;
            help.GUIType = EventsGUIManager.EventsGUIType.Help;
            help.UIIndex = 0;
            help.UISpriteObject = helpObject;
        }

        static GameObject EventsChild(Transform parent, string name)
        {
            var go = new GameObject(name);
            // Passing false keeps the object's local values, so any localPosition set afterwards
            // is measured from the parent.
            go.transform.SetParent(parent, false);
            return go;
        }

        static GameObject EventsText(Transform parent, string name, Vector3 position)
        {
            // Each text object is a MeshRenderer plus a TextMesh placed at the given local
            // position. Font and text are left at their defaults.
            var go = EventsChild(parent, name);
            go.transform.localPosition = position;
            go.AddComponent<MeshRenderer>();
            go.AddComponent<TextMesh>();
            return go;
        }

        static GameObject EventsSprite(Transform parent, string name, Vector3 position)
        {
            // Each sprite object carries a SpriteRenderer with no sprite assigned.
            var go = EventsChild(parent, name);
            go.transform.localPosition = position;
            go.AddComponent<SpriteRenderer>();
            return go;
        }

        static void EventsCollider(GameObject go, Vector2 size)
        {
            // The collider is 2D, and its size is in the object's local units.
            go.AddComponent<BoxCollider2D>().size = size;
        }

        /// <summary>
        /// Each call creates a new 4 by 4 texture and a sprite covering all of it, with the pivot
        /// at its centre. No texture or sprite is shared between callers.
        /// </summary>
        static Sprite EventsBlankSprite()
        {
            return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        }
    }
}
