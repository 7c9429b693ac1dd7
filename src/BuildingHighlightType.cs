/// <summary>
/// How a harbour building (or the sail-away button) is drawn: its normal look, blinking to draw
/// the eye, or disabled so that it does not react.
/// </summary>
public enum BuildingHighlightType
{
	Default,
	Blinking,
	Disabled
}
