// Planet movement and camera, constructs and items, enemy AI.
using System.Linq;
using UnityEngine;
using Xunit;

public class PlanetTests
{
    [Fact]
    public void TheHeroRunsOnTheMeshJumpsAndTheCameraTrails()
    {
        Host.Reset();
        GameSettings.Reset();
        NavigationMesh mesh = null;
        GameObject hero = null;
        Engine.Compose(() =>
        {
            hero = Levels.Planet(out mesh);
            // Active from the start, so it can put the hero back after the fall at the end.
            new GameObject("Safety Net").AddComponent<SafetyNet>().netActive = true;
            GameObject zone = new GameObject("Death Zone");
            zone.transform.position = new Vector3(0, -10, 0);
            BoxCollider box = zone.AddComponent<BoxCollider>();
            // Centred at y = -10 and 10 high, the box spans y = -15 to -5 and 200 units each way,
            // catching anything that drops off the mesh.
            box.size = new Vector3(200, 10, 200);
            box.isTrigger = true;
            zone.AddComponent<DeathZone>();
        });
        // Five steps let the hero settle onto the mesh before the grounded checks.
        Engine.Run(5);
        CharacterController cc = hero.GetComponent<CharacterController>();
        Assert.True(cc.isGrounded);
        Assert.NotNull(hero.GetComponent<LanveTixControllerJnD>().currentPolygon);
        // A mesh switched off and on again is among the meshes the lookups walk.
        mesh.enabled = false;
        mesh.enabled = true;
        Assert.Contains(mesh, NavigationMesh.allMeshes);
        // A navigator kept on the mesh is put back at the edge it crossed, on the way to the polygon.
        NavigatorBase held = new GameObject("Held").AddComponent<NavigatorBase>();
        held.forceOnMesh = true;
        // Starting inside at z = 20 and jumped to x = 30, it ends near x = 5, the same edge the
        // hero is clamped at below.
        held.position = new Vector3(0, 0, 20);
        NavigationMesh.RegisterNavigator(held);
        held.position = new Vector3(30, 0, 20);
        Engine.Step();
        Assert.InRange(held.position.x, 4.9f, 5.1f);

        Input.SetAxis("Vertical", 1);
        Engine.Run(60);
        Input.SetAxis("Vertical", 0);
        // Sixty steps of forward input must carry the hero past z = 5.
        Assert.True(hero.transform.position.z > 5, hero.transform.position.ToString());
        Assert.Equal(AMode.run, hero.GetComponent<LanveTixAnimation>().mode);
        Transform cam = Camera.main.transform;
        float behind = hero.transform.position.z - cam.position.z;
        // The camera trails 3 to 12 units behind in z and stays above the hero.
        Assert.InRange(behind, 3, 12);
        Assert.True(cam.position.y > hero.transform.position.y);

        Host.PressButton("Jump");
        float peak = 0;
        // The condition never holds, so the call only samples the highest y over up to 80 steps.
        Engine.RunUntil(() => { peak = Mathf.Max(peak, hero.transform.position.y); return false; }, 80);
        Assert.True(peak > 0.5f, peak.ToString());
        Assert.True(cc.isGrounded);
        Assert.Equal(AMode.stand, hero.GetComponent<LanveTixAnimation>().mode);

        // Sideways off the mesh is clamped at its edge.
        Input.SetAxis("Horizontal", 1);
        Engine.Run(90);
        Input.SetAxis("Horizontal", 0);
        // Ninety steps of sideways input leave x no further than 5.01, the mesh edge at 5 plus a
        // small tolerance.
        Assert.InRange(hero.transform.position.x, 0, 5.01f);

        // Off the side, the hero falls into the death zone; the safety net puts it back where it
        // last left the ground.
        LanveTixAnimation la = hero.GetComponent<LanveTixAnimation>();
        Vector3 leftGround = Vector3.zero;
        bool wasGrounded = true;
        Input.SetAxis("Horizontal", 1);
        Host.PressButton("Jump");
        Assert.True(Engine.RunUntil(() =>
        {
            // Records the position on the step the hero goes from grounded to airborne, the point
            // the net should return it to.
            if (wasGrounded && !la.isGrounded) leftGround = hero.transform.position;
            wasGrounded = la.isGrounded;
            // Stops once y drops below -2; the fall goes on into the zone below -5 during the next
            // wait.
            return hero.transform.position.y < -2;
        }, 300));
        Input.SetAxis("Horizontal", 0);
        // Up to 200 steps for the net to lift the hero back above y = -1.
        Assert.True(Engine.RunUntil(() => hero.transform.position.y > -1, 200));
        Assert.True(Vector3.Distance(leftGround, hero.transform.position) < 0.5f, leftGround + " " + hero.transform.position);
        Host.NoExceptions();
    }
}

