/*
 * Moves the game between levels by always passing through the Loading level, and saves and loads
 * the game state held in gameDB. SwitchLevel or LoadGameFromFile records the target and loads
 * Loading; when that level arrives, OnLevelWasLoaded frees unused assets, reads the save into
 * gameDB if a load is pending, then loads the real target. The switchingLevel and loadingGame
 * flags refuse a second switch until a level other than Loading finishes loading, which clears
 * them. Save names are fixed prefixes with zero-padded numbers.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Linq;
using System.Collections.Generic;

public class SwitchPhaseManager : MonoBehaviour
{
    public GameDB gameDB;

    /// <summary>
    /// Target level to load after the Loading level; NoLevel until a switch is requested.
    /// </summary>
    LevelManager.LevelType nextLevel = LevelManager.LevelType.NoLevel;
    bool loadingGame = false;

    public int MaxAutoSaves = 2;
    public int MaxSaves = 1000;

    public static readonly string AutoSavePrefix = "AutoSave_";
    public static readonly string QuickSavePrefix = "QuickSave";
    public static readonly string SavePrefix = "Save_";
    public static readonly string IronmanSavePrefix = "IronManSave_";

    bool switchingLevel = false;

    /// <summary>
    /// Path of the last file loaded, or of the ironman save in use; SaveIronman and DeleteIronman
    /// act on it.
    /// </summary>
    string lastFileLoaded = null;

    IEnumerator OnLevelWasLoaded()
    {
        // Acts only when this object requested the switch and Loading is now the current level;
        // any other level load ends the switch and clears both flags.
        if (switchingLevel && Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Loading)
        {
            yield return new WaitForEndOfFrame();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            yield return new WaitForEndOfFrame();

            if (loadingGame)
            {
                Utils.LoadObjectFromFileWithMeta<GameDB>(ref gameDB, lastFileLoaded);
                gameDB.FromSaveGame = true;

                // The target is recomputed from the loaded data: no current city means Navigation,
                // otherwise Harbor.
                nextLevel = gameDB.CurrentCity == CityDB.CityID.NoCity ? LevelManager.LevelType.Navigation : LevelManager.LevelType.Harbor;

                System.GC.Collect();
                yield return new WaitForEndOfFrame();
            }

            Singleton<LevelManager>.Instance.LoadLevel(nextLevel, false, true, true);

        }
        else
        {
            switchingLevel = false;
            loadingGame = false;
        }
    }

    public LevelManager.LevelType GetNextLevel()
    {
        // Reports NoLevel when no switch is pending; during a load the level is derived from
        // gameDB's current city.
        if (!switchingLevel)
        {
            return LevelManager.LevelType.NoLevel;
        }
        if (loadingGame)
        {
            return gameDB.CurrentCity == CityDB.CityID.NoCity ? LevelManager.LevelType.Navigation : LevelManager.LevelType.Harbor;
        }
        else
        {
            return nextLevel;
        }
    }

    public void ResetLastLoadedFile()
    {
        lastFileLoaded = null;
    }
    public void SaveGameToFile(string fileName)
    {
        Singleton<LevelManager>.Instance.NotifyGameSaving();
        Utils.SaveObjectToFileWithMeta<GameDB>(gameDB, fileName);
    }

    string[] GetAutosaveFileNames()
    {
        var names = new List<string>();
        for (int i = 0; i < MaxAutoSaves; ++i)
        {
            // Example: with MaxAutoSaves 2 the names are AutoSave_00.save and AutoSave_01.save.
            var name = AutoSavePrefix + i.ToString("D2") + ".save";
            names.Add(name);
        }
        return names.ToArray();
    }

    public void AutosaveGame()
    {
        string[] fileNames = GetAutosaveFileNames();
        // Slots are filled in order; once all exist, the one with the oldest last write time is
        // overwritten, so the slots rotate.
        var freeSave = fileNames.FirstOrDefault(f => !File.Exists(f));
        if (freeSave != null)
        {
            SaveGameToFile(freeSave);
        }
        else
        {
            var oldestSaveFiles = fileNames.OrderBy(f => File.GetLastWriteTime(f));
            var chosen = oldestSaveFiles.ToArray();

            SaveGameToFile(chosen[0]);
        }

        var gui = FindObjectOfType<LoadSaveGUIManager>();
        gui.GameSavedHandler.DoAction();
    }

    string GetQuickSaveName()
    {
        return QuickSavePrefix + ".save";
    }

    public void QuickSave()
    {
        SaveGameToFile(GetQuickSaveName());
        var gui = FindObjectOfType<LoadSaveGUIManager>();
        gui.GameSavedHandler.DoAction();
    }

    public void QuickLoad()
    {
        LoadGameFromFile(GetQuickSaveName());
    }

    public void SaveIronman()
    {
        // With no file loaded yet, or one not ending in .save, a fresh ironman name is picked and
        // kept, so later ironman saves reuse that file.
        if (lastFileLoaded == null || !lastFileLoaded.EndsWith(".save"))
        {
            lastFileLoaded = GetIronmanSaveName();
        }

        SaveGameToFile(lastFileLoaded);
    }

    public void DeleteIronman()
    {
        // Deletes only the file tracked as last loaded or saved, and only when its name ends in
        // .save.
        if (lastFileLoaded != null && lastFileLoaded.EndsWith(".save"))
        {
            File.Delete(lastFileLoaded);
        }
    }

    public string GetNewSaveName()
    {
        // Returns the first unused name from Save_000.save upward, stopping before MaxSaves
        // (Save_999.save with the default 1000), or null when all are taken.
        for (int i = 0; i < MaxSaves; ++i)
        {
            var path = SavePrefix + i.ToString("D3") + ".save";
            if (!File.Exists(path))
            {
                return path;
            }
        }
        return null;
    }

    public string GetIronmanSaveName()
    {
        // Same scan as GetNewSaveName, with the ironman prefix.
        for (int i = 0; i < MaxSaves; ++i)
        {
            var path = IronmanSavePrefix + i.ToString("D3") + ".save";
            if (!File.Exists(path))
            {
                return path;
            }
        }
        return null;
    }

    public bool LoadGameFromFile(string fileName)
    {
        // A missing file returns false and leaves every field unchanged.
        if (!File.Exists(fileName))
        {
            return false;
        }

        lastFileLoaded = fileName;
        loadingGame = true;

        // This target comes from gameDB before the file is read; OnLevelWasLoaded recomputes it
        // once the save is loaded.
        LevelManager.LevelType newLevelType = gameDB.CurrentCity == CityDB.CityID.NoCity ? LevelManager.LevelType.Navigation : LevelManager.LevelType.Harbor;

        SwitchLevelImmediate(newLevelType);

        return true;
    }

    public bool IsLoading()
    {
        return loadingGame;
    }

    void SwitchLevelImmediate(LevelManager.LevelType level)
    {
        switchingLevel = true;
        nextLevel = level;
        Singleton<LevelManager>.Instance.LoadLevel(LevelManager.LevelType.Loading, false, !loadingGame, false);
    }

    public bool SwitchLevel(LevelManager.LevelType level)
    {
        // Refuses a new switch while a load or switch is still pending.
        if (loadingGame || switchingLevel)
        {
            return false;
        }

        SwitchLevelImmediate(level);
        return true;
    }

    void ListLoadedGameObjects()
    {
        // Debug listing: logs the index and name of each loaded GameObject, skipping unnamed ones,
        // then the total count including them.
        UnityEngine.Object[] objList = Resources.FindObjectsOfTypeAll(typeof(GameObject));
        string str = string.Empty;
        for (int j = 0; j < objList.Length; j++)
        {
            if (objList[j].name == string.Empty)
            {
                continue;
            }
            str += j + ". " + objList[j].name + "\n";
        }
        Debug.Log(str);
        Debug.Log("GameObjects: " + objList.Length);
    }

    void ListLoadedComponents()
    {
        // Same listing for MonoBehaviour instances.
        UnityEngine.Object[] objList = Resources.FindObjectsOfTypeAll(typeof(MonoBehaviour));
        string str = string.Empty;
        for (int j = 0; j < objList.Length; j++)
        {
            if (objList[j].name == string.Empty)
            {
                continue;
            }
            str += j + ". " + objList[j].name + "\n";
        }
        Debug.Log(str);
        Debug.Log("Monobehaviours: " + objList.Length);
    }
}
