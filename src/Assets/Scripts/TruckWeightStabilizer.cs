/*
 * Each physics step pushes the body down, at pos from its origin, with a force proportional to the
 * immigrants in the cargo; 4 immigrants at multiplier 10 give -40 on y. With doMultiplier set and
 * noContact false, the fixed rocketForce replaces it.
 */
using UnityEngine;

public class TruckWeightStabilizer : MonoBehaviour {

	public Vector3 pos;
	
	public float forceMultiplier;
	
	public Vector3 force;
	
	public bool doMultiplier;
	
	public CargoTrigger trig;
	public JControlledCar jcc;

	public float rocketForce = -500.0f;
 
	void FixedUpdate() {
		force = new Vector3(0, (trig.InCargoImmigrantCount * forceMultiplier) * -1.0f, 0);
		if(doMultiplier) {
			if(!jcc.noContact) {
				force.y = rocketForce;
			}
		}
        rigidbody.AddForceAtPosition(force, transform.position + pos);
	}
	
}
