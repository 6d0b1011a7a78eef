using System;
using System.IO;
using System.Linq;
using CalsaLio.API;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays a fresh game scene built by the start's scene code, with PlayerPrefs in a
/// temporary file and Random seeded.
/// </summary>
public abstract class GameTest : IDisposable
{
    private string _prefs = Path.GetTempFileName();
    protected Host Host;

    protected GameTest() => Load();

    /// <summary>Starts the program anew on the given saved PlayerPrefs (a JSON object).</summary>
    protected void Load(string savedPrefs = "{}", string scene = "game", string rewardAd = null)
    {
        File.Delete(_prefs);
        _prefs = Path.GetTempFileName();
        File.WriteAllText(_prefs, savedPrefs);
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", _prefs);
        Environment.SetEnvironmentVariable("HAPI_REWARD_AD", rewardAd);
        UnityEngine.Random.InitState(7);
        Host = new Host(scene);
        HApi.Utils.TakeSoundsPlayed();
    }

    public void Dispose() => File.Delete(_prefs);

    protected static Player Player => Player.Ref;
    protected static GameController Game => GameController.Ref;
    protected static MapController Map => Object.FindObjectOfType<MapController>();

    protected static string[] Popups() =>
        Object.FindObjectOfType<Popups>().GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    /// <summary>Taps once the enemies of the next planet are gone, so the jump is safe, and lands.</summary>
    protected void SafeJump(float wait = 0.5f)
    {
        foreach (var enemy in Map.NextSlot.GetComponentsInChildren<Enemy>().Where(e => !e.CompareTag("Shield"))) enemy.ForceKill();
        Host.Run("tap");
        Host.Wait(wait);
    }

    /// <summary>Keeps jumping, as a player does, until the condition holds.</summary>
    protected void JumpUntil(Func<bool> condition, int taps = 200)
    {
        for (var i = 0; i < taps && !condition(); i++)
        {
            Host.Run("tap");
            for (var f = 0; f < 40 && !condition(); f++) Engine.Step();
        }
        Assert.True(condition());
    }
}