public class PlanetConstructTests
{
    [Fact]
    public void Fire1ShootsAtTheNearestEnemyUntilOverheatedAndSwapCycles()
    {
        Host.Reset();
        GameSettings.Reset();
        GameObject hero = null;
        GameObject enemy = null;
        Engine.Compose(() =>
        {
            NavigationMesh mesh;
            hero = Levels.Planet(out mesh);
            enemy = new GameObject("Spider") { tag = "Enemy" };
            // Tagged Enemy with a collider at (3, 1, 8), so the plasma construct has a target to
            // aim at.
            enemy.transform.position = new Vector3(3, 1, 8);
            enemy.AddComponent<SphereCollider>();
        });
        Engine.Run(3);
        LanveTixInventory inventory = hero.GetComponent<LanveTixInventory>();
        // The hero starts with two constructs, plasma active.
        Assert.Equal("ConstructPlasma", inventory.activeConstruct.constructNameKey);
        Assert.Equal(2, inventory.constructs.Count);

        Input.SetButton("Fire1", true);
        Assert.True(Engine.RunUntil(() => GameObject.Find("ConstructPlasma Shot(Clone)") != null, 60));
        // One more step so the shot has its velocity.
        Engine.Step();
        Rigidbody shot = GameObject.Find("ConstructPlasma Shot(Clone)").rigidbody;
        // The height difference is dropped, so only the horizontal direction is compared; the shot
        // must be within 10 degrees of it.
        Vector3 toEnemy = Utils.FlattenY(enemy.transform.position - hero.transform.position).normalized;
        Assert.True(Vector3.Angle(shot.velocity, toEnemy) < 10, shot.velocity + " " + toEnemy);

        // Held fire heats the construct until it overheats; it cools down again after a while.
        Assert.True(Engine.RunUntil(() => !inventory.canFire, 300));
        // Two steps let the overheat label be drawn.
        Engine.Run(2);
        Assert.Contains(GUI.drawn, d => d.text == "Overheated");
        Input.SetButton("Fire1", false);
        Assert.True(Engine.RunUntil(() => inventory.canFire, 90));

        // The swap axis is held for one step and released, one swap per pulse; with two constructs
        // two swaps go plasma to bat and back.
        Input.SetAxis("WeaponSwap", 1);
        Engine.Step();
        Input.SetAxis("WeaponSwap", 0);
        Engine.Run(2);
        Assert.Equal("ConstructBat", inventory.activeConstruct.constructNameKey);
        Input.SetAxis("WeaponSwap", 1);
        Engine.Step();
        Input.SetAxis("WeaponSwap", 0);
        Engine.Run(2);
        Assert.Equal("ConstructPlasma", inventory.activeConstruct.constructNameKey);
        Host.NoExceptions();
    }

