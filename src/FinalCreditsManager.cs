/*
 * Starts the ending credits when a cutscene finishes after the game is complete, and goes back to
 * the main menu when the credits end or the player presses Escape. The manager listens for
 * CutsceneFinished only while enabled. StartCredits turns on the credit objects, sets the animator
 * trigger, records the start time and fires EndingCreditsStarted.
 */
using UnityEngine;
using System.Collections.Generic;

public class FinalCreditsManager : MonoBehaviour
{
	public SimulationEventManager SimEventManager;

	public List<GameObject> CreditsObjects;

	public Animator CreditsAnimation;

	private int startCreditsTriggerHash = Animator.StringToHash("StartCredits2");

	private bool creditsRolling;

	private float timeCreditsStarted;

	void Awake()
	{
		creditsRolling = false;
	}
	
	void OnEnable()
	{
		SimEventManager.RegisterTo(OnCutsceneFinished, SimulationEventManager.SimulationEvent.CutsceneFinished);
	}

	void OnDisable()
	{
		SimEventManager.UnregisterTo(OnCutsceneFinished, SimulationEventManager.SimulationEvent.CutsceneFinished);
	}

	public void OnCreditsFinished()
	{
		Singleton<LevelManager>.Instance.ResetAndLoadLevel(LevelManager.LevelType.MainMenu);
	}

	void OnCutsceneFinished()
	{
		// creditsRolling stops a later cutscene event from starting the credits a second time.
		if (!creditsRolling && Singleton<DBUtils>.Instance.IsGameFinished())
		{
			StartCredits();
		}
	}

	void StartCredits()
	{
		CreditsObjects.ForEach(c => c.SetActive(true));

		CreditsAnimation.SetTrigger(startCreditsTriggerHash);

		creditsRolling = true;

		timeCreditsStarted = Time.time;

		SimEventManager.Fire(SimulationEventManager.SimulationEvent.EndingCreditsStarted);
	}

	[ContextMenu("Test Credits")]
	void TestCredits()
	{
		StartCredits();
	}

	void Update()
	{
		// Escape is ignored for the first second after the credits start.
		if (creditsRolling && (Time.time > (timeCreditsStarted + 1.0f)) && Input.GetKeyDown(KeyCode.Escape))
		{
			OnCreditsFinished();

			creditsRolling = false;
		}
	}
}
