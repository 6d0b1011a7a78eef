using System;
using System.Globalization;
using System.Linq;
using CalsaLio.API;
using CalsaLio.Economy.Currency.Bonus;
using H.Games.Template.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The engine's host part: builds a scene, runs its frames, feeds a player's commands to it and
/// shows the screen as one status line read from the scene's own objects and the SDK.
/// </summary>
public class Host
{
    public const string Commands = "tap, wait SECONDS, pause, resume, continue, skip, dev NAME, restart, quit";
    public const string SampleCommands = "wait SECONDS, restart, quit";
    private readonly string _scene;

    /// <param name="scene">"game", or one of the tween samples "basics" and "sequences".</param>
    public Host(string scene = "game")
    {
        _scene = scene;
        Engine.Reset();
        Load();
    }

    private bool IsGame => _scene == "game";

    private void Load()
    {
        if (IsGame) Scene.BuildGame();
        else Scene.BuildSample(_scene);
        Engine.Step();
    }

    /// <summary>Runs frames for the given seconds of unscaled time.</summary>
    public void Wait(float seconds)
    {
        for (var i = 0; i < Math.Round(seconds / Engine.FrameTime); i++) Engine.Step();
    }

    /// <summary>Carries out one command line and returns what the screen shows after it, or an error.</summary>
    public string Run(string line)
    {
        var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var command = words.Length > 0 ? words[0] : "";
        var argument = words.Length > 1 ? words[1] : null;
        if (command == "wait")
        {
            if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || !(seconds >= 0) || seconds > 3600)
                return "error: wait takes a number of seconds, e.g. wait 0.5";
            Wait(seconds);
            return Status();
        }
        if (command == "restart")
        {
            Engine.UnloadScene();
            Load();
            return Status();
        }
        if (!IsGame || argument != null && command != "dev")
            return $"error: unknown command '{line.Trim()}' (commands: {(IsGame ? Commands : SampleCommands)})";
        switch (command)
        {
            case "tap":
                var input = Object.FindObjectOfType<InputManager>();
                input.OnTouchBegin();
                input.OnTouchEnd();
                break;
            case "pause":
            case "resume":
                HApi.Gameplay.Pause(command == "pause");
                break;
            case "continue":
                if (!GameController.Ref.IsLost || !HApi.Gameplay.Continue()) return "error: continue is offered only after a loss";
                break;
            case "skip":
                var button = SkipGalaxiesButton.Ref;
                if (!button || !button.gameObject.activeInHierarchy) return "error: the skip button is not shown";
                button.onClick.Invoke();
                break;
            case "dev":
                if (argument == null || !HApi.Development.RunDevAction(argument)) return $"error: no dev action '{argument}'";
                break;
            default:
                return $"error: unknown command '{line.Trim()}' (commands: {Commands})";
        }
        Engine.Step();
        return Status();
    }

    public string Status() => IsGame ? GameStatus() : string.Join(" | ", Object.FindObjectsOfType<Transform>()
        .Where(t => t.name == "cubeA" || t.name == "cubeB" || t.name == "target")
        .Select(t => $"{t.name} pos {t.position} rot {t.eulerAngles} scale {t.localScale}"));

    private static string Texts(Component parent) => string.Join(", ", parent.GetComponentsInChildren<Text>().Select(t => t.text.Replace("\n", " ")));

    private static string GameStatus()
    {
        var game = GameController.Ref;
        var slot = Player.Ref.CurrentSlot;
        var combo = Object.FindObjectOfType<ComboUI>().GetComponentInChildren<Text>();
        var dots = Object.FindObjectOfType<Progress>().GetComponentsInChildren<ProgressDot>().Select(d => d.IsReached ? '*' : 'o');
        var skip = SkipGalaxiesButton.Ref;
        var sounds = HApi.Utils.TakeSoundsPlayed();
        return $"score {HApi.Gameplay.CurrentScore} best {HApi.Gameplay.GetBestScore()} games {HApi.Utils.GetGamesPlayedCount()}" +
               $" | combo {(combo.crossFadeAlpha > 0 ? combo.text : "-")}" +
               $" | shield {Object.FindObjectOfType<ShieldUI>().GetComponent<Text>().text}" +
               $" | galaxy {slot.GalaxyNumber} planet {slot.PlanetIndex}" +
               $" | dots {string.Concat(dots)}" +
               $" | popups [{Texts(Object.FindObjectOfType<Popups>())}]" +
               $" | labels [{Texts(Object.FindObjectOfType<SlotLabels>())}]" +
               $" | sounds [{string.Join(", ", sounds)}]" +
               $" | skip {(skip && skip.gameObject.activeSelf ? skip.GetComponentInChildren<Text>().text : "hidden")}" +
               $" | tutorial {(Object.FindObjectOfType<TutorialBehaviour>() ? "shown" : "hidden")}" +
               $" | speed x{Time.timeScale:0.#}" +
               $" | lost {(game.IsLost ? "yes" : "no")} | paused {(game.IsPaused ? "yes" : "no")}";
    }
}
