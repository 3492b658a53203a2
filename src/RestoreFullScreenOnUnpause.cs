/*
 * When the application regains focus, this restores full screen and removes itself, so it acts
 * only once.
 */
using UnityEngine;

public class RestoreFullScreenOnUnpause : MonoBehaviour {

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            TelneRenSettings.ToggleFullScreen(true);
            Destroy(this);
        }
    }
}
