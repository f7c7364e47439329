/*
 * Runs the dream mode, a run of generated floors counted by _currentIndex. ConfirmGoToDream and
 * OnConfirmChooseMap choose the starting floor. RefreshDreamMap fills a floor's enemies, buffers
 * and chest, either by random generation or, after LoadDream, from the saved EnemyInfo and
 * BufferInfo lists. OnKillEnemy marks kills, unlocks buffers, shows the last enemy or the chest,
 * and moves to the next floor. SaveDream turns the same state back into JSON. ShowDreamDeadResult
 * ends a run: it updates the records and, with the XingMengLingDang HuFu, uses that HuFu up and
 * leaves the dream instead of dying.
 */
using UnityEngine;
using System.Collections.Generic;

public class DreamControl : MonoBehaviour {


    /// <summary>
    /// Offsets for saved enemy index lists. A value of 20000 or more means _dreamBoss, 10000 to
    /// 19999 means _allBossObjs[value-10000], and below 10000 means _allEnemyObjs[value]. For
    /// example, 10002 is restored as boss object 2.
    /// </summary>
    private const int bossExtraIndex = 10000;
    private const int dreamBossExtraIndex = 20000;
    /// <summary>
    /// Set in the constructor, so it holds the most recently constructed DreamControl.
    /// </summary>
    public static DreamControl Instance;

    /// <summary>
    /// True after a floor is generated fresh and false after one is restored from saved data; it is
    /// set at the start of each RefreshDreamMap branch.
    /// </summary>
    public bool _firstLoad = true;

    /// <summary>
    /// First floor of a new run, copied into _currentIndex by ResetDreamMapIndex and set by
    /// OnConfirmChooseMap.
    /// </summary>
    public int _startLevel = 1;

    /// <summary>
    /// Buffer types read by LoadDream, used only while restoring a floor; pairing with map controls
    /// is by list order.
    /// </summary>
    List<BufferInfo> _bufferInfos = new List<BufferInfo>();
    /// <summary>
    /// One entry per map enemy group for the current floor, keyed by _pos. SaveDream writes it and
    /// OnKillEnemy marks entries dead.
    /// </summary>
    List<EnemyInfo> _enemyInfos = new List<EnemyInfo>();

    /// <summary>
    /// Prefab tables indexed by the numbers stored in EnemyInfo._enemyIndexs, so their order must
    /// stay stable for saves to restore the same enemies.
    /// </summary>
    public List<GameObject> _allEnemyObjs = new List<GameObject>();
    public List<GameObject> _allBossObjs = new List<GameObject>();

    List<MapBufferControl> _bufferControls;
    /// <summary>
    /// Saved description of one enemy group: the picked prefab indexes, which of them fill each
    /// slot, its rare skill and whether it is dead.
    /// </summary>
    public class EnemyInfo{

        public MapEnemyControl.MapEnemyType _type;
        public int _skillIndex;
        public List<int> _enemyIndexs;
        /// <summary>
        /// Each value is an index into the group's _enemy_objs list, not a map position.
        /// </summary>
        public List<int> _enemyPositions;
        public Vector2 _pos;
        public bool _isdead;
    }
    public class BufferInfo {
        public MapBuffer.MapBufferType _type;
        public Vector2 _pos;
    }
    /// <summary>
    /// The floor's chest, taken from the first entry of the chests list in RefreshDreamMap.
    /// </summary>
    MapDreamChestControl _chest;
    /// <summary>
    /// Chest-opened flag read by LoadDream and applied to the chest when the floor is restored.
    /// </summary>
    bool _chestisopen;
    /// <summary>
    /// Set by LoadDream so the next RefreshDreamMap restores instead of generating; cleared after
    /// the restore and by ResetDreamMapIndex.
    /// </summary>
    bool _loadFromData;
    /// <summary>
    /// Once set, six-star rolls stop taking the fixed-equipment path for the rest of the run; it is
    /// saved and loaded with the dream.
    /// </summary>
    bool _gotMaxRedEquip;
    int _killedCount;
    public DreamControl() {
        Instance = this;
    }

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    bool _inDream = false;
    public bool InDream(){
        return _inDream;
    }
    /// <summary>
    /// Clears map buffers before saving so the saved dream state is taken after they are gone.
    /// </summary>
    public void LeaveDream(){
        _inDream = false;
        MapBufferManager.GetInstance().ClearBuffer();
        DataControl.Instance.SaveDream();
    }

    public GameObject _goto_dream_dlg;
    public EnvironmentControl _environment;

    public GameObject _dream_dead_dlg;
    public UILabel _dream_dead_title;
    public UILabel _dream_dead_level_count;
    public UILabel _dream_dead_kill_count;
    public GameObject _dream_dead_new_record;

    public GameObject _dream_dead_wake_btn;
    public GameObject _dream_dead_over_btn;

