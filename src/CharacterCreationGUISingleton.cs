/*
 * Keeps the character creation screen's inspector-set strings, colours and state sprites (idle,
 * highlight, inactive, selected, checked) in one shared component, reached through the Singleton
 * base, so GUI code can swap visuals as controls change state.
 */
#region

using UnityEngine;

#endregion

public class CharacterCreationGUISingleton : Singleton<CharacterCreationGUISingleton>
{
	public string CaptainDefaultName;
	public string PointsLeft;

	public Sprite TraitUnselected;
	public Sprite TraitSelected;

	public Sprite PlayHighlight;
	public Sprite PlayIdle;
	public Sprite PlayInactive;

	public Sprite MenuHighlight;
	public Sprite MenuIdle;

	public Sprite LevelUpIdle;
	public Sprite LevelUpHighlight;
	public Sprite LevelDownIdle;
	public Sprite LevelDownHighlight;

	public Sprite AssignIdle;
	public Sprite AssignHighlight;
	public Sprite AssignInactive;

	public Sprite CloseIdle;
	public Sprite CloseHighlight;

	public Color SelectedTextColor;
	public Color UnselectedTextColor;
	public Color InactiveTextColor;

	public Sprite CheckBoxIdleUnchecked;
	public Sprite CheckBoxIdleChecked;

	public Sprite CheckBoxHighlightUnchecked;
	public Sprite CheckBoxHighlightChecked;

	/// <summary>
	/// Being protected, the constructor can't be called with new from unrelated classes, so the
	/// shared instance comes through the Singleton base.
	/// </summary>
	protected CharacterCreationGUISingleton()
	{
	}
}
