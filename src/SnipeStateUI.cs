/*
 * Shows a Sale or Free badge, or neither, for chapterID. Start picks the state from the test
 * group, and it switches to Disabled once a purchase event includes this chapter. The listener
 * added in Start is removed in OnDestroy.
 */
using UnityEngine;
using TelneRen.Store;
using TelneRen.Backend.VO;

public class SnipeStateUI : MonoBehaviour {
	
	public enum SnipeState { Disabled, Sale, Free };
	
	public SnipeState CurrentSnipeState;
	public GameObject Sale;
	public GameObject Free;

	public int chapterID = 0;
	
	// Use this for initialization
	void Start () {
		SetState(ABTestState());
		EventManager.Instance.AddListener<ItemsPurchasedEvent>(OnItemsPurchased);
	}
	
	private void OnDestroy(){
		EventManager.Instance.RemoveListener<ItemsPurchasedEvent>(OnItemsPurchased);
	}
	
	
	public void SetState(SnipeState state) {
		CurrentSnipeState = state;
		switch(state){
		case SnipeState.Disabled:
			HideAllButtonStates();
			break;
		case SnipeState.Free:
			HideAllButtonStates();
			Free.SetActive(true);
			break;
		case SnipeState.Sale:
			HideAllButtonStates();
			Sale.SetActive(true);
			break;
		}
	}
	
	

	
	private void HideAllButtonStates(){
		Sale.SetActive(false);
		Free.SetActive(false);
	}
	
	/// <summary>
	/// Groups A and C get Sale, and B gets Free for chapter 1 and Sale otherwise; any other group
	/// keeps the current CurrentSnipeState value.
	/// </summary>
	private SnipeState ABTestState() {
		switch(TelneRenState.Instance.GetTestGroup()){
		case TestGroup.A:
			return SnipeState.Sale;
		case TestGroup.B:
			return chapterID == 1 ? SnipeState.Free : SnipeState.Sale;
		case TestGroup.C:
			return SnipeState.Sale;
		}
		return CurrentSnipeState;
	}
	
	
	private void OnItemsPurchased(ItemsPurchasedEvent evt)
	{
		foreach(var item in evt.items) {
			if (item.itemType == "chapter" && item.itemID == chapterID) {
				SetState(SnipeState.Disabled);
			}
		}
	}
	
	
}
