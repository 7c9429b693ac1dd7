using System;

// What a whaling area discovery quest can point at (a real whale area or a false lead)
[Serializable]
public class WhalingAreaSpec
{
	public string NewsPostfix;	// text put in the quest description
	public bool UsedInAQuest;
}
