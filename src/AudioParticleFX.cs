/*
 * Plays every audio source and particle system on this object and its children as one effect.
 * Start caches both component arrays once, so Play must not run before Start. The positioned
 * overload moves and turns this object first, then calls the plain Play.
 */
using UnityEngine;

[AddComponentMenu ("Evtabex/Effects/Audio and Particle")]
public class AudioParticleFX : MonoBehaviour, IFX
{

    private AudioSource[] audio;

    private ParticleSystem[] particleSystem;

    public void Play()
    {
        for (int i = 0; i < audio.Length; i++)
        {
            // Rewinding to zero makes each call start the clip or emission from its beginning.
            audio[i].time = 0f;
            audio[i].Play();
        }
        for (int j = 0; j < particleSystem.Length; j++)
        {
            particleSystem[j].time = 0f;
            particleSystem[j].Play();
        }
    }

    public void Play(Vector3 position, Quaternion rotation)
    {
        this.transform.position = position;
        this.transform.rotation = rotation;
        Play();
    }

    /// <summary>
    /// The explicit interface implementation gives IFX callers this component's own Transform.
    /// </summary>
    Transform IFX.transform
    {
        get { return this.transform; }
    }

    void Start()
    {
        this.audio = GetComponentsInChildren<AudioSource>();
        this.particleSystem = GetComponentsInChildren<ParticleSystem>();
    }

}
