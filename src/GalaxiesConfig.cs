/*
 * Provides per-galaxy generation settings from a menu-creatable asset. Galaxies past the
 * configured array use a default setting. Ref loads the asset from Resources on first access and
 * caches it.
 */
using System;
using System.Collections.Generic;
using CalsaLio.Config;
using UnityEngine;

[CreateAssetMenu]
public class GalaxiesConfig : AbstractConfig
{
    #region Variables

    [Serializable]
    public struct GalaxySetting
    {
        public bool IsFixedOrder;
        public int PlanetCount;
        public string CustomFolder;
        public bool IncludeEarlier;
    }

    [SerializeField] private GalaxySetting[] _settings;

    private static GalaxiesConfig _ref;

    [SerializeField]
    private GalaxySetting _defaultSetting = new GalaxySetting()
    {
        IsFixedOrder = false,
        PlanetCount = 9,
        CustomFolder = string.Empty,
        IncludeEarlier = false
    };

    #endregion


    public IEnumerable<string> CustomFolderNames
    {
        get
        {
            // Yields the default folder first, then each configured one; duplicates are not
            // removed.
            yield return _defaultSetting.CustomFolder;
            foreach (var setting in _settings) {
                yield return setting.CustomFolder;
            }
        }
    }


    public GalaxySetting GetConfig(int galaxyIndex)
    {
        // Indices past the array get the default. With 3 settings, index 5 returns the default,
        // while a negative index throws.
        return galaxyIndex < _settings.Length ? _settings[galaxyIndex] : DefaultGalaxySetting;
    }


    public static GalaxiesConfig Ref => _ref != null ? _ref : (_ref = Resources.Load("Config/GalaxiesConfig") as GalaxiesConfig);

    private GalaxySetting DefaultGalaxySetting => _defaultSetting;
}
