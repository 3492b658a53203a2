/*
 * Exposes a label reference for an original price; Start does nothing.
 */
using UnityEngine;

public class ChapterSnipeUI : MonoBehaviour 
{
	public UILabel Lbl_OriginalPrice;
	
	void Start () 
	{
	}
}
