/*
 * Drives an end-of-run results screen. Start fills the static labels from the account and
 * TelneRenUber state and then launches DisplaySequence. DisplaySequence reveals earned medals one
 * by one, then counts up enemies defeated, turns taken and XP through UIValueEffect tweens. Button
 * handlers hand off to GotoScene, which hides the continue button, shows the loading indicator and
 * waits until the target scene can be loaded. LevelStatistics is read throughout and reset when
 * this object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelneRen.Backend;
using TelneRen.Backend.VO;
using UnityEngine;

public class UberEndUI : MonoBehaviour
{
    public GameObject continueButton;
	public GameObject loadingIndicator;
	public UILabel userNameLabel;
	public UILabel xpLabel;
	public UILabel turnsTakenLabel;
	public UILabel bugsDestroyedLabel;
    public UILabel minTurnsLabel;
    public UILabel mostDestroyedLabel;
	public List<GameObject> tokens = null;
	public float tokenRevealTime = 0.5f;
	public AudioSource audioSourceFX1;
	public AudioClip tokenGet;
	public GameObject grubPrefab;

    private int xpEarned;

	void Start()
    {
        GA.API.Design.NewEvent("screen:uber_end");

        loadingIndicator.SetActive(false);

        // set username
        string username = TelneRenState.Instance.account.username;
        // Capitalizes only the first character, e.g. "player" becomes "Player"; username[0] needs
        // a non-empty username.
        username = Char.ToUpper(username[0]) + username.Substring(1);
        userNameLabel.text = username;

        continueButton.SetActive(true);


		// set total xp won
		xpLabel.text = TelneRenUber.Instance.XP.ToString();

        // set min turns
        int minTurns = TelneRenUber.Instance.MinTurns;
        // Int32.MaxValue counts as no recorded minimum and is shown as dashes.
        minTurnsLabel.text = minTurns == Int32.MaxValue ? "---" : minTurns.ToString();

        // set most enemies destroyed
        mostDestroyedLabel.text = TelneRenUber.Instance.MostKills.ToString();

        // update daily quests progress
        EventManager.Instance.SendEvent(new DestroyQuestEvent());

		StartCoroutine(this.DisplaySequence());
	}

    private void SetTestData()
    {
        LevelStatistics.AwardMedal(0);
        LevelStatistics.AwardMedal(1);

        LevelStatistics.TurnsTaken = 22;
        LevelStatistics.EnemiesDefeated = 5;
    }

    private IEnumerator DisplaySequence()
	{
		UIValueEffect bugsDestroyed = bugsDestroyedLabel.GetComponent<UIValueEffect>();
        UIValueEffect turnsTaken = turnsTakenLabel.GetComponent<UIValueEffect>();
        UIValueEffect xpEffect = xpLabel.GetComponent<UIValueEffect>();

        // setting to 0
        bugsDestroyed.CurrentValue = 0f;
        turnsTaken.CurrentValue = 0f;
        xpEffect.CurrentValue = 0f;

        // token section
        yield return StartCoroutine(DisplayMedals());
        yield return new WaitForSeconds(0.5f);

        // The two counters start together, and XP follows 0.9 seconds later.
        bugsDestroyed.TargetValue = LevelStatistics.EnemiesDefeated;
        turnsTaken.TargetValue = LevelStatistics.TurnsTaken;
        yield return new WaitForSeconds(0.9f);

		xpEffect.TargetValue = LevelStatistics.EarnedXP;

		StartCoroutine(ShowPopup());
	}

	private IEnumerator ShowPopup()
	{
		yield return new WaitForSeconds(2f);
	}

	private IEnumerator DisplayMedals()
	{
		// The 0.6 second pause comes before the reveals only when Medals is above zero.
		if(LevelStatistics.Medals > 0)
		{
			yield return new WaitForSeconds(.6f);
		}
        // Medals 0, 1 and 2 map to tokens[0], tokens[1] and tokens[2], so the list needs an entry
        // for each medal that can be shown. Each reveal plays the sound, floats a +10 and waits
        // tokenRevealTime.
        if (LevelStatistics.HasMedal(0))
		{
			PlaySound(tokenGet, audioSourceFX1);
			tokens[0].SetActive(true);
			ShowXPEarned(tokens[0].transform, 10);
			yield return new WaitForSeconds(tokenRevealTime);
		}
        if (LevelStatistics.HasMedal(1))
		{
			PlaySound(tokenGet, audioSourceFX1);
			tokens[1].SetActive(true);
			ShowXPEarned(tokens[1].transform, 10);
			yield return new WaitForSeconds(tokenRevealTime);
		}
        if (LevelStatistics.HasMedal(2))
		{
			PlaySound(tokenGet, audioSourceFX1);
			tokens[2].SetActive(true);
			ShowXPEarned(tokens[2].transform, 10);
			yield return new WaitForSeconds(tokenRevealTime);
		}
	}

	void ShowXPEarned (Transform t, int xp)
	{
		// The prefab is spawned at the origin, re-parented beside the token and moved onto the
		// token's world position. Its local scale is reset to one after parenting.
		GameObject tempGrubEarned = (GameObject)GameObject.Instantiate(grubPrefab, Vector3.zero, Quaternion.identity);
		XPFloatUpUI tempGrubUI = tempGrubEarned.GetComponent<XPFloatUpUI> ();
		tempGrubUI.grubAmount.text = "+" + xp;

		tempGrubEarned.transform.parent = t.parent;
		tempGrubEarned.transform.position = t.position;
		tempGrubEarned.transform.localScale = Vector3.one;

		// The total grows by the given amount per call; e.g. three medal reveals give 30.
		xpEarned += xp;
	}

	private void PlaySound(AudioClip a, AudioSource s)
	{
		s.PlayOneShot(a);
	}

    private void SaveUberLoggedIn()
    {
        // Reports level 1 with the current medals and mode, plus the earned XP. The uber state is
        // cleared only when the callback gets no error; otherwise the error is just logged.
        UpdateChapterProgress request = new UpdateChapterProgress(0, TelneRenState.Instance.squad.id, LevelStatistics.EarnedXP, null);
        request.levels.Add(new Level(1, LevelStatistics.Medals, LevelStatistics.Mode));

        DataService.Instance.UpdateChapterProgress(request, (GenericError error, SquadChapterProgress response) => {
            if (error == null)
            {
                TelneRenUber.Instance.ClearUberState();
            }
            else
            {
                Debug.Log(error);
            }
        });
    }

    public void FinishedVideo()
	{
	}
	
	public void OnClickReplay()
	{
        GA.API.Design.NewEvent("uber_end:button:replay");
        StartCoroutine(GotoScene("UberGame"));
	}

    public void OnClickCreateAccount()
    {
        GA.API.Design.NewEvent("uber_end:button:create_account");
        LoginUI.showRegisterOnStart = true;
        StartCoroutine(GotoScene("Login"));
    }

    public void OnClickContinue()
    {
        GA.API.Design.NewEvent("uber_end:button:continue");

        TelneRenMain.ResetProgress();

        // switch back to main theme
        MusicPlayer activeMusicPlayer = TelneRenMain.MusicPlayer;
        if (activeMusicPlayer != null)
        {
            activeMusicPlayer.SwitchMusic(2);
        }

        StartCoroutine(GotoScene("LevelSelect"));
    }

	private IEnumerator GotoScene(string sceneName)
    {
        continueButton.SetActive(false);
        loadingIndicator.SetActive(true);

        // Loading priority is raised only while polling for the scene to become loadable, then
        // lowered before LoadLevel is called.
        Application.backgroundLoadingPriority = ThreadPriority.High;
        while (!Application.CanStreamedLevelBeLoaded(sceneName)) {
            yield return null;
        }
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        Application.LoadLevel(sceneName);
	}

    void OnDestroy()
    {
        // The statistics are cleared when the screen is destroyed, e.g. by the scene change that
        // GotoScene starts.
        LevelStatistics.Reset();
    }
}
