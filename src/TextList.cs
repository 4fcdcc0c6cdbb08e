/*
 * Builds a string table addressed by integer index from index/value pairs, which are either parsed
 * from JSON through the JsonMapper wrapper or passed in directly, and returns entries plain or
 * formatted.
 */
using System.Collections.Generic;

public class TextList
{
	[System.Serializable]
	public class TextPair
	{
		public int index;
		public string value;
	}

	private string[] textList;

	public TextList(string json)
	{
		TextPair[] textPairArray = JsonMapper.ToObject<TextPair[]>(json);
		Setup(textPairArray);
	}

	public TextList(TextPair[] textPairs)
	{
		Setup(textPairs);
	}

	public void Setup(TextPair[] textPairs)
	{
		int maxIndex = 0;
		var textDictionary = new Dictionary<int, string>();

		foreach (TextPair textPair in textPairs)
		{
			textDictionary.Add(textPair.index, textPair.value);
			maxIndex = System.Math.Max(maxIndex, textPair.index);
		}

		// The array spans 0 to the highest index, so gaps stay null: indices {0, 3} give length 4,
		// with slots 1 and 2 null. A repeated index throws in Add, and a negative index throws
		// when it is stored.
		textList = new string[maxIndex + 1];

		foreach (int key in textDictionary.Keys)
		{
			textList[key] = textDictionary[key];
		}
	}

	public string GetText(int index)
	{
		string value = null;
		if (index < textList.Length)
		{
			value = textList[index];
		}
		return value;
	}

	public string GetFormatText(int index, params object[] args)
	{
		string value = null;
		string format = GetText(index);
		if (format != null)
		{
			value = string.Format(format, args);
		}
		return value;
	}
}
