/*
 * On the first car-layer entry, raises the elevator transform each physics step until it is
 * heightDelta above its start. It never lowers.
 */
using UnityEngine;
using System.Collections;

public class Elevator : MonoBehaviour
{
	public Transform elevator;
	public float speed;
	public float heightDelta;

	private bool raised;
	private float startHeight;

	void Start()
	{
		startHeight = elevator.position.y;
	}

	void OnTriggerEnter(Collider aCollider)
	{
		if(!raised
			&& aCollider.gameObject.layer == Layers.carLayer)
		{
			StartCoroutine(Raise());
		}
	}

	IEnumerator Raise()
	{
		raised = true;

		while(elevator.position.y < startHeight + heightDelta)
		{
			Vector3 newPos = elevator.position;
			// Each step adds 0.02 × speed, so speed 5 rises 0.1 per step and can overshoot by up
			// to one step.
			newPos.y += 0.02f * speed;
			elevator.position = newPos;
			yield return new WaitForFixedUpdate();
		}
	}
}
