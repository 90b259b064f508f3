using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's text table, read from Resources/TextRes.txt: one text a line, "GROUP ID text", with \n
/// for a line break.
/// </summary>
public class TextResLang
{
	static TextResLang _instance;
	Dictionary<string, string> _texts = new Dictionary<string, string>();

	public static TextResLang textResInstance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new TextResLang();
				TextAsset asset = Resources.Load<TextAsset>("TextRes");
				foreach (string line in asset.text.Split('\n'))
				{
					string[] parts = line.TrimEnd('\r').Split(new[] { ' ' }, 3);
					if (parts.Length == 3 && !parts[0].StartsWith("#"))
					{
						_instance._texts[parts[0] + " " + parts[1]] = parts[2].Replace("\\n", "\n");
					}
				}
			}
			return _instance;
		}
	}

	public static string get(GameConfig.TextResGroupEnum group, int id)
	{
		return textResInstance.getText(group, id);
	}

	/// <summary>The text, or "GROUP ID" when the table has none.</summary>
	public string getText(GameConfig.TextResGroupEnum group, int id)
	{
		string key = group + " " + id;
		string text;
		return _texts.TryGetValue(key, out text) ? text : key;
	}
}
