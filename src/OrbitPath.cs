using System;
using UnityEngine;

/// <summary>
/// A closed loop of points around a planet, the speed along it (loops per second) and the enemies
/// that start on it.
/// </summary>
[CreateAssetMenu]
public class OrbitPath : ScriptableObject
{
    [Serializable]
    public class EnemySpawn
    {
        public Enemy Prefab;
        [Range(0, 1)] public float StartPercent;
    }

    [SerializeField] private Vector2[] _points;
    [SerializeField] private float _speed = 0.2f;
    [SerializeField] private EnemySpawn[] _enemies;

    public float Speed => _speed;
    public EnemySpawn[] Enemies => _enemies;

    /// <summary>
    /// The point at a percent of the loop, each segment taking an equal share; 1 is back at the first point.
    /// </summary>
    public Vector2 GetPoint(float percent)
    {
        var position = Mathf.Repeat(percent, 1) * _points.Length;
        var index = Mathf.FloorToInt(position) % _points.Length;
        return Vector3.Lerp(_points[index], _points[(index + 1) % _points.Length], position - Mathf.FloorToInt(position));
    }
}
