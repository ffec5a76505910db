/*
 * Spins the object about one axis, giving x priority over y and y over z when several are set.
 * doRigidbody chooses the path: the transform in Update at speed degrees per second, or the
 * rigidbody's rotation in FixedUpdate.
 */
using UnityEngine;

public class RotateMe : MonoBehaviour
{
		public bool doRigidbody;
		public bool x;
		public bool y;
		public bool z;
		public float speed;

		void Update()
		{
			if( doRigidbody ) return;

			Vector3 rotation = Vector3.zero;
			if(x) {
				rotation = new Vector3(speed * Time.deltaTime, 0, 0);
			} else if (y) {
				rotation = new Vector3(0, speed * Time.deltaTime, 0);
			} else if (z) {
				rotation = new Vector3(0, 0, speed * Time.deltaTime);
			}
			transform.Rotate(rotation);
		}
		
		void FixedUpdate()
		{
			if( !doRigidbody ) return;

			Vector3 rotation = Vector3.zero;
			if(x) {
				rotation = new Vector3(speed * Time.deltaTime, 0, 0);
			} else if (y) {
				rotation = new Vector3(0, speed * Time.deltaTime, 0);
			} else if (z) {
				rotation = new Vector3(0, 0, speed * Time.deltaTime);
			}
			// Slerps toward the rotation one step ahead by the fraction deltaTime × |speed|. Slerp
			// clamps that fraction to 1, so a 0.02 step with speed 90 (1.8) applies the full step.
			rigidbody.rotation = Quaternion.Slerp(rigidbody.rotation, rigidbody.rotation * Quaternion.Euler( rotation ), Time.deltaTime * Mathf.Abs(speed));
		}
		
}
