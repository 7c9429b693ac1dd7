/*
 * Replaces dead enemy actors with random substitutes at the end of a turn. It works on the combat
 * state taken in Init, so Init must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CombatSpecialRuleHandler : MonoBehaviour
{
	private CombatState State;

	public void Init(CombatUtils utils)
	{
		this.State = utils.State;
	}

	public void KeepEnemySlotsFilled_EndPhase()
	{
		if (this.State.CurrentPhase == CombatState.GamePhase.EndTurn)
		{
			List<CombatActor> toRemove = this.State.Actors
				.Where(a => a.Side == CombatState.CombatSide.Enemy && a.ActiveStatuses.FirstOrDefault(s => s.Status == CombatActorStatus.ActorStatusType.Dead) != null)
				.ToList();

			for (int i = 0; i < toRemove.Count; i++)
			{
				CombatActor toAdd = this.State.ActorsSubstitutes.GetRandomListElement();
				this.State.ActorsSubstitutes.Remove(toAdd);
				toAdd.ID = Utils.GetFirstAvailableInt(this.State.Actors.Select(a => a.ID).ToArray());
				this.State.Actors.Add(toAdd);
			}

			// Dead actors are removed only after the loop, so their IDs still count as taken while
			// the substitutes are given new IDs.
			this.State.Actors.RemoveAll(a => toRemove.Contains(a));
		}
	}
}
