/*
 * Puts a galaxy-number label over a slot, reusing a fixed pool of labels. The label and its parent
 * have their x scale sign set by the positive flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlotLabels : MonoBehaviour
{
    [SerializeField] private GameObject _labelPrefab;
    [SerializeField] private int _labelCountLimit = 2;

    private readonly Queue<Text> _labels = new Queue<Text>();

    public static Text CreateLabelForSlot(Slot slot, bool positive)
    {
        // This goes through the instance stored in Awake, so it needs a SlotLabels to have run
        // Awake first.
        return Ref.ShowLabelForSlot(slot, positive);
    }

    private static SlotLabels Ref { get; set; }

    private void Awake()
    {
        Ref = this;
    }

    private Text ShowLabelForSlot(Slot slot, bool positive)
    {
        var label = CreateOrGetLabel();
        label.transform.parent.position = slot.transform.position;
        label.text = string.Empty + slot.GalaxyNumber;
        SetXScaleSign(label.transform, positive);
        // Flipping the sign on both the label and its parent keeps the label's net x scale
        // positive (−1 × −1), while the parent is mirrored.
        SetXScaleSign(label.transform.parent, positive);
        return label;
    }

    private Text CreateOrGetLabel()
    {
        // With a limit of 2, the first two calls create A and B, the third reuses A and the fourth
        // reuses B. With a limit of 0 or less, GetLabel dequeues from an empty queue and throws.
        return _labels.Count < _labelCountLimit ? CreateLabel() : GetLabel();
    }

    private Text CreateLabel()
    {
        var label = Instantiate(_labelPrefab, transform).GetComponentInChildren<Text>();
        _labels.Enqueue(label);
        return label;
    }

    private Text GetLabel()
    {
        var label = _labels.Dequeue();
        // Putting the label back at the end makes the oldest label the next one reused.
        _labels.Enqueue(label);
        return label;
    }

    private void SetXScaleSign(Transform t, bool positive)
    {
        var scale = t.localScale;
        scale.x = Mathf.Abs(scale.x) * (positive ? 1 : -1);
        t.localScale = scale;
    }
}
