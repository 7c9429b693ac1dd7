using System;

/// <summary>
/// One save as the load and save screen lists it: its file and the meta read from it (captain's
/// level and name, place and game time), with the file's write time as its date.
/// </summary>
public class SaveFile {
	public string FileName;
	public int Level;
	public string Name;
	public DateTime SaveDate;
	public string Place;
	public string GameTime;
}
