/*
 * Shows a harbour date and city name on two text objects and sets their tooltips, reporting
 * GUIType as its GUI id and UIIndex as its index. Fill needs a TextMesh on both objects.
 * FillTooltips skips any object that has no TooltipComponent.
 */
using UnityEngine;

/// <summary>
/// The harbour's calendar: the date and the city's name, each with its tooltip.
/// </summary>
public class HarborCalendarGUIComponent : GUIComponent
{
	public GameObject UITextDate;
	public GameObject UITextCity;

	public int UIIndex;
	public TavernGUIManager.TavernGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public void Fill(string date, string cityName)
	{
		UITextDate.GetComponent<TextMesh>().text = date;
		UITextCity.GetComponent<TextMesh>().text = cityName;
	}

	public void FillTooltips(string dateTooltip, string cityTooltip)
	{
		TooltipComponent dateComp = UITextDate.GetComponent<TooltipComponent>();
		if (dateComp != null)
			dateComp.TooltipText = dateTooltip;
		TooltipComponent cityComp = UITextCity.GetComponent<TooltipComponent>();
		if (cityComp != null)
			cityComp.TooltipText = cityTooltip;
	}
}
