// Stand-in for UnityEngine.CharacterJoint (a ragdoll joint; only its limits are kept).
namespace UnityEngine
{
	public class CharacterJoint : Component
	{
		public SoftJointLimit lowTwistLimit;
		public SoftJointLimit highTwistLimit;
		public SoftJointLimit swing1Limit;
		public SoftJointLimit swing2Limit;
	}
}