    public GameObject _dreamBoss;
    public GameObject _dream_goto_level_dlg;
    public UILabel[] _dream_goto_level_lb;

    public GameObject[] _dream_goto_level_sel;

    /// <summary>
    /// Refuses with a tip while already in a dream; otherwise opens the confirm dialog and hides
    /// the map move buttons until it closes.
    /// </summary>
    public void ShowGoToDreamDlg() {
        if (_inDream) {
            Utils.Instance.ShowTip(Localization.Get("tip_in_dream"));
        } else {
            _goto_dream_dlg.SetActive(true);
            TouchControl.Instance.ShowMapMoveBtns(false);
        }
	}

    /// <summary>
    /// Picks the flow from the best recorded floor. Up to 10, it enters at once with the current
    /// _startLevel. From 11 to 20, it offers floor 1 or 11. Above 20, it offers floor 1 and the
    /// starts of the two latest decades, preselecting the later one.
    /// </summary>
    public void ConfirmGoToDream(){
        _goto_dream_dlg.SetActive(false);
        int maxLevel = DataControl.GetDreamRecord_Level();
        if (maxLevel <= 10) {
            _dream_goto_level_dlg.SetActive(false);
            MapControl.Instance.GoToDream();
        } else if (maxLevel > 10 && maxLevel <= 20) {
            _dream_goto_level_dlg.SetActive(true);
            // Selector 1 is preselected and the third option is hidden, since only floors 1 and 11
            // are offered.
            _dream_goto_level_lb[1].text = string.Format(Localization.Get("ui_choose_dream_level_x"),11);
            _dream_goto_level_lb[2].transform.parent.gameObject.SetActive(false);

            _dream_goto_level_sel[0].SetActive(false);
            _dream_goto_level_sel[1].SetActive(true);
        } else if (maxLevel > 20) {
            _dream_goto_level_dlg.SetActive(true);
            // Start of the decade before the record's. For a record of 35: (34/10-1)*10+1 = 21,
            // and the next line gives (34/10)*10+1 = 31.
            _dream_goto_level_lb[1].text = string.Format(Localization.Get("ui_choose_dream_level_x"), ((maxLevel-1)/10-1)*10+1);
            _dream_goto_level_lb[2].text = string.Format(Localization.Get("ui_choose_dream_level_x"), ((maxLevel-1)/10)*10+1);
            _dream_goto_level_lb[2].transform.parent.gameObject.SetActive(true);

            _dream_goto_level_sel[0].SetActive(false);
            _dream_goto_level_sel[1].SetActive(false);
            _dream_goto_level_sel[2].SetActive(true);
        }
    }
    public void CancelGoToDream(){
        _goto_dream_dlg.SetActive(false);
        TouchControl.Instance.ShowMapMoveBtns(true);
    }
    int _currentIndex;
    public int _levelRatio = 10;
    /// <summary>
    /// Starts a fresh run: resets kills and the fixed-equipment flag, forces generation rather than
    /// restore, and puts the index at _startLevel.
    /// </summary>
    public void ResetDreamMapIndex(){
        _killedCount = 0;
        _gotMaxRedEquip = false;
        _loadFromData = false;
        _currentIndex = _startLevel;
    }

    public int GetCurrentIndex() {
        return _currentIndex;
    }

    public int GetKilledCount() {
        return _killedCount;
    }

    /// <summary>
    /// Saves, then advances one floor and loads the next dream map.
    /// </summary>
    public void OnOpenChest(){

        DataControl.Instance.SaveDream();
        _currentIndex++;
        StartCoroutine(MapControl.Instance.GoToCurrentDreamMap(true));
    }

