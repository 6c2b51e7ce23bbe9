// What the levels' scenes hold, composed in code as their scene files would, for the tests.
using System.Linq;
using UnityEngine;

static class Levels
{
    /// <summary>
    /// Tagging the object "MainCamera" lets Camera.main find it, which LockTests relies on when it
    /// adds the pan to Camera.main. The AudioListener goes on the same object, so the listener
    /// moves with the camera.
    /// </summary>
    public static Camera MainCamera(Vector3 position)
    {
        GameObject go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.transform.position = position;
        go.AddComponent<AudioListener>();
        return go.AddComponent<Camera>();
    }

    /// <summary>
    /// Each name becomes one clip registered under that same name, so indexer lookups such as
    /// anim["Run"] in PlanetHeroPrefab resolve; a name left out here makes such a lookup return
    /// null. The AnimationProperties added last is the one PlanetHeroPrefab later fetches with
    /// GetComponent and fills.
    /// </summary>
    public static Animation Animated(GameObject go, params string[] clips)
    {
        Animation anim = go.AddComponent<Animation>();
        foreach (string clip in clips) anim.AddClip(new AnimationClip(clip, 1), clip);
        go.AddComponent<AnimationProperties>();
        return anim;
    }

    /// <summary>The HUD with the GUI layout it draws into.</summary>
    public static HUD Hud()
    {
        // The loop below finds four of these names with GameObject.Find, so they have to exist as
        // objects by then; a missing bar would leave Find with null, and GetComponent would throw.
        Host.Master();
        Host.Elements("CONSTRUCT_SLOT", "DESPERO", "DESPERO_FILLER", "ENERGY BAR", "ENERGY", "ITEM_SLOT", "MAPCOORDS", "MAPCOORDS_BAR",
            "PORTRAIT", "QUESTIONMARK", "TIMER_BAR", "VICTORY", "VICTORY_NEXT", "VICTORY_PLAY", "VICTORY_SELECT", "VICTORY_TEXT",
            "VICTORY_UNLOCKMESSAGE", "VICTORY_XP_TEXT", "WARNING TEXT", "POPUP_WINDOW", "POPUP_CONTENT");
        // Each bar gets its own 64x8 texture named after the bar, which keeps the four images
        // distinguishable by name.
        foreach (string bar in new[] { "ENERGY BAR", "MAPCOORDS_BAR", "TIMER_BAR", "DESPERO_FILLER" })
            GameObject.Find(bar).GetComponent<Element2D>().content.image = new Texture2D(64, 8) { name = bar };
        // Every text object's tag equals its name, so a lookup by tag and a lookup by name find
        // the same object.
        foreach (string tag in new[] { "XPText", "ItemText", "ConstructText", "MapCoordsText", "XP", "GLText", "TimerText", "IntroText" })
            new GameObject(tag) { tag = tag }.AddComponent<GUIText>();
        new GameObject("Popup").AddComponent<Popup>();
        GameObject go = new GameObject("HUD");
        HUD hud = go.AddComponent<HUD>();
        hud.victory = new GameObject("Victory Text").AddComponent<GUIText>();
        hud.mugShot = new Texture2D(32, 32) { name = "mugshot" };
        hud.buttonStyle = new GUIStyle();
        hud.sounds.click = "click";
        return hud;
    }

    public static GameObject Prefab(string name, System.Action<GameObject> build)
    {
        // The object is named and built only when the factory passed to Engine.Asset is invoked.
        // Build receives the bare object and adds whatever components it needs before the object
        // is returned.
        return Engine.Asset(() => { GameObject go = new GameObject(name); build(go); return go; });
    }

    /// <summary>A bullet prefab: a ball that flies without gravity.</summary>
    public static GameObject Shot(string name, float radius)
    {
        return Prefab(name, go =>
        {
            // Without gravity the ball keeps the course its velocity sets. The MeshRenderer is
            // added to the same object and handed to BulletControl in the same statement.
            go.AddComponent<Rigidbody>().useGravity = false;
            go.AddComponent<SphereCollider>().radius = radius;
            go.AddComponent<BulletControl>().render = go.AddComponent<MeshRenderer>();
        });
    }

    /// <summary>A space level's closed flight path: a circle of the given radius round the origin.</summary>
    public static CurveObject Path(float radius, int points)
    {
        // Points are spread evenly by the angle i*2π/points on the y=0 plane; with radius 10 and 4
        // points they are (10,0,0), (0,0,10), (-10,0,0) and (0,0,-10). The range stops at
        // points-1, so the first point is not repeated to close the loop. A points value of 0
        // yields an empty array, and no division is evaluated.
        CurveObject path = new GameObject("Path").AddComponent<CurveObject>();
        path.privatePoints = Enumerable.Range(0, points)
            .Select(i => new PointHandle(new Vector3(Mathf.Cos(i * 2 * Mathf.PI / points), 0, Mathf.Sin(i * 2 * Mathf.PI / points)) * radius))
            .ToArray();
        foreach (PointHandle p in path.privatePoints) { p.distanceOfStartToCenter = p.distanceOfEndToCenter = 10; }
        return path;
    }

