/*
 * Plays an AudioClip through AudioSource components that it creates on demand. A static dictionary
 * holds one shared ManagedClip per clip, so every play of that clip counts toward a single
 * concurrency limit. Each play goes through CreateSource, which refuses once the limit is reached,
 * and then MakeSourceForObject, which configures the source and records it in two parallel lists,
 * sources and continuous, whose indices must always stay aligned. One-shot plays start a coroutine
 * that removes the source once it stops, while looping sources stay tracked until CleanUp or
 * OnDisable drops them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ManagedClip: EnableCallbacks, ManagedAudioSet {
	public static float defaultMinDistance = 6.0f;
	public static float defaultMaxDistance = 16.0f;
	public static float defaultDopplerLevel;
	
	private static AudioListener _listener;
	public static AudioListener listener {
		get {
			// The distance formulas use the listener as the reference point.
			// Most just attach it to the main camera, but that isn't strictly necessary.
			if (_listener == null || !_listener) {
				// The extra !_listener test catches a listener whose object was destroyed, since
				// Unity's overloaded bool reports it as false; the lookup can still return null
				// when no AudioListener exists, which CreateSource handles.
				_listener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
			}
			return _listener;
		}
	}
	
	private static Dictionary<AudioClip, ManagedClip> _clips;
	
	private float volume = 1.0f;
	private float pitch = 1.0f;
	private List<AudioSource> _sources;
	public List<AudioSource> sources {
		get { return _sources; }
	}
	
	/// <summary>
	/// -1 means unlimited; any negative value does the same, because SetupSource only applies
	/// limits of zero or more.
	/// </summary>
	private int _limit = -1;
	public int concurrencyLimit {
		get { return _limit; }
		set { _limit = value; }
	}
	
	public float minDistance;
	public float maxDistance;
	public float dopplerLevel;
	
	/// <summary>
	/// Parallel to _sources: entry i is true when source i was created persistent, so every add and
	/// remove touches both lists at the same index.
	/// </summary>
	private List<bool> continuous;
	
	private static Enabler _enabler;
	private static Enabler enabler {
		get {
			if (_enabler == null){
				GameObject em = new GameObject("Enabler");
				_enabler = em.AddComponent<Enabler>();
			}
			return _enabler;
		}
	}
	
	public float desiredVolume {
		get { return volume; }
		set {
			volume = value;
			Channels.Update(this);
		}
	} 
	
	private Channel _id;
	public Channel channel {
		get { return _id; }
		set { _id = value; }
	}

	// Stuff from the clip itself.
	private AudioClip _clip;
	public AudioClip clip {
		get { return _clip; }
	}
	
	public bool isRunning {
		get {
			foreach(AudioSource aus in _sources) {
				if (aus.isPlaying) {
					return true;
				}
			}
			return false;
		}
	}
	
	// Private constructors. Everything should use the static ones.
	private ManagedClip() {}
	private ManagedClip(AudioClip c, float vol, float pit) {
		_clip = c;
		volume = vol;
		pitch = pit;
		
		// Defaults are copied once here, so changing the static defaults later only affects clips
		// created afterwards, and changing these fields only affects sources made afterwards.
		minDistance = defaultMinDistance;
		maxDistance = defaultMaxDistance;
		dopplerLevel = defaultDopplerLevel;
		
		_sources = new List<AudioSource>();
		continuous = new List<bool>();
		
		enabler.Add(this);
		
		Channels.Register(this);
	}

	public static Dictionary<AudioClip, ManagedClip> allClips {
		get {
			// Class-level state, static initializers are hell.
			if (_clips == null) {
				_clips = new Dictionary<AudioClip, ManagedClip>();
			}
			return _clips;
		}
	}
	
	// Constructor (public)
	public static ManagedClip CreateClip(AudioClip clip){
		return CreateClip(clip, 1.0f, 1.0f);
	}
	
	public static ManagedClip CreateClip(AudioClip clip, float vol){
		return CreateClip(clip, vol, 1.0f);
	}
	
	public static ManagedClip CreateClip(AudioClip clip, float vol, float pit){
		// An existing entry is returned as is, so vol and pit only take effect when the entry is
		// first made; its lists are pruned of destroyed sources first.
		if (allClips.ContainsKey(clip)) {
			ManagedClip mc = allClips[clip];
			mc.CleanSources();
			return mc;
		} else {
			ManagedClip mc = new ManagedClip(clip, vol, pit);
			allClips.Add(clip, mc);
			return mc;
		}
	}
	
	private void CleanSources() {
		var destroyed = new List<AudioSource>();
		// !aus uses Unity's destroyed-object test; removals are collected first because a list
		// cannot be changed while it is being enumerated.
		foreach(AudioSource aus in sources) {
			if (!aus) destroyed.Add(aus);
		}
		foreach(AudioSource aus in destroyed) {
			int ind = sources.IndexOf(aus);
			sources.RemoveAt(ind);
			continuous.RemoveAt(ind);
		}
	}
	
	public void OnEnable() { /* Nothing */ }
	
	public void OnDisable() {
		// Keeps only the persistent sources tracked; the others are dropped from the lists without
		// being destroyed here, so they no longer count toward the limit.
		var destroyed = new List<AudioSource>();
		for(int i = 0; i < sources.Count; i++) {
			if (continuous[i]) destroyed.Add(sources[i]);
		}
		
		sources.Clear();
		continuous.Clear();
		
		foreach(AudioSource aus in destroyed) {
			sources.Add(aus);
			continuous.Add(true);
		}
	}

	// Returns false if the concurrency limit is reached.
	private bool SetupSource() {
		// Counts every tracked source, including ones that have stopped but have not yet been
		// cleaned up; with a limit of 2 and two tracked sources, a third play returns null.
		if (_limit >= 0 && sources.Count >= _limit) {
			return false;
		}
		return true;
	}
	
	private AudioSource CreateSource(Vector3 where, float volume, float pitch, bool persistent) {
		if (!SetupSource()) {
			return null;
		}
		
		GameObject o = new GameObject("temp_audio");
		o.transform.position = where;
		return MakeSourceForObject(o, volume, pitch, persistent);
	}
	
	private AudioSource CreateSource(GameObject where, float volume, float pitch, bool persistent) {
		if (!SetupSource()) {
			return null;
		}
		
		// A null target falls back to the listener's GameObject, so the source sits at the
		// listener and, when persistent, that whole object is kept across loads.
		if (where == null) {
			if (listener != null) {
				where = listener.gameObject;
			} else {
				// No place to put AudioSource; can't play this sound.
				return null;
			}
		}
		return MakeSourceForObject(where, volume, pitch, persistent);
	}
	
	private AudioSource MakeSourceForObject(GameObject where, float volume, float pitch, bool persistent) {
		AudioSource speaker = (AudioSource)where.AddComponent(typeof(AudioSource));
		speaker.volume = Channels.VolumeForClip(this, volume);
		speaker.pitch = pitch;
		speaker.minDistance = minDistance;
		speaker.maxDistance = maxDistance;
		speaker.dopplerLevel = dopplerLevel;
		speaker.clip = clip;
		speaker.playOnAwake = false;
		if (persistent) {
			Object.DontDestroyOnLoad(where);
		}
		sources.Add(speaker);
		continuous.Add(persistent);
		return speaker;
	}
	
	System.Collections.IEnumerator CleanupAfterPlay(AudioSource src) {
		// Polls once per frame while the source plays; CleanUp then removes it from the lists and
		// destroys only the AudioSource component, leaving the object it was added to.
		while(src && src.isPlaying) {
			yield return null;
		}
		CleanUp(src);
	}
	
	System.Collections.IEnumerator CleanupObjectAfterPlay(AudioSource src) {
		while(src && src.isPlaying) {
			yield return null;
		}
		// The temporary object made by the Vector3 overload is destroyed as well, after CleanUp
		// has removed the source from the lists.
		CleanUp(src);
		if (src) {
			Object.Destroy(src.gameObject);
		}
	}
	
	// Interface
	public void SetLimit(int limit) {
		_limit = limit;
	}
	
	// Play-once things.
	// These will attempt to destroy themselves once they are done playing.
	// "Where" is the associated GameObject. If null, the listener's object is used.
	public AudioSource PlayOnce() {
		return PlayOnce(null, volume, pitch);
	}
	public AudioSource PlayOnce(float volume) {
		return PlayOnce(null, volume, pitch);
	}
	public AudioSource PlayOnce(float volume, float pitch) {
		return PlayOnce(null, volume, pitch);
	}
	public AudioSource PlayOnce(GameObject where, float volume) {
		return PlayOnce(where, volume, pitch);
	}
	public AudioSource PlayOnce(GameObject where) {
		return PlayOnce(where, volume, pitch);
	}
	public AudioSource PlayOnce(GameObject where, float volume, float pitch) {
		AudioSource speaker = CreateSource(where, volume, pitch, false);
		if (speaker != null) {
			speaker.Play();
			// Starting the cleanup coroutine right after Play means the source leaves tracking
			// once it stops, which frees a concurrency slot.
			Coroutines.Run(CleanupAfterPlay(speaker));
		}
		return speaker;
	}
	// At a certain point in space.
	// The temporary object is destroyed when the source has finished playing.
	public AudioSource PlayOnce(Vector3 pos, float volume) {
		return PlayOnce(pos, volume, pitch);
	}
	public AudioSource PlayOnce(Vector3 pos) {
		return PlayOnce(pos, volume, pitch);
	}
	public AudioSource PlayOnce(Vector3 pos, float volume, float pitch) {
		AudioSource speaker = CreateSource(pos, volume, pitch, false);
		if (speaker != null) {
			speaker.Play();
			Coroutines.Run(CleanupObjectAfterPlay(speaker));
		}
		return speaker;
	}
	
	// Repeated Sounds
	// Clip gets deleted if the target is deleted (doesn't work for World clip).
	// "Persistance" specifies whether to cross-load levels.
	// "Where" is the associated GameObject. If null, the clip will be played at the
	// listener's location.
	
	public AudioSource PlayLooping() {
		return PlayLooping(null, false);
	}
	public AudioSource PlayLooping(bool persistent) {
		return PlayLooping(null, persistent);
	}
	public AudioSource PlayLooping(GameObject where) {
		return PlayLooping(where, false);
	}
	public AudioSource PlayLooping(GameObject where, bool persistent) {
		AudioSource speaker = CreateSource(where, volume, pitch, persistent);
		if (speaker != null) {
			// No cleanup coroutine is started for loops; the caller keeps the returned source and
			// ends it with CleanUp.
			speaker.loop = true;
			speaker.Play();
		}
		return speaker;
	}
	// "Where" specifies a position in space.
	// This creates a new GameObject to hold the source.
	public AudioSource PlayLooping(Vector3 where) {
		AudioSource speaker = CreateSource(where, volume, pitch, false);
		if (speaker != null) {
			speaker.loop = true;
			speaker.Play();
		}
		return speaker;
	}
	
	public void CleanUp(AudioSource aus) {
		if (aus) {
			// A source that this clip did not create is still destroyed, but the lists are left
			// untouched when IndexOf returns -1.
			int ind = sources.IndexOf(aus);
			if (ind >= 0) {
				sources.RemoveAt(ind);
				continuous.RemoveAt(ind);
			}
			Object.Destroy(aus);
		}
	}
	
	public Coroutine FadeVolumeFor(AudioSource aus, float to, float duration) {
		return channel.FadeSingleSource(this, aus, to, duration);
	}
}
