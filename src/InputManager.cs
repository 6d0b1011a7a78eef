/*
 * Exposes touch begin and end as static subscriptions on the one instance stored in Ref.
 * OnTouchBegin and OnTouchEnd are public so other objects can raise them.
 */
using System;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    private static InputManager Ref { get; set; }

    private event Action TouchBegin = () => { };

    private event Action TouchEnd = () => { };


    /// <summary>
    /// Works through Ref, so it needs this object's Awake to have run first.
    /// </summary>
    public static void SubscribeToTouchBegin(Action callback)
    {
        Ref.TouchBegin += callback;
    }

    public static void UnsubscribeToTouchBegin(Action callback)
    {
        Ref.TouchBegin -= callback;
    }

    public static void SubscribeToTouchEnd(Action callback)
    {
        Ref.TouchEnd += callback;
    }

    public static void UnsubscribeToTouchEnd(Action callback)
    {
        Ref.TouchEnd -= callback;
    }

    public void OnTouchBegin()
    {
        TouchBegin();
    }

    public void OnTouchEnd()
    {
        TouchEnd();
    }

    private void Awake()
    {
        Ref = this;
    }
}
