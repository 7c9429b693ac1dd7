/*
 * Serializable settings holding a minimum and maximum time and a barrels-per-update amount.
 */
using System;

[Serializable]
public class BuySellVelocity
{
	public int MinTime;
	public int MaxTime;
	public int BarrelsPerUpdate;
}
