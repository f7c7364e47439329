/*
 * Runs the single-guardian dialog, which shows one GuardianSpirit from GuardianSpiritManager at a
 * time. _guard_index is that guard's position in the manager's list, and each handler reads the
 * guard through it. The public Show stores a mode, Manage or Select. The private Show, reused by
 * paging, equip changes and drops, rebuilds labels, stars, skills, attributes, buttons and
 * equipment slots from the guard. Further handlers feed mohun for experience, toggle the lock,
 * release the guard and swap slot equipment with BagControl. Feeding and lock changes are saved
 * through DataControl under the guard's _index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SingleGuardControl : MonoBehaviour
{
    public static SingleGuardControl Instance;

    public GameObject _single_guard_show_dlg;

    // 精灵信息
    public UITexture _draw;
    public UILabel _name;
    public UILabel _detailDesc;
    public UILabel _lv;

    public GameObject _pre_btn;
    public GameObject _next_btn;

    /// <summary>
    /// Position in GuardianSpiritManager._guards, not the guard's _index. It stays -1 until the
    /// first Show, and handlers that index the list assume Show has already run.
    /// </summary>
    private int _guard_index = -1;

    /// <summary>
    /// Set only by the public Show. Paging and equipment changes call the private Show, so they
    /// keep the current mode.
    /// </summary>
    private GuardShowType _showType;
    /// <summary>
    /// Manage offers release and equip buttons. Select offers choose or drop. None leaves the
    /// buttons as they were.
    /// </summary>
    public enum GuardShowType
    {
        None = 0,
        Manage,
        Select,
    }

    // 精灵技能
    public GuardSkillControl[] _skills;

    // 星星
    public GameObject[] _star_shows;

    // 经验条
    public UITexture _exp_bar;

    public UILabel _mohun_count;
    public UILabel _index_info;

    /// <summary>
    /// Prefab that is instantiated once per successful feed and destroyed two seconds later.
    /// </summary>
    public GameObject _eat_bread_effect;

    public GameObject _feed_btn;

    public UITexture _bg;
    public GameObject _choose_btn_go;
    public GameObject _drop_btn_go;
    public GameObject _release_btn_go;
    public GameObject _equip_btn_go;

    public UIButton _equip_btn;
    public UILabel _equip_lb;
    public UILabel _equiped_to_manage_lb;
    public UILabel _equiped_to_select_lb;

    // 详细属性
    public GameObject _attr_detail_obj;
    public GameObject _attr_detail_obj_en;
    public UIGrid _attr_detail_parent;

    //装备----------------

    // 装备格子
    public List<GameObject> _equipment_slots;
    // 格子中的装备
    private Dictionary<int, GameObject> _equipments = new Dictionary<int, GameObject>();

    // 装备框
    public GameObject _equipment_show_obj;

    // 选择装备框
    public GameObject _equipment_select_dlg;
    // 可以选择的格子
    public GameObject _equipment_select_obj;
    // 可以选择的装备容器
    public UIGrid _equipment_select_parent;

    // 选择装备栏的显示信息
    public UILabel _sel_equip_title;

    // 当前装备框
    private int _cur_equipment_index = -1;

    //----------------

    // 锁定状态
    public UITexture _lock_state;
    public Texture2D _tex2d_lock;
    public Texture2D _tex2d_unlock;

    public SingleGuardControl()
    {
        // The last constructed instance becomes the global Instance.
        Instance = this;
    }

    //---------------------------------------------
    // 初始化
    private void Start()
    {
    }

    // 每一帧
    private void Update()
    {
    }

    // 显示精灵管理 - 图鉴、精灵蛋、魔魂制造孵化
    public void ShowDlg()
    {
        // Opens in Manage mode on the first guard in the list.
        Show(GuardShowType.Manage, 0);
    }

    private void Show(int index)
    {
        _guard_index = index;

        // Shows a 1-based position, for example index 2 of 7 guards shows 3/7.
        _index_info.text = (_guard_index + 1) + "/" + GuardianSpiritManager.Instance._guards.Count;

        _pre_btn.SetActive(true);
        _next_btn.SetActive(true);
        // With a single guard both checks match, so both paging buttons are hidden.
        if (_guard_index == GuardianSpiritManager.Instance._guards.Count - 1)
        {
            _next_btn.SetActive(false);
        }
        if (_guard_index == 0)
        {
            _pre_btn.SetActive(false);
        }

        TouchControl.Instance.ShowMapMoveBtns(false);
        _single_guard_show_dlg.SetActive(true);

        GuardianSpirit guard = GuardianSpiritManager.Instance._guards[_guard_index];
        // Setup reads _showType for the buttons, so the public Show must have set it before any
        // paging.
        Setup(guard, _showType);

        // 魔魂
        _mohun_count.text = "x" + DataControl.Instance.GetMohunCount();

        // 装备
        foreach (KeyValuePair<int, GameObject> pair in _equipments)
        {
            // Old slot objects are destroyed and the map cleared before the rebuild; otherwise
            // SetEquipment's Dictionary.Add would throw on a slot key that is already present.
            Destroy(pair.Value);
        }
        _equipments.Clear();
        for (int i = 0; i < _equipment_slots.Count; ++i)
        {
            if (guard._equipments.ContainsKey(i))
            {
                SetEquipment(i, guard._equipments[i]);
            }
            else
            {
                // An empty slot shows its Add child only when the bag holds at least one item that
                // fits that slot index.
                Transform addBtn = _equipment_slots[i].transform.FindChild("Add");
                if (addBtn != null)
                {
                    string desc = string.Empty;
                    List<Equipment> eqs = BagControl.Instance.GetGuardEquipmentBySlotIndex(i, ref desc);
                    if (eqs.Count <= 0)
                        addBtn.gameObject.SetActive(false);
                    else
                        addBtn.gameObject.SetActive(true);
                }
            }
        }
    }
    public void Show(GuardShowType showType, int index)
    {
        // With no guards it shows a tip and returns, leaving the dialog closed and the previous
        // mode unchanged.
        if (GuardianSpiritManager.Instance._guards.Count <= 0)
        {
            Utils.Instance.ShowTip(Localization.Get("tip_no_guard"), 0f);
            return;
        }

        _showType = showType;
        Show(index);
    }

    /// <summary>
    /// Maps a guard's persistent _index to its list position. An unknown id returns 0, so the
    /// caller shows the first guard rather than failing.
    /// </summary>
    public int FindIndex(int guardIndex)
    {
        for (int i = 0; i < GuardianSpiritManager.Instance._guards.Count; ++i)
        {
            GuardianSpirit guard = GuardianSpiritManager.Instance._guards[i];
            if (guard._index == guardIndex)
            {
                return i;
            }
        }

        return 0;
    }

    private void Setup(GuardianSpirit guard, GuardShowType showType)
    {
        _name.text = guard._descname;
        _draw.mainTexture = Resources.Load<Texture2D>("GuardianSpirit/" + guard._iconName);
        _lv.text = Localization.Get("ui_level") + guard._level;

        // Float division gives the fill ratio, and the bar is both scaled and UV-cropped to it: 30
        // of 120 exp scales and crops to 0.25.
        float percent = (float)guard._exp / guard.LevelUpExp();
        _exp_bar.transform.localScale = new Vector3(percent, 1f, 1f);
        _exp_bar.uvRect = new Rect(0f, 0f, percent, 1f);

        RefreshSkill(guard);

        // star
        if ((int)guard._star == 1)
        {
            // One star sits centered. Two stars go at x ±9 and three at −18, 0 and 18, all 18
            // apart. The fourth star object is hidden in every handled case.
            _star_shows[0].transform.localPosition = Vector3.zero;
            _star_shows[0].SetActive(true);
            _star_shows[1].SetActive(false);
            _star_shows[2].SetActive(false);
            _star_shows[3].SetActive(false);
        }
        else if ((int)guard._star == 2)
        {
            _star_shows[0].transform.localPosition = new Vector3(-9f, 0f, 0f);
            _star_shows[0].SetActive(true);
            _star_shows[1].transform.localPosition = new Vector3(9f, 0f, 0f);
            _star_shows[1].SetActive(true);
            _star_shows[2].SetActive(false);
            _star_shows[3].SetActive(false);
        }
        else if ((int)guard._star == 3)
        {
            _star_shows[0].transform.localPosition = new Vector3(-18f, 0f, 0f);
            _star_shows[0].SetActive(true);
            _star_shows[1].transform.localPosition = new Vector3(0f, 0f, 0f);
            _star_shows[1].SetActive(true);
            _star_shows[2].transform.localPosition = new Vector3(18f, 0f, 0f);
            _star_shows[2].SetActive(true);
            _star_shows[3].SetActive(false);
        }
        else
        {
            // A star value outside 1–3 shows an error tip and leaves the star objects as they
            // were.
            Utils.Instance.ShowTip(Localization.Get("tip_pet_error"), 0f);
        }

        // attr
        OnOpenAttrDetail();

        // btns
        switch (showType)
        {
            // The attribute list is built from _guard_index rather than the guard parameter; both
            // match because Show sets the index before calling Setup.
            case GuardShowType.Manage:
                _choose_btn_go.SetActive(false);
                _drop_btn_go.SetActive(false);
                _release_btn_go.SetActive(true);
                _equip_btn_go.SetActive(true);

                // _hero_index is -1 when the guard is unassigned; otherwise it indexes
                // DataControl._heros. An assigned guard gets a disabled, greyed equip button and
                // its hero's name.
                if (guard._hero_index != -1)
                {
                    _equip_lb.text = Localization.Get("ui_guard_equiped");
                    _equiped_to_manage_lb.text = Localization.Get("ui_guard_equiped_to") + "[ffcc66]" + DataControl.Instance._heros[guard._hero_index].GetName();
                    _equip_lb.color = Color.gray;
                    _equip_btn.isEnabled = false;
                }
                else
                {
                    _equip_lb.text = Localization.Get("ui_guard_equip");
                    _equiped_to_manage_lb.text = string.Empty;
                    _equip_lb.color = Color.white;
                    _equip_btn.isEnabled = true;
                }
                break;
            case GuardShowType.Select:
                if (guard._hero_index != -1)
                {
                    _equiped_to_select_lb.text = Localization.Get("ui_guard_equiped_to") + "[ffcc66]" + DataControl.Instance._heros[guard._hero_index].GetName();
                }
                else
                {
                    _equiped_to_select_lb.text = string.Empty;
                }

                // Select mode offers choose only for an unassigned guard and drop only for an
                // assigned one.
                _choose_btn_go.SetActive(guard._hero_index == -1);
                _drop_btn_go.SetActive(guard._hero_index != -1);
                _release_btn_go.SetActive(false);
                _equip_btn_go.SetActive(false);
                break;
        }

        // 锁定状态
        RefreshLockState();
    }

    private void RefreshSkill(GuardianSpirit guard)
    {
        // Skills beyond the number of UI slots are not shown; slots beyond the guard's skills are hidden.
        for (int i = 0; i < _skills.Length; ++i)
        {
            // Also rerun after a feed causes a level-up, so the slots follow the guard's current
            // skill list.
            _skills[i].gameObject.SetActive(i < guard._skills.Count);
            if (i < guard._skills.Count)
            {
                _skills[i].Setup(guard._skills[i]);
            }
        }
    }

    // 设置为参战
    public void OnClickEquip()
    {
        // Closes this dialog, then opens the team screen on hero 0 to assign the guard there.
        OnClickClose();
        TeamInfoControl.Instance.ShowHeroIndex(0);
    }

    // 点击选择
    public void OnClickSelect()
    {
        GuardianSpirit guard = GuardianSpiritManager.Instance._guards[_guard_index];
        if (guard != null)
        {
            // The chosen guard goes back to the team screen and the dialog closes.
            TeamInfoControl.Instance.OnGuardSelected(guard);
            OnClickClose();
        }
    }

    // 取消参战
    public void OnClickDrop()
    {
        GuardianSpirit guard = GuardianSpiritManager.Instance._guards[_guard_index];
        TeamInfoControl.Instance.OnGuardDrop(guard);

        // _hero_index is read again after OnGuardDrop, so the buttons show the state the drop
        // actually produced.
        _choose_btn_go.SetActive(guard._hero_index == -1);
        _drop_btn_go.SetActive(guard._hero_index != -1);
        if (guard._hero_index == -1)
            _equiped_to_select_lb.text = string.Empty;
    }

    // 遗弃
    public void OnClickRelease()
    {
        // Releasing the last remaining guard is refused, so the list never becomes empty through
        // this path.
        if (GuardianSpiritManager.Instance._guards.Count <= 1)
        {
            Utils.Instance.ShowTip(Localization.Get("tip_cant_release_guard"), 0f);
            return;
        }

        GuardianSpirit guard = GuardianSpiritManager.Instance._guards[_guard_index];
        if (guard._locked)
        {
            Utils.Instance.ShowTip(Localization.Get("tip_item_locked"), 0f);
            return;
        }
        

        // The guard is removed from its hero and the manager and the dialog is closed before its
        // loot spills. From then on only the local guard reference is used.
        TeamInfoControl.Instance.OnGuardDrop(guard);
        GuardianSpiritManager.Instance.RemoveGuard(guard);

        OnClickClose();

        // 扔出装备
        foreach (KeyValuePair<int, Equipment> pair in guard._equipments)
        {
            // Each equipped item is dropped onto the map with a null second argument.
            MapControl.Instance.DropEquipmentToMap(pair.Value, null);
        }

        // 魔魂
        int count = (int)guard._star * (1 + (int)guard._level / 10);
        // Mohun yield is star × (1 + level / 10) with integer division: 2 stars at level 25 gives
        // 2 × (1 + 2) = 6.
        MapControl.Instance.DropMohunToMap(count, null);

        // 技能
        foreach (SkillBase skill in guard._skills)
        {
            // Each skill is a component on its own GameObject, and those objects are destroyed
            // with the released guard.
            Destroy(skill.gameObject);
        }
    }

    public void OnClickClose()
    {
        // Restores the map move buttons that the private Show hid.
        TouchControl.Instance.ShowMapMoveBtns(true);
        _single_guard_show_dlg.SetActive(false);
    }

    // 喂食
    public void OnClickEatMohun()
    {
        GuardianSpirit guard = GuardianSpiritManager.Instance._guards[_guard_index];
        // Proceeds only when AddMohun(-1) reports success, so the effect, experience and save all
        // depend on spending one mohun.
        if (DataControl.Instance.AddMohun(-1))
        {
            GameObject eatEffect = Utils.Instance.QuickInstantiate(_eat_bread_effect, _single_guard_show_dlg.transform);
            eatEffect.layer = LayerMask.NameToLayer("TopParticle");
            eatEffect.transform.localPosition = new Vector3(-18f, 197f, 0f);
            // The effect starts at local (-18, 197), moves to (-113, 142) over 0.75 s and is
            // destroyed after 2 s.
            iTween.MoveTo(eatEffect, iTween.Hash("x", -113, "y", 142, "islocal", true, "time", 0.75f, "easetype", iTween.EaseType.easeInOutSine));
            Destroy(eatEffect, 2f);

            _mohun_count.text = "x" + DataControl.Instance.GetMohunCount();

            // 加经验
            if (_guard_index > GuardianSpiritManager.Instance._guards.Count - 1 
                || _guard_index < 0)
                return;

            // If _guard_index is out of range the mohun is already spent, but experience is
            // neither added nor saved.
            bool isLvUp = guard.AddExp(Economicystem.GetMohunGuardExp());
            // Integer percent of the new level's requirement: 45 exp of 60 gives 75.
            int final_percent = 100 * (int)guard._exp / guard.LevelUpExp();

            if (isLvUp)
            {
                RefreshSkill(guard);
                OnOpenAttrDetail();
                _lv.text = Localization.Get("ui_level") + guard._level;

                // The tween starts from the bar's current UV width × 100. A level-up animates up
                // to 100, then from 0 to the new percent after a 0.25 s delay.
                iTween.ValueTo(gameObject, iTween.Hash("from", _exp_bar.uvRect.size.x * 100, "to", 100, "time", 0.25f, "easetype", iTween.EaseType.easeInOutSine, "onupdate", "OnExpWidthUpdate"));
                iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", final_percent, "time", 0.25f, "delay", 0.25f, "easetype", iTween.EaseType.easeInOutSine, "onupdate", "OnExpWidthUpdate"));
            }
            else
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", _exp_bar.uvRect.size.x * 100, "to", final_percent, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine, "onupdate", "OnExpWidthUpdate"));
            }

            // 保存
            JSONObject jsonObj = GuardianSpirit.Save(guard);
            if (jsonObj != null)
            {
                // The guard is saved under its persistent _index as a string key, the same key
                // OnClickLocked uses.
                DataControl.Instance.SaveGuard(jsonObj, guard._index.ToString());
            }
        }
    }

    private void OnExpWidthUpdate(float value)
    {
        // Turns the tweened 0–100 value into the fraction that SetUITexturePercent expects.
        Utils.SetUITexturePercent(_exp_bar, value / 100.0f);
    }

    // 上一个
    public void ShowPreGuard()
    {
        _guard_index--;
        // Clamps to the first guard, so paging back from index 0 just redraws it.
        _guard_index = Mathf.Max(_guard_index, 0);

        Show(_guard_index);
    }

    // 下一个
    public void ShowNextGuard()
    {
        _guard_index++;
        // Clamps to the last guard; paging past the end redraws the last one.
        _guard_index = Mathf.Min(_guard_index, GuardianSpiritManager.Instance._guards.Count - 1);

        Show(_guard_index);
    }

    // 显示详细属性
    private void ShowAttrDetail(string text, string value, bool max = false)
    {
        GameObject item = Utils.Instance.QuickInstantiate(_attr_detail_obj, _attr_detail_parent.transform);
        Utils.FindChild(item, "Text").GetComponent<UILabel>().text = text;
        // Values flagged as max get an orange color tag in front.
        if (max)
        {
            Utils.FindChild(item, "Value").GetComponent<UILabel>().text = "[FF8000FF]" + value;
        }
        else
        {
            Utils.FindChild(item, "Value").GetComponent<UILabel>().text = value;
        }
    }

    public void OnOpenAttrDetail()
    {
        // Removes the previous rows first, since each call adds a new row for every attribute.
        Utils.ClearChildren(_attr_detail_parent.transform);
        GuardianSpirit guard = GuardianSpiritManager.Instance._guards[_guard_index];

        // 吞食几率
        float chance = guard._attribute._chance;
        // 有灵魂袋，增加融合吞食成功率
        if (MapControl.Instance.HasHufu(HuFu.HuFuType.LingHunDai))
            chance += 5;
        // The 90 cap applies only in this hero-assigned branch. For example, base 40 plus 5 from
        // LingHunDai plus a hero bonus of 50 gives 95, capped to 90 and shown highlighted.
        if (guard._hero_index != -1)
        {
            chance += DataControl.Instance._heros[guard._hero_index]._charAttribute._add_guard_chance;
            chance = Mathf.Min(chance, 90);
        }
        ShowAttrDetail(Localization.Get("guard_attr_chance"), chance.ToString("f1") + "%", chance >= 90);

        // 质子
        ShowAttrDetail(Localization.Get("guard_attr_zizhi"), guard._zizhi.ToString("f0"));

        // Phy guards list physical and status rows and Magic guards list magic rows; an Other
        // guard shows only the shared rows below.
        if (guard.GetGuardType() == GuardianSpiritTemplate.TType.Phy)
        {
            ShowAttrDetail(Localization.Get("attr_phy_attack"), guard._attribute._attack.ToString("f0"));
            ShowAttrDetail(Localization.Get("attr_phy_double_percent"), guard._attribute._attack_double_percent.ToString("f0") + "%");
            ShowAttrDetail(Localization.Get("attr_phy_double_value"), guard._attribute._attack_double_value.ToString("f0") + "%");
            ShowAttrDetail(Localization.Get("attr_rate"), guard._attribute._attack_rate.ToString("f0") + "%");
            // Each status chance is highlighted once it reaches 100%.
            ShowAttrDetail(Localization.Get("attr_stun"), guard._attribute._stun.ToString("f0") + "%", guard._attribute._stun >= 100);
            ShowAttrDetail(Localization.Get("attr_slow"), guard._attribute._slow.ToString("f0") + "%", guard._attribute._slow >= 100);
            ShowAttrDetail(Localization.Get("attr_forbid_magic"), guard._attribute._forbid_magic.ToString("f0") + "%", guard._attribute._forbid_magic >= 100);
            ShowAttrDetail(Localization.Get("attr_blindness"), guard._attribute._blindness.ToString("f0") + "%", guard._attribute._blindness >= 100);
            ShowAttrDetail(Localization.Get("attr_noheal"), guard._attribute._noheal.ToString("f0") + "%", guard._attribute._noheal >= 100);
            ShowAttrDetail(Localization.Get("attr_stone"), guard._attribute._stone.ToString("f0") + "%", guard._attribute._stone >= 100);
            ShowAttrDetail(Localization.Get("attr_sleep"), guard._attribute._sleep.ToString("f0") + "%", guard._attribute._sleep >= 100);
        }

        if (guard.GetGuardType() == GuardianSpiritTemplate.TType.Magic)
        {
            ShowAttrDetail(Localization.Get("attr_magic_attack"), guard._attribute._attack_magic.ToString("f0"));
            ShowAttrDetail(Localization.Get("attr_magic_double_percent"), guard._attribute._attack_magic_double_percent.ToString("f0") + "%");
            ShowAttrDetail(Localization.Get("attr_magic_double_value"), guard._attribute._attack_magic_double_value.ToString("f0") + "%");
        }

        // These gold, exp and magic-find rows appear for every guard type.
        ShowAttrDetail(Localization.Get("attr_gold"), guard._attribute._gold.ToString("f0") + "%");
        ShowAttrDetail(Localization.Get("attr_exp"), guard._attribute._exp.ToString("f0") + "%");
        ShowAttrDetail(Localization.Get("attr_mf"), guard._attribute._mf.ToString("f0"));

        Utils.RefreshUIGrid(_attr_detail_parent);
    }

    //----------------

    // 装备框被点击
    public void OnClickEquipmentSlot(GameObject sender)
    {
        // Clicks from objects that are not in _equipment_slots are ignored.
        int index = _equipment_slots.IndexOf(sender);
        if (index < 0)
            return;

        GuardianSpirit guard = GuardianSpiritManager.Instance._guards[_guard_index];
        _cur_equipment_index = index;
        // A slot key that holds null counts as empty and opens the selection list.
        if (guard._equipments.ContainsKey(_cur_equipment_index)
            && guard._equipments[_cur_equipment_index] != null)
        {
            ShowEquipmentInfoDlg();
        }
        else
        {
            ShowSelectEquipmentDlg();
        }
    }

    // 展示此格子中的装备信息
    private void ShowEquipmentInfoDlg()
    {
        GuardianSpirit guard = GuardianSpiritManager.Instance._guards[_guard_index];
        // Shows the slot's item in Change mode as guard equipment; the last argument is -1.
        SingleItemShowControl.Instance.Show(
            guard._equipments[_cur_equipment_index],
            EquipmentItemControl.EquipmentItemShowType.Change,
            EquipmentItemControl.EquipmentItemType.Guard, -1);
    }

    // 选择一个装备安上
    public void ShowSelectEquipmentDlg()
    {
        string desc = string.Empty;
        // desc is filled through ref and becomes the list title, even when no item fits.
        List<Equipment> equipNeeded = BagControl.Instance.GetGuardEquipmentBySlotIndex(_cur_equipment_index, ref desc);
        _sel_equip_title.text = desc;
        // With no matching items it shows a tip and returns without opening the selection dialog.
        if (equipNeeded.Count <= 0)
        {
            print("无对应装备！");
            Utils.Instance.ShowTip(Localization.Get("tip_no_equip"), 0f);
            return;
        }

        _equipment_select_dlg.SetActive(true);

        // clear
        for (int i = 0; i < _equipment_select_parent.transform.childCount; ++i)
        {
            // Unity's Destroy is deferred to the end of the frame, so childCount and GetChild
            // indexes stay stable while this loop runs.
            if (_equipment_select_parent.transform.GetChild(i) != _equipment_select_parent.transform)
                Destroy(_equipment_select_parent.transform.GetChild(i).gameObject);
        }

        foreach (Equipment eq in equipNeeded)
        {
            // Each candidate is parented under the grid with scale and position reset, so the grid
            // can lay it out.
            GameObject selectItem = Instantiate(_equipment_select_obj) as GameObject;
            selectItem.transform.parent = _equipment_select_parent.transform;
            selectItem.transform.localScale = Vector3.one;
            selectItem.transform.localPosition = Vector3.zero;

            selectItem.GetComponent<EquipmentItemControl>().Setup(
                eq, 
                EquipmentItemControl.EquipmentItemShowType.Select, 
                 EquipmentItemControl.EquipmentItemType.Guard);
        }

        // Asks the grid to re-layout, resets the scroll view to its start and refreshes the view
        // object.
        _equipment_select_parent.repositionNow = true;
        UIScrollView scrollView = _equipment_select_parent.transform.parent.GetComponent<UIScrollView>();
        scrollView.ResetPosition();
        Utils.Instance.RefreshGO(scrollView.gameObject);
    }

    public void HideSelectEquipmentDlg()
    {
        _equipment_select_dlg.SetActive(false);
    }

    // 摘卸零件
    public void OnEquipmentDrop()
    {
        // Clears the slot at _cur_equipment_index: its item is dropped at the player's map
        // position and removed from the guard, and the slot display is destroyed. An empty slot
        // skips both steps, and the dialog is redrawn either way.
        GuardianSpirit guard = GuardianSpiritManager.Instance._guards[_guard_index];
        if (guard._equipments.ContainsKey(_cur_equipment_index))
        {
            MapControl.Instance.DropEquipmentToMap(guard._equipments[_cur_equipment_index], MapControl.Instance._player);
            guard.RemoveEquipment(_cur_equipment_index);
        }

        if (_equipments.ContainsKey(_cur_equipment_index))
        {
            // Dictionary values are GameObjects, so gameObject here is the object itself.
            Destroy(_equipments[_cur_equipment_index].gameObject);
            _equipments.Remove(_cur_equipment_index);
        }

        Show(_guard_index);
    }

    // 选择好了一个装备
    public void OnEquipmentSelected(Equipment equipment)
    {
        HideSelectEquipmentDlg();
        // The item already in the slot is dropped first, so choosing an item for an occupied slot
        // swaps it out onto the map.
        OnEquipmentDrop();
        // The new item leaves the bag before it is attached to the guard.
        BagControl.Instance.RemoveItem(equipment);

        GuardianSpirit guard = GuardianSpiritManager.Instance._guards[_guard_index];
        guard.SetEquipment(_cur_equipment_index, equipment);

        SetEquipment(_cur_equipment_index, equipment);
        // Show destroys and rebuilds every slot display, including the one just added.
        Show(_guard_index);
    }

    // 在装备格子中展示
    private void SetEquipment(int pos, Equipment equipment)
    {
        // Instantiates the item display inside the slot, in Change mode, with its collider off so
        // the item takes no touches itself.
        GameObject equipmentItem = Utils.Instance.QuickInstantiate(_equipment_show_obj, _equipment_slots[pos].transform);
        BagItemControl ctrl = equipmentItem.GetComponent<BagItemControl>();
        ctrl.Setup(equipment, EquipmentItemControl.EquipmentItemShowType.Change);
        ctrl.GetComponent<BoxCollider>().enabled = false;
        // Dictionary.Add throws on an existing key, so callers clear or remove the slot entry
        // first.
        _equipments.Add(pos, equipmentItem);
    }

    private void RefreshLockState()
    {
        GuardianSpirit guard = GuardianSpiritManager.Instance._guards[_guard_index];
        // A locked guard shows the lock texture with a yellow button color; unlocked uses a
        // translucent grey.
        if (guard._locked)
        {
            _lock_state.mainTexture = _tex2d_lock;
            _lock_state.GetComponent<UIButton>().defaultColor = new Color(1f, 1f, 0f, 1f);
        }
        else
        {
            _lock_state.mainTexture = _tex2d_unlock;
            _lock_state.GetComponent<UIButton>().defaultColor = new Color(0.78f, 0.78f, 0.78f, 0.78f);
        }
    }

    public void OnClickLocked()
    {
        GuardianSpirit guard = GuardianSpiritManager.Instance._guards[_guard_index];

        // Toggles the flag, refreshes the icon and saves at once; OnClickRelease refuses locked
        // guards.
        guard._locked = !guard._locked;

        RefreshLockState();

        // 保存
        JSONObject jsonObj = GuardianSpirit.Save(guard);
        if (jsonObj != null)
        {
            DataControl.Instance.SaveGuard(jsonObj, guard._index.ToString());
        }
    }
}
