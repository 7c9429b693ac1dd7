/*
 * Data types for combat audio. FilteredSound pairs a sound spec with the actor types its filters
 * matched, and CombatEffectSound maps effect types to specs. CombatSound maps a sound type to
 * default and per-actor audio sources, and CombatSoundControllerListener forwards
 * effect-resolution callbacks to a CombatSoundController.
 */
using UnityEngine;
using System.Collections.Generic;

public class FilteredSound {
    public CombatSoundSpec SoundSpec;
    public List< NewCombatActorSpec.ActorType > ActorTypes;

    public FilteredSound( CombatSoundSpec sound, List< NewCombatActorSpec.ActorType > actors ) {
        SoundSpec = sound;
        // The list is copied because the controller clears and refills its shared actor list on
        // every filter check.
        ActorTypes = new List< NewCombatActorSpec.ActorType >( actors );
    }
}

[System.Serializable]
public class CombatEffectSound {
	public List< NewCombatEffectSpec.EffectType2 > Effects;
	public List< CombatSoundSpec > Sounds;
}

[System.Serializable]
public class CombatSoundByActor {
	public NewCombatActorSpec.ActorType Actor;
	public AudioSource Sound;
}

[System.Serializable]
public class CombatSound {
	public CombatSoundController.CombatSoundType SoundType;
	public bool FilterByActor;
	
	public List< AudioSource > DefaultSounds;
	
	/// <summary>
	/// Added to the spec's own Delay when the sound is played.
	/// </summary>
	public float BaseDelay;

	public CombatSoundByActor[] ActorSounds;
}

public class CombatSoundControllerListener : NewCombatListener {
    private CombatSoundController Controller;

    /// <summary>
    /// Has to be called before any callback arrives, because Controller stays null until then.
    /// </summary>
    public void Init( CombatSoundController controller ) {
        Controller = controller;
    }
    public override void OnEffectsResolveStart( List< NewCombatEffect > effects ) {
        Controller.OnEffectsResolveStart( effects );
    }
    public override void OnEffectsResolveEnd( List< NewCombatEffect > effects ) {
        Controller.OnEffectsResolveEnd( effects );
    }
}
