/*
 * Drives one unit's portrait in the HUD. Setting Unit counts its jump and dash abilities, then
 * refreshes health, action points and the special-ability buttons. The buttons come in a single
 * layout and a two-slot layout, and the chosen objects are kept in per-slot fields that later
 * toggles and clicks use. Once the dead overlay is active, most updates return early, so DeadState
 * clears the display before turning the overlay on. Clicks become events sent through
 * EventManager, and piloting a mech swaps the shown unit while keeping the pilot to restore later.
 */
using UnityEngine;

/// <summary>
/// Updates the portrait with the unit's health and action points. May toggle the highlight on.
/// </summary>
public class HUDPortrait : MonoBehaviour
{
	public Transform statsParent;
	public Transform bgStats;
	public GameObject[] actionPoints;
	public GameObject selectionHighlight;
	public GameObject deadState;
	public UISprite healthBar;

	public GameObject specialActiveSingle;
	public GameObject specialInactiveSingle;
	public GameObject specialActiveDouble1;
	public GameObject specialInactiveDouble1;
	public GameObject specialActiveDouble2;
	public GameObject specialInactiveDouble2;

	public GameObject mechDismountButton;

	public GameObject arrowParent;
	
	public UIAtlas hudAtlas;
	
	// references to the appropriate special ability buttons set based on how many abilities
	private GameObject specialActive1;
	private GameObject specialInactive1;
	private GameObject specialActive2;
	private GameObject specialInactive2;
	
	/// <summary>
	/// Zero, one or two picks the button layout; only jump and dash are counted, so it stays within
	/// 0 to 2.
	/// </summary>
	private int totalSpecialAbilities;
	private Unit unit;

	public Unit Unit
	{
		get { return unit; }
		set 
		{ 
			unit = value; 

			// determine how many special abilities we have
			totalSpecialAbilities = 0;
			// A null unit leaves the count at zero, so UpdateSpecialAbilities hides all six
			// buttons without reading the unit.
			if (unit != null)
			{
				if (unit.HasSpecialAbility(SpecialAbility.JUMP))
				{
					totalSpecialAbilities++;
				}
				if (unit.HasSpecialAbility(SpecialAbility.DASH))
				{
					totalSpecialAbilities++;
				}
				
				UpdateHealth(unit.health);
				UpdateAP(unit.actionPoints);
			}
			
			UpdateSpecialAbilities();
		}
	}

	/// <summary>
	/// Choose the right special abilities.
	/// </summary>
	private void UpdateSpecialAbilities()
	{
		// Nothing changes once dead; DeadState has already hidden the buttons by running the zero
		// case before the overlay turned on.
		if (deadState.activeSelf)
		{
			return;
		}
		
		switch (totalSpecialAbilities)
		{
		case 0:
			NGUITools.SetActive(specialInactiveSingle, false);
			NGUITools.SetActive(specialInactiveDouble1, false);
			NGUITools.SetActive(specialInactiveDouble2, false);
			NGUITools.SetActive(specialActiveSingle, false);
			NGUITools.SetActive(specialActiveDouble1, false);
			NGUITools.SetActive(specialActiveDouble2, false);
			break;
		case 1:
			specialActive1 = specialActiveSingle;
			specialInactive1 = specialInactiveSingle;
			NGUITools.SetActive(specialInactiveSingle, true);
			NGUITools.SetActive(specialInactiveDouble1, false);
			NGUITools.SetActive(specialInactiveDouble2, false);
			
			SetAbilitySprite(specialActive1, unit.SpecialAbilities[0], true);
			SetAbilitySprite(specialInactive1, unit.SpecialAbilities[0], false);
			
			// Starts the single slot in its inactive state, which also refreshes its charge
			// display.
			SetSpecialAbilityEnabled(0, false);
			break;
		case 2:
			specialActive1 = specialActiveDouble1;
			specialInactive1 = specialInactiveDouble1;
			specialActive2 = specialActiveDouble2;
			specialInactive2 = specialInactiveDouble2;
			NGUITools.SetActive(specialInactiveDouble1, true);
			NGUITools.SetActive(specialInactiveDouble2, true);
			NGUITools.SetActive(specialInactiveSingle, false);
			
			SetAbilitySprite(specialActive1, unit.SpecialAbilities[0], true);
			SetAbilitySprite(specialInactive1, unit.SpecialAbilities[0], false);
			SetAbilitySprite(specialActive2, unit.SpecialAbilities[1], true);
			SetAbilitySprite(specialInactive2, unit.SpecialAbilities[1], false);
			
			SetSpecialAbilityEnabled(1, false);
			
			break;
		default:
			Debug.LogWarning("HUD Portraits can't handle this many special abilities: " + totalSpecialAbilities);
			break;
		}
	}

