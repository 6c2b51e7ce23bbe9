/*
 * Holds the serializable settings for one weapon construct: HUD icon, prefabs, animation
 * definitions, cooldown tuning, name keys and experience cost. The damage per strike is derived
 * from damagePerSecond and the real play time of the construct's first animation on the player.
 */
using UnityEngine;

[System.Serializable]
public class LanveTixConstruct
{
	
	// The texture for the hud icon
    public Texture2D icon;

	public int level = 1;

	public float damagePerSecond = 20.0f;
	private float _damage;
	private float _dps;
	private float _rof;
	
	public GameObject weaponPrefab;
	public GameObject projectilePrefab;
	public AnimationDefinition[] animationDefinitions;
	
	public float cooldownDuration = 5.0f;
	public float cooldownSize = 1.0f;
	public float cooldownGain = 0.1f;
	public float cooldownDrop = 0.01f;
	
	public int hudIndex;

    public float _experienceCost;

    public string constructNameKey;
    public string constructDescriptionKey;

	public string soundName;
	
	private bool _owned;

    public bool playStrikeAnimation;
    public bool blockMovement;

	// Extra Behavior Definitions
	public bool attachToHand;
    
    public bool addForce;
    
    public bool owned
    {
        get
        {
            return _owned;
        }
		set
		{
			_owned = value;
		}
    }

    public float damage
    {
        get
        {
            return _damage;
        }
		set
		{
			this._damage = value;
		}
    }

    public float experienceCost
    {

        get
        {
            // The global modifier is applied on every read, so a base cost of 100 with a modifier
            // of 1.5 reads as 150.
            return this._experienceCost * GameSettings.GetExperienceModifier();
        }
    }
  
    public float dps
    {
        get
        {
            return damagePerSecond;
        }
        // Setting through this property recomputes damage; writing damagePerSecond directly does
        // not.
        set
        {
            damagePerSecond = value;
            RecalculateDamage();
        }
    }

    /// <summary>
    /// Damage per strike is damagePerSecond times the playback time of the first animation
    /// definition: a 1.2 s clip at base speed 2 plays in 0.6 s, so 20 dps gives 12. It needs a
    /// non-empty animationDefinitions array and a Player-tagged object whose Animation holds that
    /// clip.
    /// </summary>
    public void RecalculateDamage()
    {

        AnimationDefinition animDef = animationDefinitions[0];

        string animationName = animDef.name;
        GameObject player = GameObject.FindWithTag("Player");
        Animation anim = player.GetComponentInChildren<Animation>();
        AnimationState state = anim[animDef.name];
        float length = state.length;

        AnimationProperties animProps = player.GetComponentInChildren<AnimationProperties>();
        float normalSpeed = animProps.GetBaseSpeed(animationName);

        length = length / normalSpeed;

        damage = dps * length;

    }
}
