/*
 * Editor helper that gathers quest mark positions from child objects and writes them into a quest
 * specs database. Run the Get command first. It reads each child's QuestMarkItem, snaps the
 * child's position to the center of the visibility-graph grid cell beneath it, and skips children
 * without the component or outside the grid. Put then copies the gathered list, as an array, into
 * the specs' Marks.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class QuestMarkDBFiller : MonoBehaviour {
	public GameStaticDB gameStaticDB;
	public VisibilityGraphData GraphData;
	public List<QuestMark> marks;

	[ContextMenu("Get Quest Marks from Child Objects")]
	private void GetQuestMarks() {
		marks = new List<QuestMark> ();

		for (int i=0; i<transform.childCount; i++) {
			Transform t = transform.GetChild (i);
			QuestMarkItem item = t.GetComponent<QuestMarkItem> ();
			
			if (item == null) {
				continue;
			}

			QuestMark mark = new QuestMark ();
			mark.QuestType = item.QuestType;
			mark.QuestNumber = item.QuestNumber;
			mark.MarkNumber = item.MarkNumber;

			GridCell cell = GraphData.Grid.GetCellFromPosition(t.position.x, t.position.y, false);
			if (cell == null) {
				continue;
			}

			mark.Position = GraphData.Grid.GetCellCenter(cell);

			marks.Add (mark);
			
		}
	}

	[ContextMenu("Put Quest Marks in DB")]
	private void PutQuestMarks() {
		gameStaticDB.QuestSpecs.Marks = marks.ToArray ();
	}

    public void PutQuestMarks(QuestsSpecsDB specs)
    {
        specs.Marks = marks.ToArray();
    }
}
