/*
 * Walks the generated map by calling MoveSlots again and again, recording each current slot's
 * galaxy, planet, side, x position and orbits, then checks that sequence against ordering,
 * alternation, orbit and shield rules. A second class checks the sound-clip choices and random
 * element picks. Each test runs on the fresh game the base class loads with Random seeded, which
 * keeps the recorded sequences repeatable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The map's rules, walked slot by slot as landings move it.</summary>
public class MapRulesTests : GameTest
{
    /// <summary>
    /// Snapshots the current slot before each MoveSlots call, so entry 0 is the starting slot and
    /// count entries cover count consecutive slots.
    /// </summary>
    private List<(int galaxy, int planet, bool sign, float x, Orbit[] orbits)> Walk(int count)
    {
        var slots = new List<(int, int, bool, float, Orbit[])>();
        for (var i = 0; i < count; i++)
        {
            var s = Map.CurrentSlot;
            slots.Add((s.GalaxyIndex, s.PlanetIndex, s.NextPlanetSign, s.Position.x, s.GetComponentsInChildren<Orbit>()));
            Map.MoveSlots();
        }
        return slots;
    }

    [Fact]
    public void GalaxiesAreACheckpointThenTheirPlanetsOnAlternateSidesWithOrbits()
    {
        // The first enemy of the next planet must have moved after half a second and stay 1.0 to
        // 1.45 units from that planet's position.
        var enemy = Map.NextSlot.GetComponentInChildren<Enemy>();
        var start = enemy.Position;
        Host.Wait(0.5f);
        Assert.NotEqual(start, enemy.Position);
        Assert.InRange(Vector2.Distance(enemy.Position, Map.NextSlot.Position), 1.0f, 1.45f);

        var slots = Walk(40);
        // Galaxy 0 spans 4 slots, galaxy 1 five and galaxy 2 six, each opening with planet 0, so
        // galaxy 3 starts at index 15.
        Assert.Equal(new[] { 0, 1, 2, 3, 0, 1, 2, 3, 4, 0, 1, 2, 3, 4, 5, 0 }, slots.Take(16).Select(s => s.planet));
        Assert.Equal(new[] { 0, 0, 0, 0, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 2, 3 }, slots.Take(16).Select(s => s.galaxy));
        for (var i = 0; i + 1 < slots.Count; i++)
        {
            Assert.NotEqual(slots[i].x, slots[i + 1].x);
            // A slot's NextPlanetSign predicts the following slot's side: true means the next x is
            // larger.
            Assert.Equal(slots[i + 1].x > slots[i].x, slots[i].sign);
            // Only planet 0, the checkpoint, carries no Orbit components.
            Assert.Equal(slots[i].planet == 0, slots[i].orbits.Length == 0);
        }
        // The first galaxy takes its folder's paths in order.
        Assert.Equal(new[] { "BigOne", "SmallPair", "BigOne" }, slots.Skip(1).Take(3).Select(s => s.orbits[0].name));
        // Galaxies 0 to 2 keep a speed multiplier of 1 on the first orbit of every non-checkpoint
        // planet.
        Assert.All(slots.Where(s => s.galaxy < 3 && s.planet > 0), s => Assert.Equal(1, s.orbits[0].DifficultySpeedMultiplier));
        Assert.All(slots.Where(s => s.galaxy == 6 && s.planet > 0), s => Assert.Equal(1.5f, s.orbits[0].DifficultySpeedMultiplier));
        // After one further engine step exactly six Slot objects exist, though the map moved forty
        // times.
        Engine.Step();
        Assert.Equal(6, Object.FindObjectsOfType<Slot>().Length);
    }

    [Fact]
    public void ShieldsFollowTheShieldConfigRules()
    {
        var config = ShieldConfig.Ref;
        // without counts planets since the last shield across galaxy borders; inGalaxy counts
        // shields in the current galaxy and resets when the galaxy changes.
        int without = 0, galaxy = -1, inGalaxy = 0, shields = 0;
        // Checkpoints are filtered out, so they neither add to nor reset the run of unshielded
        // planets.
        foreach (var s in Walk(120).Where(s => s.planet > 0))
        {
            if (s.galaxy != galaxy)
            {
                galaxy = s.galaxy;
                inGalaxy = 0;
            }
            if (s.orbits.Any(o => o.name == "ShieldPath"))
            {
                Assert.True(without >= config.MinPlanetsWithoutShield);
                Assert.True(++inGalaxy <= config.MaxShieldsPerGalaxy);
                without = 0;
                shields++;
            }
            else
            {
                // A planet may stay unshielded past MaxPlanetsWithoutShield only once its galaxy
                // already holds MaxShieldsPerGalaxy shields.
                Assert.False(inGalaxy < config.MaxShieldsPerGalaxy && without >= config.MaxPlanetsWithoutShield);
                without++;
            }
        }
        Assert.True(shields > 5);
    }
}

/// <summary>The random choices: sound clips and close messages.</summary>
public class ChoiceRulesTests : GameTest
{
    private static string[] Play(AudioManager.Sound sound, int times) =>
        Enumerable.Range(0, times).Select(_ => AudioManager.Ref.PlaySound(sound).clip.name).ToArray();

    [Fact]
    public void RandomSoundsUseEveryClipAndNeverOneTwiceInARow()
    {
        var clips = Play(AudioManager.Sound.Jump, 60);
        Assert.All(clips.Zip(clips.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
        Assert.Equal(new[] { "Jump1", "Jump2", "Jump3" }, clips.Distinct().OrderBy(c => c));
    }

    [Fact]
    public void SequentialSoundsCycleThroughTheClips()
    {
        // The combo clips cycle in order and wrap after Combo5; the first call gives Combo2.
        Assert.Equal(new[] { "Combo2", "Combo3", "Combo4", "Combo5", "Combo1", "Combo2" }, Play(AudioManager.Sound.Combo, 6));
    }

    [Fact]
    public void RandomElementsReachTheLastOneAndANullArrayGivesNone()
    {
        var messages = new[] { "Close!", "Wow!", "Almost!", "Oh...", "So close" };
        // Two hundred draws from five messages must hit all five, so the last index is reachable.
        Assert.Equal(5, Enumerable.Range(0, 200).Select(_ => messages.GetRandomElement()).Distinct().Count());
        // On a null array the extension returns null rather than throwing.
        Assert.Null(((string[])null).GetRandomElement());
    }
}
