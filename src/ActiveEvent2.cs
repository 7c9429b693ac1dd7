using System;

// One event that fired (ActiveEvents2DB.ActiveEvents): its ID and the game date it fired on.
[Serializable]
public class ActiveEvent2
{
	public string EventID;
	public int Day;
	public int Month;
	public int Year;

	public DateTime GetDateTime()
	{
		return new DateTime(Year, Month, Day);
	}
}
