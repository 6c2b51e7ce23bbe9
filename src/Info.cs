/*
 * Holds values under a fixed set of keys from infoIndexes: Start seeds each with an empty string,
 * and the indexer reads null and ignores writes for any other key.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class Info : MonoBehaviour {

	public string[] infoIndexes;

	protected Dictionary<string, object> dict;

	public virtual void Start () {
		dict = new Dictionary<string, object>();
		foreach (string str in infoIndexes) {
			dict.Add(str, string.Empty);
		}
	}

	public object this[string index] {
		get {
			if (dict.ContainsKey(index)) {
				return dict[index];
			} else {
				return null;
			}
		}
		set {
			if (dict.ContainsKey(index)) {
				dict[index] = value;
			}
		}
	}
	
	public string[] GetInfoIndexes () {
		return infoIndexes;
	}

}
