// Stand-in for UnityEngine's Animation and AnimationState (engine API), for running the game off-engine.
using System.Collections.Generic;

namespace UnityEngine
{
	// Named states with a length that play over time; no curves are sampled and nothing moves.
	public sealed class Animation : Behaviour
	{
		sealed class Clip
		{
			public string name;
			public float length;
			public bool loop;
		}

		// The clips are copied along when the object is instantiated; the states are per instance.
		List<Clip> clips = new List<Clip>();
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string queued;

		static Animation()
		{
			EngineHost.AfterUpdate += AdvanceAll;
		}

		// Host side: adds a clip of the given length under a name; the first one added is the default.
		public void AddState(string name, float length, bool loop)
		{
			Clip c = new Clip();
			c.name = name;
			c.length = length;
			c.loop = loop;
			clips.Add(c);
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (states.TryGetValue(name, out s)) return s;
				foreach (Clip c in clips)
					if (c.name == name)
					{
						s = new AnimationState(c.length, c.loop);
						states[name] = s;
						return s;
					}
				return null;
			}
		}

		List<AnimationState> States()
		{
			List<AnimationState> all = new List<AnimationState>();
			foreach (Clip c in clips) all.Add(this[c.name]);
			return all;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States())
					if (s.playing) return true;
				return false;
			}
		}

		// Plays the default (first) clip.
		public bool Play()
		{
			return clips.Count > 0 && Play(clips[0].name);
		}

		// Plays from the state's current time and stops (rewinds) the others, as in Unity.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in States())
				if (s != state) s.Halt();
			queued = null;
			state.playing = true;
			return true;
		}

		// Starts once the playing states are done, or at once when none is playing.
		public AnimationState PlayQueued(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return null;
			if (!isPlaying)
			{
				state.time = 0f;
				Play(animation);
			}
			else queued = animation;
			return state;
		}

		public void Rewind()
		{
			foreach (AnimationState s in States()) s.time = 0f;
		}

		static void AdvanceAll()
		{
			foreach (Object o in FindObjectsOfType(typeof(Animation)))
			{
				Animation a = (Animation)o;
				if (a.enabled) a.Advance(Time.deltaTime);
			}
		}

		void Advance(float dt)
		{
			bool busy = false;
			foreach (AnimationState s in States())
				if (s.playing && !s.Advance(dt)) busy = true;
			if (queued != null && !busy)
			{
				AnimationState next = this[queued];
				next.time = 0f;
				Play(queued);
			}
		}
	}

	public sealed class AnimationState
	{
		internal bool playing;
		readonly bool loop;

		internal AnimationState(float length, bool loop)
		{
			this.length = length;
			this.loop = loop;
		}

		public float length { get; private set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;

		internal void Halt()
		{
			playing = false;
			time = 0f;
		}

		// Moves time by dt * speed; true when the clip reached its end (or, looping, wrapped) this step.
		// A clip that plays once stops there and rewinds.
		internal bool Advance(float dt)
		{
			time += dt * speed;
			bool ended = speed >= 0f ? time >= length : time <= 0f;
			if (!ended) return false;
			if (!loop) Halt();
			else if (length > 0f) time = ((time % length) + length) % length;
			return true;
		}
	}
}
