/*
 * Runs the harbor merchant screen, where the player stages barrel purchases and sales per resource
 * before anything on the ship changes. Four counters hold the net barrels staged for each
 * resource, positive for bought and negative for sold, and session cash and cargo are always
 * derived from the ship's stored values plus these counters. ShowGUI activates the screen objects,
 * zeroes the counters and marks every component dirty, and UpdateGUIComponent then routes each
 * component by its GUIType to a matching Update method. OnHover, OnClick and OnClickHold change
 * the highlight or the counters and mark components dirty again. Confirm writes the counters into
 * the ship and the captain's cash before hiding, while Cancel hides without applying them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Inspector-set colors, sprites and strings read by the merchant update methods through Instance;
/// the protected constructor keeps code outside the class hierarchy from creating it directly.
/// </summary>
public class MerchantGUISingleton : Singleton<MerchantGUISingleton>
{
	public Color SelectedBuySellButtonTextColor;
	public Color UnselectedBuySellButtonTextColor;
	public Color InactiveBuySellButtonTextColor;
	public Sprite ActiveConfirmCancelButtonBackground;
	public Sprite InactiveConfirmCancelButtonBackground;
	public Sprite DisabledConfirmCancelButtonBackground;

	/// <summary>
	/// Template in which UpdateSingleBarrelPrice replaces the %PRICE% token with the price of one
	/// barrel.
	/// </summary>
	public string BarrelPriceHeader;
	public Sprite LowResourceWarningIcon;
	public Color EnoughResourceColor;
	public Color LowResourceColor;

	public Sprite SelectedBuySellButtonSprite;
	public Sprite UnselectedBuySellButtonSprite;
	public Sprite InactiveBuySellButtonSprite;

	/// <summary>
	/// The Return variants label a button whose press would undo staged barrels of the opposite
	/// kind, for example BuyReturnString while a resource is net sold.
	/// </summary>
	public string BuyString;
	public string BuyReturnString;
	public string SellString;
	public string SellReturnString;

	protected MerchantGUISingleton()
	{
	}
}

#region GUI componenets
/// <summary>
/// Sprite element whose GUIType is the ID the manager switches on, and whose UIIndex is cast to
/// ShipDB.ResourceType by every per-resource update method.
/// </summary>
public class MerchantSpriteGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public int UIIndex;
	public MerchantGUIManager.MerchantGUIType GUIType;
	
	public override int GetGuiID()
	{
		return (int)GUIType;
	}
	
	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	/// <summary>
	/// Needs a SpriteRenderer on UISpriteObject; passing null leaves the renderer with no sprite,
	/// which is how the warning icon is hidden.
	/// </summary>
	public void Change(Sprite image)
	{
		var sprite = UISpriteObject.GetComponent<SpriteRenderer>();
		sprite.sprite = image;
	}
}

/// <summary>
/// Text element on a TextMesh, identified the same way as the sprite element, with UIIndex read as
/// a resource type.
/// </summary>
public class MerchantTextGUIComponent : GUIComponent
{
	public GameObject UITextObject;
	public int UIIndex;
	public MerchantGUIManager.MerchantGUIType GUIType;
	
	public override int GetGuiID()
	{
		return (int)GUIType;
	}
	
	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public void Change(string text)
	{
		var textMesh = UITextObject.GetComponent<TextMesh>();
		textMesh.text = text;
	}

	public void ChangeColor(Color color)
	{
		var textMesh = UITextObject.GetComponent<TextMesh>();
		textMesh.color = color;
	}
}

#endregion

public class MerchantGUIManager : GUIManager 
{
	#region data
	/// <summary>
	/// Each value is the ID a component reports through GetGuiID and that UpdateGUIComponent and
	/// OnClick switch on.
	/// </summary>
	public enum MerchantGUIType
	{
		Hold,
		Cash,
		BarrelsAmount,
		BarrelsDuration,
		BuyButton,
		SellButton,
		BarrelsPrice,
		ConfirmButton,
		CancelButton,
		SingleBarrelBuyPrice,
		BarrelsWarningIcon,
		SingleBarrelSellPrice,
		BuyOverlay,
		HelpButton,
		ResourceIcon
	}

	/// <summary>
	/// Screen objects switched on in ShowGUI and off in HideGUI.
	/// </summary>
	public GameObject[] GUIObjects;
	/// <summary>
	/// Hold-time ranges, each giving how many barrels one click or repeated hold step moves; see
	/// GetNumberOfResourceToBeMoved.
	/// </summary>
	public List<BuySellVelocity> BuySellVelocities;
	/// <summary>
	/// Barrel total at which both buy and sell stop for that resource; the check is an exact
	/// equality, so with 5 both buttons go inactive at exactly 5 barrels.
	/// </summary>
	public int BlockWaterAtBarrels;
	public int BlockFoodAtBarrels;
	public int BlockGrogAtBarrels;
	public int BlockWoodAtBarrels;
	/// <summary>
	/// Shows the buy overlay for that resource while its buy button is usable, not hovered and the
	/// screen is idle.
	/// </summary>
	public bool BlinkWaterBuy;
	public bool BlinkFoodBuy;
	public bool BlinkGrogBuy;
	public bool BlinkWoodBuy;
	/// <summary>
	/// When set, Confirm and Cancel are drawn disabled and ignore hover and clicks, so the screen
	/// cannot be left through them.
	/// </summary>
	public bool CantClose;

	private HarborEventManager harborEventManager;
	private TutorialPopupManager tutorialPopupManager;

	/// <summary>
	/// Set by OnHover and cleared in every LateUpdate, so a highlight lasts only until the end of
	/// the frame unless OnHover sets it again.
	/// </summary>
	private GameObject HighlightObject;

	/// <summary>
	/// Net staged barrels per resource for this session, negative when ship stock is being sold;
	/// reset by InitResources and only written to the ship in ApplyResourceChanges.
	/// </summary>
	private int waterBarrelsBought;
	private int foodBarrelsBought;
	private int grogBarrelsBought;
	private int woodBarrelsBought;
	
	// Tooltip resources
	#region CURRENTRESOURCE_00
	private int tp_CURRENTRESOURCE_00 = "CURRENTRESOURCE_00".GetHashCode();
	#endregion
	#region CURRENTRESOURCE_01
	/// <summary>
	/// The tp_ fields hold the hash codes of tooltip key names, which are passed to GetTooltip and
	/// GetFilledTooltip.
	/// </summary>
	private int tp_CURRENTRESOURCE_01 = "CURRENTRESOURCE_01".GetHashCode();
	#endregion
	#region BUYRESOURCE_00
	private int tp_BUYRESOURCE_00 = "BUYRESOURCE_00".GetHashCode();
	#endregion
	#region BUYRESOURCE_01
	private int tp_BUYRESOURCE_01 = "BUYRESOURCE_01".GetHashCode();
	#endregion
	#region BUYRESOURCE_02
	private int tp_BUYRESOURCE_02 = "BUYRESOURCE_02".GetHashCode();
	#endregion
	#region BUYRESOURCE_03
	private int tp_BUYRESOURCE_03 = "BUYRESOURCE_03".GetHashCode();
	#endregion
	#region BUYRESOURCE_04
	private int tp_BUYRESOURCE_04 = "BUYRESOURCE_04".GetHashCode();
	#endregion
	#region SELLRESOURCE_00
	private int tp_SELLRESOURCE_00 = "SELLRESOURCE_00".GetHashCode();
	#endregion
	#region SELLRESOURCE_01
	private int tp_SELLRESOURCE_01 = "SELLRESOURCE_01".GetHashCode();
	#endregion
	#region SELLRESOURCE_02
	private int tp_SELLRESOURCE_02 = "SELLRESOURCE_02".GetHashCode();
	#endregion
	#region RESOURCEPRICE_00
	private int tp_RESOURCEPRICE_00 = "RESOURCEPRICE_00".GetHashCode();
	#endregion
	#region RESOURCEPRICE_01
	private int tp_RESOURCEPRICE_01 = "RESOURCEPRICE_01".GetHashCode();
	#endregion
	#region RESOURCELOW_00
	private int tp_RESOURCELOW_00 = "RESOURCELOW_00".GetHashCode();
	#endregion
	#region CONFIRMMERCHANT_00
	private int tp_CONFIRMMERCHANT_00 = "CONFIRMMERCHANT_00".GetHashCode();
	#endregion
	#region CANCELMERCHANT_00
	private int tp_CANCELMERCHANT_00 = "CANCELMERCHANT_00".GetHashCode();
	#endregion
	#region HELP_00
	private int tp_HELP_00 = "HELP_00".GetHashCode();
	#endregion
	#region HELP_01
	private int tp_HELP_01 = "HELP_01".GetHashCode();
	#endregion
	#region HOLD_00
	private int tp_HOLD_00 = "HOLD_00".GetHashCode();
	#endregion
	#region HOLD_01
	private int tp_HOLD_01 = "HOLD_01".GetHashCode();
	#endregion
	#region RESOURCES_00
	private int tp_RESOURCES_00 = "RESOURCES_00".GetHashCode();
	#endregion
	#region RESOURCES_01
	private int tp_RESOURCES_01 = "RESOURCES_01".GetHashCode();
	#endregion

	#endregion

	#region overrides
	/// <summary>
	/// Assumes a HarborEventManager exists in the scene; the ShowGUI registration made here is
	/// removed again in OnDisable.
	/// </summary>
	void OnEnable()
	{
		harborEventManager = UnityEngine.Object.FindObjectOfType<HarborEventManager>();
		harborEventManager.RegisterTo(ShowGUI, HarborEventManager.HarborEvent.ShowMerchantGUI);
	}

	void OnDisable()
	{
		harborEventManager.UnregisterTo(ShowGUI, HarborEventManager.HarborEvent.ShowMerchantGUI);
	}

	/// <summary>
	/// The popup manager is looked up after each level load and is used only by the Help button
	/// click.
	/// </summary>
	protected override void OnLevelLoaded ()
	{
		base.OnLevelLoaded ();

		tutorialPopupManager = UnityEngine.Object.FindObjectOfType<TutorialPopupManager>();
	}

	/// <summary>
	/// Objects are activated first, then Init zeroes the counters and marks all components dirty
	/// before the base class shows the screen.
	/// </summary>
	public override void ShowGUI()
	{
		foreach (GameObject guiObject in GUIObjects)
			guiObject.SetActive(true);

		Init();
		base.ShowGUI();
    }
	
	/// <summary>
	/// Rounds the ship's stored amount up before adding staged barrels, so 3.2 food with 2 bought
	/// reports 4 + 2 = 6.
	/// </summary>
	public int GetResourceBarrels(ShipDB.ResourceType resource)
	{
		var barrels = Mathf.CeilToInt(gameDB.Ship.GetResource(resource));
		barrels += GetResourceBarrelsBought(resource);

		return barrels;
	}

	/// <summary>
	/// Resource types other than the four tracked ones have no counter and yield 0.
	/// </summary>
	private int GetResourceBarrelsBought(ShipDB.ResourceType resource)
	{
		switch(resource)
		{
		case ShipDB.ResourceType.Food:
			return foodBarrelsBought;
		case ShipDB.ResourceType.Grog:
			return grogBarrelsBought;
		case ShipDB.ResourceType.Water:
			return waterBarrelsBought;
		case ShipDB.ResourceType.Wood:
			return woodBarrelsBought;
		}

		return 0;
	}

	private bool IsBuyResourceBlinking(ShipDB.ResourceType resource)
	{
		switch(resource)
		{
		case ShipDB.ResourceType.Food:
			return BlinkFoodBuy;
		case ShipDB.ResourceType.Grog:
			return BlinkGrogBuy;
		case ShipDB.ResourceType.Water:
			return BlinkWaterBuy;
		case ShipDB.ResourceType.Wood:
			return BlinkWoodBuy;
		}

		return false;
	}

	/// <summary>
	/// Returns the BarrelsPerUpdate of the first range with MinTime &lt;= hold time &lt; MaxTime,
	/// or 1 when none matches; with ranges [0,1)-&gt;1 and [1,3)-&gt;5, a 2 second hold moves 5
	/// barrels.
	/// </summary>
	private int GetNumberOfResourceToBeMoved()
	{
		float holdTime = GetClickHoldDuration();

		for (int i = 0; i < BuySellVelocities.Count; ++i)
			if (holdTime >= BuySellVelocities[i].MinTime && holdTime < BuySellVelocities[i].MaxTime)
				return BuySellVelocities[i].BarrelsPerUpdate;

		return 1;
	}

	/// <summary>
	/// Only moves the staged counter; limits are checked by the caller through IsBuyButtonActive.
	/// </summary>
	private void BuyBarrel(ShipDB.ResourceType resource)
	{
		switch(resource)
		{
		case ShipDB.ResourceType.Food:
			foodBarrelsBought++;
			break;
		case ShipDB.ResourceType.Grog:
			grogBarrelsBought++;
			break;
		case ShipDB.ResourceType.Water:
			waterBarrelsBought++;
			break;
		case ShipDB.ResourceType.Wood:
			woodBarrelsBought++;
			break;
		}
	}

	/// <summary>
	/// Decrementing past zero stages a sale of barrels already on the ship.
	/// </summary>
	private void SellBarrel(ShipDB.ResourceType resource)
	{
		switch(resource)
		{
		case ShipDB.ResourceType.Food:
			foodBarrelsBought--;
			break;
		case ShipDB.ResourceType.Grog:
			grogBarrelsBought--;
			break;
		case ShipDB.ResourceType.Water:
			waterBarrelsBought--;
			break;
		case ShipDB.ResourceType.Wood:
			woodBarrelsBought--;
			break;
		}
	}

	/// <summary>
	/// Returns -1 for untracked resource types.
	/// </summary>
	private int GetForcedBarrels(ShipDB.ResourceType resource)
	{
		switch (resource)
		{
		case ShipDB.ResourceType.Food:
			return BlockFoodAtBarrels;
		case ShipDB.ResourceType.Grog:
			return BlockGrogAtBarrels;
		case ShipDB.ResourceType.Water:
			return BlockWaterAtBarrels;
		case ShipDB.ResourceType.Wood:
			return BlockWoodAtBarrels;
		}

		return -1;
	}

	/// <summary>
	/// Ship barrel total plus the net of all four staged counters.
	/// </summary>
	private int GetSessionCargo()
	{
		var sessionCargo = gameDB.Ship.GetResourceBarrels();
		sessionCargo += waterBarrelsBought + foodBarrelsBought + grogBarrelsBought + woodBarrelsBought;

		return sessionCargo;
	}

	/// <summary>
	/// Subtracts the merchant price of each staged counter from the captain's cash; a negative
	/// price total, which UpdateBarrelsPrice allows for, raises the session cash.
	/// </summary>
	private int GetSessionCash()
	{
		var sessionCash = gameDB.Captain.Cash;
		sessionCash -= Singleton<DBUtils>.Instance.GetMerchantResourcePrice(waterBarrelsBought, ShipDB.ResourceType.Water, gameDB.CurrentCity);
		sessionCash -= Singleton<DBUtils>.Instance.GetMerchantResourcePrice(foodBarrelsBought, ShipDB.ResourceType.Food, gameDB.CurrentCity);
		sessionCash -= Singleton<DBUtils>.Instance.GetMerchantResourcePrice(grogBarrelsBought, ShipDB.ResourceType.Grog, gameDB.CurrentCity);
		sessionCash -= Singleton<DBUtils>.Instance.GetMerchantResourcePrice(woodBarrelsBought, ShipDB.ResourceType.Wood, gameDB.CurrentCity);

		return sessionCash;
	}

	/// <summary>
	/// Shows session cargo against ship capacity as "cargo/space" and repeats both numbers in the
	/// tooltip.
	/// </summary>
	private void UpdateHold(MerchantTextGUIComponent guiComp)
	{
		var shipCargoSpace = Singleton<DBUtils>.Instance.GetShipCargoSpace();
		var sessionCargo = GetSessionCargo();
		guiComp.Change(sessionCargo.ToString() + '/' + shipCargoSpace.ToString());
		
		// -------- TOOLTIP --------
		var sb = new System.Text.StringBuilder(100);
		// Ship barrels in a harbor
		sb.AppendLine(GetFilledTooltip(tp_HOLD_00, shipCargoSpace.ToString()));
		// Barrels carrying
		sb.Append(GetFilledTooltip(tp_HOLD_01, sessionCargo.ToString()));
		guiComp.SetTooltipText(sb.ToString());
	}

	private void UpdateCash(MerchantTextGUIComponent guiComp)
	{
		guiComp.Change("$ " + GetSessionCash().ToString());
	}

	/// <summary>
	/// Colors the amount as low when it is under seven days of consumption; at 2 per day the
	/// threshold is 14, so 13 barrels shows LowResourceColor.
	/// </summary>
	private void UpdateBarrelsAmount(MerchantTextGUIComponent guiComp)
	{
		var barrels = Mathf.CeilToInt(gameDB.Ship.GetResource((ShipDB.ResourceType)guiComp.UIIndex));
		barrels += GetResourceBarrelsBought((ShipDB.ResourceType)guiComp.UIIndex);

		guiComp.Change(barrels.ToString());

		var isLow = barrels < Singleton<DBUtils>.Instance.GetResourceConsumedPerDay((ShipDB.ResourceType)guiComp.UIIndex) * 7;
		guiComp.ChangeColor(isLow ? MerchantGUISingleton.Instance.LowResourceColor : MerchantGUISingleton.Instance.EnoughResourceColor);
		// -------- TOOLTIP --------
		var sb = new System.Text.StringBuilder(100);
		// 1st line resources in ship
		var resType = (ShipDB.ResourceType)guiComp.UIIndex;
		var resTypeName = resType.ToString();     
		sb.AppendLine(GetFilledTooltip(tp_CURRENTRESOURCE_00, barrels.ToString(), resTypeName.ToBold()));
		// 2nd line days until lacking resource 
		var consumed =
			Singleton<DBUtils>.Instance.GetResourceConsumedPerDay((ShipDB.ResourceType)guiComp.UIIndex);
		var curresource = gameDB.Ship.GetResource((ShipDB.ResourceType)guiComp.UIIndex) + GetResourceBarrelsBought((ShipDB.ResourceType)guiComp.UIIndex);
		curresource = Mathf.Max(curresource, 0);
		// Rounds days upward: 10 / 4 = 2.5 gives 3, while 8 / 4 = 2 gives 2 because Epsilon is
		// subtracted; zero consumption reports 9999.
		var days = consumed < Mathf.Epsilon ? 9999 : (int)(curresource / consumed + 1 - Mathf.Epsilon);
   		sb.Append(GetFilledTooltip(tp_CURRENTRESOURCE_01, days.ToString(), resTypeName.ToBold()));
		guiComp.SetTooltipText(sb.ToString());
	}

	/// <summary>
	/// Uses the unrounded float amount plus staged barrels, clamped at 0, and the same rounding as
	/// the tooltip above.
	/// </summary>
	private void UpdateBarrelsDuration(MerchantTextGUIComponent guiComp)
	{
		var consumed = Singleton<DBUtils>.Instance.GetResourceConsumedPerDay((ShipDB.ResourceType)guiComp.UIIndex);
		var curresource = gameDB.Ship.GetResource((ShipDB.ResourceType)guiComp.UIIndex) + GetResourceBarrelsBought((ShipDB.ResourceType)guiComp.UIIndex);
		curresource = Mathf.Max(curresource , 0);

		// Zero consumption would divide by zero, so a fixed text is shown instead.
		if (consumed < Mathf.Epsilon)
		{
			guiComp.Change(">9999 days");
		}
		else
		{
			var days = (int)(curresource / consumed + 1 - Mathf.Epsilon);

			// Less than one day of stock, such as 1.5 with 4 consumed per day, shows "<1 days"
			// instead of the rounded 1.
			if (curresource < consumed)
			{
				guiComp.Change("<1 days");
			}
			else
			{
				guiComp.Change(days.ToString( ) +" days" );
			}
		}
	}

	/// <summary>
	/// A buy needs session cash for one barrel at this city's buy price, cargo below capacity, and
	/// a barrel total different from the block value.
	/// </summary>
	private bool IsBuyButtonActive(ShipDB.ResourceType resource)
	{
		// Do not have enough cash
		if(GetSessionCash() < Singleton<DBUtils>.Instance.GetMerchantResourceBuyPrice(resource, gameDB.CurrentCity))
			return false;

		// Ship is already full
		if(GetSessionCargo() == Singleton<DBUtils>.Instance.GetShipCargoSpace())
			return false;

		// Already reached barrels limit
		var barrels = Mathf.CeilToInt(gameDB.Ship.GetResource(resource));
		barrels += GetResourceBarrelsBought(resource);

		if(GetForcedBarrels(resource) == barrels)
			return false;

		return true;
	}

	/// <summary>
	/// Sell is refused at the block value and when no barrels remain, counting staged barrels as
	/// well.
	/// </summary>
	private bool IsSellButtonActive(ShipDB.ResourceType resource)
	{
		var barrels = Mathf.CeilToInt(gameDB.Ship.GetResource(resource));
		barrels += GetResourceBarrelsBought(resource);

		if(GetForcedBarrels(resource) == barrels)
			return false;

		// No barrels to sell
		return barrels > 0;
	}

	/// <summary>
	/// Active buttons take the selected look only while hovered; inactive ones list why in the
	/// tooltip, covering lack of cash and a full hold.
	/// </summary>
	private void UpdateBuyButton(MerchantButtonGUIComponent guiComp)
	{
		if(IsBuyButtonActive((ShipDB.ResourceType)guiComp.UIIndex))
		{
			guiComp.SetColor(HighlightObject == guiComp.gameObject ? MerchantGUISingleton.Instance.SelectedBuySellButtonTextColor : MerchantGUISingleton.Instance.UnselectedBuySellButtonTextColor);
			guiComp.ChangeBack(HighlightObject == guiComp.gameObject ? MerchantGUISingleton.Instance.SelectedBuySellButtonSprite : MerchantGUISingleton.Instance.UnselectedBuySellButtonSprite);
			// A negative counter means barrels are net sold, so buying now returns them and the
			// return label is used.
			guiComp.ChangeText(GetResourceBarrelsBought((ShipDB.ResourceType)guiComp.UIIndex) >= 0 ? MerchantGUISingleton.Instance.BuyString : MerchantGUISingleton.Instance.BuyReturnString);
			var sb = new System.Text.StringBuilder(100);
			sb.AppendLine(GetFilledTooltip(tp_BUYRESOURCE_00, ((ShipDB.ResourceType)(guiComp.UIIndex)).ToString()));
			sb.Append(GetTooltip(tp_BUYRESOURCE_01));
			guiComp.SetTooltipText(sb.ToString());
		}
		else
		{
			guiComp.SetColor(MerchantGUISingleton.Instance.InactiveBuySellButtonTextColor);
			guiComp.ChangeBack(MerchantGUISingleton.Instance.InactiveBuySellButtonSprite);
			guiComp.ChangeText(MerchantGUISingleton.Instance.BuyString);
			var sb = new System.Text.StringBuilder(100);
			sb.AppendLine(GetTooltip(tp_BUYRESOURCE_02));
			sb.AppendLine("----");
			// Not enough money
			if(GetSessionCash() < Singleton<DBUtils>.Instance.GetMerchantResourceBuyPrice((ShipDB.ResourceType)guiComp.UIIndex, gameDB.CurrentCity))
			{
				sb.AppendLine(GetTooltip(tp_BUYRESOURCE_03));
			}

			// Full ship
			if(GetSessionCargo() == Singleton<DBUtils>.Instance.GetShipCargoSpace())
			{
				sb.AppendLine(GetTooltip(tp_BUYRESOURCE_04));
			}
			guiComp.SetTooltipText(sb.TrimEnd().ToString());
		}
	}
	
	/// <summary>
	/// The overlay's parent is compared with the highlight, so the overlay hides while its parent
	/// button is hovered.
	/// </summary>
	private void UpdateBuyOverlay(MerchantSpriteGUIComponent guiComp)
	{
		if(IsBuyButtonActive((ShipDB.ResourceType)guiComp.UIIndex))
		{
			guiComp.gameObject.SetActive(HighlightObject != guiComp.transform.parent.gameObject && IsBuyResourceBlinking((ShipDB.ResourceType)guiComp.UIIndex)
			  && this.State == GUIState.Idle);
		}
		else
		{
			guiComp.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Same pattern as UpdateBuyButton, with the return label shown while barrels are net bought.
	/// </summary>
	private void UpdateSellButton(MerchantButtonGUIComponent guiComp)
	{
		if(IsSellButtonActive((ShipDB.ResourceType)guiComp.UIIndex))
		{
			guiComp.SetColor(HighlightObject == guiComp.gameObject ? MerchantGUISingleton.Instance.SelectedBuySellButtonTextColor : MerchantGUISingleton.Instance.UnselectedBuySellButtonTextColor);
			guiComp.ChangeBack(HighlightObject == guiComp.gameObject ? MerchantGUISingleton.Instance.SelectedBuySellButtonSprite : MerchantGUISingleton.Instance.UnselectedBuySellButtonSprite);
			guiComp.ChangeText(GetResourceBarrelsBought((ShipDB.ResourceType)guiComp.UIIndex) <= 0 ? MerchantGUISingleton.Instance.SellString : MerchantGUISingleton.Instance.SellReturnString);
			var tooltip = string.Empty;
			tooltip += GetFilledTooltip(tp_SELLRESOURCE_00, ((ShipDB.ResourceType)(guiComp.UIIndex)).ToString());
			tooltip += "\n";
			tooltip += GetTooltip(tp_SELLRESOURCE_01);
			guiComp.SetTooltipText(tooltip);
		}
		else
		{
			guiComp.SetColor(MerchantGUISingleton.Instance.InactiveBuySellButtonTextColor);
			guiComp.ChangeBack(MerchantGUISingleton.Instance.InactiveBuySellButtonSprite);
			guiComp.ChangeText(MerchantGUISingleton.Instance.SellString);
			guiComp.SetTooltipText(GetTooltip(tp_SELLRESOURCE_02));
		}
	}

	/// <summary>
	/// Shows the price of the net staged barrels; a negative total selects the second tooltip text.
	/// </summary>
	private void UpdateBarrelsPrice(MerchantTextGUIComponent guiComp)
	{
		var barrelsBought = GetResourceBarrelsBought((ShipDB.ResourceType)guiComp.UIIndex);
		var totalPrice = Singleton<DBUtils>.Instance.GetMerchantResourcePrice(barrelsBought, (ShipDB.ResourceType)guiComp.UIIndex, gameDB.CurrentCity);

		guiComp.Change("$ " + totalPrice.ToString());
		// -------- TOOLTIP --------
		var tooltip = string.Empty;
		if(totalPrice >= 0)
		{
			tooltip += GetFilledTooltip(tp_RESOURCEPRICE_00, ((ShipDB.ResourceType)guiComp.UIIndex).ToString().ToBold());
		}
		else
		{
			tooltip += GetFilledTooltip(tp_RESOURCEPRICE_01, ((ShipDB.ResourceType)guiComp.UIIndex).ToString().ToBold());
		}
		guiComp.SetTooltipText(tooltip);
	}

	/// <summary>
	/// CantClose overrides hover, so both buttons stay in the disabled look even when pointed at.
	/// </summary>
	private void UpdateConfirmCancel(MerchantButtonGUIComponent guiComp)
	{
		if(CantClose)
		{
			guiComp.ChangeBack(MerchantGUISingleton.Instance.DisabledConfirmCancelButtonBackground);
			guiComp.SetColor(MerchantGUISingleton.Instance.InactiveBuySellButtonTextColor);
		}
		else
		{
			if(HighlightObject == guiComp.gameObject)
			{
				guiComp.ChangeBack(MerchantGUISingleton.Instance.ActiveConfirmCancelButtonBackground);
			}
			else
			{
				guiComp.ChangeBack(MerchantGUISingleton.Instance.InactiveConfirmCancelButtonBackground);
			}

			guiComp.SetColor(HighlightObject == guiComp.gameObject ? MerchantGUISingleton.Instance.SelectedBuySellButtonTextColor : MerchantGUISingleton.Instance.UnselectedBuySellButtonTextColor);
		}
		// -------- TOOLTIP --------
		var tooltip = string.Empty;
		if(guiComp.GUIType == MerchantGUIType.ConfirmButton)
		{
			tooltip += GetTooltip(tp_CONFIRMMERCHANT_00);
		}
		else
		{
			tooltip += GetTooltip(tp_CANCELMERCHANT_00);
		}
		guiComp.SetTooltipText(tooltip);
	}

	/// <summary>
	/// The buy label shows the buy price unless barrels are net sold, and the sell label shows the
	/// buy price only while barrels are net bought; with a counter of 0 each label shows its own
	/// price.
	/// </summary>
	private void UpdateSingleBarrelPrice(MerchantTextGUIComponent guiComp)
	{
		var price = 0;
		if((guiComp.GUIType == MerchantGUIType.SingleBarrelBuyPrice && GetResourceBarrelsBought((ShipDB.ResourceType)guiComp.UIIndex) >= 0) ||
			(guiComp.GUIType == MerchantGUIType.SingleBarrelSellPrice && GetResourceBarrelsBought((ShipDB.ResourceType)guiComp.UIIndex) > 0))
		{
			price = Singleton<DBUtils>.Instance.GetMerchantResourceBuyPrice((ShipDB.ResourceType)guiComp.UIIndex, gameDB.CurrentCity);
		}
		else
		{
			price = Singleton<DBUtils>.Instance.GetMerchantResourceSellPrice((ShipDB.ResourceType)guiComp.UIIndex, gameDB.CurrentCity);
		}

		guiComp.Change(MerchantGUISingleton.Instance.BarrelPriceHeader.Replace("%PRICE%", price.ToString()));
	}

	/// <summary>
	/// Same seven-day rule as UpdateBarrelsAmount; when stock is sufficient the icon sprite and
	/// tooltip are both cleared.
	/// </summary>
	private void UpdateBarrelsWarningIcon(MerchantSpriteGUIComponent guiComp)
	{
		var resType = (ShipDB.ResourceType)guiComp.UIIndex;
		var amount = Mathf.CeilToInt(gameDB.Ship.GetResource(resType));
		amount += GetResourceBarrelsBought((ShipDB.ResourceType)guiComp.UIIndex);
		var isLow = amount < Singleton<DBUtils>.Instance.GetResourceConsumedPerDay(resType) * 7;
		guiComp.Change(isLow ? MerchantGUISingleton.Instance.LowResourceWarningIcon : null);
		// -------- TOOLTIP --------
		if(isLow)
		{
			guiComp.SetTooltipText(GetFilledTooltip(tp_RESOURCELOW_00, resType.ToString()));
		}
		else
		{
			guiComp.SetTooltipText(string.Empty);
		}
	}

	/// <summary>
	/// During the tutorial the button always shows the disabled sprite regardless of hover.
	/// </summary>
	private void UpdateHelpButton(MerchantButtonGUIComponent guiComp)
	{
		// Disable help button during the tutorial
		if(gameDB.Tutorial)
		{
			guiComp.ChangeBack(TutorialPopupGUISingleton.Instance.HelpDisabled);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_01));
		}
		else
		{
			guiComp.ChangeBack(HighlightObject == guiComp.gameObject ? TutorialPopupGUISingleton.Instance.HelpHighlight : TutorialPopupGUISingleton.Instance.HelpIdle);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_00));
		}
	}

	/// <summary>
	/// Shows the float amount with one decimal, clamped at 0 when staged sales exceed stock.
	/// </summary>
	private void UpdateResourceIcon(MerchantSpriteGUIComponent guiComp)
	{
		ShipDB.ResourceType curResource = (ShipDB.ResourceType)guiComp.UIIndex;
		float amount = gameDB.Ship.GetResource(curResource); 
		amount += GetResourceBarrelsBought((ShipDB.ResourceType)guiComp.UIIndex);
		
		if (amount < 0) 
			amount = 0;

		var tooltip = new StringBuilder(100);
		tooltip.AppendLine(GetFilledTooltip(tp_RESOURCES_00, amount.ToString("#0.0"), EnumUtil<ShipDB.ResourceType>.ToString(curResource).ToBold()));
		// First throws if the static resource list holds no entry for this resource type.
		ResourceInfo resourceInfo = gameStaticDB.Resources.Resources.First(r => r.ResourceType == curResource);
		tooltip.Append(GetFilledTooltip(tp_RESOURCES_01, resourceInfo.Description));
		
		guiComp.SetTooltipText(tooltip.ToString());
	}

	#region mouse events
	/// <summary>
	/// Sets the highlight and returns whether the hovered button can currently be used; Confirm and
	/// Cancel are not highlighted while CantClose is set.
	/// </summary>
	public bool OnHover(MerchantButtonGUIComponent guiComp)
	{
		switch(guiComp.GUIType)
		{
		case MerchantGUIType.BuyButton:
			{
				HighlightObject = guiComp.gameObject;
				SetAllComponentsDirty();
				return IsBuyButtonActive((ShipDB.ResourceType)guiComp.UIIndex);
			}
		case MerchantGUIType.SellButton:
			{
				HighlightObject = guiComp.gameObject;
				SetAllComponentsDirty();
				return IsSellButtonActive((ShipDB.ResourceType)guiComp.UIIndex);
			}
		case MerchantGUIType.HelpButton:
			{
				HighlightObject = guiComp.gameObject;
				SetAllComponentsDirty();
				return !gameDB.Tutorial;
			}
		case MerchantGUIType.ConfirmButton:
		case MerchantGUIType.CancelButton:
			{
				if(!CantClose)
				{
					HighlightObject = guiComp.gameObject;
					SetAllComponentsDirty();
					return true;
				}
				break;
			}
		}

		return false;
	}

	public bool OnClick(MerchantButtonGUIComponent guiComp)
	{
		switch(guiComp.GetGuiID())
		{
		case (int)MerchantGUIType.BuyButton:
			{
				// Activity is rechecked before each barrel, so a batch stops early at the cash,
				// cargo or block limit; with 5 per step and cash for 3 barrels, 3 are bought and
				// true is returned.
				var barrelsToMove = GetNumberOfResourceToBeMoved();
				var buyed = false;
				for(var i = 0; i < barrelsToMove; ++i)
				{
					if(IsBuyButtonActive((ShipDB.ResourceType)guiComp.UIIndex))
					{
						BuyBarrel((ShipDB.ResourceType)guiComp.UIIndex);
						SetAllComponentsDirty();
						buyed = true;
					}
					else
						break;
				}
				return buyed;
			}
		case (int)MerchantGUIType.SellButton:
			{
				var barrelsToMove = GetNumberOfResourceToBeMoved();
				var sold = false;
				for(var i = 0; i < barrelsToMove; ++i)
				{
					if(IsSellButtonActive((ShipDB.ResourceType)guiComp.UIIndex))
					{
						SellBarrel((ShipDB.ResourceType)guiComp.UIIndex);
						SetAllComponentsDirty();
						sold = true;
					}
					else
						break;
				}
				return sold;
			}
		case (int)MerchantGUIType.HelpButton:
			{
				if(!gameDB.Tutorial)
				{
					// Only the Help button is re-marked dirty here, not the whole screen.
					tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.Merchant, 0);
					SetComponentsDirty((int)MerchantGUIType.HelpButton);
					return true;
				}
				break;
			}
		case (int)MerchantGUIType.ConfirmButton:
			{
				if(!CantClose)
				{
					// Changes are applied before HideGUI, which fires ContinueGame.
					ApplyResourceChanges();
                    HideGUI();
					return true;
				}
				break;
			}
		case (int)MerchantGUIType.CancelButton:
			{
				if(!CantClose)
				{
					HideGUI();
					return true;
				}
				break;
			}
		}

		return false;
	}

	/// <summary>
	/// Buy and sell repeat the click handling while held and report true even when no barrel could
	/// be moved.
	/// </summary>
	public bool OnClickHold(MerchantButtonGUIComponent guiComp)
	{
		if(guiComp.GUIType == MerchantGUIType.BuyButton || guiComp.GUIType == MerchantGUIType.SellButton)
		{
			OnClick(guiComp);
			return true;
		}

		return false;
	}
	#endregion

	/// <summary>
	/// Each stock is clamped at 0 and cash is taken from GetSessionCash, so this must run before
	/// the counters are zeroed by the next Init.
	/// </summary>
	public void ApplyResourceChanges()
	{
		gameDB.Ship.Food = Mathf.Max(gameDB.Ship.Food + foodBarrelsBought, 0);
		gameDB.Ship.Water = Mathf.Max(gameDB.Ship.Water + waterBarrelsBought, 0);
		gameDB.Ship.Grog = Mathf.Max(gameDB.Ship.Grog + grogBarrelsBought, 0);
		gameDB.Ship.Wood = Mathf.Max(gameDB.Ship.Wood + woodBarrelsBought, 0);

		gameDB.Captain.Cash = GetSessionCash();
	}

	/// <summary>
	/// ContinueGame fires before the objects are deactivated and the base class hides the screen.
	/// </summary>
	public override void HideGUI()
	{
		harborEventManager.Fire(HarborEventManager.HarborEvent.ContinueGame);

		foreach (GameObject guiObject in GUIObjects)
			guiObject.SetActive(false);

		base.HideGUI();
	}

	/// <summary>
	/// Each cast assumes the component's concrete type matches its GUIType, for example a text
	/// component for Hold or a button component for BuyButton.
	/// </summary>
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		switch(comp.ID)
		{
		case (int)MerchantGUIType.Hold:
			{
				UpdateHold((MerchantTextGUIComponent)(comp.component));
				break;
			}
		case (int)MerchantGUIType.Cash:
			{
				UpdateCash((MerchantTextGUIComponent)(comp.component));
				break;
			}
		case (int)MerchantGUIType.BarrelsAmount:
			{
				UpdateBarrelsAmount((MerchantTextGUIComponent)(comp.component));
				break;
			}
		case (int)MerchantGUIType.BarrelsDuration: 
			{
				UpdateBarrelsDuration((MerchantTextGUIComponent)(comp.component));
				break;
			}
		case (int)MerchantGUIType.BuyButton:
			{
				UpdateBuyButton((MerchantButtonGUIComponent)(comp.component));
				break;
			}
		case (int)MerchantGUIType.BuyOverlay:
			{
				UpdateBuyOverlay((MerchantSpriteGUIComponent)(comp.component));
				break;
			}
		case (int)MerchantGUIType.SellButton:
			{
				UpdateSellButton((MerchantButtonGUIComponent)(comp.component));
				break;
			}
		case (int)MerchantGUIType.BarrelsPrice:
			{
				UpdateBarrelsPrice((MerchantTextGUIComponent)(comp.component));
				break;
			}
		case (int)MerchantGUIType.ConfirmButton:
		case (int)MerchantGUIType.CancelButton:
			{
				UpdateConfirmCancel((MerchantButtonGUIComponent)(comp.component));
				break;
			}
		case (int)MerchantGUIType.SingleBarrelBuyPrice:
		case (int)MerchantGUIType.SingleBarrelSellPrice:
			{
				UpdateSingleBarrelPrice((MerchantTextGUIComponent)(comp.component));
				break;
			}
		case (int)MerchantGUIType.BarrelsWarningIcon:
			{
				UpdateBarrelsWarningIcon((MerchantSpriteGUIComponent)(comp.component));
				break;
			}
		case (int)MerchantGUIType.HelpButton:
			{
				UpdateHelpButton((MerchantButtonGUIComponent)(comp.component));
				break;
			}
		case (int)MerchantGUIType.ResourceIcon:
			{
				UpdateResourceIcon((MerchantSpriteGUIComponent)(comp.component));
				break;
			}
		}
	}

	/// <summary>
	/// Left empty: refreshing goes through dirty components and UpdateGUIComponent.
	/// </summary>
	protected override void UpdateAllGUIComponents()
	{}

	private void InitResources()
	{
		waterBarrelsBought = 0;
		foodBarrelsBought = 0;
		grogBarrelsBought = 0;
		woodBarrelsBought = 0;
	}

	/// <summary>
	/// Starts a new session with zeroed counters and a full redraw.
	/// </summary>
	protected override void Init()
	{
		InitResources();
		SetAllComponentsDirty();
	}
	#endregion

	/// <summary>
	/// Clearing the highlight marks everything dirty so hover looks are redrawn without it.
	/// </summary>
	private void LateUpdate()
	{
		if(HighlightObject != null)
		{
			HighlightObject = null;
			SetAllComponentsDirty();
		}
	}
}
