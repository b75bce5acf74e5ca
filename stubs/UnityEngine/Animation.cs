// Stand-in for UnityEngine.Animation: named states over its clips (the default clip and the `animations` list); the frame loop advances playing states.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public AnimationClip[] animations = new AnimationClip[0];
		private List<AnimationState> _states;

		internal List<AnimationState> states
		{
			get
			{
				if (_states == null)
				{
					_states = new List<AnimationState>();
					foreach (AnimationClip c in animations)
					{
						_states.Add(new AnimationState(c, c.name));
					}
				}
				if (clip != null && !_states.Exists(state => state.name == clip.name))
				{
					_states.Add(new AnimationState(clip, clip.name));
				}
				return _states;
			}
		}

		// Called by the frame loop after Update: each playing state's time moves on by the scaled frame time and its speed.
		internal static void Advance(float deltaTime)
		{
			foreach (GameObject g in GameObject.scene.ToArray())
			{
				Animation a = g.activeInHierarchy ? g.GetComponent<Animation>() : null;
				if (a != null && a.enabled)
				{
					foreach (AnimationState state in a.states)
					{
						if (state.enabled)
						{
							// Time keeps growing past the clip's length and the state stays
							// enabled whatever its wrapMode, unlike Unity, which stops a Once clip
							// when it reaches its end.
							state.time += deltaTime * state.speed;
						}
					}
				}
			}
		}

		public AnimationState this[string name]
		{
			get { return states.Find(state => state.name == name); }
		}

		public IEnumerator GetEnumerator()
		{
			return states.ToArray().GetEnumerator();
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState old = this[newName];
			if (old != null)
			{
				states.Remove(old);
			}
			states.Add(new AnimationState(clip, newName));
		}

		public bool Play()
		{
			return clip != null && Play(clip.name, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, AnimationPlayMode mode)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		private bool Play(string animation, PlayMode mode)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				return false;
			}
			foreach (AnimationState state in states)
			{
				if (state != target && (mode == PlayMode.StopAll || state.layer == target.layer))
				{
					state.enabled = false;
					state.weight = 0f;
					state.time = 0f;
				}
			}
			target.enabled = true;
			target.weight = 1f;
			return true;
		}

		public void CrossFade(string animation, float fadeLength)
		{
			CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			// fadeLength is ignored and the target goes to full weight at once, while Unity blends
			// the weights over fadeLength seconds.
			Play(animation, mode);
		}

		public void Stop()
		{
			foreach (AnimationState state in states)
			{
				state.enabled = false;
				state.weight = 0f;
				state.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in states)
			{
				state.time = 0f;
			}
		}
	}
}
