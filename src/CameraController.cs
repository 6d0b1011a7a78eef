/*
 * Moves the camera smoothly toward the player and pins its x to the next map slot's x. It also
 * eases the background sprite's color toward the current galaxy's sky color. Controller references
 * come from GameBehaviour.Start.
 */
using UnityEngine;

public class CameraController : GameBehaviour
{
	#region Variables
	[SerializeField] private Transform _target;

	[SerializeField] private float _lerpMultiplier = 1;
	[SerializeField] private Vector3 offset = Vector3.zero;
	private SpriteRenderer _bg;
	[SerializeField] private float _cameraScrollingMultiplier = 1;
	[SerializeField] private float _bgColorChangeSpeed = 1;
	#endregion

	#region Get/Set

	private Vector3 RealOffset {
		get {
			var offset = this.offset;
			if (MapController && MapController.NextSlot && MapController.CurrentSlot) {
				var nextPos = MapController.NextSlot.Position;
				offset.x = nextPos.x - MapController.CurrentSlot.Position.x;
			}
			return offset;
		}
	}
	#endregion

	#region Events

	protected override void Awake()
	{
		base.Awake();

		// Passing true lets the search also find an inactive child renderer.
		_bg = GetComponentInChildren<SpriteRenderer>(true);
	}


	protected override void Start()
	{
		// The base call must come first, because TargetColorBg reads MapController, which is only
		// set there.
		base.Start();

		SetColorBG(TargetColorBg);
	}


	private void LateUpdate()
	{
		// Each color channel moves by at most speed times deltaTime. At speed 1 and 60 fps, that
		// is about 0.017 per frame.
		SetColorBG(Vector4.MoveTowards(_bg.color, TargetColorBg, _bgColorChangeSpeed * Time.deltaTime));

		if (_target == null) {
			var obj = GameObject.FindGameObjectWithTag("Player");
			if (obj) {
				_target = obj.transform;
			}

			// Following starts on the frame after the player is found.
			return;
		}

		var targetPosition = _target.position + RealOffset;

		targetPosition.x = MapController.NextSlot.Position.x;

		// The factor is a fraction of the remaining gap per frame. For example, 1 × 0.02 closes 2%
		// of it; values of 1 or more snap straight to the target.
		var newPos = Vector3.Lerp(transform.position, targetPosition, _lerpMultiplier * Time.deltaTime);
		transform.position = newPos;
	}


	private Color TargetColorBg {
		get {
			return GetGalaxyLook().SkyColor;
		}
	}


	private GalaxiesVisuals.GalaxyLook GetGalaxyLook()
	{
		return GalaxiesVisuals.Ref.GetGalaxyLook(MapController.CurrentSlot.GalaxyIndex);
	}

	private void SetColorBG(Color color)
	{
		_bg.color = color;
	}
	#endregion
}
