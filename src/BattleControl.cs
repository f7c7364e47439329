/*
 * Runs a turn-based battle scene. StartBattle hides the map controls, rebuilds the hero lists,
 * spawns and scales an enemy group from a MapEnemyControl, and starts the StartBattleAsyc
 * coroutine. On a hero's turn, WaitChooseAction either lets auto-battle act or shows the action
 * bar and polls until OnActionSelected supplies a choice. Queued manual skills are played by
 * CastAllManualSkill. CheckWinLoss prunes dead characters from the live lists and launches Win or
 * Loss, which animate the battle away and hand rewards, tombstones or the dead screen back to the
 * map. The static Instance, the hero and enemy lists, _killedCount and _inBattle are the state
 * these steps share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class BattleControl : MonoBehaviour {
    /// <summary>
    /// Assigned in the constructor, so it refers to the most recently constructed BattleControl;
    /// other classes reach the battle through it.
    /// </summary>
    public static BattleControl Instance;

    /// <summary>
    /// Whole party. Each battle rebuilds the active lists from it, and an enemy level of -1 copies
    /// _heros[0]'s level, so it must hold at least one hero when a battle starts.
    /// </summary>
    public List<CharBase> _heros = new List<CharBase>();
    /// <summary>
    /// Heroes still standing in the current battle. CheckWinLoss and CastAllManualSkill remove dead
    /// ones, and FuhuoHero and ExchangeHero add heroes back.
    /// </summary>
    private List<CharBase> _battle_heros = new List<CharBase>();
    /// <summary>
    /// Every hero that entered this battle, dead or alive. It is never pruned mid-battle, so
    /// CheckSkillCanCast scans it to find a dead hero for Fuhuo-type skills.
    /// </summary>
    public List<CharBase> _this_battle_heros = new List<CharBase>();
    /// <summary>
    /// Enemies still alive, pruned the same way as _battle_heros; FuhuoEnemy re-adds dead ones.
    /// </summary>
    private List<CharBase> _enemys = new List<CharBase>();

	/// <summary>
	/// When set, the next CheckWinLoss declares a win however many enemies remain.
	/// </summary>
	public bool _debug_direct_win;
    /// <summary>
    /// When set, CheckWinLoss takes the loss path even if heroes remain, and Loss treats it like a
    /// full wipe.
    /// </summary>
    public bool _debug_direct_loss;
	public bool _debug_never_dead;

    /// <summary>
    /// Manual skills waiting to be cast, at most one per character; filled by CastManualSkill and
    /// drained by CastAllManualSkill.
    /// </summary>
    private Dictionary<CharBase, SkillBase> _ready_cast_manual_skills = new Dictionary<CharBase, SkillBase>();

    private bool _escape;

    public bool _noManaCost;

    public BattleAwardControl _battle_award;

    public GameObject _battle_all;
    public Transform _enemy_parent;
    public Transform _hero_parent;
    public GameObject _enemy_obj;
	/// <summary>
	/// Enemies removed as dead during this battle. Win caps it at 7 and multiplies exp, gold and
	/// Gold-type diamonds by it.
	/// </summary>
	private int _killedCount;
    public int _actionFrame;

    /// <summary>
    /// The map enemy that started this battle. Win reads its reward settings and writes the
    /// computed _exp and _gold back into it.
    /// </summary>
    private MapEnemyControl _cur_enemy;

    /// <summary>
    /// Gates the per-frame damage display in Update. It is true from StartBattle until Win or Loss
    /// finishes its first one-second wait.
    /// </summary>
    public bool _inBattle;
    public int _fuhuoTimes;
    public int _tibuTimes;
    
    public  Transform _enemy_center;
    public  Transform _hero_center;

    public GameObject _battle_actionbar;
    public BattleActionControl[] _battle_actions;

    public Texture2D _action_normal_attack;

    /// <summary>
    /// Polled by WaitChooseAction's loop; OnActionSelected or auto-battle clears it.
    /// </summary>
    private bool _waiting_action;
    /// <summary>
    /// A null value means the hero performs no action this turn, which is how Escape ends a turn.
    /// </summary>
    private BattleActionControl _selected_action;

    public UIWidget _autobattle_bg;
    public UILabel _autobattle_lb;
    /// <summary>
    /// Loaded from DataControl in Start and flipped by OnClickAutoBattle. It is read both before
    /// and during the action wait.
    /// </summary>
    private bool _is_autobattle;
    public GameObject _p2_effect;
    public UITexture _cur_action_hero_icon;
    public UILabel _cur_action_hero_hp;
    public UILabel _cur_action_hero_mp;
    public UILabel _cur_action_hero_rage;

    public UITexture _basic_atk_icon;

    /// <summary>
    /// On a hardcore save that is already marked dead, the dead screen is shown as soon as the
    /// scene starts.
    /// </summary>
    void Start() {

        if (DataControl.IsHardCore() && DataControl.IsDead()) {
            DeadControl.Instance.ShowDeadScreen();
        }

        _is_autobattle = DataControl.Instance.GetIsAutoBattle();
        RefreshAutoBattleBtnState();
    }

    public List<CharBase> GetBattleHeros() {
        return _battle_heros;
    }

    public List<CharBase> GetBattleEnemys(){
        return _enemys;
    }

    /// <summary>
    /// Instance is set here rather than in Awake, so it exists as soon as Unity constructs the
    /// component.
    /// </summary>
    public BattleControl() {
        Instance = this;
    }

    /// <summary>
    /// Only characters in the live lists get their damage display refreshed, so removed dead
    /// characters stop updating.
    /// </summary>
    void Update() {
        if (_inBattle) {
            foreach (CharBase hero in _battle_heros) {
                hero.UpdateDmageShow(false);
            }
            foreach (CharBase enemy in _enemys) {
                enemy.UpdateDmageShow(false);
            }
        }
    }

    // start a new battle
    public void StartBattle(MapEnemyControl enemy) {
        // Map hero state and move buttons are hidden for the whole battle; Loss and OnBattleEnd
        // show them again.
        MapControl.Instance.ShowMapHeroState(false);
        TouchControl.Instance.ShowMapMoveBtns(false);

		_cur_enemy = enemy;
        
		_battle_all.SetActive(true);
		
		// Heroes are reset and queued manual skills cleared before the new enemies spawn, so
		// nothing from the previous battle reaches the new battle loop.
		ResetHeros();
        LoadEnemy(enemy);
        
        _inBattle = true;
        _fuhuoTimes = 0;
        _tibuTimes = 0;

		_actionFrame = 0;

        // The turn loop runs in StartBattleAsyc, started only after all per-battle counters above
        // are reset.
        StartCoroutine(StartBattleAsyc());
    }

    public void FuhuoEnemy(float hpRatio) {
        // Scans the children of _enemy_parent rather than _enemys, because dead enemies have
        // already been removed from _enemys. Each dead one is given hpRatio through Fuhuo and
        // appended again.
        CharBase[] charBases = _enemy_parent.GetComponentsInChildren<CharBase>();
        foreach (CharBase charBase in charBases) {
            if (charBase.IsDead()) {
                charBase.Fuhuo(hpRatio, true);
                _enemys.Add(charBase);
            }
        }
    }

    public void FuhuoHero(CharBase hero, float hpRatio) {
        // Only a dead hero is processed, so calling this on a live hero cannot add it to
        // _battle_heros a second time.
        if (hero.IsDead()) {
            hero.Fuhuo(hpRatio, false);
            _battle_heros.Add(hero);
        }
    }

    void LoadEnemy(MapEnemyControl mapenemy) {
		_killedCount = 0;
        _enemys.Clear();

        // GetComponentsInChildren also returns _enemy_parent's own transform and all nested
        // descendants, so the parent is skipped. Destroy takes effect at the end of the frame.
        Transform[] children = _enemy_parent.GetComponentsInChildren<Transform>();
        foreach (Transform child in children) {
            if (child != _enemy_parent) {
                Destroy(child.gameObject);
            }
        }

        // Maps spawn order to a formation slot: the first enemy goes to slot 6, the second to slot
        // 1, and so on. With nine entries, enemyCount must not exceed nine.
        int[] enemylayout = new int[]{6, 1, 2, 5, 7, 0, 3, 4, 8 };

		int zhoumu = DataControl.Instance.GetZhoumu();

        // On a zhoumu above zero, ordinary non-dream groups are padded to at least seven positions
        // and forced to spawn at least seven. A single entry [3] becomes seven 3s, and [2,5,4]
        // gets four 5s appended. Because the MapEnemyControl's own list is extended, later battles
        // with the same object see the padded list.
        if (!mapenemy._isBoss && !DreamControl.Instance.InDream()) {
            if (zhoumu > 0 && mapenemy._enemy_positions.Count > 0) {
                mapenemy._enemy_min = 7;
                if (mapenemy._enemy_positions.Count == 1) {
                    for (int i = 0; i < 6; i++) {
                        mapenemy._enemy_positions.Add(mapenemy._enemy_positions[0]);
                    }
                }
                else if (mapenemy._enemy_positions.Count < 7 && mapenemy._enemy_positions.Count > 1) {
                    int count = mapenemy._enemy_positions.Count;
                    for (int i = 0; i < 7 - count; i++) {
                        mapenemy._enemy_positions.Add(mapenemy._enemy_positions[1]);
                    }
                }
            }
        }

        // Clamps the minimum to the list size so the random range below is never inverted.
        mapenemy._enemy_min = Mathf.Min(mapenemy._enemy_positions.Count, mapenemy._enemy_min);

        // Integer Random.Range excludes the upper bound, so the +1 makes the count inclusive. With
        // a minimum of 2 and 4 positions, 2 to 4 enemies spawn.
        int enemyCount = UnityEngine.Random.Range(mapenemy._enemy_min, mapenemy._enemy_positions.Count + 1);
        
        for (int i = 0; i < enemyCount; ++i) {
            int objIndex = mapenemy._enemy_positions[i];
            // Position entries are indices into _enemy_objs, and out-of-range ones are skipped.
            // The formation slot for that i is then left empty.
            if (objIndex < mapenemy._enemy_objs.Count && objIndex >= 0) {
                GameObject enemyGo = Instantiate(mapenemy._enemy_objs[objIndex]) as GameObject;
                enemyGo.transform.parent = _enemy_parent;
                // The transform.parent setter keeps world scale, so localScale is reset to one to
                // match the parent's space.
                enemyGo.transform.localScale = Vector3.one;
                
                CharBase enemyChar = enemyGo.GetComponent<CharBase>();

                enemyChar._basicAttrRatio = mapenemy._difficultyRatio;
                
                // A level of -1 means the enemy copies the first hero's current level.
                if (mapenemy._ememyLevel == -1) {
                    enemyChar._state._level = _heros[0]._state._level;
                }
                else {
                    enemyChar._state._level = mapenemy._ememyLevel;
                }

                // A dream boss with random skills gets its skill set from DreamControl before the
                // skill levels below are assigned.
                if (DreamControl.Instance.InDream() && enemyChar._isBoss && enemyChar._skillTree._randomSkill) {
                    DreamControl.Instance.InitDreamBossSkill(enemyChar);
                }

                if (enemyChar._skillTree != null) {
                    foreach (SkillBase skill in enemyChar._skillTree._skillList) {
                        // Skill level uses integer division: an enemy at level 10 gets skill level
                        // 10/4+1 = 3.
                        skill._currentLevel = enemyChar._state._level / 4 + 1;
                    }
                }
                
                if (mapenemy._additionSkill != null && enemyChar._skillTree != null) {
                    // The same SkillBase object is appended to every spawned enemy's skill list,
                    // with level/2+1: at level 10 that is 6.
                    mapenemy._additionSkill._currentLevel = enemyChar._state._level/2 + 1;
                    enemyChar._skillTree._skillList.Add(mapenemy._additionSkill);
                }

                // Attributes are recomputed first, so every _hp_max multiplier below scales the
                // freshly computed value.
                enemyChar.ResetAttribute();

                // A dream boss with random skills gets index/15 HP, so index 30 doubles it and
                // index 5 gives a third. Otherwise the boss gets index/60 with a floor of 0.5, so
                // index 90 gives 1.5.
                if (DreamControl.Instance.InDream() && enemyChar._isBoss) {
                    if (enemyChar._skillTree._randomSkill) {
                        enemyChar._charAttribute._hp_max *= DreamControl.Instance.GetCurrentIndex() / 15.0f;
                    }
                    else {
                        float hpRatio = DreamControl.Instance.GetCurrentIndex() / 60.0f;
                        hpRatio = Mathf.Max(0.5f, hpRatio);
                        enemyChar._charAttribute._hp_max *= hpRatio;
                    }
                }

                // Non-boss members of a boss group scale too. In a dream this is index/15 with a
                // floor of 1; otherwise it is 1 + map/10, so map 25 gives 3.5.
                if (mapenemy._isBoss && !enemyChar._isBoss) {
                    if (DreamControl.Instance.InDream()) {
                        float hpRatio = DreamControl.Instance.GetCurrentIndex() / 15.0f;
                        hpRatio = Mathf.Max(1.0f, hpRatio);
                        enemyChar._charAttribute._hp_max *= hpRatio;
                    }
                    else {
                        float hpRatio = 1 + MapControl.Instance.GetCurMapIndex() / 10.0f;
                        enemyChar._charAttribute._hp_max *= hpRatio;
                    }
                }
                else if (mapenemy._type == MapEnemyControl.MapEnemyType.Rare) {
                    if (DreamControl.Instance.InDream()) {
                        float hpRatio = DreamControl.Instance.GetCurrentIndex() / 15.0f;
                        hpRatio = Mathf.Max(1.0f, hpRatio);
                        enemyChar._charAttribute._hp_max *= hpRatio;

                        enemyChar._isRare = true;
                    }
                    else {
                        float hpRatio = MapControl.Instance.GetCurMapIndex() / 15.0f;
                        hpRatio = Mathf.Max(1.0f, hpRatio);
                        enemyChar._charAttribute._hp_max *= hpRatio;

                        enemyChar._isRare = true;
                    }
                }

                // Outside dreams, zhoumu multiplies HP again on top of the earlier factors: zhoumu
                // 2 gives x3.
                if (!DreamControl.Instance.InDream() && zhoumu > 0) {
                    enemyChar._charAttribute._hp_max *= (zhoumu+1);
                }
                enemyChar._state._position = enemylayout[i];

                // Slots 0-3 form a row at y -160 and slots 4-8 a row at y 0, spaced 160 apart.
                // Slot 6 is the centre.
                switch (enemyChar._state._position) {
                    case 0: enemyGo.transform.localPosition = new Vector3(-240, -160, 0); break;
                    case 1: enemyGo.transform.localPosition = new Vector3(-80, -160, 0); break;
                    case 2: enemyGo.transform.localPosition = new Vector3(80, -160, 0); break;
                    case 3: enemyGo.transform.localPosition = new Vector3(240, -160, 0); break;
                    case 4: enemyGo.transform.localPosition = new Vector3(-320, 0, 0); break;
                    case 5: enemyGo.transform.localPosition = new Vector3(-160, 0, 0); break;
                    case 6: enemyGo.transform.localPosition = new Vector3(0, 0, 0); break;
                    case 7: enemyGo.transform.localPosition = new Vector3(160, 0, 0); break;
                    case 8: enemyGo.transform.localPosition = new Vector3(320, 0, 0); break;
                    default: {
                        this.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
                        break;
                    }
                }

                _enemys.Add(enemyChar);
            }
        }
    }

    public void ExchangeHero(CharBase hero, CharBase newHero){
        // The outgoing hero leaves the active list but stays in _this_battle_heros. The incoming
        // hero joins only if it has a non-negative position.
        _battle_heros.Remove(hero);
        if (newHero._state._position >= 0) {
            newHero.Reset(false);
            _battle_heros.Add(newHero);
            _this_battle_heros.Add(newHero);
        }
    }

    void ResetHeros() {
        _ready_cast_manual_skills.Clear();
        _battle_heros.Clear();
        _this_battle_heros.Clear();
        // Every party hero is reset, but only those with a position of 0 or more take part in the
        // battle.
        foreach (CharBase hero in _heros) {
            hero.Reset(false);
            if (hero._state._position >= 0) {
                _battle_heros.Add(hero);
                _this_battle_heros.Add(hero);
            }
        }
    }

    private void OnBattleAlphaUpdate(float v) {
        // Called by name through iTween's onupdate during the fade in Win and Loss. It sets the
        // alpha of the UIPanel that parents the hero container.
        _hero_parent.parent.GetComponent<UIPanel>().alpha = v;
    }

    public void CastManualSkill(CharBase self, SkillBase manualSkill) {
        // Only the first queued skill per character counts; later calls are ignored until
        // CastAllManualSkill drains the queue.
        if (!_ready_cast_manual_skills.ContainsKey(self)) {
            _ready_cast_manual_skills.Add(self, manualSkill);
        }
    }

    // cast manual skill after action finished
    public IEnumerator CastAllManualSkill() {
        // The queue is copied and cleared before any cast. Skills queued during these actions then
        // land in the empty dictionary for a later drain, instead of altering the dictionary being
        // enumerated, which would throw.
        Dictionary<CharBase, SkillBase> temp_ready_cast_manual_skills = 
            new Dictionary<CharBase, SkillBase>();
        foreach (KeyValuePair<CharBase, SkillBase> ele in _ready_cast_manual_skills) {
            temp_ready_cast_manual_skills.Add(ele.Key, ele.Value);
        }
        _ready_cast_manual_skills.Clear();

        foreach (KeyValuePair<CharBase, SkillBase> ele in temp_ready_cast_manual_skills) {
            // A caster who died before their turn in the queue is skipped.
            if (ele.Key.IsDead()) {
                continue;
            }
            // Waits for each cast to finish, so deaths it caused are pruned before the next queued
            // skill runs.
            yield return StartCoroutine(ele.Key.Action(_battle_heros, _enemys, ele.Value, false));
            
            // Dead enemies are removed and counted, and each living hero is notified of every
            // kill. The i-- before i++ keeps the index on the element that shifted into the
            // removed slot.
            int i = 0;
            while (i < _enemys.Count) {
				CharBase target = _enemys[i];
				if (target.IsDead()) {
                    _enemys.Remove(target);
                    
					_killedCount++;
                    
					i--;

					foreach (CharBase charb in _battle_heros) {
						if (!charb.IsDead()) {
							charb.CheckSthWhenEnemyDie();
						}
					}
                }
				i++;
			}
            
            // Same pruning for heroes, without a kill count or notifications.
            for (i = 0; i < _battle_heros.Count; ) {
                CharBase target = _battle_heros[i];
                if (target.IsDead()) {
                    _battle_heros.Remove(target);
                    i--;
                }
                i++;
            }
        }
    }

    // called from action, can use UI to set selected_action
    public void OnActionSelected(BattleActionControl action) {
        _waiting_action = false;
        _selected_action = action;
    }

    public BattleActionControl.CantCastReason CheckSkillCanCast(CharBase cur_hero, SkillBase skill) {
        // Mp is the default, so a passive skill or a level-0 skill reports Mp.
        BattleActionControl.CantCastReason cancast = BattleActionControl.CantCastReason.Mp;
        if (skill._castType == SkillBase.SkillCastType.Active && skill._currentLevel > 0) {
            // The cost is reduced by a percentage: a base of 40 with 25 reduction gives 30.
            float cost = skill.GetCurrentManaCost() * (100 - cur_hero._charAttribute.Reduce_manacost()) / 100.0f;
            if (skill._dontAddCost) {
                // For _dontAddCost skills the result is capped at the base cost, so it can never
                // exceed it.
                cost = Mathf.Max(0, Mathf.Min(skill.GetCurrentManaCost(), cost));
            }

            int bulletCost = skill.GetCurrentBulletCost();
            // Skills with a bullet cost check only bullets, so the mana and _isWolf checks below
            // do not apply to them.
            if (bulletCost > 0) {
                if (cur_hero._bullet >= bulletCost) {
                    cancast = BattleActionControl.CantCastReason.None;
                }
                else {
                    cancast = BattleActionControl.CantCastReason.Bullet;
                }
            }
            else {
                if (cur_hero._state._mp >= cost) {
                    cancast = BattleActionControl.CantCastReason.None;
                }
                else {
                    cancast = BattleActionControl.CantCastReason.Mp;
                }
                // These two named skills depend on the _isWolf state, and this result overrides
                // the Mp result even when mana is enough.
                if (skill._name == "skill_name_deluyi_xinghuoshu" && cur_hero._state._isWolf) {
                    cancast = BattleActionControl.CantCastReason.IsWolf;
                }
                if (skill._name == "skill_name_deluyi_huimie" && !cur_hero._state._isWolf) {
                    cancast = BattleActionControl.CantCastReason.IsNotWolf;
                }
            }
        }

        // Manual skills first need at least 100 ep, then at least one bullet. A Fuhuo-type skill
        // also needs a dead hero with a non-negative position among this battle's heroes,
        // otherwise it reports NoDead.
        if (skill._castType == SkillBase.SkillCastType.Manual && skill._currentLevel > 0) {
            int bulletCost = skill.GetCurrentBulletCost();
            cancast = BattleActionControl.CantCastReason.None;
            if (cur_hero._state._ep < 100) {
                cancast = BattleActionControl.CantCastReason.Ep;
            }
            else if (cur_hero._bullet < 1) {
                cancast = BattleActionControl.CantCastReason.Bullet;
            }
            else if (skill._type == SkillBase.SkillType.Fuhuo) {
                cancast = BattleActionControl.CantCastReason.NoDead;
                foreach (CharBase chara in _this_battle_heros) {
                    if (chara._state._position >= 0 && chara.IsDead()) {
                        cancast = BattleActionControl.CantCastReason.None;
                        break;
                    }
                }
            }
        }

        return cancast;
    }

    public IEnumerator WaitChooseAction(CharBase cur_hero, List<CharBase> heros, List<CharBase> enemys) {
        // With auto-battle on, the hero acts by itself with a null skill and the trailing flag
        // true, and no action bar is shown.
        if (_is_autobattle) {
            yield return StartCoroutine(cur_hero.Action(heros, enemys, null, true));
            yield break;
        }

        // Every other active hero is dimmed to highlight the one choosing.
        foreach (CharBase otherhero in _battle_heros) {
            if (otherhero != cur_hero) {
                otherhero.BeDark(true);
            }
        }

        cur_hero.ReadyAction(true);
        // Slides the action bar up into view; it slides back to y -850 after a choice.
        iTween.MoveTo(_battle_actionbar, iTween.Hash("y", -450f, "time", 0.5f,
                    "islocal", true));
        // The number of slots varies per hero, so all slots are hidden before being filled from
        // index 0.
        foreach (BattleActionControl action in _battle_actions) {
            action.gameObject.SetActive(false);
        }

        int index_action = 0;
        // Slot 0 is the basic attack, set up with no hero or skill. It is also the slot
        // auto-battle picks if turned on mid-wait.
        _battle_actions[index_action].Setup(null, null, 
                BattleActionControl.CantCastReason.None,
                BattleActionControl.CostType.Mp,
                false,
                false);
        // cur_hero must be a HeroBase here and below.
        _basic_atk_icon.mainTexture = (cur_hero as HeroBase).GetBasicAtkIcon();
        index_action++;
        // Active skills fill the slots after the basic attack in skill-list order, then manual
        // skills follow, so _battle_actions must have enough slots for both.
        foreach (SkillBase skill in cur_hero._skillTree._skillList) {
            if (skill._castType == SkillBase.SkillCastType.Active
                    && skill._currentLevel > 0) {
                BattleActionControl.CantCastReason cancast = 
                    CheckSkillCanCast(cur_hero, skill);
                // A hero whose _char_index is 11 is never flagged, even with the BF_Forbid_magic
                // buffer.
                bool forbid_magic = 
                    cur_hero._char_index != 11
                    && cur_hero._charAttribute._battleBuffer.ContainsKey("BF_Forbid_magic");
                // Flags a Phy_attack_reducehp skill when HP is under 20% of max: with a max of
                // 500, below 100.
                bool lowhp = skill._type == SkillBase.SkillType.Phy_attack_reducehp
                    && cur_hero._state._hp < cur_hero._charAttribute.Hp_max() * 0.2f;
                int bulletCost = skill.GetCurrentBulletCost();
                if (bulletCost > 0) {
                    _battle_actions[index_action].Setup(cur_hero, skill, cancast,
                            BattleActionControl.CostType.Bullet,
                            forbid_magic, lowhp);
                }
                else {
                    _battle_actions[index_action].Setup(cur_hero, skill, cancast, 
                            BattleActionControl.CostType.Mp,
                            forbid_magic, lowhp);
                }
                index_action++;
            }
        }

        foreach (SkillBase skill in cur_hero._skillTree._skillList) {
            if (skill._castType == SkillBase.SkillCastType.Manual 
                    && skill._currentLevel > 0) {
                bool forbid_magic = 
                    cur_hero._char_index != 11
                    && cur_hero._charAttribute._battleBuffer.ContainsKey("BF_Forbid_magic");
                int bulletCost = skill.GetCurrentBulletCost();
                BattleActionControl.CantCastReason cancast = CheckSkillCanCast(cur_hero, skill);
                _battle_actions[index_action].Setup(cur_hero, skill, cancast,
                        BattleActionControl.CostType.Ep, forbid_magic, false);
                index_action++;
            }
        }

        // let buttons be in the middle
        Transform battle_action_p = _battle_actions[0].transform.parent;
        // Shifts the slot parent by 100 per slot below five: 3 slots gives x 200, 5 gives 0, and 7
        // gives -200.
        battle_action_p.localPosition = new Vector3((5 - index_action)*100, 0, 0);

        // cur hero manabar icon & hp value & rage value
        _cur_action_hero_icon.mainTexture = (cur_hero as HeroBase)._head_icon;
        _cur_action_hero_hp.text = cur_hero._state._hp.ToString("f0");
        _cur_action_hero_mp.text = cur_hero._state._mp.ToString("f0");
        // The rage value is shown only for heroes who have a manual skill.
        if (cur_hero._skillTree.FindManualSkill() == null) {
            _cur_action_hero_rage.gameObject.SetActive(false);
        }
        else {
            _cur_action_hero_rage.gameObject.SetActive(true);
            _cur_action_hero_rage.text = cur_hero._state._ep.ToString("f0");
        }

        // Checks every 0.1 s. Turning auto-battle on during the wait ends it with slot 0, the
        // basic attack.
        _waiting_action = true;
        while (_waiting_action) {
            yield return new WaitForSeconds(0.1f);
            if (_is_autobattle) {
                _waiting_action = false;
                _selected_action = _battle_actions[0];
            }
        }
        iTween.MoveTo(_battle_actionbar, iTween.Hash("y", -850f, "time", 0.2f,
                    "islocal", true));

        // A null selection, as set by Escape, skips the action entirely.
        if (_selected_action != null) {
            yield return StartCoroutine(cur_hero.Action(heros, enemys, _selected_action.GetSkill(), false));
        }

        // All active heroes, including the current one, are undimmed.
        foreach (CharBase otherhero in _battle_heros) {
            otherhero.BeDark(false);
        }
        cur_hero.ReadyAction(false);
    }

    // return true if battle end 
    private bool CheckWinLoss() {

		// Every enemy's status is updated and dead ones are removed and counted, with the same
		// index step-back as in CastAllManualSkill.
		for (int index_enemy=0; index_enemy < _enemys.Count; ++index_enemy) {
            CharBase target = _enemys[index_enemy];
            target.UpdateBattleStatus();
            if (target.IsDead()) {
                _enemys.Remove(target);
                _killedCount++;
                index_enemy--;

                foreach (CharBase charb in _battle_heros) {
                    if (!charb.IsDead()) {
                        charb.CheckSthWhenEnemyDie();
                    }
                }
            }
		}

		for (int index = 0; index < _battle_heros.Count; ) {
			CharBase target = _battle_heros[index];
            target.UpdateBattleStatus();
			if (target.IsDead()) {
				_battle_heros.Remove(target);
                index--;
			}
            index++;
		}

        // The win check runs before the loss check, so if both sides are empty the battle counts
        // as won.
        if (_debug_direct_win || _enemys.Count <= 0) {
            if (_debug_direct_win) {
                // The debug win sets the kill count to the number of enemies still alive,
                // replacing the real count.
                _killedCount = _enemys.Count;
            }
            // Iterates as HeroBase, so every active hero must be a HeroBase.
            foreach (HeroBase hero in _battle_heros) {
                hero.RecoverAfterWin();
            }
            // Win and Loss run as coroutines, and true is returned at once so the caller can stop
            // its turn loop.
            StartCoroutine(Win());
            return true;
        }

        // check heros state
        if (_debug_direct_loss || _battle_heros.Count <= 0) {
            // On hardcore, the tombstone and dead flag are written before the loss animation
            // starts.
            if (DataControl.IsHardCore()) {
                SaveTombStone();
            }
            StartCoroutine(Loss());
			return true;
		}

		return false;
	}

    /// <summary>
    /// Waits 1 s, then slides heroes down and enemies up over 0.8 s while the panel fades out,
    /// before leaving the battle.
    /// </summary>
    IEnumerator Loss() {
        SoundManager.Instance.PlaySound("battle_lose");
        yield return new WaitForSeconds(1.0f);
        _inBattle = false;
        iTween.MoveTo(_hero_parent.gameObject, iTween.Hash("y", -700, "islocal", true,
                                                          "time", 0.8f,
                                                          "easetype", iTween.EaseType.linear));
        iTween.MoveTo(_enemy_parent.gameObject, iTween.Hash("y", 700, "islocal", true,
                                                          "time", 0.8f,
                                                          "easetype", iTween.EaseType.linear));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.8f,
            "onupdate", "OnBattleAlphaUpdate"));
        yield return new WaitForSeconds(0.8f);

        print("loss");

        _battle_all.SetActive(false);
        TouchControl.Instance.ShowMapMoveBtns(true);
        MapControl.Instance.BattleLoss();

        // After a hardcore wipe, holding TiShenMuBei clears the dead flag and tombstone, resets
        // the first unlocked slot holding that HuFu, saves, and recovers every party hero. Without
        // it, the dream result or the dead screen is shown. A non-hardcore wipe shows neither.
        if (_debug_direct_loss || _battle_heros.Count == 0) {
            if (DataControl.IsHardCore()) {
                if (MapControl.Instance.HasHufu(HuFu.HuFuType.TiShenMuBei)) {
                    DataControl.SetDead(false);
                    DataControl.Instance.DeleteTombstone();
                    foreach (HuFuStateControl hufustate in MapControl.Instance._hufu_states) {
                        if (!hufustate._locked && hufustate.GetHuFu() != null && hufustate.GetHuFu()._type == HuFu.HuFuType.TiShenMuBei) {
                            StartCoroutine(hufustate.Setup(null, 0));
                            DataControl.Instance.SaveHuFu(1f);
                            foreach (HeroBase hero in DataControl.Instance._heros) {
                                hero.Recover();
                            }
                            MapControl.Instance.ShowPlayerBuff(Color.yellow);
                            SoundManager.Instance.PlaySound("sound_eff_impact_heal");
                            break;
                        }
                    }
                }
                else {
                    if (DreamControl.Instance.InDream()) {
                        DreamControl.Instance.ShowDreamDeadResult();
                    }
                    else {
						// Logs a Umeng analytics event carrying the current map index.
						Umeng.Analytics.Event("player_dead", MapControl.Instance.GetCurMapIndex().ToString());
						
						DeadControl.Instance.ShowDeadScreen();
                    }
                }
            }
        }
        else {
            EventControl.Instance.OnBattleEnd(false);
        }
        
        MapControl.Instance.RefreshMapHeroState();
        MapControl.Instance.ShowMapHeroState(true);
    }

    /// <summary>
    /// Same exit animation as Loss, then rewards are computed after a one-second wait.
    /// </summary>
    IEnumerator Win() {
        yield return new WaitForSeconds(1.0f);
        _inBattle = false;
        iTween.MoveTo(_hero_parent.gameObject, iTween.Hash("y", -700, "islocal", true,
                                                          "time", 0.8f,
                                                          "easetype", iTween.EaseType.linear));
        iTween.MoveTo(_enemy_parent.gameObject, iTween.Hash("y", 700, "islocal", true,
                                                          "time", 0.8f,
                                                          "easetype", iTween.EaseType.linear));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.8f,
            "onupdate", "OnBattleAlphaUpdate"));
        yield return new WaitForSeconds(1f);

        print("win");
        if (_cur_enemy._hasKey) {
            DataControl.Instance.GotMapKey();
            Utils.Instance.ShowTip(Localization.Get("tip_got_key"), 0);
            MapControl.Instance.GetKey();
        }

        // Rewards count at most seven kills: nine kills pay as seven.
        _killedCount = Mathf.Min(7, _killedCount);

        // In a dream, only Gold-type groups pay anything, as diamonds equal to the kill count.
        if (DreamControl.Instance.InDream()) {
            int diamond = 0;
            if (_cur_enemy._type == MapEnemyControl.MapEnemyType.Gold) {
                diamond = _killedCount;
            }
            _battle_award.ShowBattleAward(null, diamond, 0, 0, 0, false, _cur_enemy.transform, null, null, true);
        }
        else {
            int diamond = 0;
            // A level of -1 means the enemies were given the first hero's level (LoadEnemy).
            int enemyLevel = _cur_enemy._ememyLevel == -1 ? _heros[0]._state._level : _cur_enemy._ememyLevel;
			// Exp is kills times the per-enemy exp for that level. Bosses give x3, Rare groups x2,
			// and Blue groups x1.2, truncated to an int.
			_cur_enemy._exp = _killedCount * Economicystem.GetEnemyExp(enemyLevel);
			if (_cur_enemy._isBoss) {
                _cur_enemy._exp *= 3;
            }
            else if (_cur_enemy._type == MapEnemyControl.MapEnemyType.Rare) {
                _cur_enemy._exp *= 2;
            }
			else if (_cur_enemy._type == MapEnemyControl.MapEnemyType.Blue) {
                _cur_enemy._exp = (int)(1.2f * _cur_enemy._exp);
            }

			// Bosses give triple gold. Gold-type groups give ten times the gold plus one diamond
			// per kill.
			_cur_enemy._gold = _killedCount * Economicystem.GetEnemyGold(enemyLevel);
			if (_cur_enemy._isBoss) {
                _cur_enemy._gold *= 3;
            }
            else if (_cur_enemy._type == MapEnemyControl.MapEnemyType.Gold) {
                diamond = _killedCount;
                _cur_enemy._gold *= 10;
            }
            float goldExtraPercent = 0;
            float gold = _cur_enemy._gold;
            float exp = _cur_enemy._exp;
            int additionEquip = 0;
            // Gold bonus percentages from active heroes and their guards are summed: 10 + 5 +
            // guard 5 turns 100 gold into 120.
            foreach (HeroBase hero in _battle_heros) {
                goldExtraPercent += hero._charAttribute.Gold();
                if (hero._state._guard != null) {
                    goldExtraPercent += hero._state._guard._attribute._gold;
                }
                additionEquip += hero._charAttribute.Add_equipment_count();
            }
            gold += gold * goldExtraPercent / 100;
            
            List<Equipment> award_equips = new List<Equipment>();

            // Integer ranges exclude the maximum. A boss drops 2 to 3+additionEquip items. A
            // normal group draws -10 to 1+additionEquip, clamped at 0, so with no bonus it drops
            // one item 1 time in 12.
            int award_equip_count = 0;
            if (_cur_enemy._isBoss) {
                award_equip_count = UnityEngine.Random.Range(2, 4 + additionEquip);
            }
            else if (_cur_enemy._type == MapEnemyControl.MapEnemyType.Blue) {
                award_equip_count = Mathf.Max(0, UnityEngine.Random.Range(1, 2 + additionEquip));
            }
            else if (_cur_enemy._type == MapEnemyControl.MapEnemyType.Rare) {
                award_equip_count = Mathf.Max(0, UnityEngine.Random.Range(1, 3 + additionEquip));
            }
            else {
                award_equip_count = Mathf.Max(0, UnityEngine.Random.Range(-10, 2 + additionEquip));
            }

			// Magic find is summed from active heroes and their guards, plus fixed HuFu bonuses
			// and the XunBao pet skill value.
			float mf = 0;
			foreach (CharBase hero in _battle_heros) {
                mf += hero._charAttribute.Mf();
                if (hero._state._guard != null) {
                    mf += hero._state._guard._attribute._mf;
                }
            }

            float enemyMf = _cur_enemy._bossMf;

            if (MapControl.Instance.HasHufu(HuFu.HuFuType.XingYunSaiZi)) {
                mf += 30;
            }
            if (MapControl.Instance.HasHufu(HuFu.HuFuType.XingYunLiHe)) {
                mf += 10;
            }

			if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.XunBao) > 0) {
				mf += MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.XunBao);
			}

            // Every generated item shares one level, from enemyLevel-1 to enemyLevel+1 with a
            // floor of 1: level 10 gives 9 to 11.
            int equipmentLevel = UnityEngine.Random.Range(Mathf.Max(1, enemyLevel-1), enemyLevel + 2);
            equipmentLevel = Mathf.Max(1, equipmentLevel);

            for (int i = 0; i < award_equip_count; ++i) {

                Equipment equipment = EquipmentGenerator.GetInstance().Generator(equipmentLevel, enemyMf, mf);

                equipment._isnew = true;

                award_equips.Add(equipment);
            }

            // A fixed drop happens when its percent beats a roll of 0-99, so 100 always drops and
            // 0 never does, unless _test_all_skill forces it.
            if (_cur_enemy._dropEquipmentId != 0) {
                if (_cur_enemy._dropEquipmentPercent > UnityEngine.Random.Range(0, 100)
                        || DataControl.Instance._test_all_skill) {
                    Equipment equipment = EquipmentGenerator.GetInstance().GeneratorFixedEquipmentById(_cur_enemy._dropEquipmentId); 
                    equipment._isnew = true;

                    award_equips.Add(equipment);
                }
            }

            // Multipliers stack: exp x1.15 from the HuFu, then x(100+v)/100 from XueShi.
            if (MapControl.Instance.HasHufu(HuFu.HuFuType.YuanGuXueShi)) {
                exp *= 1.15f;
            }
            if (MapControl.Instance.HasHufu(HuFu.HuFuType.CunQianGuan)) {
                gold *= 1.1f;
            }

			if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.XueShi) > 0) {
				exp = exp * (100+MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.XueShi))/100;
            }

			if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.ChuZhi) > 0) {
				gold = gold * (100+MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.ChuZhi))/100;
            }

			float petExp = Economicystem.GetEnemyPetExp(enemyLevel);

			DataControl.Instance.SaveEnemyState(_cur_enemy._index);

            // A boss offers a pet 1 time in 3 unless _withoutPet is set. A roll of 9 gives tier 3,
            // 6-8 tier 2 and 0-5 tier 1, so 10%, 30% and 60%. Pet exp switches to the boss table.
            if (_cur_enemy._isBoss) {
                if (!_cur_enemy._withoutPet && UnityEngine.Random.Range(0, 3) == 0) {
                    Pet pet = null;
                    int random = UnityEngine.Random.Range(0, 10);
                    if (random == 9) {
                        pet = Pet.GeneratePet(3);
                    }
                    else if (random >= 6) {
                        pet = Pet.GeneratePet(2);
                    }
                    else {
                        pet = Pet.GeneratePet(1);
                    }

                    MapControl.Instance.DropPetToMap(pet, _cur_enemy.transform, true);
                }

                petExp = Economicystem.GetBossPetExp(enemyLevel);
            }

            // The base guard drop chance is 2%, rising to 50% with no guards and 5% with one or
            // two. It is quartered from map 50 and halved from map 30: no guards at map 60 gives
            // 12.5%.
            float guardDropPercent = 2;
            if (GuardianSpiritManager.Instance._guards.Count < 1) {
                guardDropPercent = 50;
            }
            else if (GuardianSpiritManager.Instance._guards.Count < 3) {
                guardDropPercent = 5;
            }

            if (MapControl.Instance.GetCurMapIndex() >= 50) {
                guardDropPercent /= 4;
            }
            else if (MapControl.Instance.GetCurMapIndex() >= 30) {
                guardDropPercent /= 2;
            }

            if (guardDropPercent > UnityEngine.Random.Range(0f, 100f) 
                    || DataControl.Instance._test_all_skill) {
                // The guard is named after the enemy prefab at the group's first position; a null
                // result drops nothing.
                int index = _cur_enemy._enemy_positions[0];
                if (index < _cur_enemy._enemy_objs.Count) {
                    GameObject enemyObj = _cur_enemy._enemy_objs[index];
                    EnemyBase enemy = enemyObj.GetComponent<EnemyBase>();
                    GuardianSpirit guard = GuardianSpirit.GeneratWithName(enemy._name);
                    if (guard != null) {
                        MapControl.Instance.DropGuardToMap(guard, _cur_enemy.transform, true);
                    }
                }
            }

			// The award screen takes over here; OnBattleEnd is called afterwards to close the
			// battle.
			_battle_award.ShowBattleAward(award_equips, diamond, gold, exp, petExp, false, _cur_enemy.transform, null, null, true);
			// Each pet skill value is used as a percent chance for an extra map drop.
			if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.MiShi) > 0
					&& UnityEngine.Random.Range(0, 100) < MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.MiShi)) {
                MapControl.Instance.DropBreadToMap(1, null);
			}

			if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.Buji) > 0
					&& UnityEngine.Random.Range(0,100) < MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.Buji)) {
				MapControl.Instance.DropPotionToMap(null);
			}
			if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.QiuZhi) > 0
					&& UnityEngine.Random.Range(0,100) < MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.QiuZhi)) {
				MapControl.Instance.DropExpBookToMap(1, null);
			}

		}
    }

    private void CheckEquip(Tombstone tombstone, Equipment equip) {
        // Keeps up to three items. Until full, any item whose _star is not 6 is appended. Once
        // full, a higher-_gs item replaces index 0 and the list is sorted ascending by _gs, so
        // index 0 then holds the lowest.
        int maxequip = 3;
        if (tombstone.Equips.Count < maxequip) {
            if ((int)equip._star != 6) {
                tombstone.Equips.Add(equip);
            }
        }
        else if (tombstone.Equips[0]._gs < equip._gs) {
            tombstone.Equips.RemoveAt(0);
            tombstone.Equips.Add(equip);
            tombstone.Equips.Sort((c1, c2) => {
                if (c1._gs < c2._gs) {
                    return -1;
                }
                else {
                    return 1;
                }
            });
        }
    }

    private void SaveTombStone() {
        // The dead flag is set even in a dream, but no tombstone is written there.
        DataControl.SetDead(true);

        if (DreamControl.Instance.InDream()) {
            return;
        }

        int maxheroLevel = DataControl.Instance.GetHeroMaxLevel();
        Tombstone tombstone = new Tombstone();
        tombstone.MapIndex = MapControl.Instance.GetCurMapIndex();
        Vector2 mappos = MapControl.Instance.GetPlayerPos();
        tombstone.PosX = mappos.x;
        tombstone.PosY = mappos.y;

		tombstone.Exp = Economicystem.GetTombStoneExp(maxheroLevel);
        // The tombstone holds a tenth of the current gold by integer division: 1234 becomes 123.
        tombstone.Gold = (int)DataControl.Instance._gold / 10;
        tombstone.Equips = new List<Equipment>();
        // Equipped items from every party hero are offered first, then bag equipment, all through
        // CheckEquip.
        foreach (CharBase hero in DataControl.Instance._heros) {
            foreach (KeyValuePair<int, Equipment> equip in hero._state._equipments) {
                CheckEquip(tombstone, equip.Value);
            }
        }
        foreach (KeyValuePair<Vector2, BagItemControl> item in BagControl.Instance.GetItems()) {
            if (item.Value.GetItem() is Equipment) {
                CheckEquip(tombstone, item.Value.GetItem() as Equipment);
            }
        }

        DataControl.Instance.SaveTombstone(tombstone);
    }

    // call from battle_award after win battle
    public void OnBattleEnd() {
        // Unlike Loss, a win destroys the map enemy and reports a successful battle end.
        _battle_all.SetActive(false);
        
        TouchControl.Instance.ShowMapMoveBtns(true);
        EventControl.Instance.OnBattleEnd(true);
        MapControl.Instance.DestroyEnemy(_cur_enemy, true);
        MapControl.Instance.RefreshMapHeroState();
        MapControl.Instance.ShowMapHeroState(true);
    }

    // action choice
    public void OnClickEscape() {
        // An Invalid_escape map buffer blocks the attempt before any roll.
        if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_escape)) {
            Utils.Instance.ShowTip(Localization.Get("tip_cant_escape"), 0f);
            return;
        }
        StartCoroutine(Escape());
    }

    IEnumerator Escape() {
        // The base chance is 50%, raised by the DianHou percentage: 40 gives 0.5 x 140/100 = 0.7.
        float escape = 0.5f;

		if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.DianHou) > 0) {
			escape = escape * (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.DianHou)+100)/100;
        }

        if (UnityEngine.Random.Range(0.0f, 1.0f) < escape) {
            _escape = true;

            // Both outcomes select a null action, so WaitChooseAction stops waiting and the hero's
            // turn passes without an action.
            Instance.OnActionSelected(null);
            yield break;
        }
        else {
            Utils.Instance.ShowTip(Localization.Get("tip_escape_fail"), 0f);

            Instance.OnActionSelected(null);
        }
    }

    private void RefreshAutoBattleBtnState() {
        // Full white when auto-battle is on, dimmed grey when it is off.
        if (_is_autobattle) {
            _autobattle_bg.color = Color.white;
            _autobattle_lb.color = Color.white;
        }
        else {
            _autobattle_bg.color = new Color(0.39215687f, 0.39215687f, 0.39215687f);
            _autobattle_lb.color = new Color(0.39215687f, 0.39215687f, 0.39215687f);
        }
    }

    void OnClickAutoBattle() {
        // The new setting is saved through DataControl and also picked up by a WaitChooseAction
        // loop that is already waiting.
        _is_autobattle = !_is_autobattle;
        DataControl.Instance.SetIsAutoBattle(_is_autobattle);
        RefreshAutoBattleBtnState();
    }
}
