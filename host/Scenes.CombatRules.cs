using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Combat rules part: the Start scene's CombatSpecs, filled from src/Data/CombatSpecs by its
    /// descriptor's "Load from CSV" menu, and the Navigation scene's combat managers (the NewCombat
    /// engine with its specs from src/Data/Combat/NewCombatSpecs.json, the older CombatState
    /// system, the encounters generator, auto combat and NavigationCombatManager, which hands the
    /// combats over to the screen and the outcome back to the map).
    /// The combat screen's builder (AddCombatScreen, after this one) finds these objects and sets
    /// the Combat2GUIManager on NavigationCombatManager, AutoCombatManager and the effect specs.
    /// </summary>
    public static partial class Scenes
    {
        static partial void FillCombatSpecs(GameObject holder)
        {
            holder.AddComponent<CombatSpecs>();
            CombatSpecsDescriptor descriptor = holder.AddComponent<CombatSpecsDescriptor>();
            foreach (FieldInfo field in typeof(CombatSpecsDescriptor).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.FieldType == typeof(TextAsset))
                    field.SetValue(descriptor, Resources.Load<TextAsset>("CombatSpecs/" + field.Name));
            }
            CrCallMenu(descriptor, "LoadFromCSV");
        }

        static partial void AddCombatRules(int level)
        {
            if (level != Navigation)
                return;

            SimulationEventManager simEvents = UnityEngine.Object.FindObjectOfType<SimulationEventManager>();

            // Built inactive so every field is set before the Awakes run, as the scene did.
            var root = new GameObject("Combat");
            root.SetActive(false);

            // The NewCombat engine.
            GameObject engine = CrChild(root, "CombatManager");
            NewCombatManager manager = engine.AddComponent<NewCombatManager>();
            manager.Result = NewCombatManager.CombatResult.Deployment;   // at rest between fights, not Going
            NewCombatModifierManager modifiers = engine.AddComponent<NewCombatModifierManager>();
            NewCombatUtils utils = engine.AddComponent<NewCombatUtils>();
            NewCombatAI ai = engine.AddComponent<NewCombatAI>();
            CombatEncountersGenerator encounters = engine.AddComponent<CombatEncountersGenerator>();
            AutoCombatManager auto = engine.AddComponent<AutoCombatManager>();

            GameObject specsObject = CrChild(root, "CombatSpecs");
            NewCombatSpecs specs = specsObject.AddComponent<NewCombatSpecs>();
            JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Combat/NewCombatSpecs").text, specs);
            // The editor's helpers: one effect and one target spec per type, an ability spec for
            // each ability; and one prerequisite spec per prerequisite type.
            CrCallMenu(specs, "AddDefaultEffectSpecs");
            CrCallMenu(specs, "AddDefaultTargetSpecs");
            CrCallMenu(specs, "AddMissingAbilitySpecs");
            var prerequisites = (NewCombatPrerequisiteSpec.PrerequisiteType2[])Enum.GetValues(typeof(NewCombatPrerequisiteSpec.PrerequisiteType2));
            specs.PrerequisiteSpecs = new NewCombatPrerequisiteSpec[prerequisites.Length];
            for (int i = 0; i < prerequisites.Length; i++)
                specs.PrerequisiteSpecs[i] = new NewCombatPrerequisiteSpec { Prerequisite2 = prerequisites[i] };
            // The references each spec held to the managers.
            foreach (FieldInfo field in typeof(NewCombatSpecs).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.FieldType.IsArray && field.GetValue(specs) is IEnumerable list)
                    foreach (object spec in list)
                        CrSetReferences(spec, manager, modifiers, utils, specs);
            }

            manager.ModifierManager = modifiers;
            manager.Specs = specs;
            manager.CombatUtils = utils;
            manager.CombatAI = ai;
            manager.EncountersGenerator = encounters;
            manager.History.Manager = manager;
            manager.History.EventManager = simEvents;
            modifiers.Manager = manager;
            modifiers.CombatUtils = utils;
            modifiers.Specs = specs;
            utils.Manager = manager;
            utils.ModifierManager = modifiers;
            utils.Specs = specs;
            ai.Manager = manager;
            ai.Specs = specs;
            ai.CombatUtils = utils;
            auto.Manager = manager;
            auto.Specs = specs;
            auto.CombatUtils = utils;
            JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Combat/AutoCombat").text, auto);

            // The older CombatState system that NavigationCombatManager still holds.
            GameObject stateObject = CrChild(root, "CombatState");
            CombatState state = stateObject.AddComponent<CombatState>();
            CombatUtils oldUtils = stateObject.AddComponent<CombatUtils>();
            CombatAI oldAI = stateObject.AddComponent<CombatAI>();
            stateObject.AddComponent<CombatAIHandler>();
            stateObject.AddComponent<CombatCommandHandler>();
            stateObject.AddComponent<CombatActorStatusHandler>();
            stateObject.AddComponent<CombatSpecialRuleHandler>();
            state.CombatUtils = oldUtils;
            state.AI = oldAI;
            oldUtils.State = state;
            oldUtils.EncountersGenerator = encounters;
            oldAI.CombatUtils = oldUtils;
            encounters.CombatUtils = oldUtils;
            encounters.CombatUtils2 = utils;
            encounters.CombatSpecs2 = specs;

            GameObject dbInit = CrChild(root, "CombatDBInit");
            dbInit.AddComponent<CombatDBInit>();

            GameObject navObject = CrChild(root, "NavigationCombatManager");
            NavigationCombatManager nav = navObject.AddComponent<NavigationCombatManager>();
            nav.CombatState = state;
            nav.CombatUtils = oldUtils;
            nav.EncountersGenerator = encounters;
            nav.simEventManager = simEvents;
            nav.Ship = UnityEngine.Object.FindObjectOfType<ShipNavigation>();
            nav.GameOverManager = UnityEngine.Object.FindObjectOfType<GameOverGUIManager>();
            nav.CutscenesManager = UnityEngine.Object.FindObjectOfType<CutsceneManager>();
            nav.CombatManager2 = manager;
            nav.CombatUtils2 = utils;
            nav.CombatSpecs2 = specs;
            nav.AutoCombat = auto;
            nav.AutoCombatType = EnemiesDB.EnemyType.Creature;

            // The objects that get the level's OnLevelLoaded.
            LevelBehaviour levelBehaviour = UnityEngine.Object.FindObjectOfType<LevelBehaviour>();
            if (levelBehaviour != null)
            {
                levelBehaviour.RegisteredToLevelLoaded.Add(engine);
                levelBehaviour.RegisteredToLevelLoaded.Add(stateObject);
                levelBehaviour.RegisteredToLevelLoaded.Add(dbInit);
            }

            root.SetActive(true);
        }

        static GameObject CrChild(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>Runs a component's [ContextMenu] method, as the editor's menu did.</summary>
        static void CrCallMenu(object component, string method)
        {
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(component, null);
        }

        static void CrSetReferences(object spec, NewCombatManager manager, NewCombatModifierManager modifiers, NewCombatUtils utils, NewCombatSpecs specs)
        {
            foreach (FieldInfo field in spec.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.FieldType == typeof(NewCombatManager)) field.SetValue(spec, manager);
                else if (field.FieldType == typeof(NewCombatModifierManager)) field.SetValue(spec, modifiers);
                else if (field.FieldType == typeof(NewCombatUtils)) field.SetValue(spec, utils);
                else if (field.FieldType == typeof(NewCombatSpecs)) field.SetValue(spec, specs);
            }
        }
    }
}
