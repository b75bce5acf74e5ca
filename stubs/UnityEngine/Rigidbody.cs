// Stand-in for UnityEngine.Rigidbody: keeps its state; forces wait in `force` for the physics step.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		internal Vector3 force;
		internal bool sleeping;

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			sleeping = false;
			if (mode == ForceMode.VelocityChange)
			{
				velocity += force;
			}
			else
			{
				this.force += force;
			}
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			// The position is dropped here, so no torque results, unlike Unity.
			AddForce(force, mode);
		}

		public void Sleep()
		{
			sleeping = true;
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		public void WakeUp()
		{
			sleeping = false;
		}
	}
}
