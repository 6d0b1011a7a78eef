using UnityEngine.Events;

namespace CalsaLio.Utils.Extensions
{
    public static class UnityActionExtensionMethods
    {
        /// <summary>
        /// Invokes the action; nothing happens when nobody listens.
        /// </summary>
        public static void Dispatch(this UnityAction action)
        {
            if (action != null)
                action();
        }

        public static void Dispatch<T>(this UnityAction<T> action, T value)
        {
            if (action != null)
                action(value);
        }
    }
}
