/*
 * Drives the game-over screen. ShowGameOver only records the condition and parameter and raises a
 * pending flag. LateUpdate waits until the simulation event manager allows it, deletes the ironman
 * save in ironman mode, then shows the GUI and marks it opened. ShowGUI pauses the simulation,
 * swaps the visible objects, builds the description through StringsHandler and marks every
 * component dirty, and UpdateGUIComponent refreshes each one by its ID. Button components report
 * hover and click here: the highlighted object decides sprites and text colours, Load opens the
 * load GUI outside ironman mode, and Quit returns to the main menu.
 */
using System;
using UnityEngine;
using System.Linq;
public class GameOverGUIManager : GUIManager
{
    /// <summary>
    /// These values are matched against each component's ID, which the game-over components return
    /// as (int)GUIType. The numbers must therefore stay in step with the GUIType set on each
    /// component.
    /// </summary>
    public enum GameOverGUIType : int
    {
        Image               = 0,
        Description         = 1,
        LoadButton          = 2,
        QuitButton          = 3,
        QuitText            = 4,
        LoadText            = 5,
        CaptainName         = 6,
        CaptainNickName     = 7
    }

    public GameObject GUIObject;
    public GameObject GUIBackgroundObject;
    public GameObject GUILoadBackgroundObject;
    public GameOverStringsHandler StringsHandler;
    public LoadSaveGUIManager LoadGUI;
    public GameOverCaptainNameHandler TitlesHandler;

    [HideInInspector]
    public GameOverSpecsDB.GameOverCondition GameOverType;
    private int                 gameOverParameter;
    private String description;
    /// <summary>
    /// show is a pending request that LateUpdate consumes. opened stays true once the screen has
    /// appeared, and it is what IsShown reports.
    /// </summary>
    private bool show = false;
    private bool opened = false;

    /// <summary>
    /// Holds the object of the button under the pointer, or null. The update methods compare it
    /// with their own component's object to choose the active or inactive look.
    /// </summary>
    private GameObject highlight;

    private SimulationEventManager simEventManager;

    private SwitchPhaseManager saveManager;

    /// <summary>
    /// Tooltip keys for GetTooltip: 00 is the usable Load button, 01 is Quit, and 02 is the Load
    /// button in ironman mode.
    /// </summary>
    private int tp_GAMEOVER_00 = "GAMEOVER_00".GetHashCode();
    private int tp_GAMEOVER_01 = "GAMEOVER_01".GetHashCode();
    private int tp_GAMEOVER_02 = "GAMEOVER_02".GetHashCode();

	/// <summary>
	/// ShowGUI and LateUpdate both use these two managers, so this lookup must happen before a game
	/// over is shown.
	/// </summary>
	protected override void OnLevelLoaded()
	{
		base.OnLevelLoaded();
		simEventManager = FindObjectOfType<SimulationEventManager>();
		saveManager = FindObjectOfType<SwitchPhaseManager>();
	}

    public void ShowGameOver(GameOverSpecsDB.GameOverCondition gameOver, int parameter = 0)
    {
        this.GameOverType       = gameOver;
        this.gameOverParameter  = parameter;
        this.show               = true;
    }

    /// <summary>
    /// Runs ShowGUI again only after the screen has opened. This reactivates the objects that
    /// HideForLoadGUI turned off and rebuilds the description.
    /// </summary>
    public void OnBack()
    {
        if (IsShown())
        {
            ShowGUI();
            SetAllComponentsDirty();
        }
    }
    public bool IsShown()
    {
        return this.opened;
    }

    #region GUI override
    /// <summary>
    /// Init runs before base.ShowGUI, so the description is already built by then.
    /// </summary>
    public override void ShowGUI()
    {
        this.simEventManager.SetPause(true);
        this.GUIObject.SetActive(true);
        this.GUIBackgroundObject.SetActive(true);
        this.GUILoadBackgroundObject.SetActive(false);
        this.Init();
        base.ShowGUI();
    }

    private void HideForLoadGUI()
    {
        this.GUIObject.SetActive(false);
        this.GUIBackgroundObject.SetActive(false);
        this.GUILoadBackgroundObject.SetActive(true);
    }

    private void UpdateImage(GameOverSpriteGUIComponent guiComp)
    {
        guiComp.Change(Singleton<DBUtils>.Instance.GetNavigationCaptainPortrait());
    }

    private void UpdateDescription(GameOverTextGUIComponent guiComp)
    {
        guiComp.Change(this.description);
    }

    /// <summary>
    /// In ironman mode the disabled sprite is shown whatever the highlight; OnLoadHover never sets
    /// the highlight in that mode.
    /// </summary>
    private void UpdateLoadButton(GameOverButtonGUIComponent guiComp)
    {
        if (this.gameDB.Ironman)
        {
            guiComp.Change(GameOverGUISingleton.Instance.DisabledButtonSprite);
            guiComp.SetTooltipText(GetTooltip(this.tp_GAMEOVER_02));
        }
        else
        {
            guiComp.Change(this.highlight == guiComp.gameObject ? GameOverGUISingleton.Instance.ActiveButtonSprite : GameOverGUISingleton.Instance.InactiveButtonSprite);
            guiComp.SetTooltipText(GetTooltip(this.tp_GAMEOVER_00));
        }
    }

    private void UpdateLoadText(GameOverTextGUIComponent guiComp)
    {
        if (this.gameDB.Ironman)
            guiComp.ChangeColor(GameOverGUISingleton.Instance.DisabledButtonTextColor);
        else
            guiComp.ChangeColor(this.highlight == guiComp.gameObject ? GameOverGUISingleton.Instance.ActiveButtonTextColor : GameOverGUISingleton.Instance.InactiveButtonTextColor);

        
    }

