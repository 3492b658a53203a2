using UnityEngine;
using System.Collections;

public class AdButton : MonoBehaviour
{
    public string imageURL;
    public string linkURL;
    public string defaultLinkURL;
    public string defaultLinkURLiOS;
    private UITexture texture;

    void Awake()
    {
        texture = gameObject.GetComponent<UITexture>();
    }
	
    IEnumerator Start ()
    {
        // Both downloads start before either is awaited, so they run in parallel; yielding on each
        // in turn waits until both have finished.
        WWW imageWWW = new WWW(imageURL);
        WWW linkWWW = new WWW(linkURL);

        yield return imageWWW;
        yield return linkWWW;
        
        // The link and texture are replaced only if both downloads succeed; otherwise the
        // inspector values stay as set, and the iOS link gets the same downloaded text.
        if(string.IsNullOrEmpty(imageWWW.error) && string.IsNullOrEmpty(linkWWW.error))
        {         
	        defaultLinkURL = linkWWW.text;
	        defaultLinkURLiOS = defaultLinkURL;            
            texture.mainTexture = imageWWW.texture;
        }
    }

    void OnClickAd()
    {
        string linkURL;
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            linkURL = defaultLinkURLiOS;
        }
        else
        {
            linkURL = defaultLinkURL;    
        }
        // An empty link makes a click do nothing and send no analytics event.
        if (!string.IsNullOrEmpty(linkURL))
        {
            GA.API.Design.NewEvent("ad:click:" + linkURL);
            Application.OpenURL(linkURL);
        }
    }
}