    [Fact]
    public void PickupsGiveSpeedShieldsFlightMapOrbsAndExperience()
    {
        Host.Reset();
        GameSettings.Reset();
        GameObject hero = null;
        Engine.Compose(() => { NavigationMesh mesh; hero = Levels.Planet(out mesh); });
        Engine.Run(3);
        CharacterStats stats = hero.GetComponent<CharacterStats>();
        LanveTixInventory inventory = hero.GetComponent<LanveTixInventory>();
        Animation anim = hero.GetComponentInChildren<Animation>();
        Transform model = hero.transform.Find("Model");
        System.Action<ItemType> pick = type =>
        {
            // Placed one unit above the hero, so three steps are enough for it to be collected.
            Engine.Compose(() => Levels.Pickup(type, hero.transform.position + Vector3.up));
            Engine.Run(3);
        };

        pick(ItemType.speed);
        Assert.Equal(ItemType.speed, inventory.currentItem);
        // The speed item gives a movement bonus of 0.3 and plays the run clip at 1.3.
        Assert.Equal(0.3f, stats.movementSpeed, 3);
        Assert.Equal(1.3f, anim["Run"].speed, 3);

        pick(ItemType.shieldStandard);
        // The shield replaces the speed item, so the bonus is gone.
        Assert.Equal(0f, stats.movementSpeed);
        Assert.True(inventory.standardShield.enabled);
        stats.Hit(10);
        // The shield halves the hit: with a damage modifier of 1, 10 damage costs 5 energy.
        Assert.Equal(stats.maxEnergy - 10 * 0.5f * GameSettings.GetDamageModifier(), stats.energy, 3);

        pick(ItemType.flight);
        Engine.Run(60);
        Assert.False(inventory.standardShield.enabled);
        // After 60 steps of flight the model hovers above 0.2, and the shield is off once flight
        // is picked.
        Assert.True(model.localPosition.y > 0.2f, model.localPosition.ToString());
        // 480 more steps (30 * 16) and the flight has run out, the item is none and the model is
        // back at 0.
        Engine.Run(30 * 16);
        Assert.Equal(ItemType.none, inventory.currentItem);
        Assert.InRange(model.localPosition.y, -0.01f, 0.01f);
        // A second flight hovers again.
        pick(ItemType.flight);
        Engine.Run(60);
        Assert.True(model.localPosition.y > 0.2f, model.localPosition.ToString());

        pick(ItemType.map);
        Assert.Equal(1, stats.orbs);
        float xp = stats.experience;
        pick(ItemType.experience);
        // The experience item adds collectExperience scaled by the experience modifier.
        Assert.Equal(xp + stats.collectExperience * GameSettings.GetExperienceModifier(), stats.experience, 3);
        Host.NoExceptions();
    }

    [Fact]
    public void APlasmaBridgeStandsWhileFlightIsHeldAndFadesOnceWhenItEnds()
    {
        Host.Reset();
        GameObject hero = null;
        BoxCollider bridge = null;
        Engine.Compose(() =>
        {
            NavigationMesh mesh;
            hero = Levels.Planet(out mesh);
            bridge = new GameObject("Plasma Bridge").AddComponent<BoxCollider>();
            bridge.gameObject.AddComponent<MeshRenderer>();
            bridge.gameObject.AddComponent<PlasmaBridge>();
        });
        Engine.Run(3);
        LanveTixInventory inventory = hero.GetComponent<LanveTixInventory>();
        // Without flight the bridge is a trigger, so it can be passed through.
        Assert.True(bridge.isTrigger);
        inventory.currentItem = ItemType.flight;
        Engine.Run(2);
        Assert.False(bridge.isTrigger);
        Assert.True(bridge.renderer.enabled);
        inventory.currentItem = ItemType.none;
        // Ending flight fades it back to a hidden trigger within 60 steps.
        Assert.True(Engine.RunUntil(() => bridge.isTrigger, 60));
        Assert.False(bridge.renderer.enabled);
        // Flight again right after the fade: the bridge stays up.
        inventory.currentItem = ItemType.flight;
        Engine.Run(1);
        // RunUntil returns false here: over 60 steps the bridge never turned back into a trigger.
        Assert.False(Engine.RunUntil(() => bridge.isTrigger, 60));
        Host.NoExceptions();
    }

    [Fact]
    public void AMeleeSwingHitsEveryEnemyItMeets()
    {
        Host.Reset();
        LanveTixMeleeWeapon bat = null;
        Mine[] mines = new Mine[2];
        Engine.Compose(() =>
        {
            GameObject weapon = new GameObject("Bat");
            // A kinematic rigidbody with a trigger sphere lets the bat raise trigger events
            // against the mines' colliders as it is moved.
            weapon.AddComponent<Rigidbody>().isKinematic = true;
            weapon.AddComponent<SphereCollider>().isTrigger = true;
            bat = weapon.AddComponent<LanveTixMeleeWeapon>();
            for (int i = 0; i < 2; i++)
            {
                GameObject m = new GameObject("Mine " + i) { tag = "Enemy" };
                // Mines at z = 10 and z = 13, 3 units apart.
                m.transform.position = new Vector3(0, 0, 10 + i * 3);
                m.AddComponent<SphereCollider>();
                mines[i] = m.AddComponent<Mine>();
            }
        });
        Engine.Step();
        // Deadly only after the first step, so the swing begins here.
        bat.isDeadly = true;
        bat.transform.position = mines[0].transform.position;
        Engine.Step();
        // Moved onto each mine on its own step, as one swing passing both.
        bat.transform.position = mines[1].transform.position;
        Engine.Step();
        Assert.Equal(2, (int)Host.Get(mines[0], "hitPoints"));
        // Both mines end at the same hit points, so the second was hit as well as the first.
        Assert.Equal(2, (int)Host.Get(mines[1], "hitPoints"));
    }
}

