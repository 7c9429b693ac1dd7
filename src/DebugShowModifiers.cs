/*
 * Each press of ShowHideKey flips the ShowAllModifiers debug flag in the static database, unless
 * some KeyboardInputManager reports that the user is typing.
 */
using System.Linq;
using UnityEngine;

public class DebugShowModifiers : MonoBehaviour
{
    public KeyCode ShowHideKey;

    void Update()
    {
        if (Input.GetKeyDown(ShowHideKey))
        {
            KeyboardInputManager[] keyboardManagers = FindObjectsOfType<KeyboardInputManager>();
            var kin = keyboardManagers.FirstOrDefault(k => k.IsUserTyping());
            if (kin != null)
                return;

            Singleton<LevelManager>.Instance.gameStaticDB.Debug.ShowAllModifiers = !Singleton<LevelManager>.Instance.gameStaticDB.Debug.ShowAllModifiers;
        }
    }
}
