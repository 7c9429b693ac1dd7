/*
 * Button in the skills GUI that reports its GUIType as its ID and UIIndex as its index. It
 * forwards hovers and main-action clicks to its SkillsGUIManager, and other clicks return false.
 */
using UnityEngine;




public class SkillsButtonGUIComponent : GUIComponent

{

	public int UIIndex;

	public SkillsGUIManager.SkillsGUIType GUIType;



	public override int GetGuiID()

	{

		return (int)this.GUIType;

	}



	public override int GetGuiIndex()

	{

		return this.UIIndex;

	}



	public override bool OnHover()

	{

		// The cast requires this component's Manager to be a SkillsGUIManager.
		SkillsGUIManager skillsGUIManager = (SkillsGUIManager)base.Manager;

		return skillsGUIManager.OnHover(this);

	}



	public override bool OnClick(bool mainAction)

	{

		if (mainAction)

		{

			SkillsGUIManager skillsGUIManager = (SkillsGUIManager)base.Manager;

			return skillsGUIManager.OnClick(this);

		}

		return false;

	}

}
