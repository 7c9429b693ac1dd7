/*
 * Inspector-editable pairing of an event effect type with a UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

[System.Serializable]
public class EffectCallback
{
	public EventsData.EventEffectType EffectType;
	public UnityEvent Callback;
}
