/*
 * Shows the end-of-game screen. On wake it records a screen event and turns on one upsell panel,
 * picked by the chapter of the last level played. Its two button handlers either reset progress
 * and stream into LevelSelect, or add the store prefab under the centre anchor.
 */
using UnityEngine;
using System.Collections;

public sealed class GameEndUI : MonoBehaviour
{

    public GameObject storePrefab; 
    public GameObject chapter2UpSell;
    public GameObject chapter3UpSell;

    void Awake()
    {
        GA.API.Design.NewEvent("screen:game_end");

        // Stays 1 when there is no main instance or no last level, so chapter2UpSell shows.
        // Chapter 2 shows chapter3UpSell, and any other chapter ID turns on neither panel.
        int chapterId = 1; //Default to chapter 1

        if (TelneRenMain.Instance != null && TelneRenMain.lastLevel != null)
        {
            chapterId = TelneRenMain.lastLevel.chapterID;
        }

        switch (chapterId)
        {

            case 1:
                //Show up sell for Chapter 2
                chapter2UpSell.SetActive(true);

                break;


            case 2:
                //Show up sell for Chapter 3
                chapter3UpSell.SetActive(true);
                break;
        }
        
    }

    public void OnNoThanksnButtonClick()
    {
        GA.API.Design.NewEvent("game_end:button:no_thanks");
      
        TelneRenMain.ResetProgress();
        StartCoroutine(GotoScene("LevelSelect"));
    }

    public void OnBuyButtonClick()
    { 

        GA.API.Design.NewEvent("game_end:button:find_out_more");

        GameObject anchor = GameObject.Find("GameEndUI/Camera/Center Anchor");

        GameObject store = NGUITools.AddChild(anchor, storePrefab);
        store.name = "Store";

        store.transform.localPosition = new Vector3(0, 0, -200);
    }


    /// <summary>
    /// Raises background loading priority and polls each frame until the scene's data has streamed.
    /// It drops priority back to low before loading, so the high setting does not carry into the
    /// next scene.
    /// </summary>
    IEnumerator GotoScene(string sceneName)
    {
        Application.backgroundLoadingPriority = ThreadPriority.High;
        while (!Application.CanStreamedLevelBeLoaded(sceneName))
        {
            yield return null;
        }
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        Application.LoadLevel(sceneName);
    }
}
