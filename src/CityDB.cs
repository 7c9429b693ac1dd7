/*
 * Serializable record for one city: name, nation, harbor type, spawn time stamp and four facility
 * levels.
 */
using UnityEngine;

[System.Serializable]
public class CityDB
{
	public CityID City;
	public string Name;

	public NationDB.NationType Nation;
	public HarborTypeDB.HarborTypeID HarborType;
	public TimeStamp SpawnDate;

	public int TavernLevel;
	public int NewspaperLevel;
	public int ShipwrightLevel;
	public int MerchantLevel;

	/// <summary>
	/// Numbered from Nantucket = 0 in declaration order; inserting a member shifts the value of
	/// each later one.
	/// </summary>
	public enum CityID
	{
		Nantucket = 0,
		RedBay,
		BlackleadIsland,
		Hvalfjordur,
		Horta,
		GasparGrande,
		PlettenbergBay,
		Imbituba,
		Galapagos,
		DeadmansIsland,
		BlubberBay,
		Honolulu,
		ArapawaIsland,
		NewIsland,
		SaintHelena,
		Peterhead,
		CapeTown,
		Kororareka,
		CustomSafeDock,
		NoCity,
	}
}
