using System;

// A safe dock or whaling station in this game. Player-built safe docks have City
// CustomSafeDock and are told apart by IDSafeDock. The Last*Activation dates are when the
// harbor's wood, water and food actions were last used. Stored in NonCityHarborsDB.Harbors.
[Serializable]
public class NonCityHarbor
{
	public CityDB.CityID City;
	public int IDSafeDock;
	public string Name;
	public bool Visible;
	public bool Discovered = true;	// a safe dock the crew has just built is known; the saves set each station's
	public TimeStamp LastChopWoodActivation = new TimeStamp();
	public TimeStamp LastFindWaterActivation = new TimeStamp();
	public TimeStamp LastHuntFoodActivation = new TimeStamp();
}
