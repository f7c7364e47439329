/*
 * Runs the options menu: toggles for sound, music and the free-diamond prompt, a choice of
 * joystick layout, share and rating links, and a redeem-code dialog. Each toggle flips a local
 * flag, updates its marker object, applies the effect and saves it through DataControl. Start
 * replays the saved settings by calling those same toggles, so the flags' default of true has to
 * match the markers' initial state. Opening a dialog hides the map move buttons through
 * TouchControl, and closing it shows them again. The constructor stores the static Instance.
 */
using UnityEngine;
using System.Collections;

public class OptionControl : MonoBehaviour {

	public GameObject _option_dlg;
	public GameObject _sound_inside;
	public GameObject _music_inside;
	public GameObject _freediamond_inside;
	public GameObject _control_choose_dlg;
	public GameObject []_control_selections;
	public GameObject _share_content;
	public GameObject _reddot;
	public CnControls.SimpleJoystick _joystick;
	public UITexture _option_bg;
	public GameObject _bottom_btns;
	/// <summary>
	/// Assigned in the constructor, so the most recently constructed instance is the one
	/// referenced.
	/// </summary>
	public static OptionControl Instance;

	bool _sound_open = true;
	bool _music_open = true;
	bool _freediamond = true;
	/// <summary>
	/// Index 0 to 3 into _control_selections. It is 3 until Start loads the saved layout.
	/// </summary>
	int _controlsetting = 3;
	
	public GameObject _duihuan_dlg;
	public UIInput  _duihuan_input;
	public GameObject _duihuan_waiting;
	
	public OptionControl(){
		Instance = this;
	}
	
	public void Show()
	{
		OnTouchOptionOpen();
	}

	public void OnTouchOptionOpen(){
		// Does nothing while the battle view is active in the hierarchy.
		if(BattleControl.Instance._battle_all.activeInHierarchy)
			return;
		TouchControl.Instance.ShowMapMoveBtns(false);
		_option_dlg.SetActive(true);
	}
	
	public void OnTouchOptionClose(){
		TouchControl.Instance.ShowMapMoveBtns(true);
		_option_dlg.SetActive(false);
	}
	
	public void OnTouchHome(){
		MapBufferManager.GetInstance().ClearBuffer();
		Application.LoadLevel("Start");
	}

	public void OnTouchControlSetting(){
		_option_dlg.SetActive(false);
		_control_choose_dlg.SetActive(true);
	}
	
	public void OnTouchControlSettingClose(){
		TouchControl.Instance.ShowMapMoveBtns(true);
		_control_choose_dlg.SetActive(false);
		// Saves the current layout only when none is stored yet. Closing the first-run chooser
		// without picking therefore still records a value.
		if(!DataControl.Instance.HasControlSetting()){
			DataControl.Instance.SetControlSetting(_controlsetting);
		}
	}
	
	/// <summary>
	/// These are iterator methods, so their bodies run only when started with StartCoroutine, as
	/// Start does. Calling them directly does nothing.
	/// </summary>
	public IEnumerator OnChangeSound(){
		_sound_open = !_sound_open;
		_sound_inside.SetActive(_sound_open);
		if(_sound_open){
			NGUITools.soundVolume = 1f;
		}
		else{
			NGUITools.soundVolume = 0f;
		}
		DataControl.Instance.SetSoundOn(_sound_open);
		yield break;
	}
	
	public IEnumerator OnChangeMusic(){
		_music_open = !_music_open;
		_music_inside.SetActive(_music_open);
		if(_music_open){
			SoundManager.Instance.ResumeBackGround();
		}
		else{
			SoundManager.Instance.StopBackGround();
		}
		DataControl.Instance.SetMusicOn(_music_open);
		yield break;
	}
	
	public IEnumerator OnChangeFreeDiamond(){
		_freediamond = !_freediamond;
		_freediamond_inside.SetActive(_freediamond);
		// Stored inverted: the saved flag means never show, so it is true when the toggle is off.
		DataControl.Instance.SetNeverShowFreeDiamond(!_freediamond);
		yield break;
	}
	
	public void OnChooseControl1(){
		OnChooseControl(0);
	}
	
	public void OnChooseControl2(){
		OnChooseControl(1);
	}
	
	public void OnChooseControl3(){
		OnChooseControl(2);
	}
	
	public void OnChooseControl4(){
		OnChooseControl(3);
	}
	
	/// <summary>
	/// load_or_set true applies a layout without saving it. Start uses this for the stored value.
	/// </summary>
	void OnChooseControl(int index, bool load_or_set=false){
		_control_selections[0].SetActive(false);
		_control_selections[1].SetActive(false);
		_control_selections[2].SetActive(false);
		_control_selections[3].SetActive(false);
		_control_selections[index].SetActive(true);
		// Picking the layout that is already active only refreshes the markers. It neither saves
		// nor reapplies.
		if(_controlsetting != index){
			_controlsetting = index;
			if(!load_or_set){
				DataControl.Instance.SetControlSetting(_controlsetting);
			}
			EffectiveControlSetting();
		}
	}
	
