/*
 * Manages a three-page inventory grid of 6 columns by 8 rows per page, 144 slots in all. Items are
 * keyed by a Vector2 whose x is the row across all pages (0-23) and whose y is the column. AddItem
 * puts an item in a given slot or the first free one, parents its widget under _item_parent and
 * saves it through DataControl.SaveBag under the linear index row * 6 + column. Removal, selling
 * and sorting write null or save again under that same key, so the dictionary and the saved bag
 * stay in step. Switching pages slides _item_parent up 800 units per page instead of rebuilding
 * widgets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;

public class BagControl : MonoBehaviour
{
    /// <summary>
    /// Assigned in the constructor, so it refers to the most recently constructed BagControl.
    /// </summary>
    public static BagControl Instance = null;

    public BagControl()
    {
        Instance = this;
    }

    public GameObject _bag_page = null;
    public GameObject _slot_obj = null;
    public Transform _slot_parent = null;
    public Transform _item_parent = null;
    public GameObject _item_obj = null;
    public GameObject[] _bag_frames = null;
    public UILabel _bag_title = null;
    public GameObject _bat_sell_btns = null;

    /// <summary>
    /// Together with _bag_count, these fix the slot math used throughout: linear index = row *
    /// _slot_width_count + column, where the row counts across all pages.
    /// </summary>
    private int _slot_width_count = 6;
    private int _slot_height_count = 8;
    /// <summary>
    /// Holds occupied slots only, and empty slots have no entry. Key x is the global row (page * 8
    /// + row on the page), and y is the column.
    /// </summary>
    private Dictionary<Vector2, BagItemControl> _items = new Dictionary<Vector2, BagItemControl>();

    /// <summary>
    /// Capacity is 6 * 8 * 3 = 144 items, which both AddItem and IsFull test against.
    /// </summary>
    private int _bag_count = 3;

	// Use this for initialization
	void Start ()
	{
        // The slot frames must exist before OnClickBag0 positions the item layer. _cur_bag_index
        // starts at -1, so this call is not skipped by its early return.
        LoadSlot();

        OnClickBag0();
	}
	
	// Update is called once per frame
    void Update()
    { 
	}

    public void OnTouchBag()
    {
        TouchControl.Instance.ShowMapMoveBtns(false);
        _bag_page.SetActive(true);
        // A new item clears its flag on the first opening after it arrived and hides its marker on
        // a later opening.
        foreach (var v in _items)
        {
            v.Value.OnShowInBag();
        }
    }
    public void OnTouchBagClose()
    {
        TouchControl.Instance.ShowMapMoveBtns(true);
        _bag_page.SetActive(false);
    }

    /// <summary>
    /// Builds one page of 48 slot frames, which all three pages share because only the item layer
    /// moves. Spacing is 100 units: column 0, row 0 sits at (-250, 405), and column 5, row 7 sits
    /// at (250, -295).
    /// </summary>
    private void LoadSlot()
    {
        for (int i = 0; i < _slot_height_count; i++)
        {
            for (int j = 0; j < _slot_width_count; j++)
            {
                GameObject slot = GameObject.Instantiate(_slot_obj) as GameObject;
                slot.transform.parent = _slot_parent;
                slot.transform.localPosition = new Vector3(-250 + j * 100, 405 - i * 100, 0);
                slot.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Places one item and returns whether it was stored. pos -1 means the first free slot,
    /// scanning row by row across all three pages. Any other pos is a linear index; for example, 13
    /// becomes row 2, column 1. When load_or_change is true, the placement is not written to
    /// DataControl.
    /// </summary>
    public bool AddItem(ItemBase itemBase, int pos, bool load_or_change)
    {
        // When the bag is full, it shows a tip and creates nothing.
        if (_items.Count == _slot_width_count * _slot_height_count * _bag_count)
        {
            Utils.Instance.ShowTip(Localization.Get("tip_max_bag"), 0.0f);
            return false;
        }

        // The widget is built and set up before the slot is known, so the duplicate check below
        // has to destroy it on failure.
        GameObject itemObj = GameObject.Instantiate(_item_obj) as GameObject;
        BagItemControl bagItemControl = itemObj.GetComponent<BagItemControl>();
        bagItemControl.Setup(itemBase, EquipmentItemControl.EquipmentItemShowType.Sell);
        Vector2 slot = new Vector2();
        if (pos == -1)
        {
            for (int row = 0; row < _slot_height_count * _bag_count; row++)
            {
                for (int column = 0; column < _slot_width_count; column++)
                {
                    if (_items.ContainsKey(new Vector2(row, column)) == false)
                    {
                        slot = new Vector2(row, column);
                        pos = row * _slot_width_count + column;
                        break;
                    }
                }
                // pos doubles as a found flag: it stays -1 until a free slot turns up, and the
                // inner break only leaves the column loop.
                if(pos != -1){   
                    break;
                }
            }
        }
        else
        {
            // Integer division and remainder split the index. For example, pos 50 gives row 8,
            // column 2, which is the first row of page two.
            slot = new Vector2(pos / _slot_width_count, pos % _slot_width_count);
        }

        itemObj.transform.parent = _item_parent;
        // Uses the same layout as LoadSlot, but y comes from the global row. Rows 8-23 therefore
        // sit below the slot area until OnClickBag1 or OnClickBag2 shifts _item_parent up.
        itemObj.transform.localPosition = new Vector3(-250 + slot.y * 100, 405 - slot.x * 100, 0);
        itemObj.transform.localScale = Vector3.one;
        // An explicit pos can name a taken slot; the new widget is then destroyed and the existing
        // item is kept.
        if (_items.ContainsKey(slot))
        {
            Utils.Instance.ShowTip(Localization.Get("tip_equip_repeat"), 0.0f);
            Destroy(itemObj);
            return false;
        }
        _items.Add(slot, bagItemControl);
        if(load_or_change == false){
            // The key is the linear index as text; for example, row 2, column 1 gives "13". f0
            // prints the float product without decimals.
            DataControl.Instance.SaveBag((slot.x * _slot_width_count + slot.y).ToString("f0"), itemBase);
        }
        return true;
    }

    /// <summary>
    /// 根据英雄的索引值获取背包内可装备的装备
    /// </summary>
    public List<Equipment> GetGuardEquipmentBySlotIndex(int index, ref string desc)
    {
        // desc is only assigned inside the loop, so the caller's value comes back unchanged when
        // the bag holds no Equipment. Index 0 accepts any item sharing a bit with Guard_Weapon,
        // and index 1 only items whose type is exactly Guard_Misc. Any other index returns an
        // empty list.
        List<Equipment> list = new List<Equipment>();
        foreach (var v in _items)
        {
            Equipment equip = v.Value.GetItem() as Equipment;
            if (equip == null) continue;
            switch (index)
            {
                case 0: //武器
                    desc = Localization.Get("ui_equipment_req_guard");
                    if ((equip._type & Equipment.EquipmentType.Guard_Weapon) != 0)
                    {
                        list.Add(equip);
                    }
                    break;
                case 1: //盾牌
                    desc = Localization.Get("equip_type_shield");
                    if (equip._type == Equipment.EquipmentType.Guard_Misc)
                    {
                        list.Add(equip);
                    }
                    break;
            }
        }
        // Sorts by _gs in descending order; for example, 80 comes before 55.
        list.Sort( delegate(Equipment c1, Equipment c2){ return c1._gs > c2._gs ? -1 : 1; });
        return list;
    }

    /// <summary>
    /// 根据英雄的索引值获取背包内可装备的装备
    /// </summary>
    public List<Equipment> GetEquipmentBySlotIndex(int index, int charIndex, ref string desc)
    {
    	// index picks the hero equipment slot from 0 to 7, with 4 and 5 both taking rings; other
    	// values give an empty list. Armour slots compare the type exactly, while the weapon slot
    	// uses bit-flag tests. As in the guard version, desc is only written when the bag holds
    	// equipment.
    	List<Equipment> list = new List<Equipment>();
        foreach (var v in _items)
        {
            Equipment equip = v.Value.GetItem() as Equipment;
            if (equip == null) continue;

            switch (index)
            {
                case 0: //头盔
                    desc = Localization.Get("equip_type_head");
                    if (equip._type == Equipment.EquipmentType.Head)
                    {
                        list.Add(equip);
                    }
                    break;
                case 1: //手饰
                    desc = Localization.Get("equip_type_neck");
                    if (equip._type == Equipment.EquipmentType.Neck)
                    {
                        list.Add(equip);
                    }
                    break;
                case 2: //身甲
                    desc = Localization.Get("equip_type_chest");
                    if (equip._type == Equipment.EquipmentType.Body)
                    {
                        list.Add(equip);
                    }
                    break;
                case 3: //靴子
                    desc = Localization.Get("equip_type_feet");
                    if (equip._type == Equipment.EquipmentType.Foot)
                    {
                        list.Add(equip);
                    }
                    break;
                case 4: //戒指
                case 5: //戒指
                    desc = Localization.Get("equip_type_ring");
                    if (equip._type == Equipment.EquipmentType.Ring)
                    {
                        list.Add(equip);
                    }
                    break;
                case 6: //武器
                    {
                        // The requirement text comes from GetWeaponRequire, so it is empty for a
                        // charIndex outside 0-13.
                        desc = GetWeaponRequire(charIndex);
                        // An item must first share a bit with Weapon. charIndex then narrows it to
                        // the weapon kinds that hero may hold, and any charIndex not listed below
                        // accepts every weapon.
                        if ((equip._type & Equipment.EquipmentType.Weapon) != 0)
                        {
                            switch (charIndex)
                            {
                                case 1:
                                case 2:
                                case 6:
                                case 7:
                                case 10:
                                    if ((equip._type & Equipment.EquipmentType.Weapon_Staff) != 0)
                                    {
                                        list.Add(equip);
                                    }
                                    break;
                                case 3:
                                     if ((equip._type & Equipment.EquipmentType.Weapon_Pike) != 0)
                                     {
                                         list.Add(equip);
                                     }
                                     if ((equip._type & Equipment.EquipmentType.Weapon_Sword) != 0)
                                     {
                                         list.Add(equip);
                                     }
                                    break;
                                case 0:
                                case 5:
                                     if ((equip._type & Equipment.EquipmentType.Weapon_Sword) != 0)
                                    {
                                        list.Add(equip);
                                    }
                                    break;
                                case 4:
                                case 11:
                                    // A mask of two flags accepts an item with either one; for
                                    // example, a bow qualifies for heroes 4 and 11.
                                    if ((equip._type & (Equipment.EquipmentType.Weapon_Gun | Equipment.EquipmentType.Weapon_Bow)) != 0)
                                    {
                                        list.Add(equip);
                                    }
                                    break;
                                case 8:
                                case 12:
                                    if ((equip._type & (Equipment.EquipmentType.Weapon_Staff | Equipment.EquipmentType.Weapon_Sword)) != 0)
                                    {
                                        list.Add(equip);
                                    }
                                    break;
                                case 9:
                                    if ((equip._type & (Equipment.EquipmentType.Weapon_Sword | Equipment.EquipmentType.Weapon_Pike)) != 0)
                                    {
                                        list.Add(equip);
                                    }
                                    break;
                                case 13:
                                    if ((equip._type & (Equipment.EquipmentType.Weapon_Staff | Equipment.EquipmentType.Weapon_Pike)) != 0)
                                    {
                                        list.Add(equip);
                                    }
                                    break;
                                default:
                                    list.Add(equip);
                                    break;
                            }
                        }
                    }
                    break;
                case 7: //副手
                    desc = Localization.Get("equip_type_shield");
                    // Hero 9 uses swords or pikes in the off hand instead of shields.
                    if (charIndex == 9)
                    {
                        if ((equip._type & (Equipment.EquipmentType.Weapon_Sword | Equipment.EquipmentType.Weapon_Pike)) != 0)
                        {
                            list.Add(equip);
                        }
                    }
                    else if (equip._type == Equipment.EquipmentType.Shield)
                    {
                        list.Add(equip);
                    }
                    break;
            }
        }
        // Sorts by highest gear score first, the same order as the guard list.
        list.Sort( delegate(Equipment c1, Equipment c2){ return c1._gs > c2._gs ? -1 : 1; });
        return list;
    }

    /// <summary>
    /// Maps hero index 0-13 to its localized weapon-requirement text; any other index yields
    /// string.Empty.
    /// </summary>
    public string GetWeaponRequire(int charIndex)
    {
        string desc = string.Empty;
        switch (charIndex)
        {
            case 0: desc = Localization.Get("ui_equipment_req_hero0"); break;
            case 1: desc = Localization.Get("ui_equipment_req_hero1"); break;
            case 2: desc = Localization.Get("ui_equipment_req_hero2"); break;
            case 3: desc = Localization.Get("ui_equipment_req_hero3"); break;
            case 4: desc = Localization.Get("ui_equipment_req_hero4"); break;
            case 5: desc = Localization.Get("ui_equipment_req_hero5"); break;
            case 6: desc = Localization.Get("ui_equipment_req_hero6"); break;
            case 7: desc = Localization.Get("ui_equipment_req_hero7"); break;
            case 8: desc = Localization.Get("ui_equipment_req_hero8"); break;
            case 9: desc = Localization.Get("ui_equipment_req_hero9"); break;
            case 10: desc = Localization.Get("ui_equipment_req_hero10"); break;
            case 11: desc = Localization.Get("ui_equipment_req_hero11"); break;
            case 12: desc = Localization.Get("ui_equipment_req_hero12"); break;
            case 13: desc = Localization.Get("ui_equipment_req_hero13"); break;
        }
        return desc;
    }

    /// <summary>
    /// Finds the widget holding this exact ConsumeItem object by reference. A count of zero or less
    /// removes the item from the bag and its save entry. Otherwise the label is refreshed and the
    /// new count is saved under the same key.
    /// </summary>
    public void RefreshCosumeItemCount(ConsumeItem consumeItem)
    {
        foreach (var v in _items)
        {
            if (consumeItem == v.Value.GetItem() as ConsumeItem)
            {
                if (consumeItem._count <= 0)
                {
                    RemoveItem(consumeItem);
                }
                else{
                    v.Value.RefreshItemCount();
                    DataControl.Instance.SaveBag((v.Key.x * _slot_width_count + v.Key.y).ToString("f0"), consumeItem);
                }
                // Leaving here also matters after RemoveItem, because changing _items during the
                // foreach would make the next iteration throw.
                break;
            }
        }
    }

    /// <summary>
    /// Clears the save entry, destroys the widget and drops the slot for the first entry holding
    /// this object by reference. An item that is not in the bag changes nothing.
    /// </summary>
    public void RemoveItem(ItemBase itemBase)
    {
        foreach (var v in _items)
        {
            if (v.Value.GetItem() == itemBase)
            {
                DataControl.Instance.SaveBag((v.Key.x * _slot_width_count + v.Key.y).ToString("f0"), null);
                Destroy(v.Value.gameObject);
                _items.Remove(v.Key);
                // Removing during the foreach only works because the loop ends right here.
                break;
            }
        }
    }

    /// <summary>
    /// Returns the live dictionary itself, so callers that add or remove entries change the bag's
    /// state directly.
    /// </summary>
    public Dictionary<Vector2, BagItemControl> GetItems()
    {
        return _items;
    }

    /// <summary>
    /// Tests with &gt;= against the same 144-item capacity that AddItem uses.
    /// </summary>
    public bool IsFull()
    {
        if (_items.Count >= _slot_width_count * _slot_height_count * _bag_count)
        {
            return true;
        }
        return false;
    }

    public void OnOpenBatSell()
    {
        _bat_sell_btns.SetActive(true);
    }

    public void OnCloseBatSell()
    {
        _bat_sell_btns.SetActive(false);
    }

    public void OnClickSellAllStar1()
    {
        OnClickSellAll(1);
    }
    public void OnClickSellAllStar2()
    {
        OnClickSellAll(2);
    }

    public void OnClickSellAllStar3()
    {
        OnClickSellAll(3);
    }

    public void OnClickSellAllStar4()
    {
        OnClickSellAll(4);
    }

    public void OnClickSellAllStar5()
    {
        OnClickSellAll(5);
    }

    /// <summary>
    /// Sells every unlocked Equipment whose _star equals star, or every item when _test_all_skill
    /// is set. Each sale pays a quarter of _price, raised by the TaiJia pet-skill value as a
    /// percentage. For example, price 400 gives 100, and a value of 20 adds 20 for 120 gold; the
    /// int cast drops any fraction. Keys are collected and removed after the loop because _items
    /// cannot change during the foreach.
    /// </summary>
    public void OnClickSellAll(int star)
    {
        List<Vector2> deleted = new List<Vector2>();
        foreach (var v in _items)
        {
            if (v.Value.GetItem() != null)
            {
                ItemBase itemBase = v.Value.GetItem();
                if( DataControl.Instance._test_all_skill ||((itemBase as Equipment != null && (itemBase as Equipment)._star == star) && (itemBase._locked == false)))
                {
                    float price = v.Value.GetItem()._price * 0.25f;
                    if(MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.TaiJia) > 0){
                        price += price * MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.TaiJia) / 100;
                    }
                    DataControl.Instance.AddGold((int)price);
                    DataControl.Instance.SaveBag((v.Key.x * _slot_width_count + v.Key.y).ToString("f0"), null);
                    Destroy(v.Value.gameObject);
                    deleted.Add(v.Key);
                }
            }
        }
        foreach (var d in deleted)
        {
            _items.Remove(d);
        }
        // The batch-sell buttons close whether or not anything was sold.
        OnCloseBatSell();
    }

    /// <summary>
    /// Rebuilds the bag in value order. Widgets are destroyed, and both the dictionary and the
    /// saved bag are cleared. Each item then goes back through AddItem with pos -1 and
    /// load_or_change false, so it takes the lowest free slot and is saved again. Items end up
    /// packed from row 0, column 0 with no gaps.
    /// </summary>
    public void OnClickSortBag()
    {
        List<ItemBase> list = new List<ItemBase>();
        foreach (var v in _items)
        {
            list.Add(v.Value.GetItem());
            Destroy(v.Value.gameObject);
        }

        // Sorts by GetItemValue in descending order.
        list.Sort(sortItemByStar);
        _items.Clear();
        DataControl.Instance.ClearBag();

        foreach (var v in list)
        {
            AddItem(v, -1, false);
        }
    }

    private int sortItemByStar(ItemBase c1, ItemBase c2)
    {
        return GetItemValue(c1) > GetItemValue(c2) ? -1 : 1;
    }

    /// <summary>
    /// Builds a ranking key. Consumables get 1,000,000 plus their type, which orders them among
    /// themselves by type. Equipment gets 100,000 per star plus 1,000 per level plus its type; for
    /// example, 3 stars at level 12 is 312,000 plus the type. Any other item scores 0 and sorts
    /// last.
    /// </summary>
    private int GetItemValue(ItemBase i)
    {
        int val = 0;
        if (i is ConsumeItem)
        {
            val += 1000000;
            val += (int)(i as ConsumeItem)._type;
        }
        else if (i is Equipment)
        {
            val += 100000 * (int)(i as Equipment)._star;
            val += 1000 * (int)(i as Equipment)._level;
            val += (int)(i as Equipment)._type;
        }
        return val;
    }

    /// <summary>
    /// Tracks the page currently shown (0-2); each OnClickBag method returns early when its page is
    /// already current.
    /// </summary>
    private int _cur_bag_index = -1;
    public void OnClickBag0()
    {
        if (_cur_bag_index == 0)
            return;
        _cur_bag_index = 0;
        // Page one shows rows 0-7 with no offset.
        _item_parent.transform.localPosition = new Vector3(0,0,0);
        _bag_frames [0].SetActive (true);
        _bag_frames [1].SetActive (false);
        _bag_frames [2].SetActive (false);
        _bag_title.text = Localization.Get("ui_bag_one");
    }
    public void OnClickBag1()
    {
        if (_cur_bag_index == 1)
            return;
        _cur_bag_index = 1;
        // Page n raises the item layer by n * 8 rows of 100 units. Here row 8's y of -395 plus 800
        // lands at 405, the same place as row 0.
        _item_parent.transform.localPosition = new Vector3(0,8 * 100,0);
        _bag_frames [0].SetActive (false);
        _bag_frames [1].SetActive (true);
        _bag_frames [2].SetActive (false);
        _bag_title.text = Localization.Get("ui_bag_two");
    }
    public void OnClickBag2()
    {
        if (_cur_bag_index == 2)
            return;
        _cur_bag_index = 2;
        _item_parent.transform.localPosition = new Vector3(0,16 * 100,0);
        _bag_frames [0].SetActive (false);
        _bag_frames [1].SetActive (false);
        _bag_frames [2].SetActive (true);
        _bag_title.text = Localization.Get("ui_bag_three");
    }
    /// <summary>
    /// Reverses the slot mapping in AddItem: it returns the linear index of the widget holding this
    /// equipment object, or -1 if the object is not in the bag.
    /// </summary>
    public int GetEquipmentPos(Equipment equip)
    {
        foreach(var v in _items){
            if(v.Value.GetItem() == equip){
                return (int)(v.Key.x * _slot_width_count + v.Key.y);
            }
        }
        return -1;
    }
    /// <summary>
    /// Takes a linear index such as one from GetEquipmentPos and updates that widget's level label;
    /// an empty slot is ignored.
    /// </summary>
    public void RefreshEquipment(int pos)
    {
        Vector2 slot = new Vector2(pos / _slot_width_count, pos % _slot_width_count);
        if(_items.ContainsKey(slot)){
            _items[slot].RefreshItem();
        }
    }
}
