/*
 * Builds the credits screen at runtime by stacking cloned heading and line labels under a panel,
 * each placed directly below the last item added. Start drives the whole layout, while AddHeading
 * and AddLine share previousItem as their anchor and padding as their count of leading spaces, so
 * the order of calls and field changes decides the result. Columns come from resetting
 * previousItem to a saved heading and raising padding, which shifts the text right inside labels
 * stacked at the same x.
 */
using UnityEngine;
using System.Collections.Generic;
using TelneRen.Backend.VO;

public class CreditsUI : MonoBehaviour 
{
	public GameObject creditPanel;
	public GameObject heading;
	public GameObject line;
	public GameObject firstItem;
	
	public Dictionary<string, GameObject> prefabCache;
	
	/// <summary>
	/// Most recently added item; each new item is placed from it, and the last one's text is
	/// overwritten at the end of Start.
	/// </summary>
	GameObject previousItem;
	
	/// <summary>
	/// Leading spaces for headings, with lines getting eight more; starting at 8 indents early
	/// headings by 8 spaces and their lines by 16.
	/// </summary>
	int padding = 8;
	
	// Use this for initialization
	void Start () 
	{
		GA.API.Design.NewEvent("screen:credits");
		
		// firstItem must be assigned, because the first heading is positioned relative to it.
		previousItem = firstItem;
		
		AddHeading("Leading Hippos");
		
		AddLine("Owen Calder");
		AddLine("Marie Lafleur");
		
		AddHeading("Producer Hippo");
		
		AddLine("Dale Whitmore");
				
		AddHeading("Programming Hippos");
		
		AddLine("Neil \"Ace\" Fenwick");
		AddLine("Trevor Blakely");
		AddLine("Simon Ashcroft");
		AddLine("Gavin Marsh");
		AddLine("Wei Tan");
		AddLine("Derek Holt");
		
		AddHeading("Game / Level / Experience Design Hippos");
		
		AddLine("Adam Prescott");
		AddLine("Brett Lanier");
		AddLine("Victor Hale");
		
		AddHeading("2D & 3D Art / Design Hippos");
		
		AddLine("Reid Thornton");
		AddLine("Martin Ellis-Crane");
		AddLine("Glen Rourke");
		
		AddHeading("Administration & Production Hippos");
		
		AddLine("Howard Lowell");
		AddLine("Colin Vance");
		AddLine("Laura Benoit");
		AddLine("Rosa Navarro");
		AddLine("Jordan Pike");
		
		AddHeading("Marketing / Social Hippos");
		
		AddLine("Cole Brandt");
		AddLine("Eddie Visser");

		// Padding drops to zero for the multi-column sections; the empty heading that follows only
		// adds vertical space.
		padding = 0;
		AddHeading("");
		
		AddHeading("Welvavio Animation");
		
		// Saved so each later column can restart directly beneath this heading.
		var oktoberHead = previousItem;
		
		// Column 1
		AddLine("Alan Dorsey");
		AddLine("Li Chen");
		AddLine("Hannah Pryce");
		AddLine("Blake Summerfield");
		AddLine("Tim Koh");
		AddLine("Marco Venturi");
		AddLine("Sean Park");
		AddLine("Grace Lam");
		AddLine("Toby Reeve");
		
		// Column 2
		padding += 40;
		// With padding now 40, column 2 lines start with 48 spaces and column 3 with 88; only the
		// text shifts, since x comes from the shared heading.
		previousItem = oktoberHead;
		AddLine("Vincent Ho");
		AddLine("Ivan Markovic");
		AddLine("Miles Drake");
		AddLine("Ross Kerr");
		AddLine("Noah Feld");
		AddLine("Rhys Tate");
		AddLine("Hugo Dekker");
		AddLine("Leon Birch");
		AddLine("Kenny Lau");
		
		// Column 3
		padding += 40;
		previousItem = oktoberHead;
		AddLine("Graham Fairley");
		AddLine("Nathan Croft");
		AddLine("Fraser Quill");
		AddLine("Lucien Moreau");
		AddLine("Oliver Westbrook");
		AddLine("Tane Walker");
		AddLine("Felix Norde");
		// Two blank lines bring this column to nine entries like the first two, so the next
		// heading, placed below previousItem, clears every column.
		AddLine("");
		AddLine("");
		
		padding = 0;
		AddHeading("");
		
		AddHeading("Playtesters");
		
		// Column 1
		oktoberHead = previousItem;
		
		AddLine("Tom");
		AddLine("Lily");
		AddLine("Nina");
		AddLine("Tess");
		AddLine("Seth");
		AddLine("Wyatt");
		AddLine("Jude");
		AddLine("Reece");
		
		// Column 2
		padding += 30;
		// Playtester columns step padding by 30, giving 38, 68 and 98 leading spaces for columns
		// two to four.
		previousItem = oktoberHead;
		
		AddLine("Kai");
		AddLine("Ezra");
		AddLine("Beau");
		AddLine("Arlo");
		AddLine("Milo");
		AddLine("Rudy");
		AddLine("Matías");
		AddLine("Remy");
		
		// Column 3
		padding += 30;
		previousItem = oktoberHead;

		AddLine("Silas");
		AddLine("Tara");
		AddLine("Elsie");
		AddLine("Theo");
		AddLine("Jasper");
		AddLine("Otis");
		AddLine("Levi");
		AddLine("Emil");
		
		// Column 4
		padding += 30;
		previousItem = oktoberHead;
				
		AddLine("Roland");
		AddLine("Dean");
		AddLine("Brody");
		AddLine("Vera");
		AddLine("Clark");
		AddLine("Ezra");
		AddLine("Seth");
		// A blank entry evens this column to eight rows so the following heading lands below all
		// four columns.
		AddLine("");
		
		padding = 0;
		AddHeading("");
		
		AddHeading("Jr. Level Designers");
		
		AddLine("Hector");
		
		AddHeading("");
		
		AddHeading("Our Founders");
		
		AddLine("Thank you for believing in our team and the game that TelneRen");
		AddLine("could become. We look forward to bringing you many more");
		AddLine("adventures in the world of Roden.");
		
		AddHeading("");
		
		AddHeading("People and groups who helped us along the way");
		
		AddLine("Walt & the Northshore Accelerator team");
		AddLine("Harlow Brothers");
		AddLine("Gus");
		AddLine("Wren");
		AddLine("Starlight Children's Foundation Canada");
		AddLine("Stan");
		AddLine("Ingrid");
		AddLine("Dottie");
		AddLine("Meg");
		AddLine("Faye");
		AddLine("Iris");
		AddLine("Roy Calder");
		AddLine("Penguins");
		
		AddHeading("");
		
		AddHeading("Special Thanks");
		
		AddLine("All of our significant others. We couldn’t have made TelneRen");
		AddLine("without your understanding and support.");
		
		AddHeading("");
		AddLine("");
		
		// Replaces the text of the blank line added just above, so this message carries none of
		// the padding spaces.
		previousItem.GetComponent<UILabel>().text = "The warmest of welcomes to our TelneRen babies, Poppy and Ivy.";
	}
	
