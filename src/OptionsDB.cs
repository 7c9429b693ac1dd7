/*
 * Holds the player's Options and turns them into engine state. Save and Load round-trip the whole
 * Options object as indented JSON through Config.txt. ApplyOptions pushes resolution, fullscreen,
 * vsync and the three mixer volumes to Unity. Volumes are stored as indices into VolumeLevelsDB
 * rather than as decibels. HotkeyEntry pairs a HotkeyEvent with a KeyCode, and
 * ResetToDefaultHotkeys copies keys across from DefaultHotkeys.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using Smooth.Slinq;
using System.IO;

[Serializable]
public class HotkeyEntry
{
    public OptionsDB.HotkeyEvent Hotkey;
    public KeyCode Key;

    /// <summary>
    /// Maps 0, 1 and 2 to Mouse0 to Mouse2; any other index, negatives included, falls back to
    /// Mouse0.
    /// </summary>
    public static KeyCode GetKeyCodeFromMouseButton(int mouseIndex)
    {
        switch (mouseIndex)
        {
            case 0:
                return KeyCode.Mouse0;
            case 1:
                return KeyCode.Mouse1;
            case 2:
                return KeyCode.Mouse2;
            default:
                return KeyCode.Mouse0;
        }
    }

    public void SetMouseButton(int mouseIndex)
    {
        Key = GetKeyCodeFromMouseButton(mouseIndex);
    }

    public override string ToString()
    {
        return Key.ToString();
    }
}

public class OptionsDB : MonoBehaviour {
    public Options Options;

    public AudioMixer Mixer;
    public HotkeyEntry[] DefaultHotkeys;

    public KeyCode[] BindableKeys;

    public KeyCode[] NavigationRouteSetModifiers;

    public static readonly int MaxVolume = 10;
    public static readonly string ConfigFileName = "Config.txt";
    public static readonly float BestAspectRatio = 1.7777f;

    public static readonly string MasterVolume = "MasterVolume";
    public static readonly string MusicVolume = "MusicVolume";
    public static readonly string SoundVolume = "SoundVolume";

    /// <summary>
    /// Indexed by the stored volume settings, so valid indices run from 0 to MaxVolume (11
    /// entries), and an index outside that range makes the lookups in ApplyMusicOptions throw.
    /// Example: a setting of 7 gives 0 dB and 10 gives +10 dB.
    /// </summary>
    public static readonly float[] VolumeLevelsDB = new float[]
    {
        -80, -30, -20, -15, -10, -6.66f, -3.33f, 0, 3.33f, 6.66f, 10
    };

    public enum AutosaveType
    {
        Yearly,
        Monthly,
        None,
    }

    public enum HotkeyEvent
    {
        Action,
        CameraPan,
        Pause,
        QuickSave,
        QuickLoad,
        OptionsMenu,
        Captain,
        Ship,
        Journal,
    }

    public void ResetToDefaultHotkeys()
    {
        // Defaults are matched by event, not by position, and only the Key is copied, so
        // Options.Hotkeys keeps its own order; every event it contains needs an entry in
        // DefaultHotkeys.
        for(int i = 0; i < Options.Hotkeys.Length; ++i)
        {
            var defaultHotkey = DefaultHotkeys.Slinq().First(h => h.Hotkey == Options.Hotkeys[i].Hotkey);
            Options.Hotkeys[i].Key = defaultHotkey.Key;
        }
    }

    public void Save()
    {
        string jsonOptions = JsonUtility.ToJson(Options, true);
        // The path is relative, so the file is written to the process's current working directory.
        File.WriteAllText(ConfigFileName, jsonOptions);
    }

    public void Load()
    {
        string jsonOptions = File.ReadAllText(ConfigFileName);
        // Replaces the Options reference with a newly deserialized object; File.ReadAllText throws
        // if the file is missing, so callers check it exists first, as OptionsManager does.
        Options = JsonUtility.FromJson<Options>(jsonOptions);
    }

    public void ApplyOptions(bool force)
    {
        //resolution & Fullscreen
        if (force || 
            Options.ResolutionWidth != Screen.currentResolution.width ||
            Options.ResolutionHeight != Screen.currentResolution.height ||
            Options.Fullscreen != Screen.fullScreen)
        {
            Screen.SetResolution(Options.ResolutionWidth, Options.ResolutionHeight, Options.Fullscreen);
        }

        //Vsync
        QualitySettings.vSyncCount = Options.VSync ? 1 : 0;

        ApplyMusicOptions();
    }

    public void ApplyMusicOptions()
    {
        //Music
        Mixer.SetFloat(MasterVolume, VolumeLevelsDB[Options.MasterVolume]);
        Mixer.SetFloat(MusicVolume, VolumeLevelsDB[Options.MusicVolume]);
        Mixer.SetFloat(SoundVolume, VolumeLevelsDB[Options.FXVolume]);
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus sets only the master group to index 0, the lowest entry; regaining focus
        // restores the stored master level, and the music and sound groups are left alone.
        Mixer.SetFloat(MasterVolume, hasFocus ? VolumeLevelsDB[Options.MasterVolume] : VolumeLevelsDB[0]);
    }
}
