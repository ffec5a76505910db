// Part of the stand-in of the Unity engine (UnityEngine.dll).
// Covers physics without a simulation: Physics.Raycast against the world boxes of colliders, RaycastHit, Collider,
// BoxCollider, MeshCollider, Collision and ContactPoint (data the player or a test sends with OnCollisionEnter),
// Rigidbody, Joint, HingeJoint, ConfigurableJoint, JointDrive, JointDriveMode, ConstantForce (data holders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Physics
	{
		const int IgnoreRaycastLayer = 2;

		Physics() { }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Cast(ray.origin, ray.direction, float.PositiveInfinity, ~(1 << IgnoreRaycastLayer), out hitInfo);
		}

		public static bool Raycast(Ray ray, float distance, int layerMask)
		{
			RaycastHit hit;
			return Cast(ray.origin, ray.direction, distance, layerMask, out hit);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(origin, direction, distance, layerMask, out hitInfo);
		}

		// the nearest box of a live, enabled collider on an active object of a layer in the mask
		static bool Cast(Vector3 origin, Vector3 direction, float distance, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float m = direction.magnitude;
			if (m < 1e-12f) return false;
			direction = direction * (1f / m);
			bool found = false;
			float best = distance;
			foreach (Component c in Engine.components.ToArray())
			{
				Collider col = c as Collider;
				if ((object)col == null || col.destroyed || !col.m_enabled) continue;
				GameObject go = col.m_gameObject;
				if (!go.InScene || !go.m_active || (layerMask & (1 << go.layer)) == 0) continue;
				float t;
				Vector3 normal;
				// The test is against the collider's axis-aligned world box, so a turned box or a
				// mesh counts as hit anywhere inside that box. Unity tests the collider's own
				// shape: the turned box, or the mesh's triangles.
				if (HitBox(col.bounds, origin, direction, out t, out normal) && t <= best)
				{
					best = t;
					found = true;
					hitInfo.m_Point = origin + direction * t;
					hitInfo.m_Normal = normal;
					hitInfo.m_Distance = t;
					hitInfo.m_Collider = col;
				}
			}
			return found;
		}

		static bool HitBox(Bounds b, Vector3 origin, Vector3 dir, out float hit, out Vector3 normal)
		{
			Vector3 min = b.min, max = b.max;
			float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
			int axis = -1;
			hit = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dir[i]) < 1e-12f)
				{
					if (origin[i] < min[i] || origin[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - origin[i]) / dir[i];
				float t2 = (max[i] - origin[i]) / dir[i];
				if (t1 > t2)
				{
					float s = t1;
					t1 = t2;
					t2 = s;
				}
				if (t1 > tNear)
				{
					tNear = t1;
					axis = i;
				}
				if (t2 < tFar) tFar = t2;
				if (tNear > tFar || tFar < 0f) return false;
			}
			// Here a ray that starts inside the box hits it at distance 0, with a normal pointing
			// back along the ray. Unity does not detect a collider when the ray starts inside it.
			if (tNear < 0f || axis < 0)
			{
				// the ray starts inside the box
				hit = 0f;
				normal = dir * -1f;
				return true;
			}
			hit = tNear;
			normal[axis] = dir[axis] > 0f ? -1f : 1f;
			return true;
		}
	}

	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public Collider collider { get { return m_Collider; } }
		/// <summary>
		/// In this stub this is always the collider's transform. Unity gives the transform of the
		/// attached Rigidbody when there is one.
		/// </summary>
		public Transform transform { get { return (object)m_Collider == null ? null : m_Collider.transform; } }
	}

	public class Collider : Component
	{
		internal Collider() { }

		internal bool m_enabled = true;
		bool m_isTrigger;

		public bool isTrigger { get { return m_isTrigger; } set { m_isTrigger = value; } }

		// the world box of its shape, turned and scaled with the transform
		public Bounds bounds { get { return Geometry.WorldBox(transform, LocalBox()); } }

		// a unit box at the transform, when the collider has no shape of its own here
		internal virtual Bounds LocalBox() { return new Bounds(Vector3.zero, Vector3.one); }

		// takes the shape of the mesh of the object it is added to
		internal virtual void Fit(Mesh mesh) { }
	}

	public class BoxCollider : Collider
	{
		internal BoxCollider() { }

		Vector3 m_Size = Vector3.one;
		internal Vector3 m_Center = Vector3.zero;

		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override Bounds LocalBox() { return new Bounds(m_Center, m_Size); }

		internal override void Fit(Mesh mesh)
		{
			m_Center = mesh.m_Bounds.center;
			m_Size = mesh.m_Bounds.size;
		}
	}

	public class MeshCollider : Collider
	{
		internal MeshCollider() { }

		Mesh m_SharedMesh;

		public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }

		/// <summary>
		/// With no mesh, this stub uses a unit box that rays can hit. In Unity a MeshCollider
		/// without a mesh collides with nothing.
		/// </summary>
		internal override Bounds LocalBox() { return m_SharedMesh ? m_SharedMesh.m_Bounds : base.LocalBox(); }

		internal override void Fit(Mesh mesh) { m_SharedMesh = mesh; }
	}

	public struct ContactPoint
	{
		internal Vector3 m_Point;

		internal ContactPoint(Vector3 point) { m_Point = point; }

		public Vector3 point { get { return m_Point; } }
	}

	public class Collision
	{
		internal ContactPoint[] m_Contacts = new ContactPoint[0];
		internal Rigidbody m_Rigidbody;
		internal Collider m_Collider;
		internal Vector3 m_RelativeVelocity;

		internal Collision() { }

		public ContactPoint[] contacts { get { return m_Contacts; } }
		public Rigidbody rigidbody { get { return m_Rigidbody; } }
		public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }

		public GameObject gameObject
		{
			get
			{
				if ((object)m_Collider != null) return m_Collider.gameObject;
				return (object)m_Rigidbody != null ? m_Rigidbody.gameObject : null;
			}
		}
	}

	public class Rigidbody : Component
	{
		internal Rigidbody() { }

		Vector3 m_Velocity;
		Vector3 m_AngularVelocity;
		Vector3 m_CenterOfMass;
		float m_Drag;
		bool m_IsKinematic;
		// what was asked of it since the current physics step began (the forces that step would apply), for a test to read
		[NonSerialized] internal List<string> calls = new List<string>();
		[NonSerialized] int callsStep = -1;

		void Record(string call)
		{
			if (callsStep != Engine.fixedStep)
			{
				calls.Clear();
				callsStep = Engine.fixedStep;
			}
			calls.Add(call);
		}

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
		public Vector3 centerOfMass { get { return m_CenterOfMass; } set { m_CenterOfMass = value; } }
		public float drag { get { return m_Drag; } set { m_Drag = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>
		/// The force methods here only record the call and change neither velocity nor
		/// angularVelocity. Unity's simulation applies them in the physics step.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			Record("AddForceAtPosition " + force + " " + position);
		}

		public void AddTorque(float x, float y, float z) { Record("AddTorque " + new Vector3(x, y, z)); }

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Record("AddExplosionForce " + explosionForce + " " + explosionPosition + " " + explosionRadius + " " + upwardsModifier);
		}

		/// <summary>
		/// This stub moves the transform at once. Unity moves the body during the next physics
		/// step.
		/// </summary>
		public void MovePosition(Vector3 position)
		{
			Record("MovePosition " + position);
			this.position = position;
		}

		public void WakeUp() { Record("WakeUp"); }
	}

	public class Joint : Component
	{
		internal Joint() { }

		Rigidbody m_ConnectedBody;
		Vector3 m_Anchor;
		Vector3 m_Axis = Vector3.right;

		public Rigidbody connectedBody { get { return m_ConnectedBody; } set { m_ConnectedBody = value; } }
		public Vector3 anchor { get { return m_Anchor; } set { m_Anchor = value; } }
		public Vector3 axis { get { return m_Axis; } set { m_Axis = value; } }
	}

	public class HingeJoint : Joint
	{
		internal HingeJoint() { }
	}

	public class ConfigurableJoint : Joint
	{
		internal ConfigurableJoint() { }

		JointDrive m_AngularXDrive;

		public JointDrive angularXDrive { get { return m_AngularXDrive; } set { m_AngularXDrive = value; } }
	}

	public enum JointDriveMode
	{
		None = 0,
		Position = 1,
	}

	public struct JointDrive
	{
		public JointDriveMode mode;
		public float positionSpring;
		public float positionDamper;
	}

	public class ConstantForce : Behaviour
	{
		internal ConstantForce() { }

		Vector3 m_Force;

		/// <summary>
		/// The force is only stored here and is never applied. Unity adds it to the Rigidbody each
		/// physics step.
		/// </summary>
		public Vector3 force { get { return m_Force; } set { m_Force = value; } }
	}
}
