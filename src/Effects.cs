/*
 * Queues particle effect requests and plays at most one each frame, reusing a single instance per
 * prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class Effects : MonoBehaviour
{
	/// <summary>
	/// Maps each prefab to its one instance parented under this object. Replaying the same prefab
	/// moves and restarts that instance, so two quick deaths share one effect.
	/// </summary>
	private readonly Dictionary<Object, Object> _objects = new Dictionary<Object, Object>();
	private readonly Queue<Pair> _particleSystemsToPlay = new Queue<Pair>();

	public static Effects Ref { get; private set; }


	private struct Pair
	{
		public ParticleSystem ps;
		public Vector2 location;
	}


	public void PlayParticleEffect(ParticleSystem particlePrefab, Vector2 location)
	{
		if (particlePrefab == null) {
			return;
		}

		_particleSystemsToPlay.Enqueue(
			new Pair
			{ps = particlePrefab, location = location});
	}


	private void Awake()
	{
		Ref = this;
	}


	/// <summary> Creates new prefab object or gets it from stored dictionary </summary>
	private T GetOrCreate<T>(T prefab) where T : Object
	{
		if (!_objects.TryGetValue(prefab, out var result)) {
			result = Instantiate(prefab, transform);
			_objects.Add(prefab, result);
		}

		return result as T;
	}


	private void Update()
	{
		// Only one request is taken per frame; a burst of requests plays over the following
		// frames.
		if (_particleSystemsToPlay.Count > 0) {
			var pair = _particleSystemsToPlay.Dequeue();
			var ps = GetOrCreate(pair.ps);
			ps.transform.position = pair.location;
			ps.Play();
		}
	}
}
