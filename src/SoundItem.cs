using System;
using UnityEngine;

// A sound of SoundManager and the audio source that plays it
[Serializable]
public class SoundItem
{
	public SoundManager.SoundType Sound;
	public AudioSource Clip;
}
