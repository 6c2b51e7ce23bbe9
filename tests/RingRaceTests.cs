// The ring race.
using UnityEngine;
using Xunit;

public class RingRaceTests
{
    /// <summary>
    /// Adds a sphere collider of the given radius and marks it as a trigger, so the membrane and
    /// frame register overlaps instead of blocking the hero. The collider is returned, but RingAt
    /// does not use the return value.
    /// </summary>
    static SphereCollider Trigger(GameObject go, float radius)
    {
        SphereCollider c = go.AddComponent<SphereCollider>();
        c.radius = radius;
        c.isTrigger = true;
        return c;
    }

    /// <summary>
    /// Creates a named child under the parent at a local offset with identity local rotation, so
    /// the child takes the parent's orientation. RingAt relies on this so every ring part faces
    /// along the path.
    /// </summary>
    static GameObject Child(Transform parent, string name, Vector3 local)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = local;
        go.transform.localRotation = Quaternion.identity;
        return go;
    }

    // A segment of the path at the given distance along it, holding one ring group.
    static Ring RingAt(CurveObject path, float distance, bool completion, bool on, Vector3 membraneOffset)
    {
        // The distance becomes a fraction of the curve's length, and Reparameterize (with 12 as
        // its second argument) turns that fraction into a curve parameter. Rings are therefore
        // placed by distance along the curve rather than by raw parameter. For example, on a curve
        // 300 long, a distance of 150 gives the fraction 0.5.
        Curve curve = path.curve;
        float t = curve.Reparameterize(distance / curve.length, 12);
        GameObject seg = new GameObject("Ring Segment " + distance);
        seg.transform.position = curve.Evaluate(t);
        // The segment faces along the curve's tangent, so its children's local z axis points the
        // way the path runs. The Pass box, 8 units along that axis, is therefore reached after the
        // ring itself.
        seg.transform.rotation = Quaternion.LookRotation(curve.Derivative(t));
        seg.AddComponent<PathSegment>();
        RingGroup group = Child(seg.transform, "Group", Vector3.zero).AddComponent<RingGroup>();
        GameObject ringObject = Child(group.transform, "Ring", Vector3.zero);
        GameObject membrane = Child(ringObject.transform, "Membrane", membraneOffset);
        membrane.AddComponent<MeshRenderer>();
        Trigger(membrane, 1.5f);
        // With the membrane centred, the frame sits 6 units up. With the offset (0,6,0) used for
        // the framed ring, the two swap places: the frame lies on the flight line and gets hit,
        // while the membrane is moved out of the way.
        GameObject frame = Child(ringObject.transform, "Frame", membraneOffset == Vector3.zero ? new Vector3(0, 6, 0) : Vector3.zero);
        frame.AddComponent<MeshRenderer>();
        Trigger(frame, 1);
        Ring ring;
        // A completion ring gets no sequence and no pass handler. A normal ring gets one sequence
        // step with the given on state and equal minimum and maximum times of 100.
        if (completion) ring = ringObject.AddComponent<RaceCompletionRing>();
        else
        {
            RingNormal normal = ringObject.AddComponent<RingNormal>();
            normal.sequence = new[] { new RingSequence { on = on, minTime = 100, maxTime = 100 } };
            ring = normal;
        }
        // The membrane and the frame both refer back to the same ring, so a hit on either is
        // reported against that one ring.
        membrane.AddComponent<RingMembrane>().ring = ring;
        frame.AddComponent<RingFrame>().ring = ring;
        GameObject pass = Child(group.transform, "Pass", new Vector3(0, 0, 8));
        BoxCollider box = pass.AddComponent<BoxCollider>();
        box.size = new Vector3(8, 8, 0.2f);
        box.isTrigger = true;
        // The pass trigger is a thin 8 by 8 box, 0.2 deep. Normal rings hold it as passHandler,
        // and the test later reads its Passed flag and moves it to replay a pass.
        RingPass ringPass = pass.AddComponent<RingPass>();
        ringPass.ringGroup = group;
        if (ring is RingNormal) ((RingNormal)ring).passHandler = ringPass;
        group.rings = new[] { ring };
        return ring;
    }

    [Fact]
    public void LitAndDarkRingsAndFramesScoreAndTheLastRingWins()
    {
        // Scene 0 is the race scene, so its level status is stored under sidequest_ringrace. The
        // interface_main scene only creates a Menu object.
        Host.Reset();
        GameSettings.Reset();
        Engine.AddScene("sidequest_ringrace", () => { });
        Engine.AddScene("interface_main", () => new GameObject("Menu"));
        Engine.LoadScene(0);
        GameObject hero = null;
        FollowSpline rig = null;
        RingRaceNotifications notes = null;
        RingRaceHUD hud = null;
        Ring lit = null, dark = null, framed = null, finish = null;
        Engine.Compose(() =>
        {
            Levels.MainCamera(new Vector3(0, 0, -10));
            new GameObject("End Camera") { tag = "EndSceneCamera" }.AddComponent<Camera>().enabled = false;
            Levels.Hud();
            CurveObject path = Levels.Path(300, 8);
            hero = Levels.SpaceHero(path, out rig);
            LanveTixShotSpace gun = hero.AddComponent<LanveTixShotSpace>();
            gun.shotSource = hero.transform;
            RingRaceController controller = rig.gameObject.AddComponent<RingRaceController>();
            controller.followSpline = rig;
            controller.missionText = new GameObject("Intro").AddComponent<MissionStateSetGUIText>();
            controller.missionText.displayTime = 1;
            RingRace race = new GameObject("Race").AddComponent<RingRace>();
            race.ringOnColor = Color.green;
            race.ringOffColor = Color.red;
            notes = new GameObject("Notes").AddComponent<RingRaceNotifications>();
            notes.guitext = notes.gameObject.AddComponent<GUIText>();
            // Good and bad ring messages share the key ExperiencePoints, and frame hits use
            // RingFrame. The asserts below read "+25 XP" after the lit ring and "RingFrame" after
            // the frame hit.
            notes.goodRingMessages = notes.badRingMessages = new[] { "ExperiencePoints" };
            notes.hitRingMessages = new[] { "RingFrame" };
            race.notification = notes;
            hud = new GameObject("Race HUD").AddComponent<RingRaceHUD>();
            hud.score = hud.gameObject.AddComponent<GUIText>();
            // Rings are placed at 150, 220, 290 and 360 along the path: lit, dark, lit with its
            // membrane moved aside so the frame is hit, and the completion ring.
            lit = RingAt(path, 150, false, true, Vector3.zero);
            dark = RingAt(path, 220, false, false, Vector3.zero);
            framed = RingAt(path, 290, false, true, new Vector3(0, 6, 0));
            finish = RingAt(path, 360, true, true, Vector3.zero);
        });
        CharacterStats stats = hero.GetComponent<CharacterStats>();
        Engine.Run(3);
        Assert.False(hero.GetComponent<LanveTixShotSpace>().enabled);

        // Experience goes 0, then 25 after the lit ring, 10 after the dark ring and 5 after the
        // frame hit. Each wait ends on the change and checks the exact value.
        Assert.True(Engine.RunUntil(() => stats.experience > 0, 600));
        Assert.Equal(25, stats.experience);
        Assert.True(lit.GetComponent<RingNormal>().passHandler.Passed);
        Assert.Equal("+25 XP", notes.guitext.text);
        // Passing the same ring again scores nothing.
        Transform pass = lit.GetComponent<RingNormal>().passHandler.transform;
        pass.position = hero.transform.position;
        Engine.Run(2);
        pass.position += Vector3.up * 100;
        Engine.Run(2);
        Assert.Equal(25, stats.experience);

        Assert.True(Engine.RunUntil(() => stats.experience < 25, 300));
        Assert.Equal(10, stats.experience);
        Assert.True(Engine.RunUntil(() => stats.experience < 10, 300));
        Assert.Equal(5, stats.experience);
        Assert.Equal("RingFrame", notes.guitext.text);
        // After 40 more steps the HUD shows the current experience, 5, as plain text.
        Engine.Run(40);
        Assert.Equal("5", hud.score.text);

        // Reaching the completion ring completes the hero's victory and records the race level as
        // finished.
        Assert.True(Engine.RunUntil(() => hero.GetComponent<CharacterVictory>().complete, 300));
        Assert.Equal(LevelStatus.finished, GameSettings.GetLevelStatus("sidequest_ringrace"));
        Engine.Run(5);
        // Rings without a state (the finish ring, a ring switched off) count as not lit.
        lit.Deactivate();
        Assert.False(RingGroup.AtLeastOneRingOn(new[] { finish, lit }));
        Host.NoExceptions();
    }
}
