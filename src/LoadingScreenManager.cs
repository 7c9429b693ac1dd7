/*
 * On Awake, picks a random loading background and tip for the level SwitchPhaseManager will load
 * next, using any entry when none lists that level. The tip is then fitted to the text's line
 * width and MaxLines.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One candidate screen: a background and a tip that may appear when loading any of the listed
/// levels.
/// </summary>
[System.Serializable]
public class TipAndBackground
{
	public List<LevelManager.LevelType> Levels;
	public Sprite Screen;
	[TextArea]
	public string Tip;
}
public class LoadingScreenManager : MonoBehaviour 
{
	[Header("Screens and Tips")]
	public List<TipAndBackground> Screens;
	
	[Header("Parameters")]
	public int MaxLines;
	
	[Header("References")]
	public SpriteRenderer BackRenderer;
	public TextMesh TipText;
	public Font FontRef;
	
	void Awake()
	{
		SwitchPhaseManager manager = FindObjectOfType<SwitchPhaseManager>();
		LevelManager.LevelType nextLevel = manager.GetNextLevel();
		List<TipAndBackground> canAppear = Screens.Where(s => s.Levels.Contains(nextLevel)).ToList();
		if (canAppear.Count == 0)
		{
			canAppear = Screens;
		}
		TipAndBackground chosen = Utils.GetRandomListElement(canAppear);
		BackRenderer.sprite = chosen.Screen;
		
		TextMeshExtra meshExtra = TipText.GetComponent<TextMeshExtra>();
		string txt = TextBoundsHelper.GetTextInBounds(FontRef, TipText.transform.localScale, 1, chosen.Tip, meshExtra.lineWidth, MaxLines, false);
		TipText.text = txt;
	}
}
