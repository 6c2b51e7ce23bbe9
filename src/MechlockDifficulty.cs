/*
 * Holds one difficulty level's game time and alarm rotation factor, both set through the
 * constructor.
 */
using System;

[Serializable]
public class MechlockDifficulty
{
	public float gameTime;
	public float alarmRotationFactor;
	
	public MechlockDifficulty( float time, float rotFactor )
	{
		gameTime = time;
		alarmRotationFactor = rotFactor;
	}
}