	/// <summary>
	/// Clones the heading template under the panel at the template's scale, placed the previous
	/// item's y scale plus 10 units below it with the same x and z, then makes it the new
	/// previousItem.
	/// </summary>
	void AddHeading(string text)
	{
		var go = NGUITools.AddChild(creditPanel, heading);
		go.transform.localScale = heading.transform.localScale;
		go.transform.localPosition = new Vector3(previousItem.transform.localPosition.x, previousItem.transform.localPosition.y - previousItem.transform.localScale.y - 10, previousItem.transform.localPosition.z);
		go.GetComponent<UILabel>().text = new string (' ', padding) + text;
		
		previousItem = go;	
	}
	
	/// <summary>
	/// Same placement as AddHeading but indented by 8 + padding spaces; for example, padding 0
	/// gives 8 spaces and padding 80 gives 88.
	/// </summary>
	void AddLine(string text)
	{
		var go = NGUITools.AddChild(creditPanel, line);
		go.transform.localScale = line.transform.localScale;
		go.transform.localPosition = new Vector3(previousItem.transform.localPosition.x, previousItem.transform.localPosition.y - previousItem.transform.localScale.y - 10, previousItem.transform.localPosition.z);
		go.GetComponent<UILabel>().text = new string (' ', 8 + padding) + text;
		
		previousItem = go;	
	}	
	
	/// <summary>
	/// Destroys the whole credits object along with every label cloned under it; the button
	/// argument is not used.
	/// </summary>
	void OnClose(GameObject button)
	{
		NGUITools.Destroy(this.gameObject);
	}
}