public class EnemyAITests
{
    /// <summary>A spider; its hostile state is a melee fight unless the caller gives another.</summary>
    internal static GameObject Spider(Vector3 at, System.Action<GameObject> hostile = null)
    {
        GameObject spider = new GameObject("Spider") { tag = "Enemy" };
        spider.transform.position = at;
        spider.AddComponent<MeshRenderer>();
        Levels.Animated(spider, "stand", "run", "walk", "attack", "fall", "hit", "attackloop");
        AIObject ai = spider.AddComponent<AIObject>();
        // Asleep, it wakes only when the player comes within 40 units.
        ai.sleepRange = 40;
        ai.state = AIState.asleep;
        spider.AddComponent<AINavigation>();
        spider.AddComponent<AIMovement>();
        AIEyes eyes = spider.AddComponent<AIEyes>();
        eyes.viewingRange = 25;
        eyes.viewingAngle = -1;
        eyes.rootObject = spider;
        CharacterStatus status = spider.AddComponent<CharacterStatus>();
        // 30 health, below the 40 damage the tests' bullets deal.
        status.health = status.maxHealth = 30;
        spider.AddComponent<AIAsleep>();
        spider.AddComponent<AIIdle>();
        if (hostile == null) spider.AddComponent<AIHostileMeleeCombat>().meleeRange = 2;
        else hostile(spider);
        spider.AddComponent<AIDead>().experience = CharacterStats.ExperienceType.KillSpider;
        spider.AddComponent<AILeash>();
        spider.AddComponent<HitFlash>().flashMaterial = new Material("Flash");
        spider.AddComponent<AIMovementAnimation>().moveSound = "spiderwalk";
        GameObject claw = new GameObject("Claw");
        claw.transform.parent = spider.transform;
        claw.transform.localPosition = new Vector3(0, 1, 1);
        // The claw sits one unit up and one forward, with a 1.5 unit trigger sphere as its reach.
        claw.AddComponent<MeleeWeapon>().type = PlanetHitType.bite;
        SphereCollider reach = claw.AddComponent<SphereCollider>();
        reach.isTrigger = true;
        reach.radius = 1.5f;
        spider.AddComponent<CapsuleCollider>();
        spider.AddComponent<Rigidbody>().isKinematic = true;
        return spider;
    }

    [Fact]
    public void AnEnemySleepsUntilInRangeThenChasesAndFightsAndDiesForXP()
    {
        Host.Reset();
        GameSettings.Reset();
        GameObject spider;
        GameObject hero = Level(() => Spider(new Vector3(0, 0, 70)), out spider);
        Engine.Run(10);
        AIObject ai = spider.GetComponent<AIObject>();
        // At z = 70 the spider is 70 units from the hero at the origin, beyond its 40 unit sleep
        // range, so it stays asleep and hidden.
        Assert.Equal(AIState.asleep, ai.state);
        Assert.False(spider.renderer.enabled);

        // At z = 50 the gap is 20, inside both the sleep range and the 25 unit viewing range.
        hero.transform.position = new Vector3(0, 0, 50);
        Assert.True(Engine.RunUntil(() => ai.state == AIState.hostile, 120));
        Assert.True(spider.renderer.enabled);
        int sources = 0;
        Assert.True(Engine.RunUntil(() =>
        {
            // Tracks the most audio sources the spider ever holds during the chase, which must be
            // exactly one.
            sources = Mathf.Max(sources, spider.GetComponents<AudioSource>().Length);
            return Vector3.Distance(spider.transform.position, hero.transform.position) < 3;
        }, 300));
        Assert.Equal(1, sources);

        // It fights: its claw swings, and hurts the hero it meets while it swings.
        CharacterStats stats = hero.GetComponent<CharacterStats>();
        MeleeWeapon claw = spider.GetComponentInChildren<MeleeWeapon>();
        Assert.True(Engine.RunUntil(() => claw.lethal, 300));
        // Stepping away and back makes the hero enter the claw's reach afresh while the claw is
        // lethal.
        hero.transform.position += Vector3.right * 10;
        Engine.Step();
        hero.transform.position = claw.transform.position - Vector3.up;
        Engine.Step();
        // One bite costs 10 energy scaled by the damage modifier.
        Assert.Equal(stats.maxEnergy - 10 * GameSettings.GetDamageModifier(), stats.energy, 3);

        // A pause leashes every enemy, and the resume lets them go again.
        ControlHandler.SetIngameControls(false);
        Assert.Equal(AIState.leash, ai.state);
        ControlHandler.SetIngameControls(true);
        Assert.Equal(AIState.idle, ai.state);

        // Hit enough, it dies and gives its XP.
        float xp = stats.experience;
        BulletBase shot = hero.AddComponent<BulletBase>();
        shot.source = hero;
        shot.damage = 40;
        spider.SendMessage("HitByBullet", shot);
        // The destroyed spider compares equal to null, which is when the kill has happened.
        Assert.True(Engine.RunUntil(() => spider == null, 300));
        // The kill pays killSpiderExperience, matching the KillSpider type given to AIDead, scaled
        // by the experience modifier.
        Assert.Equal(xp + stats.killSpiderExperience * GameSettings.GetExperienceModifier(), stats.experience, 3);
        Host.NoExceptions();
    }

