/*
 * Clickable tavern element tied to a crew class; a main-action click is handed to the owning
 * TavernGUIManager, any other click returns false.
 */
using UnityEngine;

public class TavernCaptainLevelUpGUIComponent : GUIComponent
{
		public CrewClassDB.ClassType Class;
		public int UIIndex;
		public TavernGUIManager.TavernGUIType GUIType;

		public override bool OnClick (bool mainAction)
		{
				if (mainAction) {
						TavernGUIManager manager = (TavernGUIManager)this.Manager;
						return manager.OnClick (this);
				}
				return false;
		}

		public override int GetGuiID ()
		{
				return (int)GUIType;
		}

		public override int GetGuiIndex ()
		{
				return UIIndex;
		}
}
