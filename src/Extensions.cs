/*
 * Adds a random-pick helper to arrays.
 */
using UnityEngine;
using CalsaLio.Utils.MinMaxRange;

public static class Extensions
{
    private static readonly MinMaxInt _randomizer = new MinMaxInt(0, 1);

    public static T GetRandomElement<T>(this T[] container)
    {
        if (container == null) return default(T);
        // The one shared randomizer has its max reset to the last index on every call.
        _randomizer.max = container.Length - 1;
        return container[_randomizer.GetRandomValue()];
    }
}
