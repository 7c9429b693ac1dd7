using System;
using System.Collections.Generic;

// The state of each city harbor in this game (visited, oil price trend...). Stored in GameDB.CityHarbors.
[Serializable]
public class CityHarborsDB
{
	public List<CityHarbor> Cities = new List<CityHarbor>();
}
