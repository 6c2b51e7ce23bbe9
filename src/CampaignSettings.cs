/*
 * Plain data holder for campaign progress: total experience, construction speed, status per level
 * key, and a list of construct names.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignSettings
{
    public float totalExperience;
    public float constructSpeed;
    public Dictionary<string, LevelStatus> stati = new Dictionary<string, LevelStatus>();
    public List<string> constructs = new List<string>();
}
