/*
 * A loader that also carries a public LevelObject, null by default.
 */
using UnityEngine;

public class HTMLLoaderWithLevelObject : HTMLLoader {
	public LevelObject levelObj = null;
}
