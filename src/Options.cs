/// <summary>
/// The player's settings that OptionsDB keeps in its config file: resolution and full screen,
/// vertical sync, the three volume levels (0 to OptionsDB.MaxVolume), subtitles, autosave and the
/// bound hotkeys.
/// </summary>
[System.Serializable]
public class Options {
	public int ResolutionWidth = 1920;
	public int ResolutionHeight = 1080;
	public bool Fullscreen = true;
	public bool VSync = true;

	public int MasterVolume = 7;
	public int MusicVolume = 7;
	public int FXVolume = 7;

	public bool Subtitles = true;
	public OptionsDB.AutosaveType Autosave = OptionsDB.AutosaveType.Monthly;

	public HotkeyEntry[] Hotkeys;
}
