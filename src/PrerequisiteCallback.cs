/*
 * Pairs a prerequisite type with an inspector-set UnityEvent and a runtime UnityAction callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class PrerequisiteCallback
{
	public EventsData.EventPrerequisiteType PrerequisiteType;

	public UnityEvent Callback;

	public UnityAction RuntimeCallback;
}
