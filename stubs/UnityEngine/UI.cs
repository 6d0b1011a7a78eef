// Stand-in for the Unity engine's UI and event types (UnityEngine.UI, UnityEngine.Events) and for
// the namespaces that the scripts name in `using` (SceneManagement, EventSystems, Assertions,
// Serialization). UI graphics only hold their state: colour, text, fill, alpha.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void Invoke() { foreach (var call in _listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        /// <summary>The alpha that CrossFadeAlpha fades to, reached at once.</summary>
        public float crossFadeAlpha { get; private set; } = 1;

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => crossFadeAlpha = alpha;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public float fillAmount = 1;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();

        protected virtual void Awake() { }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Named in `using` only; the host reloads the scene through Engine.UnloadScene.</summary>
    public static class SceneManager { }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Named in `using` only; the host feeds taps to InputManager itself.</summary>
    public class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.Assertions
{
    /// <summary>Named in `using` only.</summary>
    public static class Assert { }
}

namespace UnityEngine.Serialization
{
    /// <summary>Named in `using` only.</summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : System.Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
