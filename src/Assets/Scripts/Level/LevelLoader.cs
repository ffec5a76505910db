/*
 * Turns level XML text into a LevelObject. ProcessLevelData streams the document with an
 * XmlTextReader. For each recognised section element that is not self-closing, it hands the reader
 * to a Read method, which consumes nodes up to that section's end tag and stores a fresh list on
 * the LevelObject. Control then returns to the outer loop after the section. Loading from
 * Resources and loading from a string both end in this parse, followed by a refresh of the last
 * medal achieved.
 */
using System;
using System.IO;
using System.Globalization;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class LevelLoader 
{
  public const string levelsFolderFullPath = "/Resources/Level XMLs/";
  
  public static LevelObject LoadLevelFromResources(string levelName)
  {
    // Resources.Load takes a path under a Resources folder without the file extension, so
    // levelName names an XML text asset inside Level XMLs.
    TextAsset textAsset = Resources.Load("Level XMLs/" + levelName) as TextAsset;
    if(textAsset != null)
    {
      string contentString = textAsset.text;
      return LoadLevelFromString(contentString);
    }
    Debug.Log("Could not find level " + levelName + " in Resources. Returning empty level object.");
    // A missing asset yields a blank LevelObject rather than null, so callers get an object either
    // way.
    return new LevelObject();
  }
  
  public static LevelObject LoadLevelFromString(string contentString)
  {
    LevelObject level = new LevelObject();
    // Data must be set first, because ProcessLevelData parses from it.
    level.Data = contentString;
    ProcessLevelData(level);
    level.RefreshLastMedalAchieved();
    return level;
  }

  private static void ReadLevel(XmlTextReader xmlReader, LevelObject level)
  {
    // Reads only the attributes of the current element and does not advance past it, so the level
    // element's children are handled by the outer loop in ProcessLevelData. Missing attributes
    // leave the fields unchanged.
    if(xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "level")
    {
      if(xmlReader.MoveToAttribute("name")) 	level.Name = xmlReader.Value;
      if(xmlReader.MoveToAttribute("description")) level.ShortDescription = xmlReader.Value;
      if(xmlReader.MoveToAttribute("contestwinner")) level.ContestWinner = xmlReader.Value;			
      if(xmlReader.MoveToAttribute("author")) level.Author = xmlReader.Value;	
      if(xmlReader.MoveToAttribute("type")) 
      {
        // Enum.Parse is case-sensitive here and throws for a name not in LevelTypes, which ends
        // the whole load.
        level.LevelType = (LevelObject.LevelTypes)Enum.Parse(typeof(LevelObject.LevelTypes), xmlReader.Value);
      }
      if(xmlReader.MoveToAttribute("leaderboard")) level.LeaderboardName = xmlReader.Value;
    }
  }	

  private static void ReadScoreParameters(XmlTextReader xmlReader, LevelObject level)
  {
    // Every element inside scoreparams is treated as a medal, keyed by its tag name; tags not
    // handled by the switch are read and dropped.
    List<MedalObject> medals = new List<MedalObject>(5);
    while(xmlReader.Read())
    {
      if(xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "scoreparams")
      {
        break;
      }
      if(xmlReader.NodeType == XmlNodeType.Element)
      {
        // medal types, they're all handled the same
        string medalName = xmlReader.Name;
        // Missing time or cargo attributes default to 0; int.Parse throws on text that is not an
        // integer.
        int time = 0;
        int cargo = 0;
        if(xmlReader.MoveToAttribute("time"))
        {
          time = int.Parse(xmlReader.Value);
        }
        if(xmlReader.MoveToAttribute("cargo"))
        {
          cargo = int.Parse(xmlReader.Value);
        }
        // For example, a gold element with time 60 and cargo 3 adds MedalObject(Gold, 3, 60);
        // cargo comes before time in the constructor.
        switch(medalName)
        {
          case "bronze":
            medals.Add(new MedalObject((int)MedalObject.MedalIDs.Bronze, cargo, time));
            break;
          case "silver":
            medals.Add(new MedalObject((int)MedalObject.MedalIDs.Silver, cargo, time));
            break;
          case "gold":
            medals.Add(new MedalObject((int)MedalObject.MedalIDs.Gold, cargo, time));
            break;
          case "visa":
            // Visa ignores any time attribute and always stores int.MaxValue.
            time = int.MaxValue;
            medals.Add(new MedalObject((int)MedalObject.MedalIDs.Visa, cargo, time));
            break;
          case "smuggler":
            medals.Add(new MedalObject((int)MedalObject.MedalIDs.Smuggler, cargo, time));
            break;
        }
      }
    }
    level.Medals = medals;
  }

  private static void ReadBabies(XmlTextReader xmlReader, LevelObject level)
  {
    // Babies are read in document order; a baby element without pos is placed at the origin.
    List<Vector3> tempBabies = new List<Vector3>(3);
    while(xmlReader.Read())
    {
      if(xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "babies")
      {
        break;
      }
      if(xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "baby")
      {
        Vector3 tempPos = Vector3.zero;
        if(xmlReader.MoveToAttribute("pos"))
        { 
          tempPos = Utilities.ParseVector3(xmlReader.Value);
        }
        tempBabies.Add(tempPos);      
      }
    }
    level.Babies = tempBabies;
  }

  private static void ReadTiles(XmlTextReader xmlReader, LevelObject level)
  {
    List<TileInfo> tempTiles = new List<TileInfo>(10);
    while(xmlReader.Read())
    {
      // Reading stops at this section's own end tag. Ceiling tiles use the same tile tag but sit
      // inside ceilingTiles, so the two sections stay apart.
      if(xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "tiles")
      {
        break;
      }
      if(xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "tile")
      {
        string tempType = string.Empty;
        Vector3 tempPos = Vector3.zero;
        float tempScaleZ = 0f;
        if(xmlReader.MoveToAttribute("type"))
        {
          tempType = xmlReader.Value;
        }
        if(xmlReader.MoveToAttribute("pos"))
        { 
          tempPos = Utilities.ParseVector3(xmlReader.Value);
        }
        if(xmlReader.MoveToAttribute("zscale"))
        { 
          // InvariantCulture makes 1.5 parse the same on machines whose locale uses a comma as the
          // decimal separator. A missing zscale leaves 0.
          tempScaleZ = float.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
        }
        tempTiles.Add(new TileInfo(tempType, tempPos, tempScaleZ));
      }
    }
    // Replaces any earlier ground tile list, so a second tiles section overwrites the first.
    level.GroundTiles = tempTiles;
  }

  private static void ReadCeilingTiles(XmlTextReader xmlReader, LevelObject level)
  {
    List<TileInfo> tempTiles = new List<TileInfo>(10);
    while(xmlReader.Read())
    {
      if(xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "ceilingTiles")
      {
        break;
      }
      if(xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "tile")
      {
        string tempType = string.Empty;
        Vector3 tempPos = Vector3.zero;
        float tempScaleZ = 0f;
        if(xmlReader.MoveToAttribute("type"))
        {
          tempType = xmlReader.Value;
        }
        if(xmlReader.MoveToAttribute("pos"))
        { 
          tempPos = Utilities.ParseVector3(xmlReader.Value);
        }
        if(xmlReader.MoveToAttribute("zscale"))
        { 
          tempScaleZ = float.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
        }
        tempTiles.Add(new TileInfo(tempType, tempPos, tempScaleZ));
      }
    }
    level.CeilingTiles = tempTiles;
  }

  private static void ReadDecorations(XmlTextReader xmlReader, LevelObject level)
  {
    List<ObstacleDecoInfo> tempDecorations = new List<ObstacleDecoInfo>(10);
    while(xmlReader.Read())
    {
      if(xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "decorations")
      {
        break;
      }
      if(xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "decoration")
      {
        string tempType = string.Empty;
        Vector3 tempPos = Vector3.zero;
        Vector3 tempRot = Vector3.zero;
        // A missing scale stays Vector3.zero, and Level.CreateDecoration applies it as-is.
        Vector3 tempScale = Vector3.zero;
        if(xmlReader.MoveToAttribute("type"))
        {
          tempType = xmlReader.Value;
        }
        if(xmlReader.MoveToAttribute("pos"))
        { 
          tempPos = Utilities.ParseVector3(xmlReader.Value);
        }
        if(xmlReader.MoveToAttribute("rot"))
        { 
          tempRot = Utilities.ParseVector3(xmlReader.Value);
        }
        if(xmlReader.MoveToAttribute("scale"))
        { 
          tempScale = Utilities.ParseVector3(xmlReader.Value);
        }
        tempDecorations.Add(new ObstacleDecoInfo(tempType, tempPos, tempRot, tempScale));
      }
    }
    level.Decorations = tempDecorations;
  }

  private static void ReadObstacles(XmlTextReader xmlReader, LevelObject level)
  {
    List<ObstacleDecoInfo> tempObstacles = new List<ObstacleDecoInfo>(10);
    while(xmlReader.Read())
    {
      if(xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "obstacles")
      {
        break;
      }
      if(xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "obstacle")
      {
        string tempType = string.Empty;
        Vector3 tempPos = Vector3.zero;
        Vector3 tempRot = Vector3.zero;
        // Same defaults as decorations: an absent rot means no rotation and an absent scale means
        // zero scale.
        Vector3 tempScale = Vector3.zero;
        if(xmlReader.MoveToAttribute("type"))
        {
          tempType = xmlReader.Value;
        }
        if(xmlReader.MoveToAttribute("pos"))
        { 
          tempPos = Utilities.ParseVector3(xmlReader.Value);
        }
        if(xmlReader.MoveToAttribute("rot"))
        { 
          tempRot = Utilities.ParseVector3(xmlReader.Value);
        }
        if(xmlReader.MoveToAttribute("scale"))
        { 
          tempScale = Utilities.ParseVector3(xmlReader.Value);
        }
        tempObstacles.Add(new ObstacleDecoInfo(tempType, tempPos, tempRot, tempScale));
      }		
    }
    level.Obstacles = tempObstacles;
  }

  private static void ReadSpecials(XmlTextReader xmlReader, LevelObject level)
  {
    // Specials carry only a type and a position; any other attributes are ignored.
    List<SpecialInfo> tempSpecial = new List<SpecialInfo>(10);
    while(xmlReader.Read())
    {
      if(xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "specials")
      {
        break;
      }
      if(xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "special")
      {
        string tempType = string.Empty;
        Vector3 tempPos = Vector3.zero;
        if(xmlReader.MoveToAttribute("type"))
        {
          tempType = xmlReader.Value;
        }
        if(xmlReader.MoveToAttribute("pos"))
        { 
          tempPos = Utilities.ParseVector3(xmlReader.Value);
        }
        tempSpecial.Add(new SpecialInfo(tempType, tempPos));
      }		
    }
    level.Specials = tempSpecial;
  }

  public static void ProcessLevelData(LevelObject level)
  {
    // Returns before parsing, so the LevelObject's fields are left as they were.
    if(level.Data == String.Empty)
    {
      Debug.Log("Level data for level " + level.Name + " is empty. Skipping ProcessLevelData.");
      return;
    }
    
    StringReader theReader = new StringReader(level.Data);
    XmlTextReader xmlReader = new XmlTextReader(theReader);
    
    // An element not listed here is passed over node by node, so its children are still checked
    // against these section names.
    while(xmlReader.Read())
    {
      if(xmlReader.NodeType == XmlNodeType.Element)
      {
        string elementName = xmlReader.Name;
        // The IsEmptyElement guard matters because a self-closing section has no end tag, and its
        // Read method would consume the rest of the document looking for one. Such sections are
        // skipped, and so is a self-closing level element along with its attributes.
        if(elementName.Equals("level") && !xmlReader.IsEmptyElement)
        {
          ReadLevel(xmlReader, level);
        }
        else if(elementName.Equals("scoreparams") && !xmlReader.IsEmptyElement)
        {
          ReadScoreParameters(xmlReader, level);
        }
        else if(elementName.Equals("babies") && !xmlReader.IsEmptyElement)
        {
          ReadBabies(xmlReader, level);
        }
        else if(elementName.Equals("tiles") && !xmlReader.IsEmptyElement)
        {
          ReadTiles(xmlReader, level);
        }
        else if(elementName.Equals("ceilingTiles") && !xmlReader.IsEmptyElement)
        {
          ReadCeilingTiles(xmlReader, level);
        }
        else if(elementName.Equals("decorations") && !xmlReader.IsEmptyElement)
        {
          ReadDecorations(xmlReader, level);
        }
        else if(elementName.Equals("obstacles") && !xmlReader.IsEmptyElement)
        {
          ReadObstacles(xmlReader, level);
        }
        else if(elementName.Equals("specials") && !xmlReader.IsEmptyElement)
        {
          ReadSpecials(xmlReader, level);
        }
      }
    }
  }
}
