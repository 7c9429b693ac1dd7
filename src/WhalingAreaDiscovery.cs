using System;

// A whaling area discovery quest. IDRef is a WhaleTypeInArea.NewsAppearanceOrder when
// RealWhalingArea, else a NonWhalingArea ID (a false lead). Stored in QuestsDB.WhalingAreas.
[Serializable]
public class WhalingAreaDiscovery
{
	public int ID;
	public int IDRef;
	public bool RealWhalingArea;
}
