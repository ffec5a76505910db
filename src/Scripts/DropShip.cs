/*
 * Flies a drop ship toward negative z and, once it passes z = 0, drops one randomly chosen cargo
 * under a parachute, moving at roughly the car's forward speed. The cargo's rigidbody keeps a low
 * drag until this object enters a collider named cargoTrigger, when the parachute is destroyed and
 * the earlier drag restored.
 */
using UnityEngine;
using System.Collections;

public class DropShip : MonoBehaviour {
	
	public bool dropped;
	public GameObject[] cargos;
	public Vector2 velocityZRandomness;
	public GameObject parachutePrefab;
	
	private Rigidbody carRigidbody;
	private GameObject parachute;
	private Rigidbody rb;
	private float oldRigidbodyDrag;
	
	void Start()
	{
		if (Utilities.IsLevelEditor)
		{
			Destroy(gameObject);
		}
		else{
			StartCoroutine(FlyAcross());
			carRigidbody = GameObject.Find("/Car").GetComponent<Rigidbody>();
		}
	}
	
	IEnumerator FlyAcross()
	{
		while(true)
		{
			// Moves 3 units per second until z reaches -15, then holds there while the loop keeps
			// running.
			if (transform.position.z > -15)
			{
				Vector3 newPos = transform.position;
				newPos.z -= Time.deltaTime * 3;
				transform.position = newPos;
			}
			
			
			// The dropped flag limits this to a single drop, so rb and parachute always refer to
			// that one cargo.
			if (transform.position.z < 0 && !dropped){
				dropped = true;
				DropCargo(cargos[Random.Range(0, cargos.Length)]);
			}

			yield return null;
		}
	}
	
	void DropCargo(GameObject cargo)
	{
		Vector3 cargoPos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1, Camera.main.transform.position.x));
		cargoPos.x -= 3f;
		
		GameObject cargoInstance = Instantiate(cargo, cargoPos, Quaternion.identity) as GameObject;
		// With a car z velocity of 10 and velocityZRandomness of (-2, 2), the cargo starts between
		// 8 and 12.
		float zVelocity = carRigidbody.velocity.z + Random.Range(velocityZRandomness.x, velocityZRandomness.y);
		rb = cargoInstance.GetComponentInChildren<Rigidbody>();
		rb.velocity = new Vector3(0,0, zVelocity);
		
		SetRbDrag(0.3f);
		parachute = Instantiate(parachutePrefab, cargoPos, Quaternion.Euler(270, 270, 0)) as GameObject;
		parachute.transform.parent = rb.transform;
		
		if (cargoInstance.GetComponent<Immigrant>() != null)
		{
			cargoInstance.transform.parent = GameObject.Find("allImmigrants").transform;
			// The integer overload of Random.Range gives a torque from -5 to 4.
			rb.AddTorque(Random.Range(-5, 5), 0, 0);
		}
		
		if (cargoInstance.GetComponent<TNT>() != null)
		{
			cargoInstance.GetComponent<TNT>().explosionForce *= 2;
		}
	}
	
	void OnTriggerEnter(Collider col)
	{
		print (col.gameObject.name);
		if (col.gameObject.name == "cargoTrigger")
		{
			Destroy(parachute);
			ResetRbDrag();
		}
	}
	
	void SetRbDrag(float drag)
	{
		oldRigidbodyDrag = rb.drag;
		rb.drag = drag;
	}
	
	void ResetRbDrag()
	{
		rb.drag = oldRigidbodyDrag;	
	}
}