    /// <summary>
    /// Called when a map enemy group is defeated, with _enemys as the enemy list passed in. It
    /// records the kill, unlocks any buffer on the same tile, then either reveals the last enemy,
    /// fills and shows the chest, or advances straight to the next floor.
    /// </summary>
    public void OnKillEnemy(MapEnemyControl enemy,List<MapEnemyControl> _enemys){
        // During a floor just restored from data, kill bookkeeping and saving are skipped.
        if (!_loadFromData) {
            foreach(EnemyInfo info in _enemyInfos){
                // Enemies are matched by tile position. A second report for an already dead entry
                // returns at once, so the kill count never goes up twice for the same group.
                if (info._pos == enemy._pos) {
                    if (!info._isdead) {
                        _killedCount++;
                        info._isdead = true;
                    }else{
                        return;
                    }
                    break;
                }
            }
            DataControl.Instance.SaveDream();
        }
        // enable buffer
        foreach (MapBufferControl control in _bufferControls) {
            // Buffers placed on an enemy's tile start inactive and locked, and become usable once
            // that enemy dies.
            if (enemy._pos == control._pos) {
                if (control._mapBuffer != null) {
                    control.gameObject.SetActive(true);
                    control._mapBuffer._lock = false;
                }
            }
        }

        // While more than one enemy remains, nothing else happens. With one left on a floor that
        // is a multiple of 5, that enemy, hidden by RefreshDreamMap, is shown instead of the
        // chest. Otherwise the floor is cleared.
        bool showChest = false;
        if (_enemys.Count > 1) {
            showChest = false;
        } else {
            if (_enemys.Count == 1 && _currentIndex%5 == 0) {
                showChest = false;
                _enemys[0].gameObject.SetActive(true);
            } else {
                showChest = true;
            }
        }
       
        if (showChest) {

            // If the chest has already been opened, the code falls through to advance the floor.
            if (_chest._is_opened == false) {

                int index = _currentIndex;
                // Only floors divisible by 5 or 3 get a chest; for floor 15, both the equipment
                // and the currency rewards apply.
                if (index%5 == 0 || index%3 == 0) {
                    if (_chest != null) {
                        _chest.gameObject.SetActive(true);
                        if (index%5 == 0) {
                            _chest._award_equips = new List<Equipment>();
                            // Reward level: floor 15 gives (int)22.5+20 = 42 with 4 items, and
                            // floor 20, a multiple of 10, gives 20*2+20 = 60 with 6 items.
                            int level = (int)(index * 1.5f) + 20;
                            int count = 4;
                            if (index%10 == 0) {
                                count = 6;
                                level = index * 2 + 20;
                            }
                            for (int i = 0; i < count; i++) {
                                Equipment equip = null;
                                // Random.Range with ints excludes the upper bound, so value is 0
                                // to 9: 10% six-star, 20% five-star, 30% four-star, 40%
                                // three-star.
                                int value = Random.Range(0,10);
                                int star = 1;
                                if (value < 1) {
                                    star = 6;
                                } else if (value < 3) {
                                    star = 5;
                                } else if (value < 6) {
                                    star = 4;
                                } else if (value < 10) {
                                    star = 3;
                                }
                                // A six-star roll while GetZhoumu() is below 1 and the flag is
                                // unset tries a fixed equipment for the level. The flag is set
                                // once the level reaches DataControl._maxLevel. A null result
                                // falls back to the normal generator below.
                                if (DataControl.Instance.GetZhoumu() < 1 && !_gotMaxRedEquip && star == 6) {
                                    equip = EquipmentGenerator.GetInstance().GeneratorFixedEquipmentByLevel(level);
									if (level >= DataControl.Instance._maxLevel) {
										_gotMaxRedEquip = true;
									}
                                }
                                if (equip == null) {
                                    // The first item of each chest is always generated with the
                                    // Guard_Weapon type; the rest use any type.
                                    if (i == 0) {
                                        equip = EquipmentGenerator.GetInstance().GeneratorWithTypeStar(level, star, Equipment.EquipmentType.Guard_Weapon);
                                    } else {
                                        equip = EquipmentGenerator.GetInstance().GeneratorWithStar(level, star);
                                    }
                                }
                                equip._isnew = true;
                                _chest._award_equips.Add(equip);
                            }
                            // On multiples of 10, a GuardianSpirit is added with a chance of the
                            // floor number in percent, capped at 50; floor 20 gives 20%.
                            if (index%10 == 0 ) {
								int ratio = Mathf.Min(50,index);
								if (ratio > Random.Range(0,100)) {
									GuardianSpirit guard = GuardianSpirit.Generat();
									_chest._guard = guard;
								}
                            }
							// From floor 30, a 1% roll, or _test_all_skill, adds one of seven
							// fixed equipment ids chosen evenly.
							if (index >= 30 && (1 > Random.Range(0,100) || DataControl.Instance._test_all_skill)) {
								int value = Random.Range(0,7);
								int equipindex = 2003;
								if (value == 1) {
									equipindex = 2007;
								} else if (value == 2) {
									equipindex = 2011;
								} else if (value == 3) {
									equipindex = 1105;
								} else if (value == 4) {
									equipindex = 1106;
								} else if (value == 5) {
									equipindex = 1107;
								} else if (value == 6) {
									equipindex = 1108;
								}
								Equipment secrectEquip = EquipmentGenerator.GetInstance().GeneratorFixedEquipmentById(equipindex);
								secrectEquip._isnew = true;
								_chest._award_equips.Add(secrectEquip);
							}
                        }
                        if (index%3 == 0) {
                            // Diamonds are 1 to 7, plus 100 on a 1% roll. The experience book is
                            // 2*min(100, 1+index/15), so floor 30 gives 6.
                            _chest._diamond = Random.Range(1,8);
                            if (1 > Random.Range(0,100)) {
                                _chest._diamond += 100;
                            }
                            _chest._gold = Economicystem.GetChestGold(index+20);
                            _chest._expBook = 2*Mathf.Min(100,1+index/15);
                        }
                        // Returns with the chest shown, so the floor advance waits for
                        // OnOpenChest.
                        return;
                    }
                }
            }
            // No chest to show: go on to the next floor directly.
            _currentIndex++;
            StartCoroutine(MapControl.Instance.GoToCurrentDreamMap(true));
        }
    }

