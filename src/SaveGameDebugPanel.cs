/*
 * Debug IMGUI panel opened and closed by a key. It lists .save files in the working directory and
 * lets the user pick or type a name, then save or load through SwitchPhaseManager. Each toggle
 * clears the name, shows or hides the overlay and refreshes the list. The key is ignored while any
 * KeyboardInputManager reports typing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class SaveGameDebugPanel : MonoBehaviour
{
    public SwitchPhaseManager SaveManager;
    public KeyCode OpenCloseKey;
    public GameObject Overlay;

    string currentSaveFile = string.Empty;
    /// <summary>
    /// Null until the first ToggleGUI, which is also the only place panelOpened becomes true, so
    /// OnGUI never reads it unset.
    /// </summary>
    List<string> filesTest;

    bool panelOpened = false;

    private void ShowFilesList() {
        for (int i = 0; i < filesTest.Count; i++) {
            // Buttons are stacked 30 pixels apart; entries are paths as Directory.GetFiles returns
            // them, including the directory prefix.
            if (GUI.Button(new Rect(Screen.width * 0.5f - 100, 10 + 30 * i, 190, 25), filesTest[i])) {
                currentSaveFile = filesTest[i];
            }
        }
    }

    private void ShowFileTextBox() {
        currentSaveFile = GUI.TextField(new Rect(Screen.width * 0.5f - 75, Screen.height - 80, 150, 20), currentSaveFile);
    }

    private void ShowButtons() {
        if (GUI.Button(new Rect(Screen.width * 0.5f - 150, Screen.height - 50, 140, 40), "Load game")) {
            FixCurrentSaveFile();
            // The panel closes only when loading succeeds; on failure it stays open with the name
            // kept.
            if (SaveManager.LoadGameFromFile(currentSaveFile)) {
                UpdateFilesList();
                ToggleGUI();
            }
        }
        if (GUI.Button(new Rect(Screen.width * 0.5f + 10, Screen.height - 50, 140, 40), "Save game")) {
            FixCurrentSaveFile();
            // Saving closes the panel whatever the result.
            SaveManager.SaveGameToFile(currentSaveFile);
            UpdateFilesList();
            ToggleGUI();
        }
    }

    private void OnGUI() {
        if (panelOpened) {
            ShowFilesList();
            ShowFileTextBox();
            ShowButtons();
        }
    }

    void FixCurrentSaveFile() {
        // Appends the extension when missing, so "slot1" becomes "slot1.save".
        if (!currentSaveFile.EndsWith(".save")) {
            currentSaveFile += ".save";
        }
    }

    void UpdateFilesList() {
        filesTest = GetSaveFileNames();
    }

    List<string> GetSaveFileNames() {
        // Relative to the process's current working directory.
        return Directory.GetFiles(".").Where(f => f.EndsWith(".save")).ToList();
    }

    void ToggleGUI() {
        currentSaveFile = string.Empty;
        panelOpened = !panelOpened;
        Overlay.SetActive(panelOpened);
        UpdateFilesList();
    }

    private void Update() {
        if (Input.GetKeyDown(OpenCloseKey)) {
            var keyboardInputs = FindObjectsOfType<KeyboardInputManager>();
            if (keyboardInputs.FirstOrDefault(k => k.IsUserTyping()) != null) {
                return;
            }
            ToggleGUI();
        }
    }
}
