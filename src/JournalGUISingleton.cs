/*
 * Holds the journal screen's sprites and colors, set in the inspector, in one singleton. It also
 * defines two serializable records that pair a side-quest type with its unselected background and
 * a reward type with its icon. GetQuestBack chooses a quest entry's background from its category
 * and whether it is selected.
 */
using UnityEngine;
using System.Collections.Generic;
using Smooth.Slinq;

[System.Serializable]
public class SideQuestCategoryGUIElements {
	public QuestsSpecsDB.QuestType Class;
	public Sprite UnselectedBack;
}

[System.Serializable]
public class JournalRewardGUIElements {
	public QuestsSpecsDB.QuestRewardType Reward;
	public Sprite Icon;
}

public class JournalGUISingleton  : Singleton<JournalGUISingleton> {

    public Sprite JournalWidgetActiveButton;
    public Sprite JournalWidgetInactiveButton;
    public Sprite JournalWidgetHighlightButton;

	public Sprite ScrollSelectedButton;
    public Sprite ScrollUnselectedButton;
    public Sprite ScrollInactiveButton;

	public Sprite DeliveryRoute;
	public Sprite DeliveryRouteHighlight;
	public Sprite ShipwreckRoute;
	public Sprite ShipwreckRouteHighlight;

	public Sprite FilterWidgetActiveButton;
    public Sprite FilterWidgetInactiveButton;
    public Sprite FilterWidgetHighlightButton;

	public Sprite WindsWidgetActiveButton;
    public Sprite WindsWidgetInactiveButton;
    public Sprite WindsWidgetHighlightButton;

    public List<SideQuestCategoryGUIElements> SideQuestsGUIElements;

	public Sprite MainQuestSelectedBack;
	public Sprite MainQuestUnselectedBack;

	public Sprite SideMinorQuestSelectedBack;
	public Sprite SideMinorQuestUnselectedBack;

	public Sprite StatusGoingIcon;
	public Sprite StatusCompletedIcon;

	public Sprite GoToQuestSelectedBack;
	public Sprite GoToQuestUnselectedBack;
	public Sprite GoToQuestInactiveBack;

	public Color SelectedTextColor;
	public Color UnselectedTextColor;
	public Color InactiveTextColor;

	public JournalRewardGUIElements[] RewardElements;
	/// <summary>
	/// Not read here; it sits beside BigNumberBack and SmallNumberBackActive.
	/// </summary>
	public int MinRewardDigitsForBigNumberBack;
	public Sprite BigNumberBack;
	public Sprite SmallNumberBackActive;

	protected JournalGUISingleton() {}

	/// <summary>
	/// sideClass only matters for unselected side quests, and it defaults to Hunting. Selected side
	/// quests share the minor-quest sprites. For example, Main with selected false returns
	/// MainQuestUnselectedBack, and Side with selected true falls through to
	/// SideMinorQuestSelectedBack.
	/// </summary>
	public Sprite GetQuestBack(QuestsSpecsDB.QuestCategoryType category, bool selected, QuestsSpecsDB.QuestType sideClass = QuestsSpecsDB.QuestType.Hunting) {

		if(category == QuestsSpecsDB.QuestCategoryType.Side && !selected) {
			// Takes the first entry whose Class matches, so later duplicates are ignored. The list
			// needs an entry for each side type passed in.
			var element = SideQuestsGUIElements.Slinq().First(e => e.Class == sideClass);
			return element.UnselectedBack;
		}

		if(category == QuestsSpecsDB.QuestCategoryType.Main)
			return selected ? MainQuestSelectedBack : MainQuestUnselectedBack;

		return selected ? SideMinorQuestSelectedBack : SideMinorQuestUnselectedBack;
	}

}
