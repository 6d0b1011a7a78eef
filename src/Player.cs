/*
 * Moves the player between planet slots. A touch starts a jump toward the map's next slot,
 * FixedUpdate moves the rigidbody toward the goal, and the trigger on arrival advances the map,
 * awards score and fires events. A jump made within the combo threshold after the last arrival
 * raises the combo, which decays while the player stands still and resets on an enemy hit. Enemy
 * contact either collects a shield, flags a near miss, bounces the player back to its current slot
 * by spending the shield, or kills it.
 */
using System;
using System.Linq;
using UnityEngine;

public class Player : GameBehaviour
{
    #region Actions

    /// <summary>
    /// Events start with empty handlers, so they can be invoked without null checks.
    /// </summary>
    public event Action JumpedSlow = () => { };
    public event Action JumpedFast = () => { };
    public event Action ReachedPlanet = () => { };
    public event Action Bounced = () => { };

    #endregion

    private const string ShieldTag = "Shield";

    [SerializeField] private float _jumpLerpFactor = 10;
    [SerializeField] private float _jumpMoveSpeed = 10;
    [SerializeField] private ParticleSystem _rebornEffect;
    [SerializeField] private ParticleSystem _deathEffect;
    [SerializeField] private ParticleSystem _shieldBreakEffect;
    [SerializeField] private ParticleSystem _shieldParticle;
    [SerializeField] private ParticleSystem _comboTailParticle;
    [SerializeField] private float _comboColorSpeed = 2;
    [SerializeField] private Collider2D _closeDetector;
    private Slot _goal;
    private Rigidbody2D _rigidbody;

    private int _shieldCount;

    private int _comboCount;
    private float _lastPlanetReachTime = 0;
    private float _comboDecayTimer;

    private RotateParticlesFacingTarget _rotateParticlesFacingTarget;
    private ColorChanger _colorChanger;
    private ParticleSystem.EmissionModule _comboTrailParticleEmission;
    private Vector2 _closePosition;

    /// <summary>
    /// Static access to the most recently awakened player, used by the UI.
    /// </summary>
    public static Player Ref { get; private set; }

    public Transform CatchedTransform { get; set; }

    /// <summary>
    /// Score per planet is multiplied by the combo, which never reads below one.
    /// </summary>
    public int ScoreMultiplier { get { return ComboCount; } }

    public Slot CurrentSlot
    {
        get { return MapController.CurrentSlot; }
    }
    public Slot NextSlot
    {
        get { return MapController.NextSlot; }
    }

    public float ComboDecayPercent
    {
        // Fraction of the decay period elapsed; ComboUI shows one minus this value.
        get { return _comboDecayTimer / ComboConfig.Ref.ComboDecayDuration; }
    }

    public int ShieldCount
    {
        get { return _shieldCount; }
        private set
        {
            if (_shieldCount > 0 && value <= 0)
            {
                SetShieldParticleActive(false);
                Effects.Ref.PlayParticleEffect(_shieldBreakEffect, CatchedTransform.position);
            }
            if (_shieldCount <= 0 && value > 0)
            {
                SetShieldParticleActive(true);
            }
            // The checks above use the old value, so effects play only when the count crosses
            // zero. The shield is capped at one: adding to a full shield stays at one and fires no
            // effect.
            _shieldCount = Mathf.Clamp(value, 0, 1);
        }
    }
    public int ComboCount
    { 
        // The getter writes back a floor of one, so a zero left by a fresh field always reads as
        // one.
        get { return _comboCount = Mathf.Max(1, _comboCount); }
        private set
        {
            // The clamp to 1..MaxCombo means ComboCount = 0 on a hit lands on one. A popup shows
            // only when the value rises.
            value = Mathf.Clamp(value, 1, ComboConfig.Ref.MaxCombo);
            if (_comboCount < value)
            {
                Popups.ShowPopup("x" + value, (Vector2)CatchedTransform.position, Popups.PopupType.Combo);
            }
            _comboCount = value;
        }
    }

    protected override void Awake()
    {
        Ref = this;

        base.Awake();
        CatchedTransform = transform;
        _rigidbody = GetComponent<Rigidbody2D>();
        _rotateParticlesFacingTarget = GetComponentInChildren<RotateParticlesFacingTarget>();
        _colorChanger = GetComponentInChildren<ColorChanger>();
    }

