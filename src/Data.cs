/*
 * Loads game settings into static state from three sources: a bundled JSON text resource parsed
 * into SubDatas, PlayerPrefs flags copied into static bools, and a coroutine that downloads two
 * tab-separated sheets. The first sheet's name/value rows are written into PlayerPrefs and then
 * read back into the flags. The second sheet is converted by loadcsv and replaces SubDatas. Load
 * gives the offline values and WebLoad can overwrite them later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Data
{
    public Data()
    {
    }

	/// <summary>
	/// Maps a row key to that row's dictionary of column values. It stays null if both load paths
	/// fail. It becomes null when the downloaded sheet's first header cell is not "map", because
	/// loadcsv then returns a list and the cast yields null.
	/// </summary>
	public static Dictionary<string, object> 	SubDatas;

	public static bool							distribution = true;
	public static bool							betaserver = false;
	public static bool							console = false;
	/// <summary>
	/// Load and WebLoad both overwrite consolelog and moregames from PlayerPrefs. A pref that was
	/// never set reads as 0 and gives false.
	/// </summary>
	public static bool							consolelog = true;
	public static bool							interstitialads = true;

	public static bool							moregames = false;

	
	public static void Load()
	{
		// Load Static data
		try
		{
			SubDatas = MiniJsonExtensions.dictionaryFromJson(LoadFile("SubDatas"));
		}
		catch(Exception ex)
		{
			ConsoleLog.Log("ERROR! Could not load static data : "+ex.Message);
		}
		consolelog = (PlayerPrefs.GetInt("consolelog") == 0? false:true);
		moregames = (PlayerPrefs.GetInt("moregames") == 0? false:true);
	}
	
	public static IEnumerator WebLoad(Action onloaded = null)
	{
		// load the document
		WWW www = new WWW("https://docs.google.com/spreadsheet/pub?key=YOUR_SETTINGS_SHEET_KEY&single=true&gid=0&output=txt");
		
		yield return www;
		
		if (www.error == null)
		{
			ConsoleLog.Log("Successfully downloaded Settings:");
			foreach(string line in (www.text.Split('\n')))
			{
				string[] fields = line.Split(separatorstsv);
				if(fields.Length >= 2)
				{
					string fieldstring = fields[1];
					// The text of the value column picks the pref type. Numeric text containing a
					// comma or dot is stored as a float and other numeric text as an int. Anything
					// else is stored as 1 only when it reads TRUE in any case, otherwise 0. So
					// "speed\t1.5" stores 1.5, "lives\t3" stores 3 and "moregames\tyes" stores 0.
					if(fieldstring.isNumeric())
					{
						if(fieldstring.Contains(",") || fieldstring.Contains("."))
						{
							PlayerPrefs.SetFloat(fields[0], fields[1].ToFloat());
							ConsoleLog.Log(fields[0]+" = "+PlayerPrefs.GetFloat(fields[0]));
						}
						else
						{
							PlayerPrefs.SetInt(fields[0], fields[1].ToInt());
							ConsoleLog.Log(fields[0]+" = "+PlayerPrefs.GetInt(fields[0]));
						}
					}
					else
					{
						PlayerPrefs.SetInt(fields[0], (fields[1].ToUpper()=="TRUE"?1:0));
						ConsoleLog.Log(fields[0]+" = "+(PlayerPrefs.GetInt(fields[0])==1?"TRUE":"FALSE"));
					}
				}
			}
			// Runs after the loop so the flags pick up values the sheet has just written.
			consolelog = (PlayerPrefs.GetInt("consolelog") == 0? false:true);
			moregames = (PlayerPrefs.GetInt("moregames") == 0? false:true);
		}
		
		www = new WWW("https://docs.google.com/spreadsheet/pub?key=YOUR_SUBDATAS_SHEET_KEY&single=true&gid=0&output=txt");
		
		yield return www;
		
		if (www.error == null)
		{
			ConsoleLog.Log("Successfully downloadedSubDatas");
			SubDatas = loadcsv(www.text, "SubDatas", true) as Dictionary<string, object>;
		}
		// Runs whether or not either download succeeded, so it only means loading has finished.
		if(onloaded != null)
			onloaded();
		yield return null;
	}
	
	protected static string LoadFile(string file)
	{
		TextAsset levelres = Resources.Load<TextAsset>(file);
		if(levelres == null)
		{
			ConsoleLog.Log("!!!DATA FILE IS MISSING!!!");
			return null;
		}
		return levelres.text;
	}
	
	private static char[] separators = {',',';','\t'};
	private static char[] separatorstsv = {'\t'};
	
	/// <summary>
	/// The header row supplies the column names. If its first cell is "map", the result is a
	/// dictionary keyed by column 0 whose entries hold the remaining columns. Otherwise the result
	/// is a list of row dictionaries that also include column 0. Cells that parse as Int32 are
	/// stored as int and the rest stay strings, so "1.5" remains text. For example, header
	/// "map\tcost\tname" with row "sword\t10\tBlade" gives sword -&gt; {cost: 10, name: Blade}.
	/// </summary>
	protected static object loadcsv(string csvtext, string destFile, bool tsv)
	{
		string[] lines = csvtext.Split('\n');
		string[] keys = tsv?lines[0].Split(separatorstsv):lines[0].Split(separators);
		if(keys[0].ToLower() == "map")
		{
			// Key/value mode
			Dictionary<string,object> globalCsv = new Dictionary<string, object>();
			for (int l = 1; l < lines.Length; ++l)
			{
				string line = lines[l];
				Dictionary<string, object> itemData = new Dictionary<string, object>();
				
				//split the items by comma
				string[] tokens = tsv?line.Split(separatorstsv):line.Split(separators);
				
				//does the content have something
				if (tokens.Length >= keys.Length)
				{ 
					//split the line by comma, and put the values to the hashtable
					for (int p = 1; p < keys.Length; ++p)
					{
						int intValue;
						// Convert Numeric values to int
						if(Int32.TryParse(tokens[p], out intValue))
							itemData[keys[p]] = intValue;
						else
							itemData[keys[p]] = tokens[p];
					}
					//put this item to the "global" list
					if(globalCsv.ContainsKey(tokens[0]))
					{
						// A repeated key is only logged; the later row replaces the earlier one.
						Debug.Log("! Error Duplicate "+tokens[0]);
					}
					globalCsv[tokens[0]] = itemData;
				}
			}
			ConsoleLog.Log("Successfully converted "+destFile);
			return globalCsv;
		}
		else
		{
			// Regular design
			
			List<object> globalList = new List<object>();
			for (int l = 1; l < lines.Length; ++l)
			{
				//split the line by these token
				string line = lines[l];
				Dictionary<string, object> itemData = new Dictionary<string, object>();
				
				//split the items by comma
				string[] tokens = tsv?line.Split(separatorstsv):line.Split(separators);
				// Rows with fewer cells than headers are dropped, including the single empty cell
				// left by a trailing newline.
				if (tokens.Length < keys.Length)
					continue;
				
				//split the line by comma, and put the values to the hashtable
				for (int p = 0; p < keys.Length; ++p)
				{
					int intValue;
					// Convert Numeric values to int
					if(Int32.TryParse(tokens[p], out intValue))
						itemData[keys[p]] = intValue;
					else
						itemData[keys[p]] = tokens[p];
				}
				
				//put this item to the "global" list
				globalList.Add(itemData);
			}
			ConsoleLog.Log("Successfully converted "+destFile);
			return globalList;
		}
	}

	/// <summary>
	/// Scans the list and returns the first row whose field, converted with ToString, equals value,
	/// so an int cell 10 matches "10". Returns null when no row matches.
	/// </summary>
	public static Dictionary<string, object> GetItemFromList(List<object> list, string field, string value)
	{
		foreach(object item in list)
		{
			Dictionary<string, object> itemdata = item as Dictionary<string, object>;
			string fieldvalue = itemdata[field].ToString();
			if(fieldvalue == value)
				return itemdata;
		}
		return null;
	}
}
