/// <summary>
/// Pairs an event effect with a duplicate flag and popup index.
/// </summary>
public class ActiveEventEffect
{
	public EventEffect2 Effect;

	public bool Duplicate;

	public int IndexInPopup2;
}
