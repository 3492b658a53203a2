/*
 * On click, finds the anchor object by name, adds a popup prefab under it and moves the popup to
 * world z of -50.
 */
using UnityEngine;

public class ButtonPopup : MonoBehaviour {

	public GameObject popupPrefab;
	public string anchorName;
	
	void OnClick(){
		GameObject anchor = GameObject.Find(anchorName);
		
		GameObject popup = NGUITools.AddChild(anchor, popupPrefab);
		
		Vector3 pos = popup.transform.position;
		pos.z = -50;
		popup.transform.position = pos;
	}
}