    void GeneratorPotion() {

    }

    /// <summary>
    /// Scales a boss by floor. At floor 50, the attribute ratio is 1+50/50 = 2, damage reduction is
    /// 50 (capped at 75), there are min(10,5) = 5 random active skills, and min(12,2) = 2 passive
    /// skills. Each skill prefab is instantiated under the enemy and added to its skill list.
    /// </summary>
    public void InitDreamBossSkill(CharBase enemy){

        enemy._p2AttrRatio = 1f + _currentIndex/50f;
        enemy._p2ReduceDamage = Mathf.Min(75f, _currentIndex);
        int cnt = Mathf.Min(10, _currentIndex/10);
        for (int i = 0; i < cnt; i++) {
            GameObject skill = BossRandomSkillManager.Instance.GetOneActiveSkill();
            skill = Utils.Instance.QuickInstantiate(skill, enemy.gameObject.transform);
            enemy._skillTree._skillList.Add(skill.GetComponent<SkillBase>());
        }

        int passivecnt = Mathf.Min(12, _currentIndex/20);
        List<GameObject> passiveSkills = BossRandomSkillManager.Instance.GetPassiveSkills(passivecnt);
        foreach (GameObject skill in passiveSkills) {
            GameObject _skill = Utils.Instance.QuickInstantiate(skill, enemy.gameObject.transform);
            enemy._skillTree._skillList.Add(_skill.GetComponent<SkillBase>());
        }
    }

