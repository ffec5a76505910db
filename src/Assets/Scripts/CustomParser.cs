/*
 * Turns XML response strings into values and level records using TinyXmlReader. Each public method
 * builds its own reader and scans every token, so when a tag repeats, the last match generally
 * wins. The list and single-level methods pass the reader, positioned on an opening level tag, to
 * GetLevelObjFromReader, which reads that level's child tags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class CustomParser {
	/// <summary>
	/// Levels that fail validation come back null and are skipped, so the list can be shorter than
	/// the number of level tags, or empty.
	/// </summary>
	public static List<LevelObject> GetLevelsFromXML(string xml, string associatedUserID) 
	{
		List<LevelObject> results = new List<LevelObject>();
		TinyXmlReader reader = new TinyXmlReader(xml);
		
		LevelObject tempLevelObj;
		
		while(reader.Read()) 
		{
			if(reader.tagName == "level" && reader.isOpeningTag) 
			{
				tempLevelObj = GetLevelObjFromReader(reader,associatedUserID);
				
				if (tempLevelObj != null) 
				{
					results.Add(tempLevelObj);
				}
			}
		}
		return results;
	}
	
	/// <summary>
	/// True if any opening success tag has content exactly "true"; variants such as "True" leave it
	/// false.
	/// </summary>
	public static bool GetSuccessFromXML(string xml)
	{
		bool results = false;
		TinyXmlReader reader = new TinyXmlReader(xml);
		
		while(reader.Read()) 
		{
			if(reader.tagName == "success" && reader.isOpeningTag) 
			{
				if (reader.content == "true") 
				{
					results = true;	
				}
			}
		}
		return results;
	}

	/// <summary>
	/// Returns the content of the last avgRating tag, or an empty string if none appears.
	/// </summary>
	public static string GetAvgRatingFromXML(string xml) 
	{
		string results = string.Empty;
		TinyXmlReader reader = new TinyXmlReader(xml);
		
		while(reader.Read()) 
		{
			if(reader.tagName == "avgRating" && reader.isOpeningTag) 
			{
				results = reader.content;
			}
		}
		return results;
	}
	
	/// <summary>
	/// Checks only the start of the response: the second token read must be a response tag and the
	/// next one an error tag, otherwise the result is empty.
	/// </summary>
	public static string XMLErrorContentAtStart(string xml) {
		TinyXmlReader reader = new TinyXmlReader(xml);
		
		string errorResult = string.Empty;
		
		reader.Read();
		reader.Read();
		if (reader.tagName == "response") {
			reader.Read();
			
			if (reader.tagName == "error") {
				errorResult = reader.content;	
			}
		}
		
		return errorResult;
	}
	
	/// <summary>
	/// Requires the reader to sit on an opening level tag; otherwise nothing is read and null is
	/// returned.
	/// </summary>
	private static LevelObject GetLevelObjFromReader(TinyXmlReader reader, string associatedUserID) 
	{
		LevelObject resultLevelObj = null;
		
		string tempLevelID = string.Empty;
		string tempCreatedByUserID = associatedUserID;
		string tempAuthorUsername = string.Empty;
		string tempName = string.Empty;
		string tempShortDesc = string.Empty;
		string tempInitialDate = string.Empty;
		
		// Each slot is preset with zero cargo and time, so medals absent from the XML still occupy
		// their slot.
		List<MedalObject> tempMedalResults = new List<MedalObject>(LevelObject.NUM_OF_MEDALS);
		
		string tempRating = LevelObject.NO_RATING;
		
		int tempTypeID = -1;
		int tempCargo = -1;
		int tempTime = -1;
		
		for (int i = 0; i < LevelObject.NUM_OF_MEDALS; i += 1) 
		{
			tempMedalResults.Add(new MedalObject(i, 0, 0));
		}
		
		if(reader.tagName == "level" && reader.isOpeningTag) 
		{	
			while(reader.Read("level"))  
			{
				if (reader.tagName == "id") 
				{
					tempLevelID = reader.content;
				}
				else if (reader.tagName == "author") 
				{
					tempAuthorUsername = reader.content;
				}
				else if (reader.tagName == "name") 
				{
					tempName = reader.content;
				}
				else if (reader.tagName == "shortdescription") 
				{
					tempShortDesc = reader.content;
				}
				else if (reader.tagName == "initialdatesubmitted") 
				{
					tempInitialDate = reader.content;
				}
				else if (reader.tagName == "rating") 
				{
					tempRating = reader.content;
				}
				else if (reader.tagName == "medal" && reader.isOpeningTag) 
				{
					// The typeid, cargo and time values carry over between medals, so a medal
					// missing a field keeps the previous medal's value; Convert.ToInt32 throws on
					// non-numeric content.
					while(reader.Read("medal")) 
					{
						if (reader.tagName == "typeid") 
						{
							tempTypeID = Convert.ToInt32(reader.content);
						}
						else if (reader.tagName == "cargo") 
						{
							tempCargo = Convert.ToInt32(reader.content);
						}
						else if (reader.tagName == "time") 
						{
							tempTime = Convert.ToInt32(reader.content);
						}
					}
					
					if (tempTypeID < 0 || tempTime < 0 || tempCargo < 0) 
					{
						Debug.Log("Error - In Loading Level Medal Info");
					}
					else 
					{
						// Typeid is 1-based: typeid 1 updates slot 0.
						tempMedalResults[tempTypeID - 1].Cargo = tempCargo;
						tempMedalResults[tempTypeID - 1].Time = tempTime;
					}
				}
			}
			
			// Author and rating are optional; rating falls back to NO_RATING.
			if (tempLevelID == string.Empty || 
				tempName == string.Empty || 
				tempInitialDate == string.Empty || 
				tempShortDesc == string.Empty) {
				
				Debug.Log("Error - In reading level data");
			}
			else 
			{
				resultLevelObj = new LevelObject(tempLevelID,tempCreatedByUserID,tempAuthorUsername,
					tempName,tempShortDesc,tempInitialDate,LevelObject.StatusType.Submitted,tempMedalResults,tempRating);
			}
		}
		
		return resultLevelObj;
	}
	
	/// <summary>
	/// When several level tags appear, the last one parsed wins, even if it is null.
	/// </summary>
	public static LevelObject GetLevelObjFromXML(string xml, string associatedUserID) 
	{
		LevelObject resultLevelObj = null;
		
		TinyXmlReader reader = new TinyXmlReader(xml);
		
		while(reader.Read()) 
		{
			if(reader.tagName == "level" && reader.isOpeningTag) 
			{
				resultLevelObj = GetLevelObjFromReader(reader,associatedUserID);
			}
		}
		
		return resultLevelObj;
	}
	
	public static string GetLevelIDFromXML(string xml) 
	{
		string results = string.Empty;
		
		TinyXmlReader reader = new TinyXmlReader(xml);
		
		while(reader.Read()) 
		{
			if(reader.tagName == "levelid" && reader.isOpeningTag) 
			{
				results = reader.content;
			}
		}	
		
		return results;
	}
}
