/*
 * Each frame this steps through the states of the selected PuppetSequence, playing each new
 * state's animation clip and audio clip on this object.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class PuppetController : MonoBehaviour {

	public List<PuppetSequence> Sequences;
	public int CurrentSequenceIndex;

	private float stateStartTime;

	private PuppetSequence currentSequence;
	private PuppetState currentState;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		ProcessCurrentState();
	}

	private void ProcessCurrentState() {
		currentSequence = Sequences[CurrentSequenceIndex];
		currentState = currentSequence.CurrentState;
		float timeInState = Time.time - stateStartTime;

		// A PlayInOrder state advances once its animation stops playing.
		if (!animation.IsPlaying(currentState.AnimationToPlay.name) && currentState.PlayInOrder) {
			IncrementState();
		}
		else if ((currentState.TimeToPlay > 0) == (timeInState > currentState.TimeToPlay)) {
			IncrementState();
		}
	}

	private void IncrementState() {
		stateStartTime = Time.time;
		currentState = currentSequence.LoadNextState();
		animation.Play(currentState.AnimationToPlay.name);
		PlayAudio(currentState.AudioToPlay);
	}

	private void PlayAudio(AudioClip clip) {
		if (audio && clip) {
			audio.PlayOneShot(clip);
		}
	}
}
