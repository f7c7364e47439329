using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Formation dialog: the battle slots with the heroes placed in them, and a row for each unlocked
/// hero that puts it into the first free slot.
/// </summary>
public class TeamSettingControl : MonoBehaviour {

	public static TeamSettingControl Instance;

	public GameObject _teamsetting_dlg;
	public HeroSlotControl[] _slots;
	public GameObject _hero_select_obj;
	public UIGrid _hero_select_parent;

	private List<HeroSelectControl> _hero_selects = new List<HeroSelectControl>();

	public TeamSettingControl()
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
	/// Opens the dialog: one row per unlocked hero, then each slot shows the hero whose position it
	/// holds.
	/// </summary>
	public void Setup()
	{
		_teamsetting_dlg.SetActive(true);

		Utils.ClearChildren(_hero_select_parent.transform);
		_hero_selects.Clear();
		foreach (CharBase hero in DataControl.Instance._heros)
		{
			if (hero._state._unlocked)
			{
				GameObject obj = Utils.Instance.QuickInstantiate(_hero_select_obj, _hero_select_parent.transform);
				HeroSelectControl ctrl = obj.GetComponent<HeroSelectControl>();
				ctrl.Setup(hero);
				_hero_selects.Add(ctrl);
			}
		}
		_hero_select_parent.repositionNow = true;

		foreach (HeroSlotControl slot in _slots)
		{
			CharBase slot_hero = null;
			foreach (CharBase hero in DataControl.Instance._heros)
			{
				if (hero._state._unlocked && hero._state._position == slot._hero_pos)
				{
					slot_hero = hero;
					break;
				}
			}
			slot.SetHeroIn(slot_hero);
		}
	}

	public void RefreshHeroList()
	{
		foreach (HeroSelectControl ctrl in _hero_selects)
		{
			ctrl.RefreshState();
		}
	}

	public void OnClickClose()
	{
		_teamsetting_dlg.SetActive(false);
		TeamInfoControl.Instance.RefreshPosState();
		MapControl.Instance.RefreshMapHeroState();
	}
}
