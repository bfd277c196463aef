/*
 * Loads an item table from a Resources text asset. Each line maps an item name to a store ID and a
 * repeat flag, and `Get` looks entries up by name. Instances come only from `Load`, since `Parse`
 * is what fills the array.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class IAPConfig
{
    public class ItemID
    {
        public readonly string name;
        public readonly string iapID;
        public readonly bool isRepeated;

        public ItemID(string name, string id, bool isRepeated)
        {
        	this.name = name;
            this.iapID = id;
            this.isRepeated = isRepeated;
        }
    }

    ItemID[] itemIDs;

    public static IAPConfig Load()
    {
        return Load("IAPConfig");
    }

    public static IAPConfig Load(string name)
    {
        // A missing asset leaves `ta` null, and reading its text throws.
        TextAsset ta = (TextAsset)Resources.Load(name, typeof(TextAsset));
        return Parse(ta.text);
    }

	/// <summary>
	/// Exact, case-sensitive match on the first entry; null when absent.
	/// </summary>
	public ItemID Get(string name)
	{
		foreach (ItemID itemID in itemIDs) {
			if (name == itemID.name) {
				return itemID;
			}
		}
		return null;
	}

    static IAPConfig Parse(string content)
    {
    	StringReader reader = new StringReader(content);
    	List<ItemID> ids = new List<ItemID>();
    	while (true) {
			string line = reader.ReadLine();
			if (line != null) {
				ids.Add(ParseEntry(line));
			} else {
				break;
			}
		}
		return new IAPConfig() { itemIDs = ids.ToArray() };
    }

    static string StripComment(string line)
    {
    	int idx = line.IndexOf('#');
    	if (idx == -1) {
    		return line;
    	}
    	return line.Substring(0, idx);
    }

    /// <summary>
    /// Expects `name, id, flag` with at least three comma-separated fields, each trimmed. A flag of
    /// "0" means not repeated, any other value means repeated. A blank line throws.
    /// </summary>
    static ItemID ParseEntry(string line)
    {
    	string[] frags = line.Split(new char[] { ',' });
		bool isRepeated = frags[2].Trim() == "0" ? false : true;
		return new ItemID(frags[0].Trim(), frags[1].Trim(), isRepeated);
    }
}
