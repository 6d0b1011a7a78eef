/*
 * Each frame, this object's position is set to the main camera's position when a main camera
 * exists.
 */
using UnityEngine;

namespace Utils
{
    public class SupportCamera : MonoBehaviour
    {
        private void Update()
        {
            if (Camera.main)
                transform.position = Camera.main.transform.position;
        }
    }
}
