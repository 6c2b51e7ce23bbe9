/*
 * Tracks the player's energy, experience and collected orbs, and owns the death-to-respawn path.
 * Rewards arrive through the static AddExperience, which finds the object tagged Player and adds a
 * per-type amount, and through the instance methods, which keep experience at zero or above. Hit
 * scales incoming damage, sends OnHit and, once energy is used up, sends Die. A later GameOver
 * call runs ShowGameOver, which freezes the game under the game-over scene and then calls
 * CleanUpAndGo. CleanUpAndGo either reloads the whole scene or restores the player at spawnAt and
 * resets enemies, pickups and music.
 */
using UnityEngine;
using System.Collections;

public class CharacterStats : MonoBehaviour
{
    public int orbs;
    public float experience;
    /// <summary>
    /// Backing store for tempExperience, which the victory scripts fill with a snapshot of
    /// experience just before reporting the level as finished.
    /// </summary>
    private float _tempExperience;

    /// <summary>
    /// When true, Start overwrites maxOrbs from the number of objects tagged mapCoordinate, scaled
    /// by requiredOrbsModifier.
    /// </summary>
    public bool calculateOrbs;

    public bool immortal;
    public bool invisible;

    public float movementSpeed;

    public string[] hurtSounds;
    protected ManagedClip[] hurtSoundsClips;

    /// <summary>
    /// Per-type reward amounts read by the static AddExperience; each is multiplied by the global
    /// experience modifier there.
    /// </summary>
    public float killSpiderExperience = 15.0f;
    public float killGalaxyGuardExperience = 10.0f;
	public float collectStandardShieldExperience = 5.0f;
	public float collectPowerShieldExperience = 8.0f;
	public float collectBoosterBootsExperience = 10.0f;
	public float collectMegaShieldExperience = 12.0f;
	public float collectMapCoordinateExperience = 5.0f;
	public float collectExperience = 15.0f;
	public float killCaptain = 20.0f;
	public float killWasp = 10.0f;
	public float killAlien = 10.0f;
	public float killEel = 15.0f;
	public float killMine = 5.0f;

    private Animation anim;
    private AnimationProperties props;

    public int maxOrbs = 5;
    public float maxEnergy = 100.0f;
    public float energy = 100.0f;

    /// <summary>
    /// Fraction of current experience taken away on respawn: with 200 experience and 0.5,
    /// RemoveExperience(100) leaves 100.
    /// </summary>
    public float gameOverExperienceMultiplier = 0.5f;

    public Safespot spawnAt;
    public Music music;

    public bool alive = true;

    /// <summary>
    /// Share of map coordinates needed for victory: 7 tagged objects times 0.8 gives 5.6, which
    /// CeilToInt turns into 6.
    /// </summary>
    public float requiredOrbsModifier = 0.8f;

    public float damageModifier = 1.0f;

    public enum ExperienceType
    {
        None,
        KillSpider,
        KillGalaxyGuard,
        KillGalaxyCaptain,
        KillWormholWasp,
        KillSpaceAlien,
        KillSpaceEel,
        KillMine,
        CollectStandardShield,
        CollectPowerShield,
        CollectBoosterBoots,
        CollectMegaShield,
        CollectMapCoordinate,
        ExperiencePickup
    }

    public float tempExperience
    {
        get
        {
            return _tempExperience;
        }
        set
        {
            _tempExperience = value;
        }
    }
    public float energyPercent
    {
        get
        {
            // AddEnergy clamps energy into 0..maxEnergy and Hit floors it at zero, so through
            // those paths this reads from 0 to 1.
            return energy / maxEnergy;
        }
    }

    public float orbPercentage
    {
        get
        {
            // Both operands are cast to float so the result is a fraction and not integer
            // division: 3 of 5 gives 0.6. AddOrb does not cap orbs, so this can pass 1.
            return ((float)orbs / (float)maxOrbs);
        }
    }

