/*
 * Holds the live scene objects of one level under a single root GameObject and keeps them in step
 * with a LevelObject's serializable lists. The constructor instantiates every tile, decoration,
 * obstacle, baby marker and special from the LevelObject by prefab name. Each Add and Remove
 * method edits its in-memory list and, when given a LevelObject, rebuilds that category's data
 * from the current scene objects. Babies are re-sorted by z after each add or remove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Level
{
  /// <summary>
  /// Key looked up in LevelPrefabs for every baby marker, so a prefab with exactly this name must
  /// be registered there.
  /// </summary>
  public const string babyMarkerPrefabName = "babyMarker";
  public GameObject gameObject;
  public Transform transform;

  /// <summary>
  /// These lists hold scene instances, not data. The Add methods ignore duplicates, and the Refresh
  /// methods serialize the lists in their current order.
  /// </summary>
  public List<GameObject> groundTiles = new List<GameObject>(5);
  public List<GameObject> ceilingTiles = new List<GameObject>(5);
  public List<GameObject> decorations = new List<GameObject>(5);
  public List<GameObject> obstacles = new List<GameObject>(5);
  public List<GameObject> specials = new List<GameObject>(5);
  public List<Transform> babies = new List<Transform>(5);

  public Level(LevelObject levelObj)
  {
    // A new GameObject starts at the origin with no rotation and unit scale, so its children's
    // world and local positions match while the root is left alone.
    gameObject = new GameObject("Level");
    transform = gameObject.transform;

    // Tiles
    if(levelObj.GroundTiles != null)
    {
      // A null list means that category is absent from the data and is skipped. Ground tiles are
      // passed ceiling=false and ceiling tiles true.
      foreach(TileInfo tileInfo in levelObj.GroundTiles)
      {
        CreateTile(tileInfo, false);
      }
    }
    if(levelObj.CeilingTiles != null)
    {
      foreach(TileInfo tileInfo in levelObj.CeilingTiles)
      {
        CreateTile(tileInfo, true);
      }
    }

    // Decorations
    if(levelObj.Decorations != null)
    {
      foreach(ObstacleDecoInfo decoInfo in levelObj.Decorations)
      {
        CreateDecoration(decoInfo);
      }		
    }

    // Obstacles
    if(levelObj.Obstacles != null)
    {
      foreach(ObstacleDecoInfo obstacleInfo in levelObj.Obstacles)
      {
        CreateObstacle(obstacleInfo);
      }
    }
    
    // Babies
    if(levelObj.Babies != null)
    {
      foreach(Vector3 pos in levelObj.Babies)
      {
        CreateBaby(pos);
      }
    }
    
    // Specials
    if(levelObj.Specials != null)
    {
      foreach(SpecialInfo specialInfo in levelObj.Specials)
      {
        CreateSpecial(specialInfo);
      }	
    }
  }

  /// <summary>
  /// Sums the z extent of the first Renderer found on or under each ground tile; for example, tiles
  /// 10, 10 and 20 long give 40. Destroyed tiles compare equal to null and are skipped. Bounds are
  /// in world space, so each tile's zScale is included.
  /// </summary>
  public float LevelLength
  {
    get
    {
      float length = 0f;
      foreach(GameObject tile in groundTiles)
      {
        if(tile == null)
        {
          continue;
        }
        length += tile.GetComponentInChildren<Renderer>().bounds.size.z;
      }
      return length;
    }
  }

  public GameObject CreateTile(TileInfo tileInfo, bool ceiling)
  {
    // Tile prefabs are keyed by the type string. The prefab's own rotation is kept; only the
    // position and the z scale come from the data.
    GameObject prefab = LevelPrefabs.Prefabs[tileInfo.type];
    if(prefab == null)
    {
      Debug.Log("Couldn't find prefab for tile type " + tileInfo.type);
      return null;
    }
    GameObject gameObject = GameObject.Instantiate(prefab, tileInfo.pos, prefab.transform.rotation) as GameObject;
    Transform transform = gameObject.transform;
    transform.parent = this.transform; // NOTE: Some things rely on the tiles being parented to the Level instance, so this is very important!
    Vector3 scale = transform.localScale;
    // Only z is overridden, which stretches the tile along the track; x and y keep the prefab's
    // scale.
    scale.z = tileInfo.zScale;
    transform.localScale = scale;
    if(ceiling)
    {
      // Passing null registers the tile without rewriting any LevelObject data.
      AddCeilingTile(gameObject, null);
    }
    else
    {
      AddGroundTile(gameObject, null);
    }
    return gameObject;
  }
  private void CreateDecoration(ObstacleDecoInfo decoInfo)
  {
    GameObject prefab = LevelPrefabs.Prefabs[decoInfo.type];
    if(prefab == null)
    {
      Debug.Log("Couldn't find prefab for decoration type " + decoInfo.type);
      return;
    }
    GameObject gameObject = GameObject.Instantiate(prefab, decoInfo.pos, Quaternion.identity) as GameObject;
    Transform transform = gameObject.transform;
    // Scale and rotation are set before parenting. Unity keeps world values when reparenting, and
    // the root is untransformed, so these values end up unchanged.
    transform.localScale = decoInfo.scale;
    transform.localRotation = Quaternion.Euler(decoInfo.rot);
    transform.parent = this.transform;
    AddDecoration(gameObject, null);
  }

  private void CreateBaby(Vector3 position)
  {
    GameObject prefab = LevelPrefabs.Prefabs[babyMarkerPrefabName];
    if(prefab == null)
    {
      Debug.Log("Couldn't find prefab for baby as " + babyMarkerPrefabName);
      return;
    }
    GameObject gameObject = GameObject.Instantiate(prefab, position, prefab.transform.rotation) as GameObject;
    Transform transform = gameObject.transform;
    transform.parent = this.transform;
    AddBaby(transform, null);
  }

  private void CreateObstacle(ObstacleDecoInfo obstacleInfo)
  {
    GameObject prefab = LevelPrefabs.Prefabs[obstacleInfo.type];
    if(prefab == null)
    {
      Debug.Log("Couldn't find prefab for obstacle type " + obstacleInfo.type);
      return;
    }
    GameObject gameObject = GameObject.Instantiate(prefab, obstacleInfo.pos, Quaternion.identity) as GameObject;
    Transform transform = gameObject.transform;
    transform.localScale = obstacleInfo.scale;
    transform.localRotation = Quaternion.Euler(obstacleInfo.rot);
    gameObject.transform.parent = this.transform;
    AddObstacle(gameObject, null);
  }

  private void CreateSpecial(SpecialInfo specialInfo)
  {
    GameObject prefab = LevelPrefabs.Prefabs[specialInfo.type];
    if(prefab == null)
    {
      Debug.Log("Couldn't find prefab for special type " + specialInfo.type);
      return;
    }
    GameObject gameObject = GameObject.Instantiate(prefab, specialInfo.pos, Quaternion.identity) as GameObject;
    gameObject.transform.parent = this.transform;
    AddSpecial(gameObject, null);
  }

  /// <summary>
  /// Every Add method follows the same steps: create the list if it was set to null, add the object
  /// only if it is absent, then rebuild the category's data when a LevelObject is given.
  /// </summary>
  public void AddGroundTile(GameObject groundTile, LevelObject levelObj)
  {
    if(this.groundTiles == null)
    {
      this.groundTiles = new List<GameObject>(5);
    }
    if(!this.groundTiles.Contains(groundTile))
    {
      this.groundTiles.Add(groundTile);
    }
    if(levelObj != null)
    {
      RefreshLevelObjectGroundTiles(levelObj);
    }
  }

  public void RefreshLevelObjectGroundTiles(LevelObject levelObj)
  {
    // Rebuilds the list from scratch instead of appending, so the data mirrors the list after each
    // call. Names pass through LevelSerializer.CleanName before being stored as the type.
    levelObj.GroundTiles = new List<TileInfo>(groundTiles.Count);
    for(int i=0; i<this.groundTiles.Count; i++)
    {
      GameObject groundTile = groundTiles[i];

      // Ground tiles store localPosition, which is relative to the level root.
      levelObj.GroundTiles.Add(new TileInfo(LevelSerializer.CleanName(groundTile.name), 
                                               groundTile.transform.localPosition, 
                                               groundTile.transform.localScale.z));
    }		
  }
  
  public void AddCeilingTile(GameObject ceilingTile, LevelObject levelObj)
  {
    if(this.ceilingTiles == null)
    {
      this.ceilingTiles = new List<GameObject>(5);
    }
    if(!this.ceilingTiles.Contains(ceilingTile))
    {
      this.ceilingTiles.Add(ceilingTile);
    }
    if(levelObj != null)
    {
      RefreshLevelObjectCeilingTiles(levelObj);
    }
  }
  
  public void RefreshLevelObjectCeilingTiles(LevelObject levelObj)
  {
    levelObj.CeilingTiles = new List<TileInfo>(ceilingTiles.Count);
    for(int i=0; i<this.ceilingTiles.Count; i++)
    {
      GameObject ceilingTile = ceilingTiles[i];
      
      // Ceiling tiles store world position; with the root at the origin, this equals the local
      // position used for ground tiles.
      levelObj.CeilingTiles.Add(new TileInfo(LevelSerializer.CleanName(ceilingTile.name), 
                                            ceilingTile.transform.position, 
                                            ceilingTile.transform.localScale.z));
    }		
  }
  
  public void AddDecoration(GameObject decoration, LevelObject levelObj)
  {
    if(this.decorations == null)
    {
      this.decorations = new List<GameObject>(5);
    }
    if(!this.decorations.Contains(decoration))
    {
      this.decorations.Add(decoration);
    }
    if(levelObj != null)
    {
      RefreshLevelObjectDecorations(levelObj);
    }
  }

  public void RefreshLevelObjectDecorations(LevelObject levelObj)
  {
    levelObj.Decorations = new List<ObstacleDecoInfo>(decorations.Count);
    for(int i=0; i<this.decorations.Count; i++)
    {
      GameObject decoration = decorations[i];
      
      // Rotation is stored as Euler angles, which CreateDecoration turns back into a rotation with
      // Quaternion.Euler. The stored angles may differ from the ones read in, but they describe
      // the same rotation.
      levelObj.Decorations.Add(new ObstacleDecoInfo(LevelSerializer.CleanName(decoration.name), 
                                               decoration.transform.position, 
                                               decoration.transform.localRotation.eulerAngles,
                                               decoration.transform.localScale)); 
    }		
  }
  
  public void AddObstacle(GameObject obstacle, LevelObject levelObj)
  {
    if(this.obstacles == null)
    {
      this.obstacles = new List<GameObject>(5);
    }
    if(!this.obstacles.Contains(obstacle))
    {
      this.obstacles.Add(obstacle);
    }
    if(levelObj != null)
    {
      RefreshLevelObjectObstacles(levelObj);
    }
  }

  public void RefreshLevelObjectObstacles(LevelObject levelObj)
  {
    levelObj.Obstacles = new List<ObstacleDecoInfo>(obstacles.Count);
    for(int i=0; i<this.obstacles.Count; i++)
    {
      GameObject obstacle = obstacles[i];
      
      levelObj.Obstacles.Add(new ObstacleDecoInfo(LevelSerializer.CleanName(obstacle.name), 
                                               obstacle.transform.position, 
                                               obstacle.transform.localRotation.eulerAngles,
                                               obstacle.transform.localScale)); 
    }		
  }
  
  public void AddSpecial(GameObject special, LevelObject levelObj)
  {
    if(this.specials == null)
    {
      this.specials = new List<GameObject>(5);
    }
    if(!this.specials.Contains(special))
    {
      this.specials.Add(special);
    }
    if(levelObj != null)
    {
      RefreshLevelObjectSpecials(levelObj);
    }
  }

  public void RefreshLevelObjectSpecials(LevelObject levelObj)
  {
    levelObj.Specials = new List<SpecialInfo>(specials.Count);
    for(int i=0; i<this.specials.Count; i++)
    {
      GameObject special = specials[i];
      levelObj.Specials.Add(new SpecialInfo(LevelSerializer.CleanName(special.name), 
                                               special.transform.localPosition));
    }		
  }

  public void AddBaby(Transform babyT, LevelObject levelObj)
  {
    if(this.babies == null)
    {
      this.babies = new List<Transform>(5);
    }
    // Sorting only after a real insert keeps babies ordered by ascending world z.
    if(!this.babies.Contains(babyT))
    {
      this.babies.Add(babyT);
      SortBabies();
    }
    if(levelObj != null)
    {
      RefreshLevelObjectBabies(levelObj);
    }
  }

  public void RefreshLevelObjectBabies(LevelObject levelObj)
  {
    // Positions are written in sorted order, so the data lists babies from lowest to highest z.
    levelObj.Babies = new List<Vector3>(babies.Count);
    for(int i=0; i<this.babies.Count; i++)
    {
      Transform baby = babies[i];
      levelObj.Babies.Add(baby.localPosition);
    }		
  }

  public void SortBabies()
  {
    if(babies == null || babies.Count == 0)
    {
      return;
    }
    
    babies.Sort(BabyPositionComparison);
  }
  
  /// <summary>
  /// Orders by world z only, so z 5 comes before z 12. Equal z returns 0, and List.Sort is not
  /// stable, so babies at the same z may swap places.
  /// </summary>
  private int BabyPositionComparison(Transform tx, Transform ty)
  {
    float z1 = tx.position.z;
    float z2 = ty.position.z;
    
    if (z1 < z2)
      return -1;
    else if (z1 > z2)
      return 1;
    else 
      return 0;
  }

  /// <summary>
  /// Removing an object that is not in the list does nothing, but the data is still rebuilt when a
  /// LevelObject is given. The scene object itself is not destroyed here.
  /// </summary>
  public void RemoveGroundTile(GameObject groundTile, LevelObject levelObj)
  {
    if(this.groundTiles == null)
    {
      return;
    }
    this.groundTiles.Remove(groundTile);
    if(levelObj != null)
    {
      RefreshLevelObjectGroundTiles(levelObj);
    }
  }

  public void RemoveCeilingTile(GameObject ceilingTile, LevelObject levelObj)
  {
    if(this.ceilingTiles == null)
    {
      return;
    }
    this.ceilingTiles.Remove(ceilingTile);
    if(levelObj != null)
    {
      RefreshLevelObjectCeilingTiles(levelObj);
    }
  }

  public void RemoveObstacle(GameObject obstacle, LevelObject levelObj)
  {
    if(this.obstacles == null)
    {
      return;
    }
    this.obstacles.Remove(obstacle);
    if(levelObj != null)
    {
      RefreshLevelObjectObstacles(levelObj);
    }
  }

  public void RemoveDecoration(GameObject decoration, LevelObject levelObj)
  {
    if(this.decorations == null)
    {
      return;
    }
    this.decorations.Remove(decoration);
    if(levelObj != null)
    {
      RefreshLevelObjectDecorations(levelObj);
    }
  }
  /// <summary>
  /// A null special returns early and leaves the data untouched.
  /// </summary>
  public void RemoveSpecial(GameObject special, LevelObject levelObj)
  {
    if(special == null)
    {
      return;
    }
    this.specials.Remove(special);
    if(levelObj != null)
    {
      RefreshLevelObjectSpecials(levelObj);
    }
  }	
  public void RemoveBaby(Transform t, LevelObject levelObj)
  {
    if(this.babies == null)
    {
      return;
    }
    // Removal keeps the remaining order, so this sort only changes something if babies moved since
    // the last sort.
    this.babies.Remove(t);
    SortBabies();
    if(levelObj != null)
    {
      RefreshLevelObjectBabies(levelObj);
    }
  }
}
