using UnityEngine;

/// <summary>
/// A debugging script that allows gets the number of seconds between two dates.
/// To run the script, select this script instance. Then locate it
/// in the inspector, right click, and select Calculate Seconds Difference.
/// </summary>
public class DateDiffTest : MonoBehaviour {
	public int fromDay;
	public int fromMonth;
	public int fromYear;
	public float fromSeconds = 0;
	public int toDay;
	public int toMonth;
	public int toYear;
	public float toSeconds = 0;
	public float Difference;

	[ContextMenu ("Calculate Seconds Difference")]
	void TestDiff() {
		// Both dates are built from inspector fields, so Difference updates only when the context
		// menu runs.
		TimeStamp from = new TimeStamp(fromDay, fromMonth, fromYear, fromSeconds);
		TimeStamp to = new TimeStamp(toDay, toMonth, toYear, toSeconds);
		// Result is stored in a public field so it shows in the inspector.
		Difference = Utils.GetSecondsDifference (from, to);
	}
}
