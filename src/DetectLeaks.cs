/*
 * On every GUI pass, counts all loaded UnityEngine objects, including assets and inactive ones,
 * grouped by runtime type name. It then draws one label per type. Object here resolves to
 * UnityEngine.Object because System is not imported.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetectLeaks : MonoBehaviour
{
	void OnGUI() {
		var objs = Resources.FindObjectsOfTypeAll(typeof(Object));
		var dict = new Dictionary<string, int>();
		foreach (var o in objs) {
			string name = o.GetType().ToString();
			if (dict.ContainsKey(name))
				dict[name]++;
			else
				dict[name] = 1;
		}

		var valueList = new List<KeyValuePair<string, int>>(dict);
		valueList.Sort(delegate(KeyValuePair<string, int> firstPair, KeyValuePair<string, int> nextPair) {
			// The pair order is swapped in the comparison so the list sorts by count in descending
			// order.
			return nextPair.Value.CompareTo(firstPair.Value);
		});

		foreach (var kv in valueList) {
			GUILayout.Label(kv.Key + ": " + kv.Value);
		}
	}
}
