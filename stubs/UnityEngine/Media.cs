// Part of the stand-in of the Unity engine (UnityEngine.dll).
// Covers audio and animation as data holders that keep their state (nothing is heard or moved): AudioClip,
// AudioSource, Animation, AnimationClip, AnimationState, AnimationCurve.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal float m_Length = 1f;   // seconds; a placeholder clip is one second long

		internal AudioClip() { }

		internal AudioClip(string name, float length)
		{
			m_name = name;
			m_Length = length;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		internal AudioSource() { }

		AudioClip m_Clip;
		bool m_Loop;
		bool m_PlayOnAwake = true;
		float m_Volume = 1f;
		float m_Pitch = 1f;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float playStart;   // unscaled time

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp(value, 0f, 1f); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }

		// playing until its clip's length has passed (in real time, at its pitch), or until Stop when looping
		public bool isPlaying
		{
			get
			{
				if (!playing || (object)m_Clip == null) return false;
				if (m_Loop) return true;
				float elapsed = (Time.s_unscaledTime - playStart) * System.Math.Abs(m_Pitch);
				return elapsed < m_Clip.m_Length;
			}
		}

		public void Play()
		{
			playing = (object)m_Clip != null;
			playStart = Time.s_unscaledTime;
		}

		public void Stop() { playing = false; }

		internal override void EngineAwake()
		{
			if (m_PlayOnAwake && m_enabled) Play();
		}
	}

	public sealed class AnimationClip : Object
	{
		internal float m_Length;

		internal AnimationClip() { }

		internal AnimationClip(string name, float length)
		{
			m_name = name;
			m_Length = length;
		}

		public float length { get { return m_Length; } }
	}

	public sealed class AnimationState
	{
		float m_NormalizedTime;
		float m_Speed = 1f;

		internal AnimationState() { }

		public float normalizedTime { get { return m_NormalizedTime; } set { m_NormalizedTime = value; } }
		public float speed { get { return m_Speed; } set { m_Speed = value; } }
	}

	public sealed class Animation : Behaviour
	{
		internal Animation() { }

		AnimationClip m_Clip;
		// the clips it can play, by name (the player adds them)
		internal List<AnimationClip> clips = new List<AnimationClip>();
		[System.NonSerialized] Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float playEnd;   // game time

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

		// the state of that name (made on first use)
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(name, out state))
				{
					state = new AnimationState();
					states[name] = state;
				}
				return state;
			}
		}

		AnimationClip FindClip(string name)
		{
			foreach (AnimationClip c in clips)
			{
				if (c && c.name == name) return c;
			}
			return m_Clip && m_Clip.name == name ? m_Clip : null;
		}

		public bool isPlaying { get { return playing && !Time.Reached(playEnd); } }

		public bool Play()
		{
			if (!m_Clip) return false;
			return Play(m_Clip.name);
		}

		public bool Play(string animation)
		{
			AnimationClip c = FindClip(animation);
			if (!c)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			AnimationState state = this[animation];
			float speed = System.Math.Abs(state.speed);
			playing = true;
			playEnd = Time.s_time + (speed > 0f ? c.m_Length / speed : c.m_Length);
			return true;
		}

		public void Stop() { playing = false; }
	}

	public sealed class AnimationCurve
	{
		// keys in time order
		internal List<KeyValuePair<float, float>> keys = new List<KeyValuePair<float, float>>();

		internal AnimationCurve() { }

		internal void AddKey(float time, float value)
		{
			int i = 0;
			while (i < keys.Count && keys[i].Key <= time) i++;
			keys.Insert(i, new KeyValuePair<float, float>(time, value));
		}

		// linear between the keys, held at the ends
		public float Evaluate(float time)
		{
			if (keys.Count == 0) return 0f;
			if (time <= keys[0].Key) return keys[0].Value;
			for (int i = 1; i < keys.Count; i++)
			{
				if (time <= keys[i].Key)
				{
					KeyValuePair<float, float> a = keys[i - 1], b = keys[i];
					float span = b.Key - a.Key;
					return span <= 0f ? b.Value : a.Value + (b.Value - a.Value) * (time - a.Key) / span;
				}
			}
			return keys[keys.Count - 1].Value;
		}
	}
}
