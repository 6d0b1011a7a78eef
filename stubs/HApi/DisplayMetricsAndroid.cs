// Stand-in for the Android display-metrics plug-in: the density of the engine stand-in's screen.
using UnityEngine;

public static class DisplayMetricsAndroid
{
    /// <summary>Android's density: dots per inch over the baseline 160.</summary>
    public static float Density => Screen.dpi / 160f;
}
