/*
 * Holds read-only shield spawn values: a chance, a per-galaxy cap, and a planet-gap range. They
 * live in a menu-creatable asset that Ref loads from Resources and caches.
 */
using CalsaLio.Config;
using UnityEngine;

[CreateAssetMenu]
public class ShieldConfig : AbstractConfig
{
    private static ShieldConfig _ref;

    [SerializeField, Range(0, 1)] private float _shieldChance = 0.1f;
    [SerializeField, Range(0, 10)] private int _maxShieldsPerGalaxy = 1;
    [SerializeField, Range(0, 10)] private int _minPlanetsWithoutShield = 3;
    [SerializeField, Range(2, 50)] private int _maxPlanetsWithoutShield = 10;

    public float ShieldChance => _shieldChance;
    public int MaxShieldsPerGalaxy => _maxShieldsPerGalaxy;
    public int MaxPlanetsWithoutShield => _maxPlanetsWithoutShield;
    public int MinPlanetsWithoutShield => _minPlanetsWithoutShield;

    /// <summary>
    /// The check uses Unity's object truth test, so a missing asset triggers a new load.
    /// </summary>
    public static ShieldConfig Ref => _ref
        ? _ref
        : _ref = Resources.Load("Config/ShieldConfig") as ShieldConfig;
}
