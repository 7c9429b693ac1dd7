/*
 * Maps crew state types to icons through an inspector-filled list on a singleton; GetIcon returns
 * the icon of the first element whose Type matches, or null when none does.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class StateGUIElements
{
	public CrewStateSpecsDB.CrewStateType Type;
	public Sprite Icon;
}

public class StateGUISingleton : Singleton<StateGUISingleton>
{
	public List<StateGUIElements> Elements;

	protected StateGUISingleton()
	{
	}

	/// <summary>
	/// Editor context-menu helper that rebuilds Elements with one entry per CrewStateType value,
	/// clearing any icons already assigned.
	/// </summary>
	[ContextMenu("Init array")]
	void FillArray()
	{
		var names = Enum.GetValues(typeof(CrewStateSpecsDB.CrewStateType)) as CrewStateSpecsDB.CrewStateType[];
		Elements.Clear();
		for (int i = 0; i < names.Length; i++)
		{
			var add = new StateGUIElements();
			add.Type = names[i];
			Elements.Add(add);
		}
	}

	public Sprite GetIcon(CrewStateSpecsDB.CrewStateType stateType)
	{
		foreach (StateGUIElements el in Elements)
		{
			if (el.Type == stateType)
			{
				return el.Icon;
			}
		}
		return null;
	}
}
