/*
 * Steps through an XML string one tag at a time without building a tree. Each Read moves past the
 * next '<...>' and fills tagName and isOpeningTag; for opening tags it also fills content with the
 * trimmed text up to the next '<'. Callers read the public fields after each successful Read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TinyXmlReader {
	private int idx;
	private string xmlString = string.Empty;
	
	public string tagName = string.Empty;
	public bool isOpeningTag;
	public string content = string.Empty;
	
	public TinyXmlReader(string newXmlString){
		xmlString = newXmlString;
	}
	
	/// <summary>
	/// For "&lt;a&gt; hi &lt;/a&gt;", the first call gives opening "a" with content "hi" and the
	/// second gives closing "a", with content keeping its old value. Returns false once no '&lt;'
	/// or '&gt;' remains, or when an opening tag has no later '&lt;'. Attributes stay part of
	/// tagName.
	/// </summary>
	public bool Read(){
		if(idx >= 0 && idx < xmlString.Length){
			idx = xmlString.IndexOf("<",idx);
		}else{
			idx = -1;
		}
		
		if(idx == -1){
			return false;
		}
		idx ++;
		int endIdx = xmlString.IndexOf(">", idx);
		if(endIdx == -1){
			return false;
		}
		
		tagName = xmlString.Substring(idx, endIdx-idx);
		idx = endIdx;
		
		if(tagName.StartsWith("/")){
			isOpeningTag = false;
			tagName = tagName.Remove(0,1);
		}else{
			isOpeningTag = true;
		}
		
		if(isOpeningTag){
			int nextIdx = xmlString.IndexOf("<",idx);
			if(nextIdx == -1){
				return false;
			}
			content = xmlString.Substring(idx+1, nextIdx-idx-1);
			content = content.Trim();
		}
		return true;
	}
	
	/// <summary>
	/// Also returns false on the closing tag named endingTag, so a loop over child tags stops
	/// there.
	/// </summary>
	public bool Read(string endingTag){
		bool isValid = Read();
		if(tagName == endingTag && !isOpeningTag){
			isValid = false;
		}
		return isValid;
	}
	
}