    /// <summary>A planet level with the systems that wake and see enemies, and one enemy the caller makes.</summary>
    static GameObject Level(System.Func<GameObject> enemy, out GameObject made)
    {
        GameObject hero = null, e = null;
        Engine.Compose(() =>
        {
            NavigationMesh mesh;
            hero = Levels.Planet(out mesh);
            new GameObject("Range System").AddComponent<RangeSystem>();
            new GameObject("Visibility System").AddComponent<VisibilitySystem>();
            hero.AddComponent<PlayerEyesAndRange>().rootObject = hero;
            // Created inside the same composition, after the hero and the systems that wake and
            // see enemies.
            e = enemy();
        });
        made = e;
        return hero;
    }

    /// <summary>One-shot clips on the layer above the movement clips, held at their end until faded
    /// out, as the level's models set them.</summary>
    static void OneShots(GameObject model, params string[] clips)
    {
        // Every listed clip goes on layer 1; the clips array is replaced, not extended.
        model.GetComponent<AnimationProperties>().clips = clips.Select(c => new AnimationProperties.ClipProperties { name = c, layer = 1 }).ToArray();
        // ClampForever holds each clip on its last frame until it is faded out.
        foreach (string c in clips) model.animation[c].wrapMode = WrapMode.ClampForever;
    }

    /// <summary>A ranged enemy type with an attack clip and a shot of its own.</summary>
    static void Spitter(GameObject s, string shot)
    {
        AIHostileRangedCombat fight = s.AddComponent<AIHostileRangedCombat>();
        // Fires from up to 12 units; the test expects the spitter between 6 and 13 units away when
        // the hero is hurt.
        fight.shootRange = 12;
        fight.fadeAnimation = true;
        OneShots(s, "attack");
        PlanetSpiderShot gun = s.AddComponent<PlanetSpiderShot>();
        gun.shotSource = new GameObject("Mouth").transform;
        gun.shotSource.parent = s.transform;
        gun.shotSource.localPosition = Vector3.up;
        gun.power = 60;
        gun.shotPrefab = Levels.Shot(shot, 0.3f);
    }

    [Fact]
    public void ARangedEnemyShootsTheHeroFromItsRange()
    {
        Host.Reset();
        GameObject spitter;
        GameObject hero = Level(() =>
        {
            // The Venom spitter stands further off at (-4, 0, 24); the Spit one at (0, 0, 20) is
            // the one handed back.
            Spider(new Vector3(-4, 0, 24), s => Spitter(s, "Venom"));
            return Spider(new Vector3(0, 0, 20), s => Spitter(s, "Spit"));
        }, out spitter);
        CharacterStats stats = hero.GetComponent<CharacterStats>();
        Assert.True(Engine.RunUntil(() => stats.energy < stats.maxEnergy, 600));
        Assert.InRange(Vector3.Distance(spitter.transform.position, hero.transform.position), 6, 13);
        // Each type fires from its own attack clip.
        bool spit = false, venom = false;
        // Each flag, once set by |=, stays set, and the non-short-circuit & looks for both shots
        // on every step.
        Assert.True(Engine.RunUntil(() => (spit |= GameObject.Find("Spit(Clone)") != null) & (venom |= GameObject.Find("Venom(Clone)") != null), 600));
        Host.NoExceptions();
    }