    /// <summary>
    /// Prepares the current floor. It sets the in-dream flag and music, derives enemy difficulty
    /// and level from _currentIndex, then either restores enemies, buffers and chest from the
    /// loaded info lists or generates them at random and saves. In both cases the last enemy in
    /// _enemys is treated as the boss.
    /// </summary>
    public void RefreshDreamMap(List<MapEnemyControl> _enemys, List<MapBufferControl> bufferControls, List<MapDreamChestControl> chests) {
        _inDream = true;
        SoundManager.Instance.PlayBackGround("dream");
        // Floor 10 gives a ratio of 1.5+0.5 = 2. The level is floor+20 up to floor 40 (60 at 40),
        // then 60+(floor-40)/3, so floor 46 gives 62.
        float ratio = 1.5f + _currentIndex/20f;
        int level = 1;
        if (_currentIndex > 40) {
            level = 60 + (_currentIndex - 40)/3;
        } else {
            level = _currentIndex + 20;
        }

        Debug.Log("ratio: " + ratio + "  level: " + level);

        if ( _enemys.Count > 0) {
            // The boss group starts hidden; OnKillEnemy shows it when it is the only one left on a
            // floor divisible by 5.
            _enemys[_enemys.Count-1].gameObject.SetActive(false);
        }

        if (_loadFromData) {
            _firstLoad = false;
            //chest
            if (chests != null && chests.Count > 0) {
                // The chest's saved opened state is applied, but the chest stays hidden until
                // OnKillEnemy shows it.
                _chest = chests[0];
                _chest.SetState(_chestisopen);
                _chest.gameObject.SetActive(false);
            }
            //Buffer
            _bufferControls = bufferControls;
            MapBufferManager.GetInstance().ClearBuffer();
            // The i-th saved buffer type goes to the i-th control, in list order. Buffers on
            // controls that are inactive start locked until the enemy on that tile is killed.
            for (int i = 0; i < _bufferInfos.Count; i++) {
                MapBuffer buffer = MapBufferManager.GetInstance().AddBufferWithType(_bufferInfos[i]._type);
                if (buffer != null) {
                    _bufferControls[i]._mapBuffer = buffer;
                    if (_bufferControls[i].gameObject.activeSelf == false) {
                        buffer._lock = true;
                    }
                }
            }
            //don't forget clear buffer
            foreach (MapBufferControl b in _bufferControls) {
                // Controls that received no buffer are hidden.
                if (b._mapBuffer == null) {
                    b.gameObject.SetActive(false);
                }
            }

            //Enemys
            for (int s = 0; s < _enemys.Count; s++) {
                // Every group gets this floor's difficulty and level before its saved composition
                // is applied.
                MapEnemyControl control = _enemys[s];
                control._difficultyRatio = ratio;
                control._ememyLevel = level;

                if (s < _enemyInfos.Count) {
                    EnemyInfo info = null;
                    foreach (EnemyInfo i in _enemyInfos) {
                        // The saved entry is found by tile position, not by list order.
                        if (i._pos == control._pos) {
                            info = i;
                            break;
                        }
                    }
                    if (info != null) {
                        if (info._isdead) {
                            // A dead group is removed, and s is stepped back so the loop looks at
                            // the same slot again.
                            MapControl.Instance.DestroyEnemy(control, false);
                            s--;
                        } else {
                            // The boss slot decodes the offset indexes described at the constants,
                            // so dream bosses, bosses and normal enemies each restore from the
                            // right table.
                            if (s == _enemys.Count-1){//boss
                                control._isBoss = true;
                                control._enemy_objs.Clear();
                                for (int i = 0; i < info._enemyIndexs.Count; i++) {

                                    if (info._enemyIndexs[i] >= dreamBossExtraIndex) {
                                        control._enemy_objs.Add(_dreamBoss);
                                    }else if (info._enemyIndexs[i] >= bossExtraIndex) {
                                        control._enemy_objs.Add(_allBossObjs[info._enemyIndexs[i]-bossExtraIndex]);
                                    }else {
                                        control._enemy_objs.Add(_allEnemyObjs[info._enemyIndexs[i]]);
                                    }

                                }
                                control._enemy_positions.Clear();
                                for (int i = 0; i < info._enemyPositions.Count; i++) {
                                    control._enemy_positions.Add(info._enemyPositions[i]);
                                }
                                // The minimum enemy count equals the number of saved slots.
                                control._enemy_min = info._enemyPositions.Count;
                            } else { // normal or rare or  gold 
                                // Type and rare skill come back from the saved skill index.
                                control._type = info._type;
                                control._additionSkill = RareEnemySkillManager.Instance.GetSkillByIndex(info._skillIndex);
                                control._enemy_objs.Clear();
                                for (int i = 0; i < info._enemyIndexs.Count; i++) {

                                    control._enemy_objs.Add(_allEnemyObjs[info._enemyIndexs[i]]);
                                }
                                control._enemy_positions.Clear();
                                for (int i = 0; i < info._enemyPositions.Count; i++) {
                                    control._enemy_positions.Add(info._enemyPositions[i]);
                                }
                                control._enemy_min = info._enemyPositions.Count;
                            }
                        }
                    }
                }
            }
            // The restore happens once; the next refresh generates a new floor.
            _loadFromData = false;
        } else {
            _firstLoad = true;
            //chest
            if (chests != null && chests.Count > 0) {
                _chest = chests[0];
                _chest.gameObject.SetActive(false);
            }
            // buffer
            _bufferControls = bufferControls;

            // A new info list is built in step with _enemys, with one entry per control keyed by
            // its position, so later kills and saves match.
            _enemyInfos = new List<EnemyInfo>();

            MapBufferManager.GetInstance().ClearBuffer();
            // One random buffer per 15 floors, capped by the number of controls; floor 31 gives 2.
            int cnt = _currentIndex/15;
            cnt = Mathf.Min(cnt, _bufferControls.Count);
            for (int i = 0; i < cnt; i++) {
                MapBuffer buffer = MapBufferManager.GetInstance().AddRandomBuffer();
                if (buffer != null) {
                    _bufferControls[i]._mapBuffer = buffer;
                    if (_bufferControls[i].gameObject.activeSelf == false) {
                        buffer._lock = true;
                    }
                }
            }
            //don't forget clear buffer
            foreach (MapBufferControl _buff in _bufferControls) {
                if (_buff._mapBuffer == null) {
                    _buff.gameObject.SetActive(false);
                }
            }

            // enemys

            for (int i = 0; i < _enemys.Count; i++) {
                MapEnemyControl control = _enemys[i];
                EnemyInfo info = new EnemyInfo();
                info._enemyIndexs = new List<int>();
                info._enemyPositions = new List<int>();
                info._pos = control._pos;
                _enemyInfos.Add(info);
                control._difficultyRatio = ratio;
                control._ememyLevel = level;

                if (i == _enemys.Count - 1) { //boss
                    control._isBoss = true;

                    // Group size is min(7, 5+floor/10): floor 12 gives 6, and floor 20 or more
                    // gives 7.
                    int am = Mathf.Min(7, 5+_currentIndex/10);
                    if (_allEnemyObjs.Count > 0 && _allBossObjs.Count > 0) {
                        control._enemy_objs.Clear();
                        //dream boss
                        if (_currentIndex%10 == 0 && _dreamBoss != null) {
                            control._enemy_objs.Add(_dreamBoss);
                            info._enemyIndexs.Add(dreamBossExtraIndex);

                            // cntt is floor/40+1, so floor 80 adds two more bosses picked from the
                            // first min(boss count, floor/20+1) boss prefabs.
                            int cntt = Mathf.Min(_currentIndex/40)+1;
                            for (int j = 1; j < cntt; j++) {
                                int boss = Random.Range(0, Mathf.Min(_allBossObjs.Count, _currentIndex/20+1));
                                control._enemy_objs.Add(_allBossObjs[boss]);
                                info._enemyIndexs.Add(boss +bossExtraIndex);
                            }

                            // Normal members come from prefab indexes in [min, count): count is
                            // min(table size, floor+20) and min is min(29, floor), dropped to 1 on
                            // a 30% roll. Floor 12 draws from 12 to 31.
                            int count = Mathf.Min(_allEnemyObjs.Count, _currentIndex+20);
                            int min = Mathf.Min(29, _currentIndex);
                            if (Random.Range(0,100) < 30) {
                                min = 1;
                            }
                            for (int j = cntt; j < am; j++) {
                                int random = Random.Range(min, count);
                                control._enemy_objs.Add(_allEnemyObjs[random]);
                                info._enemyIndexs.Add(random);
                            }
                        }else {
                            int count = Mathf.Min(_allEnemyObjs.Count, _currentIndex+20);
                            int min = Mathf.Min(29, _currentIndex);
                            if (Random.Range(0,100) < 30) {
                                min = 1;
                            }
                            // The ordinary boss is drawn from the first min(boss count, floor/5+1)
                            // boss prefabs; floor 12 allows the first 3.
                            int boss = Random.Range(0, Mathf.Min(_allBossObjs.Count, _currentIndex/5+1));
                            control._enemy_objs.Add(_allBossObjs[boss]);
                            info._enemyIndexs.Add(boss +bossExtraIndex);
                            for (int j = 1; j < am; j++) {
                                int random = Random.Range(min, count);
                                control._enemy_objs.Add(_allEnemyObjs[random]);
                                info._enemyIndexs.Add(random);
                            }
                        }
                    }
                    // Slot 0 is always the lead object; the other slots pick from objects 1 and
                    // up.
                    control._enemy_positions = new List<int>();
                    control._enemy_positions.Add(0);
                    info._enemyPositions.Add(0);
                    for (int j = 1; j < am; j++) {
                        int random = Random.Range(1, control._enemy_objs.Count);
                        control._enemy_positions.Add(random);
                        info._enemyPositions.Add(random);
                    }
                    control._enemy_min = am;

                } else {
                    // 4% of non-boss groups are Gold and the rest Rare; both get a random rare
                    // skill, saved by its index.
                    int value = Random.Range(0,100);
                    if (value < 4) { // gold
                        control._type = MapEnemyControl.MapEnemyType.Gold;
                        control._additionSkill = RareEnemySkillManager.Instance.GetOneSkill();
                    } else { // rare
                        control._type = MapEnemyControl.MapEnemyType.Rare;
                        control._additionSkill = RareEnemySkillManager.Instance.GetOneSkill();
                    }
                    info._skillIndex = RareEnemySkillManager.Instance.GetIndex(control._additionSkill);
                    info._type = control._type;

                    int am = Mathf.Min(7, 5+_currentIndex/10);
                    if (_allEnemyObjs.Count > 0) {
                        control._enemy_objs.Clear();
                        int count = Mathf.Min(_allEnemyObjs.Count, _currentIndex+20);
                        int min = Mathf.Min(29, _currentIndex);
                        if (Random.Range(0,100) < 30) {
                            min = 1;
                        }
                        for (int j = 0; j < am; j++) {
                            int random = Random.Range(min, count);
                            control._enemy_objs.Add(_allEnemyObjs[random]);
                            info._enemyIndexs.Add(random);
                        }
                    }
                    control._enemy_positions = new List<int>();
                    for (int j = 0; j < am; j++) {
                        // Every slot of a normal group picks any of its objects, lead included.
                        int random = Random.Range(0, control._enemy_objs.Count);
                        control._enemy_positions.Add(random);
                        info._enemyPositions.Add(random);
                    }
                    control._enemy_min = am;
                }
            }

            // The newly generated floor is saved right away.
            DataControl.Instance.SaveDream();
        }

        // The environment changes every 15 floors.
        _environment.RefreshEnvironment(_currentIndex/15);
    }

