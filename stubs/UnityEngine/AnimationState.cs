// Stand-in for UnityEngine.AnimationState: one clip's playback state inside an Animation.
namespace UnityEngine
{
	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time;
		public float speed = 1f;
		public float weight;
		public bool enabled;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
		}

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 1f; }
			set { time = value * length; }
		}

		/// <summary>
		/// Empty in this stub, while Unity limits the state to animating that transform and its
		/// children.
		/// </summary>
		public void AddMixingTransform(Transform mix)
		{
		}

		public static implicit operator bool(AnimationState state)
		{
			return state != null;
		}
	}
}
