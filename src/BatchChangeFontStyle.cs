/*
 * A context-menu action sets StyleToApply on every TextMesh found whose font and style match
 * FontToChange and StyleToChange.
 */
using UnityEngine;

public class BatchChangeFontStyle : MonoBehaviour {
	public Font FontToChange;
	public FontStyle StyleToChange;
	public FontStyle StyleToApply;


	[ContextMenu ("Change Font Style")]
	void ChangeFontStyle()
	{
		var allText = FindObjectsOfType<TextMesh>();

		foreach( var t in allText )
		{
			if( t.font == FontToChange && t.fontStyle == StyleToChange )
			{
				t.fontStyle = StyleToApply;
			}
		}
	}

}
