/*
 * Polls hotkeys each frame and forwards quick save and quick load to the save manager. Both are
 * skipped while the options menu is capturing a hotkey, and both are refused in ironman mode.
 * Saving is allowed in a harbor, in navigation only when the simulation event manager permits it,
 * and in no other level type.
 */
using UnityEngine;

public class QuickSaveManager : MonoBehaviour
{
    public SwitchPhaseManager SaveManager;

    MainMenuOptionsGUIManager optionsGui;

    private void OnLevelLoaded() {
        // May stay null if the scene has no options menu, which Update checks before using it.
        optionsGui = FindObjectOfType<MainMenuOptionsGUIManager>();
    }

    [ContextMenu("Test Save")]
    void QuickSave() {
        SaveManager.QuickSave();
    }

    [ContextMenu("Test Load")]
    void QuickLoad() {
        SaveManager.QuickLoad();
    }

    bool CanSave() {
        if (LevelManager.Instance.gameDB.Ironman) {
            return false;
        }
        if (LevelManager.Instance.CurrentLevelType == LevelManager.LevelType.Harbor) {
            return true;
        }
        else if (LevelManager.Instance.CurrentLevelType == LevelManager.LevelType.Navigation) {
            // Looked up on every call, so a navigation level must contain a
            // SimulationEventManager.
            SimulationEventManager simEventManager = FindObjectOfType<SimulationEventManager>();
            return simEventManager.CanSaveGame();
        }
        else {
            return false;
        }
    }

    void Update() {
        // quick save disabled in ironman mode
        if (optionsGui != null && optionsGui.IsSettingHotkey()) {
            return;
        }
        else if (Singleton<HotkeyManager>.Instance.IsCommandActivated(OptionsDB.HotkeyEvent.QuickSave) && CanSave()) {
            QuickSave();
        }
        else if (Singleton<HotkeyManager>.Instance.IsCommandActivated(OptionsDB.HotkeyEvent.QuickLoad) && !LevelManager.Instance.gameDB.Ironman) {
            QuickLoad();
        }
    }
}
