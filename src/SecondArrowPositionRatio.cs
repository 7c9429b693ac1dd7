/*
 * Serializable pairing of a tooltip direction with a position ratio value.
 */
using System;
using UnityEngine;

[Serializable]
public class SecondArrowPositionRatio
{
	public TooltipObject.TooltipDirection Direction;
	public float PosRatio;
}
