using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Main and in-game menu manager. Components are refreshed by marking them dirty; each update
/// method reads the state fields below and never changes them, except for hiding or showing its own
/// object.
/// </summary>
public class MainMenuGUIManager : GUIManager
{
    // configuration
    public GameObject[] GUIObjects;                             // console | background | main menu stuff
    // state
    public MainMenuState MenuState;                             // main | char creation | load | options
    /// <summary>
    /// Follows whichever menu item is hovered or selected; hidden whenever both indices are -1.
    /// </summary>
    public GameObject ItemHighlightObject;                      // light red rolling highlight
    public CharacterCreationGUIManager CharacterCreationGUI;    // character creation logic
    public MainMenuOptionsGUIManager OptionsGUI;                // options logic
    public LoadSaveGUIManager LoadGUI;                          // saving/loading logic
    public CreditsManager Credits;                              // credits logic
    public GenericPopupGUIManager PopupManager;                 // generic popup logic
    public string[] NormalModeMenuItemTitles;                   // text for menu options
    public string[] IronmanModeMenuItemTitles;                  // text for menu options
    /// <summary>
    /// Indexed by a menu item's UIIndex, so it must have an entry for every index the buttons use.
    /// </summary>
    public UnityEvent[] ItemFunctions;                          // methods pointers to buttons for manager
    /// <summary>
    /// Each tooltip event is expected to set lastTooltip; GetMenuItemTooltip clears it first, so an
    /// event that sets nothing gives an empty tooltip.
    /// </summary>
    public UnityEvent[] TooltipFunctions;                       // methods pointers to buttons for manager
    /// <summary>
    /// Any index listed here is disabled before the ironman and save checks run.
    /// </summary>
    public List<int> TemporarilyDisabledMenuItems;              // save/load is disabled for tutorial and story missions
    public Events2Manager EventsManager;                        // events2 manager
    public Combat2GUIManager CombatGui;                         // combat
    public PostCombatGUIManager PostCombatGui;                  // post combat
    public BugReportGUIManager BugReportGui;                    // bug report
    public GameObject BugFeedbackBlink;                         // signaling player can send feedback
    // ugui indices
    public int SaveUIIndex = -1;
    /// <summary>
    /// Indices stay -1 until assigned, and no button index matches -1, so an unassigned index never
    /// triggers its special rule.
    /// </summary>
    public int LoadUIIndex = -1;
    public int BackUIIndex = -1;
    public int QuitUIIndex = -1;
    // tooltip keys
    private int tp_MAINMENU_00 = "MAINMENU_00".GetHashCode();
    private int tp_MAINMENU_01 = "MAINMENU_01".GetHashCode();
    private int tp_MAINMENU_02 = "MAINMENU_02".GetHashCode();
    private int tp_MAINMENU_03 = "MAINMENU_03".GetHashCode();
    // states
    private int itemHighlight;                              // roll highlight - which item light red is currently at
    /// <summary>
    /// Hover checks refuse new highlights while this is not -1, so it must be reset by OnBack or
    /// Init.
    /// </summary>
    private int itemSelected;                               // -1 when nothing is selected, magic number for each button when user clicks on it
    private SimulationEventManager simEventManager;         // reference to master event manager, needs to lock savign when reporting bugs
    private bool backActive;                                // credits is active
    private bool backHighlight;                             // hover above credits button
    private bool bugReportHighlight;                        // hover above bug report button
    private bool helpHighlight;                             // hover above help button
    private SplashScreenManager splashScreenManager;        // player disablew ui interactions while splash screen plays
    private BackgroundBugReportManager bugReportManager;    // needed to display warning popup when user wants to quit game while sending feedback
    private TutorialPopupManager tutorialPopup;             // active popup prevents us from saving
    private bool isReporting;                               // like load/save state but for debug info
    private bool isQuitting;                                // prevent clicking buttons when player wants to quit (but then confirms, so it's too late)
    private SwitchPhaseManager loadSaveManager;             // saving iron man works only in a very specific subset of game stages
    /// <summary>
    /// Filled in by the tooltip UnityEvents, because an event can return no value.
    /// </summary>
    private string lastTooltip;                             // used to mess with ugui events so we don't make a copy of the buttons

