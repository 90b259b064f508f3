using System.Collections.Generic;
using System.Text;

/// <summary>
/// The saved game as plain text a user can read: one "key=value" a line; a key may repeat (one line
/// for each item, character, ...).
/// </summary>
public class SaveSerializer
{
	StringBuilder _text = new StringBuilder();

	public void append(string key, object value)
	{
		_text.Append(key).Append('=').Append(value).Append('\n');
	}

	public override string ToString()
	{
		return _text.ToString();
	}

	/// <summary>The values of each key, in the order they were written.</summary>
	public static Dictionary<string, List<string>> read(string text)
	{
		Dictionary<string, List<string>> values = new Dictionary<string, List<string>>();
		foreach (string line in text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq <= 0)
			{
				continue;
			}
			string key = line.Substring(0, eq);
			if (!values.ContainsKey(key))
			{
				values[key] = new List<string>();
			}
			values[key].Add(line.Substring(eq + 1));
		}
		return values;
	}
}
