/*
 * Runs one play session. A first touch or a watched reward ad starts the game, and gameplay code
 * reports score, planets and galaxies. Losing raises GameLost at once, then after a delay adds the
 * run's counters to lifetime stats saved through HApi and reports the loss. A continue from HApi
 * clears the counters already added and resumes play. Lifetime averages decide whether a
 * skip-galaxies ad button is offered, and a successful ad starts the game in skipping mode, where
 * Update raises Time.timeScale until enough galaxies pass. Other code reaches the instance through
 * the static Ref.
 */
using DG.Tweening;
using H.Games.Template.Tutorial;
using CalsaLio.API;
using CalsaLio.Economy.Currency.Bonus;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last controller to wake is the one other code reaches.
    /// </summary>
    public static GameController Ref { get; private set; }

    /// <summary>
    /// Each event starts with an empty handler, so raising it needs no null check.
    /// </summary>
    public event Action GameStarted = () => { };

    public event Action GameLost = () => { };

    public event Action GameContinued = () => { };

    public event Action GamePaused = () => { };

    public event Action GameUnpaused = () => { };

    public event Action<CustomizationID> CustomizationItemActivated = _ => { };


    /// <summary>
    /// True from a successful skip ad until GalaxyReached counts GalaxiesToSkip galaxies.
    /// </summary>
    public bool IsSkippingLevels { get; private set; }

    /// <summary>
    /// Start computes it and never sets it below 1; the ForceSkipLevels dev action sets it to 50.
    /// </summary>
    public int GalaxiesToSkip { get; private set; }

    public bool IsPlaying
    {
        get
        {
            return IsGameStarted && !IsPaused && !IsLost;
        }
    }

    public bool IsGameStarted { get; private set; }

    public bool IsPaused { get; private set; }

    public bool IsLost { get; private set; }


    private const string IsPlayerImmortalPref = "GameController/IsPlayerImmortal";


    [SerializeField]
    private float _loseGameDelay = 1f;

    private TutorialBehaviour _tutorialBehaviour;

    private SaveGame _saveGame;

    private int _gamesPlayed;

    private int _currentScore, _bestScore,
        _planetsFinished, _galaxiesFinished, _scoreGathered, _galaxiesBeforeContinue;

    // Popup stuff.
    private bool _isBestScoreBeaten;
    private bool _isAverageBeaten;

    // Stats of the player
    public int BestGalaxy => _saveGame.LifetimeBestGalaxy;
    /// <summary>
    /// These use integer division, so fractions drop: 25 lifetime galaxies over 10 games averages
    /// 2.
    /// </summary>
    public int AverageScore => _saveGame.LifetimeScore / _gamesPlayed;
    public int AveragePlanets => _saveGame.LifetimePlanets / _gamesPlayed;
    public int AverageGalaxies => _saveGame.LifetimeGalaxies / _gamesPlayed;


    /// <summary>
    /// Stored in PlayerPrefs as 1 or 0, so the flag outlives the scene and the session; only the
    /// dev action changes it.
    /// </summary>
    public static bool IsPlayerImmortal
    {
        get
        {
            return PlayerPrefs.GetInt(IsPlayerImmortalPref, 0) > 0;
        }
        private set
        {
            PlayerPrefs.SetInt(IsPlayerImmortalPref, value ? 1 : 0);
        }
    }

    private float TimeScale
    {
        get
        {
            // Pausing takes priority over skipping and freezes scaled time entirely.
            if (IsPaused)
                return 0f;

            if (IsSkippingLevels)
                // Each 10 galaxies to skip add +1 to the speed, up to +5
                return CustomAdsConfig.Ref.SkippingTimeScale + Mathf.Min(5f, GalaxiesToSkip/10f);

            return 1;
        }
    }


    void Awake()
    {
        Ref = this;
        Application.targetFrameRate = 120;
    }

    void Start()
    {
        // Resets any scale a previous scene left behind; Update overwrites it every frame after
        // this.
        Time.timeScale = 1;

        // Done in Start because InputManager assigns its Ref in Awake, which Unity runs before any
        // Start for objects loaded together; subscribing earlier could find Ref unset.
        _tutorialBehaviour = GameObject.FindObjectOfType<TutorialBehaviour>();

        // Subscribe to callbacks
        InputManager.SubscribeToTouchBegin(OnTouchBegin);

        // A failure anywhere in this block is only logged, and the rest of the setup is skipped,
        // including the skip button.
        try
        {
            HApi.Gameplay.SetCurrentStage(0);
            HApi.Gameplay.OnGameContinue += OnGameContinue;
            HApi.Gameplay.OnGamePause += OnGamePaused;
            HApi.Economy.OnCustomizationItemActivated += OnCustomizationItemActivated;

            // Development actions
            HApi.Development.AddCustomDevAction("Toggle godmode", TogglePlayerImmortality);
            HApi.Development.AddCustomDevAction("ForceSkipLevels", ForceSkipLevels);

            // Get stats
            _saveGame = HApi.Gameplay.GetCustomSave<SaveGame>();
            _gamesPlayed = HApi.Utils.GetGamesPlayedCount();

            // Calculate how many galaxies to skip (euristic)
            float[] weights = { AverageGalaxies, _saveGame.LifetimeBestGalaxy };
            float[] wages = { CustomAdsConfig.Ref.AverageGalaxyWage, CustomAdsConfig.Ref.BestGalaxyWage };
            // Weighted mean of the average and best galaxy: with average 4, best 10 and wages 3
            // and 1, (12 + 10) / 4 = 5.5, floored to 5.
            var weightedGalaxies = weights.Select((t, i) => t * wages[i]).Sum();
            GalaxiesToSkip = Mathf.Max(1, Mathf.FloorToInt(weightedGalaxies/wages.Sum()));

            TryShowSkipGalaxiesButton();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning(e);
        }
    }

    void Update()
    {
        // Re-applied every frame, so pause and skipping changes take effect without each caller
        // touching Time.timeScale.
        Time.timeScale = TimeScale;
    }

    void OnDestroy()
    {
        try
        {
            var instance = SkipGalaxiesButton.Ref;
            // Removes the click handler added in TryShowSkipGalaxiesButton, so the button holds no
            // reference to a destroyed controller.
            if (instance)
                instance.OnClick -= ShowSkipGalaxiesAd;

            // Unsubscribe from callbacks
            HApi.Gameplay.OnGameContinue -= OnGameContinue;
            HApi.Gameplay.OnGamePause -= OnGamePaused;
            HApi.Economy.OnCustomizationItemActivated -= OnCustomizationItemActivated;

            // Development actions
            HApi.Development.RemoveCustomDevAction("Toggle godmode");
            HApi.Development.RemoveCustomDevAction("ForceSkipLevels");
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning(e);
        }
    }

    void OnCustomizationItemActivated(CustomizationID customizationId)
    {
        CustomizationItemActivated(customizationId);
    }

    void OnTouchBegin()
    {
        StartGame();
    }

    void OnGameContinue()
    {
        ContinueGame();
    }

    void OnGamePaused(bool paused)
    {
        // IsPaused feeds TimeScale, so the next Update sets Time.timeScale to 0 or back.
        IsPaused = paused;

        if (paused)
            GamePaused();
        else
            GameUnpaused();
    }



    /// <summary>
    /// Starts game.
    /// </summary>
    private void StartGame()
    {
        // Both the first touch and a successful skip ad call this, and the flag turns the second
        // call into a no-op.
        if (IsGameStarted)
            return;

        // From here on, touches no longer start anything.
        InputManager.UnsubscribeToTouchBegin(OnTouchBegin);

        IsGameStarted = true;
        GameStarted();
        _tutorialBehaviour.Hide();

        try
        {
            // Start game and set stage so we track analytics events
            HApi.Gameplay.StartGame();
            HApi.Gameplay.SetCurrentStage(0);

            // Get best score
            _bestScore = HApi.Gameplay.GetBestScore();

            // The skip offer ends once play begins, whether it was started by a touch or by the
            // ad.
            var skipGalaxiesButton = SkipGalaxiesButton.Ref;
            if (skipGalaxiesButton)
                skipGalaxiesButton.Hide();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning(e);
        }
    }

    private void ContinueGame()
    {
        // The lifetime totals already took these counters on the previous loss, so zeroing them
        // keeps the next loss from adding them twice. _currentScore is kept, so popups compare the
        // whole run, and _galaxiesBeforeContinue keeps the run's galaxies for the best galaxy.
        _galaxiesBeforeContinue += _galaxiesFinished;
        _galaxiesFinished = _planetsFinished = _scoreGathered = 0;
        // Clearing IsLost makes IsPlaying true again unless the game is paused.
        IsLost = false;

        GameContinued();

        try
        {
            HApi.Gameplay.StartGame();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning(e);
        }
    }

    /// <summary>
    /// Increments score by specified value.
    /// </summary>
    /// <param name="amount">Amount.</param>
    public void IncrementScore(int amount = 1)
    {
        try
        {
            _scoreGathered += amount;
            // _scoreGathered counts only since the last continue and feeds the lifetime totals;
            // _currentScore counts the whole run and is what HApi and the popups see.
            HApi.Gameplay.SetCurrentScore(_currentScore += amount);

            // Score popups
            if (!_isBestScoreBeaten && _bestScore > 0 && _bestScore < _currentScore)
            {
                Popups.ShowPopup("New\nHighscore!", GetScoreLabelPosition(), Popups.PopupType.HighScore);
                _isBestScoreBeaten = true;
                AudioManager.Ref.PlaySound(AudioManager.Sound.HighScore);
            }
            else if (!_isAverageBeaten && AverageScore > 0 && AverageScore < _currentScore)
            {
                Popups.ShowPopup("Over\nAverage!", GetScoreLabelPosition(), Popups.PopupType.AverageScore);
                _isAverageBeaten = true;
                AudioManager.Ref.PlaySound(AudioManager.Sound.AverageScore);
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning(e);
        }
    }

    public void PlanetReached()
    {
        ++_planetsFinished;
        AudioManager.Ref.PlaySound(AudioManager.Sound.Planet);
    }

    public void GalaxyReached()
    {
        ++_galaxiesFinished;
        AudioManager.Ref.PlaySound(AudioManager.Sound.Checkpoint);

        // _galaxiesFinished restarts at 0 after a continue, so the skip target is counted from the
        // last continue.
        if (IsSkippingLevels && _galaxiesFinished >= GalaxiesToSkip)
        {
            OnSkippingLevelsFinished();
        }
    }

    /// <summary>
    /// Loses game.
    /// </summary>
    public void LoseGame()
    {
        // The best galaxy counts the whole run, including galaxies finished before any continue.
        // It is set now so that _saveGame already holds it when the delayed save runs.
        IsLost = true;

        // Update lifetime galaxies
        _saveGame.LifetimeBestGalaxy =
            Mathf.Max(_saveGame.LifetimeBestGalaxy, _galaxiesBeforeContinue + _galaxiesFinished);

        // Invoke before HApi to avoid eceptions
        GameLost();

        // Invoke finds the method by its name string, so renaming LoseGameOnHapi breaks the
        // delayed loss report; the delay runs on scaled time.
        Invoke("LoseGameOnHapi", _loseGameDelay);
    }

    private void LoseGameOnHapi()
    {
        // Only counters gathered since the last continue are added here, and ContinueGame zeroes
        // them afterward. SaveGame is a struct, so changes stay in the field until SetCustomSave
        // stores them.
        try
        {
            // Update stats
            _saveGame.LifetimeGalaxies += _galaxiesFinished;
            _saveGame.LifetimePlanets += _planetsFinished;
            _saveGame.LifetimeScore += _scoreGathered;

            HApi.Gameplay.SetCustomSave(_saveGame);
            HApi.Gameplay.LoseGame(null);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning(e);
        }
    }


    private Vector2 GetScoreLabelPosition()
    {
        var player = Player.Ref;
        var current = player.CurrentSlot.Position;
        var next = player.NextSlot.Position;

        // Midpoint of the current and next slot, for example (0,0) and (4,2) give (2,1).
        return (next + current) / 2;
    }


    #region Dev actions

    private static void TogglePlayerImmortality()
    {
        IsPlayerImmortal = !IsPlayerImmortal;
    }

    private void ForceSkipLevels()
    {
        // Skipping 50 galaxies puts TimeScale at its +5 cap.
        GalaxiesToSkip = 50;
        OnSkipLevelAdWatched(true);
    }

    #endregion


    #region Skip Galaxies Button

    /// <summary>
    /// Determines whether skipping ad is availabe.
    /// </summary>
    private bool ShouldSkipGalaxiesAdBeAvailable()
    {
        // All three must hold: an ad is ready, enough games have been played, and the lifetime
        // average galaxy count is high enough.
        return HApi.Utils.IsCustomRewardAdReady()
            && _gamesPlayed >= CustomAdsConfig.Ref.MinGamesToPlayToSkipGalaxies
            && AverageGalaxies >= CustomAdsConfig.Ref.MinAverageGalaxies;
    }

    /// <summary>
    /// Tries to show skip galaxies button.
    /// </summary>
    /// <returns>true if we can show skip button, false otherwise</returns>
    private bool TryShowSkipGalaxiesButton()
    {
        var instance = SkipGalaxiesButton.Ref;
        if (ShouldSkipGalaxiesAdBeAvailable() && instance)
        {
            SendAnalyticsButton("avg_score_start_show");

            instance.Show(GalaxiesToSkip);
            // OnDestroy removes this handler.
            instance.OnClick += ShowSkipGalaxiesAd;

            return true;
        }
        else
        {
            return false;
        }
    }

    private void ShowSkipGalaxiesAd()
    {
        HApi.Utils.ShowCustomRewardAd(OnSkipLevelAdWatched);

        SendAnalyticsButton("avg_score_start_clicked");
    }

    private void OnSkipLevelAdWatched(bool success)
    {
        // A failed ad leaves skipping off and the game waiting for a touch.
        IsSkippingLevels = success;

        if (success)
        {
            StartGame();
        }
        else
        {
            Popups.ShowPopup("Ad failed", GetScoreLabelPosition(), Popups.PopupType.AverageScore);
        }
    }

    private void OnSkippingLevelsFinished()
    {
        IsSkippingLevels = false;
        Time.timeScale = 1;

        SendAnalyticsButtonWithScore("avg_score_start_finished");
    }

    private void SendAnalyticsButton(string actionName)
    {
        HApi.Utils.SendAnalyticsEvent(actionName, new AnalyticsParamData("st1", "bonus"));
    }

    private void SendAnalyticsButtonWithScore(string actionName)
    {
        // Doubled braces are literal, giving for example "{start_score = 120, start_stage = 10}".
        var args = $"{{start_score = {_currentScore}, start_stage = {_galaxiesFinished}}}";
        HApi.Utils.SendAnalyticsEvent(actionName,
                                      new AnalyticsParamData("st1", "bonus"),
                                      new AnalyticsParamData("args", args));
    }

    #endregion


    #region Save

    [Serializable]
    private struct SaveGame
    {
        public int LifetimeGalaxies;
        public int LifetimePlanets;
        public int LifetimeScore;
        public int LifetimeBestGalaxy;
    }

    #endregion
}
