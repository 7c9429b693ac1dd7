/*
 * Holds the sprites, label strings and text colors that the newspaper manager uses to restyle
 * buttons for their inactive, active and disabled states. The manager reaches it through
 * Singleton<NewspaperGUISingleton>.Instance.
 */
using System;
using UnityEngine;

public class NewspaperGUISingleton : Singleton<NewspaperGUISingleton>
{
	public Sprite InactiveUpdateMapButton;
	public Sprite ActiveUpdateMapButton;
	public Sprite InactiveCloseButton;
	public Sprite ActiveCloseButton;
	public Sprite DisabledCloseButton;

	public String PressedUpdateMapText;
	public String UnpressedUpdateMapText;

	public Sprite InactiveTabButton;
	public Sprite ActiveTabButton;
	public Sprite DisabledTabButton;
	public String NewsTabText;
	public String JobsTabText;
	public String CloseTabText;

	public Color InactiveTextColor;
	public Color ActiveTextColor;
	public Color DisabledTextColor;

	protected NewspaperGUISingleton() {}
}
