/*
 * Holds the shared sprites, colors and placeholder text the bug report dialog reads through
 * Singleton<BugReportGUISingleton>.Instance for active and inactive checkboxes, buttons and an
 * empty description.
 */
using UnityEngine;

public class BugReportGUISingleton : Singleton<BugReportGUISingleton>
{
	public Sprite ActiveCheckBoxChecked;
	public Sprite ActiveCheckBoxUnchecked;
	public Sprite InactiveCheckBoxChecked;
	public Sprite InactiveCheckBoxUnchecked;
	public Sprite ActiveButton;
	public Sprite InactiveButton;
	public Color ActiveButtonTextColor;
	public Color InactiveButtonTextColor;

	public string EmptyStringDescription;
	public Color EmptyStringColor, DefaultStringColor;
	
	protected BugReportGUISingleton() {}

}
