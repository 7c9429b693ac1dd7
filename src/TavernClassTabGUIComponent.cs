/*
 * Tavern class tab that hands main clicks and hovers to its TavernGUIManager and redraws itself by
 * state. SetTabState takes the sorting order from TavernClassTabSingleton and the tab sprite from
 * the CrewGUISingleton class icon entry whose Class matches this tab's.
 */
using System.Linq;
using UnityEngine;
using Smooth.Slinq;

public class TavernClassTabGUIComponent : GUIComponent
{
		public enum TabGUIState
		{
				Unselected,
				Highlight,
				Selected,
                Blinking,
		}

		public CrewClassDB.ClassType Class;
		public GameObject UISpriteClassIcon;
        public GameObject Overlay;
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

        public override bool OnHover()
        {
            TavernGUIManager manager = (TavernGUIManager)this.Manager;
            return manager.OnHover(this);
        }

		public override int GetGuiID ()
		{
				return (int)GUIType;
		}

		public override int GetGuiIndex ()
		{
				return UIIndex;
		}

		public void SetTabState (TabGUIState state)
		{
				SpriteRenderer render = UISpriteClassIcon.GetComponent<SpriteRenderer> ();
				// Only Selected gets the selected sorting order, so Highlight is drawn at the
				// unselected order with the selected sprite.
				render.sortingOrder = state == TabGUIState.Selected ? Singleton<TavernClassTabSingleton>.Instance.ZTabSelected : Singleton<TavernClassTabSingleton>.Instance.ZTabUnselected;
                var classElement = Singleton<CrewGUISingleton>.Instance.ClassIcons.Slinq().First(i => i.Class == this.Class);
				// Blinking uses the unselected sprite and shows the Overlay instead.
				render.sprite = state != TabGUIState.Unselected && state != TabGUIState.Blinking ? classElement.SelectedTabUp : classElement.UnselectedTabUp;
                if (Overlay != null)
                {
                    Overlay.SetActive(state == TabGUIState.Blinking);
                }
		}
}
