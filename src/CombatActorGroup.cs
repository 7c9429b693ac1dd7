using System;
using System.Collections.Generic;

// The actors (their IDRef) deployed together, e.g. in one whaleboat. Stored in CombatDeployment.Groups.
[Serializable]
public class CombatActorGroup
{
	public List<int> ActorIDs = new List<int>();
}
