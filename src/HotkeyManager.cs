using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns the keys bound in the options (OptionsDB.Options.Hotkeys, else OptionsDB.DefaultHotkeys)
/// into commands: a command is active in the frame its key (or mouse button) goes down, until a
/// handler consumes it so that no other handler acts on the same press.
/// </summary>
public class HotkeyManager : Singleton<HotkeyManager>
{
	public OptionsDB Options;

	readonly HashSet<OptionsDB.HotkeyEvent> consumed = new HashSet<OptionsDB.HotkeyEvent>();

	protected HotkeyManager() { }

	void Awake()
	{
		// Lets ExtensionMethods.GetClickOnCollider find the bound keys.
		ExtensionMethods.HotkeyLookup = command => GetKey((OptionsDB.HotkeyEvent)command);
	}

	OptionsDB GetOptions()
	{
		if (Options == null)
		{
			Options = FindObjectOfType<OptionsDB>();
		}
		return Options;
	}

	/// <summary>
	/// The key bound to the command; KeyCode.None when none is bound.
	/// </summary>
	public KeyCode GetKey(OptionsDB.HotkeyEvent command)
	{
		OptionsDB options = GetOptions();
		if (options == null)
		{
			return KeyCode.None;
		}
		if (options.Options != null && options.Options.Hotkeys != null)
		{
			foreach (HotkeyEntry entry in options.Options.Hotkeys)
			{
				if (entry != null && entry.Hotkey == command)
				{
					return entry.Key;
				}
			}
		}
		if (options.DefaultHotkeys != null)
		{
			foreach (HotkeyEntry entry in options.DefaultHotkeys)
			{
				if (entry != null && entry.Hotkey == command)
				{
					return entry.Key;
				}
			}
		}
		return KeyCode.None;
	}

	/// <summary>
	/// Whether the key of the command went down this frame (mouse buttons included).
	/// </summary>
	public static bool IsKeyDown(KeyCode key)
	{
		switch (key)
		{
			case KeyCode.None:
				return false;
			case KeyCode.Mouse0:
				return Input.GetMouseButtonDown(0);
			case KeyCode.Mouse1:
				return Input.GetMouseButtonDown(1);
			case KeyCode.Mouse2:
				return Input.GetMouseButtonDown(2);
			default:
				return Input.GetKeyDown(key);
		}
	}

	/// <summary>
	/// True in the frame the command's key goes down, unless a handler consumed it.
	/// </summary>
	public bool IsCommandActivated(OptionsDB.HotkeyEvent command)
	{
		if (consumed.Contains(command))
		{
			return false;
		}
		return IsKeyDown(GetKey(command));
	}

	/// <summary>
	/// Makes IsCommandActivated false for the command for the rest of this frame.
	/// </summary>
	public void ConsumeActiveCommand(OptionsDB.HotkeyEvent command)
	{
		consumed.Add(command);
	}

	void LateUpdate()
	{
		consumed.Clear();
	}
}
