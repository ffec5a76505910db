/*
 * Moves the rigidbody up and down between its start height and distanceDownToMove below it. Each
 * physics step it moves 0.01 × speed through MovePosition.
 */
using UnityEngine;

public class Piston : MonoBehaviour {

	float topHeight;
	float bottomHeight;
	
	public float distanceDownToMove = 5f;
	public float speed = 10f;
	
	private bool downDir = true;

	// Use this for initialization
	void Start () {
		topHeight = rigidbody.position.y;
		bottomHeight = topHeight - distanceDownToMove;
	}
	
	void FixedUpdate () {
		if(downDir) {
			MoveDown(true);
		} else {
			MoveDown(false);
		}
	}
	
	void MoveDown(bool down) {
		int dir = down ? -1 : 1;
		Vector3 pos = rigidbody.position;
		rigidbody.MovePosition(new Vector3(pos.x, pos.y + speed * dir * 0.01f, pos.z));
		
		// The direction flips only after the position passes a bound, so the piston can go
		// slightly beyond each end.
		if(rigidbody.position.y < bottomHeight && downDir || rigidbody.position.y > topHeight && !downDir)
		{
			downDir = !downDir;
		}
	}
}
