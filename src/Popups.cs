/*
 * Shows short floating text popups through a static entry point, reusing finished popup objects
 * from a queue before creating new ones from the prefab. Each PopupType picks a PopupSetting by
 * matching the enum name to the setting's Name. A coroutine on the single instance then moves,
 * scales and recolors the text over the setting's duration before hiding it and queuing it again.
 * The instance assigned in Awake must exist before ShowPopup is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Popups : MonoBehaviour
{
    [SerializeField] private GameObject _popupPrefab;
    [SerializeField] private PopupSetting[] _settings;
    private readonly Dictionary<string, PopupSetting> _settingLibrary = new Dictionary<string, PopupSetting>(); 

    private readonly Queue<Text> _popups = new Queue<Text>();

    public static Text ShowPopup(string text, Vector2 position, PopupType popupType = PopupType.None)
    {
        var popup = Ref.CreateOrGetPopup();
        popup.transform.position = position;
        popup.text = text.ToUpper();
        // The lookup throws if no setting's Name equals the type name, so every type that is used
        // needs a matching setting.
        var setting = Ref._settingLibrary[popupType.ToString()];
        Ref.StartCoroutine(Ref.AnimatePopup(popup, setting));
        return popup;
    }

    private static Popups Ref { get; set; }

    public enum PopupType
    {
        None,
        Score,
        Combo,
        Close,
        HighScore,
        AverageScore
    }

    void Awake()
    {
        Ref = this;
        foreach (var setting in _settings)
        {
            // Add throws when two settings share the same Name.
            _settingLibrary.Add(setting.Name, setting);
        }
    }

    private Text CreateOrGetPopup()
    {
        var popup = GetPopup();
        return popup == null ? CreatePopup() : popup;
    }

    private Text CreatePopup()
    {
        return Instantiate(_popupPrefab, transform).GetComponentInChildren<Text>();
    }

    private Text GetPopup()
    {
        return _popups.Count > 0 ? _popups.Dequeue() : null;
    }

    private IEnumerator AnimatePopup(Text popup, PopupSetting setting)
    {
        var t = popup.transform;
        t.gameObject.SetActive(true);
        t.position += (Vector3)setting.Offset;
        var time = 0f;
        var baseScale = t.localScale;
        // Progress runs from 0 to 1: with a duration of 1 and a 0.25 s frame it is 0.25. It is
        // driven by scaled time, so a time scale of zero freezes the popup.
        while (time < setting.Duration)
        {
            var deltaTime = Time.deltaTime;
            time += deltaTime;
            var progress = time/setting.Duration;
            t.localScale = baseScale*setting.ScaleAnimation.Evaluate(progress);
            popup.color = setting.ColorAnimation.Evaluate(progress);
            t.localPosition += setting.Velocity*deltaTime;
            yield return null;
        }
        // Scale is restored before hiding, so a pooled popup starts from its base size; ShowPopup
        // resets its position on reuse.
        t.localScale = baseScale;
        t.gameObject.SetActive(false);
        _popups.Enqueue(popup);
    }

    [Serializable]
    public class PopupSetting
    {
        /// <summary>
        /// Must match a PopupType name to be found by ShowPopup.
        /// </summary>
        public string Name = PopupType.None.ToString();
        public AnimationCurve ScaleAnimation = new AnimationCurve();
        public Gradient ColorAnimation = new Gradient();
        public Vector3 Velocity = Vector3.zero;
        public float Duration = 1;
        public Vector2 Offset = Vector3.zero;
    }
}
