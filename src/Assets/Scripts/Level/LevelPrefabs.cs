/*
 * Maps prefab names to prefabs for level building. The static map is built lazily on first access
 * of Prefabs, from the LevelPrefabs prefab in Resources.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelPrefabs : MonoBehaviour 
{
  public GameObject[] prefabs;
  private static Dictionary<string, GameObject> prefabsDictionary;
  
  public static Dictionary<string,GameObject> Prefabs
  {
    get
    {
      if(prefabsDictionary == null)
      {
        GameObject levelPrefabsGO = Resources.Load("LevelPrefabs", typeof(GameObject)) as GameObject;
        levelPrefabsGO.GetComponent<LevelPrefabs>().CreatePrefabsDictionary();
      }
      return prefabsDictionary;
    }
  }
  
  public void CreatePrefabsDictionary()
  {
    prefabsDictionary = new Dictionary<string, GameObject>(prefabs.Length);
    for(int i=0; i<prefabs.Length; i++)
    {
      // Keys are the prefabs' names; a duplicate name makes Add throw.
      prefabsDictionary.Add(prefabs[i].name, prefabs[i]);
    }
  }
}
