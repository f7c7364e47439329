using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows one piece of equipment and offers the action its mode allows: select it for a hero or
/// guardian, take it off, buy it in the shop, sell it from the bag, lock it, or level up a six-star
/// item. Used by the detail dialog and by each row of the selection lists.
/// </summary>
public class EquipmentItemControl : MonoBehaviour {

	public enum EquipmentItemShowType
	{
		None,
		Select,
		Change,
		Buy,
		Sell,
	}

	/// <summary>
	/// Where the item is kept: in the bag, worn by a hero, or worn by a guardian spirit.
	/// </summary>
	public enum EquipmentItemType
	{
		Bag,
		Hero,
		Guard,
	}

	public UITexture _draw;
	public UITexture _bg;
	public UILabel _name;
	public UILabel _lv;
	public UILabel _attrs;
	public UILabel _buy_price;
	public UILabel _sell_price;
	public UILabel _levelup_price;

	public GameObject _btn_select;
	public GameObject _btn_change;
	public GameObject _btn_buy;
	public GameObject _btn_sell;
	public GameObject _btn_levelup;
	public GameObject _btn_close;

	public UITexture _lock_state;
	public Texture2D _tex2d_lock;
	public Texture2D _tex2d_unlock;

	private Equipment _equipment;
	private EquipmentItemShowType _show_type;
	private EquipmentItemType _type;
	private int _hero_index = -1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Setup(Equipment equipment, EquipmentItemShowType showtype, EquipmentItemType type, int hero_index = -1)
	{
		_equipment = equipment;
		_show_type = showtype;
		_type = type;
		_hero_index = hero_index;

		_draw.mainTexture = Resources.Load<Texture2D>("Equipments/" + _equipment._iconName);
		_bg.color = Equipment.GetColorByStar((int)_equipment._star);
		_name.text = _equipment._descname;
		_name.color = Equipment.GetColorByStar((int)_equipment._star);
		_lv.text = "lv" + _equipment._level;
		List<string> lines = new List<string>();
		foreach (EquipmentAtt att in _equipment._equipmentAttList)
		{
			lines.Add(att._attDesc + " " + att._attExt);
		}
		_attrs.text = string.Join("\n", lines.ToArray());
		_buy_price.text = _equipment._price.ToString();

		// Every button is hidden first so only those of this mode show.
		_btn_select.SetActive(false);
		_btn_change.SetActive(false);
		_btn_buy.SetActive(false);
		_btn_sell.SetActive(false);
		_btn_levelup.SetActive(false);
		_btn_close.SetActive(false);
		_lock_state.gameObject.SetActive(false);
		switch (_show_type)
		{
		case EquipmentItemShowType.None:
			_btn_close.SetActive(true);
			break;
		case EquipmentItemShowType.Select:
			_btn_select.SetActive(true);
			break;
		case EquipmentItemShowType.Change:
			_btn_change.SetActive(true);
			_btn_close.SetActive(true);
			break;
		case EquipmentItemShowType.Buy:
			_btn_buy.SetActive(true);
			_btn_close.SetActive(true);
			break;
		case EquipmentItemShowType.Sell:
			_sell_price.text = GetSellPrice().ToString();
			_btn_sell.SetActive(true);
			_btn_close.SetActive(true);
			break;
		}

		// Only items the player owns can be locked or levelled up. Red six-star items level up
		// from the second cycle on, as the cycle tip announces.
		if (_show_type == EquipmentItemShowType.Sell || _show_type == EquipmentItemShowType.Change)
		{
			_lock_state.gameObject.SetActive(true);
			RefreshLockState();
			if ((int)_equipment._star >= 6 && DataControl.Instance.GetZhoumu() >= 1)
			{
				_levelup_price.text = EquipmentGenerator.GetInstance().LevelUpPrice(_equipment).ToString("f0");
				_btn_levelup.SetActive(true);
			}
		}
	}

