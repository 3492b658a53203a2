/*
 * Finds the library UI on Awake, hides the founder learn button for accounts holding the Founder
 * badge, and forwards GoToFounderPage to the library.
 */
using UnityEngine;
using TelneRen.Backend.VO;

public class FakeUnitLibraryHeading : MonoBehaviour {
	
	FakeUnitLibraryUI unitLibraryUI;
	
	public GameObject title;
	public GameObject description;
	public GameObject founderLearnButton;

	void Awake(){
		unitLibraryUI = FindObjectOfType(typeof(FakeUnitLibraryUI)) as FakeUnitLibraryUI;
		
		var status = TelneRenState.Instance.account;
		
		founderLearnButton.SetActive(!status.HasBadge(BadgeID.Founder));
	}
	
	void GoToFounderPage () { unitLibraryUI.GoToFounderPage(); }
}
