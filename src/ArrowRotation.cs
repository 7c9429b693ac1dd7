/*
 * Serializable pairing of a tooltip direction with a Z rotation value.
 */
using System;
using UnityEngine;

[Serializable]
public class ArrowRotation
{
	public TooltipObject.TooltipDirection Direction;
	public float ZRotation;
}
