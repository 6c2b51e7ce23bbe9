/*
 * At start, sets two fixed Info entries: the high-score flag to true and the experience to 500.
 */
using UnityEngine;

public class GLMissionInfo : Info
{

    public override void Start()
    {
        base.Start();

        this["IsHighScore"] = true;
        this["ExperienceCollected"] = 500.ToString();
    }
}
