using System;

// A pirate tied to a pirates area modifier. Stored in ModifierDB.Pirates.Pirates.
[Serializable]
public class PirateOnModifier
{
	public int ID;
	public string Name;
	public int IDModifier = -1;
	public PiratesDB.PirateStatus Status;
}
