/*
 * Lays out a draggable grid of unit cards and section headings under libraryContents by cloning
 * two templates. Awake measures the card and heading sizes, and Start adds the entries in order.
 * Both add methods advance shared cursors: unitCount for the column and topOffset for the top edge
 * of the current row, which only moves down. Once everything is placed, each collider under the
 * contents is set to drag the panel.
 */
using UnityEngine;
using TelneRen.Backend.VO;

public class FakeUnitLibraryUI : MonoBehaviour {
	
	public GameObject unitLibraryImage;
	public GameObject headingObject;
	public Transform libraryContents;
	
	public float xPadding;
	public float yPadding;
	
	/// <summary>
	/// Grid pitch, taken from the card template's background scale plus padding; it is set in
	/// Awake, before any item is placed.
	/// </summary>
	float xDistance;
	float yDistance;
	
	Vector2 headingSize;
	
	public Texture[] unitFace;
	
	/// <summary>
	/// Cards added since the last heading; taken modulo iconRowWidth, it gives the card's column.
	/// </summary>
	int unitCount = 0;
	/// <summary>
	/// Y of the top of the current row in libraryContents local space; starts at 0 and only
	/// decreases.
	/// </summary>
	float topOffset = 0;
	int iconRowWidth = 5;
	
	void Awake(){
		var firstPanel = unitLibraryImage.GetComponent<FakeUnitSelectionUnitImage>();
		Vector2 image = new Vector2(firstPanel.BG.gameObject.transform.localScale.x, firstPanel.BG.gameObject.transform.localScale.y);
		xDistance = image.x + xPadding;
		yDistance = image.y + yPadding;
		
		headingSize = GetHeadingSize();
	}
	
	void Start () 
	{

		// unitFace is indexed from 0 to 9 here, so it needs at least ten entries.
		AddUnitLibraryItem("Blaze", "mm_unit_GruntA01", false, unitFace[0]);
		AddUnitLibraryItem("Flank", "mm_unit_HeavyA01", false, unitFace[1]);
		AddUnitLibraryItem("Beta", "mm_unit_GruntA01", false, unitFace[2], "Beta Unit.", "Beta the Grunt will join your squad when the game launches.");

				
		AddHeading ("Founders Units", "TelneRen Founders get early access to Chapter 2 levels, and will receive exclusive units when the game launches.");
		
		AddUnitLibraryItem("Gamma", "mm_unit_EngineerA01", false, unitFace[4], "Founders Unit.", "Gamma the Engineer will join all Founder's squads at launch.");
				
		AddUnitLibraryItem("Turner", "mm_unit_CommanderA01", false, unitFace[5], "Founders Unit.", "Turner the Commander will join all Founder's squads at launch.");
		AddUnitLibraryItem("Pi", "mm_unit_HeavyA01", false, unitFace[3], "Founders Unit.", "Pi the Heavy will join all Founder's squads at launch.");
		AddUnitLibraryItem("Lefty", "mm_unit_GrenaderA01", false, unitFace[6], "Founders Unit.", "Lefty the Grenader will join all Founder's squads at launch.");
		AddUnitLibraryItem("Sigma", "mm_unit_ReconA01", false, unitFace[7], "Founders Unit.", "Sigma the Recon will join all Founder's squads at launch.");
		AddUnitLibraryItem("Petra", "mm_unit_MedicA01", false, unitFace[8], "Founders Unit.", "Petra the Medic will join all Founder's squads at launch.");
		AddUnitLibraryItem("Omega", "mm_unit_MechA01", false, unitFace[9], "Founders Unit.", "Omega Mech will join all Founder's squads at launch.");
		
		// Runs after all entries exist, so every BoxCollider, headings included, gets a
		// UIDragPanelContents tied to the panel.
		var elements = libraryContents.GetComponentsInChildren<BoxCollider>();
		foreach( var ele in elements ){
			ele.gameObject.AddComponent<UIDragPanelContents>().draggablePanel = libraryContents.GetComponent<UIDraggablePanel>();
		}
		
	}
	
	void AddUnitLibraryItem (string name, string type, bool locked, Texture face) 
	{
		AddUnitLibraryItem(name, type, locked, face, null, null);
	}
	
	void AddUnitLibraryItem (string name, string type, bool locked, Texture face, string unavailableMessage, string unavailableDescription) 
	{
		// Centres the card in its cell; for example, with xDistance 100, the seventh card
		// (unitCount 6) sits in column 1 at x 150, half a row below topOffset.
		Vector3 pos = new Vector3 (xDistance * (unitCount % iconRowWidth) + xDistance / 2f, topOffset - yDistance / 2f , 0);
		GameObject go = Instantiate (this.unitLibraryImage, pos, Quaternion.identity) as GameObject;
		// Parent is set before localPosition, so pos ends up relative to libraryContents rather
		// than being the world position passed to Instantiate.
		go.transform.parent = libraryContents;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = pos;
		
		go.SetActive(true);
		
		var ctrl = go.GetComponent<FakeUnitSelectionUnitImage>();
		 
		ctrl.SetName(name);
		ctrl.SetUnitType(type);
		
		ctrl.SetLocked(locked);
		
		// Only entries given a message get the overlay; a locked entry also gets an extra red
		// Locked line in NGUI colour markup.
		if (unavailableMessage != null)
			ctrl.Unavailable(unavailableMessage + ((locked) ? "\n[FF0000]Locked.[-]" : ""), unavailableDescription);
		
		ctrl.SetProfilePic(face);
		
		unitCount++;
		
		// Every fifth card moves topOffset down one row, so the next card starts a new row.
		if (unitCount % iconRowWidth == 0)
			topOffset -= yDistance;
	}
	
	void AddHeading ()
 {
		AddHeading ("", "");
	}
	
	void AddHeading (string title, string desc)
 {
		// Moves below any row already begun; after exactly five cards topOffset has already moved,
		// so this adds a further row of space.
		if (unitCount > 0)
			topOffset -= yDistance;
		
		GameObject go = Instantiate (this.headingObject, Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.parent = libraryContents;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = new Vector3 (headingSize.x / 2, topOffset - headingSize.y / 2, 0);
		var heading = go.GetComponent<FakeUnitLibraryHeading>();
		
		heading.title.GetComponent<UILabel>().text = title;
		heading.description.GetComponent<UILabel>().text = desc;
		
		go.SetActive(true);

		// The heading restarts the grid at column 0, just below the heading's own height.
		unitCount = 0;
		topOffset -= headingSize.y;
	}
	
	Vector2 GetHeadingSize()
 {
		// Includes inactive sprites and uses the third one's local scale as the heading size, so
		// the sprite order in the template matters.
		var sprites = headingObject.GetComponentsInChildren<UISprite>(true);
		return sprites [2].cachedTransform.localScale;
	}
	
	public void GoToFounderPage()
	{
		// Both navigation methods load scenes by name, so those scenes must be included in the
		// build.
		Application.LoadLevel("GameEnd");
	}
	
	public void GoToLevelSelect()
	{
		Application.LoadLevel("LevelSelect");
	}
}
