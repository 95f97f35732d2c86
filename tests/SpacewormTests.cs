using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SpacewormTests
{
    // A spawned worm head (as GalaxySpawner spawns it, then Init(true)) wanders for 4 s; each of its
    // seven segments must then sit on the path the head travelled, 1.25 units apart along it.
    [Fact]
    public void SegmentsFollowTheHeadAlongItsPath()
    {
        SpacewormController head = null;
        Engine.RegisterScene(90, "Worm", () =>
        {
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.AddComponent<Camera>();
            cam.AddComponent<SineWave>();
            // The singletons' Awake sets Instance; their menu start and level loop are not tested here.
            new GameObject("GameManager").AddComponent<GameManager>().enabled = false;
            var options = new GameObject("GameOptions").AddComponent<GameOptions>();
            typeof(GameOptions).GetField("optionsWindow", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(options, new GameObject("OptionsWindow").transform);
            new GameObject("GalaxySpawner").AddComponent<GalaxySpawner>().enabled = false;
            Globals.Players = new List<PlayerManager.PlayerData>();
            head = Segment("Spaceworm");
            head.WeaponManager = head.gameObject.AddComponent<WeaponManager>();
            head.WeaponManager.Weapons = new List<WeaponManager.WeaponPart>();
            head.WormPartPrefab = Engine.Prefab(Segment("SpacewormPart").gameObject);
            head.transform.position = new Vector3(0f, 5f, 10f);
        });
        Engine.Boot(90);
        GameOptions.Instance.CancelInvoke(); // the options window's delayed setup
        head.Init(true);
        var parts = GalaxySpawner.Instance.transform.Cast<Transform>().ToList();
        var starts = parts.Select(p => p.position).ToList();
        Assert.Equal(7, parts.Count);

        // The head moves at least 1/16 unit a frame, more than the trail's point spacing, so every
        // frame's head position is a point of the trail.
        var path = new List<Vector3> { head.transform.position };
        for (int f = 0; f < 240; f++)
        {
            Engine.Frame();
            path.Insert(0, head.transform.position);
        }
        Assert.True(Vector3.Distance(path[0], path[path.Count - 1]) > 3f, "the head moved");
        for (int i = 0; i < parts.Count; i++)
        {
            Assert.True(Vector3.Distance(parts[i].position, starts[i]) > 1f, "segment " + i + " moved");
            Assert.Equal(1.25f * (i + 1), DistanceAlong(path, parts[i].position), 2);
        }
    }

    static SpacewormController Segment(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<Rigidbody>();
        var worm = go.AddComponent<SpacewormController>();
        worm.AudioSourceImpact = worm.AudioSourceShoot = go.AddComponent<AudioSource>();
        return worm;
    }

    // How far back from the newest point along the path the given point lies; -1 when it is off it.
    static float DistanceAlong(List<Vector3> path, Vector3 point)
    {
        float along = 0f;
        for (int i = 1; i < path.Count; i++)
        {
            Vector3 a = path[i - 1], piece = path[i] - a;
            float t = Mathf.Clamp01(Vector3.Dot(point - a, piece) / piece.sqrMagnitude);
            if (Vector3.Distance(a + piece * t, point) < 0.001f) return along + piece.magnitude * t;
            along += piece.magnitude;
        }
        return -1f;
    }
}
