using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class SoundSource {
	public int GUIType; // For a SkillGUIComponent GUIType would be an hashed skill. GUIIndex would be level
	public int GUIIndex = -1; // -1 means matches all indexes

	public SoundManager.SoundType OnClick;
	public SoundManager.SoundType OnHover = SoundManager.SoundType.Hover1;
	public SoundManager.SoundType OnDrop = SoundManager.SoundType.Drop1;
}

//Sound Event System of the GUIComponents
public class GUISoundComponent : MonoBehaviour {
	
	public bool SpecifyGUIIndexes; // Set this to false if you don't want to play a sound for a specific event of a specific gui. Set this to true if you explicitly want to play the sound that is in SoundEvents.
	public List<SoundSource> SoundEvents;

	public SoundManager.SoundType OnOpen = SoundManager.SoundType.NoSound;
	public SoundManager.SoundType OnClose = SoundManager.SoundType.NoSound;

	public SoundManager Manager {
		get {
			return Singleton<DBUtils>.Instance.SoundManager;
		}
	}

	private SoundSource GetSoundSource(int guiType, int guiIndex) {
		// An entry for the exact index is preferred. If none exists, an entry with GUIIndex -1 for
		// the same type is used. If neither exists, no sound plays.
		var res = SoundEvents.FirstOrDefault(s => s.GUIType == guiType && s.GUIIndex == guiIndex);
		if (res != null)
			return res;
		return SoundEvents.FirstOrDefault(s => s.GUIType == guiType && s.GUIIndex == -1);
	}

	public void PlayClickSound(int guiType, int guiIndex) {
		var src = GetSoundSource(guiType, guiIndex);
		if (src != null && Manager != null) {
			var s = src.OnClick;
			Manager.PlaySound(s);
		}
	}

	public void PlayHoverSound(int guiType, int guiIndex) {
		var src = GetSoundSource(guiType, guiIndex);
		if (src != null && Manager != null) {
			var s = src.OnHover;
			Manager.PlaySound(s);
		}
	}

	public void PlayDropSound(int guiType, int guiIndex) {
		var src = GetSoundSource(guiType, guiIndex);
		if (src != null && Manager != null) {
			var s = src.OnDrop;
			Manager.PlaySound(s);
		}
	}

	public void PlayOpenSound() {
		if (Manager != null) {
			Manager.PlaySound(OnOpen);
		}
	}

	public void PlayCloseSound() {
		if (Manager != null) {
			Manager.PlaySound(OnClose);
		}
	}
}
