/*
 * Runs a chapter upsell popup, and SetUpSell must be called first. It pauses music, activates the
 * panel for chapter 1, 2 or 3, removes the sale marker when there is no sale and points the video
 * player at videoURLs[chapterID - 1]. Chapter 3 offers no purchase: its video player is destroyed
 * and the buy button reads Close. Both paths of OnBuyButtonClick end in OnCloseClick, which
 * resumes music and destroys the popup's parent object.
 */
using System.Collections.Generic;

using TelneRen.Store;

using UnityEngine;

public class UpSellUI : MonoBehaviour
{
    public GameObject storePrefab;
    public GameObject chapter1UpSell;
    public GameObject chapter2UpSell;
    public GameObject chapter3UpSell;
    public GameObject videoPlayer;
    public UILabel buyButtonLabel;
    public GameObject currencyLabel;
    public GameObject parentInfo;
    public UILabel parentInfoButtonLabel;
    public GameObject disableForParentInfo;
    public GameObject saleObject;
    private const int CHAPTER_1 = 1;
    private const int CHAPTER_2 = 2;
    private const int CHAPTER_3 = 3;
    public List<string> videoURLs;

    private int chapterID;

    public void SetUpSell(int chapterID, bool sale)
    {
        GA.API.Design.NewEvent("screen:upsell");

        if (!sale)
        {
            // DestroyImmediate removes the sale object at once rather than at the end of the
            // frame.
            DestroyImmediate(saleObject);
        }

        TelneRenMain.MusicPlayer.Pause();
        this.chapterID = chapterID;

        switch (chapterID)
        {
            case CHAPTER_1:
                chapter1UpSell.SetActive(true);
                break;

            case CHAPTER_2:
                chapter2UpSell.SetActive(true);
                break;

            case CHAPTER_3:
                chapter3UpSell.SetActive(true);
                Destroy(videoPlayer);
                currencyLabel.SetActive(false);
                buyButtonLabel.text = "Close";
                break;
        }

        // E.g. chapterID 2 uses videoURLs[1], so the list needs one entry per chapter.
        videoPlayer.GetComponent<VideoPlayer>().movieURL = videoURLs[chapterID - 1];

        GA.API.Design.NewEvent("upsell:display:chapter:" + chapterID);
    }

    public void OnClickParentInfo()
    {
        if (videoPlayer)
        {
            VideoPlayer video = videoPlayer.GetComponent<VideoPlayer>();

            if (videoPlayer != null && videoPlayer.activeSelf && !video.Paused)
            {
                video.ExternalPause();
            }
        }

        // The parent info panel and disableForParentInfo always end up in opposite active states.
        parentInfo.SetActive(!parentInfo.activeSelf);
        disableForParentInfo.SetActive(!parentInfo.activeSelf);

        if (parentInfo.activeSelf)
        {
            parentInfoButtonLabel.text = "Back";
            GA.API.Design.NewEvent("upsell:button:parent:back");

            if (videoPlayer)
            {
                // The player moves 500 units right while the info panel is open and back by the
                // same amount when it closes, so repeated toggles return it to place.
                videoPlayer.transform.Translate(500, 0, 0);
            }
        }
        else
        {
            parentInfoButtonLabel.text = "Parent Info";
            GA.API.Design.NewEvent("upsell:button:parent:info");

            if (videoPlayer)
            {
                videoPlayer.transform.Translate(-500, 0, 0);
            }
        }
    }

    public void OnBuyButtonClick()
    {
        if (chapterID == CHAPTER_3)
        {
            OnCloseClick();
            return;
        }

        GA.API.Design.NewEvent("upsell:button:buy_chapter:" + chapterID);

        // The store goes under a scene object found by hierarchy path, not under this popup, so it
        // outlives the popup destroyed just after.
        GameObject root = GameObject.Find("UI Root (2D)/Camera/Center Anchor");

        // Instantiate store prefab
        GameObject storeGameObject = NGUITools.AddChild(root, storePrefab);
        storeGameObject.name = "Store";
		storeGameObject.transform.localPosition = new Vector3(0f, 0f, -200f);
        StoreUI store = storeGameObject.GetComponent<StoreUI>();
        store.UpdatePanel("Chapters", true);

        // Close current popup
        OnCloseClick();
    }

    public void OnCloseClick()
    {
        GA.API.Design.NewEvent("upsell:button:close");

        TelneRenMain.MusicPlayer.Unpause();
        base.transform.parent.gameObject.Destroy();
    }
}
