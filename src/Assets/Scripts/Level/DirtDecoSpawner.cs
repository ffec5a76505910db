/*
 * Scatters randomly textured dirt pieces just under the ground along the loaded level, and removes
 * them again. PlaceItems steps along the track, raycasts down onto the ground layer, and parents
 * each piece to the level root under a dirtItem name that ClearItems later matches. Both methods
 * do nothing when no level is loaded.
 */
using UnityEngine;
using System;

public class DirtDecoSpawner : MonoBehaviour 
{
  public GameObject dirtItem;
  public Texture2D[] dirtTexs;
  public Vector2 undergroundDist = new Vector2(2f, 6f);
  public float scalefactor = 1.2f;
  public float bufferSpace = 5f;
  /// <summary>
  /// Inverse odds per step: Random.Range(0, chance) yields 0 to chance-1, so the match on 1 happens
  /// once in chance tries (10 gives 10%). A value of 1 or less never places anything.
  /// </summary>
  public int chance = 10;
  public bool TESTMODE;

  public void PlaceItems()
  {
    if(GameController.level == null)
    {
      return;
    }
    
    bool forestLevel = CheckForestLevel();
    
    Transform levelTransform = GameController.level.transform;
    if(TESTMODE)
    {
      chance = 2;
    }
    float levelLength = GameController.level.LevelLength;
    for(int i=5; i<levelLength; i++)
    {
      if(UnityEngine.Random.Range(0, chance)==1)
      {
        RaycastHit hit;
        // Samples from high above the track at z = 12 + i*bufferSpace; with the defaults, i = 5
        // gives z = 37.
        Vector3 down = new Vector3(-3f, 1000f, 12f + (i*bufferSpace));
        if(Physics.Raycast(down, Vector3.down, out hit, float.MaxValue, 1 << Layers.groundLayer ))
        {
          // Keeps near-flat ground only: a normal y above 0.85 means a slope under about 32
          // degrees.
          if(hit.normal.y > 0.85f)
          {
            Vector3 pos = hit.point;
            pos.x = 0.2f;
            pos.y -= UnityEngine.Random.Range(undergroundDist.x, undergroundDist.y);
            GameObject dirtItemInst = null;
            dirtItemInst = Instantiate(dirtItem, pos, Quaternion.Euler(new Vector3(270f,270f,0f))) as GameObject;
            
            dirtItemInst.transform.parent = levelTransform;
            dirtItemInst.name = "dirtItem"+i;
            int dirtTexChoice = UnityEngine.Random.Range(0, dirtTexs.Length);
            dirtItemInst.renderer.material.mainTexture = dirtTexs[dirtTexChoice];
            if(forestLevel)
            {
              if(dirtTexChoice == 3)
              {
                dirtItemInst.renderer.material.color = new Color(0.26666668f, 0.2627451f, 1f, 0.6666667f);
              }
              else
              {
                dirtItemInst.renderer.material.color = new Color(0.49411765f, 0.42745098f, 0.9843137f);
              }
            }
            // With scalefactor 1.2, textures 0 and 1 end up at 0.72 to 0.96 of the prefab scale
            // and the rest at 1.14 to 1.68.
            if(dirtTexChoice <= 1)	
            {
              dirtItemInst.transform.localScale *= (UnityEngine.Random.Range(0.6f, 0.8f)) * scalefactor;
            }
            else
            {
              dirtItemInst.transform.localScale *= (UnityEngine.Random.Range(0.95f, 1.4f)) * scalefactor;
            }
          }
        }
      }
    }
  }

  public void ClearItems()
  {
    if(GameController.level == null)
    {
      return;
    }
    
    Transform levelTransform = GameController.level.transform;
    foreach(Transform child in levelTransform)
    {
      // Destroy is deferred to the end of the frame, so the children stay enumerable during this
      // loop.
      if(child.name.StartsWith("dirtItem"))
      {
        Destroy(child.gameObject);
      }
    }
  }
  
  public bool CheckForestLevel()
  {
    LevelObject.LevelTypes lType = GameController.levelObj.LevelType;
    if(lType== LevelObject.LevelTypes.forest)
    {
      return true;
    }
    return false;
  }
  
}
