// What the levels' scenes hold, composed in code as their scene files would, for the job tests.
using System.Linq;
using UnityEngine;

static class Levels
{
    public static Camera MainCamera(Vector3 position)
    {
        GameObject go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.transform.position = position;
        go.AddComponent<AudioListener>();
        return go.AddComponent<Camera>();
    }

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
        Host.Master();
        Host.Elements("CONSTRUCT_SLOT", "DESPERO", "DESPERO_FILLER", "ENERGY BAR", "ENERGY", "ITEM_SLOT", "MAPCOORDS", "MAPCOORDS_BAR",
            "PORTRAIT", "QUESTIONMARK", "TIMER_BAR", "VICTORY", "VICTORY_NEXT", "VICTORY_PLAY", "VICTORY_SELECT", "VICTORY_TEXT",
            "VICTORY_UNLOCKMESSAGE", "VICTORY_XP_TEXT", "WARNING TEXT", "POPUP_WINDOW", "POPUP_CONTENT");
        foreach (string bar in new[] { "ENERGY BAR", "MAPCOORDS_BAR", "TIMER_BAR", "DESPERO_FILLER" })
            GameObject.Find(bar).GetComponent<Element2D>().content.image = new Texture2D(64, 8) { name = bar };
        foreach (string tag in new[] { "XPText", "ItemText", "ConstructText", "MapCoordsText", "XP", "GLText", "TimerText", "IntroText" })
            new GameObject(tag) { tag = tag }.AddComponent<GUIText>();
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
        return Engine.Asset(() => { GameObject go = new GameObject(name); build(go); return go; });
    }

    /// <summary>A space level's closed flight path: a circle of the given radius round the origin.</summary>
    public static CurveObject Path(float radius, int points)
    {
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
        hero.AddComponent<Rigidbody>().isKinematic = true;
        hero.AddComponent<SphereCollider>().radius = 1;
        hero.AddComponent<CharacterVictory>().victoryPrefab = Prefab("Warp", go => go.AddComponent<MeshRenderer>());
        return hero;
    }
}
