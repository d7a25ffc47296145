/*
 * Builds turrets, targets and health objects in code inside Scene, then runs time forward to check
 * targeting, burst firing, beam and flare placement, damage, death handling and the health-bar
 * objective. Turret gives a NeoTurret one barrel a unit ahead of it, plus one line, one start
 * flare and one end flare, which is why the tests read index 0 of each effect array. Target makes
 * a 2x2x2 box with a rotation-locked rigidbody and 100 health.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TurretTests : GameTest
{
    static NeoTurret Turret(GameObject go)
    {
        var turret = go.AddComponent<NeoTurret>();
        turret.ActiveTransform = go.transform;
        var barrel = Scenes.Make("Barrel", go.transform);
        barrel.transform.localPosition = new Vector3(0, 0, 1);
        turret.Barrels = new[] { barrel.transform };
        turret.FX.Lines = new[] { Scenes.Make("Line", go.transform).AddComponent<LineRenderer>() };
        turret.FX.StartFlare = new[] { Scenes.Make("StartFlare", go.transform).transform };
        turret.FX.EndFlare = new[] { Scenes.Make("EndFlare", go.transform).transform };
        return turret;
    }

    static ObjectHealth Target(string name, Vector3 position, string tag = "Target")
    {
        var target = Scenes.Make(name);
        target.tag = tag;
        target.transform.position = position;
        target.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        target.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        var health = target.AddComponent<ObjectHealth>();
        // Max and current health both start at 100, so a health of 40 reads as a bar fraction of
        // 0.4.
        health.MaxHealth = health.Health = 100;
        return health;
    }

    [Fact]
    public void TheTurretTurnsToTheNearestTargetInRangeAndFiresBurstsThroughThePlayersLayer()
    {
        NeoTurret turret = null;
        ObjectHealth near = null, far = null;
        Scene(() =>
        {
            turret = Turret(Scenes.Make("Turret"));
            turret.TargetTag = "Target";
            turret.Range = 20;
            turret.Damage = 30;
            turret.BurstLength = 1;
            turret.BurstInterval = 0.5f;
            turret.TurretTurnSpeed = 90;
            // Near sits 10 away on +x, Far 15 on +z, and the third target 25 away, beyond the
            // range of 20. A collider on layer 9 stands between at x=5, yet the beam must end at
            // x=9, the near face of Near's 2-unit box.
            near = Target("Near", new Vector3(10, 0, 0));
            far = Target("Far", new Vector3(0, 0, 15));
            Target("OutOfRange", new Vector3(0, 0, -25));
            var shield = Scenes.Make("Ship");
            shield.layer = 9;
            shield.transform.position = new Vector3(5, 0, 0);
            shield.AddComponent<BoxCollider>();
        });
        // By 0.6 s the turret must have chosen Near and turned partway toward +x, without firing
        // yet.
        Host.Run(0.6f);
        Assert.Same(near.transform, turret.Target);
        Assert.InRange(Vector3.Dot(turret.transform.forward, Vector3.right), 0.05f, 0.35f);
        Assert.False(turret.FX.Lines[0].gameObject.activeSelf);

        // One second later a burst must be live: the end flare sits on the beam's end point, Near
        // has lost between 1 and 30 health, and Far is untouched.
        Host.Run(1);
        Assert.True(turret.FX.Lines[0].gameObject.activeSelf);
        Assert.Equal(9, turret.FX.Lines[0].GetPosition(1).x, 2);
        Assert.Equal(turret.FX.Lines[0].GetPosition(1), turret.FX.EndFlare[0].position);
        Assert.InRange(near.Health, 70, 99);
        Assert.Equal(100, far.Health);

        // After another 0.55 s the beam must be off again between bursts.
        Host.Run(0.55f);
        Assert.False(turret.FX.Lines[0].gameObject.activeSelf);
    }

    [Fact]
    public void AnObjectDiesOnceWithItsExplosionsAndIsDestroyed()
    {
        ObjectHealth health = null;
        NeoTurret attacker = null;
        ObjectHealth victim = null;
        var deaths = 0;
        Scene(() =>
        {
            attacker = Turret(Scenes.Make("Attacker"));
            attacker.TargetTag = "Target";
            attacker.Range = 50;
            health = Target("Station", new Vector3(10, 0, 0));
            // The station is both a target and a turret aimed at the Victim tag. Its explosion
            // prefabs each carry a Light, so FindObjectsOfType can find spawned explosions. The
            // explosion count and interval are pinned to 3 and 0.1 s.
            Turret(health.gameObject);
            Scenes.Make("Clamp", health.transform).AddComponent<Grappleable>();
            health.ExplosionsData.SmallPrefab = Host.Prefab("Small");
            health.ExplosionsData.BigPrefab = Host.Prefab("Big");
            health.ExplosionsData.SmallPrefab.AddComponent<Light>();
            health.ExplosionsData.BigPrefab.AddComponent<Light>();
            health.ExplosionsData.MinExplosions = health.ExplosionsData.MaxExplosions = 3;
            health.ExplosionsData.MinInterval = health.ExplosionsData.MaxInterval = 0.1f;
            health.ExplosionsData.DriftStrength = 5;
            health.OnDeathEvent.AddListener(() => deaths++);
            var guns = health.GetComponent<NeoTurret>();
            guns.TargetTag = "Victim";
            guns.Range = 50;
            guns.Damage = 30;
            guns.BurstLength = 10;
            guns.TurretTurnSpeed = 1000;
            victim = Target("Victim", new Vector3(10, 0, 20), "Victim");
        });
        Host.Run(0.6f);
        Assert.Same(health.transform, attacker.Target);
        // A direct DamageOverTime of 60 only drops health from 100 to about 98, not by the whole
        // 60.
        health.DamageOverTime(60, attacker);
        Assert.Equal(98, health.Health, 1);

        // At 0.5 health, two calls must still count one death. The attacker drops its target, the
        // tag becomes Untagged, the Grappleable child is disabled, the body is freed and drifting,
        // and the station's own turret is Dead with its beam off.
        health.Health = 0.5f;
        health.DamageOverTime(60, attacker);
        health.DamageOverTime(60, attacker);
        Assert.Equal(1, deaths);
        Assert.Null(attacker.Target);
        Assert.Equal("Untagged", health.tag);
        Assert.False(health.GetComponentInChildren<Grappleable>().enabled);
        Assert.Equal(RigidbodyConstraints.None, health.GetComponent<Rigidbody>().constraints);
        Assert.NotEqual(Vector3.zero, health.GetComponent<Rigidbody>().velocity);
        Assert.True(health.GetComponent<NeoTurret>().Dead);
        var beam = health.GetComponent<NeoTurret>().FX.Lines[0].gameObject;
        Assert.False(beam.activeSelf);
        var victimHealth = victim.Health;
        Assert.True(victimHealth < 100);

        // Half a second later the victim must have taken no further damage, three explosion lights
        // must exist, and the station must be destroyed.
        Host.Run(0.5f);
        Assert.False(beam.activeSelf);
        Assert.Equal(victimHealth, victim.Health);
        var explosions = Object.FindObjectsOfType<Light>().Select(l => l.name).ToArray();
        Assert.Equal(new[] { "Small(Clone)", "Small(Clone)", "Big(Clone)" }, explosions);
        Assert.False(health);
    }

    [Fact]
    public void TheHealthBarFollowsHealthAndItsThresholdEventFiresOnce()
    {
        HealthObjective objective = null;
        var events = 0;
        Scene(() =>
        {
            objective = Scenes.Make("Objective").AddComponent<HealthObjective>();
            objective.Health = Target("Station", Vector3.zero);
            objective.HealthBar = Scenes.Make("Bar").AddComponent<UnityEngine.UI.Image>();
            objective.HealthThreshold = 25;
            objective.ThresholdEvent.AddListener(() => events++);
        });
        // Dropping from 40 to 20, below the threshold of 25, must fire ThresholdEvent exactly once
        // over the following 0.2 s.
        objective.Health.Health = 40;
        Host.Frame();
        Assert.Equal(0.4f, objective.HealthBar.fillAmount, 3);
        objective.Health.Health = 20;
        Host.Run(0.2f);
        Assert.Equal(1, events);
    }
}
