/*
 * Plays a frame sequence on the attached UITexture at _fps frames per second. The frames are
 * textures named 0, 1, 2, … under _prefix_path + _path in Resources. When the run ends it shows
 * _playover_tex or hides the texture.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * 使用png序列帧播放动画
 */
[RequireComponent(typeof(UITexture))]
public class UITextureAnim : MonoBehaviour {
	public int _fps = 10;
	public string _path = string.Empty;
	public string _prefix_path = "SkillEffects/"; //适合技能
	public bool _open_play = true;
	private bool _loop = false; 
	public Texture2D _playover_tex = null;
	
	private UITexture _texture;
	private float _change_time = 1.0f;
	private float _cur_time = 0f;
	private bool _playing = false;
	private int _cur_frame = 0;
	
	private List<Texture2D> _pngs = new List<Texture2D>();
	
	// Use this for initialization
	private void Start () {
		_texture = GetComponent<UITexture>();
		_texture.enabled = false;
		
		// Loading stops at the first missing number, so frames must be numbered contiguously from
		// 0, and at most 99 are read.
		for(int i=0; i<99; i++){
			Texture2D tex = Resources.Load<Texture2D>(_prefix_path + _path + "/" + i);
			if(tex == null) break;
			_pngs.Add(tex);
		}
		// For example, _fps 10 gives 0.1 s per frame.
		_change_time = 1.0f / _fps;
		
		if(_open_play) Play();
		else if(_playover_tex != null) {
			_texture.enabled = true;
			_texture.mainTexture = _playover_tex;
		}
	} //end of start 
	
	private void Update(){
		if(_playing){
			_cur_time += Time.deltaTime;
			if(_cur_time >= _change_time){
				// Subtracting keeps the leftover time so the frame rate does not drift, but at
				// most one frame advances per Update.
				_cur_time -= _change_time;
				_cur_frame ++;
				if(_cur_frame >= _pngs.Count){
					// Calling Play during playback buys exactly one extra run from frame 0, after
					// which _loop is cleared.
					if(_loop){
						_cur_frame = 0;
						_texture.mainTexture = _pngs[_cur_frame];
						_loop = false;
					}else{
						_playing = false;
						if(_playover_tex != null){
							_texture.mainTexture = _playover_tex;
							return;
						}else{
							_texture.enabled = false;
						}
					}
				}else{
					_texture.mainTexture = _pngs[_cur_frame];
				}
			}
		}
	} //end of update
	
	public void Play(){
		if(_playing) {
			_loop = true;
			return;
		}
		
		_texture.enabled = true;
		_cur_time = 0;
		_cur_frame = 0;
		// Play relies on Start having set _texture and loaded at least one frame; with none,
		// _pngs[0] fails.
		_texture.mainTexture = _pngs[_cur_frame];
		_playing = true;
	} //end of Play
}
