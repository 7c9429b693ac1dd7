/*
 * On a key press, unless the user is typing, writes the current game database to a test file,
 * reads it back into a temporary GameDB and logs whether the two are equal.
 */
using System.Linq;
using UnityEngine;

public class SaveIntegrityCheck : MonoBehaviour
{
    public KeyCode Key;

    void CheckDBSave() {
        LevelManager.Instance.NotifyGameSaving();

        // Temporary load target added to this object and destroyed at the end.
        GameDB gameDBObj = gameObject.AddComponent<GameDB>();
        Utils.SaveObjectToFileWithMeta(LevelManager.Instance.gameDB, "IntegrityTest.save");
        Utils.LoadObjectFromFileWithMeta(ref gameDBObj, "IntegrityTest.save");

        if (Utils.AreObjectEqual(LevelManager.Instance.gameDB, gameDBObj)) {
            Debug.Log("Save OK");
        }
        else {
            Debug.Log("Save Failed");
        }
        Destroy(gameDBObj);
    }


    void Update()
    {
        if (Input.GetKeyDown(Key)) {
            var keyboardInputs = FindObjectsOfType<KeyboardInputManager>();
            if(keyboardInputs.FirstOrDefault(k => k.IsUserTyping()) != null) {
                return;
            }

            CheckDBSave();
        }
    }
}
