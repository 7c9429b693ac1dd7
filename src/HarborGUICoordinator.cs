using UnityEngine;

/// <summary>
/// Central hub of the harbour screens: holds the city background, each building's screen, the
/// harbour state and its event bus, so that other code (the tutorial, the main menu, cash changes)
/// reaches them in one place.
/// </summary>
public class HarborGUICoordinator : Singleton<HarborGUICoordinator>
{
	public HarborBackgroundController HarborBack;
	public HarborGameManager HarborManager;
	public HarborEventManager EventManager;

	public TavernGUIManager TavernGUI;
	public ShipwrightGUIManager ShipwrightGUI;
	public ShipUpgradesGUIManager ShipUpgradesGUI;
	public MerchantGUIManager MerchantGUI;
	public NewspaperGUIManager NewspaperGUI;
	public JobsGUIManager JobsGUI;

	protected HarborGUICoordinator() { }

	/// <summary>
	/// The tavern holds the menu button, so it is refreshed when the main menu opens or closes.
	/// </summary>
	public void OnMenuOpened()
	{
		TavernGUI.SetAllComponentsDirty();
	}

	public void OnMenuClosed()
	{
		TavernGUI.SetAllComponentsDirty();
	}
}
