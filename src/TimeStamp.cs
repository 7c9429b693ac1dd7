using System;

/// <summary>
/// A date of the game calendar: day, month and year of the Gregorian calendar, plus the game
/// seconds already elapsed in that day (a game day lasts CalendarInfo.GameSecondsPerDay seconds).
/// </summary>
[Serializable]
public class TimeStamp
{
	public int Day;
	public int Month;
	public int Year;
	public float DaySeconds;

	/// <summary>
	/// 1 January 1800 at the start of the day.
	/// </summary>
	public TimeStamp()
	{
		Day = 1;
		Month = 1;
		Year = 1800;
		DaySeconds = 0f;
	}

	public TimeStamp(int day, int month, int year)
	{
		Day = day;
		Month = month;
		Year = year;
		DaySeconds = 0f;
	}

	public TimeStamp(int day, int month, int year, float daySeconds)
	{
		Day = day;
		Month = month;
		Year = year;
		DaySeconds = daySeconds;
	}

	/// <summary>
	/// Copy of another date, so the copy does not change when the original moves on.
	/// </summary>
	public TimeStamp(TimeStamp other)
	{
		Day = other.Day;
		Month = other.Month;
		Year = other.Year;
		DaySeconds = other.DaySeconds;
	}

	/// <summary>
	/// The day as a DateTime at midnight (the seconds of the day are left out).
	/// </summary>
	public DateTime GetDateTime()
	{
		return new DateTime(Year, Month, Day);
	}

	public void SetDate(DateTime date)
	{
		Day = date.Day;
		Month = date.Month;
		Year = date.Year;
	}

	/// <summary>
	/// Same day, month and year; the seconds of the day do not matter. False for null.
	/// </summary>
	public bool IsSameDate(TimeStamp other)
	{
		if (other == null)
		{
			return false;
		}
		return Day == other.Day && Month == other.Month && Year == other.Year;
	}

	/// <summary>
	/// Moves the date by whole days (negative goes back); the seconds of the day are kept.
	/// </summary>
	public void AddDays(int days)
	{
		SetDate(GetDateTime().AddDays(days));
	}

	/// <summary>
	/// Adds game seconds: each full day of secondsPerDay moves the date to the next day. Returns
	/// the number of days passed.
	/// </summary>
	public int AddSeconds(float seconds, float secondsPerDay)
	{
		DaySeconds += seconds;
		int days = 0;
		if (secondsPerDay <= 0f)
		{
			return 0;
		}
		while (DaySeconds >= secondsPerDay)
		{
			DaySeconds -= secondsPerDay;
			days++;
		}
		if (days > 0)
		{
			AddDays(days);
		}
		return days;
	}

	/// <summary>
	/// Whole days from other to this date (positive when this date is later).
	/// </summary>
	public int DaysSince(TimeStamp other)
	{
		return (int)(GetDateTime() - other.GetDateTime()).TotalDays;
	}

	/// <summary>
	/// "dd/mm/yyyy", as the load and save lists show it.
	/// </summary>
	public override string ToString()
	{
		return Day.ToString("D2") + "/" + Month.ToString("D2") + "/" + Year.ToString("D4");
	}
}
