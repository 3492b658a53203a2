/*
 * Turns the assigned play object on when the component starts.
 */
using UnityEngine;

public class ChapterSelectButtonState : MonoBehaviour
{
	public GameObject play;
	public int chapterID;
	
	void Start ()
	{
		play.SetActive (true);
	}
}