    protected override void Start()
    {
        base.Start();
        InputManager.SubscribeToTouchBegin(OnTouchBegin);
        GameController.GameContinued += OnContinue;
        GameController.GameStarted += OnStart;
        RepositionAtCurrentPlanet();
        _comboTrailParticleEmission = _comboTailParticle.emission;
    }

    private bool IsJumping { get; set; }
    private bool IsBouncing { get; set; }
    private bool WasClose { get; set; }

    private bool WillDieOnCollision
    {
        // Immortal mode or any shield turns a hit into a bounce.
        get { return !GameController.IsPlayerImmortal && !(_shieldCount > 0); }
    }

    private bool CanJump { get { return NextSlot && !IsJumping; } }
    private bool IsPlaying { get { return !GameController.IsPaused && !GameController.IsLost; } }

    #region Start, Update, FixedUpdate

    private void RepositionAtCurrentPlanet()
    {
        CatchedTransform.position = CurrentSlot.transform.position;
    }

    private void OnStart()
    {
        // When skipping levels, the player jumps at once and gets a shield; later jumps are
        // chained from ReachNext instead of from touches.
        if (GameController.IsSkippingLevels)
        {
            TryJumpToNext();
            ShieldCount = 1;
        }
    }

    private void OnContinue()
    {
        // Restores the player that Die deactivated, placing it at the current slot with one
        // shield.
        RepositionAtCurrentPlanet();
        gameObject.SetActive(true);
        Effects.Ref.PlayParticleEffect(_rebornEffect, CatchedTransform.position);
        AudioManager.Ref.PlaySound(AudioManager.Sound.Rebirth);
        ShieldCount = 1;
    }

    private void OnDestroy()
    {
        InputManager.UnsubscribeToTouchBegin(OnTouchBegin);
    }

    #endregion

    private void OnTouchBegin()
    {
        // Touches are ignored while paused, lost or auto-skipping.
        if (!IsPlaying || GameController.IsSkippingLevels) { return; }
        if (!TryJumpToNext())
        {
            Debug.Log("Failed to jump.");
        }
    }

    private bool TryJumpToNext()
    {
        if (!CanJump)
        {
            return false;
        }
        _goal = NextSlot;
        JumpToGoal();
        AudioManager.Ref.PlaySound(AudioManager.Sound.Jump);
        // Before the game has started, every jump counts as slow, and the && skips
        // TryIncrementCombo.
        if (GameController.IsGameStarted && TryIncrementCombo())
        {
            JumpedFast();
        }
        else
        {
            JumpedSlow();
        }
        return true;
    }

    private void JumpToGoal()
    {
        IsJumping = true;
    }
    private bool TryIncrementCombo()
    {
        if (GameController.IsSkippingLevels)
        {
            return false;
        }
        // Example: with a 1 s threshold and an arrival at 10.0 s, a jump at 10.6 s raises the
        // combo but a jump at 11.2 s does not.
        if (Time.time - _lastPlanetReachTime < ComboConfig.Ref.ComboTreshold)
        {
            ComboCount += 1;
            AudioManager.Ref.PlaySound(AudioManager.Sound.Combo, ComboCount - 1);
            return true;
        }
        return false;
    }

    private void Update()
    {
        if (!IsJumping)
        {
            // Decay time builds only while the player stands on a planet, not mid-jump.
            _comboDecayTimer += Time.deltaTime;
            float timeToDecay = ComboConfig.Ref.ComboDecayDuration;
            if (_comboDecayTimer >= timeToDecay)
            {
                // Modulo keeps the overshoot: with a 2 s period, a timer of 2.1 becomes 0.1 and
                // the combo drops by ComboDecayAmount, floored at one by the setter.
                _comboDecayTimer %= timeToDecay;
                ComboCount -= ComboConfig.Ref.ComboDecayAmount;
            }
        }
        if (ComboCount <= 1)
        {
            // With no combo to lose, the timer stays at zero and the UI bar stays full.
            _comboDecayTimer = 0;
        }

        // Keeps the particle aim on the next slot every frame.
        _rotateParticlesFacingTarget.Target = NextSlot.CatchedTransform;
    }

    private static readonly string[] CloseMessages =
    {
        "Close!",
        "Wow!",
        "Almost!",
        "Oh...",
        "So close"
    };

