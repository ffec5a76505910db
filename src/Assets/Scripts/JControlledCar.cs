/*
 * Drives the truck by physics. On each fixed step it raycasts down from each wheel to find the
 * ones touching ground or obstacles, adds up the acceleration input, and pushes only at the
 * grounded wheels. It then applies tilt torque whether or not any wheel touches. noContact reports
 * a step in which no wheel touched.
 */
using UnityEngine;

public class JControlledCar : MonoBehaviour {

	public Transform[] wheels;
	public float wheelRadius = 0.5f;
	public float motorForce = 30f;	// per unit of acceleration input, shared by the wheels on the ground
	public float tiltTorque = 0.1f;	// per degree of tilt input

	[HideInInspector]
	public bool noContact;

	private float accelerationFactor = 1f;
	private bool[] onGround;

	void Awake()
	{
		// Holds one ground flag per wheel; its size is set once here.
		onGround = new bool[wheels.Length];
	}

	public void ChangeCarAccelerationByFactor(float factor, bool on)
	{
		// The factor replaces any earlier factor instead of stacking with it, and switching it off
		// puts back 1.
		accelerationFactor = on ? factor : 1f;
	}

	void FixedUpdate()
	{
		int groundMask = (1 << Layers.groundLayer) | (1 << Layers.obstacleLayer);
		Vector3 down = transform.TransformDirection(Vector3.down);

		int wheelsOnGround = 0;
		for (int i = 0; i < wheels.Length; i++) {
			RaycastHit hit;
			// The ray reaches 0.1 past the wheel's radius, so a wheel just above the surface still
			// counts as grounded.
			onGround[i] = Physics.Raycast(wheels[i].position, down, out hit, wheelRadius + 0.1f, groundMask);
			if (onGround[i]) {
				wheelsOnGround++;
			}
		}
		noContact = wheelsOnGround == 0;

		float acceleration = GameInput.CarAcceleration;
		if (GameInput.singleton != null && GameInput.singleton.inputEnabled && GameController.singleton.gameEventsEnabled) {
			acceleration += GameInput.singleton.BMAcceleration;
			// the desktop game's keys
			if (Input.GetKey(KeyCode.RightArrow)) {
				acceleration += 1f;
			}
			if (Input.GetKey(KeyCode.LeftArrow)) {
				acceleration -= 1f;
			}
		}

		// The noContact check also keeps the division below from ever dividing by zero wheels.
		if (!noContact && acceleration != 0f) {
			// The push is split among the grounded wheels, so the total stays the same: with input
			// 1, motorForce 30 and two wheels down, each wheel gets 15.
			Vector3 force = transform.forward * (acceleration * motorForce * accelerationFactor / wheelsOnGround);
			for (int i = 0; i < wheels.Length; i++) {
				if (onGround[i]) {
					rigidbody.AddForceAtPosition(force, wheels[i].position);
				}
			}
		}

		float tilt = GameInput.CarTilt;
		if (tilt != 0f) {
			// AddTorque works in world space, so the tilt turns the truck about the world x axis.
			rigidbody.AddTorque(tilt * tiltTorque, 0f, 0f);
		}
	}
}
