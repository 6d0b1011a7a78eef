/*
 * Shows the player's combo multiplier as an "x" label that pops in scale whenever the combo rises,
 * fades all child graphics in or out, and fills a bar from the player's combo decay. Each frame
 * Update compares the live ComboCount with the value stored on the previous frame. A rise stamps
 * the animation start time, and the scale curve is then sampled at the seconds elapsed since that
 * stamp. The graphics are visible only while the game is unpaused and the combo is above one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboUI : GameBehaviour
{
    [SerializeField] private Image _progresImage;
    [SerializeField] private Transform _transformToScale;
    [SerializeField] private float _colorSpeed = 1;
    [SerializeField] private AnimationCurve _animationCurve = new AnimationCurve();

    private Text _text;
    private float _lastTimeAnimated;
    private int _lastComboCount;
    private MaskableGraphic[] _graphics;

    

    /// <summary>
    /// Set once in Awake.
    /// </summary>
    private Transform CatchedTransform { get; set; }

    private bool IsVisible
    {
        get { return !GameController.IsPaused && ComboCount > 1; }
    }

    private int ComboCount
    {
        // With no player the count reads as one, which hides the UI.
        get { return Player.Ref == null ? 1 : Player.Ref.ComboCount; }
    }

    private Color TargetColor
    {
        get { return Color.white*TargetAlpha; }
    }

    private float TargetAlpha
    {
        get { return IsVisible ? 1 : 0; }
    }

    void Awake()
    {
        base.Awake();
        CatchedTransform = transform;
        _graphics = GetComponentsInChildren<MaskableGraphic>();
        _text = GetComponentInChildren<Text>();
    }

    protected override void Start()
    {
        base.Start();
        StoreLastComboCount();
    }

    void Update()
    {
        UpdateComboText();
        // Example: 0.3 s after a rise, the scale is the curve's value at 0.3.
        _transformToScale.localScale = Vector3.one*_animationCurve.Evaluate(Time.time - _lastTimeAnimated);
        foreach (var graphic in _graphics)
        {
            graphic.CrossFadeAlpha(TargetAlpha, _colorSpeed, false);
        }
        if (Player.Ref != null)
            _progresImage.fillAmount = 1f - Player.Ref.ComboDecayPercent;
    }

    private void UpdateComboText()
    {
        _text.text = "x" + ComboCount;
        if (_lastComboCount < ComboCount)
        {
            AnimateScaling();
        }
        StoreLastComboCount();
    }

    private void AnimateScaling()
    {
        _lastTimeAnimated = Time.time;
    }

    private void StoreLastComboCount()
    {
        _lastComboCount = ComboCount;
    }
}
