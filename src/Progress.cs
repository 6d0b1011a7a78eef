/*
 * Keeps a row of dots, one per planet in the current galaxy, marking which planets have been
 * reached. Dots are created on demand and never destroyed: Refresh grows the list to the galaxy's
 * planet count and deactivates the surplus. Map and game events drive it: reaching a planet marks
 * a dot, a checkpoint clears all marks, and a pause or loss hides the row until an unpause or
 * continue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Progress : GameBehaviour
{
    [SerializeField] private ProgressDot _dotPrefab;
    [SerializeField] private float _normalColor = 0.5f;
    [SerializeField] private float _reachedColor = 1f;
    [SerializeField] private float _timeOfAnimation = 0.5f;
    [SerializeField] private AnimationCurve _scaleCurve = new AnimationCurve();
    [SerializeField] private Text _galaxyLabel;

    #region Read-On properties

    public float NormalColor { get { return _normalColor; } }
    public float ReachedColor { get { return _reachedColor; } }
    public float TimeOfAnimation { get { return _timeOfAnimation; } }

    public float GetScaleFactor(float t)
    {
        return _scaleCurve.Evaluate(t);
    }

    #endregion

    private readonly List<ProgressDot> _progressDots = new List<ProgressDot>();

    protected override void Start()
    {
        base.Start();
        MapController.PlanetReached += OnPlanetReached;
        GameController.GamePaused += OnPause;
        GameController.GameLost += OnPause;
        GameController.GameUnpaused += OnUnpause;
        GameController.GameContinued += OnUnpause;
        GameController.GameStarted += OnGameStart;
    }

    private void OnPlanetReached()
    {
        // Refresh runs first so that enough dots exist for the new galaxy's size before any
        // indexing.
        Refresh();
        var currentPlanet = MapController.CurrentSlot;
        if (currentPlanet.IsCheckpoint)
        {
            // A checkpoint begins a new galaxy, so all marks are cleared and the row is resized
            // again.
            SetReached(false);
            Refresh();
        }
        else
        {
            // Index 0 is the checkpoint, so planet 1 maps to dot 0 and planet 3 maps to dot 2.
            var index = currentPlanet.PlanetIndex - 1;
            _progressDots[index].IsReached = true;
        }
    }

    private void OnGameStart()
    {
        Refresh();
    }

    private void OnPause()
    {
        SetAllVisible(false);
    }

    private void OnUnpause()
    {
        SetAllVisible(true);
    }

    private void Refresh()
    {
        while (MapController.CurrentGalaxyPlanetCount > _progressDots.Count)
        {
            CreateAndAddDot();
        }
        // Refresh also shows the row, undoing a hide from a pause.
        SetAllVisible(true);
        for (var i = 0; i < _progressDots.Count; i++)
        {
            // Example: 7 dots and 5 planets leave dots 5 and 6 inactive.
            var shouldBeVisible = i < MapController.CurrentGalaxyPlanetCount;
            _progressDots[i].IsActive = shouldBeVisible;
        }
    }

    private void SetAllVisible(bool visible)
    {
        foreach (var progressDot in _progressDots)
        {
            progressDot.IsVisible = visible;
        }
    }

    private void SetReached(bool reached)
    {
        foreach (var progressDot in _progressDots)
        {
            progressDot.IsReached = reached;
        }
    }

    private ProgressDot CreateAndAddDot()
    {
        var dot = Instantiate(_dotPrefab, transform);
        _progressDots.Add(dot);
        // Each dot gets a reference back to this component.
        dot.Progress = this;
        return dot;
    }
}