    /// <summary>
    /// Reads a saved dream into fields and info lists; missing top-level fields keep their current
    /// values. Setting _loadFromData makes the next RefreshDreamMap restore this data instead of
    /// generating.
    /// </summary>
    public void LoadDream(JSONObject json){

        _loadFromData = true;
        if (json.HasField("index")) {
            _currentIndex = (int)json.GetField("index").n;
        }
        if (json.HasField("killedCount")) {
            _killedCount = (int)json.GetField("killedCount").n;
        }
        if (json.HasField("chestisopen")) {
            _chestisopen = json.GetField("chestisopen").b;
        }
        if (json.HasField("gotMaxRedEquip")) {
            _gotMaxRedEquip = json.GetField("gotMaxRedEquip").b;
        }
        if (json.HasField("buffers")) {
            var array = json.GetField("buffers");
            _bufferInfos = new List<BufferInfo>();

            for (int i = 0; i < array.Count; i++) {
                var jsonb = array[i];
                BufferInfo info = new BufferInfo();
                if (jsonb.HasField("type")) {
                    // Buffer positions are read as whole numbers; the restore pairs buffers by
                    // order, not by these positions.
                    info._type = (MapBuffer.MapBufferType)(int)jsonb.GetField("type").n;
                }
                if (jsonb.HasField("posx")) {
                    info._pos.x = (int)jsonb.GetField("posx").n;
                }
                if (jsonb.HasField("posy")) {
                    info._pos.y = (int)jsonb.GetField("posy").n;
                }
                _bufferInfos.Add(info);
            }
        }
        if (json.HasField("enemys")) {
            var array = json.GetField("enemys");
            _enemyInfos = new List<EnemyInfo>();

            for (int i = 0; i < array.Count; i++) {
                JSONObject jsone = array[i];
                EnemyInfo info = new EnemyInfo();
                if (jsone.HasField("type")) {
                    info._type = (MapEnemyControl.MapEnemyType)(int)jsone.GetField("type").n;
                }
                if (jsone.HasField("posx")) {
                    // Enemy positions must equal the map controls' _pos values, because
                    // RefreshDreamMap and OnKillEnemy look entries up by position.
                    info._pos.x = jsone.GetField("posx").n;
                }
                if (jsone.HasField("posy")) {
                    info._pos.y = jsone.GetField("posy").n;
                }
                if (jsone.HasField("skill")) {
                    info._skillIndex = (int)jsone.GetField("skill").n;
                }
                if (jsone.HasField("isdead")) {
                    info._isdead = jsone.GetField("isdead").b;
                }
                // Index and position entries are wrapped objects with "index" and "position"
                // fields, matching what SaveDream writes.
                var _indexArray = jsone.GetField("indexs");
                info._enemyIndexs = new List<int>();

                for (int j = 0; j < _indexArray.Count; j++) {
                    if (_indexArray[j].HasField("index")) {
                        info._enemyIndexs.Add((int)_indexArray[j].GetField("index").n);
                    }
                }

                var _positionArray = jsone.GetField("positions");
                info._enemyPositions = new List<int>();

                for (int j = 0; j < _positionArray.Count; j++) {
                    if (_positionArray[j].HasField("position")) {
                        info._enemyPositions.Add((int)_positionArray[j].GetField("position").n);
                    }
                }
                _enemyInfos.Add(info);
            }
        }
    }
    /// <summary>
    /// Builds the JSON that LoadDream reads back, using the same field names. Buffers are taken
    /// from the live controls, and enemies from _enemyInfos.
    /// </summary>
    public JSONObject SaveDream(){
        JSONObject dream = new JSONObject();
        dream.AddField("index", _currentIndex);
        dream.AddField("chestisopen", _chest._is_opened);
        dream.AddField("gotMaxRedEquip", _gotMaxRedEquip);
        dream.AddField("killedCount", _killedCount);

        JSONObject buffers = new JSONObject(JSONObject.Type.ARRAY);

        // Only controls holding a buffer are written, in control order, which is the order the
        // restore pairs them in.
        foreach (MapBufferControl control in _bufferControls) {
            if (control._mapBuffer != null) {
                JSONObject _buffer = new JSONObject();
                _buffer.AddField("type",(int)control._mapBuffer._type);
                _buffer.AddField("posx",(int)control._pos.x);
                _buffer.AddField("posy",(int)control._pos.y);
                buffers.Add(_buffer);
            }
        }

        dream.AddField("buffers",buffers);


        JSONObject enemys = new JSONObject(JSONObject.Type.ARRAY);
        foreach (EnemyInfo info in _enemyInfos) {
            JSONObject _enemy = new JSONObject();
            _enemy.AddField("type",(int)info._type);
            _enemy.AddField("skill",info._skillIndex);
            _enemy.AddField("posx",(int)info._pos.x);
            _enemy.AddField("posy",(int)info._pos.y);
            _enemy.AddField("isdead",info._isdead);

            JSONObject _indexs = new JSONObject(JSONObject.Type.ARRAY);
            for (int i = 0; i < info._enemyIndexs.Count; i++) {
                JSONObject index = new JSONObject();
                index.AddField("index",info._enemyIndexs[i]);
                _indexs.Add(index);
            }
             _enemy.AddField("indexs",_indexs);

            JSONObject _positions = new JSONObject(JSONObject.Type.ARRAY);
            for (int i = 0; i < info._enemyPositions.Count; i++) {
                JSONObject position = new JSONObject();
                position.AddField("position",info._enemyPositions[i]);
                _positions.Add(position);
            }
             _enemy.AddField("positions",_positions);

            enemys.Add(_enemy);
        }

        dream.AddField("enemys",enemys);

        return dream;
    }