    // get formatted text for UI
    public enum MainMenuGUIType
    {
        /// <summary>
        /// Numeric values must match the GUI IDs that components report; the switch in
        /// UpdateGUIComponent casts these to int.
        /// </summary>
        Background,             // 0
        MenuItemButton,         // 1
        MenuItemText,           // 2
        BackButton,             // 3 not needed
        BackSprite,             // 4
        BackText,               // 5
        BugReportButton,        // 6 not needed
        BugReportSprite,        // 7
        BugReportText,          // 8
        HelpButton,             // 9 not needed
        HelpSprite              // 10
    }

    // Main Menu has lots of states
    public enum MainMenuState
    {
        /// <summary>
        /// OnCreditsClick sets Options rather than Credits.
        /// </summary>
        Main,               // main menu
        CharacterCreation,  // create new profile
        LoadGame,           // select save to load
        Options,            // video/audio/etc. Also Credits count as this
        Credits,            // I don't care. It's options
        SaveGame,           // actually saving. Only used with Ironman
        BackToMenu,         // entering main menu
        Quit,               // you know what this is
        BugReport,          // sending bug logs
        ReleaseNotes        // layout only
    }

    // get references
    protected override void OnLevelLoaded()
    {
        // References are fetched once per level load; simEventManager and splashScreenManager are
        // checked for null where they are used, but tutorialPopup, bugReportManager and
        // loadSaveManager are not.
        base.OnLevelLoaded();
        simEventManager = FindObjectOfType<SimulationEventManager>();
        splashScreenManager = FindObjectOfType<SplashScreenManager>();
        bugReportManager = FindObjectOfType<BackgroundBugReportManager>();
        tutorialPopup = FindObjectOfType<TutorialPopupManager>();
        loadSaveManager = FindObjectOfType<SwitchPhaseManager>();
    }

