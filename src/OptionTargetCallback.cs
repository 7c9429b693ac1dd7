/*
 * Pairs an option target type with an inspector-set UnityEvent and a runtime UnityAction.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class OptionTargetCallback
{
	public EventsData.EventOptionTarget TargetType;

	public UnityEvent Callback;

	public UnityAction RuntimeCallback;
}
