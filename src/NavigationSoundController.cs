/*
 * Drives the ship's sounds from simulation events. OnEnable subscribes the handlers to
 * SimEventManager and OnDisable removes the same eleven registrations. UpdateSailingLoop picks the
 * ambient loop, first from ship modifiers and then from wind against the ship's heading.
 * SetLoopActive keeps at most that one loop playing. Combat, cutscenes and credits silence every
 * loop, and combat or cutscene end re-evaluates it. OnLevelLoaded must run before any date event
 * because OnDateChanged reads gameDB, and OnEnable must run before any loop choice because
 * SetLoopActive walks allLoops.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NavigationSoundController : MonoBehaviour {

	public SimulationEventManager SimEventManager;
	public WindsManager WindManager;
	public ShipNavigation Ship;

	[Header ("Sounds")]
	public AudioSource EndYear;
	public AudioSource WindwardLoop;
	public AudioSource LeewardLoop;
	public AudioSource NoWindLoop;
	public AudioSource StormLoop;
	public AudioSource RoughWatersLoop;
	public AudioSource PerilousWatersLoop;
	public AudioSource PerilousSeabedLoop;
	public AudioSource IcebergLoop;
	public AudioSource CannonShot;
	public AudioSource CannonMiss;
	public AudioSource CannonHit;
	public AudioSource ShipDestroyed;
	public AudioSource AnchorDrop;
	public AudioSource ChopWood;
	public AudioSource HuntFood;
	public AudioSource SearchWater;
	public AudioSource CreateSafeHarbor;
	public AudioSource LevelUp;
	public AudioSource NewNotification;
	public AudioSource RouteSet;
	public AudioSource RouteUnset;

	[Header ("Parameters")]
	public float MinDelayCannon;
	public float MaxDelayCannon;

	private GameDB gameDB;

	private AudioSource[] allLoops;

	/// <summary>
	/// Caches gameDB for OnDateChanged and starts whichever loop fits the current state.
	/// </summary>
	void OnLevelLoaded () {
		gameDB = Singleton<LevelManager> .Instance.gameDB;

		UpdateSailingLoop ();
	}


	/// <summary>
	/// Four separate events all route to OnWindChanged, so any of them re-evaluates the sailing
	/// loop.
	/// </summary>
	void OnEnable () {
		SimEventManager.RegisterTo (OnDateChanged, (int) BaseSimulationEventManager.Types.DateChangeSimulationEvent);
		SimEventManager.RegisterTo (OnWindChanged, (int) BaseSimulationEventManager.Types.WindRefreshSimulationEvent);
		SimEventManager.RegisterTo (OnWindChanged, (int) BaseSimulationEventManager.Types.AfterDistanceSimulationEvent);
		SimEventManager.RegisterTo (OnWindChanged, (int) BaseSimulationEventManager.Types.InitSimulationEvent);
		SimEventManager.RegisterTo (OnWindChanged, (int) BaseSimulationEventManager.Types.AfterSimulationDataLoadedSimulationEvent);
		SimEventManager.RegisterTo (OnCombatStarted, (int) BaseSimulationEventManager.Types.OnCombatStartedSimulationEvent);
		SimEventManager.RegisterTo (OnCombatFinished, (int) BaseSimulationEventManager.Types.OnCombatFinishedSimulationEvent);
		SimEventManager.RegisterTo (OnCutsceneStarted, (int) BaseSimulationEventManager.Types.OnCutsceneStartedSimulationEvent);
		SimEventManager.RegisterTo (OnCutsceneFinished, (int) BaseSimulationEventManager.Types.OnCutsceneFinishedSimulationEvent);
		SimEventManager.RegisterTo (OnNotificationsChanged, (int) BaseSimulationEventManager.Types.OnNotificationsChangedSimulationEvent);
		SimEventManager.RegisterTo (OnFinalCreditsStarted, (int) BaseSimulationEventManager.Types.OnCreditsStartedSimulationEvent);

		// Built only on the first enable, so the array keeps the AudioSource references assigned
		// at that moment. Its order does not matter to SetLoopActive.
		if (allLoops == null) {
			allLoops = new AudioSource[] {WindwardLoop, LeewardLoop, NoWindLoop, StormLoop, RoughWatersLoop, PerilousWatersLoop, PerilousSeabedLoop, IcebergLoop};
		}
	}


	void OnDisable () {
		SimEventManager.UnregisterTo (OnDateChanged, (int) BaseSimulationEventManager.Types.DateChangeSimulationEvent);
		SimEventManager.UnregisterTo (OnWindChanged, (int) BaseSimulationEventManager.Types.AfterDistanceSimulationEvent);
		SimEventManager.UnregisterTo (OnWindChanged, (int) BaseSimulationEventManager.Types.WindRefreshSimulationEvent);
		SimEventManager.UnregisterTo (OnWindChanged, (int) BaseSimulationEventManager.Types.InitSimulationEvent);
		SimEventManager.UnregisterTo (OnWindChanged, (int) BaseSimulationEventManager.Types.AfterSimulationDataLoadedSimulationEvent);
		SimEventManager.UnregisterTo (OnCombatStarted, (int) BaseSimulationEventManager.Types.OnCombatStartedSimulationEvent);
		SimEventManager.UnregisterTo (OnCombatFinished, (int) BaseSimulationEventManager.Types.OnCombatFinishedSimulationEvent);
		SimEventManager.UnregisterTo (OnCutsceneStarted, (int) BaseSimulationEventManager.Types.OnCutsceneStartedSimulationEvent);
		SimEventManager.UnregisterTo (OnCutsceneFinished, (int) BaseSimulationEventManager.Types.OnCutsceneFinishedSimulationEvent);
		SimEventManager.UnregisterTo (OnNotificationsChanged, (int) BaseSimulationEventManager.Types.OnNotificationsChangedSimulationEvent);
		SimEventManager.UnregisterTo (OnFinalCreditsStarted, (int) BaseSimulationEventManager.Types.OnCreditsStartedSimulationEvent);
	}

	void OnWindChanged () {
		UpdateSailingLoop ();
	}

	void OnDateChanged () {
		// The chime plays only on the 1 January tick: stepping from 31 December to 1 January plays
		// it, and any other date skips it. The loop is re-evaluated on every date change.
		if (gameDB.CurrentTime.Day == 1 && gameDB.CurrentTime.Month == 1 && EndYear != null) {
			EndYear.Play ();
		}

		UpdateSailingLoop ();
	}

	void OnCombatStarted () {
		// Passing null stops every playing loop. An entry equal to null can only be an unassigned
		// field, and the inner null check skips it.
		SetLoopActive (null);
	}

	void OnCombatFinished () {
		UpdateSailingLoop ();
	}

	void OnCutsceneStarted () {
		SetLoopActive (null);
	}

	void OnCutsceneFinished () {
		// After the final cutscene the loops stay silent.
		if (!Singleton<DBUtils>.Instance.IsGameFinished ()) {
			UpdateSailingLoop ();
		}
	}

	void OnFinalCreditsStarted () {
		SetLoopActive (null);
	}

	void OnNotificationsChanged () {
		// Every notification-change event plays the chime once.
		PlayNewNotification ();
	}

	/// <summary>
	/// Starts the chosen loop only if it is not already playing, so picking it again does not
	/// restart it, and stops every other loop that is playing. Example: with Storm playing, a call
	/// with WindwardLoop stops Storm and starts Windward, and a second identical call changes
	/// nothing.
	/// </summary>
	private void SetLoopActive (AudioSource loop) {
		foreach (AudioSource AudioSource in allLoops) {

			if (loop == AudioSource) {

				if (loop != null && !loop.isPlaying) {
					loop.Play ();
				}

			} else if (AudioSource != null && AudioSource.isPlaying) {

				AudioSource.Stop ();

			}
		}
	}

	private void UpdateSailingLoop () {
		// Modifiers take priority in the order of the checks: Storm, then RoughWater,
		// PerilousWaters, PerilousSeabed and Icebergs. A ship with both RoughWater and Icebergs
		// therefore gets RoughWatersLoop.
		List<ModifierInfo.ModifierType> status = Singleton<DBUtils>.Instance.GetShipModifiers ();

		// atualizando o som da embarcacao

		if (status.Contains (ModifierInfo.ModifierType.Storm)) {
			SetLoopActive (StormLoop);
		} else if (status.Contains (ModifierInfo.ModifierType.RoughWater)) {
			SetLoopActive (RoughWatersLoop);
		} else if (status.Contains (ModifierInfo.ModifierType.PerilousWaters)) {
			SetLoopActive (PerilousWatersLoop);
		} else if (status.Contains (ModifierInfo.ModifierType.PerilousSeabed)) {
			SetLoopActive (PerilousSeabedLoop);
		} else if (status.Contains (ModifierInfo.ModifierType.Icebergs)) {
			SetLoopActive (IcebergLoop);
		} else if (status.Contains (ModifierInfo.ModifierType.RoughWater)) {
			SetLoopActive (RoughWatersLoop);
		} else {
			WindsManager.SailingStatus windStatus = WindsManager.SailingStatus.Windward;
			WindsManager.Intensity windIntensity = WindsManager.Intensity.NoWind;

			// With no wind recorded yet, or with a sailing status other than Windward or Leeward,
			// no loop call is made and whatever is playing continues.
			if (WindManager.LastWind != null) {
				WindsManager.Direction shipDirection = WindManager.GetDirectionFromVector (Ship.GetDirection ());
				windStatus = WindManager.GetSailingStatus (WindManager.LastWind.Direction, shipDirection);
				windIntensity = WindManager.LastWind.Intensity;

				// Calm is checked before direction, so NoWindLoop plays whatever the heading.
				if (windIntensity == WindsManager.Intensity.NoWind) {
					SetLoopActive (NoWindLoop);

				} else if (windStatus == WindsManager.SailingStatus.Windward) {
					SetLoopActive (WindwardLoop);

				} else if (windStatus == WindsManager.SailingStatus.Leeward) {
					SetLoopActive (LeewardLoop);
				}
			}
		}
	}

	/// <summary>
	/// The shot sounds at once and the hit follows after a delay in seconds drawn from
	/// MinDelayCannon to MaxDelayCannon, both ends inclusive for float Range. With 0.5 and 1.5, for
	/// example, the hit lands 0.5 to 1.5 seconds after the shot.
	/// </summary>
	public void PlayCannonHit () {
		if (CannonShot != null) {
			CannonShot.Play ();
		}

		if (CannonHit != null) {
			CannonHit.PlayDelayed (UnityEngine.Random.Range (MinDelayCannon, MaxDelayCannon));
		}
	}

	/// <summary>
	/// Same timing as PlayCannonHit, but with the miss sound as the delayed part.
	/// </summary>
	public void PlayCannonMiss () {
		if (CannonShot != null) {
			CannonShot.Play ();
		}

		if (CannonMiss != null) {
			CannonMiss.PlayDelayed (UnityEngine.Random.Range (MinDelayCannon, MaxDelayCannon));
		}
	}

	/// <summary>
	/// These one-shot methods skip an unassigned source. Calling Play on a source that is still
	/// playing restarts it from the beginning.
	/// </summary>
	public void PlayAnchorDrop () {
		if (AnchorDrop != null) {
			AnchorDrop.Play ();
		}
	}

	public void PlayChopWood () {
		if (ChopWood != null) {
			ChopWood.Play ();
		}
	}

	public void PlayHuntFood () {
		if (HuntFood != null) {
			HuntFood.Play ();
		}
	}

	public void PlaySearchWater () {
		if (SearchWater != null) {
			SearchWater.Play ();
		}
	}

	public void PlayCreateSafeHarbor () {
		if (CreateSafeHarbor != null) {
			CreateSafeHarbor.Play ();
		}
	}

	public void PlayLevelUp () {
		if (LevelUp != null) {
			LevelUp.Play ();
		}
	}

	public void PlayShipDestroyed () {
		if (ShipDestroyed != null) {
			ShipDestroyed.Play();
		}
	}

	public void PlayNewNotification () {
		if (NewNotification != null) {
			NewNotification.Play ();
		}
	}

	public void PlayRouteSet(){
		if (RouteSet != null) {
			RouteSet.Play ();
		}
	}

	public void PlayRouteUnset(){
		if (RouteUnset != null) {
			RouteUnset.Play ();
		}
	}
}