    /// <summary>
    /// Shows the result of a lost dream run. It updates the floor and kill records, showing the
    /// new-record mark if either is beaten. With the XingMengLingDang HuFu it shows the wake button
    /// and clears the dead flag, then uses that HuFu up, recovers the heroes and leaves the dream.
    /// </summary>
    public void ShowDreamDeadResult(){
        _dream_dead_new_record.SetActive(false);
        SoundManager.Instance.PlaySound("interface_popup_small");
        // The title text depends on whether the save version is 1 or lower.
        if (DataControl.GetSaveVersion() <= 1) {
            _dream_dead_title.text = Localization.Get("ui_dream_lost_in_olddream");
        } else {
            _dream_dead_title.text = Localization.Get("ui_dream_lost_in_dream");
        }
        _dream_dead_level_count.text = _currentIndex.ToString() + Localization.Get("ui_score_floor_end");
        _dream_dead_kill_count.text = _killedCount.ToString() + Localization.Get("ui_score_group");

        // The two records are checked separately, so either one alone can show the new-record
        // mark.
        if (_currentIndex > DataControl.GetDreamRecord_Level()) {
            DataControl.Instance.SetDreamRecord_Level(_currentIndex);
            _dream_dead_new_record.SetActive(true);
        }
        if (_killedCount > DataControl.GetDreamRecord_Kill()) {
            DataControl.Instance.SetDreamRecord_Kill(_killedCount);
            _dream_dead_new_record.SetActive(true);
        }

        bool nohuqiao = false;
        if (MapControl.Instance.HasHufu(HuFu.HuFuType.XingMengLingDang)) {
            nohuqiao = true;
            _dream_dead_wake_btn.SetActive(true);
            _dream_dead_over_btn.SetActive(false);
            DataControl.SetDead(false);
        } else {
            _dream_dead_wake_btn.SetActive(false);
            _dream_dead_over_btn.SetActive(true);
        }

        TouchControl.Instance.ShowMapMoveBtns(false);
        _dream_dead_dlg.SetActive(true);
        if (nohuqiao) {
            foreach (HuFuStateControl hufu in MapControl.Instance._hufu_states) {
                // Only the first unlocked slot holding that HuFu type is emptied and saved as 0;
                // the loop stops there.
                if (!hufu._locked && hufu.GetHuFu() != null) {
                    if (hufu.GetHuFu()._type == HuFu.HuFuType.XingMengLingDang) {
                        StartCoroutine(hufu.Setup(null,0));
                        DataControl.Instance.SaveHuFu(0);
                        foreach (HeroBase hero in DataControl.Instance._heros) {
                            hero.Recover();
                        }
                        MapControl.Instance.ShowPlayerBuff(Color.yellow);
                        SoundManager.Instance.PlaySound("sound_eff_impact_heal");
                        break;
                    }
                }
            }
            MapControl.Instance.LeaveDream();
        }
        TouchControl.Instance.ShowMapMoveBtns(false);
    }

