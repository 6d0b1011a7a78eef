/*
 * Each frame, the particle start rotation is set so that new particles point toward Target, plus
 * _offset degrees.
 */
using UnityEngine;

public class RotateParticlesFacingTarget : MonoBehaviour
{
    public Transform Target { get; set; }
    private Transform CatchedTransform { get; set; }

    [SerializeField] private float _offset;

    private ParticleSystem _ps;

    private void Awake()
    {
        _ps = GetComponent<ParticleSystem>();
        CatchedTransform = transform;
    }

    private void Update()
    {
        if (Target == null)
            return;
        var ssRotation = _ps.main;

        var startRotationMin = ssRotation.startRotation;
        // For a target directly to the right, SignedAngle is -90, so the angle is 90. With offset
        // 0 this stores π/2, about 1.571 radians.
        var angle = -Vector2.SignedAngle(Vector2.up, Target.position - CatchedTransform.position);
        startRotationMin.constant = ((_offset + angle) * Mathf.PI / 180);
        ssRotation.startRotation = startRotationMin;
    }
}
