/*
 * Describes one puppet step: its animation, audio, particles, duration and ordering flag.
 */
using System;
using UnityEngine;


[Serializable]
public class PuppetState {

  public float TimeToPlay;
  public AnimationClip AnimationToPlay;
  public AudioClip AudioToPlay;
  public ParticleSystem ParticlesToPlay;
  public bool PlayInOrder = true;
}
