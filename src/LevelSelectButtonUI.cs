/*
 * Draws one level's button on the map as locked, unlocked or completed, and shows its earned
 * tokens. LevelSelectUI calls SetStatus on each button and reads previousLevelComplete as it walks
 * through a chapter in order. mapName and scenarioName identify the scenario whose metadata
 * decides the status.
 */
using UnityEngine;
using TelneRen.Backend.VO;

public sealed class LevelSelectButtonUI : MonoBehaviour
{
    public string mapName;
    public string scenarioName;
    
    public GameObject[] tokens;
    public GameObject banner;
    public GameObject background;
    public GameObject glow;
    public GameObject glowParticles;
    public LevelSelectButtonBgUI bgButton;
    public UILabel levelNumber;

    /// <summary>
    /// Set by LevelSelectUI when the button before this one is completed. It is one of the
    /// conditions for unlocking this level.
    /// </summary>
    [HideInInspector] public bool previousLevelComplete;

    public LevelStatus Status { get; private set; }

    public void SetStatus(LevelStatus status, int tokenFlags = 0)
    {
        Status = status;
        // Requires a UIButton on the same GameObject. Locked disables it, so the level cannot be
        // clicked.
        UIButton uiButton = gameObject.GetComponent<UIButton>();
        switch (status)
        {
            case LevelStatus.Locked:
                uiButton.isEnabled = false;

                banner.SetActive(false);
                background.SetActive(false);
                glow.SetActive(false);
                glowParticles.SetActive(false);
                bgButton.gameObject.SetActive(false);
                levelNumber.gameObject.SetActive(false);
                break;
            case LevelStatus.Unlocked:
                uiButton.isEnabled = true;

                banner.SetActive(false);
                background.SetActive(true);
                glow.SetActive(true);
                glowParticles.SetActive(true);
                bgButton.gameObject.SetActive(true);
                levelNumber.gameObject.SetActive(false);
                break;
            // Completed shows the banner and level number but turns off the particles that mark an
            // unlocked, unplayed level.
            case LevelStatus.Completed:
                uiButton.isEnabled = true;

                banner.SetActive(true);
                background.SetActive(true);
                glow.SetActive(true);
                glowParticles.SetActive(false);
                bgButton.gameObject.SetActive(true);
                levelNumber.gameObject.SetActive(true);
                break;
        }

        // Bit i of tokenFlags controls tokens[i]. For example, flags 5 (binary 101) show tokens 0
        // and 2 and hide token 1.
        for (int i = 0; i < tokens.Length; i++)
        {
            int flag = (int) Mathf.Pow(2, i);
            if ((tokenFlags & flag) == flag)
            {
                tokens[i].SetActive(true);
            }
            else
            {
                tokens[i].SetActive(false);
            }
        }

        // The GameObject's name must contain "Level Banner ". The text after it becomes the label,
        // so "Level Banner 3" shows "3".
        levelNumber.text = this.name.Split(new string[] { "Level Banner " }, System.StringSplitOptions.None)[1];
    }

    public override string ToString()
    {
        return string.Format("[LevelSelectButtonUI] mapName:{0}, scenarioName:{1}, status:{2}", mapName, scenarioName, Status);
    }
}
