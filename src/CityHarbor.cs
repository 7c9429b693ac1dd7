using System;

// The state of one city harbor in this game: visited or not, its oil price and where the price
// is going. Stored in CityHarborsDB.Cities.
[Serializable]
public class CityHarbor
{
	public enum OilPriceTrend
	{
		Increasing = 0,
		Decreasing
	}

	public CityDB.CityID City;
	public bool Visited;
	public float OilPrice;
	public OilPriceTrend PricesTrend;
}
