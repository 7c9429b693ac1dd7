using UnityEngine;

/// <summary>
/// Post combat box GUI component.
/// </summary>
public class PostCombatBoxGUIComponent : MonoBehaviour 
{
	public GameObject UITextObject;
	public GameObject UISpriteObject;
	[TextArea]
	public string BaseTooltip;

	/// <summary>
	/// Change the specified text and tooltip.
	/// </summary>
	/// <param name="text">Text.</param>
	/// <param name="tooltip">Tooltip.</param>
	public void Change(string text, string tooltip)
	{
		TooltipComponent tooltipComponent = GetComponent<TooltipComponent> ();
		if (UITextObject != null) {
			TextMesh uitext = UITextObject.GetComponent<TextMesh>();
			uitext.text = text;
			// The tooltip takes either one format slot for the text or two for the text and the
			// extra tooltip string.
			if (BaseTooltip.GetParameterCount() == 1) {
				tooltipComponent.TooltipText = string.Format(BaseTooltip, text);
			} else {
				tooltipComponent.TooltipText = string.Format(BaseTooltip, text, tooltip);
			}
		} else {
			// With no text object, the tooltip shows BaseTooltip unformatted and the tooltip
			// argument is ignored.
			tooltipComponent.TooltipText = BaseTooltip;
		}
	}

	/// <summary>
	/// Gets the box half width.
	/// </summary>
	/// <returns>The box half width.</returns>
	public float GetBoxHalfWidth()
	{
		// Returns half the world-space width of the sprite's bounds, for use in layout.
		return UISpriteObject.GetComponent<SpriteRenderer> ().bounds.extents.x;
	}
}
