/*
 * Top of a dialog file: map and scenario names, metadata, and one DialogLanguage per language key.
 * ToUnityData flattens the languages dictionary into parallel key and value lists and has the
 * metadata and each language do the same. ToCSharpData reverses this.
 */
using System;

using System.Collections.Generic;

using LitJson;
using UnityEngine;

[Serializable]
public sealed class DialogRoot
{
	public String mapName;
	public String scenarioName;

	public DialogMetaInfo metaInfo;

	public Dictionary<String, DialogLanguage> languages;

	[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
	public List<String> languageKeys;
	
	[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
	public List<DialogLanguage> languageValues;
	
	public DialogRoot()
	{
		this.mapName = "<No Map Name>";
		this.scenarioName = "<No Scenario Name>";
		
		this.metaInfo = new DialogMetaInfo();
		
		languageKeys = new List<String>();
		languageValues = new List<DialogLanguage>();
		
		this.languages = new Dictionary<String, DialogLanguage>();
	}
	
	public DialogRoot(String mapName, String scenarioName) : this()
	{
		this.mapName = mapName;
		this.scenarioName = scenarioName;
	}
	
	#region Conversions
	
	/// <summary>
	/// The dictionary is rebuilt from the lists first, then each language from its own lists. The
	/// language objects are the same ones held in languageValues, not copies. A values list shorter
	/// than the keys list, or a repeated key, makes this throw.
	/// </summary>
	public void ToCSharpData()
	{
		languages.Clear();
		
		for (Int32 i = 0; i < languageKeys.Count; ++i)
		{
			languages.Add(languageKeys[i], languageValues[i]);
		}
		
		foreach (var language in languages.Values)
		{
			language.ToCSharpData();
		}
		
		metaInfo.ToCSharpData();
	}
	
	public void ToUnityData()
	{
		metaInfo.ToUnityData();
		
		// Fresh lists are assigned rather than cleared, so lists handed out earlier keep their old
		// contents.
		languageKeys = new List<String>();
		languageValues = new List<DialogLanguage>();
		foreach (var languageKey in languages.Keys)
		{
			languageKeys.Add(languageKey);
			languageValues.Add(languages[languageKey]);

			languages[languageKey].ToUnityData();
		}
	}
	
	#endregion
}
