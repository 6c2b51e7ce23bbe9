/*
 * Searches depth-first through a tree of ArrayList and Hashtable nodes, such as parsed JSON, for
 * the first entry whose key's string equals the given key. The object overload dispatches on the
 * runtime type, and an entry checks its own key before it searches its value. Leaf values and
 * misses return null.
 */
using System.Collections;
using UnityEngine;

public class JSONReader : MonoBehaviour {
	public static object SearchValueForKey(object o, string key){
		if(o is System.Collections.ArrayList)
			return SearchValueForKey((System.Collections.ArrayList)o, key);
		if(o is System.Collections.Hashtable)
			return SearchValueForKey((System.Collections.Hashtable)o, key);
		if(o is System.Collections.DictionaryEntry){
			System.Collections.DictionaryEntry kv = (System.Collections.DictionaryEntry)o;
			// A matching key whose value is null cannot be told apart from a miss, so the search
			// goes on.
			if(kv.Key.ToString()==key)
				return kv.Value;
			return SearchValueForKey(kv.Value,key);
        }
		return null;
	}
	public static object SearchValueForKey(System.Collections.ArrayList al, string key){
		foreach(object o in al){
			object obj = SearchValueForKey(o, key);
			if(obj!=null)
				return obj;
		}
		return null;
	}
	public static object SearchValueForKey(System.Collections.Hashtable ht, string key){
		// Hashtable order is not fixed, so when the key appears in more than one place, which
		// match is returned is not fixed either.
		foreach(System.Collections.DictionaryEntry o in ht){
			object obj = SearchValueForKey(o, key);
			if(obj!=null)
				return obj;
		}
		return null;
	}
}
