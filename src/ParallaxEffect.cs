/*
 * Three copies of a background are scaled to fill the orthographic view and stacked one view
 * height apart. They are children of the camera and scroll against its movement. A tile that drops
 * more than a view height below is moved to the top of the stack.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ParallaxEffect : MonoBehaviour
{
    [SerializeField] private GameObject _backgroundTheme;
    [SerializeField] private float _parallaxSpeed;

    private List<GameObject> _backgrounds;
    private float _worldWidth;
    private float _worldHeight;
    private Vector3 _lastCameraPosition;

    private void Awake()
    {
        var spriteRenderer = _backgroundTheme.GetComponent<SpriteRenderer>();
        var spriteSize = spriteRenderer.sprite.bounds.size;
        // The full view height is twice orthographicSize, and the width follows the screen aspect.
        // For example, size 5 on a 1920×1080 screen gives a height of 10 and a width of about
        // 17.78.
        _worldHeight = Camera.main.orthographicSize * 2.0f;
        _worldWidth = _worldHeight / Screen.height * Screen.width;
        var backgroundScale = new Vector3(_worldWidth / spriteSize.x, _worldHeight / spriteSize.y, 1);

        _backgrounds = new List<GameObject>()
        {
            Instantiate(_backgroundTheme, Vector3.zero, Quaternion.identity, transform),
            Instantiate(_backgroundTheme, Vector3.zero, Quaternion.identity, transform),
            Instantiate(_backgroundTheme, Vector3.zero, Quaternion.identity, transform)
        };
        _backgrounds.ForEach(b => b.transform.localScale = backgroundScale);
        // The tiles sit at 0, one view height and two view heights, so together they cover three
        // screens upward.
        _backgrounds[1].transform.Translate(new Vector3(0, _worldHeight, 0));
        _backgrounds[2].transform.Translate(new Vector3(0, _worldHeight * 2, 0));
        _lastCameraPosition = transform.position;
    }

    private void Update ()
    {
        // The reversed camera movement since last frame, or since Awake on the first frame.
        var p = _lastCameraPosition - transform.position;
        foreach (var b in _backgrounds)
        {
            var pos = b.transform.localPosition;
            // A tile below one view height is raised above the others, e.g. with three tiles and
            // H 10 a tile at -10.1 goes to 19.9.
            if (pos.y < -_worldHeight)
                b.transform.Translate(0, _backgrounds.Count * _worldHeight, 0);
            // This is read again because the Translate above may have moved the tile since pos was
            // taken.
            pos = b.transform.localPosition;
            // With _parallaxSpeed 1 the offset cancels the camera's move, so the tiles appear
            // fixed in the world. Smaller values let them drift along with the camera.
            pos += p * _parallaxSpeed;
            b.transform.localPosition = pos;
        }
        _lastCameraPosition = transform.position;
    }
}
