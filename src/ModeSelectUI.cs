/*
 * Fills the mode-select panel for TelneRenMain.CurrentLevel with its image, title, objectives, and
 * chapter and level text. It crops the scenario image with a per-level vertical offset. The
 * adventure button is unlocked only when the squad already holds a Story record for this level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ModeSelectUI : MonoBehaviour {
	public UIImageButton adventureButton;
	public UIImageButton storyButton;
	public UISprite lockSprite;
	public UILabel scenarioNameLabel;
	public UILabel chapterLevelLabel;
	public UILabel[] orders;
	public GameObject[] arrows;
   	public UITexture scenarioImage;
	public Texture blackBox;
	public UITexture darkUnionImage;
    
	/// <summary>
	/// Set by SetUp and read by SetLabels, so SetUp must run first.
	/// </summary>
	private ScenarioMetadata scenarioMetaData;

	public void SetUp() {
#warning Design event {levelselection, mode_select_screen, MainMenu|ChapterSelect, 1}
		GA.API.Design.NewEvent("screen:mode_select");

		scenarioMetaData = TelneRenMain.CurrentLevel;
		
		scenarioImage.mainTexture = scenarioMetaData.ImageTexture;
		SetLabels();

		var chapterId = scenarioMetaData.chapterID;
		var levelId = scenarioMetaData.levelID;
		chapterLevelLabel.text = string.Format("Chapter {0} | level {1}", chapterId, levelId);
		
        scenarioImage.uvRect = SetRectY (0.3f); //Bottom Left Corner, width = 1, height = 0.6f

		// Hidden on every SetUp, so an earlier chapter 1 level 8 setup does not carry over.
		darkUnionImage.gameObject.SetActive(false);
		// These offsets override the 0.3 default. Chapter 3 first sets 0.25 for every level, then
		// level 1 replaces it: chapter 3 level 1 gives the rect (0, 0.13, 1, 0.6), showing the
		// texture from 0.13 to 0.73 vertically.
		if(chapterId == 1) {
			if(levelId == 3) {
				scenarioImage.uvRect = SetRectY(0.38f);
			} else if(levelId == 5) {
				scenarioImage.uvRect = SetRectY(0.1f);
            } else if(levelId == 6) {
                scenarioImage.uvRect = SetRectY(0.2f);
            }
		} else if(chapterId == 2) {
			if(levelId == 2) {
				scenarioImage.uvRect = SetRectY(0.2f);
			}
			else if(levelId == 5) {
                scenarioImage.uvRect = SetRectY(0.2f);
            } else if(levelId == 7) {
                scenarioImage.uvRect = SetRectY(0.2f);
            }
		} else if(chapterId == 3) {
			scenarioImage.uvRect = SetRectY(0.25f);
			if(levelId == 1) {
				scenarioImage.uvRect = SetRectY(0.13f);
			}
		}

		
		var storyLevel = TelneRenState.Instance.squad.GetLevel(chapterId, levelId, GameMode.Story);
		if (storyLevel != null) //testing out if user has played the level before
		{
			SetAdventureButtonState(true);

		}
		else
		{
			SetAdventureButtonState(false);
			// An unplayed chapter 1 level 8 swaps in blackBox and shows the dark union image.
			if(chapterId == 1 && levelId == 8) {
				scenarioImage.mainTexture = blackBox;
				darkUnionImage.gameObject.SetActive(true);
			}
		}

	}

	private void SetLabels() {
		scenarioNameLabel.text = scenarioMetaData.title;
		List<string> currentObjectives = scenarioMetaData.objectives;
		// arrows is indexed alongside orders, so it needs at least orders.Length entries.
		// Objectives beyond orders.Length are not shown, and unused slots are hidden.
		for(int labelIter = 0; labelIter < orders.Length; ++labelIter) {
			if(labelIter < currentObjectives.Count) {
				orders[labelIter].gameObject.SetActive(true);
				arrows[labelIter].SetActive(true);
				orders[labelIter].text = currentObjectives[labelIter];
			}
			else {
				orders[labelIter].gameObject.SetActive(false);
				arrows[labelIter].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Enabled means white, full label alpha and no lock. Disabled tints the button to (0.4, 0.4,
	/// 0.4, 0.5), halves the label alpha and shows the lock. Tweens with duration 0 apply at once,
	/// and the highlight goes to the adventure button when it is enabled and to the story button
	/// otherwise.
	/// </summary>
	private void SetAdventureButtonState(bool enabled)
	{
		Debug.Log("SetAdventureState: " + enabled);
		
		UIButtonHighlight storyButtonTween = storyButton.GetComponent<UIButtonHighlight>();
		UIButtonHighlight adventureButtonTween = adventureButton.GetComponent<UIButtonHighlight>();
		adventureButton.isEnabled = enabled;
		lockSprite.gameObject.SetActive(!enabled);
		if (enabled)
		{
			TweenColor.Begin(adventureButton.gameObject, 0, Color.white);
			TweenAlpha.Begin(adventureButton.transform.FindChild("Label").gameObject, 0, 1);
		}
		else
		{
			TweenColor.Begin(adventureButton.gameObject, 0, new Color(0.4f, 0.4f, 0.4f, 0.5f));
			TweenAlpha.Begin(adventureButton.transform.FindChild("Label").gameObject, 0, 0.5f);
		}

		storyButtonTween.Display(!enabled);
		adventureButtonTween.Display(enabled);
	}

	/// <summary>
	/// Width is 1 and height 0.6 every time; only the y origin varies.
	/// </summary>
	private Rect SetRectY(float newY) {
		var rect = new Rect(0f, newY, 1f, 0.6f);
		return rect; //X,Y,W,H
	}

	public void OnCloseModeSelect(GameObject obj) {
#warning Design event {levelselection, button:close_mode_select, ModeSelection, 0}
		GA.API.Design.NewEvent("button:close_mode_select");
	}
}
