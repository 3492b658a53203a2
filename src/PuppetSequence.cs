/*
 * Holds an ordered list of puppet states with a cursor that LoadNextState advances, wrapping past
 * the end, so with 3 states index 2 moves to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class PuppetSequence {

  public List<PuppetState> States;
  public int currentStateIndex;

  public PuppetState CurrentState {
    get {
      return States[currentStateIndex];
    }
  }
  

  public void StartSequence() {
    currentStateIndex = 0;
  }

  public PuppetState LoadNextState() {

    currentStateIndex++;

    if (currentStateIndex >= States.Count) {
      currentStateIndex = 0;
      return States[currentStateIndex];
    }
    else {
      return States[currentStateIndex];
    }
  }

}
