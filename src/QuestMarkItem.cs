/*
 * Tags a scene object as a quest mark for QuestMarkDBFiller to collect.
 */
using UnityEngine;

public class QuestMarkItem : MonoBehaviour {
	public QuestsSpecsDB.QuestType QuestType;
	public int QuestNumber;
	public int MarkNumber;
}
