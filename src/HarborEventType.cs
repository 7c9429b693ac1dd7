/// <summary>
/// Names of tavern events posted to and listened on through HarborEventManager (each is the
/// number of its slot there).
/// </summary>
public enum HarborEventType
{
	RefreshTavern = (int)HarborEventManager.Slot.RefreshTavern,
	AnimationComplete = (int)HarborEventManager.Slot.AnimationComplete,
	StatsApplied = (int)HarborEventManager.Slot.StatsApplied,
}
