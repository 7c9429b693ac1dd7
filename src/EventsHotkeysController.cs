/*
 * Debug hotkeys: number keys force the events listed in the static debug data. Keys 1 to 9 map to
 * entries 0 to 8, and key 0 maps to entry 9.
 */
using System.Linq;
using UnityEngine;

public class EventsHotkeysController : MonoBehaviour
{
	public Events2Manager EventsManager;

	private void ForceEvent(int hotkey)
	{
		// Key 0 becomes index 9 and key 3 becomes index 2; indices past the end of HotkeyEventsID
		// are ignored.
		int num = ((hotkey == 0) ? 9 : (hotkey - 1));
		if (num >= Singleton<LevelManager>.Instance.gameStaticDB.Debug.HotkeyEventsID.Length)
		{
			return;
		}
		EventsManager.ForceEvent(Singleton<LevelManager>.Instance.gameStaticDB.Debug.HotkeyEventsID[num]);
	}

	private int GetHotkey()
	{
		// Keys are checked from 0 upward, so the lowest key pressed in the frame wins.
		if (Input.GetKeyDown(KeyCode.Alpha0))
		{
			return 0;
		}
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			return 1;
		}
		if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			return 2;
		}
		if (Input.GetKeyDown(KeyCode.Alpha3))
		{
			return 3;
		}
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			return 4;
		}
		if (Input.GetKeyDown(KeyCode.Alpha5))
		{
			return 5;
		}
		if (Input.GetKeyDown(KeyCode.Alpha6))
		{
			return 6;
		}
		if (Input.GetKeyDown(KeyCode.Alpha7))
		{
			return 7;
		}
		if (Input.GetKeyDown(KeyCode.Alpha8))
		{
			return 8;
		}
		if (Input.GetKeyDown(KeyCode.Alpha9))
		{
			return 9;
		}
		// int.MaxValue means no number key went down this frame.
		return int.MaxValue;
	}

	private void Update()
	{
		int num = GetHotkey();
		if (num != int.MaxValue)
		{
			KeyboardInputManager[] array = Object.FindObjectsOfType<KeyboardInputManager>();
			KeyboardInputManager keyboardInputManager = array.FirstOrDefault((KeyboardInputManager k) => k.IsUserTyping());
			// The event is forced only when no KeyboardInputManager reports that the user is
			// typing, so typed digits don't trigger events.
			if (!(keyboardInputManager != null))
			{
				ForceEvent(num);
			}
		}
	}
}
