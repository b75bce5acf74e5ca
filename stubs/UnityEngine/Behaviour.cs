// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (value != enabledFlag)
				{
					enabledFlag = value;
					EnabledChanged();
				}
			}
		}

		internal virtual void EnabledChanged()
		{
		}
	}
}
