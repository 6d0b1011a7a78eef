/*
 * Holds read-only combo tuning values in a menu-creatable asset. Ref loads it from Resources at
 * Config/ComboConfig on first access and caches it. If the asset is missing, Ref stays null and
 * the load is retried on every access.
 */
using CalsaLio.Config;
using UnityEngine;

[CreateAssetMenu]
public class ComboConfig : AbstractConfig
{
    private static ComboConfig _ref;

    [SerializeField, Range(0, 10)] private float _comboTreshold = 1f;
    [SerializeField, Range(0.1f, 5)] private float _comboDecayDuration = 1f;
    [SerializeField, Range(1, 100)] private int _maxCombo = 5;
	[SerializeField, Range(1, 100)] private int _comboDecayAmount = 1;

    public float ComboTreshold => _comboTreshold;
    public float ComboDecayDuration => _comboDecayDuration;
    public int MaxCombo => _maxCombo;
	public int ComboDecayAmount => _comboDecayAmount;
    public static ComboConfig Ref => _ref != null ? _ref : (_ref = Resources.Load("Config/ComboConfig") as ComboConfig);
}
