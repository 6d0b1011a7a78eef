/*
 * Spins this object around its z axis at _rotateSpeed degrees per second, using a coroutine
 * started in Awake.
 */
using System.Collections;
using UnityEngine;

public class RotateBehaviour : MonoBehaviour
{
    [SerializeField] private float _rotateSpeed;

    private void Awake()
    {
        StartCoroutine(Rotating(transform));
    }

    private IEnumerator Rotating(Transform t)
    {
        // This runs once per frame until the coroutine is stopped, for example when the object is
        // disabled.
        while (true)
        {
            t.Rotate(0, 0, _rotateSpeed * Time.deltaTime);
            yield return null;
        }
    }
}
