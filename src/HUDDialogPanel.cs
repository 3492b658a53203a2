using UnityEngine;
using System.Collections;

/// <summary>
/// Show dialog in the HUD. If the engine isn't blocked while the dialog is showing, the dialog also handles the engine blocking and unblocking.
/// </summary>
public sealed class HUDDialogPanel : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel dialogLabel;
	public UITexture iconTexture;

	public HUD hud;
	
	// whether to block the engine while dialog is displayed or not
	private bool blockEngine;
	// if we didn't block the engine while showing dialog, don't unblock it when removing the dialog either
	private bool engineWasBlocked;
	
	// the current quest
	private Quest quest;
	// index of the current dialog thing to show
	private int sequenceIndex;
	// the current dialog sequence to show
	private DialogSequence sequence;
	// the current dialog sequence name
	private string sequenceName;

	private bool actionBlocked;
	
	void Awake()
	{
		EventManager em = EventManager.Instance;
		em.AddListener<CreateQuestEvent>(OnCreateQuest);
		em.AddListener<DialogEvent>(OnDialogEvent);
		em.AddListener<ShowHUDEvent>(OnShowHUD);
		// The panel starts hidden. Only StartDialog and OnShowHUD show it again.
		transform.GetChild(0).gameObject.SetActive(false);
	}
	
	void OnDestroy()
	{
		EventManager em = EventManager.Instance;
		em.RemoveListener<CreateQuestEvent>(OnCreateQuest);
		em.RemoveListener<DialogEvent>(OnDialogEvent);
		em.RemoveListener<ShowHUDEvent>(OnShowHUD);
	}
	
	/// <summary>
	/// Track the current quest so we can check for dialog events of whatever sequence gets triggered
	/// </summary>
	/// <param name="evt">Evt.</param>
	private void OnCreateQuest(CreateQuestEvent evt)
	{
		quest = evt.quest;
	}
	
	/// <summary>
	/// The HUD is shown: block the engine during dialog from now on, and show the dialog if a sequence is loaded
	/// </summary>
	private void OnShowHUD(ShowHUDEvent evt)
	{
		// Before the HUD is shown, dialogs run without blocking the engine. engineWasBlocked then
		// stays false, so no unblock is sent at the end.
		blockEngine = true;

		if (sequence != null)
		{
			transform.GetChild(0).gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Start showing dialog, if the engine isn't already blocked, start blocking it
	/// </summary>
	private void OnDialogEvent(DialogEvent evt)
	{
		// find the corresponding sequence
		if (quest.dialog != null)
		{
			// Needs OnCreateQuest to have run first. On a miss TryGetValue sets sequence to null,
			// so a bad name also stops OnShowHUD from reopening an earlier sequence.
			if (quest.dialog.TryGetValue(evt.sequenceName, out sequence))
			{
				if (evt.waitTime > 0)
				{
					// A delayed start makes the end of the dialog send one extra
					// UnblockEngineUpdateEvent.
					actionBlocked = true;
					StartCoroutine(WaitThenStartDialog(evt));
				}
				else
				{
					StartDialog(evt);
				}
			}
			else
			{
				Debug.LogWarning("No sequence in dialog named: " + evt.sequenceName);
			}
		}
		else
		{
			Debug.LogWarning("Heard dialog event for sequence: " + evt.sequenceName + " but quest has no dialog!");
		}
	}

	private IEnumerator WaitThenStartDialog(DialogEvent evt)
	{
		yield return new WaitForSeconds(evt.waitTime);
		StartDialog(evt);
	}

	private void StartDialog(DialogEvent evt)
	{
		transform.GetChild(0).gameObject.SetActive(true);
		sequenceName = evt.sequenceName;
		sequenceIndex = 0;

		if (blockEngine)
		{
			engineWasBlocked = true;
			EventManager.Instance.SendEvent(new BlockEngineUpdateEvent());
		}
		
		ShowNextNode();
	}

	/// <summary>
	/// The next button of the dialog was pressed, show the next 'page' of the sequence, or end the dialog
	/// </summary>
	public void OnNextButtonClick()
	{
		// Logged before ShowNextNode, so the index counts pages already shown. The first click
		// logs 1.
		GA.API.Design.NewEvent("button:dialog_next:" + sequenceName + ":" + sequenceIndex);

		ShowNextNode();
	}
	
	/// <summary>
	/// Display the current node in the dialog sequence.
	/// If there are none left, hide the dialog.
	/// </summary>
	private void ShowNextNode()
	{
		// as long as there are dialogs nodes in the sequence, show them one after another
		if (sequenceIndex < sequence.Count)
		{
			DialogNode curr = sequence[sequenceIndex];
			nameLabel.text = curr.name;

			string playerName = TelneRenState.Instance.account.username;
			// Only the first letter is capitalised, so "mouse" becomes "Mouse". An empty username
			// makes Substring throw.
			playerName = string.Format("{0}{1}", playerName.Substring(0, 1).ToUpper(), playerName.Substring(1));

			// Must run before the general replace. Otherwise "Commander [player]" would read
			// "Commander Mouse" rather than plain "Commander".
			dialogLabel.text = curr.dialog.Replace("Commander [player]", "Commander");
			dialogLabel.text = dialogLabel.text.Replace("[player]", playerName);
			
			// provide the face for the character
			Unit unit = quest.unitData.GetUnitByID(curr.unitID);
			// A missing unit or an out-of-range emotion keeps the previous node's face.
			if (unit != null && curr.emotionIndex >= 0 && curr.emotionIndex < unit.Emotions.Count)
			{
				SetIconTexture(unit.Emotions[curr.emotionIndex]);
			}

			sequenceIndex++;
		}
		else
		{
			transform.GetChild(0).gameObject.SetActive(false);

			if (engineWasBlocked)
			{
				engineWasBlocked = false;
				EventManager.Instance.SendEvent(new UnblockEngineUpdateEvent());
			}

			if (actionBlocked)
			{
				EventManager.Instance.SendEvent(new UnblockEngineUpdateEvent());
				actionBlocked = false;
			}

			// Sent on every finish, whether or not the engine was blocked.
			EventManager.Instance.SendEvent(new FinishDialogueRequest(0, quest.id, sequenceName));
		}
	}

	private void SetIconTexture(string texturePath)
	{
		Texture tex = TelneRenCache.Load<Texture>(texturePath);
		if (tex != null)
		{
			iconTexture.mainTexture = tex;
		}
	}
}
