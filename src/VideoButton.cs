/*
 * When clicked while enabled, adds a videoPanel instance under the parent of the object named
 * Store. It turns on autoPlay and destroyFinish, gives the player movieURL and moves it to
 * playerPosition.
 */
using UnityEngine;

public class VideoButton : MonoBehaviour
{
	public Vector3 playerPosition;
	public string movieURL = "http://cdn.game.example/cds/www/videos/CH2Trailer.ogg";
	public GameObject videoPanel;

	void OnClick ()
	{
		if (base.enabled)
		{
			GameObject root = GameObject.Find("Store").transform.parent.gameObject;
				
			GameObject videoGO = NGUITools.AddChild(root,videoPanel);
			VideoPlayer video = videoGO.GetComponent<VideoPlayer>();
			video.destroyFinish = true;
			video.autoPlay = true;
			video.SetURL(movieURL);
			videoGO.transform.localPosition = playerPosition;
		}
	}
}
