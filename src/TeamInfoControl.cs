/*
 * Drives the team info panel, which shows one hero at a time with level, HP/MP/EXP bars, attribute
 * rows, equipment slots, guardian, skills and auto-battle skill order, and lets the player change
 * them. Heroes are browsed in the order built by RefreshHeroShowOrder; _cur_show_index is a
 * position in that list and _cur_hero is the hero found there. ShowHero rebuilds every part of the
 * panel for that position, and ShowHeroIndex opens the dialog and redisplays a hero by
 * _char_index, which is how most actions that change hero data refresh the view. Equipment
 * handlers depend on _cur_equipment_index being set by OnClickEquipmentSlot first, and the upgrade
 * button depends on _skill_info_index set by ShowSkillInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeamInfoControl : MonoBehaviour
{

    /// <summary>
    /// Set from the constructor, so it refers to whichever instance was constructed last; other
    /// controls call back into the panel through it.
    /// </summary>
    public static TeamInfoControl Instance;

    public TeamInfoControl()
    {
        Instance = this;
    }

    public GameObject _teaminfo_dlg;

    public UITexture _img;
    public UILabel _name;
    public UILabel _level;
	public UILabel _gs;
    public UILabel _exp;
    public UILabel _hp_progress;
    public UILabel _mp_progress;

    public UITexture _exp_bar;
    public UITexture _hp_bar;
    public UITexture _mp_bar;


    public GameObject _pre_btn;
    public GameObject _next_btn;
    public GameObject _lock_mask;
    public List<GameObject> _equipment_slots;

// 装备显示区域
    public GameObject _equipment_show_obj;

//选择装备弹框
    public GameObject _equipment_select_dlg;
    public GameObject _equipment_select_obj;
    public UIGrid _equipment_select_parent;

//技能显示区域
    public UILabel _skill_point;
    public GameObject _skill_item_obj;
    public UIGrid _skill_item_parent;
    public GameObject _skill_info_dlg;
    public UILabel _skill_info_name;
    public UILabel _skill_info_desc;
    public UILabel _skill_info_level;
    public UIButton _skill_info_upgrade_btn;
    public UILabel _skill_info_upgrade_btn_lb;
    public UITexture _skill_info_icon;


    public Texture2D _pos_empty_tex;
    public Texture2D _pos_fill_tex;
    public UITexture[] _pos_points;
    public GameObject _pos_tip;

    /// <summary>
    /// Null until ShowHero first runs. Many handlers dereference it without a null check, so a hero
    /// must have been shown before they are reached.
    /// </summary>
    private CharBase _cur_hero;


    public GameObject _attr_detail_obj;
    public GameObject _attr_detail_obj_en;
    public UIGrid _attr_detail_parent;
    public GameObject _reborn;
    public UILabel _reborn_cost;
    public UILabel _weapon_req;

    public UILabel _sel_equip_title;
    public UILabel _exp_book_count;
    public GameObject _use_expbook_effect;

    public GameObject _equip_slot8_desc;
    public UITexture _equip_slot8_icon;
    public Texture2D _slot_icon_shield;
    public Texture2D _slot_icon_mainhand;

    public UILabel _unlock_require;

    public GameObject _hero_detail_dlg;
    public UILabel _hero_detail_title;
    public UITexture _hero_detail_img;

    public UITexture _guard_img;
    public GameObject _guard_add;

    public UITexture _shangzhen_state;
    public UILabel _shangzhen_state_desc;
    public Texture2D _tex2d_flag_green;
    public Texture2D _tex2d_flag_red;

    public GameObject _auto_cast_setting_dlg;
    public GameObject _auto_battle_skill_item_obj;
    public Transform _auto_battle_skill_item_parent;
    public AutoBattleSkillIconControl[] _autobattle_skills;

    // Use this for initialization
    void Start()
    {
        // Later attribute rows are built from _attr_detail_obj, so replacing it here makes
        // OnOpenAttrDetail instantiate the English row prefab for the whole session.
        if (Localization.language == "English")
            _attr_detail_obj = _attr_detail_obj_en;
    }

    /// <summary>
    /// Slot index chosen by OnClickEquipmentSlot; ShowEquipmentInfoDlg, ShowSelectEquipmentDlg,
    /// OnEquipmentDrop and OnEquipmentSelected all act on this slot, and it stays -1 until a slot
    /// is clicked.
    /// </summary>
    private int _cur_equipment_index = -1;
    /// <summary>
    /// Maps an equipment slot index to the item view spawned in that slot by SetEquipment, so the
    /// view can be destroyed when the slot changes.
    /// </summary>
    private Dictionary<int, GameObject> _equipments = new Dictionary<int, GameObject>();
    private List<SkillItemControl> _skill_items = new List<SkillItemControl>();
    /// <summary>
    /// Position in the skill list of the skill shown in the info dialog, stored by ShowSkillInfo
    /// and read by SkillInfoAddLevel.
    /// </summary>
    public int _skill_info_index = -1;
    /// <summary>
    /// Rows of the auto-cast setting dialog; entry 0 is the basic attack row and the rest are
    /// skills in skill list order.
    /// </summary>
    private List<SkillItemControl> _auto_battle_skill_items = new List<SkillItemControl>();

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        // Subscribing on enable and unsubscribing on disable keeps the static event from calling
        // this handler while the object is inactive.
        FingerGestures.OnSwipe += FingerGestures_OnSwipe;
    }

    void OnDisable()
    {
        FingerGestures.OnSwipe -= FingerGestures_OnSwipe;
    }

    void FingerGestures_OnSwipe(Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
    {
        // Swipes only page heroes while the panel is open and none of the equipment select, skill
        // info or team setting dialogs is on top of it.
        if (IsShowing() && !_equipment_select_dlg.activeInHierarchy && !_skill_info_dlg.activeInHierarchy && !TeamSettingControl.Instance._teamsetting_dlg.activeInHierarchy)
        {
            // A left swipe moves to the next hero in show order and a right swipe to the previous
            // one; ShowHero ignores indices past either end.
            if (direction == FingerGestures.SwipeDirection.Left)
                ShowNext();
            else if (direction == FingerGestures.SwipeDirection.Right)
                ShowPre();
        }
    }

    public bool IsShowing()
    {
        return _teaminfo_dlg != null && _teaminfo_dlg.activeInHierarchy;
    }

    public void OnTouchTeam()
    {
        // Map move buttons are hidden while the panel is open and restored in OnTouchTeamClose.
        TouchControl.Instance.ShowMapMoveBtns(false);
        _teaminfo_dlg.SetActive(true);
        // Always opens at show position 0; unlike ShowHeroIndex this path does not refresh the exp
        // book count label.
        ShowHero(0);
    }

    public void OnTouchTeamClose()
    {
        _teaminfo_dlg.SetActive(false);
        TouchControl.Instance.ShowMapMoveBtns(true);
        // Hero state may have changed while the panel was open, so the map view is refreshed on
        // close.
        MapControl.Instance.RefreshMapHeroState();
    }

    /// <summary>
    /// 刷新角色状态
    /// </summary>
    private void RefreshHeroState()
    {
        _name.text = _cur_hero.GetName();
        // Widening both name labels to 1000 for English gives longer names room before the label
        // wraps or clips.
        if (Localization.language == "English")
        {
            _name.width = 1000;
            _hero_detail_title.width = 1000;
        }
        _level.text = Localization.Get("ui_level") + _cur_hero._state._level.ToString("f0");
        _hp_progress.text = "HP:" + _cur_hero._state._hp.ToString("f0") + "/" + _cur_hero.HPMax().ToString("f0");
        _mp_progress.text = "MP:" + _cur_hero._state._mp.ToString("f0") + "/" + _cur_hero.MPMax().ToString("f0");

        // Once the hero cannot level up, the label shows MAX instead of a current/required pair.
        if (_cur_hero._state.CanLevelUp())
            _exp.text = "EXP:" + _cur_hero._state._exp.ToString("f0") + "/" + _cur_hero._state.LevelUpExp().ToString("f0");
        else
            _exp.text = "EXP: [ffdd00]MAX";

        _gs.text = _cur_hero._charAttribute._gs.ToString("f0");

        // Each bar gets a 0–1 fraction clamped at 1 by Mathf.Min; for example 60 HP of 120 max
        // sets the HP bar to 0.5, and a value above its maximum still fills the bar exactly.
        Utils.SetUITexturePercent(_exp_bar, Mathf.Min(1.0f, (float)_cur_hero._state._exp / _cur_hero._state.LevelUpExp()));
        Utils.SetUITexturePercent(_hp_bar, Mathf.Min(1.0f, _cur_hero._state._hp / _cur_hero.HPMax()));
        Utils.SetUITexturePercent(_mp_bar, Mathf.Min(1.0f, _cur_hero._state._mp / _cur_hero.MPMax()));

        // Locked heroes get the lock mask and a black portrait; ShowHero may recolour the portrait
        // again afterwards for dead heroes.
        _lock_mask.SetActive(!_cur_hero._state._unlocked);
        if (_cur_hero._state._unlocked)
            _img.color = Color.white;
        else
            _img.color = Color.black;
        // Attribute rows are destroyed and rebuilt on every state refresh, so they follow
        // equipment and level changes.
        OnOpenAttrDetail();

    }

    /// <summary>
    /// Holds _char_index values in browsing order; positions in this list are what _cur_show_index,
    /// ShowNext and ShowPre work with.
    /// </summary>
    private List<int> _hero_show_order = new List<int>();
    private void RefreshHeroShowOrder()
    {
        _hero_show_order.Clear();
        foreach (CharBase hero in DataControl.Instance._heros)
        {
            _hero_show_order.Add(hero._char_index);
        }
        // Score = (position == -1 ? 0 : 10 - position) * 100 + (unlocked ? 10 : 0) - _char_index.
        // For example an unlocked hero at position 0 with index 3 scores 1000 + 10 - 3 = 1007, an
        // unlocked hero off the battle line with index 2 scores 8, and a locked hero off the line
        // with index 5 scores -5.
        _hero_show_order.Sort((int c1, int c2) => {
            // Heroes are looked up by _char_index used as an array index into _heros, so this
            // relies on each hero's _char_index equalling its position in that array.
            CharState hero1_state = DataControl.Instance._heros[c1]._state;
            CharState hero2_state = DataControl.Instance._heros[c2]._state;
            int jw1 = hero1_state._position == -1 ? 0 : 10 - hero1_state._position;
            int jw2 = hero2_state._position == -1 ? 0 : 10 - hero2_state._position;
            int p1 = jw1 * 100 + (hero1_state._unlocked ? 1 : 0) * 10 - hero1_state._char_index;
            int p2 = jw2 * 100 + (hero2_state._unlocked ? 1 : 0) * 10 - hero2_state._char_index;
            // The higher score comes first; equal scores fall back to the lower _char_index, so the
            // order stays fixed.
            return p1 != p2 ? p2.CompareTo(p1) : c1.CompareTo(c2);
        });
    }

    /// <summary>
    /// A position in _hero_show_order, not a _char_index; the same position can name a different
    /// hero after the order is rebuilt.
    /// </summary>
    int _cur_show_index = 0;
    private void ShowHero(int index)
    {
        // Out-of-range positions are ignored, which is what stops ShowNext and ShowPre at the ends
        // of the list; the show order has one entry per element of _heros.
        if (index < 0 || index > DataControl.Instance._heros.Length - 1)
            return;


        // The order is rebuilt before the lookup so the position refers to current battle
        // positions and unlock states.
        RefreshHeroShowOrder();
        _cur_show_index = index;
        _cur_hero = DataControl.Instance._heros[_hero_show_order[_cur_show_index]];


        // For _char_index 9 the eighth slot shows the main-hand icon plus its description; every
        // other hero shows the shield icon there.
        if (_cur_hero._char_index == 9)
        {
            _equip_slot8_desc.SetActive(true);
            _equip_slot8_icon.mainTexture = _slot_icon_mainhand;
        }
        else
        {
            _equip_slot8_desc.SetActive(false);
            _equip_slot8_icon.mainTexture = _slot_icon_shield;
        }
        _img.mainTexture = _cur_hero._img;
        RefreshHeroState();

        // All slot item views from the previous hero are destroyed and the map cleared, so
        // SetEquipment below can add each slot afresh without a duplicate key.
        foreach (KeyValuePair<int, GameObject> item in _equipments)
            Destroy(item.Value);
        _equipments.Clear();

        for (int i = 0; i < _equipment_slots.Count; ++i)
        {
            // Equipment views are only shown for unlocked heroes; locked heroes fall through to
            // the Add button branch, where the button is hidden.
            if (_cur_hero._state._unlocked && _cur_hero._state._equipments.ContainsKey(i)) //有装备
            {
                SetEquipment(i, _cur_hero._state._equipments[i]);
            }
            else
            {
                // A slot's Add child is shown only when the hero is unlocked and the bag holds at
                // least one item that fits this slot for this hero.
                Transform addBtn = _equipment_slots[i].transform.FindChild("Add");
                if (addBtn != null)
                {
                    string slotname = string.Empty;
                    List<Equipment> equipNeeded = BagControl.Instance.GetEquipmentBySlotIndex(i, _cur_hero._char_index, ref slotname);
                    if (!_cur_hero._state._unlocked || equipNeeded.Count <= 0)
                        addBtn.gameObject.SetActive(false);
                    else
                        addBtn.gameObject.SetActive(true);
                }
            }
        }

        _weapon_req.text = BagControl.Instance.GetWeaponRequire(_cur_hero._char_index);
        // With a guardian set, its icon is loaded from Resources under GuardianSpirit/; without
        // one the image is cleared and the add button appears only if the player owns any
        // guardian.
        if (_cur_hero._state._guard != null)
        {
            _guard_img.mainTexture = Resources.Load<Texture2D>("GuardianSpirit/" + _cur_hero._state._guard._iconName);
            _guard_add.SetActive(false);
        }
        else
        {
            _guard_img.mainTexture = null;
            _guard_add.SetActive(GuardianSpiritManager.Instance.HasGuard());
        }

        _skill_point.text = _cur_hero._state._skill_point.ToString();
        // Skill items are destroyed and recreated so _skill_items matches this hero's skill list
        // one-to-one, which RefreshSkillItem relies on.
        _skill_items.Clear();
        Utils.ClearChildren(_skill_item_parent.transform);
        for (int i = 0; i < _cur_hero._skillTree._skillList.Count; ++i)
        {
            GameObject obj = Utils.Instance.QuickInstantiate(_skill_item_obj, _skill_item_parent.transform);
            SkillItemControl ctrl = obj.GetComponent<SkillItemControl>();
            // An item is flagged as upgradeable when the hero has a skill point, has reached the
            // skill's next learn level and the skill is below its max level; ShowSkillInfo applies
            // the same three tests to its button.
            ctrl.Setup(_cur_hero._skillTree._skillList[i], i, _cur_hero._state._skill_point > 0 && (_cur_hero._skillTree._skillList[i].GetCurrentLearnLevel() <= _cur_hero._state._level) && (_cur_hero._skillTree._skillList[i]._currentLevel < _cur_hero._skillTree._skillList[i]._maxLevel));
            _skill_items.Add(ctrl);

        }
        Utils.RefreshUIGrid(_skill_item_parent);

        RefreshPosState();
        RefreshBtnState();

        // A dead hero gets a black portrait and the revive panel; the cost here must match the
        // gold OnClickReborn actually charges.
        if (_cur_hero.IsDead())
        {
            _img.color = Color.black;
            _reborn.SetActive(true);
            float cost = Economicystem.GetRecoverHeroGold(_cur_hero._state._level);
            // The TongLing pet skill value acts as a percent discount: a base cost of 2000 with a
            // value of 25 becomes 2000 * 75 / 100 = 1500.
            if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.TongLing) > 0.0f)
                cost = cost * (100.0f - MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.TongLing)) / 100.0f;
            _reborn_cost.text = Utils.GetNumberStr((int)cost, false);
            // The cost label is shifted left by 0, 6, 12 or 19 units as the cost passes 100, 1000
            // and 10000, keeping wider numbers roughly centred.
            if (cost < 100.0f)
            {
                _reborn_cost.transform.localPosition = new Vector3(0.0f, _reborn_cost.transform.localPosition.y, _reborn_cost.transform.localPosition.z);
            }
            else if (cost < 1000.0f)
            {
                _reborn_cost.transform.localPosition = new Vector3(-6.0f, _reborn_cost.transform.localPosition.y, _reborn_cost.transform.localPosition.z);
            }
            else if (cost < 10000.0f)
            {
                _reborn_cost.transform.localPosition = new Vector3(-12.0f, _reborn_cost.transform.localPosition.y, _reborn_cost.transform.localPosition.z);
            }
            else
            {
                _reborn_cost.transform.localPosition = new Vector3(-19.0f, _reborn_cost.transform.localPosition.y, _reborn_cost.transform.localPosition.z);
            }
        }
        else
        {
            // For a living hero the portrait colour again follows unlock state, matching what
            // RefreshHeroState set.
            _img.color = _cur_hero._state._unlocked ? Color.white : Color.black;
            _reborn.SetActive(false);
        }

        // The unlock requirement text is only updated for locked heroes, so for unlocked heroes it
        // keeps whatever was last written.
        if (_cur_hero != null && !_cur_hero._state._unlocked)
        {
            _unlock_require.text = _cur_hero.GetUnlockRequire();
        }
    }

    public void RefreshPosState()
    {
        // Any position from 0 counts as in battle; -1 gets the red flag.
        if (_cur_hero._state._position >= 0)
        {
            _shangzhen_state.mainTexture = _tex2d_flag_green;
            _shangzhen_state_desc.text = Localization.Get("ui_on_battled");
        }
        else
        {
            _shangzhen_state.mainTexture = _tex2d_flag_red;
            _shangzhen_state_desc.text = Localization.Get("ui_click_on_battle");
        }

    }

    private void RefreshSkillItem()
    {
        // Reuses the items built by ShowHero, so it must only run for the hero ShowHero last built
        // them for; _skill_items is indexed in step with the skill list.
        _skill_point.text = _cur_hero._state._skill_point.ToString();
        for (int i = 0; i < _cur_hero._skillTree._skillList.Count; ++i)
        {
            _skill_items[i].Setup(_cur_hero._skillTree._skillList[i], i, _cur_hero._state._skill_point > 0 && (_cur_hero._skillTree._skillList[i].GetCurrentLearnLevel() <= _cur_hero._state._level) && (_cur_hero._skillTree._skillList[i]._currentLevel < _cur_hero._skillTree._skillList[i]._maxLevel));
        }
    }


    private void RefreshBtnState()
    {
        // Both buttons start visible and are hidden at the ends of the show order; with a single
        // hero both end up hidden.
        _next_btn.SetActive(true);
        _pre_btn.SetActive(true);
        if (_cur_hero._char_index == _hero_show_order[_hero_show_order.Count - 1])
            _next_btn.SetActive(false);
        if (_cur_hero._char_index == _hero_show_order[0])
            _pre_btn.SetActive(false);
    }

    public void ShowNext()
    {
        // No bounds check here: ShowHero rejects a position past the end, so at the last hero this
        // does nothing.
        ShowHero(_cur_show_index + 1);
    }

    public void ShowPre()
    {
        ShowHero(_cur_show_index - 1);
    }

    public void ShowHeroIndex(int char_index)
    {
        // The order is rebuilt first so the search below finds the hero's current position;
        // ShowHero rebuilds it again, which gives the same order since no data changes in between.
        RefreshHeroShowOrder();
        _exp_book_count.text = "x" + DataControl.Instance.GetExpBookCount().ToString();
        TouchControl.Instance.ShowMapMoveBtns(false);
        _teaminfo_dlg.SetActive(true);
        // Looking the hero up by _char_index keeps the same hero on screen even when a change such
        // as a battle position moved it to another place in the order.
        for (int i = 0; i < _hero_show_order.Count; ++i)
        {
            if (_hero_show_order[i] == char_index)
            {
                ShowHero(i);
                return;
            }
        }
        // If no hero has the given _char_index, the first hero in show order is displayed instead.
        ShowHero(0);
    }

    public void OnGuardDrop(GuardianSpirit guard)
    {
        // Scans every hero instead of only _cur_hero, since the dropped guardian names the hero
        // holding it; the panel only redraws when that hero is the one on screen.
        foreach (CharBase hero in DataControl.Instance._heros)
        {
            if (hero._char_index == guard._hero_index)
            {
                hero.RemoveGuard(guard);
                if (_cur_hero == hero)
                    ShowHeroIndex(_cur_hero._char_index);
            }
        }
    }

    public void OnGuardSelected(GuardianSpirit guard)
    {
        // After the guardian is attached, ShowHeroIndex redraws the guardian icon and attributes
        // for the same hero.
        _cur_hero.SetGuard(guard);
        ShowHeroIndex(_cur_hero._char_index);
    }

    public void OnClickEquipGuard()
    {
        // Locked heroes cannot take a guardian, so the click is ignored.
        if (!_cur_hero._state._unlocked)
            return;
        if (_cur_hero._state._guard != null)
        {
            // Opens the guardian picker at the current guardian's entry, or at entry 0 when the
            // hero has none.
            SingleGuardControl.Instance.Show(SingleGuardControl.GuardShowType.Select, SingleGuardControl.Instance.FindIndex(_cur_hero._state._guard._index));
        }
        else
        {
            SingleGuardControl.Instance.Show(SingleGuardControl.GuardShowType.Select, 0);
        }
    }

    public void OnClickEquipmentSlot(GameObject sender)
    {
        if (!_cur_hero._state._unlocked)
            return;
        // The slot is identified by the sender's position in _equipment_slots; a sender that is
        // not one of the slots gives -1 and is ignored.
        int index = _equipment_slots.IndexOf(sender);
        if (index >= 0)
        {
            _cur_equipment_index = index;
            // A slot that holds a non-null item opens the item dialog for changing it; an empty or
            // null slot opens the list of items that fit.
            if (_cur_hero._state._equipments.ContainsKey(_cur_equipment_index) && _cur_hero._state._equipments[_cur_equipment_index] != null)
            {
                ShowEquipmentInfoDlg();
            }
            else
            {
                ShowSelectEquipmentDlg();
            }
        }
    }

    private void ShowEquipmentInfoDlg()
    {
        SingleItemShowControl.Instance.Show(_cur_hero._state._equipments[_cur_equipment_index], EquipmentItemControl.EquipmentItemShowType.Change, EquipmentItemControl.EquipmentItemType.Hero, _cur_hero._char_index);

    }

    public void ShowSelectEquipmentDlg()
    {
        string slotname = string.Empty;
        // Also fills slotname, which becomes the select dialog title even when there are no
        // candidates.
        List<Equipment> equipNeeded = BagControl.Instance.GetEquipmentBySlotIndex(_cur_equipment_index, _cur_hero._char_index, ref slotname);
        _sel_equip_title.text = slotname;
        // With no fitting items only a tip is shown and the dialog stays closed.
        if (equipNeeded.Count <= 0)
        {
            print("无对应装备！");
            Utils.Instance.ShowTip(Localization.Get("tip_no_equip"));
            return;
        }
        _equipment_select_dlg.SetActive(true);

        // Destroy is deferred until the end of the frame, so childCount does not shrink during the
        // loop and every old item is removed.
        for (int i = 0; i < _equipment_select_parent.transform.childCount; ++i)
        {
            if (_equipment_select_parent.transform.GetChild(i) != _equipment_select_parent.transform)
                Destroy(_equipment_select_parent.transform.GetChild(i).gameObject);
        }
        foreach (Equipment equip in equipNeeded)
        {
            GameObject item = GameObject.Instantiate(_equipment_select_obj) as GameObject;
            // Setting transform.parent keeps the world transform, so local scale and position are
            // reset afterwards to sit the item in the grid.
            item.transform.parent = _equipment_select_parent.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            item.GetComponent<EquipmentItemControl>().Setup(equip, EquipmentItemControl.EquipmentItemShowType.Select, EquipmentItemControl.EquipmentItemType.Hero, _cur_hero._char_index);
        }
        // The grid lays out the new items on its next update, after which the scroll view is reset
        // to the top; the grid's parent is expected to hold a UIScrollView.
        _equipment_select_parent.repositionNow = true;

        UIScrollView scrollview = _equipment_select_parent.transform.parent.GetComponent<UIScrollView>();
        scrollview.ResetPosition();
        Utils.Instance.RefreshGO(scrollview.gameObject);
    }

    public void HideSelectEquipmentDlg()
    {
        _equipment_select_dlg.SetActive(false);
    }

    public void OnEquipmentDrop()
    {
        // The equipped item is dropped onto the map at the player and removed from the hero, so it
        // goes to the map and not back to the bag.
        if (_cur_hero._state._equipments.ContainsKey(_cur_equipment_index))
        {
            MapControl.Instance.DropEquipmentToMap(_cur_hero._state._equipments[_cur_equipment_index], MapControl.Instance._player);
            _cur_hero.RemoveEquipment(_cur_equipment_index);
        }
        // The slot view is removed as well so the slot map holds no stale entry for this slot.
        if (_equipments.ContainsKey(_cur_equipment_index))
        {
            Destroy(_equipments[_cur_equipment_index].gameObject);
            _equipments.Remove(_cur_equipment_index);
        }
        // Redraws the whole panel, which also recomputes Add buttons and attributes without the
        // dropped item.
        ShowHeroIndex(_cur_hero._char_index);
    }

    public void OnEquipmentSelected(Equipment equipment)
    {
        // Any item already in the slot is dropped to the map before the new one is moved from the
        // bag into the slot.
        HideSelectEquipmentDlg();
        OnEquipmentDrop();
        BagControl.Instance.RemoveItem(equipment);
        _cur_hero.SetEquipment(_cur_equipment_index, equipment);
        // The view added here is destroyed again by the ShowHeroIndex rebuild on the next line,
        // which draws the slot from hero state.
        SetEquipment(_cur_equipment_index, equipment);
        ShowHeroIndex(_cur_hero._char_index);
    }

    private void SetEquipment(int pos, Equipment equipment)
    {
        // Spawns the item view under the slot; the slot must have no entry in _equipments yet,
        // since Dictionary.Add throws on a duplicate key.
        GameObject obj = Utils.Instance.QuickInstantiate(_equipment_show_obj, _equipment_slots[pos].transform);
        BagItemControl ctrl = obj.GetComponent<BagItemControl>();
        ctrl.Setup(equipment, EquipmentItemControl.EquipmentItemShowType.Change);
        // With its BoxCollider off the item view takes no touches of its own.
        ctrl.GetComponent<BoxCollider>().enabled = false;
        _equipments.Add(pos, obj);
    }

    public void ShowSkillInfo(SkillBase skill, int index)
    {
        _skill_info_dlg.SetActive(true);

        _skill_info_name.text = skill.GetFullName();
        // Descriptions hold the two characters backslash and n, which are turned into real line
        // breaks for the label.
        _skill_info_desc.text = skill.GetDesc().Replace("\\n", "\n");
        // The shown level adds _tempLevel to _currentLevel, while the upgrade checks below use
        // _currentLevel alone.
        _skill_info_level.text = Localization.Get("ui_level") + (skill._currentLevel + skill._tempLevel);

        _skill_info_index = index;
        _skill_info_icon.mainTexture = Resources.Load<Texture2D>("Skills/" + skill.GetIconName());

        // The button is greyed and disabled when there are no skill points, the hero is below the
        // skill's learn level, or the skill is at max level.
        if (_cur_hero._state._skill_point <= 0 || skill.GetCurrentLearnLevel() > _cur_hero._state._level || skill._currentLevel >= skill._maxLevel)
        {
            _skill_info_upgrade_btn.defaultColor = Color.gray;
            _skill_info_upgrade_btn_lb.color = Color.gray;
            _skill_info_upgrade_btn.enabled = false;
        }
        else
        {
            _skill_info_upgrade_btn.defaultColor = Color.white;
            _skill_info_upgrade_btn_lb.color = Color.white;
            _skill_info_upgrade_btn.enabled = true;
        }
    }

    public void CloseSkillInfo()
    {
        _skill_info_dlg.SetActive(false);
    }

    public void SkillInfoAddLevel()
    {
        // The dialog closes only when the upgrade succeeds, so on failure it stays open.
        if (AddSkillLevel(_skill_info_index))
            CloseSkillInfo();
    }

    public bool AddSkillLevel(int index)
    {
        // The hero decides whether the upgrade is allowed; on success the level text, attribute
        // rows and skill items are refreshed in place without rebuilding the whole panel.
        if (_cur_hero.AddSkillLevel(index))
        {
            SoundManager.Instance.PlaySound("interface_skill_upgrade_success_blue");
            RefreshHeroState();
            RefreshSkillItem();
            return true;
        }
        return false;
    }

    public void OnShowZhenXing()
    {
        TeamSettingControl.Instance.Setup();
    }

    private void ShowAttrDetail(string text, string value, bool max = false)
    {
        // Each row is a fresh copy of the row prefab with child labels named Text and Value;
        // callers clear old rows first.
        GameObject item = Utils.Instance.QuickInstantiate(_attr_detail_obj, _attr_detail_parent.transform);
        Utils.FindChild(item, "Text").GetComponent<UILabel>().text = text;
        // Highlighted values get an NGUI colour tag prefixed to their text.
        if (max)
            Utils.FindChild(item, "Value").GetComponent<UILabel>().text = "[FF8000FF]" + value;
        else
            Utils.FindChild(item, "Value").GetComponent<UILabel>().text = value;
    }

    public void OnOpenAttrDetail()
    {
        // Clears old rows before adding, so repeated calls do not stack duplicates; values are
        // rounded with f0 and percent stats get a % suffix.
        Utils.ClearChildren(_attr_detail_parent.transform);
        ShowAttrDetail(Localization.Get("attr_phy_attack"), _cur_hero._charAttribute.Attack().ToString("f0"), false);
        ShowAttrDetail(Localization.Get("attr_magic_attack"), _cur_hero._charAttribute.Attack_magic().ToString("f0"), false);
        ShowAttrDetail(Localization.Get("attr_phy_def"), _cur_hero._charAttribute.Def().ToString("f0"), false);
        ShowAttrDetail(Localization.Get("attr_magic_def"), _cur_hero._charAttribute.Def_magic().ToString("f0"), false);
        // Only the hero with _char_index 11 gets the max bullet row.
        if (_cur_hero._char_index == 11)
            ShowAttrDetail(Localization.Get("attr_max_bullet"), _cur_hero._charAttribute.Max_bullet().ToString("f0"), false);
        ShowAttrDetail(Localization.Get("attr_speed"), _cur_hero._charAttribute.Speed().ToString("f0"), false);
        ShowAttrDetail(Localization.Get("attr_phy_double_percent"), _cur_hero._charAttribute.Attack_double_percent().ToString("f0") + "%", false);
        ShowAttrDetail(Localization.Get("attr_phy_double_value"), _cur_hero._charAttribute.Attack_double_value().ToString("f0") + "%", false);
        ShowAttrDetail(Localization.Get("attr_magic_double_percent"), _cur_hero._charAttribute.Attack_magic_double_percent().ToString("f0") + "%", false);
        ShowAttrDetail(Localization.Get("attr_magic_double_value"), _cur_hero._charAttribute.Attack_magic_double_value().ToString("f0") + "%", false);
        ShowAttrDetail(Localization.Get("attr_rate"), _cur_hero._charAttribute.Attack_rate().ToString("f0") + "%", false);
        ShowAttrDetail(Localization.Get("attr_dodge"), _cur_hero._charAttribute.Dodge().ToString("f0") + "%", false);
        // Highlighting thresholds: block and the three damage reductions at 75, magic absorb at
        // 50, and the status effects below at 100.
        ShowAttrDetail(Localization.Get("attr_block"), _cur_hero._charAttribute.Block().ToString("f0") + "%", _cur_hero._charAttribute.Block() >= 75.0f);
        ShowAttrDetail(Localization.Get("attr_poisoning"), _cur_hero._charAttribute.Poisoning().ToString("f0"), false);
        ShowAttrDetail(Localization.Get("attr_hp_steal"), _cur_hero._charAttribute.Steal_hp().ToString("f0") + "%", false);
        ShowAttrDetail(Localization.Get("attr_mana_steal"), _cur_hero._charAttribute.Steal_mp().ToString("f0") + "%", false);
        ShowAttrDetail(Localization.Get("attr_hp_recover"), _cur_hero._charAttribute.Recover_hp().ToString("f0"), false);
        ShowAttrDetail(Localization.Get("attr_mana_recover"), _cur_hero._charAttribute.Recover_mp().ToString("f0"), false);
        ShowAttrDetail(Localization.Get("attr_thorns"), _cur_hero._charAttribute.Thorns_percent().ToString("f0") + "%", false);
        ShowAttrDetail(Localization.Get("attr_magic_abs"), _cur_hero._charAttribute.Abs_Magic().ToString("f0") + "%", _cur_hero._charAttribute.Abs_Magic() >= 50.0f);
        ShowAttrDetail(Localization.Get("attr_phy_reduce"), _cur_hero._charAttribute.Reduce_phy_damage_percent().ToString("f0") + "%", _cur_hero._charAttribute.Reduce_phy_damage_percent() >= 75.0f);
        ShowAttrDetail(Localization.Get("attr_magic_reduce"), _cur_hero._charAttribute.Reduce_magic_damage_percent().ToString("f0") + "%", _cur_hero._charAttribute.Reduce_magic_damage_percent() >= 75.0f);
        ShowAttrDetail(Localization.Get("attr_poisoning_reduce"), _cur_hero._charAttribute.Reduce_poisoning_damage_percent().ToString("f0") + "%", _cur_hero._charAttribute.Reduce_poisoning_damage_percent() >= 75.0f);
        ShowAttrDetail(Localization.Get("attr_mf"), _cur_hero._charAttribute.Mf().ToString("f0"), false);
        ShowAttrDetail(Localization.Get("attr_exp"), _cur_hero._charAttribute.Exp().ToString("f0") + "%", false);
        ShowAttrDetail(Localization.Get("attr_gold"), _cur_hero._charAttribute.Gold().ToString("f0") + "%", false);
        ShowAttrDetail(Localization.Get("attr_stun"), _cur_hero._charAttribute.Stun().ToString("f0") + "%", _cur_hero._charAttribute.Stun() >= 100.0f);
        ShowAttrDetail(Localization.Get("attr_slow"), _cur_hero._charAttribute.Slow().ToString("f0") + "%", _cur_hero._charAttribute.Slow() >= 100.0f);
        ShowAttrDetail(Localization.Get("attr_forbid_magic"), _cur_hero._charAttribute.Forbid_magic().ToString("f0") + "%", _cur_hero._charAttribute.Forbid_magic() >= 100.0f);
        ShowAttrDetail(Localization.Get("attr_blindness"), _cur_hero._charAttribute.Blindness().ToString("f0") + "%", _cur_hero._charAttribute.Blindness() >= 100.0f);
        ShowAttrDetail(Localization.Get("attr_noheal"), _cur_hero._charAttribute.Noheal().ToString("f0") + "%", _cur_hero._charAttribute.Noheal() >= 100.0f);
        ShowAttrDetail(Localization.Get("attr_stone"), _cur_hero._charAttribute.Stone().ToString("f0") + "%", _cur_hero._charAttribute.Stone() >= 100.0f);
        ShowAttrDetail(Localization.Get("attr_sleep"), _cur_hero._charAttribute.Sleep().ToString("f0") + "%", _cur_hero._charAttribute.Sleep() >= 100.0f);
        // Immunities are shown as localized yes or no text and are never highlighted.
        ShowAttrDetail(Localization.Get("attr_immune_stun"), _cur_hero._charAttribute.Immune_stun() ? Localization.Get("common_YES") : Localization.Get("common_NO"), false);
        ShowAttrDetail(Localization.Get("attr_immune_slow"), _cur_hero._charAttribute.Immune_slow() ? Localization.Get("common_YES") : Localization.Get("common_NO"), false);
        ShowAttrDetail(Localization.Get("attr_immune_forbid_magic"), _cur_hero._charAttribute.Immune_forbid_magic() ? Localization.Get("common_YES") : Localization.Get("common_NO"), false);
        ShowAttrDetail(Localization.Get("attr_immune_blindness"), _cur_hero._charAttribute.Immune_blindness() ? Localization.Get("common_YES") : Localization.Get("common_NO"), false);
        ShowAttrDetail(Localization.Get("attr_immune_poisoning"), _cur_hero._charAttribute.Immune_poisoning() ? Localization.Get("common_YES") : Localization.Get("common_NO"), false);
        ShowAttrDetail(Localization.Get("attr_immune_stone"), _cur_hero._charAttribute.Immune_stone() ? Localization.Get("common_YES") : Localization.Get("common_NO"), false);

        Utils.RefreshUIGrid(_attr_detail_parent);
    }

    public void OnClickReborn()
    {
        // Reviving only applies to dead heroes; inside a dream it is refused with a tip.
        if (_cur_hero.IsDead())
        {
            if (DreamControl.Instance.InDream())
            {
                Utils.Instance.ShowTip(Localization.Get("tip_cant_fuhuo"));
            }
            else
            {
                // Same discount formula as the cost shown in ShowHero; the two must stay in step
                // or the label and the charge will differ.
                float cost = Economicystem.GetRecoverHeroGold(_cur_hero._state._level);
                if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.TongLing) > 0.0f)
                    cost = cost * (100.0f - MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.TongLing)) / 100.0f;
                // The cost is truncated to int, so 1499.6 charges 1499; AddGold returns false when
                // the gold cannot be spent, and then nothing else happens.
                if (DataControl.Instance.AddGold(-(int)cost))
                {
                    SoundManager.Instance.PlaySound("interface_coin_change");
                    (_cur_hero as HeroBase).Recover();
                    Utils.Instance.ShowTip("[ffff00]" + _cur_hero.GetName() + "[ffffff] " + Localization.Get("tip_fuhuo"));
                    ShowHeroIndex(_cur_hero._char_index);
                    MapControl.Instance.RefreshMapHeroState();
                }
            }
        }
    }


    public void OnClickUseExpBook()
    {
        // A hero who cannot level up is refused before a book is spent.
        if (!_cur_hero._state.CanLevelUp())
        {
            Utils.Instance.ShowTip(Localization.Get("tip_max_exp"));
            return;
        }
        // AddExpBook(-1) spends one book and returns false when none can be spent, which shows the
        // no-book tip.
        if (DataControl.Instance.AddExpBook(-1))
        {
            _exp_book_count.text = "x" + DataControl.Instance.GetExpBookCount().ToString();
            // Each book gives 20000 exp; AddExp reports whether the hero levelled up, which picks
            // the bar animation below.
            bool levelup = (_cur_hero as HeroBase).AddExp(20000);

            // The effect is placed on the TopParticle layer, tweened from local (20, 125) to
            // (-225, 75) over 0.75 seconds and destroyed after 2 seconds.
            GameObject go = Utils.Instance.QuickInstantiate(_use_expbook_effect, _teaminfo_dlg.transform);
            go.layer = LayerMask.NameToLayer("TopParticle");
            go.transform.localPosition = new Vector3(20, 125, 0);
            iTween.MoveTo(go, iTween.Hash("x", -225, "y", 75, "islocal", true, "time", 0.75f, "easetype", iTween.EaseType.easeInOutSine));
            Destroy(go, 2.0f);
            // New exp as a whole percent of the next level's requirement: 3000 of 12000 gives 25.
            int progress = (int)(100.0f * _cur_hero._state._exp / _cur_hero._state.LevelUpExp());
            if (levelup)
            {
                // On level up the bar first fills from its current width to 100 in 0.25 seconds,
                // then a second tween delayed 0.25 seconds grows it from 0 to the new percent; the
                // start value is uvRect width times 100, the 0–100 scale OnExpWidthUpdate divides
                // back down.
                iTween.ValueTo(this.gameObject, iTween.Hash("from", _exp_bar.uvRect.size.x * 100.0f, "to", 100, "time", 0.25f, "easetype", iTween.EaseType.easeInOutSine, "onupdate", "OnExpWidthUpdate"));
                iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", progress, "time", 0.25f, "delay", 0.25f, "easetype", iTween.EaseType.easeInOutSine, "onupdate", "OnExpWidthUpdate"));
                // RefreshHeroState runs only after both 0.25 second tweens, so it does not set the
                // bar before they play; Invoke and the iTween onupdate go by method name, so
                // renaming RefreshHeroState or OnExpWidthUpdate breaks them silently.
                Invoke("RefreshHeroState", 0.5f);
                // A level up can change which skills are learnable, so the skill items are rebuilt
                // the same way ShowHero builds them.
                _skill_point.text = _cur_hero._state._skill_point.ToString();
                _skill_items.Clear();
                Utils.ClearChildren(_skill_item_parent.transform);
                for (int i = 0; i < _cur_hero._skillTree._skillList.Count; ++i)
                {
                    GameObject obj = Utils.Instance.QuickInstantiate(_skill_item_obj, _skill_item_parent.transform);
                    SkillItemControl ctrl = obj.GetComponent<SkillItemControl>();
                    ctrl.Setup(_cur_hero._skillTree._skillList[i], i, _cur_hero._state._skill_point > 0 && (_cur_hero._skillTree._skillList[i].GetCurrentLearnLevel() <= _cur_hero._state._level) && (_cur_hero._skillTree._skillList[i]._currentLevel < _cur_hero._skillTree._skillList[i]._maxLevel));
                    _skill_items.Add(ctrl);

                }
                Utils.RefreshUIGrid(_skill_item_parent);
            }
            else
            {
                // Without a level up only the exp text and bar change, so the full state refresh
                // is skipped.
                if (_cur_hero._state.CanLevelUp())
                    _exp.text = "EXP:" + _cur_hero._state._exp.ToString("f0") + "/" + _cur_hero._state.LevelUpExp().ToString("f0");
                else
                    _exp.text = "EXP: [ffdd00]MAX";
                // Slides the bar from its current width to the new percent over 0.5 seconds.
                iTween.ValueTo(this.gameObject, iTween.Hash("from", _exp_bar.uvRect.size.x * 100.0f, "to", progress, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine, "onupdate", "OnExpWidthUpdate"));
            }
        }
        else
        {
            Utils.Instance.ShowTip(Localization.Get("tip_no_expbook"));
        }
    }

    private void OnExpWidthUpdate(float value)
    {
        // Receives iTween values on a 0–100 scale and converts them to the 0–1 fraction the bar
        // takes.
        Utils.SetUITexturePercent(_exp_bar, value / 100.0f);
    }

    public void OnClickShowHeroDetail()
    {
        // Guards against a click before any hero has been shown.
        if (_cur_hero == null)
            return;
        _hero_detail_title.text = _cur_hero.GetName();
        _hero_detail_img.mainTexture = _cur_hero._img;
        _hero_detail_dlg.SetActive(true);
    }

    public void OnClickCloseHeroDetail()
    {
        _hero_detail_dlg.SetActive(false);
    }

    public void RefreshCurHero()
    {
        // Attributes are recalculated first, then the panel redraws whatever hero is at the stored
        // show position in the rebuilt order.
        _cur_hero.ResetAttribute();
        ShowHero(_cur_show_index);
    }

    public void OnClickOpenAutoCastSetting()
    {
        _auto_battle_skill_items.Clear();
        Utils.ClearChildren(_auto_battle_skill_item_parent.transform);
        // The first row is always the basic attack: no skill object, index 100 and the hero's
        // basic attack icon, the same index RefreshAutoBattleSkill treats as the basic attack.
        GameObject obj = Utils.Instance.QuickInstantiate(_auto_battle_skill_item_obj, _auto_battle_skill_item_parent.transform);

        SkillItemControl first_ctrl = obj.GetComponent<SkillItemControl>();
        first_ctrl.Setup(null, 100, false);
        first_ctrl.SetIcon((_cur_hero as HeroBase).GetBasicAtkIcon());
        _auto_battle_skill_items.Add(first_ctrl);


        for (int i = 0; i < _cur_hero._skillTree._skillList.Count; ++i)
        {
            // Only Active or Manual skills that have been learned (level above 0) are listed, each
            // keeping its index in the full skill list.
            if (_cur_hero._skillTree._skillList[i]._castType == SkillBase.SkillCastType.Active || _cur_hero._skillTree._skillList[i]._castType == SkillBase.SkillCastType.Manual)
            {
                if (_cur_hero._skillTree._skillList[i]._currentLevel <= 0)
                    continue;
                GameObject skill_item_obj = Utils.Instance.QuickInstantiate(_auto_battle_skill_item_obj, _auto_battle_skill_item_parent.transform);
                SkillItemControl ctrl = skill_item_obj.GetComponent<SkillItemControl>();

                ctrl.Setup(_cur_hero._skillTree._skillList[i], i, _cur_hero._state._skill_point > 0 && (_cur_hero._skillTree._skillList[i].GetCurrentLearnLevel() <= _cur_hero._state._level) && (_cur_hero._skillTree._skillList[i]._currentLevel < _cur_hero._skillTree._skillList[i]._maxLevel));
                // Rows stack 84 units apart by count so far: the first skill row, after the basic
                // attack row, sits at y = -84 and the next at -168.
                skill_item_obj.transform.localPosition = new Vector3(0, - 84 * _auto_battle_skill_items.Count, 0);
                _auto_battle_skill_items.Add(ctrl);
            }
        }
        // The slot icons are filled before the dialog is shown so it opens with the saved order.
        RefreshAutoBattleSkill();
        _auto_cast_setting_dlg.SetActive(true);
    }

    public void OnClickCloseAutoCastSetting()
    {
        _auto_cast_setting_dlg.SetActive(false);
    }

    private void RefreshAutoBattleSkill()
    {
        // All slots are cleared to index -1 with no icon, then the first _skillOrder.Count slots
        // are filled; the order must not be longer than _autobattle_skills.
        foreach (AutoBattleSkillIconControl ctrl in _autobattle_skills)
        {
            ctrl.Setup(-1,null);
        }
        for (int i = 0; i < _cur_hero._skillTree._skillOrder.Count; ++i)
        {
            int index = _cur_hero._skillTree._skillOrder[i];
            // Index 100 stands for the basic attack; any other index selects a skill list entry
            // whose icon is loaded from Resources under Skills/.
            if (index == 100)
                _autobattle_skills[i].Setup(index, (_cur_hero as HeroBase).GetBasicAtkIcon());
            else
                _autobattle_skills[i].Setup(index, Resources.Load<Texture2D>("Skills/" + _cur_hero._skillTree._skillList[index].GetIconName()));
        }
    }

    public void AddSkillToAutoBattle(SkillItemControl skill)
    {
        // The skill tree decides whether there is a free slot for the skill; only an accepted
        // change is saved and redrawn, otherwise a tip is shown.
        if(_cur_hero._skillTree.AddAutoBattleSkill(skill._index))
        {
            DataControl.Instance.SaveHeroState(_cur_hero._char_index, false);
            RefreshAutoBattleSkill();
        }
        else
        {
            Utils.Instance.ShowTip(Localization.Get("tip_novalid_autoslot"));
        }
    }

    public void RemoveAutoBattleSkill(AutoBattleSkillIconControl skillicon)
    {
        int index = -1;
        // Finds which slot the clicked icon is; an icon that is not one of the slots leaves index
        // at -1 and nothing is removed.
        for(int i = 0; i < _autobattle_skills.Length;++i)
        {
            if(_autobattle_skills[i] == skillicon)
            {
                index = i;
            }
        }
        if(index != -1)
        {
            // Removal is by slot position in the order, not by skill index.
            _cur_hero._skillTree.RemoveAutoBattleSkill(index);
        }
        // The hero state is saved and icons redrawn even when no slot matched.
        DataControl.Instance.SaveHeroState(_cur_hero._char_index, false);
        RefreshAutoBattleSkill();
    }
}
