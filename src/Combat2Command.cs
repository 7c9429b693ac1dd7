/*
 * Serializable record of one combat command: issuer ID, target IDs, rolled dice face and Z order.
 * The constructor makes IDTargets an empty list rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Combat2Command
{
	public CombatCommandSpec.CommandType               Command;
	public int                                         IDIssuer;
	public List<int>                                   IDTargets;
	public CombatAttackDiceFace                        Roll;
	public int										   ZOrder;

	public Combat2Command()
	{
		IDTargets = new List<int> ();
	}
}
