/*
 * Shows the end-of-run screen, scores the run and lets the player either resurrect or restart.
 * ShowDeadScreen starts an optional black-mask fade and the Show coroutine. Show fills the score
 * labels, may store a new high score, and generates three consume items that it both displays in
 * the grid and keeps in _consumeItems. OnClickRestart clears the current save slot and then writes
 * those kept items into the bag, so it only carries items over if Show has run first.
 * OnClickResurrect instead spends diamonds and reloads the Game scene with the heroes recovered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeadControl : MonoBehaviour {
	/// <summary>
	/// Assigned in the constructor, so it refers to the most recently constructed DeadControl.
	/// </summary>
	public static DeadControl Instance;

	public GameObject _dead_screen;
	public GameObject _title_things;
	public GameObject _black_mask;
	public GameObject _loadingLabel;
	public GameObject _tipLabel;

	public GameObject _item_obj;
	public UIGrid _item_parent;
	public UILabel _power_v;
	public UILabel _mapclear_v;
	public UILabel _enemykill_v;
	public UILabel _score_v;
	public GameObject _record;

	AsyncOperation async;
	/// <summary>
	/// Filled by Show and read by OnClickRestart, where each item's list position becomes its bag
	/// key.
	/// </summary>
	List<ConsumeItem> _consumeItems = new List<ConsumeItem>();

	public DeadControl()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void OnClickResurrect()
	{
		// The resurrect cost is negated and passed to AddDiamond; a false result leaves the dead
		// state, the heroes and the scene untouched.
		if(DataControl.Instance.AddDiamond(-Economicystem.GetResurrectDiamond()))
		{
			DataControl.SetDead(false);

			foreach(HeroBase hero in DataControl.Instance._heros)
			{
				hero.Recover();
			}

			DataControl.Instance.DeleteTombstone();
			Application.LoadLevel("Game");
			_dead_screen.SetActive(false);
		}
	}

	public void OnClickRestart()
	{
		MapBufferManager.GetInstance().ClearBuffer();

		//	删除当前存档
		int currentSaveSlot = DataControl.GetCurSaveSlot();
		// The slot is cleared before the bag writes below, so the clear cannot remove the
		// carried-over items.
		DataControl.ClearSaveSlot(currentSaveSlot);

		//	传家宝
		for(int i=0; i<_consumeItems.Count; i++)
		{
			var item = _consumeItems[i];
			// "f0" turns the index into a plain integer string, so three items are saved under
			// "0", "1" and "2".
			DataControl.Instance.SaveBag(i.ToString("f0"), item);
		}

		DataControl.SetDead(false);
		DataControl.SetSaveVersion(DataControl._save_version, string.Empty);

		Application.LoadLevel("Game");
		_dead_screen.SetActive(false);
	}

	IEnumerator loadScene()  
	{
		_title_things.SetActive(false);
		_loadingLabel.SetActive(true);
		_tipLabel.SetActive(true);
		_tipLabel.GetComponent<UILabel>().text = LoadingTipsManager.GetInstance().GetRadomTip();
		
		async = Application.LoadLevelAsync("Game");  
		yield return async;
	}
	
	IEnumerator ShowBlackMask(float delay)
	{
		// Total run time is delay + 1 second: the mask fades to opaque over 0.5 s, back to
		// transparent over 0.5 s, then is hidden.
		yield return new WaitForSeconds(delay);
		_black_mask.SetActive(true);
		TweenColor.Begin(_black_mask, 0.5f, new Color(0,0,0,1));
		yield return new WaitForSeconds(0.5f);
		TweenColor.Begin(_black_mask, 0.5f, new Color(0,0,0,0));
		yield return new WaitForSeconds(0.5f);
		_black_mask.SetActive(false);
	}
	
	IEnumerator Show()
	{
		TouchControl.Instance.ShowMapMoveBtns(false);
		
		_dead_screen.SetActive(true);
		
		_title_things.SetActive(true);
		
		_loadingLabel.SetActive(false);
		_tipLabel.SetActive(false);

		int zhoumu = DataControl.Instance.GetZhoumu();
		int heroLevel = DataControl.Instance.GetHeroMaxLevel();
		heroLevel = Mathf.Min(DataControl.Instance._maxLevel, heroLevel);
		// The level is capped by _maxLevel before dividing. For example, level 2 gives 2/3 = 0,
		// which is raised to 1; level 10 (if the cap allows) gives 3.
		int itemCount = Mathf.Max(1, heroLevel / 3);
		int allpower = DataControl.Instance.GetAllHeroPower();
		
		_power_v.text = Localization.Get("ui_score_zhenli") + allpower;
			
		if(zhoumu > 0)
		{
			// The label shows the map index plus one, while the score below uses the raw index.
			_mapclear_v.text = zhoumu +1 + Localization.Get("ui_score_zhoumu") + Localization.Get("ui_score_floor") + (MapControl.Instance.GetCurMapIndex()+1) + Localization.Get("ui_score_floor_end");
		}
		else
		{
			_mapclear_v.text = Localization.Get("ui_score_floor") + (MapControl.Instance.GetCurMapIndex()+1) + Localization.Get("ui_score_floor_end");
		}
		
		_enemykill_v.text = string.Empty + DataControl.Instance.GetKillEnemyCount() + Localization.Get("ui_score_group");
		// Example: power 500, zhoumu 1, map index 4 and 20 kills give 500 + 6000 + 400 + 200 =
		// 7100.
		int final_score = allpower + zhoumu*6000 + MapControl.Instance.GetCurMapIndex()*100 + DataControl.Instance.GetKillEnemyCount()*10;
		_score_v.text = final_score.ToString();

		// Only a strictly higher score is recorded; a tie keeps _record hidden.
		if(final_score > DataControl.GetHighScore())
		{
			DataControl.Instance.SetHighScore(final_score);
			_record.SetActive(true);
		}
		else{
			_record.SetActive(false);
		}

		//	传家宝
		for(int i=0; i<3; i++)
		{
			var item = ConsumeItemGenerator.GetInstance().Generator(itemCount, true);

			_consumeItems.Add(item);

			GameObject new_item = Instantiate(_item_obj) as GameObject;
			new_item.transform.parent = _item_parent.transform;
			new_item.transform.localScale = Vector3.one;
			new_item.transform.localPosition = Vector3.zero;
			var control = new_item.GetComponent<BagItemControl>();
			control.Setup(item, EquipmentItemControl.EquipmentItemShowType.None);
		}
		
		// The grid is repositioned and the scroll view reset only after all three children have
		// been parented under it.
		_item_parent.repositionNow = true;
		_item_parent.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		
		yield return null;
	}

	public void ShowDeadScreen()
	{
		// The fade is skipped when no mask object is assigned; Show still runs.
		if(_black_mask)
		{
			StartCoroutine(ShowBlackMask(0));
		}

		StartCoroutine(Show());
	}
}
