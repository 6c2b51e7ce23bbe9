/*
 * Loads a JSON translation table and looks words up in it. The JSON must be an object with
 * "language", "subject" and a nested "dictionary" object; "font" is optional and becomes null when
 * absent. Missing words are echoed back. Numbered placeholders such as <<1>> can be filled
 * afterwards. The Font object is never loaded here and has to be assigned by the caller.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads a .txt JSON asset into an internal string dictionary for translation.
/// </summary>
public class Translator {
	protected Dictionary<string, string> dictionary;

	private string _language;
	private string _subject;
	private string _fontName;
	private Font _font;

	private Translator() {
	}

	public Translator(TextAsset textFile) : this(textFile.text, textFile.name) {
	}

	private Translator(string text) : this(text, "<unnamed>") {
	}

	public Translator(string text, string name) {
		LoadDictionary(text, name);
	}

	public string language { get { return _language; } }
	public string subject { get { return _subject; } }
	public string fontName { get { return _fontName; } }

	protected static Hashtable Parse(string text) {
		object j = JSON.JsonDecode(text);
		if (j == null || !JSON.LastDecodeSuccessful()) {
			// JSON errors are logged with the failing index and text snippet. Null is returned
			// both for JSON errors and for a well-formed object missing a required key.
			Debug.LogError(JSON.GetLastErrorIndex() + ": " + JSON.GetLastErrorSnippet());
		} else if (j is Hashtable) {
			var ht = (Hashtable)j;
			if (ht.Contains("language") && ht.Contains("subject") && ht.Contains("dictionary") && ht["dictionary"] is Hashtable) {
				return ht;
			}
		}

		return null;
	}

	private Dictionary<string, string> MakeDictionary(Hashtable ht) {
		var ret = new Dictionary<string, string>();
		foreach (DictionaryEntry de in ht) {
			// Every value must be a string, or the cast throws.
			ret.Add((string)de.Key, (string)de.Value);
		}
		return ret;
	}

	public void LoadDictionary(string text, string name) {
		var data = Parse(text);
		if (data != null) {
			dictionary = MakeDictionary((Hashtable)(data["dictionary"]));
			_language = (string)data["language"];
			_subject = (string)data["subject"];
			// A missing "font" key gives null from the Hashtable, so fontName is null.
			_fontName = (string)data["font"];
		} else {
			Debug.Log("TextAsset '" + name + "' is invalid!\n\"" + text + "\"\n");
			// The exception means an existing dictionary stays in place when a reload fails.
			throw new Exception ("TextAsset '" + name + "' is invalid!\n\"" + text + "\"\n");
		}
	}

	// returns the string, or echos back the 'word' given if not found.
	public string Translate(string word) {
		if (word == null) {
			return string.Empty;
		}

		if (dictionary == null || !dictionary.ContainsKey(word)) {
			return word;
		}

		return dictionary[word];
	}

	public string TranslateReplace(string word, params string[] replacements) {
		var sb = new StringBuilder(Translate(word));

		for (int i=0; i < replacements.Length; i++) {
			var search = new StringBuilder("<<");
			search.Append(i+1);
			search.Append(">>");
			// Placeholders are 1-based and replaced in order. "<<1>> has <<2>>" with ("Key", "3")
			// gives "Key has 3". Text inserted for <<1>> that contains "<<2>>" is itself replaced
			// by the next step.
			sb.Replace(search.ToString(), replacements[i]);
		}

		return sb.ToString();
	}

	public string MultiTranslateReplace(string word, params string[] replacements) {
		var sb = new StringBuilder(Translate(word));

		for (int i=0; i < replacements.Length; i++) {
			var search = new StringBuilder("<<");
			search.Append(i+1);
			search.Append(">>");
			// Each replacement is looked up first, so keys may be passed and their translations
			// inserted.
			sb.Replace(search.ToString(), Translate(replacements[i]));
		}

		return sb.ToString();
	}

	public void DebugContent() {
		Debug.Log(language + " - " + subject);
		foreach (var kv in dictionary) {
			Debug.Log(kv.Key + " : " + kv.Value);
		}
	}

	public Font font {
		get {
			return _font;
		}
		set {
			_font = value;
		}
	}
}

/// <summary>
/// A struct used for finding neighbouring elements between a time value between them.
/// Provides high, low, and linear [0, 1] fraction neighbouring indexer.
/// Access them by t[0] = ?, t[1] = ? array accessor style. (this must look hideous to anyone not c#)
/// The far left neighbour index is this.low, the far right neighbour index is this.high, and the fractional
/// distance between both is this.fraction. If you're left with low = 2, high = 4, fraction = 0.563, use:
/// float t = Mathf.Lerp(array[low], array[high], fraction);
/// </summary>
public struct ArrayLerp {
	public readonly int low;
	public readonly int high;
	public readonly float fraction;

	/// <summary>
	/// Specify the length of the array, and time from 0.0f - 1.0f
	/// </summary>
	public ArrayLerp(int arraySize, float time) {
		// r is the spacing between samples on the 0..1 scale. With 5 elements and time 0.6: r is
		// 0.25 and time/r is 2.4, so low is 2, high is 3, and fraction is 0.1/0.25 = 0.4. At time
		// 1.0 both indices are 4 and fraction is 0.
		float r = 1.0f / (arraySize - 1);

		this.low = Mathf.Clamp(Mathf.FloorToInt(time / r), 0, arraySize - 1);
		this.high = Mathf.Clamp(Mathf.CeilToInt(time / r), 0, arraySize - 1);
		this.fraction = (time % r) / r;
	}

	/// <summary>
	/// Overridden the auto the array length if you pass it in.. time from 0.0f - 1.0f
	/// </summary>
	public ArrayLerp(Array array, float time) : this(array.Length, time) {
	}

	public ArrayLerp(ArrayList array, float time) : this(array.Count, time) {
	}
}
