/*
 * Gives the display scale factor, read from DisplayMetricsAndroid.Density.
 */
using UnityEngine;

namespace DeviseDisplay
{
    public class DeviceDisplay : MonoBehaviour
    {
        public static float ScaleFactor
        {
            get
            {
                var factor = 1f;
                // The starting value of 1 is always overwritten here.
                factor = DisplayMetricsAndroid.Density;
                return factor;
            }
        }
    }
}
