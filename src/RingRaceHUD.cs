/*
 * Shows a score that eases toward the player's current experience plus the stored total, so
 * changes count up or down smoothly instead of jumping.
 */
using UnityEngine;

public class RingRaceHUD : MonoBehaviour {
	public GUIText score;
	
	protected RingRace ringRace;
	protected Translator translator;
	
	protected float _displayScore;
	
	private CharacterStats stats;
	
	private void Start()
	{
		GameObject p = GameObject.FindWithTag("Player");
		stats = p.GetComponent<CharacterStats>();
		ringRace = (RingRace)GameObject.FindObjectOfType(typeof(RingRace));
		translator = Languages.GetTranslator("ringrace");
		_displayScore = GameSettings.GetTotalExperience();
	}
	
	private void Update()
	{
		// Each frame closes 5 × deltaTime of the gap, about 8% at 60 fps.
		_displayScore += ((stats.experience+GameSettings.GetTotalExperience()) - _displayScore) * 5 * Time.deltaTime;
		score.text = _displayScore.ToString("f0");
	}
}