	/// <summary>
	/// A quarter of the price, raised by the TaiJia pet skill's percentage, cut to a whole number,
	/// as the bag's bulk sale pays.
	/// </summary>
	private int GetSellPrice()
	{
		float price = _equipment._price * 0.25f;
		if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.TaiJia) > 0)
		{
			price += price * MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.TaiJia) / 100;
		}
		return (int)price;
	}

	private void RefreshLockState()
	{
		if (_equipment._locked)
		{
			_lock_state.mainTexture = _tex2d_lock;
		}
		else
		{
			_lock_state.mainTexture = _tex2d_unlock;
		}
	}

	/// <summary>
	/// Writes the item again where it is kept; a worn item is set again so the wearer's attributes
	/// follow it.
	/// </summary>
	private void SaveEquipment()
	{
		if (_type == EquipmentItemType.Bag)
		{
			int pos = BagControl.Instance.GetEquipmentPos(_equipment);
			if (pos >= 0)
			{
				DataControl.Instance.SaveBag(pos.ToString(), _equipment);
				BagControl.Instance.RefreshEquipment(pos);
			}
		}
		else if (_type == EquipmentItemType.Hero)
		{
			CharBase hero = DataControl.Instance._heros[_hero_index];
			hero.SetEquipment(hero.GetEquipmentPos(_equipment), _equipment);
		}
		else if (_type == EquipmentItemType.Guard)
		{
			foreach (GuardianSpirit guard in GuardianSpiritManager.Instance._guards)
			{
				int pos = -1;
				foreach (KeyValuePair<int, Equipment> pair in guard._equipments)
				{
					if (pair.Value == _equipment)
					{
						pos = pair.Key;
						break;
					}
				}
				if (pos >= 0)
				{
					guard.SetEquipment(pos, _equipment);
					break;
				}
			}
		}
	}

	public void OnClickSelect()
	{
		// The owners hide their selection list themselves.
		if (_type == EquipmentItemType.Hero)
		{
			TeamInfoControl.Instance.OnEquipmentSelected(_equipment);
		}
		else if (_type == EquipmentItemType.Guard)
		{
			SingleGuardControl.Instance.OnEquipmentSelected(_equipment);
		}
	}

	/// <summary>
	/// Takes the worn item off; the owner drops it onto the map at the player.
	/// </summary>
	public void OnClickChange()
	{
		OnClickClose();
		if (_type == EquipmentItemType.Hero)
		{
			TeamInfoControl.Instance.OnEquipmentDrop();
		}
		else if (_type == EquipmentItemType.Guard)
		{
			SingleGuardControl.Instance.OnEquipmentDrop();
		}
	}

	public void OnClickBuy()
	{
		ShopControl.Instance.BuyEquipment(_equipment);
		OnClickClose();
	}

	public void OnClickSell()
	{
		if (_equipment._locked)
		{
			Utils.Instance.ShowTip(Localization.Get("tip_item_locked"), 0f);
			return;
		}
		DataControl.Instance.AddGold(GetSellPrice());
		BagControl.Instance.RemoveItem(_equipment);
		OnClickClose();
	}

	public void OnClickLocked()
	{
		_equipment._locked = !_equipment._locked;
		RefreshLockState();
		SaveEquipment();
	}

	public void OnClickLevelUp()
	{
		if (DataControl.Instance.AddGold(-(int)EquipmentGenerator.GetInstance().LevelUpPrice(_equipment)))
		{
			EquipmentGenerator.GetInstance().FixedEquipmentLevelUp(_equipment);
			SaveEquipment();
			SoundManager.Instance.PlaySound("interface_coin_change");
			if (_type == EquipmentItemType.Hero)
			{
				TeamInfoControl.Instance.RefreshCurHero();
			}
			Setup(_equipment, _show_type, _type, _hero_index);
		}
	}

	public void OnClickClose()
	{
		SingleItemShowControl.Instance._single_item_show_dlg.SetActive(false);
	}
}
