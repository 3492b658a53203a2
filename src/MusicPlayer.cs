/*
 * Plays catalog music as a persistent single instance on two AudioSources, crossfading whenever a
 * music event or a SwitchMusic call selects a new catalog index. Awake maps the JSON catalog into
 * MusicObject entries and attaches the preloaded clips, and Start subscribes to music events.
 * nextSourceNumber alternates between the sources, so each switch fades the new song in on one
 * source and the old song out on the other. Update restarts a looping song at its loop point once
 * it has stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class MusicPlayer : MonoBehaviour
{
  /// <summary>
  /// Positions in the music catalog list, which SwitchMusic indexes directly (0 is silence).
  /// </summary>
  public enum MusicIndex {
    mapScreenLoop = 2,
    victoryLoop = 3
  }

  [SerializeField]
  private TextAsset musicCatalog = null;
  [SerializeField]
  private AudioClip[] initialMusicList = null;

  public AudioSource audio1;
  public AudioSource audio2;
  private List<MusicObject> musicList = new List<MusicObject>();
  private int nextSourceNumber = 1;
  private float loopPoint;
  private int currentSongID;
  private int previousSongID;

  public float masterVolume;
  private float masterVolumeDefault;
  private bool mPreferencesLoaded = false;
  private bool mMute = false;

  public bool mute {
    get {
      // The stored preference is read once and then cached.
      if (!mPreferencesLoaded) {
        mMute = PlayerPrefs.GetInt("MuteMusic", 0) == 1;
        mPreferencesLoaded = true;
      }
      return mMute;
    }
    set {
      if (mMute != value) {
        PlayerPrefs.SetInt("MuteMusic", value ? 1 : 0);
        mPreferencesLoaded = true;
        mMute = value;
      }

      // The volume is reapplied even when the value is unchanged.
      if (value) {
        masterVolume = 0;
        SetVolume();
      } else {
        SetToDefault();
        SetVolume();
      }
    }
  }

    void Awake() {
        // A player arriving with a newly loaded scene destroys itself, so only the first one
        // survives.
        if (FindObjectsOfType(typeof(MusicPlayer)).Length > 1) {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        // The inspector value of masterVolume becomes the level that unmuting restores.
        masterVolumeDefault = masterVolume;
        // This self-assignment loads the stored mute preference through the getter and applies it
        // to the volume through the setter.
        mute = mute;

        // Music volume does not follow AudioListener.volume.
        audio1.ignoreListenerVolume = true;
        audio2.ignoreListenerVolume = true;

        musicList = JsonMapper.ToObject<List<MusicObject>>(musicCatalog.text);
        // Each preloaded clip goes to the catalog entry whose resourceName equals the clip name,
        // so that entry's getter never loads from the cache.
        foreach (AudioClip song in initialMusicList) {
            musicList.Find(delegate(MusicObject music) {
                return music.resourceName == song.name;
            }).audioFile = song;
        }
    }

    void Start() {
        EventManager.Instance.AddListener<MusicEventEvent>(OnMusicEvent);
        name = "Music Player";
    }

    void Update() {
        AudioSource source = GetCurrentSource();
        // A non-negative loopPoint marks a looping song, and a stopped source at sample 0 has
        // finished. The restart offset is loopPoint times 44100, so a loopPoint of 2.5 gives
        // sample 110250.
        if (loopPoint >= 0 && !source.isPlaying && source.timeSamples == 0) {
            source.timeSamples = Mathf.RoundToInt(44100 * loopPoint);
            source.Play();
        }
    }
    
    void OnDestroy() {
        EventManager.Instance.RemoveListener<MusicEventEvent>(OnMusicEvent);
    }

    void OnMusicEvent(MusicEventEvent evt) {
        SwitchMusic(evt.musicEventID);
    }

    public void SetVolume() {
        GetCurrentSource().volume = masterVolume;
    }

    public void SwitchMusic(int songID) {
        // Selecting the index already playing does nothing.
        if (songID == currentSongID) { return; }

        previousSongID = currentSongID;
        currentSongID = songID;

        AudioSource newSource, oldSource;
        // songID indexes the catalog list directly, as the MusicIndex values do.
        MusicObject newSong = musicList[songID];

        if (newSong.isLooping) {
            loopPoint = newSong.loopPoint;
        }
        else {
            // A loopPoint of -1 turns off the restart in Update.
            loopPoint = -1;
        }

        if (nextSourceNumber == 1) {
            newSource = audio1;
            oldSource = audio2;
        }
        else {
            newSource = audio2;
            oldSource = audio1;
        }

        // Index 0 stops and clears the new source, so a switch to 0 only fades out the old song.
        if (songID != 0) {
            newSource.clip = newSong.audioFile;
            newSource.volume = 0;
            newSource.pitch = newSong.pitch;
            StartCoroutine(FadeIn(newSource, newSong.transitionSpeed));
            newSource.Play();
        }
        else {
            newSource.Stop();
            newSource.clip = null;
        }
        // The old source fades at the previous song's transitionSpeed, not at the new one's.
        StartCoroutine(FadeOut(oldSource, musicList[previousSongID].transitionSpeed));
        // nextSourceNumber names the source that will take the next song; GetCurrentSource returns
        // the other one, which is the one now playing.
        nextSourceNumber = (nextSourceNumber == 1) ? 2 : 1;
    }

    IEnumerator FadeIn(AudioSource s, float transitionSpeed) {
        // Each frame adds deltaTime/transitionSpeed, so reaching a masterVolume of 1 takes about
        // 1.5 seconds at the default speed, and reaching 0.5 takes about 0.75 seconds.
        while (s.volume < 1 * masterVolume) {
            s.volume += Time.deltaTime / transitionSpeed;
            yield return null;
        }
    }

    IEnumerator FadeOut(AudioSource s, float transitionSpeed) {
        while (s.volume > 0) {
            s.volume -= Time.deltaTime / transitionSpeed;
            yield return null;
        }
    }

    public void SetToDefault() {
        masterVolume = masterVolumeDefault;
    }

    // music pausing methods
    public void Pause() {
        GetCurrentSource().Pause();
    }
    public void Unpause() {
        // Play resumes a paused source from where it paused.
        GetCurrentSource().Play();
    }

    public AudioSource GetCurrentSource() {
        // This returns the source that most recently received a song, which is audio1 when
        // nextSourceNumber is 2.
        return (nextSourceNumber == 2) ? audio1 : audio2;
    }
}
