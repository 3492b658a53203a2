/*
 * Parses a chunk count for the HUD, then removes the HUD's chunk display 0.8 seconds later, even
 * if parsing failed.
 */
using UnityEngine;
using System.Collections;

public class GetTokenChunk : MonoBehaviour {
	
	HUD hud;
	
	void Awake(){
		hud = FindObjectOfType(typeof(HUD)) as HUD;
	}
	
	IEnumerator AddTokenChunk(string countText){
		int totalChunks;
		if( int.TryParse(countText, out totalChunks) ){
			hud.AddTokenChunk(totalChunks);
		}

		yield return new WaitForSeconds(0.8f);

		hud.RemoveTokenChunkDisplay();
	}
}