    private void FixedUpdate()
    {
        if (!IsPlaying)
        {
            return;
        }
        if (_goal)
        {
            // Lerp closes a fraction of the gap; factor 10 at a 0.02 s physics step covers 20%.
            // MoveTowards then adds up to speed times step more, so the final stretch is still
            // covered.
            var target = Vector3.Lerp(CatchedTransform.position, _goal.Position, _jumpLerpFactor * Time.deltaTime);
            target = Vector3.MoveTowards(target, _goal.Position, _jumpMoveSpeed * Time.deltaTime);
            _rigidbody.position = target;
        }
        else
        {
            // With no goal, after an arrival or a death, the goal falls back to the current slot
            // and the player is held there on later steps.
            _goal = CurrentSlot;
        }
    }

    public void CollidedWithEnemy(Collider2D collider, Enemy enemy)
    {
        // Shield pickups count even outside a jump.
        if (enemy.CompareTag(ShieldTag))
        {
            ShieldCount += 1;
            AudioManager.Ref.PlaySound(AudioManager.Sound.ShieldOn);
            enemy.CollideWithPlayer();
            return;
        }
        // Other enemies matter only mid-jump, not during a bounce.
        if (!IsJumping || IsBouncing || GameController.IsSkippingLevels) { return; }
        if (collider == _closeDetector)
        {
            WasClose = true;
            // A near miss is remembered until the next slot trigger, and ReachNext reads it before
            // it is cleared.
            _closePosition = enemy.Position;
        }
        else
        {
            // The enemy is nudged 0.1 units straight away from the player.
            enemy.Position += (enemy.Position - (Vector2) CatchedTransform.position).normalized * 0.1f;
            enemy.CollideWithPlayer();
            if (WillDieOnCollision)
            {
                Die();
            }
            else
            {
                BounceBack();
            }
            ComboCount = 0;
            // Pushes the last arrival 100 s back, so the first jump after a hit falls outside any
            // threshold under 100 s and gains no combo.
            _lastPlanetReachTime -= 100;
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // Stay reuses Enter, so an arrival still registers when the player already overlaps the
        // slot.
        OnTriggerEnter2D(other);
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        var slot = other.GetComponent<Slot>();
        if (slot == null)
        {
            return;
        }
        // Arriving at the goal ends a jump or bounce. A bounce targets the current slot, which is
        // not NextSlot, so it never reaches ReachNext.
        if (_goal == slot)
        {
            IsJumping = false;
            IsBouncing = false;
        }
        if (NextSlot == slot)
        {
            ReachNext();
        }
        // Cleared after ReachNext, so a near-miss popup shows only for the jump that just ended.
        WasClose = false;
    }

    private void Die()
    {
        Effects.Ref.PlayParticleEffect(_deathEffect, CatchedTransform.position);
        _goal = null;
        gameObject.SetActive(false);
        ShieldCount = 0;
        ComboCount = 1;
        AudioManager.Ref.PlaySound(AudioManager.Sound.Death);
        GameController.LoseGame();
    }

    private void BounceBack()
    {
        // The bounce retargets the current slot and spends the shield; IsBouncing keeps further
        // hits from counting on the return trip.
        _goal = CurrentSlot;
        ShieldCount -= 1;
        AudioManager.Ref.PlaySound(AudioManager.Sound.ShieldOff);
        JumpToGoal();
        IsBouncing = true;
        Bounced();
    }

    private void ReachNext()
    {
        _lastPlanetReachTime = Time.time;
        _comboDecayTimer = 0;
        NextSlot.PlayParticles();
        NextSlot.PlanetReached();
        _goal = null;
        MapController.MoveSlots();
        // Read after MapController.MoveSlots. Example: a slot with galaxy index 2 gains 3, which a
        // combo of 4 turns into 12.
        int scoreGain = CurrentSlot.ScoreGain * ScoreMultiplier;
        if (WasClose)
        {
            Popups.ShowPopup(CloseMessages.GetRandomElement(), _closePosition, Popups.PopupType.Close);
            AudioManager.Ref.PlaySound(AudioManager.Sound.Close);
        }
        // Checkpoints (planet index 0) report a galaxy; other slots report a planet.
        if (CurrentSlot.IsCheckpoint)
        {
            GameController.GalaxyReached();
        }
        else
        {
            GameController.PlanetReached();
        }
        GameController.IncrementScore(scoreGain);
        ReachedPlanet();

        if (GameController.IsSkippingLevels)
        {
            // Skipping levels chains straight into the next jump.
            TryJumpToNext();
        }
    }

    private void SetShieldParticleActive(bool active)
    {
        if (active)
        {
            _shieldParticle.Play();
        }
        else
        {
            _shieldParticle.Stop();
        }
    }
}
