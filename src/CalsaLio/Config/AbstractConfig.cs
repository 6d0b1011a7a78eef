using UnityEngine;

namespace CalsaLio.Config
{
    /// <summary>
    /// Base of the game's config assets, each loaded once from Resources/Config.
    /// </summary>
    public abstract class AbstractConfig : ScriptableObject
    {
    }
}
