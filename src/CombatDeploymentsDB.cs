using System;
using System.Collections.Generic;

// The last deployment of the crew in combat, one per kind of enemy, so the next combat can
// start with it. Stored in GameDB.CombatDeployments.
[Serializable]
public class CombatDeploymentsDB
{
	public List<CombatDeployment> Deployments = new List<CombatDeployment>();
}
