/*
 * Loads up to five named clips into an array indexed by the Sound enum, then plays them once or as
 * loops, keeping one AudioSource per looping sound so it can be stopped later. Initialize must run
 * before any play or stop call.
 */
using System;
using UnityEngine;

[Serializable]
public class MechlockSounds
{
	public enum Sound { None, Alarm, OpenLock, Deadlock, HitBumper, Complete }
	
	public string alarm;
	public string openLock;
	public string deadlock;
	public string hitBumper;
	public string complete;
	
	protected ManagedClip[] clips;
	protected AudioSource[] audioSources;
	
	public void Play( Sound sound )
	{
		if (sound == Sound.None)
			return;

		var clip = clips[(int)sound];
		if (clip != null)
			clip.PlayOnce();
	}
	
	public void PlayLooping( Sound sound )
	{
		// A sound that is already looping is not started again; StopLooping clears its slot so it
		// can be restarted.
		if (sound == Sound.None || audioSources[(int) sound] != null)
			return;
		
		var clip = clips[(int)sound];
		if (clip != null)
			audioSources[(int) sound] = clip.PlayLooping();
	}
	
	public void StopLooping( Sound sound )
	{
		if ((sound == Sound.None) || (audioSources[(int) sound] == null))
			return;
			
		audioSources[(int) sound].Stop();
		audioSources[(int) sound] = null;
	}

	protected ManagedClip LoadSound( string name )
	{
		// An empty name leaves the slot null, which Play and PlayLooping then skip.
		if (name.Length > 0)
		{
			return (ManagedAudio.GetClip( name ));
		}
		return (null);
	}
	
	public void Initialize( )
	{
		// Six slots, one for each Sound value including None.
		audioSources  = new AudioSource[6];
		clips = new ManagedClip[6];

		clips[(int) Sound.None] = null;
		clips[(int) Sound.Alarm] = LoadSound( alarm );
		clips[(int) Sound.OpenLock] = LoadSound( openLock );
		clips[(int) Sound.Deadlock] = LoadSound( deadlock );
		clips[(int) Sound.HitBumper] = LoadSound( hitBumper );
		clips[(int) Sound.Complete] = LoadSound( complete );
	}
}
