/*
 * Runs a two-phase dialogue box for map events. ShowEvent opens the first chat and OnClickNext
 * pages through it. At the end of that chat, the code starts a battle with the given enemy or,
 * with no enemy, calls OnBattleEnd(true). OnBattleEnd opens the after-chat, and OnClickNext pages
 * through that too before applying its results. Both phases share the event object, the message
 * index and the _is_after_msg flag, and clearing the event object closes the event.
 */
using UnityEngine;

public class EventControl : MonoBehaviour {
	/// <summary>
	/// Assigned by the constructor, so it points at whichever instance was created last.
	/// </summary>
	public static EventControl Instance;
	public GameObject _event_dlg;
	public UILabel _event_title;
	public UILabel _event_content;
	public UITexture _event_icon;
	MapEnemyControl _enemy;
	/// <summary>
	/// Indexes the chat arrays chosen by _is_after_msg; the same counter serves both phases.
	/// </summary>
	int _cur_event_msg_index;
	bool _is_after_msg;
	EventContent _event_content_obj;
	public GameObject[] _notify_event_end_target;

	public EventControl()
	{
		Instance = this;
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Resets the index to 0 and slides the dialog from local y -200 up to 0 over 0.5 seconds.
	/// _chat_chars and _chat_contents need at least one entry, or the lookups below throw.
	/// </summary>
	public void ShowEvent(EventContent event_content, MapEnemyControl enemy)
	{
		SoundManager.Instance.PlaySound ("openevent");
		
		_event_content_obj = event_content;
		_cur_event_msg_index = 0;
		_event_dlg.SetActive (true);
		TouchControl.Instance.ShowMapMoveBtns (false);
		_event_dlg.transform.localPosition = new Vector3 (0, -200, _event_dlg.transform.localPosition.z);
		iTween.MoveTo (_event_dlg, iTween.Hash ("y", 0, "islocal", true, "time", 0.5f));
		// The icon array may be shorter than the text arrays, and a missing icon clears the
		// texture.
		if (_event_content_obj._chat_icons.Length > _cur_event_msg_index) {
			_event_icon.mainTexture = _event_content_obj._chat_icons[_cur_event_msg_index];
		} else {
			_event_icon.mainTexture = null;
		}
		_event_title.text = Localization.Get(_event_content_obj._chat_chars[_cur_event_msg_index]);
		_event_content.text = Localization.Get(_event_content_obj._chat_contents[_cur_event_msg_index]);
		// Starting in the first phase makes OnClickNext read the first-chat arrays.
		_is_after_msg = false;
		_enemy = enemy;
	}

	public void OnClickNext()
	{
		
		// The index grows before the bounds check, so reaching Length means the chat is over. With
		// three lines, clicks move 0 to 1 to 2, and the third click gives 3, which closes the
		// dialog.
		_cur_event_msg_index++;
		if(!_is_after_msg)
		{
			if(_cur_event_msg_index >= _event_content_obj._chat_chars.Length)
			{
				_event_dlg.SetActive(false);
				TouchControl.Instance.ShowMapMoveBtns(true);
				if(_event_content_obj._chatover_action != string.Empty)
				{
					// The coroutine is started by method name on MapControl, so it runs there, not
					// on this object.
					MapControl.Instance.StartCoroutine(_event_content_obj._chatover_action, _event_content_obj._chatover_action_param);
				}
				foreach(GameObject obj in _event_content_obj._chat_show)
				{
					obj.SetActive(true);
				}
				foreach(GameObject obj in _notify_event_end_target)
				{
					obj.SendMessage("OnEventOver", _event_content_obj.gameObject, SendMessageOptions.DontRequireReceiver);
				}
				// With no enemy, the after-chat opens at once as a win.
				if(_enemy != null)
				{
					BattleControl.Instance.StartBattle(_enemy);
				}
				else
				{
					OnBattleEnd(true);
				}
			}
			else
			{
				if(_event_content_obj._chat_icons.Length > _cur_event_msg_index)
				{
					_event_icon.mainTexture = _event_content_obj._chat_icons[_cur_event_msg_index];
				}
				else
				{
					_event_icon.mainTexture = null;
				}
				_event_title.text = Localization.Get(_event_content_obj._chat_chars[_cur_event_msg_index]);
				_event_content.text = Localization.Get(_event_content_obj._chat_contents[_cur_event_msg_index]);
				
			}
		}
		else
		{
			// End of the after-chat: the dialog closes and the tip, NPC removals, reveals and
			// action are applied.
			if(_cur_event_msg_index >= _event_content_obj._after_chat_chars.Length)
			{
				_event_dlg.SetActive(false);
				TouchControl.Instance.ShowMapMoveBtns(true);
				if(_event_content_obj._after_notify != null && _event_content_obj._after_notify != string.Empty)
					Utils.Instance.ShowTip(Localization.Get(_event_content_obj._after_notify), 0);
				foreach(GameObject obj in _event_content_obj._after_destroy)
				{
					MapControl.Instance.RemoveNPC(obj);
				}
				foreach(GameObject obj in _event_content_obj._after_show)
				{
					obj.SetActive(true);
				}
				if(_event_content_obj._after_action != string.Empty)
				{
					MapControl.Instance.StartCoroutine(_event_content_obj._after_action);
				}
				_event_content_obj.RefreshState();
				// With the event cleared, later OnBattleEnd calls do nothing until ShowEvent runs
				// again.
				_event_content_obj = null;
			}
			else
			{
				if(_event_content_obj._after_chat_icons.Length > _cur_event_msg_index)
				{
					_event_icon.mainTexture = _event_content_obj._after_chat_icons[_cur_event_msg_index];
				}
				else
				{
					_event_icon.mainTexture = null;
				}
				_event_title.text = Localization.Get(_event_content_obj._after_chat_chars[_cur_event_msg_index]);
				_event_content.text = Localization.Get(_event_content_obj._after_chat_contents[_cur_event_msg_index]);
				
				// For an event tagged AllFinalBoss, reaching after-chat index 1, 9 or 10 starts an
				// animation on the FinalAnimControl found under the event's parent.
				if(_event_content_obj.gameObject.tag == "AllFinalBoss")
				{
					FinalAnimControl anim_control = _event_content_obj.transform.parent.GetComponentInChildren<FinalAnimControl>();
					if(anim_control != null)
					{
						if(_cur_event_msg_index == 1)
						{
							StartCoroutine(anim_control.SetAllHeroDead());
						}
						else if(_cur_event_msg_index == 9)
						{
							StartCoroutine(anim_control.SetPlayerDead());
						}
						else if(_cur_event_msg_index == 10)
						{
							anim_control.ShowMoJianFinal();
						}
					}
				}
			}
		}
	}
	
	public void OnBattleEnd(bool win_or_loss)
	{
		if(_event_content_obj != null)
		{
			// A loss goes on only when _loss_also_enable is set. Otherwise the method returns and
			// the event stays stored.
			if(!win_or_loss && !_event_content_obj._loss_also_enable)
				return;
			
			// The win action starts whether or not there is an after-chat.
			if(_event_content_obj._after_win_action != string.Empty)
			{
				MapControl.Instance.StartCoroutine(_event_content_obj._after_win_action);
			}
			
			// With no after-chat lines, the event is dropped at once and the dialog stays hidden.
			if(_event_content_obj._after_chat_chars.Length > 0)
			{
				_is_after_msg = true;
				
				_cur_event_msg_index = 0;
				_event_dlg.SetActive(true);
				SoundManager.Instance.PlaySound ("openevent");
				
				TouchControl.Instance.ShowMapMoveBtns (false);
				if(_event_content_obj._after_chat_icons.Length > _cur_event_msg_index)
				{
					_event_icon.mainTexture = _event_content_obj._after_chat_icons[_cur_event_msg_index];
				}
				else
				{
					_event_icon.mainTexture = null;
				}
				_event_title.text = Localization.Get(_event_content_obj._after_chat_chars[_cur_event_msg_index]);
				_event_content.text = Localization.Get(_event_content_obj._after_chat_contents[_cur_event_msg_index]);
			}
			else
			{
				_event_content_obj = null;
			}
		}
	}
}
