using System;
using UnityEngine;

[Serializable]
public class CombatVictoryCondition {
	protected CombatManager Manager;
	protected CombatEventManager EventManager;

	public CombatVictoryCondition(CombatManager m){
		Manager = m;
		EventManager = m.GetComponent<CombatEventManager>();
		EventManager.RegisterTo(OnTurnFinished, CombatEventManager.CombatCycleEvent.EventPause);
	}

	/// <summary>
	/// Unregisters from the finalizer, so the handler stays registered until garbage collection
	/// runs.
	/// </summary>
	~CombatVictoryCondition(){
		EventManager.UnregisterTo(OnTurnFinished, CombatEventManager.CombatCycleEvent.EventPause);
	}


	protected virtual void OnTurnFinished(){
		
	}

}
