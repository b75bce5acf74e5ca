// Stand-in for UnityEngine.Animation: named states over clips; playing only switches states (time advances with a later issue).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		private List<AnimationState> _states = new List<AnimationState>();

		internal List<AnimationState> states
		{
			get
			{
				if (clip != null && !_states.Exists(state => state.name == clip.name))
				{
					_states.Add(new AnimationState(clip, clip.name));
				}
				return _states;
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
				_states.Remove(old);
			}
			_states.Add(new AnimationState(clip, newName));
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
			foreach (AnimationState state in _states)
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
