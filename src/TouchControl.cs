/*
 * Turns arrow keys, swipes, screen taps, an on-screen joystick and mouse clicks into one-step
 * player moves on the map, choosing among them by the control setting number read from DataControl
 * every frame. Every path first passes CanMove, which blocks input while popups, death, events or
 * battle are showing, and every step goes through MapControl. A shared 0.3-second cooldown, set by
 * each step, throttles the held inputs: the joystick, the held mouse in setting 2 and the click
 * target in setting 3. Other controls switch movement off and on through ShowMapMoveBtns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TouchControl : MonoBehaviour {
	/// <summary>
	/// Assigned in the constructor, so other scripts reach whichever instance was constructed last.
	/// </summary>
	public static TouchControl Instance;
	public GameObject _map_move_btns;
	public GameObject _tutorial_dlg;
	public GameObject _tutorial_dlg_en;
	public GameObject[] _move_arrows;
	public GameObject _joystick;
	public GameObject _dream_btn;
	public GameObject _touch_display;
	public GameObject _touch_center;
	public GameObject[] _touch_dirs;
	public GameObject _mouse_sign;

	float _touched_time;
	bool _touched_confirm = false;
	Vector3 _touched_point = Vector3.zero;

	float _touched_move_time;
	float _joystick_cd;			// 限制颤抖时的行走几率。

	public TouchControl() {
		Instance = this;
	}

	/// <summary>
	/// Returns false while the team info or JiTan window, the death screen, the event dialog or the
	/// battle view is showing, or before the guide ends; otherwise returns the _can_move flag kept
	/// by ShowMapMoveBtns.
	/// </summary>
	bool CanMove() {
		if(TeamInfoControl.Instance != null && TeamInfoControl.Instance.IsShowing()) {
			return false;
		}
		// Input stays off until game progress reaches GuideOver.
		if(DataControl.Instance._game_progress < GameProgress.GuideOver) {
			return false;
		}
		if(DeadControl.Instance._dead_screen.activeInHierarchy) {
			return false;
		}
		if(OpenJiTanControl.Instance.IsShowing()) {			// 奇谈窗口
			return false;
		}
		if(EventControl.Instance._event_dlg.activeInHierarchy) {
			return false;
		}
		if(BattleControl.Instance._battle_all.activeInHierarchy) {
			return false;
		}
		return _can_move;
	}

	void Start () {

		if(DataControl.Instance.IsOpenDream()) {
			_dream_btn.SetActive(true);
		}
		// Swaps the reference, so OnTouchToturialOpen and OnTouchToturialClose act on the English
		// dialog from then on.
		if (Localization.language == "English") {
			_tutorial_dlg = _tutorial_dlg_en;
		}
	}

	void OnEnable() {
		// Only swipes are subscribed here; taps reach FingerGestures_OnTap through Update when the
		// control setting is 2.
		FingerGestures.OnSwipe += FingerGestures_OnSwipe;
	}

	void OnDisable() {
		FingerGestures.OnSwipe -= FingerGestures_OnSwipe;
	}

	void FingerGestures_OnTap(Vector2 fingerPos, int tapCount) {
		if(!CanMove()) {
			return;
		}
		if(UICamera.isOverUI) {
			return;
		}
		Vector3 tapPos = new Vector3(fingerPos.x, fingerPos.y, 0);
		// Taps in the top or bottom 15% of the screen height are ignored.
		if(tapPos.y > Screen.height * 0.15f && tapPos.y < Screen.height * 0.85f) {
			Vector3 center = new Vector3(Screen.width * 0.5f,Screen.height * 0.5f, 0);
			Vector3 delta = tapPos - center;
			// Picks the axis with the larger offset from the screen centre, and ties go to the
			// vertical branch. Example: on a 1000x800 screen, a tap at (800, 450) gives delta
			// (300, 50), so the player steps right.
			if(Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) {		//横向
				if(delta.x > 0) {
					OnTouchRight();
				} else {
					OnTouchLeft();
				}
			} else {		// 纵向
				if(delta.y > 0) {
					OnTouchUp();
				} else{
					OnTouchDown();
				}
			}
		}
	}

	void FingerGestures_OnSwipe(Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity) {
		if(!CanMove()) {
			return;
		}
		if(direction == FingerGestures.SwipeDirection.LEFT) {
			OnTouchLeft();
		}else if(direction == FingerGestures.SwipeDirection.RIGHT) {
			OnTouchRight();
		}else if(direction == FingerGestures.SwipeDirection.UP) {
			OnTouchUp();
		}else if(direction == FingerGestures.SwipeDirection.DOWN) {
			OnTouchDown();
		}
	}

	void Update() {
		if(CanMove()) {
			// Keys act once per press and are not throttled by _joystick_cd; the else-if chain
			// lets at most one of them fire per frame.
			if(Input.GetKeyDown(KeyCode.LeftArrow)) {
				OnTouchLeft();
			}else if(Input.GetKeyDown(KeyCode.RightArrow)) {
				OnTouchRight();
			}else if(Input.GetKeyDown(KeyCode.UpArrow)) {
				OnTouchUp();
			}else if(Input.GetKeyDown(KeyCode.DownArrow)) {
				OnTouchDown();
			}else if(Input.GetKeyDown(KeyCode.Space)) {
				OnTouchWait();
			}
			//PC
			if(DataControl.Instance.GetControlSetting() == 3) {
				SetMoveTarget();
			}

			// The cooldown only counts down here; the joystick is read only on a frame where it
			// has already reached zero, and any step it triggers sets it back to 0.3 seconds.
			if(_joystick_cd > 0) {
				_joystick_cd -= Time.deltaTime;
			}else {
				int control_setting = DataControl.Instance.GetControlSetting();
				// Settings 2 and 3 use the mouse, so the joystick is ignored there.
				if(control_setting != 2 && control_setting != 3) {
					Vector3 input_dir = new Vector3(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical"), 0);
					if(input_dir == Vector3.zero) {
						_joystick_cd = 0;
					}else if(input_dir.x > 0 && input_dir.y >= 0) {
						if(input_dir.x > input_dir.y) {
							OnTouchRight();
						}else {
							OnTouchUp();
						}
					}else if(input_dir.x > 0 && input_dir.y < 0) {
						if(input_dir.x > -input_dir.y) {
							OnTouchRight();
						}else {
							OnTouchDown();
						}
					}else if(input_dir.x <= 0 && input_dir.y >= 0) {
						if(-input_dir.x > input_dir.y) {
							OnTouchLeft();
						}else {
							OnTouchUp();
						}
					}else if(input_dir.x <= 0 && input_dir.y < 0) {
						if(-input_dir.x > -input_dir.y) {
							OnTouchLeft();
						}else {
							OnTouchDown();
						}
					}
				}
			}
			if(DataControl.Instance.GetControlSetting() == 2) {
				// Holding the left button repeats the tap logic at the cursor, at most once per
				// cooldown.
				if(_joystick_cd <= 0 && Input.GetMouseButton(0)) {
					FingerGestures_OnTap(Input.mousePosition, 1);
				}
			}else if(DataControl.Instance.GetControlSetting() == 3) {
				// Hovering UI hides the marker, which also cancels the pending walk.
				if(UICamera.isOverUI) {
					_mouse_sign.SetActive(false);
				}else if(_joystick_cd <= 0) {
					UpdateMoveTarget();
				}
			}
		}
	}

	// code for mouse
	void SetMoveTarget() {
		// Only the press frame sets a target; holding the button does not move it.
		if(Input.GetMouseButtonDown(0)) {
			UICamera.MouseOrTouch mouse = UICamera.GetMouse(0);
			Vector3 worldPos = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);
			_mouse_sign.transform.position = new Vector3(worldPos.x, worldPos.y, 0);

			//偏移靠拢；
			_mouse_sign.transform.localPosition = new Vector3((int)((_mouse_sign.transform.localPosition.x + 50)/100) * 100, (int)((_mouse_sign.transform.localPosition.y + 50)/100) * 100, 0);
			_mouse_sign.SetActive(true);

		}
	}

	//外部调用
	public void SetMoveBlock() {
		_mouse_sign.SetActive(false);
	}

	// 更新行走
	void UpdateMoveTarget() {
		if(_mouse_sign.activeInHierarchy) {
			Vector2 delta =new Vector2(_mouse_sign.transform.localPosition.x / 100, _mouse_sign.transform.localPosition.y / 100) - MapControl.Instance.GetPlayerPos();
			if(delta.x == 0 && delta.y == 0) {
				_mouse_sign.SetActive(false);
			}else {
				// An axis counts only if its offset is nonzero and no wall blocks that side.
				bool checked_x = false;
				bool checked_y = false;
				if(delta.x > 0) {
					if(!MapControl.Instance.CheckWallRight()) {
						checked_x = true;
					}
				}else if(delta.x < 0) {
					if(!MapControl.Instance.CheckWallLeft()) {
						checked_x = true;
					}
				}
				if(delta.y > 0) {
					if(!MapControl.Instance.CheckWallUp()) {
						checked_y = true;
					}
				}else if(delta.y < 0) {
					if(!MapControl.Instance.CheckWallDown()) {
						checked_y = true;
					}
				}
				//如果有2个方向；
				if(checked_x && checked_y) {
					if(Mathf.Abs(delta.x) >= Mathf.Abs(delta.y)) {
						if(delta.x > 0) {
							_joystick_cd = 0.3f;
							SoundManager.Instance.PlaySound("walk");
							MapControl.Instance.PlayerMoveRight();
						}else if(delta.x < 0) {
							_joystick_cd = 0.3f;
							SoundManager.Instance.PlaySound("walk");
							MapControl.Instance.PlayerMoveLeft();
						}else {
							_mouse_sign.SetActive(false);
						}
					}else {
						if(delta.y > 0) {
							_joystick_cd = 0.3f;
							SoundManager.Instance.PlaySound("walk");
							MapControl.Instance.PlayerMoveUp();
						}else if(delta.y < 0) {
							_joystick_cd = 0.3f;
							SoundManager.Instance.PlaySound("walk");
							MapControl.Instance.PlayerMoveDown();
						}else {
							_mouse_sign.SetActive(false);
						}
					}
				}else if(checked_x) {
					if(delta.x > 0) {
						_joystick_cd = 0.3f;
						SoundManager.Instance.PlaySound("walk");
						MapControl.Instance.PlayerMoveRight();
					}else if(delta.x < 0) {
						_joystick_cd = 0.3f;
						SoundManager.Instance.PlaySound("walk");
						MapControl.Instance.PlayerMoveLeft();
					}else {
						_mouse_sign.SetActive(false);
					}
				}else if(checked_y) {
					if(delta.y > 0) {
						_joystick_cd = 0.3f;
						SoundManager.Instance.PlaySound("walk");
						MapControl.Instance.PlayerMoveUp();
					}else if(delta.y < 0) {
						_joystick_cd = 0.3f;
						SoundManager.Instance.PlaySound("walk");
						MapControl.Instance.PlayerMoveDown();
					}else {
						_mouse_sign.SetActive(false);
					}
				}else {
					_mouse_sign.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Tints the direction button cyan and scales it 1.2x over 0.2 s, then after 0.3 s restores
	/// white and the scale captured at the start.
	/// </summary>
	IEnumerator ClickTouchDir(GameObject dir) {
		TweenColor.Begin(dir, 0.2f, new Color(0, 1, 1));
		Vector3 curscale = dir.transform.localScale;
		iTween.ScaleTo(dir, iTween.Hash("x", curscale.x * 1.2f, "y", curscale.y * 1.2f, "time", 0.2f));
		yield return new WaitForSeconds(0.3f);
		TweenColor.Begin(dir, 0.1f, new Color(1, 1, 1));
		dir.transform.localScale = curscale;
	}
	
	bool _can_move = true;
	/// <summary>
	/// Showing is refused while the team info or JiTan window is open, and the buttons, joystick
	/// and _can_move then stay as they were. Hiding clears _can_move at once; showing sets it back
	/// through EnableMoveDelay, whose body runs to its yield break inside StartCoroutine, so the
	/// flag is true before this method returns.
	/// </summary>
	public void ShowMapMoveBtns(bool isshow) {
		if(isshow) {
			if(TeamInfoControl.Instance.IsShowing() || OpenJiTanControl.Instance.IsShowing()) {		//如果有窗口弹出的话不开启
				return;
			}
			StartCoroutine(EnableMoveDelay());
		}else {
			_can_move = isshow;
		}
		_map_move_btns.SetActive(isshow);
		// The joystick is hidden by disabling its Canvas, not by deactivating the object.
		_joystick.GetComponent<Canvas>().enabled = isshow;
	}

	IEnumerator EnableMoveDelay() {
		_can_move = true;
		yield break;
	}

	public void OnTouchLeft() {
		// Each direction sets the cooldown, plays the step sound and flashes its arrow;
		// _move_arrows is indexed 0 up, 1 down, 2 left, 3 right.
		_joystick_cd = 0.3f;
		SoundManager.Instance.PlaySound("walk");
		StartCoroutine(ShowMoveForward(_move_arrows[2]));
		MapControl.Instance.PlayerMoveLeft();
	}
	
	public void OnTouchRight() {
		_joystick_cd = 0.3f;
		SoundManager.Instance.PlaySound("walk");
		StartCoroutine(ShowMoveForward(_move_arrows[3]));
		MapControl.Instance.PlayerMoveRight();
	}
	
	public void OnTouchUp() {
		_joystick_cd = 0.3f;
		SoundManager.Instance.PlaySound("walk");
		StartCoroutine(ShowMoveForward(_move_arrows[0]));
		MapControl.Instance.PlayerMoveUp();
	}
	
	public void OnTouchDown() {
		_joystick_cd = 0.3f;
		SoundManager.Instance.PlaySound("walk");
		StartCoroutine(ShowMoveForward(_move_arrows[1]));
		MapControl.Instance.PlayerMoveDown();
	}

	public void OnTouchWait() {
		// Waiting sets no cooldown and plays no sound or arrow.
		MapControl.Instance.PlayerMoveWait();
	}
	
	IEnumerator ShowMoveForward(GameObject arrow) {
		// In mouse mode (setting 3) the arrow stays hidden.
		if(DataControl.Instance.GetControlSetting() == 3) {
			yield break;
		}
		// Fades the arrow to 0.7 alpha, holds it for about half a second, then fades it out.
		TweenAlpha.Begin(arrow, 0.2f, 0.7f);
		yield return new WaitForSeconds(0.5f);
		TweenAlpha.Begin(arrow, 0.2f, 0f);
	}
	
	//打开游戏帮助恢复：
	public void OnTouchToturialOpen() {
		if(BattleControl.Instance._battle_all.activeInHierarchy) {		//防止战斗中打开右边的按键
			return;
		}
		// Hides movement first, so map input stops while the dialog is open.
		ShowMapMoveBtns(false);
		_tutorial_dlg.SetActive(true);
	}
	
	public void OnTouchToturialClose() {
		// ShowMapMoveBtns may refuse if another window is open; movement then stays off even
		// though the dialog still closes.
		ShowMapMoveBtns(true);
		_tutorial_dlg.SetActive(false);
	}

	public void OnTouchOptionOpen() {
		OptionControl.Instance.Show();
	}

	public void ShowDreamBtn() {
		_dream_btn.SetActive(true);
	}
}
