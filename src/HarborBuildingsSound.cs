/*
 * Maps harbor items to optional hover and click AudioSources. Each play method takes the first
 * BuildingSound entry for the item and plays its source, and does nothing when there is no entry
 * or no source.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class BuildingSound
{
	public HarborBackgroundController.HarborItem Building;
	public AudioSource OnHover;
	public AudioSource OnClick;
}

public class HarborBuildingsSound : MonoBehaviour
{
	public List<BuildingSound> Sounds;

	public void PlayHoverSound(HarborBackgroundController.HarborItem building)
	{
		BuildingSound sound = Sounds.FirstOrDefault(s => s.Building == building);
		if(sound != null && sound.OnHover != null)
		{
			sound.OnHover.Play();
		}
	}

	public void PlayClickSound(HarborBackgroundController.HarborItem building)
	{
		BuildingSound sound = Sounds.FirstOrDefault(s => s.Building == building);
		if(sound != null && sound.OnClick != null)
		{
			sound.OnClick.Play();
		}
	}
}