	private void SetAbilitySprite(GameObject go, SpecialAbility ability, bool active)
	{
		if (active)
		{
			// Set the active icon
			UISprite icon = go.GetComponentsInChildren<UISprite>(true)[0];
			// Falls back to the generic icon when the atlas has no sprite under the ability's
			// sprite name.
			if (hudAtlas.GetListOfSprites(ability.spriteName).size == 0)
			{
				icon.spriteName = "special action-Generic-activated";	
			}
			else
			{
				icon.spriteName = ability.spriteName + "-activated";
			}
		}	
		else
		{
			// Set the inactive button
			UIImageButton button = go.GetComponentsInChildren<UIImageButton>(true)[0];
			GameObject charges = go.transform.FindChild("Quantity").gameObject;
			// A negative charge count, such as -1, hides the quantity label and its background;
			// zero or more shows the number.
			if (ability.charges < 0)
			{
				charges.SetActive(false);
				go.transform.FindChild("Quantity bg").gameObject.SetActive(false);
			}
			else
			{
				charges.GetComponent<UILabel>().text = ability.charges.ToString();
				charges.SetActive(true);
				go.transform.FindChild("Quantity bg").gameObject.SetActive(true);
			}
			
			if (hudAtlas.GetListOfSprites(ability.spriteName).size == 0)
			{
				button.normalSprite = "special action-Generic-up";	
				button.hoverSprite = "special action-Generic-over";	
				button.pressedSprite = "special action-Generic-down";	
			}
			else
			{
				button.normalSprite = ability.spriteName + "-up";
				button.hoverSprite = ability.spriteName + "-over";
				button.pressedSprite = ability.spriteName + "-down";
				// Since NGUI doesn't set the sprite on state changed, make sure we set it to normal
				UISprite icon = go.GetComponentsInChildren<UISprite>(true)[0];
				icon.spriteName = button.normalSprite;
			}
		}
	}

	public void OnClick()
	{
		// Ignored while the dead overlay is up or while the game reports being blocked.
		if (!deadState.activeSelf && !TelneRenGame.IsBlocked)
		{
			GA.API.Design.NewEvent("button:unit_portrait:" + unit.PrefabName);
			
			EventManager.Instance.SendEvent(new ClickUnitFromGUIEvent(unit.id));
		}
	}
	
	public void OnClickSpecialAbility1()
	{
		if (!deadState.activeSelf && !TelneRenGame.IsBlocked && !unit.Incapacitated)
		{	
			// The last argument asks for the opposite of the slot's current active state, so each
			// click requests a toggle.
			EventManager.Instance.SendEvent(new ClickSpecialAbilityEvent(unit.id, 0, !specialActive1.activeSelf));
		}

		// The arrow is hidden even when the click was ignored.
		ArrowVisible(false);
	}
	
	public void OnClickSpecialAbility2()
	{
		if (!deadState.activeSelf && !TelneRenGame.IsBlocked && !unit.Incapacitated)
		{
			EventManager.Instance.SendEvent(new ClickSpecialAbilityEvent(unit.id, 1, !specialActive2.activeSelf));
		}

		ArrowVisible(false);
	}
	
	public void Select()
	{
		if (!deadState.activeSelf)
		{
			selectionHighlight.SetActive(true);
		}
	}
	
	public void Unselect()
	{
		if (!deadState.activeSelf)
		{	
			selectionHighlight.SetActive(false);
		}
	}
	
	public void UpdateAP(int ap)
	{
		if (!deadState.activeSelf)
		{
			int i = 0;
			// The first loop turns on min(ap, slots) pips and the second turns off the rest. For
			// example, ap 2 with 3 pips shows two and hides one, and any ap above the pip count
			// shows all of them.
			for (; i < System.Math.Min(ap, actionPoints.Length); i++)
			{
				actionPoints[i].SetActive(true);
			}
			
			for (; i < actionPoints.Length; i++)
			{
				actionPoints[i].SetActive(false);
			}
		}
	}
	
	public void UpdateHealth(int health)
	{
		if (!deadState.activeSelf)
		{
			float v;
			// Health at or below zero gives an empty bar without dividing by maxHealth.
			if (health <= 0)
			{
				v = 0;
			}
			else
			{
				// For example, 30 of 40 health gives 0.75, which is green; 10 of 40 gives 0.25,
				// which is orange because red is only below 0.25.
				v = Mathf.Clamp01((float)health / (float)unit.maxHealth);
			}
			
			UISlider slider = transform.Find("Stats Parent/Health Bar Fill").GetComponent<UISlider>();
			slider.sliderValue = v;
	
			// Change the color of the health bar
			if (v < 0.25f)
			{
				healthBar.color = new Color32(222, 46, 71, 255);				
			}
			else if (v < 0.55f)
			{
				healthBar.color = new Color32(235, 163, 60, 255);				
			}
			else
			{
				healthBar.color = new Color32(46, 222, 81, 255);				
			}
		}
	}
	
