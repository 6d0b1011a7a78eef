using System.Linq;
using CalsaLio.API;
using CalsaLio.Economy.Currency.Bonus;
using H.Games.Template.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>One test a job of the game, played through the scene as a player plays it.</summary>
public class GameJobsTests : GameTest
{
    private static readonly string[] CloseMessages = { "CLOSE!", "WOW!", "ALMOST!", "OH...", "SO CLOSE" };

    private static ProgressDot[] Dots => Object.FindObjectOfType<Progress>().GetComponentsInChildren<ProgressDot>();
    private static Text ComboText => Object.FindObjectOfType<ComboUI>().GetComponentInChildren<Text>();

    [Fact]
    public void LandingScoresGalaxyNumberTimesComboPlaysThePlanetSoundAndLightsADot()
    {
        Host.Wait(1.2f);
        SafeJump();
        Assert.True(Game.IsGameStarted);
        Assert.Equal(1, HApi.Utils.GetGamesPlayedCount());
        Assert.Equal(1, Map.CurrentSlot.PlanetIndex);
        Assert.Equal(1, HApi.Gameplay.CurrentScore);
        Assert.Contains("Planet", HApi.Utils.TakeSoundsPlayed());
        Assert.Equal(new[] { true, false, false }, Dots.Select(d => d.IsReached));
        SafeJump();
        Assert.Equal(1 + 2, HApi.Gameplay.CurrentScore);
    }

    [Fact]
    public void QuickTapsRaiseTheComboUpToItsMaxAndIdleTimeDecaysIt()
    {
        Host.Wait(1.2f);
        SafeJump();
        SafeJump();
        Assert.Equal(2, Player.ComboCount);
        Assert.Contains("X2", Popups());
        Assert.Equal("x2", ComboText.text);
        Assert.Equal(1, ComboText.crossFadeAlpha);
        for (var i = 0; i < 5; i++) SafeJump();
        Assert.Equal(ComboConfig.Ref.MaxCombo, Player.ComboCount);
        Host.Wait(2.1f);
        Assert.Equal(ComboConfig.Ref.MaxCombo - 1, Player.ComboCount);
        Host.Wait(8);
        Assert.Equal(0, ComboText.crossFadeAlpha);
    }

