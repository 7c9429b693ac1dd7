using System;

/// <summary>
/// A harbour building's name and description, shown in its tooltip.
/// </summary>
[Serializable]
public class BuildingInfo
{
	public HarborBackgroundController.HarborItem Building;
	public string Name;
	public string Description;
}
