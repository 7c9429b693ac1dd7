/*
 * Runs building hover and selection in the harbor scene. Each frame it finds the top collider on
 * Layer and maps it to a building whose city level is above zero and whose state is not Disabled,
 * or else to Background. It fires ACTIVE_MESH_CHANGED when the object under the pointer changes,
 * and ACTIVE_MESH_SELECTED on a left click over a building. ChangeHighlight and ChangeActivation
 * switch which background and building overlays are visible, drive the four HarborButtonComponents
 * and play the matching sounds. Start sets each button's level from the current city's static data
 * and picks, with even odds, the day or night object set that those methods toggle afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HarborBackgroundController : MonoBehaviour
{
	public enum HarborItem
	{
		Background,
		Tavern,
		Newspaper,
		NavigationReport,
		Merchant,
		Shipwright
	};

	public LayerMask Layer;

	public GameObject BackgroundObject;
	public GameObject BackgroundNightObject;
	public GameObject BackgroundAnimatedObject;
	public GameObject BackgroundNightAnimatedObject;
	public GameObject TavernObject;
	public GameObject NewspaperObject;
	public GameObject MerchantObject;
	public GameObject ShipwrightObject;
	public GameObject TavernNightObject;
	public GameObject NewspaperNightObject;
	public GameObject MerchantNightObject;
	public GameObject ShipwrightNightObject;

	public HarborButtonComponent TavernButton;
	public HarborButtonComponent NewspaperButton;
	public HarborButtonComponent MerchantButton;
	public HarborButtonComponent ShipwrightButton;

	/// <summary>
	/// A Disabled state keeps a building from becoming ActiveItem and makes
	/// ChangeHighlight(Background) call Disable on its button. A Blinking state passes true to
	/// Deactivate.
	/// </summary>
	public BuildingHighlightType TavernState;
	public BuildingHighlightType NewspaperState;
	public BuildingHighlightType MerchantState;
	public BuildingHighlightType ShipwrightState;

	/// <summary>
	/// Background means no selectable building is under the pointer, and clicks are ignored in that
	/// case.
	/// </summary>
	public HarborItem ActiveItem;

	public Sprite LightBackground;
	public Sprite DarkBackground;

	public HarborBuildingsSound BuildingSounds;

	public List<Animator> NewspaperBoyAnimators;

	/// <summary>
	/// Events fire only when the object under the pointer differs from this one, so a pointer held
	/// still fires nothing after the first change.
	/// </summary>
	GameObject LastHit = null;
	
	HarborEventManager harborEventManager;

	/// <summary>
	/// These point at either the day or the night objects chosen in Start, and all later toggling
	/// goes through them.
	/// </summary>
	GameObject CurrentBackgroundObject;
	GameObject CurrentBackgroundStaticObject;
	GameObject CurrentTavernObject;
	GameObject CurrentNewspaperObject;
	GameObject CurrentMerchantObject;
	GameObject CurrentShipwrightObject;

	int animateHash = Animator.StringToHash("Animate");

	void Start()
	{
		harborEventManager = FindObjectOfType<HarborEventManager>();
		LastHit = null;

		// First throws when the current city has no entry in the static city list.
		CityDB city = Singleton<LevelManager>.Instance.gameStaticDB.Cities.First(c => c.City == Singleton<LevelManager>.Instance.gameDB.CurrentCity);
		TavernButton.SetLevel(city.TavernLevel);
		NewspaperButton.SetLevel(city.NewspaperLevel);
		MerchantButton.SetLevel(city.MerchantLevel);
		ShipwrightButton.SetLevel(city.ShipwrightLevel);

		// Random.value lies in [0, 1], so a value below 0.5 picks the day set and anything else
		// picks the night set, roughly even odds.
		if(Random.value < 0.5f)
		{
			CurrentBackgroundObject = BackgroundAnimatedObject;
			CurrentBackgroundStaticObject = BackgroundObject;
			CurrentTavernObject = TavernObject;
			CurrentNewspaperObject = NewspaperObject;
			CurrentMerchantObject = MerchantObject;
			CurrentShipwrightObject = ShipwrightObject;
		}
		else
		{
			CurrentBackgroundObject = BackgroundNightAnimatedObject;
			CurrentBackgroundStaticObject = BackgroundNightObject;
			CurrentTavernObject = TavernNightObject;
			CurrentNewspaperObject = NewspaperNightObject;
			CurrentMerchantObject = MerchantNightObject;
			CurrentShipwrightObject = ShipwrightNightObject;
		}
	}

	public void WaveNewspaperBoyHand()
	{
		CityDB city = Singleton<LevelManager>.Instance.gameStaticDB.Cities.First(c => c.City == Singleton<LevelManager>.Instance.gameDB.CurrentCity);
		if(city.NewspaperLevel > 0)
		{
			// Only animators on objects active in the hierarchy get the trigger; inactive ones are
			// skipped.
			NewspaperBoyAnimators.Where(a => a.gameObject.activeInHierarchy).ToList().ForEach(a => { a.SetTrigger(animateHash); });
		}
	}

	bool IsBuildingActive(HarborItem building)
	{
		CityDB city = Singleton<LevelManager>.Instance.gameStaticDB.Cities.First(c => c.City == Singleton<LevelManager>.Instance.gameDB.CurrentCity);
		switch(building)
		{
		case HarborItem.Merchant: return city.MerchantLevel > 0;
		case HarborItem.Tavern: return city.TavernLevel > 0;
		case HarborItem.Shipwright: return city.ShipwrightLevel > 0;
		case HarborItem.Newspaper: return city.NewspaperLevel > 0;
		}

		// Background, and any item not listed above, counts as active.
		return true;
	}

	public void SetNotificationActive(HarborItem building, bool active)
	{
		switch(building)
		{
		case HarborItem.Merchant: MerchantButton.SetNotificationActive(active); break;
		case HarborItem.Tavern: TavernButton.SetNotificationActive(active); break;
		case HarborItem.Shipwright: ShipwrightButton.SetNotificationActive(active); break;
		case HarborItem.Newspaper: NewspaperButton.SetNotificationActive(active); break;
		}
	}

	void Update()
	{
		// The hit is compared with each button's own GameObject, so a collider has to sit on the
		// button object itself to be matched.
		Collider2D topCollider = Singleton<ColliderManager>.Instance.GetTopCollider(Layer);
		GameObject hit = topCollider == null ? null : topCollider.gameObject;
		// Example: moving from the tavern onto empty background gives a null hit that differs from
		// LastHit. ActiveItem becomes Background and ACTIVE_MESH_CHANGED fires once.
		if(hit != LastHit)
		{
			// A hovered building with level 0 or a Disabled state falls through to Background.
			if(hit == TavernButton.gameObject && IsBuildingActive(HarborItem.Tavern) && TavernState != BuildingHighlightType.Disabled)
			{
				ActiveItem = HarborItem.Tavern;
			}
			else if (hit == NewspaperButton.gameObject && IsBuildingActive(HarborItem.Newspaper) && NewspaperState != BuildingHighlightType.Disabled)
			{
				ActiveItem = HarborItem.Newspaper;
			}
			else if (hit == MerchantButton.gameObject && IsBuildingActive(HarborItem.Merchant) && MerchantState != BuildingHighlightType.Disabled)
			{
				ActiveItem = HarborItem.Merchant;
			}
			else if (hit == ShipwrightButton.gameObject && IsBuildingActive(HarborItem.Shipwright) && ShipwrightState != BuildingHighlightType.Disabled)
			{
				ActiveItem = HarborItem.Shipwright;
			}
			else
			{
				ActiveItem = HarborItem.Background;
			}

			harborEventManager.Fire(HarborEventManager.EventType.ACTIVE_MESH_CHANGED);
			LastHit = hit;
		}
		
		// GetMouseButtonDown(0) is true only in the frame the left button goes down, so one press
		// fires one selection.
		if(Input.GetMouseButtonDown(0) && ActiveItem != HarborItem.Background)
		{
			harborEventManager.Fire(HarborEventManager.EventType.ACTIVE_MESH_SELECTED);
		}
	}

	public void ChangeHighlight(HarborItem item)
	{
		// Hovering switches to the animated background. For Background it hides every overlay and
		// deactivates or disables each button by its state. For a building it only activates that
		// building's button and leaves the overlays as they are.
		BuildingSounds.PlayHoverSound(item);

		CurrentBackgroundStaticObject.SetActive(false);
		CurrentBackgroundObject.SetActive(true);

		switch(item)
		{
		case HarborItem.Background:
			CurrentTavernObject.SetActive(false);
			CurrentNewspaperObject.SetActive(false);
			CurrentMerchantObject.SetActive(false);
			CurrentShipwrightObject.SetActive(false);
			
			if(TavernState != BuildingHighlightType.Disabled) { TavernButton.Deactivate(TavernState == BuildingHighlightType.Blinking); }
			else { TavernButton.Disable(); }
			if(NewspaperState != BuildingHighlightType.Disabled) { NewspaperButton.Deactivate(NewspaperState == BuildingHighlightType.Blinking); }
			else { NewspaperButton.Disable(); }
			if(MerchantState != BuildingHighlightType.Disabled) { MerchantButton.Deactivate(MerchantState == BuildingHighlightType.Blinking); }
			else { MerchantButton.Disable(); }
			if(ShipwrightState != BuildingHighlightType.Disabled) { ShipwrightButton.Deactivate(ShipwrightState == BuildingHighlightType.Blinking); }
			else { ShipwrightButton.Disable(); }
			break;

		case HarborItem.Newspaper: NewspaperButton.Activate(); break;
		case HarborItem.Tavern: TavernButton.Activate(); break;
		case HarborItem.Merchant: MerchantButton.Activate(); break;
		case HarborItem.Shipwright: ShipwrightButton.Activate(); break;
		}
	}

	public void ChangeActivation(HarborItem item)
	{
		BuildingSounds.PlayClickSound(item);

		// Selecting switches back to the static background.
		CurrentBackgroundObject.SetActive(false);
		CurrentBackgroundStaticObject.SetActive(true);

		SpriteRenderer sr = BackgroundObject.GetComponent<SpriteRenderer>();
		sr.sprite = DarkBackground;

		// Each building case shows only that building's overlay, puts its button into idle and
		// disables the other three. Background matches no case here, so the overlays and buttons
		// stay as they are.
		switch(item)
		{
		case HarborItem.Newspaper:
			CurrentTavernObject.SetActive(false);
			CurrentMerchantObject.SetActive(false);
			CurrentShipwrightObject.SetActive(false);
			CurrentNewspaperObject.SetActive(true);
			NewspaperButton.ActivateIdle(false);
			TavernButton.Disable();
			MerchantButton.Disable();
			ShipwrightButton.Disable();
			break;

		case HarborItem.Tavern:
			CurrentNewspaperObject.SetActive(false);
			CurrentMerchantObject.SetActive(false);
			CurrentShipwrightObject.SetActive(false);
			CurrentTavernObject.SetActive(true);
			TavernButton.ActivateIdle(false);
			NewspaperButton.Disable();
			MerchantButton.Disable();
			ShipwrightButton.Disable();
			break;

		case HarborItem.Merchant:
			CurrentTavernObject.SetActive(false);
			CurrentNewspaperObject.SetActive(false);
			CurrentShipwrightObject.SetActive(false);
			CurrentMerchantObject.SetActive(true);
			MerchantButton.ActivateIdle(false);
			TavernButton.Disable();
			NewspaperButton.Disable();
			ShipwrightButton.Disable();
			break;

		case HarborItem.Shipwright:
			CurrentTavernObject.SetActive(false);
			CurrentNewspaperObject.SetActive(false);
			CurrentMerchantObject.SetActive(false);
			CurrentShipwrightObject.SetActive(true);
			ShipwrightButton.ActivateIdle(false);
			TavernButton.Disable();
			NewspaperButton.Disable();
			MerchantButton.Disable();
			break;
		}

		// Runs for every item, including Background, but triggers the animation only when the
		// current city has a newspaper level above zero.
		WaveNewspaperBoyHand();
	}
}
