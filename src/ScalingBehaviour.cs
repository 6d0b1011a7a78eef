using UnityEngine;

/// <summary>
/// Pulses the scale between two factors of the original scale (the shifter enemy).
/// </summary>
public class ScalingBehaviour : MonoBehaviour
{
    [SerializeField] private float _minScale = 0.6f;
    [SerializeField] private float _maxScale = 1.4f;
    [SerializeField] private float _period = 2f;

    private Vector3 _baseScale;
    private float _time;

    private void Awake()
    {
        _baseScale = transform.localScale;
    }

    private void Update()
    {
        _time += Time.deltaTime;
        var wave = 0.5f + 0.5f * Mathf.Sin(_time * 2 * Mathf.PI / _period);
        transform.localScale = _baseScale * Mathf.Lerp(_minScale, _maxScale, wave);
    }
}
