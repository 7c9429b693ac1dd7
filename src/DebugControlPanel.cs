/*
 * Runs an in-game debug panel, drawn with immediate-mode GUI, that edits captain level and cash,
 * modifier visibility, hotkey event IDs and custom combat settings. Opening the panel, by
 * ShowPanel or by the key in Update, fetches both databases from DBUtils, and LoadInfo copies
 * their values into the string and index fields. The draw methods called from OnGUI edit those
 * fields every frame. Apart from the modifier Apply button, nothing reaches the databases until
 * SaveInfo checks every input and then writes them all. That happens when the panel is closed by
 * key or saved to file. A failed save keeps the panel open and shows an error label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class DebugControlPanel : MonoBehaviour
{
    /// <summary>
    /// Pressing this key in Update opens or closes the panel, unless a text field has keyboard
    /// focus.
    /// </summary>
    public KeyCode OpenCloseKey;
    /// <summary>
    /// Active exactly while the panel is open in the key path; ShowPanel also turns it on.
    /// </summary>
    public GameObject Overlay;

    private bool panelOpened;


    //GUI style
    public GUIStyle guiStyleAlignRight;

    //Game databases to show
    private GameStaticDB gameStaticDB;
    /// <summary>
    /// Fetched again from DBUtils on every open and key press, because LoadInfo and SaveInfo
    /// dereference both.
    /// </summary>
    private GameDB gameDB;

    //Captain
    private int captainLevelOnLoad;
    /// <summary>
    /// The captain values are edited as raw text and parsed only in SaveInfo, so invalid text just
    /// blocks saving. captainLevelOnLoad keeps the level seen at load so a save can tell whether
    /// the level changed.
    /// </summary>
    private string captainLevelStr;
    private string captainMoneyStr;

    // Modifiers
    private string idModifierToSet;
    /// <summary>
    /// Takes effect only when Apply is pressed, for the ID typed in idModifierToSet.
    /// </summary>
    private bool modifierVisible;

    //Events
    private string[] hotkeyEvents;

    //Combat test
    private string[] enemyTypes;
    /// <summary>
    /// The index fields point into the enum name arrays built in Awake, so index i is the i-th
    /// declared name of that enum.
    /// </summary>
    private int enemyTypeIndex;
    private bool singleEnemy;
    private string[] enemyAges;
    private int enemyAgeIndex;
    private string enemyLevel;
    private bool forceRandomCond;
    private string[] randomConditions;
    private int randomCondIndex;

    //Load and save config
    public string FileName;
    /// <summary>
    /// Set when a save or load reports failure; while true, DrawFooter shows a red "Error" label.
    /// </summary>
    private bool lastSaveHasError;

    private void Awake()
    {
        // Ten slots, shown as hotkeys 1 to 9 and then 0.
        hotkeyEvents = new string[10];
        enemyTypes = (string[])Enum.GetNames(typeof(NewCombatActorSpec.ActorType));
        enemyAges = (string[])Enum.GetNames(typeof(EnemiesDB.EnemyAge));
        randomConditions = (string[])Enum.GetNames(typeof(NewCombatConditionPot.ConditionPot));
        enemyLevel = "1";
    }

    /// <summary>
    /// Opens the panel without the typing check or toggle logic of Update.
    /// </summary>
    public void ShowPanel()
    {
        gameStaticDB = Singleton<DBUtils>.Instance.GameStaticDB;
        gameDB = Singleton<DBUtils>.Instance.GameDB;
        LoadInfo();

        panelOpened = true;
        Overlay.SetActive(true);
    }

    void DrawBackground()
    {
        GUI.Box(new Rect(10, 10, Screen.width - 20, Screen.height - 20), "<b>Debug Control Panel</b>");
    }

    /// <summary>
    /// Lays out the captain fields and the modifier control in their own column, as tall as the
    /// screen.
    /// </summary>
    private void DrawNewspaper(int left, int top, int width)
    {
        GUILayout.BeginArea(new Rect(left, top, width, Screen.height));
        GUILayout.BeginVertical();

        //CAPTAIN
        GUILayout.BeginHorizontal();
        GUILayout.Label("Captain Level", guiStyleAlignRight, GUILayout.Width(200));
        captainLevelStr = GUILayout.TextField(captainLevelStr);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Captain Money", guiStyleAlignRight, GUILayout.Width(200));
        captainMoneyStr = GUILayout.TextField(captainMoneyStr);
        GUILayout.EndHorizontal();

        GUILayout.Space(50);

        //MODIFIERS
        GUILayout.BeginHorizontal();
        GUILayout.Label("Modifier Visibility", guiStyleAlignRight, GUILayout.Width(200));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        idModifierToSet = GUILayout.TextField(idModifierToSet);
        modifierVisible = GUILayout.Toggle(modifierVisible, "Visible");
        // Unlike the other fields, this change goes straight into gameDB without waiting for
        // SaveInfo. Non-numeric text or an unknown ID does nothing.
        if (GUILayout.Button("Apply"))
        {
            int idMod;
            bool success = Int32.TryParse(idModifierToSet, out idMod);
            if (success)
            {
                Modifier modif = gameDB.Modifiers.Modifiers.FirstOrDefault(m => m.ID == idMod);
                if (modif != null)
                    modif.Visible = modifierVisible;
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    private void DrawEvents(int left, int top, int width)
    {
        GUILayout.BeginArea(new Rect(left, top, width, Screen.height));
        GUILayout.BeginVertical();
        for (int i = 0; i < hotkeyEvents.Length; ++i)
        {
            GUILayout.BeginHorizontal();
            // Worked example: slot i = 9 gives (9 + 1) % 10 = 0, so the labels run 1 to 9 and then
            // 0.
            GUILayout.Label("Event Hotkey " + (i + 1) % 10, guiStyleAlignRight, GUILayout.Width(150));
            hotkeyEvents[i] = GUILayout.TextField(hotkeyEvents[i]);
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    private void DrawCombat(int left, int top, int width)
    {
        GUILayout.BeginArea(new Rect(left, top, width, Screen.height));
        GUILayout.BeginVertical();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Enemy Type", guiStyleAlignRight, GUILayout.Width(150));
        // SelectionGrid returns the index of the clicked button and wraps the names three per row.
        enemyTypeIndex = GUILayout.SelectionGrid(enemyTypeIndex, enemyTypes, 3);
        GUILayout.EndHorizontal();

        GUILayout.Space(20);

        GUILayout.BeginHorizontal();
        GUILayout.Label("Creature Age", guiStyleAlignRight, GUILayout.Width(150));
        enemyAgeIndex = GUILayout.SelectionGrid(enemyAgeIndex, enemyAges, 3);
        GUILayout.EndHorizontal();

        GUILayout.Space(20);

        GUILayout.BeginHorizontal();
        GUILayout.Label("Enemy men Level", guiStyleAlignRight, GUILayout.Width(150));
        enemyLevel = GUILayout.TextField(enemyLevel);
        GUILayout.EndHorizontal();

        GUILayout.Space(20);

        GUILayout.BeginHorizontal();
        singleEnemy = GUILayout.Toggle(singleEnemy, "Single Enemy");
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        forceRandomCond = GUILayout.Toggle(forceRandomCond, "Force Random Condition");
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Forced Random Condition", guiStyleAlignRight, GUILayout.Width(150));
        randomCondIndex = GUILayout.SelectionGrid(randomCondIndex, randomConditions,4);
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    private void DrawFooter()
    {
        if (lastSaveHasError)
            GUI.Label(new Rect(Screen.width * 0.5f - 20, Screen.height - 100, 40, 30), "<b><color=#ff0000ff>Error</color></b>");

        if (GUI.Button(new Rect(Screen.width * 0.5f - 150, Screen.height - 50, 140, 40), "Load config file"))
        {
            // Load fails at once when FileName is empty.
            lastSaveHasError = !LoadInfoFromFile();
        }
        if (GUI.Button(new Rect(Screen.width * 0.5f + 10, Screen.height - 50, 140, 40), "Save config file"))
        {
            lastSaveHasError = !SaveInfoToFile();
        }
    }

    void OnGUI()
    {
        if (panelOpened)
        {
            DrawBackground();
            // Columns for a 1920-pixel screen: this one at 10 and 538 wide, events at 576 and 346
            // wide, combat at 960 and 922 wide, all inside the background box.
            DrawNewspaper(10, 40, Mathf.RoundToInt(Screen.width * 0.28f));
            DrawEvents(Mathf.RoundToInt(Screen.width * 0.30f), 40, Mathf.RoundToInt(Screen.width * 0.18f));
            DrawCombat(Mathf.RoundToInt(Screen.width * 0.50f), 40, Mathf.RoundToInt(Screen.width * 0.48f));
            DrawFooter();
        }
    }

    /// <summary>
    /// Fills the edit fields from the databases. Both databases must already be set.
    /// </summary>
    private void LoadInfo()
    {
        captainLevelStr = Singleton<DBUtils>.Instance.GetCaptainLevel().ToString();
        captainLevelOnLoad = Singleton<DBUtils>.Instance.GetCaptainLevel();
        captainMoneyStr = gameDB.Captain.Cash.ToString();

        idModifierToSet = "0";

        // HotkeyEventsID must hold no more than the ten slots of hotkeyEvents.
        for (int i = 0; i < gameStaticDB.Debug.HotkeyEventsID.Length; ++i)
        {
            hotkeyEvents[i] = gameStaticDB.Debug.HotkeyEventsID[i].ToString();
        }
        // Empties the leftover slots so text from an earlier session does not remain.
        for (int i = gameStaticDB.Debug.HotkeyEventsID.Length; i < hotkeyEvents.Length; ++i)
        {
            hotkeyEvents[i] = string.Empty;
        }

        // Matches the stored enum by its name; IndexOf gives -1 when the name is not found.
        enemyTypeIndex = enemyTypes.ToList().IndexOf(gameStaticDB.Debug.CustomCombatEnemyType.ToString());
        singleEnemy = gameStaticDB.Debug.CustomCombatSingleEnemy;
        enemyAgeIndex = enemyAges.ToList().IndexOf(gameStaticDB.Debug.CustomCombatEnemyAge.ToString());
        enemyLevel = gameStaticDB.Debug.CustomCombatEnemyLevel.ToString();
        forceRandomCond = gameStaticDB.Debug.CustomCombatForceRandomCondition;
        randomCondIndex = randomConditions.ToList().IndexOf(gameStaticDB.Debug.CustomCombatRandomCondition2.ToString());
   }

    /// <summary>
    /// Checks every input first and returns false before any write if one fails, so a failed save
    /// changes nothing. Only then does it commit to gameDB and gameStaticDB. The level must be from
    /// 1 to the length of the XP table; with a 10-entry table, level 3 sets XP to
    /// XPNeededForLevel[2].
    /// </summary>
    private bool SaveInfo()
    {
        //Captain level
        int level;
        bool success = Int32.TryParse(captainLevelStr, out level);
        if (!success) return false;
        if (level < 1 || level > gameStaticDB.CaptainInfo.XPNeededForLevel.Length)
            return false;

        //Captain money
        int money;
        success = Int32.TryParse(captainMoneyStr, out money);
        if (!success) return false;
        if (money < 0)
            return false;

        // Event IDs are checked only when an EventsData exists in the scene. Empty slots always
        // pass.
        EventsData eventsData = FindObjectOfType<EventsData>();
        if (eventsData != null)
        {
            for (int i = 0; i < hotkeyEvents.Length; ++i)
            {
                if (hotkeyEvents[i] != string.Empty && eventsData.Events.FirstOrDefault(e => e.ID == hotkeyEvents[i]) == null)
                    return false;
            }
        }

        int enemyLev;
        success = Int32.TryParse(enemyLevel, out enemyLev);
        if (!success) return false;

        // XP is overwritten only when the level was changed, so saving an unchanged level keeps
        // the captain's current XP.
        if (level != captainLevelOnLoad)
            gameDB.Captain.XP = gameStaticDB.CaptainInfo.XPNeededForLevel[level - 1];
        gameDB.Captain.Cash = money;

        gameStaticDB.Debug.HotkeyEventsID = new string[hotkeyEvents.Length];
        for (int i = 0; i < hotkeyEvents.Length; ++i)
        {
            gameStaticDB.Debug.HotkeyEventsID[i] = hotkeyEvents[i];
        }

        // The selected index picks a CombatActorSpec.ActorType value for the first field. Its name
        // is then parsed into the NewCombatActorSpec type for the second field.
        var actorTypes = (CombatActorSpec.ActorType[])Enum.GetValues(typeof(CombatActorSpec.ActorType));
        gameStaticDB.Debug.CustomCombatEnemyType = actorTypes[enemyTypeIndex];
        gameStaticDB.Debug.CustomCombatEnemyType2 = (NewCombatActorSpec.ActorType)Enum.Parse(typeof(NewCombatActorSpec.ActorType), actorTypes[enemyTypeIndex].ToString());

        gameStaticDB.Debug.CustomCombatSingleEnemy = singleEnemy;

        var ages = (EnemiesDB.EnemyAge[])Enum.GetValues(typeof(EnemiesDB.EnemyAge));
        gameStaticDB.Debug.CustomCombatEnemyAge = ages[enemyAgeIndex];

        gameStaticDB.Debug.CustomCombatEnemyLevel = enemyLev;

        gameStaticDB.Debug.CustomCombatForceRandomCondition = forceRandomCond;

        var randomConditions = (NewCombatConditionSpec.ConditionType[])Enum.GetValues(typeof(NewCombatConditionSpec.ConditionType));
        // The selected index picks a ConditionType value, whose name is parsed and cast into the
        // ConditionPot field.
        gameStaticDB.Debug.CustomCombatRandomCondition2 = (NewCombatConditionPot.ConditionPot)Enum.Parse(typeof(NewCombatConditionSpec.ConditionType), randomConditions[randomCondIndex].ToString());

        return true;
    }

    /// <summary>
    /// First reloads everything from the databases, then replaces the hotkey and combat fields from
    /// the CSV. Column 0 holds event IDs and column 1 holds the six combat values, in the order
    /// SaveInfoToFile writes them. Nothing is committed here; the loaded values take effect at the
    /// next successful SaveInfo. Int32.Parse and Boolean.Parse throw on cells that don't parse.
    /// </summary>
    private bool LoadInfoFromFile()
    {
        if (FileName == string.Empty)
            return false;

        LoadInfo();

        string fileContent = System.IO.File.ReadAllText(FileName);

        var csvGrid = ExtensionMethods.SplitCsvGrid(fileContent);

        //Events
        hotkeyEvents = new string[10];
        for (int i = 0; i < csvGrid.GetUpperBound(0); ++i)
        {
            hotkeyEvents[i] = csvGrid[i, 0];
        }

        //Combat
        enemyTypeIndex = Int32.Parse(csvGrid[0, 1]);
        singleEnemy = Boolean.Parse(csvGrid[1, 1]);
        enemyAgeIndex = Int32.Parse(csvGrid[2, 1]);
        enemyLevel = csvGrid[3, 1];
        forceRandomCond = Boolean.Parse(csvGrid[4, 1]);
        randomCondIndex = Int32.Parse(csvGrid[5, 1]);

        return true;
    }

    /// <summary>
    /// Commits to the databases through SaveInfo first, so a failed check writes no file. Combat
    /// choices are stored as grid indices, so a saved file depends on the order in which the enums
    /// are declared.
    /// </summary>
    private bool SaveInfoToFile()
    {
        if (FileName == string.Empty)
            return false;

        if (!SaveInfo())
            return false;

        List<List<string>> lists = new List<List<string>>();

        //EVENTS
        List<string> eventsList = new List<string>();
        eventsList.AddRange(hotkeyEvents);
        lists.Add(eventsList);

        //COMBAT TEST
        List<string> debugList = new List<string>();
        debugList.Add(enemyTypeIndex.ToString());
        debugList.Add(singleEnemy.ToString());
        debugList.Add(enemyAgeIndex.ToString());
        debugList.Add(enemyLevel);
        debugList.Add(forceRandomCond.ToString());
        debugList.Add(randomCondIndex.ToString());
        lists.Add(debugList);

        //Write down to file
        string csv = Utils.GetCSVFromLists(lists);
        System.IO.File.WriteAllText(FileName, csv);

        return true;
    }

    void Update()
    {
        // The key is ignored while any KeyboardInputManager reports typing, so typing that key
        // into a field does not toggle the panel.
        if (Input.GetKeyDown(OpenCloseKey))
        {
            KeyboardInputManager[] keyboardManagers = FindObjectsOfType<KeyboardInputManager>();
            var kin = keyboardManagers.FirstOrDefault(k => k.IsUserTyping());
            if (kin != null)
                return;
            
            gameStaticDB = Singleton<DBUtils>.Instance.GameStaticDB;
            gameDB = Singleton<DBUtils>.Instance.GameDB;

            if (panelOpened)
            {
                // Closing requires a successful save; on failure the panel stays open with the
                // error label.
                lastSaveHasError = !SaveInfo();
                if (lastSaveHasError)
                    return;
            }
            else
                LoadInfo();

            panelOpened = !panelOpened;
            Overlay.SetActive(panelOpened);
        }
    }

}
