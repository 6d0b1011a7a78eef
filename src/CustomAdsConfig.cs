/*
 * Holds read-only values for skipping galaxies and galaxy wages in a menu-creatable asset. Ref
 * loads it from Resources on first use and caches it.
 */
using CalsaLio.Config;
using UnityEngine;

[CreateAssetMenu]
public class CustomAdsConfig : AbstractConfig
{
    #region Variables

    private static CustomAdsConfig _ref;
    [SerializeField] private int _minGamesToPlayToSkipGalaxies = 3;
    [SerializeField] private int _minAverageGalaxies = 3;
    [SerializeField] private float _skippingTimeScale = 2;
    [SerializeField] private float _averageGalaxyWage = 1;
    [SerializeField] private float _bestGalaxyWage = 1;

    #endregion


    public int MinAverageGalaxies => _minAverageGalaxies;
    public int MinGamesToPlayToSkipGalaxies => _minGamesToPlayToSkipGalaxies;
    public float SkippingTimeScale => _skippingTimeScale;
    public float BestGalaxyWage => _bestGalaxyWage;
    public float AverageGalaxyWage => _averageGalaxyWage;

    /// <summary>
    /// The check uses Unity's object truth test, so a destroyed or missing asset triggers a new
    /// load.
    /// </summary>
    public static CustomAdsConfig Ref => _ref
        ? _ref
        : _ref = Resources.Load("Config/CustomAdsConfig") as CustomAdsConfig;
}
