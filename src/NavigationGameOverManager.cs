/*
 * Ends demo games on a fixed in-game date. On each date change it compares the game date with the
 * configured end day, month and year. Once that date is reached, it pauses the simulation and
 * shows the end-demo game-over screen.
 */
using System;
using UnityEngine;


public class NavigationGameOverManager : MonoBehaviour
{
	public GameOverGUIManager GUIManager;
	public SimulationEventManager SimEventManager;

	public int EndDemoDay;
	public int EndDemoMonth;
	public int EndDemoYear;

	private GameDB gameDB;

	private void Start()
	{
		gameDB = Singleton<LevelManager>.Instance.gameDB;
	}

	private void OnEnable()
	{
		SimEventManager = UnityEngine.Object.FindObjectOfType<SimulationEventManager>();
		SimEventManager.RegisterTo(OnDateChanged, BaseSimulationEventManager.Slot.DateChanged);
	}

	private void OnDisable()
	{
		SimEventManager.UnregisterTo(OnDateChanged, BaseSimulationEventManager.Slot.DateChanged);
	}

	private void OnDateChanged()
	{
		// Check if the time limit has been exceeded
		if (gameDB.Demo)
		{
			// DateTime throws if the three fields do not form a valid date, such as month 13 or
			// day 0.
			DateTime limitTime = new DateTime(EndDemoYear, EndDemoMonth, EndDemoDay);
			DateTime currentTime = gameDB.CurrentTime.GetDateTime();

			// The >= test also ends a game whose date is already past the limit.
			if (currentTime >= limitTime)
			{
				SimEventManager.PushPause(true);
				GUIManager.ShowGameOver(GameOverSpecsDB.GameOverCondition.EndDemo, 0);
			}
		}
	}

	[ContextMenu("Test Game Over")]
	private void TestGameOver()
	{
		GUIManager.ShowGameOver(GameOverSpecsDB.GameOverCondition.CaptainDies, 0);
	}
}
