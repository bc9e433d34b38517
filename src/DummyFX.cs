using UnityEngine;

/// <summary>
/// Special FX component that emits nothing and exists to play silently.
/// It can be used to play an animation but no sound or particle.
/// </summary>
[AddComponentMenu ("Evtabex/Effects/Dummy")]
public class DummyFX : MonoBehaviour, IFX
{

    public void Play()
    {
    }

    public void Play(Vector3 position, Quaternion rotation)
    {
    }

    Transform IFX.transform
    {
        get { return this.transform; }
    }
}
