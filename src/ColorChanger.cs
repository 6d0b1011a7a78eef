/*
 * Each frame this moves the colour of each listed sprite, trail or particle renderer toward the
 * player colour of the galaxy in the player's current slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class ColorChanger : MonoBehaviour
{
    [SerializeField]
    [Range(0, 1)]
    public float Percent;

    [SerializeField] private Gradient _gradient;
    [SerializeField] private Component[] _renderers;

    private readonly Dictionary<Component, Color> _initialColors = new Dictionary<Component, Color>();

    private void Awake()
    {
        foreach (var r in _renderers)
        {
            // Add throws if the same component appears twice in _renderers.
            _initialColors.Add(r, GetColor(r));
        }
    }

    private Color GetColor(Component renderer)
    {
        if (renderer is SpriteRenderer)
            return (renderer as SpriteRenderer).color;
        if (renderer is TrailRenderer)
            return (renderer as TrailRenderer).startColor;
        if (renderer is ParticleSystem)
            return (renderer as ParticleSystem).main.startColor.color;
        // Other component types read as white, and SetColor leaves them unchanged.
        return Color.white;
    }

    private void SetColor(Component renderer, Color color)
    {
        if (renderer is SpriteRenderer)
            (renderer as SpriteRenderer).color = color;
        if (renderer is TrailRenderer)
            (renderer as TrailRenderer).startColor = color;
        if (renderer is ParticleSystem)
        {
            var main = (renderer as ParticleSystem).main;
            // startColor is a value type, so it is copied, changed and then assigned back.
            var colorMinMax = main.startColor;
            colorMinMax.color = color;
            main.startColor = colorMinMax;
        }
    }

    private void Update()
    {
        var targetColor = GalaxiesVisuals.Ref.GetGalaxyLook(Player.Ref.CurrentSlot.GalaxyIndex).PlayerColor;
        foreach (var r in _renderers)
            SetColor(r, Color.Lerp(GetColor(r), targetColor, Time.deltaTime * Percent));
    }
}
