/*
 * Declares an empty marker interface, AbstractParam, and ScriptableObject wrappers that each hold
 * one value of a different type. It also declares a serializable AbstractParam container built on
 * IUnifiedContainer. IUnifiedTest only holds such fields, and its Start and Update do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public interface AbstractParam {
}

[System.Serializable]
public class IntParam : ScriptableObject, AbstractParam {
	public int Param;
}

[System.Serializable]
public class EnumParam : ScriptableObject, AbstractParam {
	public Enum Param;
}

[System.Serializable]
public class ListIntParam : ScriptableObject, AbstractParam {
	public List<int> Param;
}


[System.Serializable]
public class ListDBParam : ScriptableObject, AbstractParam {
	public GameDB Param;
}


[System.Serializable]
public class GUIManagerParam : ScriptableObject, AbstractParam {
	public GUIManager Param;
}


[System.Serializable]
public class AbstractContainer : IUnifiedContainer<AbstractParam> {}

public class IUnifiedTest : MonoBehaviour {
	public AbstractContainer cont;
	public AbstractParam cont2;
	public Dictionary<int, string> dic;

	void Start() {
	}

	void Update() {
	}
}
