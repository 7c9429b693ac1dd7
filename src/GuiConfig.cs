using System;

// Per-game choices made in the screens (hourglasses, journal filters, confirmations). Stored in GameDB.GUIConfig.
[Serializable]
public class GuiConfig
{
	public bool CaptainHourglassActive;
	public bool ShipHourglassActive;
	public bool JournalHourglassActive;
	public bool WhalesFilterActive;
	public bool WindsFilterActive;
	public bool DontShowConfirmResearchTechnology;
}
