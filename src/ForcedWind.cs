using System;

// An intensity that a wind keeps until DateEnd whatever its daily roll (WindsManager.ForcedWinds).
[Serializable]
public class ForcedWind
{
	public int IDWind;
	public WindsManager.Intensity Intensity;
	public TimeStamp DateEnd = new TimeStamp();
}
