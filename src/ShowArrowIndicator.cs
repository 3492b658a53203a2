/*
 * Forwards show and hide requests for portrait indicator arrows to the scene's HUD, which is found
 * on Awake.
 */
using UnityEngine;

public class ShowArrowIndicator : MonoBehaviour {

	HUD hud;
	
	void Awake(){
		hud = FindObjectOfType(typeof(HUD)) as HUD;
	}
	
	void ShowArrow(string specialType){
		hud.ShowPortraitIndicator(specialType);
	}
	
	void HideArrows(){
		hud.HidePortraitIndicators();
	}
}
