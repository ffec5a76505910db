/*
 * Chases the target's local x with a damped acceleration. Each frame the velocity gains
 * acceleration toward the target, loses damping times itself, and then moves the position. Once
 * the clamped distance is below stopDistanceThreshold and the speed below stopVelocityThreshold,
 * it snaps onto the target and stops.
 */
using UnityEngine;

public class PortalTabSelectionIndicator : MonoBehaviour {
	
	private Transform target;
	public float acceleration;
	private float velocity;
	public float damping;
	public float minDistanceMagnitude;
	public float maxDistanceMagnitude;
	public float stopVelocityThreshold;
	public float stopDistanceThreshold;
	
	private Transform t;
	
	public Transform Target {
		get { return target; }
		set { target = value; }
	}
	
	void Awake() {
		t = transform;
	}
	
	void Update() {
		if(target == null) {
			return;
		}
		
		Vector3 pos = t.localPosition;
		
		float targetPosX = target.localPosition.x;
		float sign = Mathf.Sign(targetPosX - pos.x);
		float distance = Mathf.Abs(targetPosX - pos.x);
		distance = Mathf.Clamp(distance, minDistanceMagnitude, maxDistanceMagnitude);
		if(distance < stopDistanceThreshold && Mathf.Abs(velocity) < stopVelocityThreshold) {
			velocity = 0f;
			pos.x = targetPosX;
		} else {
			velocity += acceleration * sign * Time.deltaTime;
			velocity -= velocity * damping * Time.deltaTime;
			pos.x += velocity * Time.deltaTime;
		}
		
		t.localPosition = pos;
	}
}
