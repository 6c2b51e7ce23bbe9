// Jobs 10 to 12: planet movement and camera, constructs and items, enemy AI.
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
            new GameObject("Safety Net").AddComponent<SafetyNet>().netActive = true;
            GameObject zone = new GameObject("Death Zone");
            zone.transform.position = new Vector3(0, -10, 0);
            BoxCollider box = zone.AddComponent<BoxCollider>();
            box.size = new Vector3(200, 10, 200);
            box.isTrigger = true;
            zone.AddComponent<DeathZone>();
        });
        Engine.Run(5);
        CharacterController cc = hero.GetComponent<CharacterController>();
        Assert.True(cc.isGrounded);
        Assert.NotNull(hero.GetComponent<LanveTixControllerJnD>().currentPolygon);

        Input.SetAxis("Vertical", 1);
        Engine.Run(60);
        Input.SetAxis("Vertical", 0);
        Assert.True(hero.transform.position.z > 5, hero.transform.position.ToString());
        Assert.Equal(AMode.run, hero.GetComponent<LanveTixAnimation>().mode);
        Transform cam = Camera.main.transform;
        float behind = hero.transform.position.z - cam.position.z;
        Assert.InRange(behind, 3, 12);
        Assert.True(cam.position.y > hero.transform.position.y);

        Host.PressButton("Jump");
        float peak = 0;
        Engine.RunUntil(() => { peak = Mathf.Max(peak, hero.transform.position.y); return false; }, 80);
        Assert.True(peak > 0.5f, peak.ToString());
        Assert.True(cc.isGrounded);
        Assert.Equal(AMode.stand, hero.GetComponent<LanveTixAnimation>().mode);

        // Sideways off the mesh is clamped at its edge.
        Input.SetAxis("Horizontal", 1);
        Engine.Run(90);
        Input.SetAxis("Horizontal", 0);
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
            if (wasGrounded && !la.isGrounded) leftGround = hero.transform.position;
            wasGrounded = la.isGrounded;
            return hero.transform.position.y < -2;
        }, 300));
        Input.SetAxis("Horizontal", 0);
        Assert.True(Engine.RunUntil(() => hero.transform.position.y > -1, 200));
        Assert.True(Vector3.Distance(leftGround, hero.transform.position) < 0.5f, leftGround + " " + hero.transform.position);
        Host.NoExceptions();
    }
}
