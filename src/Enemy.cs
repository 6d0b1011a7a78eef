/*
 * Runs the lifecycle of a path-following enemy: colors it by galaxy and name, and kills it on
 * player contact or on reaching a planet, as its flags allow. A kill happens once. It disables the
 * collider and fires EnemyKilled. It can also drift the enemy onward, shrink it, and destroy it
 * after a delay.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A thing that moves along a path; it can die when it touches the player
/// or when it reaches a planet.
/// </summary>
public class Enemy : MonoBehaviour
{
	#region Variables

	/// <summary>
	/// The no-op default lets the event be invoked with no subscribers.
	/// </summary>
	public event Action<Enemy> EnemyKilled = _ => { };

	[SerializeField] private ParticleSystem _deathEffect;

	[SerializeField] private float _escapeSpeed = 5;

	[SerializeField] private float _destroyDelay = 5;
	[SerializeField] private float _destroyScaleDownDuration;

	[SerializeField] private bool _diesOnCollision = true;
	[SerializeField] private bool _diesOnPlanetReached = true;

	private float _pathPercent;
	private Vector2 _lastPosition;
	private Collider2D _collider;

	public Slot Slot { get; set; }
	#endregion

	#region Get/Set

	public bool IsKilled { get; private set; }

	public float PathPercent {
		get { return _pathPercent; }
		// Mathf.Repeat wraps the value into [0,1): 1.25 becomes 0.25, and -0.1 becomes 0.9.
		set { _pathPercent = Mathf.Repeat(value, 1); }
	}

	public Vector2 Position {
		get { return CatchedTransform.position; }
		set {
			// The previous position is kept so StartEscaping can continue in the last direction of
			// travel.
			_lastPosition = CatchedTransform.position;
			CatchedTransform.position = value;
		}
	}

	public Transform CatchedTransform { get; private set; }

	#endregion

	#region API

	public void PlanetReached()
	{
		if (_diesOnPlanetReached) {
			Kill();
		}
	}


	public void CollideWithPlayer()
	{
		if (_diesOnCollision) {
			Kill();
		}
	}


	public void ForceKill()
	{
		Kill();
	}


	private void Kill()
	{
		// This guard keeps repeated hits from restarting coroutines or firing the event twice.
		if (IsKilled) {
			return;
		}

		IsKilled = true;
		_collider.enabled = false;
		var particles = GetComponentInChildren<ParticleSystem>();

		if (particles) {
			particles.Stop();
		}

		if (_escapeSpeed > 0) {
			StartCoroutine(StartEscaping());
		}

		if (_destroyScaleDownDuration > 0) {
			StartCoroutine(StartScalingDown());
		}

		// Both coroutines run until this delayed Destroy ends them; the escape loop has no other
		// exit.
		Destroy(gameObject, _destroyDelay);
		Effects.Ref.PlayParticleEffect(_deathEffect, Position);
		EnemyKilled(this);
		// Clearing the event after it fires drops all handlers, so none of them runs again.
		EnemyKilled = null;
	}
	#endregion

	#region Event

	private void Awake()
	{
		CatchedTransform = transform;
		_collider = GetComponent<Collider2D>();
	}


	private void Start()
	{
		// Slot must be assigned before Start runs. The name checks are tried in order, and the
		// first match wins; with no match, the sprite keeps its own color.
		var look = GalaxiesVisuals.Ref.GetGalaxyLook(Slot.GalaxyIndex);
		var renderer = GetComponentInChildren<SpriteRenderer>();
		var color = renderer.color;

		if (name.Contains("small")) {
			color = look.EnemySmallColor;
		} else if (name.Contains("big")) {
			color = look.EnemyBigColor;
		} else if (name.Contains("shifter")) {
			color = look.EnemyShifterColor;
		} else if (name.Contains("undying")) {
			color = look.EnemyUndyingColor;
		}

		renderer.color = color;
	}


	private IEnumerator StartEscaping()
	{
		// If the last move was zero, the normalized direction is zero and the enemy stays put.
		var direction = (Position - _lastPosition).normalized;

		while (true) {
			transform.Translate(direction * _escapeSpeed * Time.deltaTime);
			yield return null;
		}
	}


	private IEnumerator StartScalingDown()
	{
		// ScalingBehaviour components are disabled so they cannot fight the shrink below.
		var components = GetComponentsInChildren<ScalingBehaviour>();
		foreach (var component in
			components) {
			component.enabled = false;
		}

		var waiting = new WaitForEndOfFrame();
		var scale = CatchedTransform.localScale;
		var time = 0f;

		while (time < _destroyScaleDownDuration) {
			time += Time.deltaTime;
			// For example, with a duration of 0.5 at time 0.25, the scale is half the starting
			// scale.
			CatchedTransform.localScale = Vector3.Lerp(scale, Vector3.zero, time / _destroyScaleDownDuration);
			yield return waiting;
		}
	}


	private void OnTriggerEnter2D(Collider2D other)
	{
		// Every trigger contact is passed to the player, which decides what happens.
		Player.Ref.CollidedWithEnemy(other, this);
	}
	#endregion
}
