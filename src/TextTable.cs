/*
 * Maps string keys to text from key/value pairs, which are either parsed from JSON or passed in,
 * and returns null for unknown keys.
 */
using System.Collections.Generic;

public class TextTable
{
	[System.Serializable]
	public class TextPair
	{
		public string key;
		public string value;
	}

	private Dictionary<string, string> textDictionary;

	public TextTable(string json)
	{
		TextPair[] textPairArray = JsonMapper.ToObject<TextPair[]>(json);
		Setup(textPairArray);
	}

	public TextTable(TextPair[] textPairs)
	{
		Setup(textPairs);
	}

	private void Setup(TextPair[] textPairs)
	{
		textDictionary = new Dictionary<string, string>();

		foreach (TextPair textPair in textPairs)
		{
			// When a key repeats, the first value is kept and later ones are ignored.
			if (false == textDictionary.ContainsKey(textPair.key))
			{
				textDictionary.Add(textPair.key, textPair.value);
			}
			else
			{
			}
		}
	}

	public string GetText(string key)
	{
		string value = null;

		if (textDictionary.TryGetValue(key, out value) == false)
		{
			value = null;
		}

		return value;
	}

	public string GetFormatText(string key, params object[] args)
	{
		string value = GetText(key);
		
		if (value == null)
		{
			return null;
		}
		
		// Errors from string.Format, such as a placeholder with no matching argument, propagate to
		// the caller.
		string format = string.Format(value, args);

		return format;
	}
}
