using System;
using UnityEngine;

/// <summary>
/// The icons and tab sprites of one crew class.
/// </summary>
[Serializable]
public class ClassGUIElements
{
	public CrewClassDB.ClassType Class;
	public Sprite TooltipImage;
	public Sprite BigImage;
	public Sprite SelectedTabUp;
	public Sprite UnselectedTabUp;
	public Sprite SelectedTabLeft;
	public Sprite InactiveTabLeft;
	public Sprite UnselectedTabLeft;
	public Sprite SelectedTabRight;
	public Sprite InactiveTabRight;
	public Sprite UnselectedTabRight;
}
