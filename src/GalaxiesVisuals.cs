/*
 * Supplies color sets per galaxy from a menu-creatable asset, cycling through them when galaxies
 * outnumber entries. Ref loads it from Resources on first access and caches it.
 */
using System;
using CalsaLio.Config;
using UnityEngine;

/// <summary> Configuration file containing visuals for different galaxies </summary>
[CreateAssetMenu]
public class GalaxiesVisuals : AbstractConfig
{
    #region Variables

    [Serializable]
    public struct GalaxyLook
    {
        public Color SkyColor;
        public Color PlanetColor;
        public Color PlayerColor;
        public Color EnemySmallColor;
        public Color EnemyBigColor;
        public Color EnemyShifterColor;
        public Color EnemyUndyingColor;
    }

    [SerializeField] private GalaxyLook[] _galaxies;

    private static GalaxiesVisuals _ref;

    #endregion


    public GalaxyLook GetGalaxyLook(int index)
    {
        // Repeat wraps the index. With 4 looks, index 5 maps to 1 and index -1 maps to 3.
        index = (int)Mathf.Repeat(index, _galaxies.Length);
        var look = _galaxies[index];

        return look;
    }


    public static GalaxiesVisuals Ref => _ref != null ? _ref : (_ref = Resources.Load("Config/GalaxiesVisualsConfig") as GalaxiesVisuals);
}
