/*
 * Handles a level's score record and its save format. LevelScore holds medals, smuggler and visa
 * flags, best time in hundredths and best surviving cargo. A LevelScore is built from a finished
 * run, a '%'-separated pref string or another score, is merged field by field, and is compared to
 * find new merits and the result keys for a run. LevelSerializer writes a LevelObject as indented
 * UTF-8 XML to a string, to a file without the XML declaration, or to a PlayerPrefs entry, with
 * vectors written to three decimals in invariant culture. The three structs carry per-object data
 * for the tile, decoration, obstacle and special sections.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Text;
using System.Xml;

/// <summary>
/// Best results for one level; the run constructor sets medalsCompleted from 0 to 3 and each
/// achievement field to 0 or 1.
/// </summary>
public class LevelScore
{
    public int medalsCompleted;
    
    public int smugglersRunAchieved;
    
    public int visaCardAchieved;
    
    /// <summary>
    /// int.MaxValue stands for no recorded time, so any real time wins under Min.
    /// </summary>
    public int bestTime = int.MaxValue;
    
    public int bestAliveCargo;

    public LevelScore()
    {
        this.Reset();
    }

    /// <summary>
    /// Takes the values as given; no medal thresholds are checked.
    /// </summary>
    public LevelScore(int _medalsCompleted, int _smugglersRunAchieved, int _visaCardAchieved, int _bestTime, int _bestAliveCargo)
    {
        medalsCompleted = _medalsCompleted;
        smugglersRunAchieved = _smugglersRunAchieved;
        visaCardAchieved = _visaCardAchieved;
        bestTime = _bestTime;
        bestAliveCargo = _bestAliveCargo;
    }

    /// <summary>
    /// Field-by-field copy, so later changes to either object do not affect the other.
    /// </summary>
    public LevelScore( LevelScore score )
    {
        medalsCompleted = score.medalsCompleted;
        smugglersRunAchieved = score.smugglersRunAchieved;
        visaCardAchieved = score.visaCardAchieved;
        bestTime = score.bestTime;
        bestAliveCargo = score.bestAliveCargo;
    }

    /// <summary>
    /// Reads the ToPrefString layout, and the trailing '%' leaves an empty sixth part that is
    /// ignored. For example, "2%0%1%4520%7%" gives 2 medals, no smuggler run, the visa card, time
    /// 4520 and cargo 7. An empty string resets instead; fewer than five parts or a non-numeric
    /// part makes indexing or int.Parse throw.
    /// </summary>
    public LevelScore(string pref)
    {
        if (pref == string.Empty)
        {
            Reset();
        }
        else
        {
            string[] prefs = pref.Split(new char[] { '%' });
            medalsCompleted = int.Parse(prefs[0]);
            smugglersRunAchieved = int.Parse(prefs[1]);
            visaCardAchieved = int.Parse(prefs[2]);
            bestTime = int.Parse(prefs[3]);
            bestAliveCargo = int.Parse(prefs[4]);
        }
    }

    /// <summary>
    /// Scores a single run. levelTime is in hundredths of a second, so the level limits are scaled
    /// by 100: with a GoldTime of 30 the threshold is 3000. Medals are tested from gold down and
    /// each tier needs both its time and its cargo, so a run of 2950 with too little gold cargo can
    /// still take silver.
    /// </summary>
    public LevelScore(LevelObject level, int levelTime, int aliveCargo )
    {
        bestTime       = levelTime;
        bestAliveCargo = aliveCargo;
        
        medalsCompleted = 0;
        if (bestTime <= level.GoldTime * 100 && bestAliveCargo >= level.GoldCargo) 
        {
            medalsCompleted = 3;
        } 
        else if (bestTime <= level.SilverTime * 100 && bestAliveCargo >= level.SilverCargo)
        {
            medalsCompleted = 2;
        } 
        else if (bestTime <= level.BronzeTime * 100 && bestAliveCargo >= level.BronzeCargo)
        {
            medalsCompleted = 1;
        }

        // Independent of the medals; the visa card depends on cargo alone.
        smugglersRunAchieved = ( bestTime <= level.SmugglerTime * 100 && bestAliveCargo >= level.SmugglerCargo) ? 1 : 0;

        visaCardAchieved     = ( bestAliveCargo >= level.VisaCargo ) ? 1 : 0;

    }
    
    // convert scores to nice string for file IO
    public string ToPrefString()
    {
        // Each field is followed by '%', including the last, for example 2%0%1%4520%7%.
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        
        sb.Append(medalsCompleted.ToString() + '%');
        sb.Append(smugglersRunAchieved.ToString() + '%');
        sb.Append(visaCardAchieved.ToString() + '%');
        sb.Append(bestTime.ToString() + '%');
        sb.Append(bestAliveCargo.ToString() + '%');

        return sb.ToString();
    }
    
    public override string ToString()
    {
        return ToPrefString();
    }

    // used to amend a list of level scores 
    // e.g. Game level scores tracked by saved state for each level,
    // these are then amended by the gamecenter leaderboard score (if better)
    // Greater medal count possible, more smugglers achievements, more visa card achievements
    // faster level time, more survivor vecitms best achieved
    public void AmendWithBetterScores(LevelScore scores)
    {
        // Mutates this object; every field moves toward the better value (lower for time), so a
        // merge never makes a score worse.
        medalsCompleted         = Mathf.Max( medalsCompleted, scores.medalsCompleted );
        smugglersRunAchieved    = Mathf.Max( smugglersRunAchieved, scores.smugglersRunAchieved );
        visaCardAchieved        = Mathf.Max( visaCardAchieved, scores.visaCardAchieved );
        bestTime                = Mathf.Min( bestTime, scores.bestTime );
        bestAliveCargo          = Mathf.Max( bestAliveCargo, scores.bestAliveCargo );
    }

    /// <summary>
    /// Same merge as AmendWithBetterScores but into a new object, leaving both inputs unchanged.
    /// </summary>
    public static LevelScore GetBestLevelScore(LevelScore scores1, LevelScore scores2)
    {
        // Starts from a reset score, though every field is then overwritten.
        LevelScore ls = new LevelScore();
        
        // no need to check game center score states, as they are already amalgamated
        ls.medalsCompleted = Mathf.Max( scores1.medalsCompleted, scores2.medalsCompleted );
        
        ls.smugglersRunAchieved = Mathf.Max( scores1.smugglersRunAchieved, scores2.smugglersRunAchieved );
        
        ls.visaCardAchieved = Mathf.Max( scores1.visaCardAchieved, scores2.visaCardAchieved );
        
        ls.bestTime = Mathf.Min( scores1.bestTime, scores2.bestTime );
        
        ls.bestAliveCargo = Mathf.Max( scores1.bestAliveCargo, scores2.bestAliveCargo );
        
        return ls;
    }
    
    // Returns the amount of new merits ( trophies ) compared to the previous scores
    // New scores can never have less than the previous scores
    public static int CalculateNewMerits(LevelScore oldScores, LevelScore newScores)
    {
        // Negative differences count as zero. For example, an old score of 1 medal and no
        // achievements against a new one of 3 medals and a smuggler run gives 2 + 1 = 3.
        return Mathf.Max( newScores.medalsCompleted - oldScores.medalsCompleted, 0 ) +
               Mathf.Max( newScores.smugglersRunAchieved - oldScores.smugglersRunAchieved, 0 ) +
               Mathf.Max( newScores.visaCardAchieved - oldScores.visaCardAchieved, 0 );
    }
    
    public static Dictionary<string,float> GetNewScoreDictionary(LevelScore oldScores, LevelScore newScores)
    {
        // Keys name what the run newly earned; the values are 0 except for bestTime in seconds and
        // bestAliveCargo.
        Dictionary<string,float> newScoreDict = new Dictionary<string, float>(7);
        
        // The medal gain picks which tiers to list: old 0 and new 2 give bronze and silver, old 1
        // and new 3 give silver and gold. A drop or no change lists none.
        if ( newScores.medalsCompleted - oldScores.medalsCompleted == 1 )
        {
            if ( newScores.medalsCompleted == 1 )
            {
                // successfully completed the level
                newScoreDict.Add("bronzeMedal", 0);
            }
            else if ( newScores.medalsCompleted == 2 )
            {
                // successfully completed the level
                newScoreDict.Add("silverMedal", 0);
            }
            else if ( newScores.medalsCompleted == 3)
            {
                // successfully completed the level
                newScoreDict.Add("goldMedal", 0);
            }
        }
        else if ( newScores.medalsCompleted - oldScores.medalsCompleted == 2 )
        {
            if ( newScores.medalsCompleted == 2 )
            {
                // successfully completed the level
                newScoreDict.Add("bronzeMedal", 0);
                newScoreDict.Add("silverMedal", 0);
            }
            else if ( newScores.medalsCompleted == 3)
            {
                // successfully completed the level
                newScoreDict.Add("silverMedal", 0);
                newScoreDict.Add("goldMedal", 0);
            }
        }
        else if ( newScores.medalsCompleted - oldScores.medalsCompleted == 3 )
        {
            newScoreDict.Add("bronzeMedal", 0);
            newScoreDict.Add("silverMedal", 0);
            newScoreDict.Add("goldMedal", 0);
        }
        
        if ( newScores.smugglersRunAchieved > oldScores.smugglersRunAchieved )
        {
            // achived the smugglers run score 
            newScoreDict.Add("smugglersRun", 0);
        }
        
        
        if ( newScores.visaCardAchieved > oldScores.visaCardAchieved )
        {
            // achived the visa card score 
            newScoreDict.Add("visaCard", 0);
        }
        
        
        // Converts hundredths to seconds, so 4520 becomes 45.2. Against a reset old score, whose
        // time is int.MaxValue, any time counts as new.
        if ( newScores.bestTime < oldScores.bestTime )
        {
            // new best time 
			newScoreDict.Add("bestTime", (float)(((float)newScores.bestTime) / 100f) );
        }
        
        if ( newScores.bestAliveCargo > oldScores.bestAliveCargo )
        {
            // new best alive cargo 
            newScoreDict.Add("bestAliveCargo", (float)(newScores.bestAliveCargo) );
        }
        
        // On the level named Tutorial, tutorialMedal is added only when a TutorialEndGameHandler
        // exists whose tutorialCompletedAtStart is false.
        if (GameController.levelObj != null && GameController.levelObj.Name == "Tutorial")
        {
            TutorialEndGameHandler TEGH = (TutorialEndGameHandler) UnityEngine.Object.FindObjectOfType(typeof(TutorialEndGameHandler) );

            if ( TEGH != null && !TEGH.tutorialCompletedAtStart )
            {
                if ( newScoreDict.ContainsKey( "tutorialMedal" ) == false )
                {
                    newScoreDict.Add("tutorialMedal", 0);
                }
            }
        }
        
        return newScoreDict;
    }

    /// <summary>
    /// Sets the no-progress baseline; bestTime goes to int.MaxValue rather than 0 so that any real
    /// time is better.
    /// </summary>
    public void Reset()
    {
        medalsCompleted         = 0;
        smugglersRunAchieved    = 0;
        visaCardAchieved        = 0;
        bestTime                = int.MaxValue;
        bestAliveCargo          = 0;
    }
};

public class LevelSerializer : MonoBehaviour {

	/// <summary>
	/// Returns the XML text with its declaration, or an empty string for a null level.
	/// </summary>
	public static string LevelToString(LevelObject level)
	{
		if (level == null)
		{
			UnityEngine.Debug.Log( "Given level is null, can't save." );
			return string.Empty;
		}
		
		// set up a memory stream, make a TextWriter, which allows the XML to be indented
		MemoryStream ms = new MemoryStream();
        XmlTextWriter xmlWriter = new XmlTextWriter( ms, Encoding.UTF8 );
        xmlWriter.Formatting = Formatting.Indented;

		xmlWriter.WriteStartDocument();
		xmlWriter.WriteStartElement( "level" ); // Root node
		// Attribute values are taken from the level as they are; XmlTextWriter escapes characters
		// such as quotes and ampersands.
		xmlWriter.WriteAttributeString( "name", level.Name );
		xmlWriter.WriteAttributeString( "description", level.ShortDescription );
        xmlWriter.WriteAttributeString ("contestwinner", level.ContestWinner);
		xmlWriter.WriteAttributeString( "author", level.Author );
		xmlWriter.WriteAttributeString( "type", level.LevelType.ToString() );
		xmlWriter.WriteAttributeString( "fileversion", "0.1" );
		xmlWriter.WriteAttributeString ("leaderboard", level.LeaderboardName);
        
		// Score params for levels
		xmlWriter.WriteStartElement( "scoreparams" );
			xmlWriter.WriteStartElement( "bronze" );
				// Time and cargo limits use the current culture's ToString, unlike positions,
				// which use invariant culture.
				xmlWriter.WriteAttributeString( "time", level.BronzeTime.ToString() );
				xmlWriter.WriteAttributeString( "cargo", level.BronzeCargo.ToString() );
			xmlWriter.WriteEndElement();
			
			xmlWriter.WriteStartElement( "silver" );
				xmlWriter.WriteAttributeString( "time", level.SilverTime.ToString() );
				xmlWriter.WriteAttributeString( "cargo", level.SilverCargo.ToString() );
			xmlWriter.WriteEndElement();
			
			xmlWriter.WriteStartElement( "gold" );
				xmlWriter.WriteAttributeString( "time", level.GoldTime.ToString() );
				xmlWriter.WriteAttributeString( "cargo", level.GoldCargo.ToString() );
			xmlWriter.WriteEndElement();
			
			xmlWriter.WriteStartElement( "visa" );
				xmlWriter.WriteAttributeString( "cargo", level.VisaCargo.ToString() );
			xmlWriter.WriteEndElement();
			
			xmlWriter.WriteStartElement( "smuggler" );
				xmlWriter.WriteAttributeString( "time", level.SmugglerTime.ToString() );
				xmlWriter.WriteAttributeString( "cargo", level.SmugglerCargo.ToString() );
			xmlWriter.WriteEndElement();
			
		xmlWriter.WriteEndElement(); // scoreparams
		
		// Babies
		if (level.Babies != null)
		{
			xmlWriter.WriteStartElement( "babies" );
			for (int i = 0; i < level.Babies.Count; ++i)
			{
				xmlWriter.WriteStartElement( "baby" );
				xmlWriter.WriteAttributeString( "pos", SerializeVector(level.Babies[i]) );
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement(); // babies
		}
		
		// Tiles
		if (level.GroundTiles != null)
		{
			xmlWriter.WriteStartElement( "tiles" );
			
			foreach (TileInfo info in level.GroundTiles)
			{
				// pos
				string pos = SerializeVector(info.pos);
				// zScale is written at full invariant precision rather than the three decimals of
				// SerializeVector.
				string zScale = info.zScale.ToString(CultureInfo.InvariantCulture);
				
				// xml
				xmlWriter.WriteStartElement( "tile" );
					// CleanName drops "(Clone)" from instance names, so the stored type is the
					// bare name.
					xmlWriter.WriteAttributeString( "type", CleanName(info.type) );
					xmlWriter.WriteAttributeString( "pos", pos );
					xmlWriter.WriteAttributeString( "zscale", zScale );
				xmlWriter.WriteEndElement();
			}
			
			xmlWriter.WriteEndElement(); // tiles
		}
		
		// Ceiling Tiles
		if (level.LevelType == LevelObject.LevelTypes.underground && level.CeilingTiles != null)
		{
			xmlWriter.WriteStartElement( "ceilingTiles" );
			
			foreach (TileInfo info in level.CeilingTiles)
			{
				// pos
				string pos = SerializeVector(info.pos);
				string zScale = info.zScale.ToString(CultureInfo.InvariantCulture);
				
				// xml
				xmlWriter.WriteStartElement( "tile" );
					xmlWriter.WriteAttributeString( "type", CleanName(info.type) );
					xmlWriter.WriteAttributeString( "pos", pos );
					xmlWriter.WriteAttributeString( "zscale", zScale );
				xmlWriter.WriteEndElement();
			}
			
			xmlWriter.WriteEndElement(); // ceilingTiles
		}
		
		// Decorations
		if (level.Decorations != null)
		{
			xmlWriter.WriteStartElement( "decorations" );

			foreach (ObstacleDecoInfo info in level.Decorations)
			{
				// pos/rot/scale
				string pos = SerializeVector(info.pos);
				string rot = SerializeVector(info.rot);
				string scale = SerializeVector(info.scale);
				
				// xml
				xmlWriter.WriteStartElement( "decoration" );
					xmlWriter.WriteAttributeString( "type", CleanName(info.type) );
					xmlWriter.WriteAttributeString( "pos", pos );
					xmlWriter.WriteAttributeString( "rot", rot );
					xmlWriter.WriteAttributeString( "scale", scale );
				xmlWriter.WriteEndElement();
			}
			
			xmlWriter.WriteEndElement(); // Decorations
		}
		
		// Obstacles
		if (level.Obstacles != null)
		{
			xmlWriter.WriteStartElement( "obstacles" );
			
			foreach (ObstacleDecoInfo info in level.Obstacles)
			{
				
				// pos/rot/scale
				string pos = SerializeVector(info.pos);
				string rot = SerializeVector(info.rot);
				string scale = SerializeVector(info.scale);
				
				// xml
				xmlWriter.WriteStartElement( "obstacle" );
				xmlWriter.WriteAttributeString( "type", CleanName(info.type) );
				xmlWriter.WriteAttributeString( "pos", pos );
				xmlWriter.WriteAttributeString( "rot", rot );
				xmlWriter.WriteAttributeString( "scale", scale );
				xmlWriter.WriteEndElement();
			}
			
			xmlWriter.WriteEndElement(); // Obstacles
		}

		// Specials
		if (level.Specials != null)
		{
			xmlWriter.WriteStartElement( "specials" );
			
			foreach (SpecialInfo info in level.Specials)
			{
				// pos/rot/scale
				string pos = SerializeVector(info.pos);
				
				// xml
				xmlWriter.WriteStartElement( "special" );
				xmlWriter.WriteAttributeString( "type", CleanName(info.type) );
				xmlWriter.WriteAttributeString( "pos", pos );
				xmlWriter.WriteEndElement();
			}
			
			xmlWriter.WriteEndElement(); // Specials
		}
		
		xmlWriter.WriteEndElement(); // Root
		
		// write it out as a string, which includes the header
		xmlWriter.WriteEndDocument();
		// Flush pushes the buffered XML into the stream before it is read back.
		xmlWriter.Flush();

		// Need to seek to the beginning. This will read from where we last wrote to,
		// which is the end of the document!
		ms.Seek(0, SeekOrigin.Begin);
		
        // Reading must happen before xmlWriter.Close, which also closes the memory stream.
        StreamReader str = new StreamReader( ms );
		string xmlString = str.ReadToEnd();
		
		xmlWriter.Close();
	
		return xmlString;
	}

    public static void SaveLevelToFile(LevelObject level, string filePath)
    {
        // FileMode.Create makes a new file or truncates an existing one.
        FileStream fs = new FileStream(filePath, FileMode.Create);

        string xmlString = LevelToString(level);

        string line = null;
        var marker = "<?xml";
        using (StringReader reader = new StringReader(xmlString))
        {
            using (StreamWriter writer = new StreamWriter(fs))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    // Drops the "<?xml ... ?>" declaration line, so the file starts at the level
                    // element; a null level leaves the file empty.
                    if (line.Contains(marker))
                    {
                        continue;
                    }
                    writer.WriteLine(line);
                }
            }
        }

        fs.Close();

    }
	
    public static void SaveLevelToPlayerPref(LevelObject level)
    {
        string xmlString = LevelToString(level);

        // Stored under "_custom" plus the level name, with the declaration kept; a level with the
        // same name overwrites the earlier entry.
        PlayerPrefs.SetString("_custom" + level.Name, xmlString);
    }

    // remove clone if it exists on an object name
    public static string CleanName(string _name)
    {
        // Removes every occurrence, so "Rock(Clone)" becomes "Rock".
        if ( _name.Contains("(Clone)") )
        {
            return _name.Replace("(Clone)", string.Empty);
        }
        return _name;
    }
	
	// pos/rot/scale
	public static string SerializeVector(Vector3 pos)
	{
		// For example, (1.5, -2, 0.12345) gives "1.500,-2.000,0.123"; invariant culture keeps '.'
		// as the decimal mark, so it never clashes with the comma separator.
		System.Text.StringBuilder temp = new System.Text.StringBuilder();
		
		temp.Append(pos.x.ToString("F3", CultureInfo.InvariantCulture));
		temp.Append( ',' );
		temp.Append(pos.y.ToString("F3", CultureInfo.InvariantCulture));
		temp.Append( ',' );
		temp.Append(pos.z.ToString("F3", CultureInfo.InvariantCulture));
		
		return temp.ToString();
	}

	/// <summary>
	/// Two-component form with the same layout, for example "1.500,-2.000".
	/// </summary>
	public static string SerializeVector(Vector2 pos)
	{
		System.Text.StringBuilder temp = new System.Text.StringBuilder();
		
		temp.Append(pos.x.ToString("F3", CultureInfo.InvariantCulture));
		temp.Append( ',' );
		temp.Append(pos.y.ToString("F3", CultureInfo.InvariantCulture));

		return temp.ToString();
	}
}

/// <summary>
/// Type, position, rotation and scale written for each decoration and obstacle.
/// </summary>
public struct ObstacleDecoInfo
{
	public string type;
	public Vector3 pos;
	public Vector3 rot;
	public Vector3 scale;
	
	public ObstacleDecoInfo(string type, Vector3 pos, Vector3 rot, Vector3 scale)
	{
		this.type = type;
		this.pos = pos;
		this.rot = rot;
		this.scale = scale;
	}
}

/////////////////////////////////////

public struct SpecialInfo
{
	public string type;
	public Vector3 pos;
	
	public SpecialInfo(string type, Vector3 pos)
	{
		this.type = type;
		this.pos = pos;
	}
}

/////////////////////////////////////

public struct TileInfo
{
	public string type;
	public Vector3 pos;
	/// <summary>
	/// Written as the tile's zscale attribute.
	/// </summary>
	public float zScale;
	
	public TileInfo(string type, Vector3 pos, float zScale)
	{
		this.type = type;
		this.pos = pos;
		this.zScale = zScale;
	}
}
