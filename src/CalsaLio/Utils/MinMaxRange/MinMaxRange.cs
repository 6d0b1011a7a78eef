using System;

namespace CalsaLio.Utils.MinMaxRange
{
    /// <summary>
    /// A range of ints; both ends are included, so min 0 and max 2 draw 0, 1 or 2.
    /// </summary>
    [Serializable]
    public class MinMaxInt
    {
        public int min;
        public int max;

        public MinMaxInt(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public int GetRandomValue()
        {
            return UnityEngine.Random.Range(min, max + 1);
        }
    }

    /// <summary>
    /// A range of floats; both ends are included.
    /// </summary>
    [Serializable]
    public class MinMaxFloat
    {
        public float min;
        public float max;

        public MinMaxFloat(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public float GetRandomValue()
        {
            return UnityEngine.Random.Range(min, max);
        }
    }
}
