// The daily roll of the winds' directions and intensities (WindsManager.DailyUpdate) run as a job.
public class WindsDailyUpdateMT : MultithreadedJob
{
	WindsManager manager;

	/// <summary>
	/// Starts the roll; false when a roll is still running.
	/// </summary>
	public bool DoUpdateWinds(WindsManager windsManager)
	{
		if (!IsDone)
		{
			return false;
		}
		manager = windsManager;
		StartJob();
		return true;
	}

	protected override void ThreadFunction()
	{
		manager.DailyUpdate();
	}
}