    private void UpdateQuitButton(GameOverButtonGUIComponent guiComp)
    {
        guiComp.Change(this.highlight == guiComp.gameObject ? GameOverGUISingleton.Instance.ActiveButtonSprite : GameOverGUISingleton.Instance.InactiveButtonSprite);
        guiComp.SetTooltipText(GetTooltip(this.tp_GAMEOVER_01));
    }

    private void UpdateQuitText(GameOverTextGUIComponent guiComp)
    {
        guiComp.ChangeColor(this.highlight == guiComp.gameObject ? GameOverGUISingleton.Instance.ActiveButtonTextColor : GameOverGUISingleton.Instance.InactiveButtonTextColor);
    }

    private void UpdateCaptainName(GameOverTextGUIComponent guiComp)
    {
        guiComp.Change(String.Format(GameOverGUISingleton.Instance.CaptainNamePattern, this.gameDB.Captain.Name));
    }

    private void UpdateCaptainNickName(GameOverTextGUIComponent guiComp)
    {
        var title = TitlesHandler.GetCaptainTitle();
        // First throws if no CaptainTitles entry matches the title that the handler returns.
        guiComp.Change(gameStaticDB.GameOverSpecs.CaptainTitles.First(c => c.Type == title).Title);
    }

    protected override void UpdateGUIComponent(TaggedGUIComponent comp)
    {
        switch (comp.ID)
        {
            case (int)GameOverGUIType.Image: UpdateImage((GameOverSpriteGUIComponent)comp.component);   break;
            case (int)GameOverGUIType.Description: UpdateDescription((GameOverTextGUIComponent)comp.component);   break;
            case (int)GameOverGUIType.LoadButton: UpdateLoadButton((GameOverButtonGUIComponent)comp.component);   break;
            case (int)GameOverGUIType.LoadText: UpdateLoadText((GameOverTextGUIComponent)comp.component); break;
            case (int)GameOverGUIType.QuitButton: UpdateQuitButton((GameOverButtonGUIComponent)comp.component);   break;
            case (int)GameOverGUIType.QuitText: UpdateQuitText((GameOverTextGUIComponent)comp.component); break;
            case (int)GameOverGUIType.CaptainName: UpdateCaptainName((GameOverTextGUIComponent)comp.component); break;
            case (int)GameOverGUIType.CaptainNickName: UpdateCaptainNickName((GameOverTextGUIComponent)comp.component); break;
			default: break;
        }
    }

    /// <summary>
    /// Dirties the four button parts only when something was highlighted, so hovering empty space
    /// again causes no redraw.
    /// </summary>
    protected override void OnHoverNothing()
    {
        if (this.highlight != null)
        {
            this.highlight = null;
            this.SetComponentsDirty((int)GameOverGUIType.LoadButton);
            this.SetComponentsDirty((int)GameOverGUIType.LoadText);
            this.SetComponentsDirty((int)GameOverGUIType.QuitButton);
            this.SetComponentsDirty((int)GameOverGUIType.QuitText);
        }
    }

    /// <summary>
    /// Returns true when the hover was handled. A Load hover in ironman mode returns false and
    /// leaves the highlight unchanged.
    /// </summary>
    public bool OnHover(GameOverButtonGUIComponent guiComp)
    {
        switch (guiComp.GUIType)
        {
            case GameOverGUIType.LoadButton: return OnLoadHover(guiComp);
            case GameOverGUIType.QuitButton: return OnQuitHover(guiComp);
            default: return false;
        }
    }

    public bool OnClick(GameOverButtonGUIComponent guiComp)
    {
        switch (guiComp.GUIType)
        {
            case GameOverGUIType.LoadButton: return OnLoadClick();
            case GameOverGUIType.QuitButton: return OnQuitClick();
            default: return false;
        }
    }

    //Click handling
    private bool OnQuitHover(GameOverButtonGUIComponent guiComp)
    {
        this.highlight = guiComp.gameObject;
        this.SetComponentsDirty((int)GameOverGUIType.QuitButton);
        this.SetComponentsDirty((int)GameOverGUIType.QuitText);

        return true;
    }

    private bool OnLoadHover(GameOverButtonGUIComponent guiComp)
    {
        if (!this.gameDB.Ironman)
        {
            this.highlight = guiComp.gameObject;
            this.SetComponentsDirty((int)GameOverGUIType.LoadButton);
            this.SetComponentsDirty((int)GameOverGUIType.LoadText);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hides the game-over objects before showing the load GUI; OnBack reverses this.
    /// </summary>
    private bool OnLoadClick()
    {
        if (!this.gameDB.Ironman)
        {
            this.HideForLoadGUI();
            this.LoadGUI.Show(true);
            return true;
        }
        return false;
    }

    private bool OnQuitClick()
    {
        // Quit always succeeds and resets to the main menu in every mode.
        Singleton<LevelManager>.Instance.ResetAndLoadLevel(LevelManager.LevelType.MainMenu);
        return true;
    }
    #endregion


    protected override void UpdateAllGUIComponents()
    {
        
    }

    protected override void Init()
    {
        this.description = this.StringsHandler.GetDescription(this.GameOverType, this.gameOverParameter);
        this.SetAllComponentsDirty();
    }

    /// <summary>
    /// show is cleared after one display, so each ShowGameOver call opens the screen at most once.
    /// In ironman mode the ironman save is deleted before the screen appears, which matches the
    /// disabled Load button.
    /// </summary>
    private void LateUpdate()
    {
        if (this.show && this.simEventManager.CanShowGameOver())
        {
			if (this.gameDB.Ironman) 
			{
				this.saveManager.DeleteIronman();    
			}
			this.ShowGUI();

            this.show = false;
            this.opened = true;
        }
    }
}
