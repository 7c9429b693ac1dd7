/*
 * Holds the skills screen's colours, sprites and label strings as inspector-set fields on one
 * shared instance reached through Singleton<SkillsGUISingleton>.Instance. It contains no logic;
 * other code reads these fields to style skills, branches, sub-skills and unlock buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillsGUISingleton : Singleton<SkillsGUISingleton>
{
		/// <summary>
		/// Three colours for a working skill, one each for the selected, unselected and inactive
		/// cases.
		/// </summary>
		public Color SelectedWorkingSkillColor;
		public Color UnselectedWorkingSkillColor;
		public Color InactiveWorkingSkillColor;
    public List<Sprite> SelectedWorkingSkillIcons;
    public List<Sprite> UnselectedWorkingSkillIcons;
		public List<Sprite> InactiveUnselectedSkillLevelIcons;
		public List<Sprite> InactiveSelectedSkillLevelIcons;
		public List<Sprite> ActiveUnselectedSkillLevelIcons;
		public List<Sprite> ActiveSelectedSkillLevelIcons;
		/// <summary>
		/// Unlock button sprites for the idle, highlighted and disabled cases, plus a large variant
		/// that has no disabled sprite.
		/// </summary>
		public Sprite IdleUnlockButton;
		public Sprite HighlightedUnlockButton;
		public Sprite DisabledUnlockButton;
		public Sprite IdleLargeUnlockButton;
		public Sprite HighlightedLargeUnlockButton;
		public Color InactiveUnlockButtonTextColor;
		public Color ActiveUnlockButtonTextColor;
		public Color DisabledUnlockButtonTextColor;
		public List<Sprite> SmallUnselectedSkillLevelIcons;
		public List<Sprite> SmallSelectedSkillLevelIcons;
		public List<Sprite> UnselectedBranchIcons;
		public List<Sprite> SelectedBranchIcons;
		public List<Sprite> SmallUnselectedBranchIcons;
		public List<Sprite> SmallSelectedBranchIcons;
		public Sprite CabinBoyUpgradeActiveButton;
		public Sprite CabinBoyUpgradeInactiveButton;
		public string UnlockSkillButtonText;
		public string ActivateSkillButtonText;
		public string UnlockBranchButtonText;
		public Sprite AssignedSubSkillIcon;
		public Sprite UnlockableActiveSubSkillIcon;
		public Sprite AssignableActiveSubSkillIcon;
		public Sprite UnlockableInactiveSubSkillIcon;
		public Sprite AssignableInactiveSubSkillIcon;
		public string UnlockedSkillNamePostfix;
		public string SkillCostPostfix;
		public string SkillRequiredPostfix;
		public string PointsLeft;

		/// <summary>
		/// Protected, so outside code cannot create the type with new.
		/// </summary>
		protected SkillsGUISingleton()
		{
		}
}
