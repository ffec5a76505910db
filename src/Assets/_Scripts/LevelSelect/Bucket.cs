/*
 * Plain data for one level group: its levels, unlock points and display flags.
 */
using System.Collections.Generic;

public class Bucket
{
	public string name;
	public List<LevelObject> levelObjects;
	public int pointsToUnlock;
	public bool locked = true;
	public bool drawInLevelList = true;
}