    /// <summary>The space hero on its rig: the rig follows the path, the hero steers within it.</summary>
    public static GameObject SpaceHero(CurveObject path, out FollowSpline rig)
    {
        // The hierarchy is Rig, then Offset, then Hero. Only the rig is given the curve, and the
        // hero sits two levels below it, so the hero's local position is relative to the moving
        // rig.
        rig = new GameObject("Rig").AddComponent<FollowSpline>();
        rig.curve = path;
        GameObject offset = new GameObject("Offset");
        offset.transform.parent = rig.transform;
        GameObject hero = new GameObject("Hero") { tag = "Player" };
        hero.transform.parent = offset.transform;
        Animated(hero, "straight", "left", "right", "up", "down", "hit", "gameover", "shoot");
        hero.AddComponent<CharacterStats>();
        hero.AddComponent<CharacterCollision>();
        hero.AddComponent<CharacterControl>();
        // A kinematic body with a radius-1 sphere lets the hero's collider move with its transform
        // instead of under physics forces.
        hero.AddComponent<Rigidbody>().isKinematic = true;
        hero.AddComponent<SphereCollider>().radius = 1;
        // The victory prefab, named Warp, carries only a MeshRenderer.
        hero.AddComponent<CharacterVictory>().victoryPrefab = Prefab("Warp", go => go.AddComponent<MeshRenderer>());
        return hero;
    }

    /// <summary>A strip of ten-metre square navigation polygons going north from the centre.</summary>
    public static NavigationMesh NavMesh(Vector3 center, int polygons)
    {
        // The first AddPolygon takes no arguments. After it, and after each later add, the loop
        // reads mesh.selected as the square to extend from, so each new square joins the previous
        // one. The count includes that first square: 9 gives nine squares, while 1 or less gives
        // only the one added before the loop.
        NavigationMesh mesh = new GameObject("Navigation Mesh").AddComponent<NavigationMesh>();
        mesh.transform.position = center;
        mesh.AddPolygon();
        NavigationPolygon p = mesh.selected;
        for (int i = 1; i < polygons; i++)
        {
            // The first square's north edge is its fourth; a square added across an edge has that
            // edge first, so the one opposite is its third.
            mesh.AddPolygon(p, p.GetEdge(i == 1 ? 3 : 2));
            p = mesh.selected;
        }
        return mesh;
    }

