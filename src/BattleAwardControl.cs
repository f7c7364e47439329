/*
 * Shows and applies the rewards after a battle or chest. It first ends the battle or refreshes the
 * map hero panel, then starts separate coroutines for dropped equipment, HuFu and items, gold and
 * diamonds, hero exp and pet exp, so these run side by side. Each reward pops a floating "+N"
 * label that rises 50 units and is destroyed after one second, while a particle flies toward the
 * top UI. The amounts are credited to DataControl, the heroes, their guards or the pet only after
 * set delays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleAwardControl : MonoBehaviour {
	public static BattleAwardControl Instance;
	public GameObject _award_dlg;
	public HeroAwardItem[] _heros;
	public GameObject _equipment_obj;
	public UIGrid _equipment_parent;

	public UILabel _addmoney_lb;
	public UILabel _addDiamond_lb;

	public UILabel _title;

	public Transform _topui_all;
	public GameObject _addgold_obj;
	public GameObject _addgold_show_obj;
	public GameObject _adddiamond_show_obj;
	public GameObject _addexp_show_obj;
	public GameObject _addexp_obj;
	public GameObject _addpetexp_show_obj;
	public GameObject _addpetexp_obj;
	public GameObject _itemdrop_obj;

	/// <summary>
	/// Instance is set in the constructor, so it points at whichever instance was constructed most
	/// recently.
	/// </summary>
	public BattleAwardControl()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void ShowBattleAward(List<Equipment> get_equipments, int adddiamond, float addgold, float addexp, float addpetexp, bool isTombStone, Transform source,
		HuFu hufu = null, ConsumeItem item = null, bool battle_or_chest = true)
	{
		// True means a battle reward and ends the battle; false means a chest, which only
		// refreshes and shows the map hero state.
		if (battle_or_chest)
		{
			BattleControl.Instance.OnBattleEnd();
		}
		else
		{
			MapControl.Instance.RefreshMapHeroState();
			MapControl.Instance.ShowMapHeroState(true);
		}
		// One coroutine handles all three drop kinds, and each kind is null-checked again inside
		// it.
		if (get_equipments != null || hufu != null || item != null)
		{
			StartCoroutine(AddEquipmentAsyc(get_equipments, hufu, item, source));
		}
		if (addgold > 0 || adddiamond > 0)
		{
			// Adding 0.5 before the int cast rounds gold to the nearest whole number, e.g. 12.6
			// becomes (int)13.1 = 13.
			StartCoroutine(AddGoldAsyc((int)(addgold + 0.5), adddiamond));
		}
		if (addexp > 0) {
			StartCoroutine(AddExpAsyc((int)addexp));
		}
		// The pet must exist here, and AddPetExpAsyc checks again because it can also be started
		// through AddPetExp.
		if (addpetexp > 0 && MapControl.Instance._pet_state.GetPet() != null) {
			StartCoroutine(AddPetExpAsyc((int)addpetexp));
		}
	}
	
	public void OnClickClose()
	{
		_award_dlg.SetActive(false);
		BattleControl.Instance.OnBattleEnd();
	}

	public IEnumerator AddEquipmentAsyc(List<Equipment> get_equipments, HuFu hufu, ConsumeItem item, Transform source)
	{
		// The half-second wait delays the map drops after the dialog logic above has run.
		yield return new WaitForSeconds(0.5f);
		if (get_equipments != null)
		{
			foreach (Equipment eq in get_equipments)
			{
				// Every equipment drops from the same source transform.
				MapControl.Instance.DropEquipmentToMap(eq, source);
			}
		}
		if (hufu != null)
		{
			MapControl.Instance.DropHuFuToMap(hufu, true, source);
		}
		if (item != null)
		{
			MapControl.Instance.DropItemToMap(item, true, source);
		}
	}

	public IEnumerator AddGoldAsyc(int gold, int diamond)
	{
		SoundManager.Instance.PlaySound("getgold");

		if (diamond > 0)
		{
			GameObject adddiamondshow = Utils.Instance.QuickInstantiate(_adddiamond_show_obj, _topui_all);
			iTween.MoveTo(adddiamondshow, iTween.Hash("y", adddiamondshow.transform.localPosition.y + 50, "islocal", true, "time", 1));
			UILabel count = adddiamondshow.GetComponentInChildren<UILabel>();
			if (count != null)
			{
				count.text = "+" + diamond;
			}
			Destroy(adddiamondshow, 1.0f);
			// Diamonds are credited at once, with no flying effect. A 0.3s pause then separates
			// them from the gold popup.
			DataControl.Instance.AddDiamond(diamond);

			yield return new WaitForSeconds(0.3f);
		}
		if (gold > 0)
		{
			GameObject addgoldshow = Utils.Instance.QuickInstantiate(_addgold_show_obj, _topui_all);
			iTween.MoveTo(addgoldshow, iTween.Hash("y", addgoldshow.transform.localPosition.y + 50, "islocal", true, "time", 1));
			UILabel goldcount = addgoldshow.GetComponentInChildren<UILabel>();
			if (goldcount != null)
			{
				goldcount.text = "+" + gold;
			}
			Destroy(addgoldshow, 1.0f);

			GameObject effect = Utils.Instance.QuickInstantiate(_addgold_obj, _topui_all);
			effect.layer = LayerMask.NameToLayer("TopParticle");
			// The gold effect flies to local (-290, 550) in one second. Gold is credited only
			// after that wait, and the effect is removed a second later.
			iTween.MoveTo(effect, iTween.Hash("x", -290f, "y", 550f, "islocal", true, "time", 1, "easetype", iTween.EaseType.easeInOutSine));
			yield return new WaitForSeconds(1.0f);

			DataControl.Instance.AddGold(gold);
			yield return new WaitForSeconds(1.0f);
			Destroy(effect);
		}
	}

	public IEnumerator AddExpAsyc(int exp)
	{
		yield return new WaitForSeconds(0.5f);
		if (exp > 0)
		{
			GameObject addexpshow = Utils.Instance.QuickInstantiate(_addexp_show_obj, _topui_all);
			iTween.MoveTo(addexpshow, iTween.Hash("y", addexpshow.transform.localPosition.y + 50, "islocal", true, "time", 1));
			// Only child labels whose name contains "Count" get the amount; other labels in the
			// popup keep their text.
			foreach (UILabel count in addexpshow.GetComponentsInChildren<UILabel>())
			{
				if (count != null && count.name.Contains("Count"))
				{
					count.text = "+" + exp;
				}
			}
			Destroy(addexpshow, 1.0f);
		}

		// The effect and the hero distribution below run whatever the value of exp; only the popup
		// depends on exp > 0.
		GameObject effect = Utils.Instance.QuickInstantiate(_addexp_obj, _topui_all);
		effect.layer = LayerMask.NameToLayer("TopParticle");
		iTween.MoveTo(effect, iTween.Hash("x", -260f, "y", 450f, "islocal", true, "time", 1, "easetype", iTween.EaseType.easeInOutSine));
		yield return new WaitForSeconds(1.0f);
		
		// Dead heroes get nothing. Heroes with a negative position get 20% of exp, and only while
		// the YangPiJuan HuFu is held. Each hero's share is then raised by its own Exp() percent,
		// e.g. exp 100 with a 10% bonus gives 22 if back (20 + 2) or 110 if front.
		foreach (HeroBase hero in BattleControl.Instance._heros) {
			if (hero.IsDead()) {
				continue;
			}
			if (hero._state._position < 0) {
				if (!MapControl.Instance.HasHufu(HuFu.HuFuType.YangPiJuan)) {
					continue;
				}

				float heroExp = exp * 0.2f;
				heroExp += heroExp * hero._charAttribute.Exp() / 100.0f;
				hero.AddExp((int)heroExp);
				if (hero._state._guard != null) {
					float guardExp = exp * 0.2f;
					// A guard scales the same base share by its own _exp attribute, not the
					// hero's.
					guardExp += guardExp * hero._state._guard._attribute._exp / 100.0f;
					hero._state._guard.AddExp((int)guardExp);
				}
				continue;
			}

			float _heroExp = exp;
			_heroExp += _heroExp * hero._charAttribute.Exp() / 100.0f;
			hero.AddExp((int)_heroExp);
			if (hero._state._guard != null) {
				float guardExp = exp;
				guardExp += guardExp * hero._state._guard._attribute._exp / 100.0f;
				hero._state._guard.AddExp((int)guardExp);
			}
		}
		// The map hero panel refreshes once, after all heroes have been credited.
		MapControl.Instance.RefreshMapHeroState();
		yield return new WaitForSeconds(1.0f);

		Destroy(effect);
	}

	/// <summary>
	/// Public entry for granting pet exp outside ShowBattleAward.
	/// </summary>
	public void AddPetExp(int exp) {
		StartCoroutine(AddPetExpAsyc(exp));
	}

	IEnumerator AddPetExpAsyc(int exp) {
		if (exp > 0 && MapControl.Instance._pet_state.GetPet() != null) {
			// The pet popup starts a second later than the hero exp popup, so the two appear
			// staggered.
			yield return new WaitForSeconds(1.0f);
			GameObject addexpshow = Utils.Instance.QuickInstantiate(_addpetexp_show_obj, _topui_all);
			iTween.MoveTo(addexpshow, iTween.Hash("y", addexpshow.transform.localPosition.y + 50, "islocal", true, "time", 1));
			foreach (UILabel count in addexpshow.GetComponentsInChildren<UILabel>()) {
				if (count != null && count.name.Contains("Count")) {
					count.text = "+" + exp;
				}
			}
			Destroy(addexpshow, 1.0f);
			
			GameObject effect = Utils.Instance.QuickInstantiate(_addpetexp_obj, _topui_all);
			effect.layer = LayerMask.NameToLayer("TopParticle");
			iTween.MoveTo(effect, iTween.Hash("x", 260f, "y", 380f, "islocal", true, "time", 1, "easetype", iTween.EaseType.easeInOutSine));
			yield return new WaitForSeconds(1.0f);
			// The pet is credited after its effect reaches local (260, 380), and the pet panel
			// refreshes last.
			MapControl.Instance._pet_state.GetPet().AddExp(exp);
			yield return new WaitForSeconds(1.0f);
			Destroy(effect);
			
			MapControl.Instance.RefreshPetState();
		}
		yield return null;
	}
}
