using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns its path's enemies around a planet and moves them along the path.
/// </summary>
public class Orbit : MonoBehaviour
{
    private readonly List<Enemy> _enemies = new List<Enemy>();

    public OrbitPath OrbitPath { get; set; }
    public float DifficultySpeedMultiplier { get; set; } = 1;
    public Slot Slot { get; set; }

    public void PlanetReached()
    {
        foreach (var enemy in _enemies.ToArray())
        {
            enemy.PlanetReached();
        }
    }

    public void RespawnEnemies()
    {
        foreach (var enemy in _enemies.ToArray())
        {
            enemy.ForceKill();
        }
        SpawnEnemies();
    }

    private void Start()
    {
        SpawnEnemies();
    }

    private void Update()
    {
        foreach (var enemy in _enemies)
        {
            enemy.PathPercent += OrbitPath.Speed * DifficultySpeedMultiplier * Time.deltaTime;
            MoveOnPath(enemy);
        }
    }

    private void SpawnEnemies()
    {
        foreach (var spawn in OrbitPath.Enemies)
        {
            var enemy = Instantiate(spawn.Prefab, transform);
            enemy.Slot = Slot;
            enemy.PathPercent = spawn.StartPercent;
            MoveOnPath(enemy);
            // Killed enemies are forgotten; they escape and destroy themselves.
            enemy.EnemyKilled += killed => _enemies.Remove(killed);
            _enemies.Add(enemy);
        }
    }

    private void MoveOnPath(Enemy enemy)
    {
        enemy.Position = (Vector2)transform.position + OrbitPath.GetPoint(enemy.PathPercent);
    }
}
