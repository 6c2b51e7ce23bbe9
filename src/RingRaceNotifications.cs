/*
 * Turns score notifications into translated text. Each kind picks a random message key from its
 * inspector list and translates it under the topic. For good and bad rings the signed experience
 * amount is inserted before the base class shows the text.
 */
using UnityEngine;

public class RingRaceNotifications : SimpleNotifications {
	public enum Notification
	{
		None,
		GoodRing,
		BadRing,
		HitRing
	}
	
	public string topic = "ringrace";
	
	public string[] goodRingMessages;
	public string[] badRingMessages;
	public string[] hitRingMessages;
	
	protected Translator translator;
	
	
	public override void Start ()
	{
		base.Start();
		translator = Languages.GetTranslator(topic);
	}

	string Msg(string[] msgs, float xp)
	{
		// The format "+0;-0" always gives a sign: 25 becomes "+25", -15 becomes "-15" and 0
		// becomes "+0".
		return translator.TranslateReplace((string)Utils.PickRandom(msgs), new string[] { xp.ToString("+0;-0") });
	}
	string Msg(string[] msgs)
	{
		return translator.Translate((string)Utils.PickRandom(msgs));
	}
	
	public void ShowNotification(Notification n, float xp, bool force)
	{
		// None has no case here, so nothing is shown for it.
		switch (n) {
		case Notification.GoodRing:
			ShowNotification(Msg(goodRingMessages, xp), force);
			break;
		case Notification.BadRing:
			ShowNotification(Msg(badRingMessages, xp), force);
			break;
		case Notification.HitRing:
			ShowNotification(Msg(hitRingMessages), force);
			break;
		}
	}
}
