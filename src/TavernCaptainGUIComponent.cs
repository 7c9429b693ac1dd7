/*
 * Tavern panel for one captain; Fill writes each value it is given into the TextMesh,
 * SpriteRenderer and HorizScaleSliceController children set in the inspector. The three bars take
 * ratios (experience, health and the captain's share of the lay), and UpdateMaterial is called
 * after each bar's factors are set. Format strings and the empty skill slot sprite come from
 * TavernGUISingleton.
 */
using System.Collections.Generic;
using UnityEngine;

public class TavernCaptainGUIComponent : GUIComponent
{
		public GameObject UITextName;
		public GameObject UITextLevel;
		public GameObject UIBarXP;
		public GameObject UITextXP;
		public GameObject UISpritePortrait;
		public GameObject UITextPrestige;
		public GameObject UITextCash;
		public GameObject UITextLay;
		public GameObject UICompHealthBar;
		public GameObject UITextHealth;
		public GameObject UITextHunting;
		public GameObject UITextSailing;
		public GameObject UITextScience;
		public GameObject UITextCrafting;
		public GameObject UICompWhaleLay;
		public GameObject UITextCaptainLay;
		public GameObject UITextCrewLay;
		public List<GameObject> UISpritesSkill;
		public List<GameObject> UISpritesTrait;
		public List<GameObject> UISpritesState;
		public GameObject UISpriteObject;
		public int UIIndex;
		public TavernGUIManager.TavernGUIType GUIType;

		public override int GetGuiID ()
		{
				return (int)GUIType;
		}

		public override int GetGuiIndex ()
		{
				return UIIndex;
		}

		public void Fill (string Name, int level, int xp, int xpMax, Sprite portrait, int prestige, int cash, int hp, int hpMax, int hunting, int sailing, int science, int crafting, int crewLay, List<Sprite> skills, List<Sprite> traits, List<Sprite> states, Sprite obj)
		{
				// The captain's lay is whatever the crew lay leaves of 100; for example crewLay 30
				// gives captainLay 70 and a bar factor of 0.7.
				int captainLay = 100 - crewLay;
				float captainLayFactor = captainLay / 100f;

				UITextName.GetComponent<TextMesh> ().text = Name;
				UITextLevel.GetComponent<TextMesh> ().text = level.ToString ();

				var xpBar = UIBarXP.GetComponent<HorizScaleSliceController> ();
				// xpMax of -1 means no upper value: the bar is drawn full and the text shows raw
				// xp instead of the xp/max format. Example: xp 150 of xpMax 200 gives factor 0.75.
				float xpFactor = xpMax == -1 ? 1f : (float)xp / (float)xpMax;
				xpBar.SliceFactor = xpFactor;
				xpBar.UpdateMaterial ();
				if (xpMax == -1) {
						UITextXP.GetComponent<TextMesh> ().text = xp.ToString ();
				} else {
						UITextXP.GetComponent<TextMesh> ().text = string.Format (Singleton<TavernGUISingleton>.Instance.CaptainXPString, xp.ToString (), xpMax.ToString ());
				}

				UISpritePortrait.GetComponent<SpriteRenderer> ().sprite = portrait;
				UITextPrestige.GetComponent<TextMesh> ().text = prestige.ToString ();
				UITextCash.GetComponent<TextMesh> ().text = "$ " + cash.ToString ();
				UITextLay.GetComponent<TextMesh> ().text = captainLay.ToString () + "%";

				var healthBar = UICompHealthBar.GetComponent<HorizScaleSliceController> ();
				// Example: hp 45 of hpMax 60 gives 0.75; ScaleFactor is reset to 1 on every fill.
				float hpFactor = (float)hp / (float)hpMax;
				healthBar.SliceFactor = hpFactor;
				healthBar.ScaleFactor = 1f;
				healthBar.UpdateMaterial ();
				UITextHealth.GetComponent<TextMesh> ().text = string.Format (Singleton<TavernGUISingleton>.Instance.CaptainHPString, hp.ToString (), hpMax.ToString ());

				UITextHunting.GetComponent<TextMesh> ().text = hunting.ToString ();
				UITextSailing.GetComponent<TextMesh> ().text = sailing.ToString ();
				UITextScience.GetComponent<TextMesh> ().text = science.ToString ();
				UITextCrafting.GetComponent<TextMesh> ().text = crafting.ToString ();

				var layBar = UICompWhaleLay.GetComponent<HorizScaleSliceController> ();
				layBar.SliceFactor = captainLayFactor;
				layBar.UpdateMaterial ();
				UITextCaptainLay.GetComponent<TextMesh> ().text = captainLay.ToString () + "%";
				UITextCrewLay.GetComponent<TextMesh> ().text = crewLay.ToString () + "%";

				// Each skill renderer shows the given sprite if there is one, else the empty-slot
				// sprite while its index is below the captain skill slot count from DBUtils, else
				// nothing. Example: 2 skills, 4 slots, 6 renderers gives skills in 0 to 1, empty
				// slots in 2 to 3 and blanks in 4 to 5.
				for (int i = 0; i < UISpritesSkill.Count; i++) {
						var render = UISpritesSkill [i].GetComponent<SpriteRenderer> ();
						if (i < skills.Count && skills [i] != null) {
								render.sprite = skills [i];
						} else if (i < Singleton<DBUtils>.Instance.GetCaptainSkillSlots ()) {
								render.sprite = Singleton<TavernGUISingleton>.Instance.EmptySkillSlot;
						} else {
								render.sprite = null;
						}
				}

				// Renderers beyond the given list are cleared to null; list entries beyond the
				// renderers are ignored.
				for (int i = 0; i < UISpritesTrait.Count; i++) {
						UISpritesTrait [i].GetComponent<SpriteRenderer> ().sprite = i < traits.Count ? traits [i] : null;
				}

				for (int i = 0; i < UISpritesState.Count; i++) {
						UISpritesState [i].GetComponent<SpriteRenderer> ().sprite = i < states.Count ? states [i] : null;
				}

				UISpriteObject.GetComponent<SpriteRenderer> ().sprite = obj;
		}
}
