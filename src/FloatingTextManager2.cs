/*
 * Spawns text from a sibling GameObjectFactory, applies its text and outline colours, and fires a
 * named Animator trigger. It keeps no list of its own.
 */
using UnityEngine;

public class FloatingTextManager2 : MonoBehaviour 
{
	private GameObjectFactory TextFactory;

	void Awake()
	{
		TextFactory = GetComponent<GameObjectFactory>();
	}

	public void CreateText(string text, Color color, Color outlineColor, Vector2 position, string animTrigger)
	{
		GameObject floatText = TextFactory.CreateObject();
		floatText.SetActive(true);
		floatText.transform.position = position;
		TextOutline outline = floatText.GetComponent<TextOutline>();
		outline.Change(text, color, outlineColor);

		Animator anim = floatText.GetComponent<Animator>();
		anim.SetTrigger(animTrigger);
	}

	/// <summary>
	/// Activity is judged only by the factory's object count being above zero.
	/// </summary>
	public bool AreTextsAnimating()
	{
		return TextFactory.GetObjectsNum() > 0;
	}
}
