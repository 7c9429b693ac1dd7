/*
 * Keeps the map's modifiers, such as weather, whale areas and routes, shipwrecks and pirate areas,
 * in step between the game database and their scene objects under ModifiersParent. Each object's
 * NavigationModifierComponent holds a ModifierID, the only link back to its Modifier, so lookups
 * go from object to ID to database or scan the parent's active children. Each simulated day
 * OnDateChanged refreshes which modifiers the ship is in, removes dynamic weather, starts the
 * threaded spawn check and refreshes whale visuals and tooltips. FixedUpdate drives movement and
 * icons, and LateUpdate writes positions back. weatherModifiers mirrors weather entries with their
 * covered tiles and must change whenever weather does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Threading;
using Smooth.Slinq;

public class NavigationModifiersManager : MonoBehaviour {

    public Events2Manager EventsManager;
    public GameObject ModifiersParent;
    public ShipNavigation Ship;
    public LayerMask ModifierLayer;
    public VisibilityGraphData GraphData;
    /// <summary>
    /// Sea tiles of the grid, filled in the editor by the context-menu command below. All spawn and
    /// coverage searches read this list.
    /// </summary>
    public List<MapTileDB> AllMapCells;
    /// <summary>
    /// Base sorting orders; each area or icon adds its per-type offset to these.
    /// </summary>
    public int AreaBaseZOrder;
    public int IconBaseZOrder;

    private GameDB gameDB;
    private GameStaticDB gameStaticDB;
    private SimulationEventManager simEventManager;

    private GameObjectFactory ModifierFactory;

    /// <summary>
    /// Taken while the threaded job's result is added to the modifier list and its object created.
    /// </summary>
    public object Lock = new object();

    /// <summary>
    /// Modifier types the ship was inside at the last day change, each with the day it was entered.
    /// </summary>
    private List<ModifierOnShip> ModifiersOnShip;
    private List<WeatherModifier> weatherModifiers;
    private ModifierTooltipManager tooltipManager;
    private StatsManager stats;
    /// <summary>
    /// The most recent spawn job, kept so that a job still running can be aborted before a new one
    /// starts.
    /// </summary>
    private CheckWeatherModifiersMT lastCheckNewModsTask;

    /// <summary>
    /// Caches references. SetupStartingModifiers, run from Start, needs all of them to be set
    /// first.
    /// </summary>
    void OnLevelLoaded() {
        gameDB = LevelManager.Instance.gameDB;
        gameStaticDB = LevelManager.Instance.gameStaticDB;
        ModifierFactory = ModifiersParent.GetComponent<GameObjectFactory>();
        ModifiersOnShip = new List<ModifierOnShip>();
        tooltipManager = GetComponent<ModifierTooltipManager>();
        stats = FindObjectOfType<StatsManager>();
    }
    [ContextMenu("Update All Map Cells")]
    void UpdateAllMapTilesOffline() {
        AllMapCells = GraphData.Grid.Cells.Slinq().Where(t =>
            t.CellType == GridCell.GridCellType.Sea)
                .Select(t => t.ToMapTileDB()).ToList();
    }

    void Start() {
        SetupStartingModifiers();
    }

    void OnEnable() {
        simEventManager = FindObjectOfType<SimulationEventManager>();
        simEventManager.RegisterTo(OnDateChanged, BaseSimulationEventManager.Slot.DateChanged);
        simEventManager.RegisterTo(OnCombatFinished, BaseSimulationEventManager.Slot.CombatFinished);
    }

    void OnDisable() {
        // Unsubscribes the handlers using the simEventManager found in OnEnable.
        simEventManager.UnregisterTo(OnDateChanged, BaseSimulationEventManager.Slot.DateChanged);
        simEventManager.UnregisterTo(OnCombatFinished, BaseSimulationEventManager.Slot.CombatFinished);
    }

    /// <summary>
    /// Builds the scene object for one modifier: position, ID link, area visuals, type-specific
    /// icons and sorting, collider size, fog level, tooltip and initial renderer state. The caller
    /// parents the object and, for a new modifier, adds it to the database.
    /// </summary>
    GameObject CreateModifierObject(Modifier modifier) {
        GameObject modifierObj = ModifierFactory.CreateObject();
        modifierObj.transform.localPosition = modifier.Position;
        NavigationModifierComponent comp = modifierObj.GetComponent<NavigationModifierComponent>();
        comp.ModifierID = modifier.ID;

        SpriteRenderer mainRend = comp.MainImageObject.GetComponent<SpriteRenderer>();
        List<SpriteRenderer> areaRends = comp.AreaObjects.Slinq().Select(a => a.GetComponent<SpriteRenderer>()).ToList();

        ModifierInfo spec = gameStaticDB.Modifiers.GetModifierSpec(modifier.Type);
        ModifierClass class_spec = gameStaticDB.Modifiers.GetClassSpec(spec.Class);

        // By default the collider follows the grid cell; migration routes turn this off below.
        comp.AdaptToGrid = true;

        // GUI look for this type. When there is none, every area renderer is hidden.
        ModifierGUIElements guiElems = Singleton<ModifierGUISingleton>.Instance.Elements.Slinq().FirstOrDefault(m => m.Type == modifier.Type);
        for(int i = 0; i < areaRends.Count; i++) {
            // Area renderers beyond the defined AreaInfos are hidden. For example, 3 renderers
            // with 2 AreaInfos hides the third.
            if (guiElems == null || i >= guiElems.AreaInfos.Length) {
                areaRends[i].gameObject.SetActive(false);
                continue;
            }
            // An area without attachments is drawn with its sprite. An area with attachments hides
            // the sprite and gets copies of the attachment prefabs parented to the modifier
            // instead.
            if(guiElems.AreaInfos[i].Attachments.Length <= 0) {
                areaRends[i].gameObject.SetActive(true);
                areaRends[i].sprite = guiElems.AreaInfos[i].AreaSprite;
                areaRends[i].sharedMaterial = guiElems.AreaInfos[i].Material;
                areaRends[i].sortingOrder = AreaBaseZOrder + guiElems.AreaInfos[i].ZOrderOffset;

                // An Animator is added only when a controller is given. An Animator already on the
                // object otherwise has its controller cleared, so a previous animation does not
                // carry over.
                if(guiElems.AreaInfos[i].AnimatorController != null) {
                    Animator anim = areaRends[i].gameObject.GetOrAddComponent<Animator>();
                    anim.runtimeAnimatorController = guiElems.AreaInfos[i].AnimatorController;
                } else {
                    Animator anim = areaRends[i].gameObject.GetComponent<Animator>();
                    if(anim != null) {
                        anim.runtimeAnimatorController = null;
                    }
                }
            } else {
                areaRends[i].gameObject.SetActive(false);
                foreach (Transform transformAttachment in guiElems.AreaInfos[i].Attachments)
                {
                    Transform inst = ((GameObject)Instantiate(transformAttachment.gameObject)).transform;
                    inst.parent = comp.gameObject.transform;
                    inst.localPosition = Vector3.zero;

                    ParticleSystem particle = inst.GetComponent<ParticleSystem>();
                    if (particle != null)
                    {
                        // Particles use the area's sorting order so they layer like sprite areas.
                        particle.GetComponent<Renderer>().sortingOrder =
                            AreaBaseZOrder + guiElems.AreaInfos[i].ZOrderOffset;
                    }

                    // The copies join AreaObjects, so FixedUpdate toggles them like sprite areas.
                    // areaRends was built before this loop, so the copies are not visited again
                    // here.
                    comp.AreaObjects.Add(inst.gameObject);
                }
            }
        }

        // Cleared only for migration routes, whose collider comes from the route piece.
        bool UpdateColliderSize = true;

        if(modifier.Type == ModifierInfo.ModifierType.WhaleFeedingArea ||
            modifier.Type == ModifierInfo.ModifierType.WhaleMatingArea)
        {
            // Icons depend on both the area type and the whale category found there. The pin and
            // the category name use attachments 0 and 1, so the prefab needs at least two
            // attachments.
            EnemiesDB.EnemyCategory whaleType = gameDB.Modifiers.GetWhaleTypeInModifier(modifier.ID);
            Singleton<ModifierGUISingleton>.Instance.GetIcons(modifier.Type, whaleType, out comp.UnselectedSprite, out comp.SelectedSprite);
            EnemyCategoryDB whaleCat = gameStaticDB.Enemies.GetCategory(whaleType);
            Sprite pinSprite = modifier.Type == ModifierInfo.ModifierType.WhaleFeedingArea ?
                Singleton<ModifierGUISingleton>.Instance.WhaleFeedingAreaPin :
                Singleton<ModifierGUISingleton>.Instance.WhaleMatingAreaPin;
            Vector3 pinOffset = new Vector3(Singleton<ModifierGUISingleton>.Instance.WhaleAreaPinAttachmentOffset.x,
                Singleton<ModifierGUISingleton>.Instance.WhaleAreaPinAttachmentOffset.y, 0);
            comp.Attachments[0].ShowSprite(pinSprite, pinOffset);
            Vector3 textOffset = new Vector3(Singleton<ModifierGUISingleton>.Instance.WhaleAreaTextOffset.x,
                Singleton<ModifierGUISingleton>.Instance.WhaleAreaTextOffset.y, 0);
            comp.Attachments[1].ShowText(whaleCat.Name, textOffset);

            // The whale area icon is mirrored so it faces the paired opposite area, if it has one.
            int otherModifier = gameDB.Modifiers.GetWhaleModifierOfOppositeArea(modifier.ID);
            Modifier otherMod = gameDB.Modifiers.GetModifierFromID(otherModifier);
            // For example, this area at x=5 with its pair at x=2 gives scale (-1,1,1), while a
            // pair at x=8 or no pair gives (1,1,1).
            if(otherMod != null && modifier.Position.x > otherMod.Position.x) {
                comp.MainImageObject.transform.localScale = new Vector3(-1, 1, 1);
            } else {
                comp.MainImageObject.transform.localScale = new Vector3(1, 1, 1);
            }

            // The alpha shows whether the area is active today; CheckMigrationRouteActivePieces
            // refreshes it on each day change.
            comp.SetAlpha(Singleton<DBUtils>.Instance.IsWhalingAreaActive(modifier.ID) ?
                    Singleton<ModifierGUISingleton>.Instance.WhaleAreaActiveAlpha :
                    Singleton<ModifierGUISingleton>.Instance.WhaleAreaInactiveAlpha);
            mainRend.sortingOrder = IconBaseZOrder + Singleton<ModifierGUISingleton>.Instance.WhaleAreaZOrder;
            // Attachments are drawn one order above the icon.
            comp.Attachments.Slinq().ForEach(m => m.SetZOrder(IconBaseZOrder + Singleton<ModifierGUISingleton>.Instance.WhaleAreaZOrder + 1));
        } else if(modifier.Type == ModifierInfo.ModifierType.WhaleMigrationRoute) {
            // Route geometry comes from this modifier's route entry and the GUI piece of matching
            // size. The icons start inactive until CheckMigrationRouteActivePieces runs.
            WhaleRouteInfo curRoute = gameDB.Modifiers.WhaleRoutes.Slinq().First(r => r.IDModifier == modifier.ID);
            WhaleRoutePiece element = Singleton<ModifierGUISingleton>.Instance.WhaleRouteElements.Slinq().First(e => e.Size == curRoute.Size);
            comp.UnselectedSprite = element.InactiveUnselectedIcon;
            comp.SelectedSprite = element.InactiveSelectedIcon;
            Vector3 angle = new Vector3(0, 0, curRoute.ZRotation);
            // The whole object takes the route angle and the collider comes from the piece. This
            // is why grid adaptation and the generic resize below are both turned off.
            modifierObj.transform.localEulerAngles = angle;
            BoxCollider2D boxCollider = modifierObj.GetComponent<BoxCollider2D>();
            boxCollider.size = element.ColliderSize;
            boxCollider.offset = element.ColliderCenter;
            UpdateColliderSize = false;
            comp.AdaptToGrid = false;
            // Counter-rotates the pin so that the route rotation is cancelled for it.
            comp.Attachments[0].SetRotation(-curRoute.ZRotation);
            mainRend.sortingOrder = IconBaseZOrder + Singleton<ModifierGUISingleton>.Instance.WhaleRouteZOrder;
            comp.Attachments.Slinq().ForEach(m => m.SetZOrder(IconBaseZOrder + Singleton<ModifierGUISingleton>.Instance.WhaleRouteZOrder + 1));
        } else {
            Singleton<ModifierGUISingleton>.Instance.GetIcons(modifier.Type, out comp.UnselectedSprite, out comp.SelectedSprite);
            // Other types take their base icon order from their GUI entry.
            mainRend.sortingOrder = IconBaseZOrder + guiElems.BaseZOrderIcon;
        }

        if (UpdateColliderSize) {
            BoxCollider2D boxCollider = modifierObj.GetComponent<BoxCollider2D>();
            Vector2 actualSize = GraphData.Grid.GetCellSize();
            // The collider is BaseSize cells across minus a tenth of a cell. For example, 1x1
            // cells with a BaseSize of 3 give 2.9x2.9.
            actualSize *= class_spec.BaseSize - 0.1f;
            boxCollider.size = actualSize;
        }

        // Classes without LeastVisibleLevel ignore fog: the component is removed and the modifier
        // is marked fog-visible. Otherwise the parameter's integer becomes the least visible fog
        // level.
        ModifierParam LeastVisibleLevelParameter = class_spec.Parameters.Slinq().FirstOrDefault(p => p.Type == ModifierParamSpec.ModifierParamType.LeastVisibleLevel);
        FogOfWarComponent fogComp = modifierObj.GetComponent<FogOfWarComponent>();
        if (LeastVisibleLevelParameter == null) {
            Destroy(fogComp);
            modifier.FogOfWarVisible = true;
        } else {
            fogComp.LeastVisibleLevel = (FogOfWarManager.FogOfWarLevel)(int)LeastVisibleLevelParameter.Parameters[0];
        }

        modifierObj.SetActive(true);
        // Modifiers without tooltip text lose the tooltip component; the others get their text
        // now.
        if (!tooltipManager.HasTooltip(modifier)) {
            ModifierTooltipComponent tooltipComp = modifierObj.GetComponent<ModifierTooltipComponent>();
            Destroy(tooltipComp);
        } else {
            UpdateTooltip(modifier);
        }

        // Renderers start off for hidden or fogged modifiers, and FixedUpdate recomputes them on
        // each physics step.
        if (!modifier.Visible || !modifier.FogOfWarVisible) {
            mainRend.enabled = false;
            areaRends.Slinq().ForEach(a => a.enabled = false);
        }

        return modifierObj;
    }

    /// <summary>
    /// Returns false when no active object carries the ID; otherwise it returns the factory's
    /// result.
    /// </summary>
    public bool DestroyModifierObject(int ID) {
        GameObject curObj = GetGameObjectFromModifier(ID);
        if (curObj == null) return false;
        return ModifierFactory.DestroyObject(curObj);
    }

    /// <summary>
    /// Finds the object by ID among the active children; objects whose tooltip component was
    /// removed are skipped.
    /// </summary>
    void UpdateTooltip(Modifier mod) {
        GameObject curObj = GetGameObjectFromModifier(mod.ID);
        ModifierTooltipComponent tooltip = curObj.GetComponent<ModifierTooltipComponent>();
        if (tooltip == null) return;
        tooltip.TooltipText = tooltipManager.GetTooltip(mod);
    }

    Modifier GetModifierFromObject(GameObject obj) {
        NavigationModifierComponent comp = obj.GetComponent<NavigationModifierComponent>();
        // The component's ModifierID is the only link from a scene object to its data.
        return gameDB.Modifiers.GetModifierFromID(comp.ModifierID);
    }

    /// <summary>
    /// Linear scan of ModifiersParent's children that skips inactive ones. It returns the first
    /// match, or null.
    /// </summary>
    public GameObject GetGameObjectFromModifier(int ID) {
        for (int i = 0; i < ModifiersParent.transform.childCount; i++) {
            GameObject curObj = ModifiersParent.transform.GetChild(i).gameObject;
            if (!curObj.activeInHierarchy) continue;
            NavigationModifierComponent comp = curObj.GetComponent<NavigationModifierComponent>();
            if (comp.ModifierID == ID) return curObj;
        }
        return null;
    }

    /// <summary>
    /// Creates an object for each saved modifier and rebuilds weatherModifiers from scratch, taking
    /// weather coverage from the cell under each new object. It then applies the whale and tooltip
    /// state that would otherwise wait for the next day change.
    /// </summary>
    void SetupStartingModifiers() {
        weatherModifiers = new List<WeatherModifier>();
        foreach (Modifier mod in gameDB.Modifiers.Modifiers) {
            // Create the new object.
            GameObject newObj = CreateModifierObject(mod);
            newObj.transform.parent = ModifiersParent.transform;

            ModifierInfo spec = gameStaticDB.Modifiers.GetModifierSpec(mod.Type);
            if (spec.Class == ModifierClass.ModifierClassType.WeatherCondition) {
                ModifierClass class_spec = gameStaticDB.Modifiers.GetClassSpec(spec.Class);
                WeatherModifier curMod = new WeatherModifier();
                curMod.Modifier = mod;
                MapTileDB modTile = GraphData.Grid.GetCellFromPosition(newObj.transform.position.x,
                    newObj.transform.position.y, false).ToMapTileDB();
                // Uses the same 1.5 x BaseSize radius as the other weather paths, so coverage
                // matches however a storm was made.
                float maxDistTilesTaken = class_spec.BaseSize * 1.5f;
                curMod.TilesTaken = AllMapCells.Slinq().Where(t => modTile.IsLessDistantThan(t, maxDistTilesTaken)).ToList();
                weatherModifiers.Add(curMod);
            }
        }
        CheckMigrationRouteActivePieces();
        CheckWhalingAreaVisibility();
        UpdateTooltips();
    }

    /// <summary>
    /// Daily removal of dynamic weather. Each one rolls its DailyDisappearingChance, and a survivor
    /// is also removed when none of its covered tiles passes the distance test against the ship.
    /// </summary>
    void CheckDestruction() {
        for (int i = 0; i < gameDB.Modifiers.Modifiers.Count; i++) {
            Modifier mod = gameDB.Modifiers.Modifiers[i];
            ModifierInfo spec = gameStaticDB.Modifiers.GetModifierSpec(mod.Type);
            ModifierClass class_spec = gameStaticDB.Modifiers.GetClassSpec(spec.Class);
            if (class_spec.Class == ModifierClass.ModifierClassType.WeatherCondition &&
                class_spec.IsDynamic) {
                ModifierParam param = class_spec.GetParameter(ModifierParamSpec.ModifierParamType.DailyDisappearingChance);
                if (param != null) {
                    int disappearChance = (int)param.Parameters[0];
                    // For example, a chance of 15 removes the storm on rolls 0 to 14, about 15% a
                    // day.
                    int randomValue = UnityEngine.Random.Range(0, 100);
                    if (randomValue < disappearChance) {
                        stats.AddModifierStat(ModifierEventStat.ModifierEventType.Disappear, gameDB.Modifiers.Modifiers[i]);
                        DestroyModifierObject(mod.ID);
                        // The slot is set to null rather than removed so the loop index keeps
                        // pointing at the right entries; the matching WeatherModifier entry is
                        // removed from weatherModifiers.
                        gameDB.Modifiers.Modifiers[i] = null;
                        weatherModifiers.RemoveAll(w => w.Modifier == mod);
                        continue;
                    }
                }

                WeatherModifier curMod = weatherModifiers.Slinq().First(w => w.Modifier == mod);
                MapTileDB shipTile = Ship.CurrentCell.ToMapTileDB();

                ModifierParam distanceParam = class_spec.GetParameter(ModifierParamSpec.ModifierParamType.MaxTileDistance);
                int maxTileDistance = (int)distanceParam.Parameters[0];
                float maxDist = maxTileDistance;
                // Kept while at least one covered tile passes IsLessDistantThan against the ship's
                // tile with MaxTileDistance.
                if (curMod.TilesTaken.Slinq().FirstOrDefault(t => shipTile.IsLessDistantThan(t, maxDist)) == null) {
                    stats.AddModifierStat(ModifierEventStat.ModifierEventType.Disappear, gameDB.Modifiers.Modifiers[i]);
                    DestroyModifierObject(mod.ID);
                    gameDB.Modifiers.Modifiers[i] = null;
                    weatherModifiers.Remove(curMod);
                }
            }
        }
        // Drops every slot nulled above in one pass.
        gameDB.Modifiers.Modifiers.RemoveAll(mod => mod == null);
    }

    /// <summary>
    /// Only pairs of weather modifiers react to each other in CheckOverlaps.
    /// </summary>
    bool MustReactOnCollision(GameObject m1, GameObject m2) {
        Modifier mod1 = GetModifierFromObject(m1);
        ModifierInfo spec1 = gameStaticDB.Modifiers.GetModifierSpec(mod1.Type);
        Modifier mod2 = GetModifierFromObject(m2);
        ModifierInfo spec2 = gameStaticDB.Modifiers.GetModifierSpec(mod2.Type);
        if(spec1.Class == spec2.Class && spec1.Class == ModifierClass.ModifierClassType.WeatherCondition) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The random 3D unit vector loses z when converted to Vector2, so the direction's length is
    /// between 0 and 1 and scales FixedUpdate's speed.
    /// </summary>
    void CalculateDirection(Modifier mod) {
        Vector2 newDir = UnityEngine.Random.onUnitSphere;
        mod.Direction = newDir;
    }

    /// <summary>
    /// Checks each pair of active, overlapping weather objects that are not yet marked. For the
    /// same type, one of the two is marked at random and the other gets a new direction. For
    /// different types that happens on a 50% roll; otherwise both are marked. Marked modifiers are
    /// then removed from the data and their objects destroyed.
    /// </summary>
    void CheckOverlaps() {
        List<NavigationModifierComponent> ModifiersToDestroy = new List<NavigationModifierComponent>();
        for (int i = 0; i < ModifiersParent.transform.childCount; i++) {
            GameObject curObj = ModifiersParent.transform.GetChild(i).gameObject;
            // j starts after i, so each pair is tested once.
            for (int j = i + 1; j < ModifiersParent.transform.childCount; j++) {
                if (i == j) continue;
                GameObject otherObj = ModifiersParent.transform.GetChild(j).gameObject;
                if (!curObj.activeInHierarchy || !otherObj.activeInHierarchy) continue;
                if (!MustReactOnCollision(curObj, otherObj)) continue;
                if(ModifiersToDestroy.Contains(curObj.GetComponent<NavigationModifierComponent>())) continue;
                if (ModifiersToDestroy.Contains(otherObj.GetComponent<NavigationModifierComponent>())) continue;
                if (Singleton<ColliderManager>.Instance.OverlapObjects(curObj, otherObj)) {
                    Modifier mod1 = GetModifierFromObject(curObj);
                    Modifier mod2 = GetModifierFromObject(otherObj);
                    bool MustRedirect = false;
                    if (mod1.Type == mod2.Type) {
                        MustRedirect = true;
                    } else {
                        // For example, different types with a roll of 30 lead to a redirect with
                        // one removed, while a roll of 70 removes both.
                        int disappearingRandomValue = UnityEngine.Random.Range(0, 100);
                        if (disappearingRandomValue < 50) {
                            MustRedirect = true;
                        } else {
                            ModifiersToDestroy.Add(curObj.GetComponent<NavigationModifierComponent>());
                            ModifiersToDestroy.Add(otherObj.GetComponent<NavigationModifierComponent>());
                        }
                    }
                    if (MustRedirect) {
                        int directionRandomValue = UnityEngine.Random.Range(0, 100);
                        if (directionRandomValue < 50) {
                            ModifiersToDestroy.Add(curObj.GetComponent<NavigationModifierComponent>());
                            CalculateDirection(mod2);
                        } else {
                            ModifiersToDestroy.Add(otherObj.GetComponent<NavigationModifierComponent>());
                            CalculateDirection(mod1);
                        }
                    }
                    continue;
                }
            }
        }

        // Database slots whose IDs are marked are nulled, the objects are destroyed, and the list
        // is then compacted.
        for (int i = 0; i < gameDB.Modifiers.Modifiers.Count; i++) {
            Modifier mod = gameDB.Modifiers.Modifiers[i];
            for (int j = 0; j < ModifiersToDestroy.Count; j++) {
                if (mod.ID == ModifiersToDestroy[j].ModifierID) {
                    stats.AddModifierStat(ModifierEventStat.ModifierEventType.Disappear, gameDB.Modifiers.Modifiers[i]);
                    gameDB.Modifiers.Modifiers[i] = null;
                    break;
                }
            }
        }

        foreach(NavigationModifierComponent c in ModifiersToDestroy) {
            ModifierFactory.DestroyObject(c.gameObject);
        }

        gameDB.Modifiers.Modifiers.RemoveAll(mod => mod == null);
    }

    /// <summary>
    /// Counts database modifiers whose type belongs to the given class; an empty list gives 0.
    /// </summary>
    public int GetModifiersCount(ModifierClass.ModifierClassType Class) {
        int count = 0;
        foreach (Modifier mod in gameDB.Modifiers.Modifiers) {
            ModifierInfo spec = gameStaticDB.Modifiers.GetModifierSpec(mod.Type);
            if (spec.Class == Class) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Tries up to 1000 random centres for a box BaseSize cells wide. Types destroyed on land, and
    /// shipwrecks, reject boxes that touch the obstacle layer. Every type rejects boxes touching
    /// another modifier of the same class. If all tries fail, it logs an error and returns the
    /// origin.
    /// </summary>
    Vector2 GetRandomPositionForModifier(ModifierInfo.ModifierType Type) {
        ModifierInfo spec = gameStaticDB.Modifiers.GetModifierSpec(Type);
        ModifierClass class_spec = gameStaticDB.Modifiers.GetClassSpec(spec.Class);
        ModifierEffect effect = spec.GetEffect(ModifierEffectSpec.EffectType.DestroyOnLand);
        bool MustBeOnExpandedGrid = false;
        // && binds tighter than ||, so this reads as (an effect is present and its first parameter
        // is true) or the class is Shipwrecks.
        if (effect != null && (bool)effect.Parameters[0] || class_spec.Class == ModifierClass.ModifierClassType.Shipwrecks) {
            MustBeOnExpandedGrid = true;
        }
        Rect bounds = GraphData.Grid.Bounds;
        Vector2 cellDim = GraphData.Grid.GetCellSize();
        cellDim *= class_spec.BaseSize;
        for (int i = 0; i < 1000; i++) {
            // Samples within half the bounds size around the world origin, not around
            // bounds.center.
            float X = UnityEngine.Random.Range(-bounds.size.x * 0.5f, bounds.size.x * 0.5f);
            float Y = UnityEngine.Random.Range(-bounds.size.y * 0.5f, bounds.size.y * 0.5f);
            // For example, a BaseSize of 2 with 1x1 cells gives corners (X-1, Y+1) and (X+1, Y-1).
            Vector2 topLeftCorner = new Vector2(X - cellDim.x * 0.5f, Y + cellDim.y * 0.5f);
            Vector2 bottomRightCorner = new Vector2(X + cellDim.x * 0.5f, Y - cellDim.y * 0.5f);
            if (MustBeOnExpandedGrid) {
                Collider2D[] hitColiders = Physics2D.OverlapAreaAll(
                    topLeftCorner, bottomRightCorner, GraphData.ObstacleLayer);
                if (hitColiders.Length > 0) continue;
            }
            Collider2D[] colliders = Physics2D.OverlapAreaAll(topLeftCorner, bottomRightCorner, ModifierLayer);
            bool valid = true;
            foreach (Collider2D col in colliders) {
                Modifier curMod = GetModifierFromObject(col.gameObject);
                ModifierInfo curSpec = gameStaticDB.Modifiers.GetModifierSpec(curMod.Type);
                if (curSpec.Class == spec.Class) {
                    valid = false;
                    break;
                }
            }
            if (valid) {
                return new Vector2(X, Y);
            }
        }
        Debug.LogError("Unable to find a random position for a new modifier!");
        return Vector2.zero;
    }

    /// <summary>
    /// Collects every tile covered by existing weather, then picks at random among sea tiles that
    /// are not covered and are within maxTileDistance of the ship. If none is left, it picks any
    /// sea tile. CheckWeatherModifiersMT also calls this from its worker thread.
    /// </summary>
    public MapTileDB GetAvailableMapTileForWeatherCondition(MapTileDB shipTile, float maxTileDistance) {
        List<MapTileDB> nonAvailableTiles = new List<MapTileDB>();
        weatherModifiers.Slinq().ForEach(m => nonAvailableTiles.AddRange(m.TilesTaken));
        List<MapTileDB> availableTiles = AllMapCells.Slinq().Where(t =>
            !nonAvailableTiles.Contains(t) && shipTile.IsLessDistantThan(t, maxTileDistance)).ToList();
        if (availableTiles.Count > 0) {
            return Utils.GetSysRandomListElement(availableTiles);
        } else {
            return Utils.GetSysRandomListElement(AllMapCells);
        }
    }

    void CheckForNewWeatherCondition() {
        ModifierClass class_spec = gameStaticDB.Modifiers.GetClassSpec(ModifierClass.ModifierClassType.WeatherCondition);
        ModifierParam param = class_spec.GetParameter(ModifierParamSpec.ModifierParamType.DailyAppearanceBaseChance);
        ModifierParam bonusParam = class_spec.GetParameter(ModifierParamSpec.ModifierParamType.AppearanceChanceBonusPerModifier);
        if (param != null) {
            // The same chance formula as the threaded job, e.g. a base of 10, a bonus of 5 and 2
            // storms give 20%.
            int appearancePerc = (int)param.Parameters[0] + GetModifiersCount(class_spec.Class) * (int)bonusParam.Parameters[0];
            int randomValue = UnityEngine.Random.Range(0, 100);
            if (randomValue < appearancePerc) {
                List<Modifier> ModifiersList = gameDB.Modifiers.Modifiers;
                Modifier newMod = new Modifier();
                newMod.ID = Utils.GetFirstAvailableInt(ModifiersList.Slinq().Select(m => m.ID).ToList().ToArray());
                newMod.Type = gameStaticDB.Modifiers.GetRandomModifierType(class_spec.Class).Type;
                ModifierParam distanceParam = class_spec.GetParameter(ModifierParamSpec.ModifierParamType.MaxTileDistance);
                int maxTileDistance = (int)distanceParam.Parameters[0];
                MapTileDB tilePos = GetAvailableMapTileForWeatherCondition(Ship.CurrentCell.ToMapTileDB(), maxTileDistance);
                newMod.Position = GraphData.Grid.GetCellCenter(GraphData.Grid.GetCellFromMapTile(tilePos));
                newMod.Direction = Vector2.zero;
                newMod.Visible = true;
                newMod.FogOfWarVisible = false;
                newMod.FogOfWarSpotted = false;

                GameObject newObj = CreateModifierObject(newMod);
                newObj.transform.parent = ModifiersParent.transform;

                ModifiersList.Add(newMod);
                WeatherModifier curMod = new WeatherModifier();
                curMod.Modifier = newMod;
                float maxDistTilesTaken = class_spec.BaseSize * 1.5f;
                curMod.TilesTaken = AllMapCells.Slinq().Where(t => tilePos.IsLessDistantThan(t, maxDistTilesTaken)).ToList();
                weatherModifiers.Add(curMod);

                stats.AddModifierStat(ModifierEventStat.ModifierEventType.Spawn, newMod);
            }
        }
    }

    /// <summary>
    /// Coroutine that aborts a job still running from earlier, then starts a new one with
    /// weatherModifiers and the ship's tile and waits for it. It then adopts the job's list and, if
    /// a modifier was made, adds it to the database and builds its object under Lock.
    /// </summary>
    IEnumerator CheckForNewWeatherConditionMT() {
        if (lastCheckNewModsTask != null && !lastCheckNewModsTask.IsDone) {
            Debug.LogError("FATAL ERROR: Unable to complete weather modifier check");
            lastCheckNewModsTask.AbortJob();
        }
        lastCheckNewModsTask = new CheckWeatherModifiersMT();
        if (!lastCheckNewModsTask.CheckForNewWeatherModifiers(this, weatherModifiers, stats, Ship.CurrentCell.ToMapTileDB())) {
            Debug.LogError("FATAL ERROR: Unable to start weather modifier check");
            yield break;
        }
        yield return lastCheckNewModsTask.WaitFor();
        // The job's copy holds the new coverage entry whenever a modifier was spawned.
        weatherModifiers = lastCheckNewModsTask.WeatherModifiers.Slinq().ToList();
        if (lastCheckNewModsTask.NewModifier != null) {
            lock (Lock) {
                gameDB.Modifiers.Modifiers.Add(lastCheckNewModsTask.NewModifier);
                GameObject newObj = CreateModifierObject(lastCheckNewModsTask.NewModifier);
                newObj.transform.parent = ModifiersParent.transform;
            }
        }
    }

    /// <summary>
    /// Runs only on the first day of a month. The chance is the monthly parameter minus the number
    /// of existing shipwrecks, e.g. 30 with 2 wrecks gives 28%.
    /// </summary>
    void CheckForNewShipwreck() {
        if (gameDB.CurrentTime.Day != 1) return;
        ModifierClass class_spec = gameStaticDB.Modifiers.GetClassSpec(ModifierClass.ModifierClassType.Piracy);
        ModifierParam param = class_spec.GetParameter(ModifierParamSpec.ModifierParamType.MonthlyAppearanceChance);
        if (param != null) {
            int appearancePerc = (int)param.Parameters[0] - GetModifiersCount(ModifierClass.ModifierClassType.Shipwrecks);
            int randomValue = UnityEngine.Random.Range(0, 100);
            if (randomValue < appearancePerc) {
                List<Modifier> ModifiersList = gameDB.Modifiers.Modifiers;
                Modifier newMod = new Modifier();
                // The new ID is the last list entry's ID plus one.
                newMod.ID = ModifiersList[ModifiersList.Count - 1].ID + 1;
                newMod.Type = ModifierInfo.ModifierType.Shipwreck;
                newMod.Position = GetRandomPositionForModifier(newMod.Type);
                newMod.Direction = Vector2.zero;
                // New wrecks start hidden.
                newMod.Visible = false;
                newMod.FogOfWarVisible = false;
                newMod.FogOfWarSpotted = false;

                GameObject newObj = CreateModifierObject(newMod);
                newObj.transform.parent = ModifiersParent.transform;

                ModifiersList.Add(newMod);
            }
        }
    }

    /// <summary>
    /// Only WeatherCondition has a spawn path here, started as one coroutine for each class spec of
    /// that type.
    /// </summary>
    void CheckForNewModifiers() {
        foreach(ModifierClass spec in gameStaticDB.Modifiers.ClassesSpec) {
            switch (spec.Class) {
                case ModifierClass.ModifierClassType.WeatherCondition: {
                        StartCoroutine(CheckForNewWeatherConditionMT());
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Entry point for other systems. DBUtils creates the database entry, then the object is built
    /// and parented, and weather also gets a coverage entry.
    /// </summary>
    public Modifier CreateModifier(GridCell modCell, ModifierInfo.ModifierType modType) {
        Modifier ret = Singleton<DBUtils>.Instance.CreateModifierDB(modCell, modType);
        GameObject obj = CreateModifierObject(ret);
        obj.transform.parent = ModifiersParent.transform;
        ModifierClass class_spec = gameStaticDB.Modifiers.GetClassSpec(gameStaticDB.Modifiers.GetModifierSpec(modType).Class);
        if (class_spec.Class == ModifierClass.ModifierClassType.WeatherCondition) {
            // Weather is tracked in weatherModifiers as the map's own storms are (SetupStartingModifiers).
            WeatherModifier curMod = new WeatherModifier();
            curMod.Modifier = ret;
            MapTileDB modTile = modCell.ToMapTileDB();
            curMod.TilesTaken = AllMapCells.Slinq().Where(t => modTile.IsLessDistantThan(t, class_spec.BaseSize * 1.5f)).ToList();
            weatherModifiers.Add(curMod);
        }
        return ret;
    }

    /// <summary>
    /// Returns the first entry of the given type, or null.
    /// </summary>
    ModifierOnShip GetCurrentModifierOnShip(ModifierInfo.ModifierType modType) {
        foreach(ModifierOnShip mod in ModifiersOnShip) {
            if(mod.Type == modType) {
                return mod;
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds ModifiersOnShip from what the ship overlaps now. A newly entered type gets today's
    /// stamp, a type still present keeps its old start and a type no longer present is dropped. For
    /// example, a storm entered on day 3 and still present on day 5 keeps day 3.
    /// </summary>
    void UpdateDailyModifiers() {
        List<Modifier> CurrentModifiers = GetModifiersOnShip();
        List<ModifierOnShip> NewModifiers = new List<ModifierOnShip>();
        foreach(Modifier mod in CurrentModifiers) {
            ModifierOnShip archMod = GetCurrentModifierOnShip(mod.Type);
            if(archMod == null) {
                archMod = new ModifierOnShip(mod.Type, new TimeStamp(gameDB.CurrentTime), mod.ID);
                NewModifiers.Add(archMod);
            }
        }
        foreach(ModifierOnShip mod in ModifiersOnShip) {
            bool Expired = true;
            foreach(Modifier newMod in CurrentModifiers) {
                if(newMod.Type == mod.Type) {
                    Expired = false;
                }
            }
            if (!Expired) {
                NewModifiers.Add(mod);
            }
        }
        ModifiersOnShip = NewModifiers;
    }

    /// <summary>
    /// After a normal combat tied to a modifier, that modifier becomes fog-visible and spotted. It
    /// is shown unless it is a pirate area, which is hidden.
    /// </summary>
    void CheckVisibilityChangeOnLastCombat() {
        CombatItem LastCombat = gameDB.CombatHistory.GetLastCombat();
        if (LastCombat != null && LastCombat.Type == CombatItem.CombatType.Normal &&
            LastCombat.IDModifier != -1) {
            Modifier mod = gameDB.Modifiers.Modifiers.Slinq().Where(m => m.ID == LastCombat.IDModifier).FirstOrDefault();
            if (mod != null) {
                mod.Visible = (mod.Type == ModifierInfo.ModifierType.Pirates ? false : true);
                mod.FogOfWarVisible = true;
                mod.FogOfWarSpotted = true;
            }
        }
    }
    /// <summary>
    /// Refreshes whale visuals from DBUtils' state. Active route pieces get active icons and a pin
    /// offset along the piece's local x, positive when heading to the feeding area and negative
    /// otherwise. Inactive pieces revert and hide the pin. Feeding and mating areas get the active
    /// or inactive alpha.
    /// </summary>
    void CheckMigrationRouteActivePieces() {
        bool GoingTowardsFeedingArea = Singleton<DBUtils>.Instance.IsMigrationGoingTowardsFeedingArea();
        foreach (Modifier mod in gameDB.Modifiers.Modifiers) {
            if(mod.Type == ModifierInfo.ModifierType.WhaleMigrationRoute) {
                bool IsActive = Singleton<DBUtils>.Instance.IsMigrationModifierActive(mod.ID);
                GameObject modObj = GetGameObjectFromModifier(mod.ID);
                NavigationModifierComponent comp = modObj.GetComponent<NavigationModifierComponent>();
                WhaleRouteInfo curRoute = gameDB.Modifiers.WhaleRoutes.Slinq().First(r => r.IDModifier == mod.ID);
                WhaleRoutePiece element = Singleton<ModifierGUISingleton>.Instance.WhaleRouteElements.Slinq().First(e => e.Size == curRoute.Size);
                if (IsActive) {
                    comp.UnselectedSprite = element.ActiveUnselectedIcon;
                    comp.SelectedSprite = element.ActiveSelectedIcon;
                    Sprite pin = Singleton<ModifierGUISingleton>.Instance.WhaleMigrationRoutePin;
                    Vector3 pinOffset;
                    if(GoingTowardsFeedingArea) {
                        pinOffset = new Vector3(element.AttachmentOffset, 0, 0);
                    } else {
                        pinOffset = new Vector3(-element.AttachmentOffset, 0, 0);
                    }
                    comp.Attachments[0].ShowSprite(pin, pinOffset);
                } else {
                    comp.UnselectedSprite = element.InactiveUnselectedIcon;
                    comp.SelectedSprite = element.InactiveSelectedIcon;
                    comp.Attachments[0].HideAttachment();
                }
            } else if(mod.Type == ModifierInfo.ModifierType.WhaleFeedingArea ||
                mod.Type == ModifierInfo.ModifierType.WhaleMatingArea) {
                bool IsActive = Singleton<DBUtils>.Instance.IsWhalingAreaActive(mod.ID);
                GameObject modObj = GetGameObjectFromModifier(mod.ID);
                NavigationModifierComponent comp = modObj.GetComponent<NavigationModifierComponent>();
                comp.SetAlpha(IsActive ? Singleton<ModifierGUISingleton>.Instance.WhaleAreaActiveAlpha :
                    Singleton<ModifierGUISingleton>.Instance.WhaleAreaInactiveAlpha);
            }
        }
    }

    /// <summary>
    /// If any crew member in the crow's nest holds the KnightDiary object, active whaling areas
    /// under the ship become visible. This method never hides them.
    /// </summary>
    void CheckWhalingAreaVisibility() {
        List<int> crewMembers = Singleton<DBUtils>.Instance.GetMembersInComparment(ShipsDB.ShipCompartmentType.CrowsNest);
        if (crewMembers.Slinq().Count(m => Singleton<DBUtils>.Instance.GetMemberHasObject(ObjectsDB.ObjectType.KnightDiary, m)) > 0) {
            List<Modifier> whalingAreas = GetModifiersOnShip().Slinq().Where(m => Singleton<DBUtils>.Instance.IsWhalingAreaActive(m.ID)).ToList();
            whalingAreas.ForEach(a => a.Visible = true);
        }
    }

    /// <summary>
    /// Pirate areas under the ship follow their non-special pirate: they are hidden when it is
    /// captured or missing, shown when it is hunting and left as they are for any other status.
    /// </summary>
    void CheckPirateAreasVisibility() {
        List<Modifier> pirateAreas = GetModifiersOnShip().Slinq().Where(m => m.Type == ModifierInfo.ModifierType.Pirates).ToList();
        foreach (Modifier curArea in pirateAreas) {
            ActivePirate area = gameDB.Pirates.Pirates.Slinq().FirstOrDefault(p => 
                !p.Special && p.IDRef == curArea.ID);
            if(area != null) {
                if(area.Status == PiratesDB.PirateStatus.Captured) {
                    curArea.Visible = false;
                } else if(area.Status == PiratesDB.PirateStatus.Hunting) {
                    curArea.Visible = true;
                }
            } else {
                curArea.Visible = false;
            }
        }
    }

    void UpdateTooltips() {
        foreach(Modifier mod in gameDB.Modifiers.Modifiers) {
            UpdateTooltip(mod);
        }
    }

    // EVENT HANDLER //
    void OnDateChanged() {
        // Order matters. The ship's daily list is rebuilt first, and destruction runs before the
        // spawn check so removed storms leave weatherModifiers before the coroutine hands the job
        // its copy. Whale and tooltip refresh come last.
        UpdateDailyModifiers();
        CheckDestruction();
        CheckForNewModifiers();
        CheckMigrationRouteActivePieces();
        CheckWhalingAreaVisibility();
        UpdateTooltips();
    }

    void OnCombatFinished() {
        // Only combat affects visibility here; the daily checks run separately.
        CheckVisibilityChangeOnLastCombat();
    }
    // END EVENT HANDLER //

    public int GetDaysOnModifier(ModifierInfo.ModifierType modType) {
        foreach (ModifierOnShip mod in ModifiersOnShip) {
            if (mod.Type == modType) {
                TimeSpan diff = gameDB.CurrentTime.GetDateTime().Subtract(mod.StartTime.GetDateTime());
                return diff.Days;
            }
        }
        return 0;
    }

    public float GetSpeedModifier() {
        // With no current cell the ship has no speed change.
        if (Ship.CurrentCell == null) return 0.0f;
        return GetSpeedModifier(Ship.CurrentCell);
    }

    /// <summary>
    /// Sums the NavigationSpeedChangePerc of every modifier collider at the cell centre as a
    /// fraction. For example, -20 and +5 give -0.15.
    /// </summary>
    public float GetSpeedModifier(GridCell cell) {
        Collider2D[] colliders = Physics2D.OverlapPointAll(GraphData.Grid.GetCellCenter(cell), ModifierLayer);
        float ret = 0.0f;
        foreach (Collider2D col in colliders) {
            Modifier mod = GetModifierFromObject(col.gameObject);
            ModifierInfo spec = gameStaticDB.Modifiers.GetModifierSpec(mod.Type);
            ModifierEffect effect = spec.GetEffect(ModifierEffectSpec.EffectType.NavigationSpeedChangePerc);
            if (effect != null) {
                int percentage = (int)effect.Parameters[0];
                ret += percentage * 0.01f;
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns the first modifier of that type at the ship's cell centre, or null.
    /// </summary>
    public Modifier GetModifierOnShip(ModifierInfo.ModifierType modType) {
        if (Ship.CurrentCell == null) return null;
        Collider2D[] colliders = Physics2D.OverlapPointAll(GraphData.Grid.GetCellCenter(Ship.CurrentCell), ModifierLayer);
        foreach (Collider2D col in colliders) {
            Modifier mod = GetModifierFromObject(col.gameObject);
            if (mod != null && mod.Type == modType) {
                return mod;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns every modifier whose collider covers the ship's cell centre, or an empty list when
    /// the ship has no cell.
    /// </summary>
    public List<Modifier> GetModifiersOnShip() {
        List<Modifier> ret = new List<Modifier>();
        if (Ship.CurrentCell == null) return ret;
        Collider2D[] colliders = Physics2D.OverlapPointAll(GraphData.Grid.GetCellCenter(Ship.CurrentCell), ModifierLayer);
        foreach (Collider2D col in colliders) {
            Modifier mod = GetModifierFromObject(col.gameObject);
            if (mod != null) {
                ret.Add(mod);
            }
        }
        return ret;
    }

    public List<Modifier> GetModifiersOnMouse() {
        List<Modifier> ret = new List<Modifier>();
        // Same as above, but tested at the mouse's world point.
        Collider2D[] colliders = Physics2D.OverlapPointAll(Camera.main.MouseToWorldPoint(), ModifierLayer);
        foreach(Collider2D col in colliders) {
            Modifier mod = GetModifierFromObject(col.gameObject);
            if (mod != null) {
                ret.Add(mod);
            }
        }
        return ret;
    }

    public List<ModifierOnShip> GetDayModifiersOnShip() {
        // Returns the live field, not a copy. It is replaced each day rather than edited, so a
        // held reference keeps that day's entries.
        return ModifiersOnShip;
    }

    public ModifierOnShip GetDayModifierOnShip(ModifierInfo.ModifierType modType) {
        return ModifiersOnShip.Slinq().FirstOrDefault(m => m.Type == modType);
    }

    /// <summary>
    /// On each physics step, moving types get a velocity of Direction times MovementSpeed converted
    /// from knots, or zero while the simulation is not running. Icons show when the modifier is
    /// visible, fog-visible and not filtered out, or when debug shows all. Areas show with the icon
    /// only at Sailing fog level, or, without fog, while the ship is inside. A shown icon uses its
    /// selected sprite while the ship or mouse is on it.
    /// </summary>
    void FixedUpdate() {
        // This local list hides the field of the same name and holds what the ship overlaps right
        // now.
        List<Modifier> ModifiersOnShip = GetModifiersOnShip();
        List<Modifier> ModifiersOnMouse = GetModifiersOnMouse();

        for (int i = 0; i < ModifiersParent.transform.childCount; i++) {
            GameObject curObj = ModifiersParent.transform.GetChild(i).gameObject;
            if (!curObj.activeInHierarchy) continue;
            Modifier curMod = GetModifierFromObject(curObj);
            ModifierInfo spec = gameStaticDB.Modifiers.GetModifierSpec(curMod.Type);
            ModifierEffect speedParam = spec.GetEffect(ModifierEffectSpec.EffectType.MovementSpeed);
            if(speedParam != null) {
                if (simEventManager.IsRunning()) {
                    curObj.GetComponent<Rigidbody2D>().velocity = curMod.Direction * gameStaticDB.KnotsToUnitsPerSec((float)speedParam.Parameters[0]);
                } else {
                    curObj.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                }
            }
            NavigationModifierComponent comp = curObj.GetComponent<NavigationModifierComponent>();

            SpriteRenderer rend = comp.MainImageObject.GetComponent<SpriteRenderer>();
            List<Renderer> areaRends = comp.AreaObjects.Slinq().Select(a => a.GetComponent<Renderer>()).ToList();

            bool highlight = true;
            if (ModifierInfo.IsWhalingArea(curMod.Type)) {
                highlight = gameDB.GUIConfig.WhalesFilterActive;
            }

            rend.enabled = (curMod.Visible &&
                curMod.FogOfWarVisible &&
                highlight) || 
                gameStaticDB.Debug.ShowAllModifiers;

            FogOfWarComponent fowComp = curObj.GetComponent<FogOfWarComponent>();
            if (fowComp != null) {
                areaRends.Slinq().ForEach(r => r.enabled = rend.enabled && (fowComp.Visibility == FogOfWarManager.FogOfWarLevel.Sailing));
            } else {
                areaRends.Slinq().ForEach(r => r.enabled = rend.enabled && ModifiersOnShip.Contains(curMod));
            }

            if (rend.enabled) {
                bool isActive = ModifiersOnShip.Contains(curMod) || ModifiersOnMouse.Contains(curMod);
                rend.sprite = isActive ? comp.SelectedSprite : comp.UnselectedSprite;
            }
        }
    }

    /// <summary>
    /// Copies each active object's local position back to its modifier so movement persists in the
    /// data; CreateModifierObject uses it again as localPosition.
    /// </summary>
    void LateUpdate() {
        for (int i = 0; i < ModifiersParent.transform.childCount; i++) {
            GameObject curObj = ModifiersParent.transform.GetChild(i).gameObject;
            if (!curObj.activeInHierarchy) continue;
            Modifier curMod = GetModifierFromObject(curObj);
            if (curMod != null) {
                curMod.Position = curObj.transform.localPosition;
            }
        }
    }
}