    // reopen main menu in navigation map
    void Start ()
    {
        // In other levels the menu stays hidden until the options hotkey opens it.
        if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.MainMenu)
        {
            ShowGUI();
        }
    }

    #region show/hide
    /// <summary>
    /// Show main menu GUI
    /// </summary>
    public override void ShowGUI()
    {
        for (int i = 0; i < GUIObjects.Length; i++)
        {
            GUIObjects[i].SetActive(true);
        }
        if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation)
        {
            // Coordinators are notified before Init so their own UI reacts to the menu opening in
            // the same frame.
            Singleton<NavigationGUICoordinator>.Instance.OnMenuOpened();
        } else if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Harbor)
        {
            Singleton<HarborGUICoordinator>.Instance.OnMenuOpened();
        }
        // Init resets the state and marks everything dirty, then base.ShowGUI runs on the fresh
        // state.
        Init();
        base.ShowGUI();
    }

    /// <summary>
    /// Hide main menu GUI
    /// </summary>
    public override void HideGUI()
    {
        for (int i = 0; i < GUIObjects.Length; i++)
        {
            GUIObjects[i].SetActive(false);
        }
        if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation)
        {
            Singleton<NavigationGUICoordinator>.Instance.OnMenuClosed();
        } else if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Harbor)
        {
            Singleton<HarborGUICoordinator>.Instance.OnMenuClosed();
        }
        base.HideGUI();
    }

    /// <summary>
    /// Is Main Menu already being displayed?
    /// </summary>
    /// <returns></returns>
    public bool IsShown()
    {
        // The first GUI object stands for the whole menu; the hotkey toggle depends on it too.
        return GUIObjects[0].activeInHierarchy;
    }

    /// <summary>
    /// ESC key is not accessible during some parts of the game, like combat
    /// </summary>
    /// <returns></returns>
    public bool CanShowMenu()
    {
        // Only Navigation asks the event manager; Harbor always allows the menu, and the main menu
        // level never does.
        return (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation && simEventManager.CanShowMenu()) || 
               Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Harbor;
    }

    /// <summary>
    /// Iron Man rule states that you can't save the game when business is happening
    /// </summary>
    /// <returns></returns>
    public bool CanSaveGame()
    {
        // The tutorial blocks saving even when no event manager exists.
        if (gameDB.Tutorial)
        {
            return false;
        }
        if (simEventManager != null && !simEventManager.CanSaveGame())
        {
            return false;
        }
        return true;
    }
    #endregion

    #region objects_states
    /// <summary>
    /// Option is disabled during game pause
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public bool IsMenuItemEnabled(int index)
    {
        if (TemporarilyDisabledMenuItems.Contains(index))
        {
            return false;
        }
        // Back to menu and quit depend on CanSaveGame because ironman leaving saves first; this
        // applies in normal mode too.
        if (index == BackUIIndex || index == QuitUIIndex)
        {
            if (!CanSaveGame())
            {
                return false;
            }
        }
        // Ironman can't use load/save
        if (index == SaveUIIndex || index == LoadUIIndex)
        {
            if (gameDB.Ironman)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Release notes do not receive any inputs
    /// </summary>
    public void OnReleaseNotesAppeared()
    {
        // Any state other than Main blocks hover and click on menu items, bug report and help.
        MenuState = MainMenuState.ReleaseNotes;
        SetAllComponentsDirty();
    }
    #endregion

    #region general_screens
    /// <summary>
    /// Return from anywhere to main menu
    /// </summary>
    public void OnBack()
    {
        MenuState = MainMenuState.Main;

        // unselect item
        itemSelected = -1;
        ItemHighlightObject.SetActive(false);

        backActive = false;

        // Syncs the cached flag now so the bug report text is right without waiting for
        // LateUpdate.
        isReporting = bugReportManager.IsReporting();

        SetAllComponentsDirty();
    }
    // main background
    private void UpdateBackground(MainMenuSpriteGUIComponent guiComp)
    {
        // do not show background during level load
        if (Singleton<LevelManager>.Instance.CurrentLevelType != LevelManager.LevelType.MainMenu &&
            MenuState != MainMenuState.Main) 
        {
            guiComp.gameObject.SetActive(false);
            return;
        } 
        else
        {
            guiComp.gameObject.SetActive(true);
        }

        // change according to main menu state
        guiComp.ChangeColor(MenuState == MainMenuState.Main ? 
                            Singleton<MainMenuGUISingleton>.Instance.BackgroundColorActive : 
                            Singleton<MainMenuGUISingleton>.Instance.BackgroundColorInactive);
    }
    #endregion

    #region menu_item
    // handle tooltips
    private string GetMenuItemTooltip(int index) {
        // Cleared first so a stale tooltip from another item can't leak through.
        lastTooltip = string.Empty;
        TooltipFunctions[index].Invoke();
        return lastTooltip;
    }
    public void LoadTooltip()
    {
        lastTooltip = gameDB.Ironman ? GetTooltip(tp_MAINMENU_01) : string.Empty;
    }
    public void SaveTooltip()
    {
        lastTooltip = gameDB.Ironman ? GetTooltip(tp_MAINMENU_00) : string.Empty;
    }
    public void BackToMenuTooltip()
    {
        // Only ironman in Navigation explains the block; if neither popup nor combat is the cause,
        // the previous lastTooltip is left as is.
        if (gameDB.Ironman && !CanSaveGame() && Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation)
        {
            if (EventsManager.IsPopupActive)
            {
                lastTooltip = GetTooltip(tp_MAINMENU_03);
            }
            else if (CombatGui.IsShown() || PostCombatGui.IsShown())
            {
                lastTooltip = GetTooltip(tp_MAINMENU_02);
            }
        }
        else
        {
            lastTooltip = string.Empty;
        }
    }

    // buttons to choose from
    private void UpdateMenuItemButton(MainMenuButtonGUIComponent guiComp)
    {
        // do not show menu items during level load
        if (Singleton<LevelManager>.Instance.CurrentLevelType != LevelManager.LevelType.MainMenu &&
            MenuState != MainMenuState.Main)
        {
            guiComp.gameObject.SetActive(false);
            return;
        }
        else
        {
            guiComp.gameObject.SetActive(true);
        }

        // move light red highlight when user hover above one of menu items
        if (itemHighlight == guiComp.UIIndex || itemSelected == guiComp.UIIndex)
        {
            ItemHighlightObject.SetActive(true);
            ItemHighlightObject.transform.position = guiComp.transform.position;
        }

        // show tooltip on disabled items
        if (IsMenuItemEnabled(guiComp.UIIndex))
        {
            guiComp.SetTooltipText(string.Empty);
        } else
        {
            guiComp.SetTooltipText(GetMenuItemTooltip(guiComp.UIIndex));
        }
    }
    // text above button
    private void UpdateMenuItemText(MainMenuTextGUIComponent guiComp)
    {
        if(!IsMenuItemEnabled(guiComp.UIIndex))
        {
            guiComp.ChangeColor(Singleton<MainMenuGUISingleton>.Instance.ItemTextColorDisabled);
        } else
        {
            guiComp.ChangeColor(itemHighlight == guiComp.UIIndex || itemSelected == guiComp.UIIndex ? 
                                Singleton<MainMenuGUISingleton>.Instance.ItemTextColorActive : 
                                Singleton<MainMenuGUISingleton>.Instance.ItemTextColorInactive);
        }
        // Both title arrays must cover every UIIndex used.
        guiComp.Change(gameDB.Ironman ? IronmanModeMenuItemTitles[guiComp.UIIndex] : NormalModeMenuItemTitles[guiComp.UIIndex]);
    }
    #endregion

    #region back_button
    // back button (CREDITS)
    private void UpdateBackSprite(MainMenuSpriteGUIComponent guiComp)
    {
        // The credits back button is shown only while credits are open.
        if(!backActive)
        {
            guiComp.gameObject.SetActive(false);
            return;
        }
        guiComp.gameObject.SetActive(true);
        guiComp.Change(backHighlight ? Singleton<MainMenuGUISingleton>.Instance.BackActive : Singleton<MainMenuGUISingleton>.Instance.BackInactive);
    }
    // back button text
    private void UpdateBackText(MainMenuTextGUIComponent guiComp)
    {
        guiComp.ChangeColor(backHighlight ? Singleton<MainMenuGUISingleton>.Instance.BackColorActive : Singleton<MainMenuGUISingleton>.Instance.BackColorInactive);
    }
    #endregion

    #region bug_report_button
    // bug report button
    private void UpdateBugReportSprite(MainMenuSpriteGUIComponent guiComp)
    {
        guiComp.Change(bugReportHighlight ? Singleton<MainMenuGUISingleton>.Instance.BugReportActive : Singleton<MainMenuGUISingleton>.Instance.BugReportInactive);
    }

    // bug report button text
    private void UpdateBugReportText(MainMenuTextGUIComponent guiComp)
    {
        if(isReporting)
        {
            guiComp.Change(Singleton<MainMenuGUISingleton>.Instance.BugReportReportingText, Singleton<MainMenuGUISingleton>.Instance.BugReportReportingTextColor);
        } else
        {
            guiComp.Change(Singleton<MainMenuGUISingleton>.Instance.BugReportDefaultText, Singleton<MainMenuGUISingleton>.Instance.BugReportDefaultTextColor);
        }
    }
    #endregion

    #region help_button
    // help button icon
    private void UpdateHelpIcon(MainMenuSpriteGUIComponent guiComp)
    {
        // Help looks disabled in submenus or while a tutorial popup is up, but OnHelpClick checks
        // only the menu state.
        if(MenuState != MainMenuState.Main || tutorialPopup.IsPopupActive())
        {
            guiComp.Change(Singleton<TutorialPopupGUISingleton>.Instance.HelpDisabled);
        }
        else
        {
            guiComp.Change(helpHighlight ? Singleton<TutorialPopupGUISingleton>.Instance.HelpHighlight : Singleton<TutorialPopupGUISingleton>.Instance.HelpIdle);
        }
    }
    #endregion

    /// <summary>
    /// Update all components - unused
    /// </summary>
    protected override void UpdateAllGUIComponents()
    {
    }

    /// <summary>
    /// Update UGUI component
    /// </summary>
    /// <param name="comp"></param>
    protected override void UpdateGUIComponent(TaggedGUIComponent comp)
    {
        // Button-type IDs (3, 6, 9) have no visual update and go to default.
        switch (comp.component.GetGuiID())
        {
            case (int)MainMenuGUIType.Background:
                UpdateBackground((MainMenuSpriteGUIComponent)comp.component);
                break;
            case (int)MainMenuGUIType.MenuItemButton:
                UpdateMenuItemButton((MainMenuButtonGUIComponent)comp.component);
                break;
            case (int)MainMenuGUIType.MenuItemText:
                UpdateMenuItemText((MainMenuTextGUIComponent)comp.component);
                break;
            case (int)MainMenuGUIType.BackSprite:
                UpdateBackSprite((MainMenuSpriteGUIComponent)comp.component);
                break;
            case (int)MainMenuGUIType.BackText:
                UpdateBackText((MainMenuTextGUIComponent)comp.component);
                break;
            case (int)MainMenuGUIType.BugReportSprite:
                UpdateBugReportSprite((MainMenuSpriteGUIComponent)comp.component);
                break;
            case (int)MainMenuGUIType.BugReportText:
                UpdateBugReportText((MainMenuTextGUIComponent)comp.component);
                break;
            case (int)MainMenuGUIType.HelpSprite:
                UpdateHelpIcon((MainMenuSpriteGUIComponent)comp.component);
                break;
            default:
                break;
        }
    }

    #region menu_controls
    /// <summary>
    /// User checked all options and there was no suitable target
    /// </summary>
    protected override void OnHoverNothing()
    {
        // menu item
        if (itemHighlight != -1)
        {
            // Each group is dirtied only when its flag actually changes, which avoids a refresh
            // every frame of empty hover.
            ItemHighlightObject.SetActive(false);
            itemHighlight = -1;
            SetComponentsDirty((int)MainMenuGUIType.MenuItemButton);
            SetComponentsDirty((int)MainMenuGUIType.MenuItemText);
        }
        // back
        if (backHighlight)
        {
            backHighlight = false;
            SetComponentsDirty((int)MainMenuGUIType.BackSprite);
            SetComponentsDirty((int)MainMenuGUIType.BackText);
        }
        // bug report
        if(bugReportHighlight)
        {
            bugReportHighlight = false;
            SetComponentsDirty((int)MainMenuGUIType.BugReportSprite);
        }
        // help
        if (helpHighlight)
        {
            helpHighlight = false;
            SetComponentsDirty((int)MainMenuGUIType.HelpSprite);
        }
    }

    /// <summary>
    /// Hover over button
    /// </summary>
    /// <param name="guiComp"></param>
    /// <returns></returns>
    public bool OnHover(MainMenuButtonGUIComponent guiComp)
    {
        // ignore most hover when splash can be played or player wants to quit
        if((splashScreenManager != null && splashScreenManager.IsPlaying) || isQuitting)
        {
            return false;
        }

        switch(guiComp.GUIType)
        {
            case MainMenuGUIType.MenuItemButton:
                return OnMenuItemHover(guiComp);
            case MainMenuGUIType.BackButton:
                return OnBackHover(guiComp);
            case MainMenuGUIType.BugReportButton:
                return OnBugReportHover(guiComp);
            case MainMenuGUIType.HelpButton:
                return OnHelpHover(guiComp);
        }

        return false;
    }

    /// <summary>
    /// Click on button
    /// </summary>
    /// <param name="guiComp"></param>
    /// <returns></returns>
    public bool OnClick(MainMenuButtonGUIComponent guiComp)
    {
        // ignore clicking buttons when player chose action but hasn't clicked on alert button yet
        if ((splashScreenManager != null && splashScreenManager.IsPlaying) || isQuitting)
        {
            return false;
        }

        switch (guiComp.GUIType)
        {
            case MainMenuGUIType.MenuItemButton:
                return OnMenuItemClick(guiComp);
            case MainMenuGUIType.BackButton:
                return OnBackClick(guiComp);
            case MainMenuGUIType.BugReportButton:
                return OnBugReportClick(guiComp);
            case MainMenuGUIType.HelpButton:
                return OnHelpClick(guiComp);
        }

        return false;
    }
    #endregion

    #region menu_item_controls
    private bool OnMenuItemHover(MainMenuButtonGUIComponent guiComp)
    {
        // if item is disabled then don't reset tooltip
        if ((MenuState != MainMenuState.Main) || itemSelected != -1 || !IsMenuItemEnabled(guiComp.UIIndex) || tutorialPopup.IsPopupActive())
        {
            OnHoverNothing();
            return false;
        }

        itemHighlight = guiComp.UIIndex;
        SetComponentsDirty((int)MainMenuGUIType.MenuItemButton);
        SetComponentsDirty((int)MainMenuGUIType.MenuItemText);

        return true;
    }

    private bool OnMenuItemClick(MainMenuButtonGUIComponent guiComp)
    {
        if (MenuState == MainMenuState.Main && IsMenuItemEnabled(guiComp.UIIndex) && !tutorialPopup.IsPopupActive())
        {
            itemSelected = guiComp.UIIndex;
            // itemSelected is set before Invoke so the handler and the refresh both see the
            // selection.
            ItemFunctions[guiComp.UIIndex].Invoke();

            SetAllComponentsDirty();
            return true;
        }
        return false;
    }
    #endregion

    #region back_button_controls
    private bool OnBackHover(MainMenuButtonGUIComponent guiComp)
    {
        backHighlight = true;
        SetComponentsDirty((int)MainMenuGUIType.BackSprite);
        SetComponentsDirty((int)MainMenuGUIType.BackText);

        // Highlight is set even while credits are hidden; the return value only says whether the
        // hover was taken.
        return backActive;
    }

    private bool OnBackClick(MainMenuButtonGUIComponent guiComp)
    {
        if (!backActive)
        {
            return false;
        }

        // Credits.Hide leads back to the main state; this method doesn't reset MenuState itself.
        Credits.Hide();
        SetAllComponentsDirty();
        return true;
    }
    #endregion

    #region bug_report_button_controls
    private bool OnBugReportHover(MainMenuButtonGUIComponent guiComp)
    {
        if ((MenuState == MainMenuState.Main) && !tutorialPopup.IsPopupActive())
        {
            bugReportHighlight = true;
            SetComponentsDirty((int)MainMenuGUIType.BugReportSprite);
            return true;
        }
        return false;
    }

    private bool OnBugReportClick(MainMenuButtonGUIComponent guiComp)
    {
        if ((MenuState == MainMenuState.Main) && !tutorialPopup.IsPopupActive())
        {
            // The state changes at once so further clicks are blocked during the one frame before
            // the GUI shows.
            MenuState = MainMenuState.BugReport;
            StartCoroutine(ShowBugReport());

            SetAllComponentsDirty();
            return true;
        }
        return false;
    }
    #endregion

    #region help_button_controls
    private bool OnHelpHover(MainMenuButtonGUIComponent guiComp)
    {
        if (MenuState == MainMenuState.Main) 
        {
            helpHighlight = true;
            // Help hover dirties everything, unlike the other hovers which dirty only their own
            // components.
            SetAllComponentsDirty();
            return true;
        }
        return false;
    }

    private bool OnHelpClick(MainMenuButtonGUIComponent guiComp)
{
        if (MenuState == MainMenuState.Main)
        {
            tutorialPopup.ShowPopup(TutorialPopupManager.TutorialPopupType.BugReport, 0);
            SetAllComponentsDirty();
            return true;
        }
        return false;
    }
    #endregion

    #region open_sub_menu
    // show bug report menu
    private IEnumerator ShowBugReport()
    {
        // The submenu opens at the end of the frame, after this frame's click has been handled, so
        // that click doesn't also reach it.
        yield return new WaitForEndOfFrame();

        BugReportGui.ShowGUI();
    }

    // show new profile creation menu
    public void OnNewGameClick()
    {
        MenuState = MainMenuState.CharacterCreation;
        StartCoroutine(ShowNewGame());
    }
    private IEnumerator ShowNewGame()
    {
        yield return new WaitForEndOfFrame();

        CharacterCreationGUI.ShowGUI();
    }


    // show load menu
    public void OnLoadGameClick()
    {
        MenuState = MainMenuState.LoadGame;
        StartCoroutine(ShowLoadGame());
    }
    private IEnumerator ShowLoadGame()
    {
        yield return new WaitForEndOfFrame();

        // true opens the load screen and false opens the save screen.
        LoadGUI.Show(true);
    }

    // open saving menu
    public void OnSaveGameClick()
    {
        MenuState = MainMenuState.SaveGame;
        StartCoroutine(ShowSaveGame());
    }
    private IEnumerator ShowSaveGame()
    {
        yield return new WaitForEndOfFrame();

        LoadGUI.Show(false);
    }

    // show options menu
    public void OnOptionsClick()
    {
        MenuState = MainMenuState.Options;
        StartCoroutine(ShowOptions());
    }
    private IEnumerator ShowOptions()
    {
        yield return new WaitForEndOfFrame();

        OptionsGUI.ShowGUI();
    }

    // show credits menu
    public void OnCreditsClick()
    {
        // Credits reuse the Options state, so menu input stays blocked while they are shown.
        MenuState = MainMenuState.Options;
        Credits.Show();
        backActive = true;
    }
    #endregion

    #region menu_items_functions
    // resume game
    public void OnResumeClick()
    {
        HideGUI();
    }
    // quit to main menu
    public void OnMainMenuClick()
    {
        // The state is set first so popup button 1 knows it should load the main menu.
        MenuState = MainMenuState.BackToMenu;

        // iron man version propably can't save
        if(gameDB.Ironman)
        {
            if(CanSaveGame())
            {
                // save and then go back to main menu
                loadSaveManager.SaveIronman();
                Singleton<LevelManager>.Instance.ResetAndLoadLevel(LevelManager.LevelType.MainMenu);
            } else
            {
                // inform player what's happening
                PopupManager.ShowPopup(GenericPopupManager.PopupType.QuitDeleteIronman, this);
            }

        } else // force exit ok
        {
            PopupManager.ShowPopup(GenericPopupManager.PopupType.QuitGame, this);
        }
    }

    // quit game
    public void OnQuitClick()
    {
        MenuState = MainMenuState.Quit;
        if(gameDB.Ironman)
        {
            // save and then quit
            if (CanSaveGame())
            {
                // Same steps as confirming quit in the popup, minus the confirmation; isQuitting
                // then blocks all further input.
                loadSaveManager.SaveIronman();
                OnBack();
                VersionManager versionManager = FindObjectOfType<VersionManager>();
                versionManager.OnQuit();
                splashScreenManager.Quit();
                isQuitting = true;
            }
            else  // or inform player can't quit right now
            {
                PopupManager.ShowPopup(GenericPopupManager.PopupType.QuitDeleteIronman, this);
            }
        } else if(bugReportManager.Issues.FirstOrDefault(i => i.Processing) != null) // can't close working window, not ironman
        {
            PopupManager.ShowPopup(GenericPopupManager.PopupType.CancelReport, this);
        } else // or fall through to confirmation
        {
            PopupManager.ShowPopup(GenericPopupManager.PopupType.QuitGame, this);
        }
    }
    #endregion

    #region alert_popup_controls
    /// <summary>
    /// Popup confirm; the action depends on the MenuState set by the menu item that opened the
    /// popup.
    /// </summary>
    private void OnPopupButton1()
    {
        if(MenuState == MainMenuState.BackToMenu)
        {
            Singleton<LevelManager>.Instance.ResetAndLoadLevel(LevelManager.LevelType.MainMenu);
        } else if(MenuState == MainMenuState.Quit)
        {
            OnBack();
            VersionManager versionManager = FindObjectOfType<VersionManager>();
            versionManager.OnQuit();
            splashScreenManager.Quit();
            isQuitting = true;
        }
    }

    /// <summary>
    /// Popup cancel always returns to the main state and clears the selection.
    /// </summary>
    private void OnPopupButton2()
    {
        OnBack();
    }
    #endregion

    /// <summary>
    /// Fresh, all items unselected, menu opened
    /// </summary>
    protected override void Init()
    {
        itemHighlight = -1;
        itemSelected = -1;
        backActive = false;
        MenuState = MainMenuState.Main;

        // hide additional highlights
        ItemHighlightObject.SetActive(false);

        // reset UI
        SetAllComponentsDirty();
    }

    // hotkeys - during combat ESC works differently, it shouldn't work at all during Tutorial
    private void LateUpdate()
    {
        // Read every frame even when unused, so the hotkey value comes from this frame.
        bool keyPress = Singleton<HotkeyManager>.Instance.IsCommandActivated(OptionsDB.HotkeyEvent.OptionsMenu);
        if(CanShowMenu()
           && keyPress
           && !tutorialPopup.IsPopupActive()
           && !isQuitting)
        {
            if (GUIObjects[0].activeInHierarchy)
            {
                // ESC closes the menu only from the main state; submenus ignore it.
                if (MenuState == MainMenuState.Main)
                {
                    HideGUI();
                }
            }
            else
            {
                if (simEventManager != null)
                {
                    // The simulation pauses and its pause stack is cleared before the menu shows,
                    // so the menu always opens paused.
                    simEventManager.SetPause(true);
                    simEventManager.ClearPauseStack();
                }
                ShowGUI();
            }
        }

        // XOR detects any change in reporting state, so the text is redrawn only on transitions.
        if (isReporting ^ bugReportManager.IsReporting())
        {
            SetComponentsDirty((int)MainMenuGUIType.BugReportText);
            isReporting = bugReportManager.IsReporting();
        }
    }
}
