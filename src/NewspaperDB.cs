using System;
using System.Collections.Generic;

// The current newspaper issue (month and year of the issue and its news). Stored in GameDB.Newspaper.
[Serializable]
public class NewspaperDB
{
	public int Month;
	public int Year;
	public List<NewsOnIssue> News = new List<NewsOnIssue>();
}