    /// <summary>
    /// Picks the reward for the given type from the Player's CharacterStats and falls back to 1 for
    /// None or any unlisted type. It multiplies the reward by GameSettings.GetExperienceModifier()
    /// and adds the result straight to experience, without the zero floor that the instance
    /// AddExperience applies.
    /// </summary>
    public static void AddExperience(ExperienceType experience)
    {
        CharacterStats cs = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<CharacterStats>();
        float experienceAddition = 1;
        if(cs != null)
        {
            switch(experience)
            {
            case ExperienceType.KillSpider:
                experienceAddition = cs.killSpiderExperience;
                break;
            case ExperienceType.KillGalaxyGuard:
                experienceAddition = cs.killGalaxyGuardExperience;
                break;
			case ExperienceType.CollectStandardShield:
				experienceAddition = cs.collectStandardShieldExperience;
				break;
			case ExperienceType.CollectPowerShield:
				experienceAddition = cs.collectPowerShieldExperience;
				break;
			case ExperienceType.CollectBoosterBoots:
				experienceAddition = cs.collectBoosterBootsExperience;
				break;
			case ExperienceType.CollectMegaShield:
				experienceAddition = cs.collectMegaShieldExperience;
				break;
			case ExperienceType.CollectMapCoordinate:
				experienceAddition = cs.collectMapCoordinateExperience;
                break;
			case ExperienceType.ExperiencePickup:
				experienceAddition = cs.collectExperience;
				break;
			case ExperienceType.KillGalaxyCaptain:
				experienceAddition = cs.killCaptain;
				break;
			case ExperienceType.KillWormholWasp:
				experienceAddition = cs.killWasp;
				break;
			case ExperienceType.KillSpaceAlien:
				experienceAddition = cs.killAlien;
				break;
			case ExperienceType.KillSpaceEel:
				experienceAddition = cs.killEel;
				break;
			case ExperienceType.KillMine:
				experienceAddition = cs.killMine;
				break;
            default:
                break;
            }
        }
        cs.experience += experienceAddition * GameSettings.GetExperienceModifier();
    }

    void Start()
    {
        immortal = false;
        invisible = false;

        // Clips are resolved once here, and Hit reads this array, so Hit depends on Start having
        // run first.
        hurtSoundsClips = new ManagedClip[hurtSounds.Length];
        for (int i = hurtSoundsClips.Length - 1; i >= 0; i--)
        {
            hurtSoundsClips[i] = ManagedAudio.GetClip(hurtSounds[i]);
        }

        // load animation
        anim = GetComponentInChildren<Animation>();
        props = GetComponentInChildren<AnimationProperties>();

        // modify max. amount of orbs dependent on total orb numbers (if requested)
        if (calculateOrbs)
            maxOrbs = Mathf.CeilToInt(GameObject.FindGameObjectsWithTag("mapCoordinate").Length * requiredOrbsModifier);
    }

    public void AddEnergy(float amount)
    {
        energy = Mathf.Clamp(energy + amount, 0.0f, maxEnergy);
    }

    public void AddMovementSpeedup(float percent)
    {

        // Clamp01 keeps the speed-up between 0 and 1, so Run plays at one to two times its base
        // speed: a base of 1 with a total speed-up of 0.3 gives 1.3.
        movementSpeed = Mathf.Clamp01(movementSpeed + percent);
        anim["Run"].speed = props.GetBaseSpeed("Run") * (1.0f + movementSpeed);
    }

    public void ResetMovementSpeedup()
    {

        movementSpeed = 0.0f;
        anim["Run"].speed = props.GetBaseSpeed("Run") * (1.0f + movementSpeed);
    }

    public void SetDamageModifier(float m)
    {
        damageModifier = m;
    }

    public void ResetDamageModifier()
    {
        damageModifier = 1.0f;
    }

    public void AddOrb()
    {
        orbs++;

        // The check uses >=, so Victory is sent again for every orb collected past maxOrbs.
        // SendMessage reaches every component on this GameObject that has a Victory method.
        if (orbs >= maxOrbs)
            SendMessage("Victory", null, SendMessageOptions.DontRequireReceiver);
    }

    public void AddExperience(float amount)
    {
        // A negative amount can lower experience, but never below zero.
        experience = Mathf.Max(experience + amount, 0.0f);
    }

    public void RemoveExperience(float amount)
    {

        experience = Mathf.Max(experience - amount, 0.0f);
    }

    public bool CanAfford(float amount)
    {
        return (experience >= amount);
    }

    void HitByBullet(Bullet b)
    {
        Hit(b.damage);
    }

