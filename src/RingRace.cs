/*
 * Central scoring for the ring race. One instance registers itself in Awake, and the static
 * methods read its inspector settings through it, so they work only after that Awake. HandleEvent
 * turns a score event into experience added to the player's CharacterStats, plus an optional sound
 * and an optional notification showing the amount.
 */
using UnityEngine;

public class RingRace : MonoBehaviour {
	
	public enum ScoreEvent { 
		EnterRingOn, EnterRingOff, MissRing, HitFrame, EvadedOffRings
	}
	
	public enum ColorType {
		RingOn, RingOff, CompletionRing
	}
	
	/// <summary>
	/// Set in Awake; if several exist, the last RingRace to wake is used.
	/// </summary>
	protected static RingRace instance;
	
	public Color ringOnColor;
	public Color ringOffColor;
	public Color ringCompleteColor;
	
	public float ringOnScore = 25;
	public float ringOffScore = -15;
	public float missRingScore = -10;
	public float hitFrameScore = -5;
	public float evadeOffRingsScore;
	public bool scoreAlwaysPositive = true;
	public bool scoreAlwaysAboveStartAmount = false;
	
	public bool immediateScoreSave = true;
	
	public float cameraShakeForce = 10;
	
	public string enterRingOnSound = "playerpickupexperiencepoints";
	public string enterRingOffSound = "constructoverheat";
	public string hitFrameSound = "ringmissed";
	
	public string missRingSound;
	public string evadedOffRingsSound;
	
	public bool forceNotifications = true;
	public RingRaceNotifications notification;
	
	/// <summary>
	/// Set at Start to the player's experience plus the stored total experience.
	/// </summary>
	protected static float score;
	protected static float startScore;
	
	protected ManagedClip snd_enterRingOn;
	protected ManagedClip snd_enterRingOff;
	protected ManagedClip snd_hitFrame;
	protected ManagedClip snd_missRing;
	protected ManagedClip snd_evadedOffRings;
	
	private void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// A null or empty name leaves the clip null, so PlaySound stays silent for that event.
	/// missRingSound and evadedOffRingsSound have no default, so they play only when set in the
	/// inspector.
	/// </summary>
	private void InitSound(ref ManagedClip clip, string name)
	{
		if (name == null || name.Length == 0) return;
		clip = ManagedAudio.GetClip(name);
	}
	
	private void Start()
	{
		// Needs a Player-tagged object with CharacterStats when the scene starts.
		startScore = GameObject.FindWithTag("Player").GetComponent<CharacterStats>().experience + GameSettings.GetTotalExperience();
		score = startScore;
		
		InitSound(ref snd_enterRingOn, enterRingOnSound);
		InitSound(ref snd_enterRingOff, enterRingOffSound);
		InitSound(ref snd_hitFrame, hitFrameSound);
		
		InitSound(ref snd_missRing, missRingSound);
		InitSound(ref snd_evadedOffRings, evadedOffRingsSound);
	}
	
	public static RingRace Instance { get {  return instance; } }
	public static float Score { get { return score; } }
	public static float CameraShakeForce { get { return instance.cameraShakeForce; } }
	
	public static Color GetColor(ColorType c)
	{
		switch (c) 
		{	
		case ColorType.RingOn: return instance.ringOnColor;
		case ColorType.RingOff: return instance.ringOffColor;
		case ColorType.CompletionRing: return instance.ringCompleteColor;	
		}
		// Reached only for values outside the three named colour types.
		return Color.black;
	}
	
	public static Color GetRingStateColor(bool on)
	{
		return on ? instance.ringOnColor : instance.ringOffColor;
	}
	
	/// <summary>
	/// MissRing and EvadedOffRings map to None, for which RingRaceNotifications shows nothing.
	/// </summary>
	private static RingRaceNotifications.Notification ScoreEventToNotification(ScoreEvent e)
	{
		switch (e) {
		case ScoreEvent.EnterRingOn: return RingRaceNotifications.Notification.GoodRing;
		case ScoreEvent.EnterRingOff: return RingRaceNotifications.Notification.BadRing;
		case ScoreEvent.HitFrame: return RingRaceNotifications.Notification.HitRing;
		default: return RingRaceNotifications.Notification.None;
		}
	}
	
	public static void HandleEvent(ScoreEvent e, bool playSound, bool showNotification)
	{
		HandleEvent(e, 1, playSound, showNotification);
	}
	/// <summary>
	/// The amount shown is the one actually added after scaling: EnterRingOn at scale 0.4 with
	/// ringOnScore 25 adds and shows +10.
	/// </summary>
	public static void HandleEvent(ScoreEvent e, float scoreScale, bool playSound, bool showNotification)
	{
		float xp = AddScore(e, scoreScale);
		
		if (playSound) PlaySound(e, null);
		if (showNotification) instance.notification.ShowNotification(ScoreEventToNotification(e), xp, instance.forceNotifications);
	}
	
	/// <summary>
	/// The at argument chooses a positioned play, but every caller in this class passes null.
	/// </summary>
	private static void PlaySound(ScoreEvent e, GameObject at)
	{
		ManagedClip m = null;
		
		switch (e) {
		case ScoreEvent.EnterRingOn: m = instance.snd_enterRingOn; break;
		case ScoreEvent.EnterRingOff: m = instance.snd_enterRingOff; break;
		case ScoreEvent.MissRing: m = instance.snd_missRing; break;
		case ScoreEvent.HitFrame: m = instance.snd_hitFrame; break;
		case ScoreEvent.EvadedOffRings: m = instance.snd_evadedOffRings; break;
		}
		
		if (m != null) {
			if (at != null) m.PlayOnce(at);
			else m.PlayOnce();
		}
	}
	private static void PlaySound(ScoreEvent e)
	{
		PlaySound(e, null);
	}
	
	private static float AddScore(ScoreEvent e)
	{
		return AddScore(e, 1);
	}
	/// <summary>
	/// The event picks its configured amount, which is multiplied by scoreScale and added to the
	/// player's experience as it is, negative or not. The amount is returned for display.
	/// </summary>
	private static float AddScore(ScoreEvent e, float scoreScale)
	{
		float amount = 0;
		
		switch (e) {
		case ScoreEvent.EnterRingOn: amount = instance.ringOnScore*scoreScale; break;
		case ScoreEvent.EnterRingOff: amount = instance.ringOffScore*scoreScale; break;
		case ScoreEvent.MissRing: amount = instance.missRingScore*scoreScale; break;
		case ScoreEvent.HitFrame: amount = instance.hitFrameScore*scoreScale; break;
		case ScoreEvent.EvadedOffRings: amount = instance.evadeOffRingsScore*scoreScale; break;
		}
		
		GameObject.FindWithTag("Player").GetComponent<CharacterStats>().AddExperience(amount);
		
		return amount;
	}
}