    public static BoxCollider Ground(Vector3 center, Vector3 size)
    {
        GameObject ground = new GameObject("Ground");
        ground.transform.position = center;
        BoxCollider box = ground.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    /// <summary>
    /// The child sits one unit above its parent in local space and is returned as its MeshRenderer.
    /// Callers that need another place, such as Model or the camera bones, overwrite localPosition
    /// afterwards.
    /// </summary>
    static Renderer Part(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.up;
        return go.AddComponent<MeshRenderer>();
    }

    public static LanveTixConstruct Construct(string key, float cost, int level, string animation)
    {
        // Only a "plasma" animation gets the partial version "plasma upper"; any other animation
        // gets an empty one. Each construct also gets its own shot prefab named from its key, for
        // example "ConstructPlasma Shot" with radius 0.3.
        return new LanveTixConstruct
        {
            constructNameKey = key, _experienceCost = cost, level = level, icon = new Texture2D(32, 32) { name = key },
            addForce = true, cooldownSize = 1, cooldownGain = 0.4f, cooldownDuration = 2, soundName = "",
            animationDefinitions = new[] { new AnimationDefinition { name = animation, partialVersion = animation == "plasma" ? "plasma upper" : "", projectileLaunchFraction = 0.5f } },
            projectilePrefab = Shot(key + " Shot", 0.3f),
        };
    }

    /// <summary>The planet hero as its prefab holds it.</summary>
    public static GameObject PlanetHeroPrefab()
    {
        return Prefab("Hal", hero =>
        {
            hero.tag = "Player";
            CharacterController cc = hero.AddComponent<CharacterController>();
            cc.center = Vector3.up;
            // Part places the model one unit up, so the model is put back at the hero's origin
            // here.
            GameObject model = Part(hero, "Model").gameObject;
            model.transform.localPosition = Vector3.zero;
            Animation anim = Animated(model, "Run", "Stand Still", "jump up", "jump down", "float", "Death", "hit", "slip left", "strike", "plasma", "plasma upper", "gameover", "mission_end", "gethit1", "gethit2");
            // These indexers work only for names that Animated registered on the line above; an
            // unlisted name returns null, and setting wrapMode on it throws. The six listed clips
            // repeat, while mission_end holds its last frame.
            foreach (string loop in new[] { "Run", "Stand Still", "float", "strike", "plasma", "plasma upper" }) anim[loop].wrapMode = WrapMode.Loop;
            anim["mission_end"].wrapMode = WrapMode.ClampForever;
            // The construct clips play above run and stand.
            model.GetComponent<AnimationProperties>().clips = new[] { "strike", "plasma", "plasma upper" }.Select(c => new AnimationProperties.ClipProperties { name = c, layer = 1 }).ToArray();
            hero.AddComponent<CharacterStats>();
            LanveTixControllerJnD control = hero.AddComponent<LanveTixControllerJnD>();
            control.enableNavMeshCollision = true;
            control.jumpSpeed = 6;
            LanveTixAnimation la = hero.AddComponent<LanveTixAnimation>();
            la.graphic = model.transform;
            // Through the chained assignment, one Dust prefab serves both landing and jumping.
            la.landingDustPrefab = la.jumpDustPrefab = Prefab("Dust", go => go.AddComponent<DestroyTimer>());
            LanveTixInventory inventory = hero.AddComponent<LanveTixInventory>();
            inventory.shieldGraphic = Part(hero, "Shield");
            inventory.standardShield = Part(hero, "Standard Shield");
            inventory.powerShield = Part(hero, "Power Shield");
            inventory.megaShield = Part(hero, "Mega Shield");
            GameObject impact = Part(hero, "Impact").gameObject;
            impact.AddComponent<SphereCollider>().isTrigger = true;
            impact.AddComponent<MeleeImpactCollider>();
            LimbLookup limbs = hero.AddComponent<LimbLookup>();
            // The two camera bones are children of the model, not of the hero: CameraBone sits at
            // (0,2,3) and CameraTargetBone at (0,1,0) relative to the model. Each bone is listed
            // in LimbLookup under its own name.
            foreach (string bone in new[] { "CameraBone", "CameraTargetBone" })
            {
                Transform t = Part(model, bone).transform;
                t.localPosition = bone == "CameraBone" ? new Vector3(0, 2, 3) : Vector3.up;
                limbs.limbs.Add(new LimbLookup.Limb { name = bone, bone = t });
            }
            hero.AddComponent<CharacterVictoryPlanet>().renderRootGL = model.transform;
            LanveTixPlanetShot shot = hero.AddComponent<LanveTixPlanetShot>();
            // The hand is a direct child of the hero. The burst object, which carries the
            // RingBurst, is placed under the hand one unit above it.
            shot.shotSource = Part(hero, "Hand").transform;
            shot.burst = Part(shot.shotSource.gameObject, "Burst").gameObject.AddComponent<RingBurst>();
        });
    }

    /// <summary>A planet level: camera following the hero the spawner makes, ground, navigation mesh.</summary>
    public static PickupItem Pickup(ItemType type, Vector3 at)
    {
        // The pickup is a trigger sphere. Only an experience item is given the ExperiencePickup
        // experience type; every other type gets None.
        GameObject go = new GameObject("Pickup " + type);
        go.transform.position = at;
        SphereCollider c = go.AddComponent<SphereCollider>();
        c.isTrigger = true;
        PickupItem item = go.AddComponent<PickupItem>();
        item.type = type;
        item.pickupSound = "pickup";
        item.experience = type == ItemType.experience ? CharacterStats.ExperienceType.ExperiencePickup : CharacterStats.ExperienceType.None;
        return item;
    }

    public static GameObject Planet(out NavigationMesh mesh)
    {
        Camera cam = MainCamera(new Vector3(0, 3, -8));
        Hud();
        AvailableConstructs constructs = new GameObject("Constructs").AddComponent<AvailableConstructs>();
        constructs.plasma.Add(Construct("ConstructPlasma", 0, 1, "plasma"));
        constructs.bat.Add(Construct("ConstructBat", 0, 1, "strike"));
        constructs.whip.Add(Construct("ConstructWhip", 100, 1, "strike"));
        constructs.smoke.Add(Construct("ConstructSmoke", 250, 2, "strike"));
        Transform start = new GameObject("Start").transform;
        CharacterSpawner spawner = new GameObject("Spawner").AddComponent<CharacterSpawner>();
        spawner.startPos = start;
        // The only spawn entry is bound to whatever character CharacterSelectionScreen.current
        // holds when the level is composed, and a fresh planet hero prefab is built for it.
        spawner.spawns.Add(new CharacterSpawner.CharacterSpawn { character = CharacterSelectionScreen.current, prefab = PlanetHeroPrefab(), mugShot = new Texture2D(32, 32) { name = "mugshot" } });
        CameraControl control = cam.gameObject.AddComponent<CameraControl>();
        cam.gameObject.AddComponent<LanveTixFollowCameraJnD>();
        cam.gameObject.AddComponent<CameraEndScene>();
        new GameObject("Music").AddComponent<Music>();
        new GameObject("Item Respawner") { tag = "ItemRespawner" }.AddComponent<PickupRespawner>();
        // A centre y of -0.5 and a height of 1 put the ground's top face at y 0. The box spans x
        // from -5 to 5 and z from -10 to 90.
        Ground(new Vector3(0, -0.5f, 40), new Vector3(10, 1, 100));
        mesh = NavMesh(Vector3.zero, 9);
        // The returned hero is whatever object the spawner's player field holds at the end of
        // composition, not the prefab built above.
        return spawner.player.gameObject;
    }
}