    /// <summary>
    /// Ignores hits while immortal or already dead. Otherwise it scales the amount by the local and
    /// global damage modifiers (10 × 0.5 × 2 gives 10), plays a random hurt clip, sends OnHit and
    /// subtracts the result from energy.
    /// </summary>
    public void Hit(float amount)
    {
        if (immortal)
            return;

        if (!alive)
            return;

        amount *= damageModifier * GameSettings.GetDamageModifier();

        // Play Sound
        if (hurtSoundsClips.Length > 0)
        {
            ((ManagedClip)Utils.PickRandom(hurtSoundsClips)).PlayOnce(transform.position);
        }

        SendMessage("OnHit", null, SendMessageOptions.DontRequireReceiver);

        energy -= amount;

        // death
        if (energy <= 0.0f)
        {
            // Die is sent without DontRequireReceiver, so some component must handle it. The
            // handlers run before energy is floored and alive is cleared, and clearing alive
            // blocks any later hits.
            SendMessage("Die");
            energy = 0.0f;
            alive = false;
        }
    }

    public void GameOver()
    {
        StartCoroutine("ShowGameOver");
    }

    /// <summary>
    /// Coroutine started by name from GameOver; every step after the first yield depends on the
    /// game-over scene being present.
    /// </summary>
    System.Collections.IEnumerator ShowGameOver()
    {
        Application.LoadLevelAdditive("interface_gameover");

        // The old masks are stored per camera so they can be restored later; cameras not recorded
        // here are left untouched during the restore.
        var cameraMasks = new System.Collections.Generic.Dictionary<Camera, int>();
        foreach (Camera cam in Camera.allCameras)
        {
			cameraMasks.Add(cam, cam.cullingMask);
            cam.cullingMask = 0;
        }

        ControlHandler.SetIngameControls(false);

        float timescale = Time.timeScale;
        // yield return null still resumes with timeScale at 0 because it is frame-based, so the
        // coroutine keeps running while the game is frozen.
        Time.timeScale = 0f;

		// An additive load completes at the end of the frame, so the GameOver-tagged object can
		// only be found after this one-frame wait.
		yield return null;

		GameObject gameover = GameObject.FindWithTag("GameOver");
		GameOver go = gameover.GetComponentInChildren<GameOver>();

        yield return go.WaitUntilDone();

		gameover.SafeDestroy();

        Time.timeScale = timescale;

        foreach (Camera cam in Camera.allCameras)
        {
			if (cameraMasks.ContainsKey(cam))
            {
				cam.cullingMask = cameraMasks[cam];
            }
        }

        CleanUpAndGo();
    }

    /// <summary>
    /// Reports the death first. With no safe spot, or with spawnAtEnd set, it resets the settings
    /// and reloads the current scene. Otherwise it restores the player in place: position, full
    /// energy, alive again, an experience penalty, camera placement, enemy and pickup resets,
    /// music, and a fade-in.
    /// </summary>
    public void CleanUpAndGo()
    {
        GameSettings.SubmitDeath(this);

        if (spawnAt == null || SaveDesperoStatus.spawnAtEnd)
        {
            GameSettings.Reset();

            Utils.LoadScene(Application.loadedLevelName);
            return;
        }

        gameObject.transform.position = spawnAt.transform.position;

        SendMessage("Respawn", null, SendMessageOptions.DontRequireReceiver);

        energy = maxEnergy;
        alive = true;

		// With 200 experience and a multiplier of 0.5, 100 is removed, leaving 100.
		RemoveExperience(experience * gameOverExperienceMultiplier);


        LanveTixFollowCameraJnD followCam = Camera.main.GetComponent<LanveTixFollowCameraJnD>();
        Camera.main.transform.forward = transform.forward;
        // Puts the main camera nearDistance behind and height above the respawned player, facing
        // the player's forward direction.
        Camera.main.transform.position = transform.position + transform.forward * (-followCam.nearDistance) + Vector3.up * followCam.height;

        spawnAt.isRespawning = true;

        OcclusionGroup.ForceOcclusion();

        DesperoHostile hostile = GameObject.FindObjectOfType(typeof(DesperoHostile)) as DesperoHostile;
        if (hostile != null)
        {
			// Sends Reset to the whole hierarchy of the first DesperoHostile found; without
			// DontRequireReceiver, at least one receiver is expected.
			hostile.transform.root.BroadcastMessage("Reset");
        }

        GameObject itemRespawner = GameObject.FindWithTag("ItemRespawner");
        itemRespawner.GetComponent<PickupRespawner>().Respawn();

        Fader.FadeIn(0.4f);

        music = GameObject.Find("Music").GetComponent<Music>();
        music.Reset();

        GameSettings.Reset();

        Channels.SetVolumeForChannel("music", 1f);
    }
}
