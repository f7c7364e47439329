/*
 * Plays background music on _backSource and short effects through a rotating pool of child
 * AudioSources. Each is gated by DataControl's music or sound setting. Instance is assigned in the
 * constructor, while the pool is filled in Start, so PlaySound needs Start to have run.
 */
using UnityEngine;



public class SoundManager : MonoBehaviour {
	public static SoundManager Instance;
	
	private AudioSource[] _audio_sources;
	/// <summary>
	/// Slot 0 of the pool is never used for effects; rotation starts and wraps at 1.
	/// </summary>
	private int _use_index = 1;
	
	public AudioSource _backSource;

	public SoundManager(){
		Instance = this;
	}
	
	// Use this for initialization
	private void Start () {
		_audio_sources = GetComponentsInChildren<AudioSource>();
	}
	
	private void Update () {
	
	}
	
	public void PlayBackGround(string sound_name) {
		if (DataControl.Instance.IsMusicOn()) {
			// If the clip is not found, whatever was already on _backSource keeps playing.
			AudioClip clip = Resources.Load<AudioClip>("sounds/background/"+sound_name);
			if(clip != null){
				_backSource.clip = clip;
				_backSource.Play();
			}
		}
	}
	
	public void StopBackGround() {
		if(_backSource!=null && _backSource.isPlaying) {
			_backSource.Stop();
		}
	}
	
	public void ResumeBackGround() {
		if(_backSource!=null) {
			_backSource.Play();
		}
	}
	
	public void PlaySound(string sound_name) {
		PlaySound(sound_name, 0f);
	}
	
	public void PlaySound(string sound_name, float delay){
		if (DataControl.Instance.IsSoundOn()) {
			AudioClip clip = Resources.Load<AudioClip>("sounds/"+sound_name);
			if(clip != null){
				_audio_sources[_use_index].clip = clip;
				// Only a delay of exactly zero plays at once.
				if(delay == 0) _audio_sources[_use_index].Play();
				else _audio_sources[_use_index].PlayDelayed(delay);
				_use_index ++;
				// With four sources the slots go 1, 2, 3, 1, …, so a fourth overlapping effect
				// cuts off the oldest.
				if(_use_index >= _audio_sources.Length) _use_index = 1;
			}
		}
	}
}
