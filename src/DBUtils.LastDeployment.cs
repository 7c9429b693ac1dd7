using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Smooth.Slinq;


/// <summary>
/// This is a class to centralize all the code that was missing in the the DB class
/// but that is useful to do calls and queries to several different DB objects (e.g. CrewDB, ShipsDB, ...)
/// </summary>
public partial class DBUtils : Singleton<DBUtils>
{
	#region last combat deployment
	// Save last deployment. The actors we're using in this encounter becomes the actors used again for next encounter.
	public void SaveLastDeployment(List<NewCombatActor> actors, EnemiesDB.EnemyType enemyType)
	{
		// Create DB in case it's not there
		if (gameDB.CombatDeployments == null)
		{
			gameDB.CombatDeployments = new CombatDeploymentsDB();
		}
		if (gameDB.CombatDeployments.Deployments == null)
		{
			gameDB.CombatDeployments.Deployments = new List<CombatDeployment>();
		}

		// Get instance for this enemy type
		// There is an instance for sea creatures and one for pirates atm
		CombatDeployment deployment = gameDB.CombatDeployments.Deployments.Slinq().FirstOrDefault(d => d.EnemyType == enemyType);
		if (deployment == null)
		{
			deployment = new CombatDeployment();
			deployment.EnemyType = enemyType;
			deployment.Groups = new List<CombatActorGroup>();
			gameDB.CombatDeployments.Deployments.Add(deployment);
		}
		else
		{
			// Reusing the stored entry keeps one deployment per enemy type; clearing drops the
			// groups saved by the previous encounter.
			deployment.Groups.Clear();
		}

		// Track how many whaleboats we have
		// Save the ids of the actors we used
		if (enemyType != EnemiesDB.EnemyType.Pirate)
		{
			// One empty group per whaleboat, in order. With 3 whaleboats, groups 0..2 exist before
			// any crew is assigned.
			int nWhaleboat = actors.Slinq().Count(a => a.Actor == NewCombatActorSpec.ActorType.Whaleboat);
			for (int w = 0; w < nWhaleboat; w++)
			{
				deployment.Groups.Add(new CombatActorGroup());
			}
		}
		else
		{
			// Pirate encounters keep every friendly actor in a single group.
			deployment.Groups.Add(new CombatActorGroup());
		}

		// Keep track of the ids right
		List<int> ids = new List<int>();

		// Add all the actors, starting from there
		foreach (NewCombatActor actor in actors)
		{
			// Whaleboats themselves are not stored; only the friendly actors riding in them are.
			if (actor.Side == NewCombatManager.CombatSide.Player && actor.Actor != NewCombatActorSpec.ActorType.Whaleboat)
			{
				// Only sea monsters have a deployment group
				if (enemyType != EnemiesDB.EnemyType.Pirate)
				{
					// The group is the index of the whaleboat, we can search for the parent idref
					int groupIndex = ids.IndexOf(actor.IDParentActor);
					// Groups are numbered by first appearance of each parent id, so parents seen
					// in order 7, 7, 4 map to groups 0, 0, 1. A crew parented to more distinct ids
					// than there are whaleboats would index past the group list.
					if (groupIndex == -1)
					{
						groupIndex = ids.Count;
						ids.Add(actor.IDParentActor);
					}
					deployment.Groups[groupIndex].ActorIDs.Add(actor.IDRef);
				}
				else
				{
					deployment.Groups[0].ActorIDs.Add(actor.IDRef);
				}
			}
		}
	}

	// Check if a deployment was saved
	public bool HasLastDeployment(EnemiesDB.EnemyType enemyType)
	{
		if (gameDB.CombatDeployments == null || gameDB.CombatDeployments.Deployments == null)
		{
			return false;
		}

		// Get instance for this enemy type
		// There is an instance for sea creatures and one for pirates atm
		CombatDeployment deployment = gameDB.CombatDeployments.Deployments.Slinq().FirstOrDefault(d => d.EnemyType == enemyType);
		if (deployment == null)
		{
			return false;
		}

		return true;
	}

	// Load the deployments, knowing the actors that exist this time
	// The list represents all the groups of actors we have chosen in the first place
	// The list list contains which actors we have id'ing for our deployment. If we know none of them, the sublist is empty
	public List<List<int>> LoadLastDeployment(List<NewCombatActor> actors, EnemiesDB.EnemyType enemyType, int whaleboats = 1)
	{
		// Empty result means nothing is offered; callers get an empty list rather than null.
		List<List<int>> ids = new List<List<int>>();

		if (gameDB.CombatDeployments == null || gameDB.CombatDeployments.Deployments == null)
		{
			return ids;
		}

		// Get instance for this enemy type
		// There is an instance for sea creatures and one for pirates atm
		CombatDeployment lastDeployment = gameDB.CombatDeployments.Deployments.Slinq().FirstOrDefault(d => d.EnemyType == enemyType);
		if (lastDeployment == null)
		{
			return ids;
		}

		// For each group, get the actors we know that we should use
		for (int i = 0; i < whaleboats; i++)
		{
			// Extra whaleboats beyond the saved groups get no entry, and saved groups beyond the
			// requested count are ignored.
			if (i < lastDeployment.Groups.Count)
			{
				ids.Add(new List<int>());

				// For each id, check if we can add it still
				for (int j = 0; j < lastDeployment.Groups[i].ActorIDs.Count; j++)
				{
					// Actors that no longer exist this time are skipped, so a stale id never
					// reaches the deployment.
					if (actors.FirstOrDefault(a => a.IDRef == lastDeployment.Groups[i].ActorIDs[j]) != null)
					{
						ids[i].Add(lastDeployment.Groups[i].ActorIDs[j]);
					}
				}
			}
		}

		// Groups with no surviving actors are dropped, which shifts later groups down; index in
		// the result may differ from the saved group index.
		ids.RemoveAll(d => d.Count == 0);

		return ids;
	}

	#endregion
}
