/*
 * Keyed list of sound entries, each naming a ManagedClip that is resolved in Start. Keys may
 * repeat: Play, PlayLooping and StopLooping act on every entry with the key, while Find, the
 * string indexer, Remove and ChangeKey use only the first match. Add by key keeps the list sorted,
 * but adding a SoundData object or changing a key does not re-sort.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SoundData
{
	public string 		key = string.Empty;
	public string		clipName = string.Empty;
	public ManagedClip	clip;
	public AudioSource	audioSource;
	public bool			expand = false;
	
	public SoundData(string key, string name)
	{
		this.key = key;
		this.clipName = name;
	}
}

public class SoundCollection : MonoBehaviour
{
	public List<SoundData>	data = null;
	
	/// <summary>
	/// Guarantees a non-null list for code that runs before serialized data is assigned.
	/// </summary>
	public SoundCollection()
	{
		if (data == null)
			data = new List<SoundData>();
	}

	void Start()
	{
		foreach(SoundData s in data)
		{
			s.clip = ManagedAudio.GetClip(s.clipName);
		}
	} 
	
	public void Play(string key)
	{
		Play (key, null);
	}
	
	public void Play(string key, GameObject at)
	{
		SoundData[] soundList = FindAll(key);
		
		foreach(SoundData s in soundList)
		{
			{
				if (s != null && s.clip != null)
				{
					if (at != null)
						s.clip.PlayOnce(at);
					else
						s.clip.PlayOnce();

				}
			}
		}		
	}
	
	public void PlayLooping(string key)
	{
		SoundData[] soundList = FindAll(key);

		foreach(SoundData s in soundList)
		{
			if (s != null && s.clip != null)
			{
				// Each entry remembers its own looping source so StopLooping can end it later. A
				// second PlayLooping replaces the stored reference.
				s.audioSource = s.clip.PlayLooping();
			}
		}
	}
	
	public void StopLooping(string key, bool immediate)
	{
		SoundData[] soundList = FindAll(key);

		foreach(SoundData s in soundList)
		{
			if (s != null && s.audioSource != null)
			{
				// A non-immediate stop only clears the loop flag, so the current pass plays out.
				// The reference is dropped either way.
				if (immediate)
					s.audioSource.Stop();
				else
					s.audioSource.loop = false;
				
				s.audioSource = null;
			}
		}	
	}
	
	// accessors
	
	public int Count
	{
		get {return data.Count;}
	}
	
	public List<SoundData> Data
	{
		get {return data;}
	}
	
	public SoundData this[int index]
	{
		get {return data[index];}
	}
	
	public SoundData this[string key]
	{
		get {return Find(key);}
	}
	
	// finds sound data in the collection
	
	public SoundData Find(string key)
	{
		// Keys are compared with string.Compare, and the first entry whose result is zero is
		// returned.
		return data.Find(delegate(SoundData s)
		{
			return string.Compare(s.key,key) == 0;
		});

	}
	
	public SoundData[] FindAll(string key)
	{
		return data.FindAll(delegate(SoundData s)
		{
			return string.Compare(s.key,key) == 0;
		}).ToArray();
	}
	
	// sorting
	
	protected static int CompareSoundData(SoundData a, SoundData b)
	{
		return string.Compare(a.key,b.key);
	}
	
	public void Sort()
	{
		data.Sort(CompareSoundData);
	}
	
	// sound adding
	
	public SoundData Add(string key)
	{
		return Add (key, string.Empty);
	}

	public SoundData Add(string key, string clipName)
	{
		SoundData s = new SoundData(key, clipName);
		data.Add(s);
		// The whole list is re-sorted by key on every add. Entries added after Start have no clip
		// resolved, and Play skips them.
		Sort();
		return s;
	}
	
	public void Add(SoundData s)
	{
		// Unlike the key overload, this add leaves the list unsorted.
		data.Add(s);
	}
	
	// sound removing
	
	public SoundData Remove(string key)
	{
		// Only the first entry with the key is removed.
		SoundData s = this[key];
		
		if (s != null)
			data.Remove(s);
		
		return s;
	}
	
	// other stuff
	
	public void ChangeKey(string key, string newKey)
	{
		if (string.Compare(key, newKey) == 0)
			return;

		// Only the first entry with the old key is renamed, and the list order is left unchanged.
		SoundData s = this[key];
		if (s != null)
			s.key = newKey;
	}

	public void Clear()
	{
		data.Clear();
	}
}
