using System;
using System.Collections.Generic;

// Safe docks and whaling stations (harbors that are not cities) in this game. Stored in GameDB.NonCityHarbors.
[Serializable]
public class NonCityHarborsDB
{
	public List<NonCityHarbor> Harbors = new List<NonCityHarbor>();

	// Player-built safe docks all share CityDB.CityID.CustomSafeDock and are told apart by
	// IDSafeDock; other harbors are found by city alone. Null if there is none.
	public NonCityHarbor GetHarborFromCity(CityDB.CityID city, int IDSafeDock)
	{
		for (int i = 0; i < Harbors.Count; i++)
		{
			NonCityHarbor h = Harbors[i];
			if (h.City != city)
				continue;
			if (city == CityDB.CityID.CustomSafeDock && h.IDSafeDock != IDSafeDock)
				continue;
			return h;
		}
		return null;
	}
}