	public void DeadState(bool isDead)
	{	
		if (isDead)
		{
			// These run before the overlay turns on, since each returns early once it is active; a
			// zero count hides every ability button.
			totalSpecialAbilities = 0;
			UpdateSpecialAbilities();
			Unselect();
			UpdateAP(0);
			UpdateHealth(0);
		}
		
		deadState.SetActive(isDead);
	}
	
	public void ToggleSpecialAbility(int specialNum)
	{
		// An index at or above the ability count is ignored, such as slot 1 on a unit with one
		// ability.
		if (!deadState.activeSelf && specialNum < totalSpecialAbilities)
		{
			bool active = false;
			
			switch (specialNum)
			{
			case 0:
				active = !specialActive1.activeSelf;
				SetSpecialAbilityEnabled(specialNum, active);				
				break;
			case 1:
				active = !specialActive2.activeSelf;
				SetSpecialAbilityEnabled(specialNum, active);								
				break;
			default:
				Debug.Log("Unknown special ability index: " + specialNum);
				break;
			}

			// The analytics event is sent only when the slot is switched on.
			if (active)
			{
				SpecialAbility ability = unit.GetSpecialAbility(specialNum);
				GA.API.Design.NewEvent("button:special_ability:" + unit.PrefabName + ":" + ability.type + ":" + ability.charges);
			}
		}
	}

	public void SetSpecialAbilityEnabled(int specialNum, bool active)
	{
		if (!deadState.activeSelf && specialNum < totalSpecialAbilities)
		{
			GameObject inactive = null;
		
			switch (specialNum)
			{
			case 0:
				specialActive1.SetActive(active);
				specialInactive1.SetActive(!active);
				inactive = specialInactive1;
				break;
			case 1:
				specialActive2.SetActive(active);
				specialInactive2.SetActive(!active);
				inactive = specialInactive2;
				break;
			default:
				Debug.Log("Unknown special ability index: " + specialNum);
				break;
			}

			SpecialAbility ability = this.Unit.GetSpecialAbility(specialNum);

			// Update the special ability to reflect the charges
			if (inactive && !active)
			{
				GameObject quantityText = inactive.transform.FindChild("Quantity").gameObject;
				GameObject quantityBG = inactive.transform.FindChild("Quantity bg").gameObject;
				
				// With no charges left, the inactive button fades to half alpha and its count goes
				// to zero alpha. Negative charges hide the count objects. Positive charges show
				// the number at full alpha.
				if (ability.charges == 0)
				{
					TweenAlpha.Begin(inactive, 0.0f, 0.5f);
					TweenAlpha.Begin(quantityText, 0.0f, 0.0f);
					TweenAlpha.Begin(quantityBG, 0.0f, 0.0f);
				}
				else if (ability.charges < 0)
				{
					quantityBG.SetActive(false);
					quantityText.SetActive(false);
					TweenAlpha.Begin(inactive, 0.0f, 1);
				}
				else
				{
					quantityBG.SetActive(true);
					quantityText.SetActive(true);
					quantityText.GetComponent<UILabel>().text = ability.charges.ToString();
					TweenAlpha.Begin(inactive, 0.0f, 1);
					TweenAlpha.Begin(quantityText, 0.0f, 1);
					TweenAlpha.Begin(quantityBG, 0.0f, 1);
				}
			}
		}
	}
	
	public void HideSpecialAbilityButtons()
	{
		NGUITools.SetActive(specialInactiveSingle, false);
		NGUITools.SetActive(specialInactiveDouble1, false);
		NGUITools.SetActive(specialInactiveDouble2, false);
		NGUITools.SetActive(specialActiveSingle, false);
		NGUITools.SetActive(specialActiveDouble1, false);
		NGUITools.SetActive(specialActiveDouble2, false);
	}
	
	public Unit PilotUnit
	{
		get { return pilotUnit; }
	}
	private Unit pilotUnit = null;
	
	public void PilotMech(bool piloted, Unit mech)
	{
		// Piloting stores the current unit as the pilot and shows the mech; leaving restores the
		// stored pilot, so leaving without an earlier piloting call sets Unit to null.
		mechDismountButton.SetActive(piloted);
		
		if (piloted)
		{
			pilotUnit = unit;
			this.Unit = mech;
			// Stats are raised 20 units while piloting and returned to the origin afterwards.
			statsParent.localPosition = new Vector3(0, 20, 0);
		}
		else
		{
			this.Unit = pilotUnit;
			pilotUnit = null;
			statsParent.localPosition = Vector3.zero;
		}
		// Clears every button left from the previous layout before showing those of the unit now
		// shown.
		HideSpecialAbilityButtons();
		UpdateSpecialAbilities();
		
	}
	
	public void DismountMech()
	{
		PilotMech(false, null);
		// After PilotMech(false), unit is the restored pilot, so the exit event carries the
		// pilot's id rather than the mech's.
		EventManager.Instance.SendEvent(new ClickMechExitFromGUI(unit.id));
	}

	public void ArrowVisible(bool v)
	{
		arrowParent.SetActive(v);
	}
}
