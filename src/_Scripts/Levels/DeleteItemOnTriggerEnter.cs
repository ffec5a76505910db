/*
 * Destroys the assigned object the first time anything on the car layer enters this trigger; later
 * entries do nothing.
 */
using UnityEngine;

public class DeleteItemOnTriggerEnter : MonoBehaviour
{
	public GameObject itemToDelete;
	private bool triggered;

	void OnTriggerEnter(Collider aCollider)
	{
		if(aCollider.gameObject.layer == Layers.carLayer
			&& !triggered)
		{
			Destroy(itemToDelete);
			triggered = true;
		}
	}
}