	void EffectiveControlSetting(){
		// Case 0 is a 300x300 joystick whose base moves and snaps to the finger. Case 1 is a fixed
		// 150x150 joystick. Cases 2 and 3 hide the joystick's parent. Any other value leaves the
		// joystick unchanged.
		switch(_controlsetting){
		case 0:
			_joystick.transform.parent.gameObject.SetActive(true);
			_joystick.MoveBase = true;
			_joystick.SnapsToFinger = true;
			_joystick.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 300);
			break;
		case 1:
			_joystick.transform.parent.gameObject.SetActive(true);
			_joystick.MoveBase = false;
			_joystick.SnapsToFinger = false;
			_joystick.GetComponent<RectTransform>().sizeDelta = new Vector2(150, 150);
			break;
		case 2:
			_joystick.transform.parent.gameObject.SetActive(false);
			break;
		case 3:
			_joystick.transform.parent.gameObject.SetActive(false);
			break;
		}
	}
	
	public void OnTouchOptionWeixin(){
		GlobalUtils.ShareToWechat(false);
	}
	
	public void OnTouchOptionComment(){
		if(Localization.language == "English"){
			Application.OpenURL("https://itunes.apple.com/us/app/morgul-the-endless-dungeon/idYOUR_APP_ID?l=zh&ls=1&mt=8");
		}
    	else if(Localization.language == "Chinese"){
			Application.OpenURL("https://itunes.apple.com/cn/app/mo-ku-wu-jin-de-de-xia-cheng/idYOUR_APP_ID?l=zh&ls=1&mt=8");
		}
	}
	
	public void RefreshShareRedDot(){
		_reddot.SetActive(GlobalUtils.CanGetDiamondByShare());
	}

	// Use this for initialization
	void Start () {
		if(!DataControl.Instance.IsSoundOn()){
			StartCoroutine(OnChangeSound());
		}
		
		if(!DataControl.Instance.IsMusicOn()){
			StartCoroutine(OnChangeMusic());
		}
		
		if(DataControl.Instance.IsNeverShowFreeDiamondSetting()){
			StartCoroutine(OnChangeFreeDiamond());
		}
		
		// The first-run layout chooser opens only once the guide is over and no layout has been
		// saved.
		if(!DataControl.Instance.HasControlSetting()
			&& DataControl.Instance._game_progress >= GameProgress.GuideOver){
			TouchControl.Instance.ShowMapMoveBtns(false);
			OnTouchControlSetting();
		}
		// _controlsetting already equals the saved index here, so the check in OnChooseControl
		// fails. The layout is therefore applied by the explicit call that follows.
		_controlsetting = DataControl.Instance.GetControlSetting();
		OnChooseControl(_controlsetting, true);
		EffectiveControlSetting();

		// noshare stays null, so for Chinese the share panel is shown, its red dot refreshed, and
		// Start returns early.
		string noshare = null;
		if(Localization.language == "Chinese"){
			if(noshare == null || noshare == "0"){
				_share_content.SetActive(true);
				RefreshShareRedDot();
				return;
			}
		}
		// Other languages hide the share panel and shrink and shift the dialog to close the gap.
		_share_content.SetActive(false);
		_option_bg.height = 332;
		_bottom_btns.transform.localPosition = new Vector3(0, 210, 0);
		_option_dlg.transform.localPosition = new Vector3(0, -150, 0);
		if(Localization.language == "English"){
			RefreshShareRedDot();
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void OnClickDuiHuan(){
		_option_dlg.SetActive(false);
		_duihuan_dlg.SetActive(true);
		// Focuses the field and clears any previously entered code.
		_duihuan_input.isSelected = true;
		_duihuan_input.value = string.Empty;		
	}
	
	public void OnClickDuiHuanClose(){
		_duihuan_dlg.SetActive(false);
		TouchControl.Instance.ShowMapMoveBtns(true);		
	}
	
	public void ConfirmDuiHuan(){
		// An empty code is ignored and no request is made.
		if(string.IsNullOrEmpty(_duihuan_input.label.text)){
			return;
		}
		
		StartCoroutine(StartDuiHuan());
	}
	
	/// <summary>
	/// Shows the waiting marker while Utils checks the code and fills result. Diamonds are credited
	/// and the dialog closed only on success with a positive count. Otherwise the dialog stays open
	/// with the marker hidden.
	/// </summary>
	IEnumerator StartDuiHuan(){
		print(_duihuan_input.label.text);
		_duihuan_waiting.SetActive(true);
		GiftCardResult result = new GiftCardResult();
		string code = _duihuan_input.label.text;
		yield return StartCoroutine(Utils.Instance.CheckGiftCardCode(code, result));
		_duihuan_waiting.SetActive(false);
		if(result._success && result._diamond_count > 0){
			Utils.Instance.ShowTip(Localization.Get("tip_giftcard_code_success") + "x" + result._diamond_count, 0);
			DataControl.Instance.AddDiamond(result._diamond_count);
			_duihuan_dlg.SetActive(false);
			TouchControl.Instance.ShowMapMoveBtns(true);
		}
	}
	
	/// <summary>
	/// Hiding the dialogs does not stop a running StartDuiHuan, so a later success still credits
	/// the diamonds.
	/// </summary>
	public void CancelDuiHuan(){
		_duihuan_waiting.SetActive(false);
		_duihuan_dlg.SetActive(false);
		TouchControl.Instance.ShowMapMoveBtns(true);		
	}
}
