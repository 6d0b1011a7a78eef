// Stand-in for the publisher SDK (CalsaLio.API, HApi): scores, saves, audio, pause and continue,
// the dev menu, the store's customization event, analytics and the rewarded ad. Best score, games
// played and the custom save live in PlayerPrefs; analytics go to standard error. The SDK's own
// screens are host-facing members that the start calls.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace CalsaLio.API
{
    public class CustomizationID
    {
        public readonly string Id;
        public CustomizationID(string id) { Id = id; }
        public override string ToString() => Id;
    }

    public class AnalyticsParamData
    {
        public readonly string Key, Value;
        public AnalyticsParamData(string key, string value) { Key = key; Value = value; }
    }

    public static class HApi
    {
        private const string BestScoreKey = "HApi/BestScore", GamesPlayedKey = "HApi/GamesPlayed", CustomSaveKey = "HApi/CustomSave";
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

        public static class Gameplay
        {
            private static GameObject _audio;
            private static bool _continuing;

            public static event Action OnGameContinue = () => { };
            public static event Action<bool> OnGamePause = _ => { };

            public static int CurrentScore { get; private set; }
            public static int CurrentStage { get; private set; }
            public static bool IsLost { get; private set; }
            public static bool IsPaused { get; private set; }

            public static void SetCurrentStage(int stage) => CurrentStage = stage;
            public static void SetCurrentScore(int score) => CurrentScore = score;
            public static int GetBestScore() => PlayerPrefs.GetInt(BestScoreKey);

            /// <summary>A new run counts as a game played; the start after a continue does not.</summary>
            public static void StartGame()
            {
                IsLost = false;
                if (_continuing)
                {
                    _continuing = false;
                    return;
                }
                CurrentScore = 0;
                PlayerPrefs.SetInt(GamesPlayedKey, Utils.GetGamesPlayedCount() + 1);
                Utils.SendAnalyticsEvent("game_start");
            }

            public static void LoseGame(string reason)
            {
                IsLost = true;
                PlayerPrefs.SetInt(BestScoreKey, Math.Max(GetBestScore(), CurrentScore));
                Utils.SendAnalyticsEvent("game_lost", new AnalyticsParamData("score", CurrentScore.ToString()));
            }

            public static T GetCustomSave<T>() where T : new() =>
                PlayerPrefs.HasKey(CustomSaveKey) ? JsonSerializer.Deserialize<T>(PlayerPrefs.GetString(CustomSaveKey), Json) : new T();

            public static void SetCustomSave<T>(T save) => PlayerPrefs.SetString(CustomSaveKey, JsonSerializer.Serialize(save, Json));

            public static AudioSource PlaySfx(AudioClip clip) => Play(clip, false);
            public static AudioSource PlayMusic(AudioClip clip) => Play(clip, true);

            /// <summary>Plays on a free AudioSource of the SDK's own object, which outlasts scene loads.</summary>
            private static AudioSource Play(AudioClip clip, bool loop)
            {
                if (!_audio)
                {
                    _audio = new GameObject("HApi Audio");
                    UnityEngine.Object.DontDestroyOnLoad(_audio);
                }
                AudioSource source = null;
                foreach (var s in _audio.GetComponentsInChildren<AudioSource>())
                    if (!s.isPlaying) { source = s; break; }
                source = source ?? _audio.AddComponent<AudioSource>();
                source.clip = clip;
                source.loop = loop;
                source.volume = source.pitch = 1;
                source.Play();
                Utils.SoundsPlayed.Add(clip.name);
                return source;
            }

            /// <summary>The SDK's pause screen opening (true) or closing (false).</summary>
            public static void Pause(bool paused)
            {
                IsPaused = paused;
                OnGamePause(paused);
            }

            /// <summary>The SDK's continue offer, taken after a loss; false while not lost.</summary>
            public static bool Continue()
            {
                if (!IsLost) return false;
                _continuing = true;
                OnGameContinue();
                return true;
            }
        }

        public static class Economy
        {
            public static event Action<CustomizationID> OnCustomizationItemActivated = _ => { };

            /// <summary>The store activating one of its customization items.</summary>
            public static void ActivateCustomizationItem(string id) => OnCustomizationItemActivated(new CustomizationID(id));
        }

        public static class Development
        {
            private static readonly Dictionary<string, Action> Actions = new Dictionary<string, Action>();

            public static void AddCustomDevAction(string name, Action action) => Actions[name] = action;
            public static void RemoveCustomDevAction(string name) => Actions.Remove(name);

            /// <summary>The dev menu running an action by name; false when there is none.</summary>
            public static bool RunDevAction(string name)
            {
                if (!Actions.TryGetValue(name, out var action)) return false;
                action();
                return true;
            }
        }

        public static class Utils
        {
            internal static readonly List<string> SoundsPlayed = new List<string>();

            public static int GetGamesPlayedCount() => PlayerPrefs.GetInt(GamesPlayedKey);

            /// <summary>HAPI_REWARD_AD=unready makes the ad not ready.</summary>
            public static bool IsCustomRewardAdReady() => Environment.GetEnvironmentVariable("HAPI_REWARD_AD") != "unready";

            /// <summary>Watched at once; HAPI_REWARD_AD=fail makes it fail.</summary>
            public static void ShowCustomRewardAd(Action<bool> onFinished)
            {
                var watched = IsCustomRewardAdReady() && Environment.GetEnvironmentVariable("HAPI_REWARD_AD") != "fail";
                SendAnalyticsEvent("reward_ad", new AnalyticsParamData("watched", watched.ToString()));
                onFinished(watched);
            }

            public static void SendAnalyticsEvent(string name, params AnalyticsParamData[] parameters)
            {
                var text = name;
                foreach (var p in parameters) text += $" {p.Key}={p.Value}";
                Console.Error.WriteLine("analytics: " + text);
            }

            /// <summary>The names of the clips played since the last call.</summary>
            public static string[] TakeSoundsPlayed()
            {
                var sounds = SoundsPlayed.ToArray();
                SoundsPlayed.Clear();
                return sounds;
            }
        }
    }
}