    [Fact]
    public void SmokeStunsAnEnemyOnceWhateverTimesItEnters()
    {
        Host.Reset();
        GameObject spider;
        Level(() => Spider(new Vector3(0, 0, 20), s =>
        {
            s.AddComponent<AIHostileMeleeCombat>().meleeRange = 2;
            // AIDisabled handles the disabled state the smoke is expected to cause.
            s.AddComponent<AIDisabled>();
        }), out spider);
        AIObject ai = spider.GetComponent<AIObject>();
        Assert.True(Engine.RunUntil(() => ai.state == AIState.hostile, 300));
        SmokeControl smoke = new GameObject("Smoke").AddComponent<SmokeControl>();
        smoke.stunTime = 2;
        smoke.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        smoke.transform.position = spider.transform.position;
        Engine.Step();
        Assert.Equal(AIState.disabled, ai.state);
        // It drifts off and back over the stunned enemy.
        smoke.transform.position += Vector3.right * 50;
        Engine.Step();
        smoke.transform.position = spider.transform.position;
        Engine.Step();
        Assert.True(Engine.RunUntil(() => ai.state == AIState.hostile, 120));
        Engine.Run(60);
        // Sixty more steps without a new stun show the second entry did not stun it again.
        Assert.Equal(AIState.hostile, ai.state);
        Host.NoExceptions();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AMeleeAndFleeEnemyFleesAfterItsHits(bool animated)
    {
        Host.Reset();
        GameObject spider;
        AIHostileMeleeAndFleeCombat fight = null;
        GameObject hero = Level(() => Spider(new Vector3(0, 0, 20), s =>
        {
            fight = s.AddComponent<AIHostileMeleeAndFleeCombat>();
            fight.meleeRange = 2;
            fight.attackTime = 2;
            fight.fadeAnimation = true;
            // Animated, the attack is a one-shot clip; otherwise the Animation component is
            // removed so the fight must work without clips.
            if (animated) OneShots(s, "attack");
            else Object.DestroyImmediate(s.animation);
        }), out spider);
        MeleeWeapon claw = spider.GetComponentInChildren<MeleeWeapon>();
        // With clips the hit shows as a lethal claw; without them the fight's own hitting flag is
        // checked.
        Assert.True(Engine.RunUntil(() => animated ? claw.lethal : fight.hitting, 300));
        // After its hit the enemy must get more than 8 units from the hero within 600 steps, its
        // claw no longer lethal.
        Assert.True(Engine.RunUntil(() => Vector3.Distance(spider.transform.position, hero.transform.position) > 8, 600));
        Assert.False(claw.lethal);
        Host.NoExceptions();
    }

    [Fact]
    public void TheWormholeWaspComesOutAndStings()
    {
        Host.Reset();
        GameObject wasp;
        GameObject hero = Level(() => Spider(new Vector3(0, 0, 20), s =>
        {
            AIWormholeWaspHostile hostile = s.AddComponent<AIWormholeWaspHostile>();
            Transform hole = new GameObject("Wormhole").transform;
            hole.parent = s.transform;
            hole.gameObject.AddComponent<MeshRenderer>();
            hostile.wormHole = hole;
            hostile.wasp = new GameObject("Body").transform;
            hostile.wasp.parent = s.transform;
            // Clips of length 1; shoot and sting become one-shots and fly loops.
            foreach (string c in new[] { "shoot", "fly", "sting" }) s.animation.AddClip(new AnimationClip(c, 1), c);
            OneShots(s, "shoot", "sting");
            s.animation["fly"].wrapMode = WrapMode.Loop;
        }), out wasp);
        MeleeWeapon sting = wasp.GetComponentInChildren<MeleeWeapon>();
        Assert.True(Engine.RunUntil(() => sting.lethal, 900));
        // While stinging, the wasp is within 1.5 units of a point one unit above the hero.
        Assert.InRange(Vector3.Distance(wasp.transform.position, hero.transform.position + Vector3.up), 0, 1.5f);
        // The sting hurts the hero it meets while it stings.
        CharacterStats stats = hero.GetComponent<CharacterStats>();
        Vector3 at = hero.transform.position;
        // The same away and back step as for the spider's claw, so the hero meets the sting
        // afresh.
        hero.transform.position += Vector3.right * 10;
        Engine.Step();
        hero.transform.position = at;
        Engine.Step();
        Assert.True(stats.energy < stats.maxEnergy);
        Host.NoExceptions();
    }
}
