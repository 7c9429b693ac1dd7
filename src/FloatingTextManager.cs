/*
 * Spawns text objects from a sibling GameObjectFactory and moves each one in a straight line from
 * a start to an end position over a given number of seconds. Once its time has passed, the text is
 * handed back to the factory. Each frame first advances every tracked text, then removes the
 * finished ones in a second pass, so the list is never changed while it is being enumerated.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ActiveText
{
	public GameObject textObject;
	public Vector3 startPos;
	public Vector3 endPos;
	public float elapsedTime;
	public float maxTime;
	public ActiveText(GameObject obj, float time, Vector3 start, Vector3 end)
	{
		textObject = obj;
		maxTime = time;
		elapsedTime = 0;
		startPos = start;
		endPos = end;
	}
}

public class FloatingTextManager : MonoBehaviour 
{
	private GameObjectFactory TextFactory;
	private List<ActiveText> activeTexts;
	private List<ActiveText> toDelete;

	void Awake()
	{
		TextFactory = GetComponent<GameObjectFactory>();
		activeTexts = new List<ActiveText>();
		toDelete = new List<ActiveText>();
	}

	public void CreateFloatingText(string text, Vector3 startPosition, Vector3 endPosition, float seconds)
	{
		GameObject floatText = TextFactory.CreateObject();
		TextMesh textMesh = floatText.GetComponent<TextMesh>();
		floatText.transform.position = startPosition;
		textMesh.text = text;
		activeTexts.Add(new ActiveText(floatText, seconds, startPosition, endPosition));
		floatText.SetActive(true);
	}

	void Update()
	{
		toDelete.Clear();
		foreach(ActiveText activeText in activeTexts)
		{
			activeText.elapsedTime += Time.deltaTime;
			// Lerp clamps, so the text stays at endPos once normalizedTime passes 1; removal waits
			// until it is strictly above 1.
			float normalizedTime = activeText.elapsedTime / activeText.maxTime;
			Vector3 position = Vector3.Lerp(activeText.startPos, activeText.endPos, normalizedTime);
			activeText.textObject.transform.position = position;
			if(normalizedTime > 1.0f)
				toDelete.Add(activeText);
		}

		for(int i = 0; i < toDelete.Count; ++i)
		{
			TextFactory.DestroyObject(toDelete[i].textObject);
			activeTexts.Remove(toDelete[i]);
		}
	}
}
