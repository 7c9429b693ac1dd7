using System;
using System.Collections.Generic;

// The deployment used against one kind of enemy: one group per whaleboat (a single group
// against pirates). Stored in CombatDeploymentsDB.Deployments.
[Serializable]
public class CombatDeployment
{
	public EnemiesDB.EnemyType EnemyType;
	public List<CombatActorGroup> Groups = new List<CombatActorGroup>();
}