    [Fact]
    public void ReachingACheckpointStartsTheNextGalaxy()
    {
        var sky = Camera.main.GetComponentInChildren<SpriteRenderer>(true);
        for (var i = 0; i < 4; i++) SafeJump();
        Assert.True(Map.CurrentSlot.IsCheckpoint);
        Assert.Equal(2, Map.CurrentSlot.GalaxyNumber);
        Assert.Contains("Checkpoint", HApi.Utils.TakeSoundsPlayed());
        Assert.Contains("2", Object.FindObjectOfType<SlotLabels>().GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Equal(4, Dots.Length);
        Assert.DoesNotContain(Dots, d => d.IsReached);
        Host.Wait(1);
        Assert.Equal(GalaxiesVisuals.Ref.GetGalaxyLook(1).SkyColor, sky.color);
    }

    [Fact]
    public void AnEnemyHitMidJumpKillsAndTheSdkGetsTheLossAfterTheDelay()
    {
        JumpUntil(() => Game.IsLost);
        Assert.False(Player.gameObject.activeSelf);
        Assert.Contains("Death", HApi.Utils.TakeSoundsPlayed());
        Assert.False(HApi.Gameplay.IsLost);
        Host.Wait(1.1f);
        Assert.True(HApi.Gameplay.IsLost);
        Assert.True(HApi.Gameplay.CurrentScore > 0);
        Assert.Equal(HApi.Gameplay.CurrentScore, HApi.Gameplay.GetBestScore());
    }

    [Fact]
    public void RestartIsANewGameThatKeepsGamesPlayedAndLifetimeStats()
    {
        JumpUntil(() => Game.IsLost);
        Host.Wait(1.1f);
        var score = HApi.Gameplay.CurrentScore;
        Host.Run("restart");
        Assert.False(Game.IsGameStarted);
        Assert.True(Object.FindObjectOfType<TutorialBehaviour>());
        Assert.Equal(score, Game.AverageScore);
        Assert.Equal(score, HApi.Gameplay.GetBestScore());
        Host.Run("tap");
        Assert.Equal(2, HApi.Utils.GetGamesPlayedCount());
    }

    [Fact]
    public void ANearMissShowsACloseMessageOnLanding()
    {
        Host.Run("dev Toggle godmode");
        JumpUntil(() => Popups().Any(CloseMessages.Contains));
    }

    [Fact]
    public void AShieldIsPickedUpAndAHitThenBouncesBackAndUsesItUp()
    {
        for (var i = 0; i < 40 && Player.ShieldCount == 0; i++) SafeJump();
        Assert.Equal(1, Player.ShieldCount);
        Assert.Equal("1", Object.FindObjectOfType<ShieldUI>().GetComponent<Text>().text);
        var bounced = false;
        Player.Bounced += () => bounced = true;
        JumpUntil(() => bounced);
        var current = Map.CurrentSlot;
        Host.Wait(1);
        Assert.False(Game.IsLost);
        Assert.Equal(0, Player.ShieldCount);
        Assert.Same(current, Map.CurrentSlot);
        Assert.True(Vector2.Distance(current.Position, Player.transform.position) < 0.05f);
    }

    [Fact]
    public void ContinueRebornsOnTheCurrentPlanetWithAShieldAndRespawnsTheEnemiesAhead()
    {
        JumpUntil(() => Game.IsLost);
        Host.Wait(1.1f);
        var ahead = Map.NextSlot.GetComponentsInChildren<Enemy>().Where(e => !e.IsKilled).ToArray();
        Host.Run("continue");
        Assert.False(Game.IsLost);
        Assert.True(Player.gameObject.activeSelf);
        Assert.Equal(1, Player.ShieldCount);
        Assert.Equal(Map.CurrentSlot.Position, Player.transform.position);
        Assert.All(ahead, e => Assert.True(e.IsKilled));
        Assert.Equal(Map.NextSlot.GetComponentsInChildren<Orbit>().Sum(o => o.OrbitPath.Enemies.Length),
            Map.NextSlot.GetComponentsInChildren<Enemy>().Count(e => !e.IsKilled && !ahead.Contains(e)));
        Assert.Equal(1, HApi.Utils.GetGamesPlayedCount());
    }

    [Fact]
    public void PauseStopsTimeAndTapsUntilResumed()
    {
        SafeJump();
        Host.Run("pause");
        var time = Time.time;
        Host.Run("tap");
        Host.Wait(1);
        Assert.Equal(time, Time.time);
        Assert.Equal(1, Map.CurrentSlot.PlanetIndex);
        Host.Run("resume");
        SafeJump();
        Assert.Equal(2, Map.CurrentSlot.PlanetIndex);
    }

    [Theory]
    [InlineData("{\"HApi/BestScore\":1}", "NEW\nHIGHSCORE!")]
    [InlineData("{\"HApi/GamesPlayed\":2,\"HApi/CustomSave\":\"{\\\"LifetimeScore\\\":2}\"}", "OVER\nAVERAGE!")]
    public void ScoringPastTheBestOrTheAverageShowsItsPopup(string savedPrefs, string popup)
    {
        Load(savedPrefs);
        SafeJump(1.2f);
        Assert.Equal(1, HApi.Gameplay.CurrentScore);
        Assert.DoesNotContain(popup, Popups());
        SafeJump();
        Assert.Equal(2, HApi.Gameplay.CurrentScore);
        Assert.Contains(popup, Popups());
    }

    private const string SkipEligible = "{\"HApi/GamesPlayed\":3,\"HApi/CustomSave\":\"{\\\"LifetimeGalaxies\\\":6,\\\"LifetimeBestGalaxy\\\":3}\"}";

    [Fact]
    public void SkipGalaxiesPlaysTheAdAndAutoJumpsWithAShieldAtSpeedUntilThatManyGalaxies()
    {
        Load(SkipEligible);
        var button = SkipGalaxiesButton.Ref;
        Assert.True(button.gameObject.activeSelf);
        Assert.Equal("SKIP 2 GALAXIES", button.GetComponentInChildren<Text>().text);
        Host.Run("skip");
        Assert.True(Game.IsSkippingLevels);
        Assert.False(button.gameObject.activeSelf);
        Assert.Equal(1, Player.ShieldCount);
        Assert.Equal(2.2f, Time.timeScale, 3);
        Host.Wait(6);
        Assert.False(Game.IsSkippingLevels);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(3, Map.CurrentSlot.GalaxyNumber);
        Assert.True(Map.CurrentSlot.IsCheckpoint);
    }

    [Fact]
    public void TheFirstTapStartsTheRunAndHidesTheSkipButton()
    {
        Load(SkipEligible);
        Host.Run("tap");
        Assert.True(Game.IsGameStarted);
        Assert.False(Game.IsSkippingLevels);
        Assert.Equal(4, HApi.Utils.GetGamesPlayedCount());
        Assert.False(SkipGalaxiesButton.Ref.gameObject.activeSelf);
        Host.Wait(0.5f);
        Assert.Equal(1, Player.ComboCount);
        Assert.Equal(1, HApi.Gameplay.CurrentScore);
        Assert.Equal(1, Map.CurrentSlot.PlanetIndex);
    }

    [Fact]
    public void AFailedAdShowsAdFailedAndKeepsNormalSpeed()
    {
        Load(SkipEligible, rewardAd: "fail");
        Host.Run("skip");
        Assert.Contains("AD FAILED", Popups());
        Assert.False(Game.IsSkippingLevels);
        Assert.Equal(1, Time.timeScale);
    }

    [Theory]
    [InlineData("{\"HApi/GamesPlayed\":2,\"HApi/CustomSave\":\"{\\\"LifetimeGalaxies\\\":6}\"}", null)]
    [InlineData("{\"HApi/GamesPlayed\":3,\"HApi/CustomSave\":\"{\\\"LifetimeGalaxies\\\":2}\"}", null)]
    [InlineData(SkipEligible, "unready")]
    public void TheSkipButtonStaysHiddenWithoutEnoughGamesGalaxiesOrAReadyAd(string savedPrefs, string ad)
    {
        Load(savedPrefs, rewardAd: ad);
        Assert.False(SkipGalaxiesButton.Ref.gameObject.activeSelf);
    }

    [Fact]
    public void GodmodeMakesHitsBounceAndOutlastsARestart()
    {
        Host.Run("dev Toggle godmode");
        var bounced = false;
        Player.Bounced += () => bounced = true;
        JumpUntil(() => bounced);
        Assert.False(Game.IsLost);
        Host.Run("restart");
        Assert.True(GameController.IsPlayerImmortal);
    }

    [Fact]
    public void ForceSkipLevelsSkipsFiftyGalaxiesAtTheCappedSpeed()
    {
        Host.Run("dev ForceSkipLevels");
        Assert.True(Game.IsSkippingLevels);
        Assert.Equal(50, Game.GalaxiesToSkip);
        Assert.Equal(7, Time.timeScale);
        Host.Wait(1);
        Assert.True(Map.CurrentSlot.PlanetIndex > 0 || Map.CurrentSlot.GalaxyIndex > 0);
    }

    [Fact]
    public void AStoreCustomizationActivationReachesTheGame()
    {
        CustomizationID activated = null;
        Game.CustomizationItemActivated += id => activated = id;
        HApi.Economy.ActivateCustomizationItem("golden-ship");
        Assert.Equal("golden-ship", activated.Id);
    }

    [Fact]
    public void MusicFadesInOnceAndPlaysOnThroughARestart()
    {
        var field = typeof(AudioManager).GetField("_musicAudioSource", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        var music = (AudioSource)field.GetValue(null);
        Assert.InRange(music.volume, 0.001f, 0.1f);
        Host.Wait(1);
        Assert.Equal(1, music.volume);
        Host.Run("restart");
        Assert.Same(music, field.GetValue(null));
        Assert.DoesNotContain("Music", HApi.Utils.TakeSoundsPlayed());
    }

    [Fact]
    public void TheCameraFollowsTowardTheNextSlotAndParallaxTilesWrap()
    {
        for (var i = 0; i < 10; i++) SafeJump(1);
        var camera = Camera.main.transform;
        Assert.True(Mathf.Abs(camera.position.x - Map.NextSlot.Position.x) < 0.2f);
        Assert.True(camera.position.y > Map.CurrentSlot.Position.y);
        var parallax = Camera.main.GetComponent<ParallaxEffect>();
        var height = Field<float>(parallax, "_worldHeight");
        var tiles = Field<System.Collections.Generic.List<GameObject>>(parallax, "_backgrounds");
        Assert.All(tiles, b => Assert.InRange(b.transform.localPosition.y, -height - 1, 2 * height));
        // The camera started at z -10 and moves in x and y only, so the tiles keep the depth they were placed at.
        Assert.All(tiles, b => Assert.Equal(0, b.transform.position.z, 3));
        // A wrapped tile goes above the others, so the three stay one view height apart.
        var ys = tiles.Select(b => b.transform.localPosition.y).OrderBy(y => y).ToArray();
        Assert.Equal(height, ys[1] - ys[0], 3);
        Assert.Equal(height, ys[2] - ys[1], 3);
    }
}
