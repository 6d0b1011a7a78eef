/*
 * Holds read-only radii for the player, planets and enemies in a menu-creatable asset. Ref loads
 * it from Resources at Config/SizesConfig and caches it.
 */
using UnityEngine;
using CalsaLio.Config;

[CreateAssetMenu]
public class Sizes : AbstractConfig
{
	private static Sizes _ref;

	/// <summary>
	/// The inspector limits each radius to the range 0.1 to 3.
	/// </summary>
	[SerializeField, Range(0.1f, 3)] private float _playerRadius = .2f;
	[SerializeField, Range(0.1f, 3)] private float _planetRadius = .3f;
	[SerializeField, Range(0.1f, 3)] private float _enemySmallRadius = .175f;
	[SerializeField, Range(0.1f, 3)] private float _enemyBigRadius = .36f;

	public float PlayerRadius => _playerRadius;
	public float PlanetRadius => _planetRadius;
	public float EnemySmallRadius => _enemySmallRadius;
	public float EnemyBigRadius => _enemyBigRadius;

	public static Sizes Ref => _ref != null ? _ref : (_ref = Resources.Load("Config/SizesConfig") as Sizes);
}
