using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Stars out listed words in player text. The word list is a text resource with one word a line;
/// blank lines and lines starting with '#' are skipped.
/// </summary>
public class CrabFilter
{
	List<string> words = new List<string>();

	/// <summary>
	/// Replaces the current list. A missing resource leaves the list empty.
	/// </summary>
	public void Load(string resourceName)
	{
		words.Clear();
		TextAsset ta = Resources.Load(resourceName, typeof(TextAsset)) as TextAsset;
		if (ta == null) {
			Debug.LogWarning("CrabFilter: word list " + resourceName + " not found");
			return;
		}

		StringReader reader = new StringReader(ta.text);
		string line;
		while ((line = reader.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) {
				continue;
			}
			words.Add(line);
		}
	}

	/// <summary>
	/// Every occurrence of a listed word, in any letter case, becomes one '*' per character.
	/// </summary>
	public string Filter(string text)
	{
		if (string.IsNullOrEmpty(text)) {
			return text;
		}

		bool[] hidden = new bool[text.Length];
		foreach (string word in words) {
			int idx = text.IndexOf(word, StringComparison.OrdinalIgnoreCase);
			while (idx != -1) {
				for (int i = 0; i < word.Length; i++) {
					hidden[idx + i] = true;
				}
				idx = text.IndexOf(word, idx + 1, StringComparison.OrdinalIgnoreCase);
			}
		}

		char[] chars = text.ToCharArray();
		for (int i = 0; i < chars.Length; i++) {
			if (hidden[i]) {
				chars[i] = '*';
			}
		}
		return new string(chars);
	}
}
