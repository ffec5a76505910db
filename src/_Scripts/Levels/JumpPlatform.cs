/*
 * One-shot lift: the first car-layer trigger entry raises the platform by 0.02 × speed per physics
 * step. It stops once the platform is heightDelta above its start height and never comes back
 * down.
 */
using UnityEngine;
using System.Collections;

public class JumpPlatform : MonoBehaviour
{
	public Transform platform;
	public float speed;
	public float heightDelta;

	private bool raised;
	private float startHeight;

	void Start()
	{
		startHeight = platform.position.y;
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

		while(platform.position.y < startHeight + heightDelta)
		{
			Vector3 newPos = platform.position;
			newPos.y += 0.02f * speed;
			platform.position = newPos;
			yield return new WaitForFixedUpdate();
		}
	}
}
