/*
 * Holds the settings of one music catalog entry as filled by the LitJson mapper in MusicPlayer. On
 * first read, it loads its AudioClip from the scene cache under "Audio/Music/" plus resourceName,
 * unless a clip was already assigned.
 */
using UnityEngine;
using LitJson;

public sealed class MusicObject
{
  AudioClip mAudioFile;

  public AudioClip audioFile
  {
    get
    {
      if (mAudioFile == null) {
        mAudioFile = TelneRenSceneCache.Instance.Get("Audio/Music/" + resourceName) as AudioClip;
      }
      return mAudioFile;
    }
    set {
      mAudioFile = value;
    }
  }

  public float loopPoint = 0;
  public float transitionSpeed = 1.5f;
  public bool isLooping = true;
  public float pitch = 1.0f;
  public string resourceName = string.Empty;
}
