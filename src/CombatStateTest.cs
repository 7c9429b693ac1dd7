/*
 * Triggers CombatState commands and phase switches from the Inspector context menu, passing the
 * serialized fields through unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatStateTest : MonoBehaviour 
{
	public string command;
	public int issuer;
	public int target;
	public List<int> targets;

	private CombatState state;

	// Use this for initialization
	void Awake ()
	{
		// Menu actions fail with a null reference if no CombatState is attached.
		state = GetComponent<CombatState>();
	}
	
	[ContextMenu("Assign Command")]
	private void AssignCommand()
	{
		state.AssignCommand( command, issuer, target );
	}

	[ContextMenu("Assign Command with multiple targets")]
	private void AssignCommandMultiple()
	{
		state.AssignCommand( command, issuer, targets );
	}

	[ContextMenu("Switch Phase")]
	private void SwitchPhase()
	{
		state.SwitchPhase();
	}
}
