/*
 * Plays background music and sound effects through HApi.Gameplay. Awake registers this instance as
 * Ref and indexes the inspector sound settings by Sound. Each PlaySound call picks a clip, then
 * applies a random volume and pitch. Start launches the music only when no earlier instance
 * already started it, and fades it in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalsaLio.API;
using CalsaLio.Utils.MinMaxRange;
using UnityEngine;


/// <summary> Controller of Global Audio Settings </summary>
public class AudioManager : MonoBehaviour
{
	#region Variables

	public enum Sound { None, Jump, Death, Rebirth, Planet, Checkpoint, Close, Combo, ComboLoop, AverageScore, HighScore, ShieldOn, ShieldOff }

	[Serializable]
	public class SoundSetting
	{
		public Sound Sound;
		public AudioClip[] Clips;
		/// <summary>
		/// Both ranges default to 1..1, so volume and pitch stay fixed until they are edited.
		/// </summary>
		public MinMaxFloat VolumeRange = new MinMaxFloat(min: 1f, max: 1f);
		public MinMaxFloat PitchRange = new MinMaxFloat(min: 1f, max: 1f);
		public bool IsRandom = true;

		/// <summary>
		/// This starts at 0, so with several clips the first random draw never picks clip 0. It
		/// stores the index as passed in, before any wrap.
		/// </summary>
		public int LastIndex { get; set; }
	}

	[SerializeField] private AudioClip _music;
	[SerializeField] private SoundSetting[] _sounds;

	/// <summary>
	/// The field is static, so it outlives this component. A later AudioManager's Start sees it
	/// alive and skips starting music again.
	/// </summary>
	private static AudioSource _musicAudioSource;

	[SerializeField, Range(0f, 1f)] private float _musicVolume = 1f;
	[SerializeField] private float _musicFadeIn = 1f;

	private readonly Dictionary<Sound, SoundSetting> _library = new Dictionary<Sound, SoundSetting>();
	/// <summary>
	/// One shared randomizer whose max is reset on every PlaySound call.
	/// </summary>
	private readonly MinMaxInt _indexRandomizer = new MinMaxInt(min: 0, max: 1);

	#endregion


	#region API

	public static AudioManager Ref { get; private set; }


	public AudioSource PlaySound(Sound sound)
	{
		var setting = _library[sound];
		var index = 0;

		// Sets the randomizer's upper bound to the last clip index before drawing, so with 3 clips it
		// picks from 0..2 (the max is inclusive); with a single clip, index stays 0.
		if ((_indexRandomizer.max = setting.Clips.Length - 1) > 0) {
			if (setting.IsRandom) {
				// The draw repeats until it differs from the last clip, so with two clips the
				// sounds alternate.
				do {
					index = _indexRandomizer.GetRandomValue();
				} while (setting.LastIndex == index);
			} else {
				index = (setting.LastIndex + 1) % setting.Clips.Length;
			}
		}

		return PlaySound(sound, index);
	}


	public AudioSource PlaySound(Sound sound, int index)
	{
		try {
			var setting = _library[sound];
			// The modulo wraps an out-of-range index: with 3 clips, index 5 plays clip 2. With no
			// clips it throws; the catch logs it and the method returns null.
			var source = HApi.Gameplay.PlaySfx(setting.Clips[index % setting.Clips.Length]);

			source.volume = setting.VolumeRange.GetRandomValue();
			source.pitch = setting.PitchRange.GetRandomValue();

			setting.LastIndex = index;

			return source;
		} catch (Exception exception) {
			Debug.LogError(exception);
		}

		return null;
	}

	#endregion


	#region Get/Set

	private static bool IsMusicPlaying => _musicAudioSource;

	#endregion


	#region Events

	private void Awake()
	{
		Ref = this;

		foreach (var setting in _sounds) {
			// Add throws if two settings share a Sound. A Sound with no setting makes the first
			// PlaySound overload throw, uncaught.
			_library.Add(setting.Sound, setting);
		}
	}


	private void Start()
	{
		if (IsMusicPlaying) {
			return;
		}

		_musicAudioSource = HApi.Gameplay.PlayMusic(_music);

		StartCoroutine(FadeInVolume(_musicAudioSource, _musicFadeIn, _musicVolume));
	}


	private static IEnumerator FadeInVolume(AudioSource audioSource, float duration, float maxVolume)
	{
		var elapsed = 0f;

		while (elapsed < duration) {
			elapsed += Time.deltaTime;

			// Lerp clamps t, so an overshooting last frame ends exactly at maxVolume. For example,
			// duration 1 and elapsed 0.5 gives half of maxVolume. A zero duration skips the loop.
			audioSource.volume = Mathf.Lerp(0f, maxVolume, elapsed / duration);

			yield return null;
		}
	}

	#endregion
}
