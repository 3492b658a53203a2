/*
 * Finds the scene's MusicPlayer in Awake and then switches it to track musicSelection in Start.
 */
using UnityEngine;

public class PlayMusicOnStart : MonoBehaviour {
	
	
	public int musicSelection;
	
	private MusicPlayer mp;
	
	void Awake(){
		mp = FindObjectOfType(typeof(MusicPlayer)) as MusicPlayer;
	}
	
	// Use this for initialization
	void Start () {
		mp.SwitchMusic(musicSelection);
	}
}
