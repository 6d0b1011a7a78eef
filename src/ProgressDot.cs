/*
 * Each frame, every child Image of this dot has its alpha faded toward a target set by the visible
 * and reached flags. Being marked reached while visible also plays a scale jump.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressDot : MonoBehaviour
{
    private bool _isReached;
    private Image[] _images;
    public Progress Progress { get; set; }
    public bool IsVisible { get; set; }
    public bool IsReached
    {
        get
        {
            return _isReached;
        }
        set
        {
            // The jump starts on every true assignment while visible, even if the dot was already
            // reached.
            if (value && IsVisible)
                StartCoroutine(Jump());
            _isReached = value;
        }
    }
    public bool IsActive { get { return gameObject.activeSelf; } set { gameObject.SetActive(value); } }
    private float TargetAlpha => !IsVisible ? 0 : !IsReached ? Progress.NormalColor : Progress.ReachedColor;
    /// <summary>
    /// Each frame steps by deltaTime / TimeOfAnimation, so a full 0-to-1 fade takes TimeOfAnimation
    /// seconds. When time is paused, the step is 1 and the fade completes at once.
    /// </summary>
    private float DeltaTime => Time.timeScale != 0 ? Time.deltaTime / Progress.TimeOfAnimation : 1;

    private void Awake()
    {
        _images = GetComponentsInChildren<Image>();
    }

    private void Update()
    {
        for (var i = 0; i < _images.Length; i++)
            UpdateColor(_images[i]);
    }

    private void UpdateColor(Image image)
    {
        var targetColor = image.color;
        targetColor.a = TargetAlpha;
        // Only alpha differs from the current colour, so only alpha moves, by at most DeltaTime.
        image.color = Vector4.MoveTowards(image.color, targetColor, DeltaTime);
    }

    private System.Collections.IEnumerator Jump()
    {
        var time = 0f;
        // The jump lasts about one second of scaled time, with the scale taken from
        // Progress.GetScaleFactor.
        while (time < 1)
        {
            time += Time.deltaTime;
            transform.localScale = Vector3.one * Progress.GetScaleFactor(time);
            yield return null;
        }
    }

    /// <summary>
    /// Hide and Show only call the callback at once, when one is given.
    /// </summary>
    public void Hide(System.Action callback)
    {
        if (callback != null)
            callback();
    }

    public void Show(System.Action callback)
    {
        if (callback != null)
            callback();
    }
}