    /// <summary>
    /// Wake path: closes the result dialog and gives back map movement.
    /// </summary>
    public void OnClickWake(){
        _dream_dead_dlg.SetActive(false);
        TouchControl.Instance.ShowMapMoveBtns(true);
    }

    /// <summary>
    /// Over path: closes the dialog and hands off to the general death screen.
    /// </summary>
    public void OnClickDead(){
        _dream_dead_dlg.SetActive(false);
        DeadControl.Instance.ShowDeadScreen();
    }

    /// <summary>
    /// The three selectors behave as radio buttons; exactly one is left active.
    /// </summary>
    public void OnClickChooseMapLevel1(){
        _dream_goto_level_sel[0].SetActive(true);
        _dream_goto_level_sel[1].SetActive(false);
        _dream_goto_level_sel[2].SetActive(false);
    }

    public void OnClickChooseMapLevel2(){
        _dream_goto_level_sel[0].SetActive(false);
        _dream_goto_level_sel[1].SetActive(true);
        _dream_goto_level_sel[2].SetActive(false);
    }

    public void OnClickChooseMapLevel3(){
        _dream_goto_level_sel[0].SetActive(false);
        _dream_goto_level_sel[1].SetActive(false);
        _dream_goto_level_sel[2].SetActive(true);
    }

    /// <summary>
    /// Turns the active selector back into a starting floor, using the same formulas as the labels
    /// in ConfirmGoToDream, then enters the dream.
    /// </summary>
    public void OnConfirmChooseMap() {
        int maxLevel = DataControl.GetDreamRecord_Level();
        int selIndex = 0;
        if (_dream_goto_level_sel[0].activeSelf) {
            selIndex = 1;
        } else if (_dream_goto_level_sel[1].activeSelf) {
            // The second selector means floor 11 when the record is 11 to 20, and otherwise the
            // earlier decade start; for a record of 35 that is 21.
            if (maxLevel > 10 && maxLevel <= 20) {
                selIndex = 11;
            } else {
                selIndex = ((maxLevel-1)/10-1)*10+1;
            }
        } else if (_dream_goto_level_sel[2].activeSelf) {
            // The third selector is the latest decade start; for a record of 35 that is 31.
            selIndex = ((maxLevel-1)/10)*10+1;
        }
        _startLevel = selIndex;
        _dream_goto_level_dlg.SetActive(false);
        MapControl.Instance.GoToDream();
    }
}
