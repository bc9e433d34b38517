// Stand-in for UnityEngine's AudioSource and AudioClip (engine API), for running the game off-engine.
namespace UnityEngine
{
	// No samples are kept: nothing is ever heard.
	public sealed class AudioClip : Object
	{
		// Host side: a clip of the given length in seconds.
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; private set; }
	}

	// Keeps the playback state only; there is no sound device.
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float time { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }

		// A one-shot leaves the source's own clip and state alone.
		public void PlayOneShot(AudioClip clip) { }

		// As in Unity: a temporary "One shot audio" object at the point, gone after the clip's length.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.Play();
			Destroy(go, clip != null ? clip.length : 0f);
		}
	}
}
