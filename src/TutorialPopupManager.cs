/*
 * Runs a paged tutorial popup in which each page is one entry in Items, identified by its popup
 * type and page index. OnLevelLoaded finds the GUI and simulation managers, marks no popup as
 * active, and gives every page an open and a close callback. Each callback is looked up by a name
 * built as Type_Index_OnOpen or Type_Index_OnClose, matching the private methods in the lower
 * region. ShowPopup pauses the simulation, runs the first page's open callback and shows the GUI;
 * OnNext and OnPrev close the current page and open its neighbour; OnClose closes the page and
 * hides the GUI. CurrentPopupIndex of -1 is the shared "nothing shown" state, and most callbacks
 * only switch highlight ("blink") objects on and off.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;

public class TutorialPopupManager : MonoBehaviour
{
    /// <summary>
    /// Each member name is turned into text to build callback names, so renaming a member means
    /// renaming its matching Name_N_OnOpen and Name_N_OnClose methods as well. The explicit numbers
    /// keep each value fixed if members are reordered.
    /// </summary>
    public enum TutorialPopupType
    {
        Map = 0,
        ShipCrew = 1,
        Captain = 2,
        CaptainSkills = 3,
        Journal = 4,
        SkillBranchSelection = 5,
        CabinboyClassSelection = 6,
        CrewSkills = 7,
        Inventory = 8,
        Event = 9,
        Harbor = 10,
        NavigationReport = 11,
        Merchant = 12,
        Shipwright = 13,
        Newspaper = 14,
        Tavern = 15,
        DeploymentSea = 16,
        DeploymentDeck = 17,
        Combat = 18,
        PostCombat = 19,
        SafeDock = 20,
        BugReport = 21,
    }

    public TutorialPopupTitle[] Titles;
    /// <summary>
    /// Each page is found by the pair PopupType and PopupIndex; the First lookups below throw
    /// InvalidOperationException when no entry has that pair.
    /// </summary>
    public TutorialPopupItem[] Items;

    /// <summary>
    /// Kept out of serialization, so only OnLevelLoaded and the paging methods ever set it, never
    /// scene data.
    /// </summary>
    [NonSerialized]
    public TutorialPopupType CurrentPopup;

    /// <summary>
    /// -1 means no popup is open; otherwise it is the index of the page shown for CurrentPopup.
    /// </summary>
    [NonSerialized]
    public int CurrentPopupIndex;

    /// <summary>
    /// Found in OnLevelLoaded; ShowPopup, the paging methods and OnClose use it without a null
    /// check.
    /// </summary>
    private TutorialPopupGUIManager GuiManager;

    /// <summary>
    /// Stays null when the scene has no SimulationEventManager; ShowPopup checks for that before
    /// pausing.
    /// </summary>
    private SimulationEventManager SimManager;

    #region Called

    /// <summary>
    /// Must run before ShowPopup, because it sets the GUI manager reference, the -1 state and every
    /// page's callbacks that the other public methods call.
    /// </summary>
    void OnLevelLoaded()
    {
        GuiManager = FindObjectOfType<TutorialPopupGUIManager>();
        SimManager = FindObjectOfType<SimulationEventManager>();
        
        // Resetting on each level load means no page from an earlier scene counts as open.
        CurrentPopupIndex = -1;
        
        foreach (var item in Items)
        {
            // The enum member turns into its name during concatenation, so an item of type Map
            // with index 3 gets "Map_3_OnOpen" here and "Map_3_OnClose" below.
            item.OnOpenCallback = Utils.GetAction(this, item.PopupType + "_" + item.PopupIndex + "_OnOpen");
            item.OnCloseCallback = Utils.GetAction(this, item.PopupType + "_" + item.PopupIndex + "_OnClose");
        }
    }

    public bool HasPreviousPage()
    {
        // False on the first page and also when nothing is open (-1).
        return CurrentPopupIndex > 0;
    }

    public bool HasNextPage()
    {
        // With nothing open there is no current page and so no next page.
        if (CurrentPopupIndex == -1)
        {
            return false;
        }

        // Uses the highest index of the current type. For pages 0 to 4 this gives 4, so the method
        // returns true on pages 0 to 3.
        var max = Items.Where(i => i.PopupType == CurrentPopup).Max(i => i.PopupIndex);

        return CurrentPopupIndex < max;
    }

    public bool IsPopupActive()
    {
        return CurrentPopupIndex != -1;
    }

    public void ShowPopup(TutorialPopupType popupType, int popupIndex = 0)
    {
        // A popup already open blocks a new one; popups never stack, and the call is simply
        // ignored.
        if (CurrentPopupIndex != -1)
        {
            return;
        }
        
        // Pausing happens before any callback runs, so the game is still while the page's
        // highlights are set up.
        if (SimManager != null)
        {
            SimManager.SetPause(true);
        }

        // Both fields are set before the lookup below, which reads them. If no item matches, First
        // throws after the pause and these assignments have already taken place.
        CurrentPopup = popupType;
        CurrentPopupIndex = popupIndex;
        
        var item = Items.First(i => i.PopupType == CurrentPopup && i.PopupIndex == CurrentPopupIndex);

        // The page's highlights are switched on before the GUI is shown.
        item.OnOpenCallback();

        GuiManager.ShowGUI();
        // OnNext and OnPrev repeat this call after every page switch.
        GuiManager.SetAllComponentsDirty();
    }

    public void OnNext()
    {
        // FirstOrDefault gives null when no page exists at the next index, and the call then does
        // nothing.
        var next = Items.FirstOrDefault(i => i.PopupType == CurrentPopup && i.PopupIndex == CurrentPopupIndex + 1);

        if (next == null)
        {
            return;
        }

        // The current page is looked up with the old index, which is why the increment is the last
        // step.
        var curr = Items.First(i => i.PopupType == CurrentPopup && i.PopupIndex == CurrentPopupIndex);

        // Close runs before open, so the outgoing highlights are cleared before the incoming ones
        // appear. For example, on Map page 2 this runs Map_2_OnClose, then Map_3_OnOpen, and the
        // index becomes 3.
        curr.OnCloseCallback();
        next.OnOpenCallback();

        GuiManager.SetAllComponentsDirty();

        CurrentPopupIndex++;
    }

    public void OnPrev()
    {
        // On page 0 this looks for index -1, finds none and returns without changing anything.
        var prev = Items.FirstOrDefault(i => i.PopupType == CurrentPopup && i.PopupIndex == CurrentPopupIndex - 1);

        if (prev == null)
        {
            return;
        }
        
        var curr = Items.First(i => i.PopupType == CurrentPopup && i.PopupIndex == CurrentPopupIndex);

        // Same close-then-open order as OnNext, with the index lowered only after both callbacks
        // have run.
        curr.OnCloseCallback();
        prev.OnOpenCallback();

        GuiManager.SetAllComponentsDirty();
        
        CurrentPopupIndex--;
    }

    public void OnClose()
    {
        // Valid only while a popup is open. With the index at -1 no item matches and First throws.
        var curr = Items.First(i => i.PopupType == CurrentPopup && i.PopupIndex == CurrentPopupIndex);

        curr.OnCloseCallback();

        // Setting -1 before hiding marks the popup inactive, which lets ShowPopup accept a new
        // popup.
        CurrentPopupIndex = -1;

        GuiManager.HideGUI();
    }

    #endregion

    #region OnOpenOnClose

    //Ship & Crew

    private void ShipCrew_0_OnOpen()
    {
        // Expands the ship panel before switching on the highlight inside it; closing turns the
        // highlight off but leaves the panel expanded.
        NavigationGUICoordinator.Instance.ShipGUI2.SetExpanded(true);
        NavigationGUICoordinator.Instance.ShipGUI2.CompartmentBlink.SetActive(true);
    }

    private void ShipCrew_0_OnClose()
    {
        NavigationGUICoordinator.Instance.ShipGUI2.CompartmentBlink.SetActive(false);
    }

    private void ShipCrew_1_OnOpen()
    {
        NavigationGUICoordinator.Instance.ShipGUI2.SetExpanded(true);
        NavigationGUICoordinator.Instance.ShipGUI2.ShipStatusBlink.SetActive(true);
    }

    private void ShipCrew_1_OnClose()
    {
        NavigationGUICoordinator.Instance.ShipGUI2.ShipStatusBlink.SetActive(false);
    }

    private void ShipCrew_2_OnOpen()
    {
        NavigationGUICoordinator.Instance.ShipGUI2.SetExpanded(true);
        NavigationGUICoordinator.Instance.ShipGUI2.ResourcesBlink.SetActive(true);
    }

    private void ShipCrew_2_OnClose()
    {
        NavigationGUICoordinator.Instance.ShipGUI2.ResourcesBlink.SetActive(false);
    }

    private void ShipCrew_3_OnOpen()
    {
        NavigationGUICoordinator.Instance.ShipGUI2.SetExpanded(true);
        // This page expands the ship panel but highlights a part of the crew panel, CrewGUI2.
        NavigationGUICoordinator.Instance.CrewGUI2.CrewListBlink.SetActive(true);
    }

    private void ShipCrew_3_OnClose()
    {
        NavigationGUICoordinator.Instance.CrewGUI2.CrewListBlink.SetActive(false);
    }

    private void ShipCrew_4_OnOpen()
    {
        NavigationGUICoordinator.Instance.ShipGUI2.SetExpanded(true);
        NavigationGUICoordinator.Instance.CrewGUI2.CrewDetailBlink.SetActive(true);
    }

    private void ShipCrew_4_OnClose()
    {
        NavigationGUICoordinator.Instance.CrewGUI2.CrewDetailBlink.SetActive(false);
    }

    //Map

    private void Map_0_OnOpen()
    {
        // Highlights the player's ship on the map.
        NavigationGUICoordinator.Instance.Ship.Blink.SetActive(true);

        // The camera controller is searched for on every call instead of being stored.
        NavigationCameraController navigationCameraController = GameObject.FindObjectOfType<NavigationCameraController>();
        // Centres the view 5 units along +x from the ship rather than on the ship itself.
        navigationCameraController.CenterOnPosition(NavigationGUICoordinator.Instance.Ship.transform.position + new Vector3(5, 0, 0), false);
    }

    private void Map_0_OnClose()
    {
        NavigationGUICoordinator.Instance.Ship.Blink.SetActive(false);
    }

    private void Map_1_OnOpen()
    {
        // Every city except the custom safe dock; Map_10 handles exactly the cities this filter
        // leaves out.
        var cities = FindObjectsOfType<CityComponent>().Where(c => c.City != CityDB.CityID.CustomSafeDock).ToList();
        cities.ForEach(c => c.BlinkObject.SetActive(true));
    }

    private void Map_1_OnClose()
    {
        // Runs the same filter again at close time, so any city added or removed since opening is
        // handled as the scene is now.
        var cities = FindObjectsOfType<CityComponent>().Where(c => c.City != CityDB.CityID.CustomSafeDock).ToList();
        cities.ForEach(c => c.BlinkObject.SetActive(false));
    }

    private void Map_2_OnOpen()
    {
        NavigationGUICoordinator.Instance.NavigationGUI.BlinkAll.SetActive(true);
    }

    private void Map_2_OnClose()
    {
        NavigationGUICoordinator.Instance.NavigationGUI.BlinkAll.SetActive(false);
    }

    private void Map_3_OnOpen()
    {
        // Selects weather-condition modifiers that are both Visible and FogOfWarVisible, so only
        // ones the player can see are highlighted.
        var mods = Singleton<LevelManager>.Instance.gameDB.Modifiers.Modifiers
            .Where(m => { var inf = Singleton<LevelManager>.Instance.gameStaticDB.Modifiers.GetModifierSpec(m.Type); return (inf.Class == ModifierClass.ModifierClassType.WeatherCondition) && m.Visible && m.FogOfWarVisible; })
            .ToList();
        // Each chosen modifier is mapped to its scene object and then to that object's
        // NavigationModifierComponent, whose Blink is switched on next.
        List<NavigationModifierComponent> gameObjects = mods.Select(m => Singleton<DBUtils>.Instance.ModifiersManager.GetGameObjectFromModifier(m.ID).GetComponent<NavigationModifierComponent>()).ToList();
        // The blink's scale is reset to one, not the modifier object's own scale.
        gameObjects.ForEach(m => { m.Blink.SetActive(true); m.Blink.transform.localScale = Vector3.one; });
    }

    private void Map_3_OnClose()
    {
        // No visibility filter here, so every weather modifier's blink is switched off, including
        // any whose visibility changed while the page was open.
        var mods = Singleton<LevelManager>.Instance.gameDB.Modifiers.Modifiers
            .Where(m => { var inf = Singleton<LevelManager>.Instance.gameStaticDB.Modifiers.GetModifierSpec(m.Type); return (inf.Class == ModifierClass.ModifierClassType.WeatherCondition); })
            .ToList();
        List<NavigationModifierComponent> gameObjects = mods.Select(m => Singleton<DBUtils>.Instance.ModifiersManager.GetGameObjectFromModifier(m.ID).GetComponent<NavigationModifierComponent>()).ToList();
        gameObjects.ForEach(m => m.Blink.SetActive(false));
    }

    private void Map_4_OnOpen()
    {
        // Highlights the journal filters while on the Map page.
        NavigationGUICoordinator.Instance.JournalGUI.FiltersBlink.SetActive(true);
    }

    private void Map_4_OnClose()
    {
        NavigationGUICoordinator.Instance.JournalGUI.FiltersBlink.SetActive(false);
    }

    private void Map_5_OnOpen()
    {
        // Every wind object in the scene is highlighted together with the wind rose in the
        // navigation GUI.
        var winds = FindObjectsOfType<WindMapObject>().ToList();
        winds.ForEach(m => m.Blink.SetActive(true));
        NavigationGUICoordinator.Instance.NavigationGUI.BlinkWindRose.SetActive(true);
    }

    private void Map_5_OnClose()
    {
        var winds = FindObjectsOfType<WindMapObject>().ToList();
        winds.ForEach(m => m.Blink.SetActive(false));
        NavigationGUICoordinator.Instance.NavigationGUI.BlinkWindRose.SetActive(false);
    }

    private void Map_6_OnOpen()
    {
        // Class filter only; the visibility checks are done inside the loop below.
        var mods = Singleton<LevelManager>.Instance.gameDB.Modifiers.Modifiers
            .Where(m => { var inf = Singleton<LevelManager>.Instance.gameStaticDB.Modifiers.GetModifierSpec(m.Type); return inf.Class == ModifierClass.ModifierClassType.Whales; })
            .ToList();

        foreach (var curMod in mods)
        {
            // Hidden or fogged whale modifiers are skipped, so their blinks stay off.
            if (!curMod.Visible || !curMod.FogOfWarVisible) continue;

            NavigationModifierComponent go = Singleton<DBUtils>.Instance.ModifiersManager.GetGameObjectFromModifier(curMod.ID).GetComponent<NavigationModifierComponent>();
            // Route pieces get a stretched blink sized by piece: Big 2.7, Medium 1.8 and any other
            // size 1.65 wide, all 0.4 tall. Other whale modifiers get a unit scale.
            if (curMod.Type == ModifierInfo.ModifierType.WhaleMigrationRoute)
            {

                // Each migration-route modifier needs a WhaleRoutes entry with its ID, or First
                // throws.
                WhaleRouteInfo route = Singleton<LevelManager>.Instance.gameDB.Modifiers.WhaleRoutes.First(r => r.IDModifier == curMod.ID);

                if (route.Size == WhaleRouteInfo.RoutePieceSize.Big)
                {
                    go.Blink.transform.localScale = new Vector3(2.7f, 0.4f, 1);
                }
                else if (route.Size == WhaleRouteInfo.RoutePieceSize.Medium)
                {
                    go.Blink.transform.localScale = new Vector3(1.8f, 0.4f, 1);
                }
                else
                {
                    go.Blink.transform.localScale = new Vector3(1.65f, 0.4f, 1);
                }
            }
            else
            {
                go.Blink.transform.localScale = Vector3.one;
            }
            
            // Switched on only after the scale is set, so the blink first appears at its final
            // size.
            go.Blink.SetActive(true);
        }
    }

    private void Map_6_OnClose()
    {
        var mods = Singleton<LevelManager>.Instance.gameDB.Modifiers.Modifiers
            .Where(m => { var inf = Singleton<LevelManager>.Instance.gameStaticDB.Modifiers.GetModifierSpec(m.Type); return inf.Class == ModifierClass.ModifierClassType.Whales; })
            .ToList();
        
        // Every whale modifier is cleared, visible or not, so any blink switched on at open is
        // turned off.
        foreach (var curMod in mods)
        {
            NavigationModifierComponent go = Singleton<DBUtils>.Instance.ModifiersManager.GetGameObjectFromModifier(curMod.ID).GetComponent<NavigationModifierComponent>();
            go.Blink.SetActive(false);
        }
    }

    private void Map_7_OnOpen()
    {
        // Looked up on each call; open and close use the same first NotificationsGUIManager found.
        FindObjectOfType<NotificationsGUIManager>().Blink.SetActive(true);
    }

    private void Map_7_OnClose()
    {
        FindObjectOfType<NotificationsGUIManager>().Blink.SetActive(false);
    }

    private void Map_8_OnOpen()
    {
        // Every quest marker currently in the scene is highlighted.
        var quests = FindObjectsOfType<QuestMapObject>().ToList();
        quests.ForEach(q => q.Blink.SetActive(true));
    }

    private void Map_8_OnClose()
    {
        var quests = FindObjectsOfType<QuestMapObject>().ToList();
        quests.ForEach(q => q.Blink.SetActive(false));
    }

    private void Map_9_OnOpen()
    {
        // Only pirates whose first child has an enabled SpriteRenderer are highlighted. Each
        // pirate needs a child at index 0 with a SpriteRenderer, or this lookup fails.
        var pirates = FindObjectsOfType<PirateBehaviour>().Where(p => p.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled).ToList();
        pirates.ForEach(q => q.Blink.SetActive(true));
    }

    private void Map_9_OnClose()
    {
        // Closing clears every pirate's blink, not only the ones highlighted at open.
        var pirates = FindObjectsOfType<PirateBehaviour>().ToList();
        pirates.ForEach(q => q.Blink.SetActive(false));
    }

    private void Map_10_OnOpen()
    {
        // Only cities whose ID is CustomSafeDock, the complement of Map_1's filter.
        var cities = FindObjectsOfType<CityComponent>().Where(c => c.City == CityDB.CityID.CustomSafeDock).ToList();
        cities.ForEach(c => c.BlinkObject.SetActive(true));
    }

    private void Map_10_OnClose()
    {
        var cities = FindObjectsOfType<CityComponent>().Where(c => c.City == CityDB.CityID.CustomSafeDock).ToList();
        cities.ForEach(c => c.BlinkObject.SetActive(false));
    }

    //Captain

    private void Captain_0_OnOpen()
    {
        // The Captain pages 0 to 4 each toggle one blink in CaptainGUI2: status, traits and
        // states, working skills, skills, and combat dice.
        NavigationGUICoordinator.Instance.CaptainGUI2.BlinkStatus.SetActive(true);
    }

    private void Captain_0_OnClose()
    {
        NavigationGUICoordinator.Instance.CaptainGUI2.BlinkStatus.SetActive(false);
    }

    private void Captain_1_OnOpen()
    {
        NavigationGUICoordinator.Instance.CaptainGUI2.BlinkTraitsStatesObject.SetActive(true);
    }

    private void Captain_1_OnClose()
    {
        NavigationGUICoordinator.Instance.CaptainGUI2.BlinkTraitsStatesObject.SetActive(false);
    }

    private void Captain_2_OnOpen()
    {
        NavigationGUICoordinator.Instance.CaptainGUI2.BlinkWorkingSkills.SetActive(true);
    }

    private void Captain_2_OnClose()
    {
        NavigationGUICoordinator.Instance.CaptainGUI2.BlinkWorkingSkills.SetActive(false);
    }

    private void Captain_3_OnOpen()
    {
        NavigationGUICoordinator.Instance.CaptainGUI2.BlinkSkills.SetActive(true);
    }

    private void Captain_3_OnClose()
    {
        NavigationGUICoordinator.Instance.CaptainGUI2.BlinkSkills.SetActive(false);
    }

    private void Captain_4_OnOpen()
    {
        NavigationGUICoordinator.Instance.CaptainGUI2.BlinkCombatDice.SetActive(true);
    }

    private void Captain_4_OnClose()
    {
        NavigationGUICoordinator.Instance.CaptainGUI2.BlinkCombatDice.SetActive(false);
    }

    //Captain Skills

    private void CaptainSkills_0_OnOpen()
    {
        // The CaptainSkills pages 0 to 2 highlight, in order, the skills, the class tabs, and the
        // unlock and assign area of the captain skills GUI.
        NavigationGUICoordinator.Instance.SkillsCaptainGUI.BlinkSkills.SetActive(true);
    }

    private void CaptainSkills_0_OnClose()
    {
        NavigationGUICoordinator.Instance.SkillsCaptainGUI.BlinkSkills.SetActive(false);
    }

    private void CaptainSkills_1_OnOpen()
    {
        NavigationGUICoordinator.Instance.SkillsCaptainGUI.BlinkClassTabs.SetActive(true);
    }

    private void CaptainSkills_1_OnClose()
    {
        NavigationGUICoordinator.Instance.SkillsCaptainGUI.BlinkClassTabs.SetActive(false);
    }

    private void CaptainSkills_2_OnOpen()
    {
        NavigationGUICoordinator.Instance.SkillsCaptainGUI.BlinkUnlockAssign.SetActive(true);
    }

    private void CaptainSkills_2_OnClose()
    {
        NavigationGUICoordinator.Instance.SkillsCaptainGUI.BlinkUnlockAssign.SetActive(false);
    }

    //Journal

    private void Journal_0_OnOpen()
    {
        // The Journal pages 0 to 3 each toggle one blink: main, minor, side and detail.
        NavigationGUICoordinator.Instance.JournalGUI.MainBlink.SetActive(true);
    }

    private void Journal_0_OnClose()
    {
        NavigationGUICoordinator.Instance.JournalGUI.MainBlink.SetActive(false);
    }

    private void Journal_1_OnOpen()
    {
        NavigationGUICoordinator.Instance.JournalGUI.MinorBlink.SetActive(true);
    }

    private void Journal_1_OnClose()
    {
        NavigationGUICoordinator.Instance.JournalGUI.MinorBlink.SetActive(false);
    }

    private void Journal_2_OnOpen()
    {
        NavigationGUICoordinator.Instance.JournalGUI.SideBlink.SetActive(true);
    }

    private void Journal_2_OnClose()
    {
        NavigationGUICoordinator.Instance.JournalGUI.SideBlink.SetActive(false);
    }

    private void Journal_3_OnOpen()
    {
        NavigationGUICoordinator.Instance.JournalGUI.DetailBlink.SetActive(true);
    }

    private void Journal_3_OnClose()
    {
        NavigationGUICoordinator.Instance.JournalGUI.DetailBlink.SetActive(false);
    }

    //Skill branch selection

    private void SkillBranchSelection_0_OnOpen()
    {
        // A single page for each of the skill-branch, cabin-boy class and crew-skill popups, each
        // toggling the BlinkSkills of its own GUI.
        NavigationGUICoordinator.Instance.SkillsCrewSelectionGUI.BlinkSkills.SetActive(true);
    }

    private void SkillBranchSelection_0_OnClose()
    {
        NavigationGUICoordinator.Instance.SkillsCrewSelectionGUI.BlinkSkills.SetActive(false);
    }

    //Cabinboy class selection

    private void CabinboyClassSelection_0_OnOpen()
    {
        NavigationGUICoordinator.Instance.CrewClassChoiceGUI.BlinkSkills.SetActive(true);
    }

    private void CabinboyClassSelection_0_OnClose()
    {
        NavigationGUICoordinator.Instance.CrewClassChoiceGUI.BlinkSkills.SetActive(false);
    }

    //Crew skills

    private void CrewSkills_0_OnOpen()
    {
        NavigationGUICoordinator.Instance.SkillsCrewTooltipGUI.BlinkSkills.SetActive(true);
    }

    private void CrewSkills_0_OnClose()
    {
        NavigationGUICoordinator.Instance.SkillsCrewTooltipGUI.BlinkSkills.SetActive(false);
    }

    //Inventory

    private void Inventory_0_OnOpen()
    {
        // One page highlights the captain's and the crew's inventory together, and its close
        // clears both.
        NavigationGUICoordinator.Instance.CaptainInventoryGUI.Blink.SetActive(true);
        NavigationGUICoordinator.Instance.CrewInventoryGUI.Blink.SetActive(true);
    }

    private void Inventory_0_OnClose()
    {
        NavigationGUICoordinator.Instance.CaptainInventoryGUI.Blink.SetActive(false);
        NavigationGUICoordinator.Instance.CrewInventoryGUI.Blink.SetActive(false);
    }

    //Event

    private void Event_0_OnOpen()
    {
        // Event page 0 switches on every blink in the first group and page 1 every blink in the
        // second group.
        NavigationGUICoordinator.Instance.EventsGUI.BlinkFirstPopups.ForEach(p => p.SetActive(true));
    }

    private void Event_0_OnClose()
    {
        NavigationGUICoordinator.Instance.EventsGUI.BlinkFirstPopups.ForEach(p => p.SetActive(false));
    }

    private void Event_1_OnOpen()
    {
        NavigationGUICoordinator.Instance.EventsGUI.BlinkSecondPopups.ForEach(p => p.SetActive(true));
    }

    private void Event_1_OnClose()
    {
        NavigationGUICoordinator.Instance.EventsGUI.BlinkSecondPopups.ForEach(p => p.SetActive(false));
    }

    //Harbor

    private void Harbor_0_OnOpen()
    {
        // The Harbor pages use blinks held by the harbor's TavernGUI, reached through
        // HarborGUICoordinator rather than NavigationGUICoordinator.
        HarborGUICoordinator.Instance.TavernGUI.BlinkCalendar.SetActive(true);
    }

    private void Harbor_0_OnClose()
    {
        HarborGUICoordinator.Instance.TavernGUI.BlinkCalendar.SetActive(false);
    }

    private void Harbor_1_OnOpen()
    {
        // ToList is needed to reach List.ForEach, because BlinkLevels is not used directly as a
        // List here.
        HarborGUICoordinator.Instance.TavernGUI.BlinkLevels.ToList().ForEach(l => l.SetActive(true));
    }

    private void Harbor_1_OnClose()
    {
        HarborGUICoordinator.Instance.TavernGUI.BlinkLevels.ToList().ForEach(l => l.SetActive(false));
    }

    private void Harbor_2_OnOpen()
    {
        HarborGUICoordinator.Instance.TavernGUI.BlinkSailAway.SetActive(true);
    }

    private void Harbor_2_OnClose()
    {
        HarborGUICoordinator.Instance.TavernGUI.BlinkSailAway.SetActive(false);
    }

    //Shipwright

    private void Shipwright_0_OnOpen()
    {
        // The Shipwright pages highlight, in order, your ship, the ship on offer, the comparison
        // entries and the upgrades.
        HarborGUICoordinator.Instance.ShipwrightGUI.BlinkYourShip.SetActive(true);
    }

    private void Shipwright_0_OnClose()
    {
        HarborGUICoordinator.Instance.ShipwrightGUI.BlinkYourShip.SetActive(false);
    }

    private void Shipwright_1_OnOpen()
    {
        HarborGUICoordinator.Instance.ShipwrightGUI.BlinkAvailableShip.SetActive(true);
    }

    private void Shipwright_1_OnClose()
    {
        HarborGUICoordinator.Instance.ShipwrightGUI.BlinkAvailableShip.SetActive(false);
    }

    private void Shipwright_2_OnOpen()
    {
        // BlinkComparisons is called with ForEach directly, with no ToList as for the Tavern
        // collections.
        HarborGUICoordinator.Instance.ShipwrightGUI.BlinkComparisons.ForEach(c => c.SetActive(true));
    }

    private void Shipwright_2_OnClose()
    {
        HarborGUICoordinator.Instance.ShipwrightGUI.BlinkComparisons.ForEach(c => c.SetActive(false));
    }

    private void Shipwright_3_OnOpen()
    {
        HarborGUICoordinator.Instance.ShipwrightGUI.BlinkUpgrades.SetActive(true);
    }

    private void Shipwright_3_OnClose()
    {
        HarborGUICoordinator.Instance.ShipwrightGUI.BlinkUpgrades.SetActive(false);
    }
    
    //Tavern

    private void Tavern_0_OnOpen()
    {
        // The Tavern pages highlight, in order, the captain, the crew for hire, your crew, fired
        // crew and the class tabs.
        HarborGUICoordinator.Instance.TavernGUI.BlinkCaptain.SetActive(true);
    }

    private void Tavern_0_OnClose()
    {
        HarborGUICoordinator.Instance.TavernGUI.BlinkCaptain.SetActive(false);
    }

    private void Tavern_1_OnOpen()
    {
        // Every blink in the for-hire collection is switched on, turned into a list first so
        // ForEach can be used.
        HarborGUICoordinator.Instance.TavernGUI.BlinksForHire.ToList().ForEach(f => f.SetActive(true));
    }

    private void Tavern_1_OnClose()
    {
        HarborGUICoordinator.Instance.TavernGUI.BlinksForHire.ToList().ForEach(f => f.SetActive(false));
    }

    private void Tavern_2_OnOpen()
    {
        HarborGUICoordinator.Instance.TavernGUI.BlinkYourCrew.SetActive(true);
    }

    private void Tavern_2_OnClose()
    {
        HarborGUICoordinator.Instance.TavernGUI.BlinkYourCrew.SetActive(false);
    }

    private void Tavern_3_OnOpen()
    {
        HarborGUICoordinator.Instance.TavernGUI.BlinkFiredCrew.SetActive(true);
    }

    private void Tavern_3_OnClose()
    {
        HarborGUICoordinator.Instance.TavernGUI.BlinkFiredCrew.SetActive(false);
    }

    private void Tavern_4_OnOpen()
    {
        HarborGUICoordinator.Instance.TavernGUI.BlinkClassTabs.SetActive(true);
    }

    private void Tavern_4_OnClose()
    {
        HarborGUICoordinator.Instance.TavernGUI.BlinkClassTabs.SetActive(false);
    }

    //Deployment Sea

    private void DeploymentSea_0_OnOpen()
    {
        // The sea deployment page highlights the deployment window in the combat GUI.
        NavigationGUICoordinator.Instance.CombatGUI.BlinkDeploymentWindow.SetActive(true);
    }

    private void DeploymentSea_0_OnClose()
    {
        NavigationGUICoordinator.Instance.CombatGUI.BlinkDeploymentWindow.SetActive(false);
    }

    private void DeploymentDeck_0_OnOpen()
    {
        // The deck deployment page reuses the sea page's callbacks, so both highlight the same
        // window.
        DeploymentSea_0_OnOpen();
    }

    private void DeploymentDeck_0_OnClose()
    {
        DeploymentSea_0_OnClose();
    }
    
    //Combat

    private void Combat_1_OnOpen()
    {
        // Highlights the random condition and the win condition together.
        NavigationGUICoordinator.Instance.CombatGUI.BlinkRandomCondition.SetActive(true);
        NavigationGUICoordinator.Instance.CombatGUI.BlinkWinCondition.SetActive(true);
    }

    private void Combat_1_OnClose()
    {
        NavigationGUICoordinator.Instance.CombatGUI.BlinkRandomCondition.SetActive(false);
        NavigationGUICoordinator.Instance.CombatGUI.BlinkWinCondition.SetActive(false);
    }

    private void Combat_2_OnOpen()
    {
        // Every enemy blink is switched on, plus only those command blinks whose command was
        // issued by an actor on the Enemy side.
        NavigationGUICoordinator.Instance.CombatGUI.BlinkEnemies.ForEach(e => e.SetActive(true));
        NavigationGUICoordinator.Instance.CombatGUI.BlinkCommands.Where(c => {
            bool crewComp;
            var comm = NavigationGUICoordinator.Instance.CombatGUI.GetCommandFromGUIComponent(c.GetComponent<GUIComponent>(), out crewComp);
            // A blink with no command behind it, or whose issuer ID matches no combat actor, stays
            // off.
            if (comm == null) return false;
            var issuer = NavigationGUICoordinator.Instance.CombatGUI.CombatManager.Actors.FirstOrDefault(a => a.ID == comm.IDIssuer);
            if (issuer == null) return false;
            return issuer.Side == NewCombatManager.CombatSide.Enemy;
        })
        .ToList().ForEach(e => e.SetActive(true));
    }

    private void Combat_2_OnClose()
    {
        NavigationGUICoordinator.Instance.CombatGUI.BlinkEnemies.ForEach(e => e.SetActive(false));
        // Closing clears every command blink, not only the enemy ones switched on at open.
        NavigationGUICoordinator.Instance.CombatGUI.BlinkCommands.ForEach(e => e.SetActive(false));
    }

    private void Combat_3_OnOpen()
    {
        // Highlights the continue-roll control and every roll area.
        NavigationGUICoordinator.Instance.CombatGUI.BlinkContinueRoll.SetActive(true);
        NavigationGUICoordinator.Instance.CombatGUI.BlinkRollAreas.ForEach(e => e.SetActive(true));
    }

    private void Combat_3_OnClose()
    {
        NavigationGUICoordinator.Instance.CombatGUI.BlinkContinueRoll.SetActive(false);
        NavigationGUICoordinator.Instance.CombatGUI.BlinkRollAreas.ForEach(e => e.SetActive(false));
    }

    private void Combat_4_OnOpen()
    {
        // Picks command blinks that meet four tests: crewComp is false, the issuer is on the
        // Player side, the phase is Inactive, and the command has no targets yet.
        NavigationGUICoordinator.Instance.CombatGUI.BlinkCommands.Where(c => {
            bool crewComp;
            var comm = NavigationGUICoordinator.Instance.CombatGUI.GetCommandFromGUIComponent(c.GetComponent<GUIComponent>(), out crewComp);
            // Unlike Combat_2, this page also drops any command for which
            // GetCommandFromGUIComponent reports crewComp.
            if (comm == null || crewComp) return false;
            var issuer = NavigationGUICoordinator.Instance.CombatGUI.CombatManager.Actors.FirstOrDefault(a => a.ID == comm.IDIssuer);
            if (issuer == null) return false;
            return issuer.Side == NewCombatManager.CombatSide.Player && comm.Phase == NewCombatManager.CombatPhase.Inactive && comm.IDTargets.Count == 0;
        })
        .ToList().ForEach(e => e.SetActive(true));
    }

    private void Combat_4_OnClose()
    {
        NavigationGUICoordinator.Instance.CombatGUI.BlinkCommands.ForEach(e => e.SetActive(false));
    }
    
    //Bug Report

    private void BugReport_0_OnOpen()
    {
        // Highlights the bug-feedback entry in the main menu GUI.
        MainMenuGUIManager manager = FindObjectOfType<MainMenuGUIManager>();
        manager.BugFeedbackBlink.SetActive(true);
    }

    private void BugReport_0_OnClose()
    {
        MainMenuGUIManager manager = FindObjectOfType<MainMenuGUIManager>();
        manager.BugFeedbackBlink.SetActive(false);
    }

    private void BugReport_1_OnOpen()
    {
        // BugReport pages 1 to 4 each show the bug report GUI, move it to local x -2 and switch on
        // their own blink. Their close callbacks turn that blink off, hide the GUI and put it back
        // at the local origin.
        BugReportGUIManager manager = FindObjectOfType<BugReportGUIManager>();
        manager.ShowGUI();
        // Set after ShowGUI, so the GUI is at the shifted position on every page.
        manager.transform.localPosition = new Vector3(-2f, 0f, 0f);
        manager.BugFeedbackBlink.SetActive(true);
    }

    private void BugReport_1_OnClose()
    {
        // When moving from page 1 to page 2, this close hides the GUI and resets its position, and
        // BugReport_2_OnOpen then shows it and shifts it again straight away.
        BugReportGUIManager manager = FindObjectOfType<BugReportGUIManager>();
        manager.BugFeedbackBlink.SetActive(false);
        manager.HideGUI();
        manager.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    private void BugReport_2_OnOpen()
    {
        // Same show-and-shift steps as page 1, with the description field's blink.
        BugReportGUIManager manager = FindObjectOfType<BugReportGUIManager>();
        manager.ShowGUI();
        manager.transform.localPosition = new Vector3(-2f, 0f, 0f);
        manager.DescriptionBlink.SetActive(true);
    }

    private void BugReport_2_OnClose()
    {
        BugReportGUIManager manager = FindObjectOfType<BugReportGUIManager>();
        manager.DescriptionBlink.SetActive(false);
        manager.HideGUI();
        manager.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    private void BugReport_3_OnOpen()
    {
        // Same steps, highlighting the anonymous option.
        BugReportGUIManager manager = FindObjectOfType<BugReportGUIManager>();
        manager.ShowGUI();
        manager.transform.localPosition = new Vector3(-2f, 0f, 0f);
        manager.AnonymousBlink.SetActive(true);
    }

    private void BugReport_3_OnClose()
    {
        BugReportGUIManager manager = FindObjectOfType<BugReportGUIManager>();
        manager.AnonymousBlink.SetActive(false);
        manager.HideGUI();
        manager.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    private void BugReport_4_OnOpen()
    {
        // Same steps, highlighting the report control; closing this last page leaves the GUI
        // hidden at the origin.
        BugReportGUIManager manager = FindObjectOfType<BugReportGUIManager>();
        manager.ShowGUI();
        manager.transform.localPosition = new Vector3(-2f, 0f, 0f);
        manager.ReportBlink.SetActive(true);
    }

    private void BugReport_4_OnClose()
    {
        BugReportGUIManager manager = FindObjectOfType<BugReportGUIManager>();
        manager.ReportBlink.SetActive(false);
        manager.HideGUI();
        manager.transform.localPosition = new Vector3(0f, 0f, 0f);
    }
    #endregion
}
