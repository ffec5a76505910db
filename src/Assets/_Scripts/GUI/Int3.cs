/*
 * An integer triple that serves as per-axis multipliers for a Vector3; for example, (1, 1, 0)
 * zeroes z.
 */
using UnityEngine;

[System.Serializable]
public struct Int3
{
	public int x;
	public int y;
	public int z;
	
	public Int3(int x, int y, int z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}
	
	public static Vector3 ScaleVector3(Vector3 v, Int3 scale)
	{
		return new Vector3(v.x * scale.x, v.y * scale.y, v.z * scale.z);
	}
}
