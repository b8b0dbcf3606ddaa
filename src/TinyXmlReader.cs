using UnityEngine;
using System;

/// <summary>
/// This class is a replacement for System.Xml.XmlTextReader.  It is simpler and less buggy.  
/// To use:
/// 	- reference this class
/// 	- Create an instance of this class and send to constructor the xml string to parse
/// 	- while( reader.Read() )
/// 		- reader.tagName = tag name
/// 		- reader.isOpeningTag = true/false
/// 		- reader.content = string within a tag
/// 
/// </summary>
public class TinyXmlReader 
{
	private string xmlString = string.Empty;
	private int idx;
	public bool isOpeningTag;
	public string tagName = string.Empty;
	public string content = string.Empty;
	
	public TinyXmlReader(string newXmlString)
	{
		xmlString = newXmlString;
	}
	
	/// <summary>
	/// Moves to the next "&lt;...&gt;" tag. Returns false when there are no more tags or a "&gt;"
	/// is missing. Example: "&lt;a&gt; hi &lt;/a&gt;" gives tagName "a" with content "hi", then
	/// tagName "a" as a closing tag.
	/// </summary>
	public bool Read()
	{
		idx = xmlString.IndexOf("<", idx);

		if (idx == -1)
		{
			return false;
		}
		
		idx++;

		int next= xmlString.IndexOf(">", idx);

		if (next == -1)
			return false;
		
		tagName = xmlString.Substring(idx, next - idx);
		// idx stays on ">" so the content starts at idx+1.
		idx = next;

		if (tagName.StartsWith("/"))
		{
			isOpeningTag = false;
			tagName = tagName.Remove(0,1);
		}
		else
		{
			isOpeningTag = true;
		}
		

		// Closing tags leave content as it was from the previous opening tag.
		if(isOpeningTag)
		{
			next = xmlString.IndexOf("<", idx);
			
			if (next == -1)
			{
				// An opening tag with no later "<" still sets tagName but returns false.
				return false;
			}
			
			content = xmlString.Substring(idx+1, next - idx - 1);	
			content = content.Trim();
		}
		
		return true;
	}
	
	/// <summary>
	/// if tag is the ending tag, then return false;
	/// ex: <rowlist>
	///		<row></row>
	///		<row></row>
	///		</rowlist>
	///		
	///	tag = rowlist then you can read rows until end of rowlist tag
	/// </summary>
	/// <param name="endingTag"></param>
	/// <returns></returns>
	public bool Read( string endingTag )
	{		
		bool check =  Read();
		
		// Returns false on the named closing tag, so a loop can read children until the list ends.
		if (tagName == endingTag && !isOpeningTag)
		{
			check =  false;
		}
		
		return check;
	}
}
