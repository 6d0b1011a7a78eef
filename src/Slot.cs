/*
 * Represents one planet slot on the map, either a checkpoint (planet index 0) or a colored planet,
 * and owns the enemy orbits built around it. PlanetIndex and GalaxyIndex must be set before Start,
 * which uses them to choose between a label and a galaxy color. On arrival the slot notifies each
 * orbit, reports its galaxy as the current stage through HApi and stops its own particles.
 * PlayParticles separately spawns the reach effect at its position.
 */
using System.Collections.Generic;
using CalsaLio.API;
using UnityEngine;

public class Slot : MonoBehaviour
{
    public bool NextPlanetSign { get; set; }
    public int PlanetIndex { get; set; }
    public int GalaxyIndex { get; set; }
    public int GalaxyNumber { get { return GalaxyIndex + 1; } }

    /// <summary>
    /// Points equal the 1-based galaxy number, so galaxy index 0 gives 1.
    /// </summary>
    public int ScoreGain { get { return GalaxyNumber; } }

    public bool IsCheckpoint { get { return PlanetIndex == 0; } }

    [SerializeField] private ParticleSystem _reachEffectPrefab;
    private readonly Stack<Orbit> _orbits = new Stack<Orbit>();
    private Orbit _lastOrbit;
    private ParticleSystem _particles;

    public void RespawnAll()
    {
        // A stack enumerates the newest orbit first.
        foreach (var orbit in _orbits)
        {
            orbit.RespawnEnemies();
        }
    }

    public void PlayParticles()
    {
        Effects.Ref.PlayParticleEffect(_reachEffectPrefab, Position);
    }

    public void PlanetReached()
    {
        foreach (var orbit in _orbits)
        {
            orbit.PlanetReached();
        }

        HApi.Gameplay.SetCurrentStage(GalaxyIndex);
        
        if (_particles)
        {
            _particles.Clear();
            _particles.Stop();
        }
    }

    public Transform CatchedTransform { get; private set; }
    public Vector3 Position
    {
        get { return CatchedTransform.position; }
        private set { CatchedTransform.position = value; }
    }

    public Orbit CreateOrbit(OrbitPath orbitPath)
    {
        var orbit = new GameObject(orbitPath.name).AddComponent<Orbit>();
        
        // The orbit is centered on the slot and parented to it; its speed scales with the
        // difficulty of the slot's galaxy.
        orbit.transform.position = Position;
        orbit.transform.SetParent(CatchedTransform);

        orbit.OrbitPath = orbitPath;
        orbit.DifficultySpeedMultiplier = DifficultyConfig.Ref.GetSpeedMultiplier(GalaxyIndex);

        orbit.Slot = this;
        _orbits.Push(orbit);
        _lastOrbit = orbit;
        return orbit;
    }

    void Awake()
    {
        CatchedTransform = transform;
        // Optional; PlanetReached skips it when it is absent.
        _particles = GetComponentInChildren<ParticleSystem>();
    }

    void OnEnable()
    {
        
        
    }
    void Start()
    {
        if (IsCheckpoint)
        {
            SlotLabels.CreateLabelForSlot(this, NextPlanetSign);
        }
        else
        {
            // GalaxyNumber - 1 equals GalaxyIndex.
            var look = GalaxiesVisuals.Ref.GetGalaxyLook(GalaxyNumber - 1);
            var sprite = GetComponentInChildren<SpriteRenderer>();
            sprite.color = look.PlanetColor;
        }
    }
}
