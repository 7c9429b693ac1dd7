using System;

// Text put in place of %Tag% in a quest text
[Serializable]
public class TagReplace
{
	public string Tag;
	public string Replace;
}
