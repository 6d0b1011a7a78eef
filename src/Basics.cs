/*
 * Two cubes each move by (-2, 2, 0) from their start position over one second and back forever,
 * first by DOMove and then by DOTween's generic getter and setter tween.
 */
using UnityEngine;
using DG.Tweening;

public class Basics : MonoBehaviour
{
    public Transform cubeA;
    public Transform cubeB;

    private void Start()
    {
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
        cubeA.DOMove(new Vector3(-2, 2, 0), 1)
              .SetRelative()
              .SetLoops(-1, LoopType.Yoyo);
        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1)
              .SetRelative()
              .SetLoops(-1, LoopType.Yoyo);
    }
}
