using UnityEngine.UI;

namespace Strange
{
    /// <summary>
    /// The framework's button, base of its bonus buttons; the scene wires onClick.
    /// </summary>
    public class HButton : Button
    {
    }
}
