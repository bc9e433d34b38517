/*
 * Keeps one music player alive across scene loads, and any later instance destroys itself. Play
 * crossfades over one second: the current source's volume tweens to zero and is then destroyed,
 * while a new looping source for the clip fades in to the given volume. Static Play looks clips up
 * by name in the music array and does nothing while the mute flag stored in PlayerPrefs is set.
 * Stop is Play with a null clip, which fades out whatever plays.
 */
using System;
using System.Collections.Generic;
using Games.Fighters;
using UnityEngine;
using Holoville.HOTween;

public class MusicController : MonoBehaviour
{
  public AudioClip[] music;

  private static MusicController instance = null;
  private AudioSource currentAudioSource = null;
  private List<AudioSource> fadingOut = null;

  void Awake ()
  {
    if (instance != null && instance != this) {
      Destroy (gameObject);
      return;
    } else {
      instance = this;
    }
    
    DontDestroyOnLoad (gameObject);
    fadingOut = new List<AudioSource> ();
  }

  public AudioSource Play (AudioClip clip, float volume)
  {
    // The clip requested is the one that is already playing.
    if (clip != null && currentAudioSource != null && clip.name == currentAudioSource.clip.name)
      return null;

    // If there's music playing, we want to fade it out.
    if (currentAudioSource != null) {
      fadingOut.Add (currentAudioSource);

      // AutoKill is off so the tween still exists in DestroyOnComplete, which kills it itself
      // before destroying the faded source's GameObject.
      HOTween.To (currentAudioSource, 1.0f, new TweenParms ().Prop ("volume", 0.0f).Ease (EaseType.Linear).OnComplete (DestroyOnComplete).AutoKill (false));
    }

    if (clip != null) {
      GameObject audioSourceObject = new GameObject ("Music: " + clip.name);

      DontDestroyOnLoad (audioSourceObject);

      AudioSource audioSource = audioSourceObject.AddComponent<AudioSource> ();
      audioSource.clip = clip;
      audioSource.volume = 0.0f;
      audioSource.loop = true;
      audioSource.Play ();

      HOTween.To (audioSource, 1.0f, new TweenParms ().Prop ("volume", volume).Ease (EaseType.Linear).AutoKill (true));

      currentAudioSource = audioSource;
      return audioSource;
    } else {
      currentAudioSource = null;
      return null;
    }
  }

  /// <summary>
  /// Runs when a fade-out tween completes; its target is the fading AudioSource, which leaves
  /// fadingOut and is destroyed with its GameObject.
  /// </summary>
  private void DestroyOnComplete (TweenEvent e)
  {
    Tweener tweener = e.tween as Tweener;
    AudioSource audioSource = tweener.target as AudioSource;
    tweener.Kill ();

    fadingOut.Remove (audioSource);

    Destroy (audioSource.gameObject);
  }

  public AudioClip GetAudioClip (String name)
  {
    AudioClip foundClip = null;

    // Returns the first clip whose name matches, or null when none does.
    foreach (AudioClip clip in music) {
      if (clip.name == name) {
        foundClip = clip;
        break;
      }
    }
    return foundClip;
  }

  public static void Play (String name)
  {
    if (instance == null)
      return;

    // Do nothing if we have muted the music.
    if (muted)
      return;

    AudioClip clip = instance.GetAudioClip (name);

    if (clip != null)
      instance.Play (clip, 1.0f);
  }

  public static void Stop ()
  {
    if (instance != null)
      instance.Play (null, 0.0f);
  }

  public static bool muted {
    get {
      return PlayerPrefs.GetInt ("MusicControllerMuted", 0) != 0;
    }

    set {
      PlayerPrefs.SetInt ("MusicControllerMuted", value ? 1 : 0);

      if (value == true)
        Stop ();
    }
  }
}
