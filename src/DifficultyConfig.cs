using CalsaLio.Config;
using UnityEngine;

/// <summary> Configuration file containing settings for difficulty regarding different galaxies </summary>
[CreateAssetMenu]
public class DifficultyConfig : AbstractConfig
{
    #region Variables

    private static DifficultyConfig _ref;

    [SerializeField] private float _maxSpeedMultiplier = 1;
    [SerializeField] private int _lastSlowGalaxy = 5;
    [SerializeField] private int _lastFastGalaxy = 15;

    #endregion


    /// <param name="galaxyIndex"> (start at 0) </param>
    /// <returns> Value from 1 to _maxSpeedMultiplier </returns>
    public float GetSpeedMultiplier(int galaxyIndex)
    {
        // InverseLerp clamps: galaxies up to _lastSlowGalaxy give 1, from _lastFastGalaxy on give
        // the max. With 5, 15 and max 2, galaxy 10 gives 1.5.
        return Mathf.Lerp(1, _maxSpeedMultiplier, Mathf.InverseLerp(_lastSlowGalaxy, _lastFastGalaxy, galaxyIndex));
    }

    public static DifficultyConfig Ref => _ref
        ? _ref
        : _ref = Resources.Load("Config/DifficultyConfig") as DifficultyConfig;
}
