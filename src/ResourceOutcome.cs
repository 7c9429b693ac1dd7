/// <summary>
/// A resource amount that a combat's outcome moves: AILooted true gives it to the player, false
/// takes it from the ship's hold.
/// </summary>
[System.Serializable]
public class ResourceOutcome
{
	public ShipDB.ResourceType Resource;
	public int Amount;
	public bool AILooted;
}
