/*
 * Serializable news entries for the navigation report: general text with a priority flag, and crew
 * text tied to a member index and a positive flag.
 */
using UnityEngine;

[System.Serializable]
public class NavReportNewsItem 
{
    public string Text;
    public bool HighPriority;

    public NavReportNewsItem(string t, bool p)
    {
        Text = t;
        HighPriority = p;
    }

}

[System.Serializable]
public class NavReportCrewNewsItem
{
	public int MemberIndex;
    public string Text;
    public bool Positive;

    public NavReportCrewNewsItem(int i, string t, bool p)
    {
		MemberIndex = i;
        Text = t;
        Positive = p;
    }

}
