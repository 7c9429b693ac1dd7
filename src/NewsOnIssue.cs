using System;

// One article of the current newspaper issue. Position 0 is the main article; IDRef is what
// the article is about (a pirate ID, a city...), -1 for nothing. Stored in NewspaperDB.News.
[Serializable]
public class NewsOnIssue
{
	public NewsDB.NewsCategory Category;
	public string Title;
	public int Position;
	public int IDRef = -1;
}
