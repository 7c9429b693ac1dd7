using System;

// The current direction and strength of one wind of the map (IDWind = WindSpec ID). Stored in WindsDB.Winds.
[Serializable]
public class Wind
{
	public int IDWind;
	public WindsManager.Direction Direction;
	public WindsManager.Intensity Intensity;
}
