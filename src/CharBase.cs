/*
 * Models one combatant, hero or enemy, in a turn-based Unity battle. It rebuilds its derived
 * attributes from level, items, equipment, skills, guard and global bonuses, and keeps HP, MP, EP,
 * bullets and attack charge in its state and UI bars. Any change to skills, guard or equipment
 * goes through a setter that rebuilds this character, then every other hero, then saves through
 * DataControl. In battle, AtkCD builds charge until an attack is ready; the Action coroutine then
 * picks a skill and targets, plays effects and calls SkillHelper.CastSkill, and UpdateBattleStatus
 * ticks buffers over time. SetHp handles death, chance-based survival, pet revive or substitution,
 * and a one-time second phase at half HP.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharBase : MonoBehaviour
{
	/// <summary>
	/// Bullet count restored on each Reset; it is also the field's starting value before any Reset
	/// runs.
	/// </summary>
	private const int _bulletInitCount = 3;	
	//skill
	public float _basicAttrRatio = 1.0f;
	public SkillTree _skillTree;
	public GameObject _bullet_show_obj;
	public Transform _bullet_show_parent;
	public string _name;
	public string _desc;
	public int _hire_price;	//<0表示不能购买
	public Texture2D _img;
	public bool _attackAll = false;
	public bool _thornsMagic = false; //带刺魔法
	public CharBasicAttribute _charBasicAttribute;
	public CharAdvanceAttribute _charAdvanceAttribute;
	public CharAttribute _charAttribute;
	public GameObject _atk_cd_progress;
	public GameObject _hp_progress;
	public GameObject _mp_progress;
	public EPProgressControl _ep_progress_control;
	public GameObject _damage_value_show;
	public Transform _draw;
	public GameObject _atk_obj;
	public GameObject _atk_obj2;
	public SkillBase.MoveType _movetype;
	public string hitSound = null;
	/// <summary>
	/// Added to _state._level wherever the level feeds basic attributes or gear score.
	/// </summary>
	protected int _additionLevel = 0;
	private bool _has_cast_start_skill = false;
	/// <summary>
	/// Attack charge. AtkCD adds Spd() to it until it reaches _atk_max, and it also sets the width
	/// of the attack bar.
	/// </summary>
	private float _atk_cd = 0;
	protected bool _dead = false;
	/// <summary>
	/// Resting local y of _draw, captured in Start; the bounce tween in Action returns to it.
	/// </summary>
	private float _pre_y;
	public bool _isBoss = false;
	public bool _isRare = false;
	public CharState		_state = new CharState();
	private List<GameObject> _bullet_shows = new List<GameObject>();
	public int _bullet = _bulletInitCount;
	public int _char_index = -1;
	public bool _isMelee = true;
	public int _attackCount = 1;
	/// <summary>
	/// Latches once the second phase has started, so the phase boost in SetHp runs only once per
	/// instance. It is also passed to SeekCurrentSkill.
	/// </summary>
	private bool _inP2 = false;
	public bool _p2Immune = false;
	public float _p2ReduceDamage = 0;
	public CharItemAttribute _charItemAttribute = new CharItemAttribute();
	public string attackSound = "normal_attack";
	public string _unlock_require;
	/// <summary>
	/// Time.time of the last status popup, used to throttle UpdateDmageShow to one popup per 0.2 s
	/// unless the call is forced.
	/// </summary>
	private float _lastUpdateTime;

	/// <summary>
	/// Charge needed for one attack; AtkCD subtracts it each time an attack fires.
	/// </summary>
	private float _atk_max = 1000f;
	/// <summary>
	/// Multiplier for attack and defence in the second phase. At 1 or less, the phase never
	/// triggers.
	/// </summary>
	public float _p2AttrRatio = 1;

	/// <summary>
	/// Treats _name as a localization key.
	/// </summary>
	public string GetName()
	{
		return Localization.Get(_name);
	}

	protected virtual void Start()
	{
		// Non-heroes start with full HP and MP, so their _charAttribute must already exist here.
		// Heroes keep whatever HP and MP their state holds.
		_pre_y = _draw.localPosition.y;
		if(this is HeroBase) 
		{
			//do nothing here
		}
		else
		{
			_state._hp = _charAttribute.Hp_max();
			_state._mp = _charAttribute.Mp_max();
		}
	}

	protected virtual void Update()
	{
	}
	
	/// <summary>
	/// Rebuilds every hero in DataControl's list except this one. Callers run it after this
	/// character's own ResetAttribute whenever its skills, guard or equipment change.
	/// </summary>
	private void ResetOtherHeroAttr()
	{
		foreach(CharBase hero in DataControl.Instance._heros)
		{
			if(hero != this) 
			{
				hero.ResetAttribute();
			}
		}
	}
	
	public void ResetAttribute()
	{
		// Each call starts from a fresh attribute object, so nothing accumulates across calls.
		// Bonuses are layered in a fixed order: basic, advance, item, equipment, skills, guard
		// skills, global passive, percentage bonuses, and finally amulets for heroes.
		_charAttribute = new CharAttribute(this);
		//计算基础属性
		if(this is HeroBase)
		{
			_charBasicAttribute.CalculationAttributeForHero(_additionLevel + _state._level, ref _charAttribute);
		}
		else
		{
			_charBasicAttribute.CalculationAttribute(_additionLevel + _state._level, ref _charAttribute, _basicAttrRatio);
		}
		
		//计算进阶属性
		if(_charAdvanceAttribute != null)
		{
			_charAdvanceAttribute.CalculationAttribute(ref _charAttribute);
		}
		
		//道具比例加成
		_charItemAttribute.CalculationAttribute(ref _charAttribute);
		
		//计算装备属性
		foreach (KeyValuePair<int, Equipment> item in _state._equipments)
		{
			EquipmentGenerator.GetInstance().CalculationEquipmentAttribute(item.Value, ref _charAttribute);
		}
		
		//计算技能属性
		
		if (_skillTree != null)
		{
			foreach (SkillBase skill in _skillTree._skillList)
			{
				if(skill._currentLevel > 0)
				{
					// A learned skill's temporary bonus level is the all-skill bonus plus the
					// bonus for its cast type. For example, all-skill 1 and active 2 give an
					// active skill _tempLevel 3. Unlearned skills keep their previous _tempLevel.
					skill._tempLevel = _charAttribute._all_skill_add;
					if(skill._castType == SkillBase.SkillCastType.Active)
					{
						skill._tempLevel += _charAttribute._active_skill_add;
					}
					if(skill._castType == SkillBase.SkillCastType.Passive)
					{
						skill._tempLevel += _charAttribute._passive_skill_add;
					}
				}
				
				// The enhance flag is set for every skill in the tree, learned or not, before the
				// enhance calculation runs.
				skill._enhance = _charAttribute.IsSkillEnhance(skill._name);
				SkillHelper.GetInstance().CalculationEnhanceSkill(skill, this);
			}
			
			SkillHelper.GetInstance().CalculationSkillAttribute(_skillTree._skillList, ref _charAttribute);
		}
		if(_state._guard != null && _state._guard._skills != null)
		{
			SkillHelper.GetInstance().CalculationSkillAttribute(_state._guard._skills, ref _charAttribute);
		}
		
		//Global passive
		GlobalPassive.GetInstance().CalculationAttribute(ref _charAttribute);
		
		//sth need caculate in the end
		if(_charAttribute._hp_max_add_percent > 0)
		{
			// Applied after all flat sources, so the percentage scales the full total; 1000 max HP
			// with a 20 percent bonus becomes 1200. The percent field is then zeroed.
			_charAttribute._hp_max += _charAttribute._hp_max * _charAttribute._hp_max_add_percent / 100;
			_charAttribute._hp_max_add_percent = 0;
		}
		
		if(_charAttribute._mp_max_add_percent > 0)
		{
			_charAttribute._mp_max += _charAttribute._mp_max * _charAttribute._mp_max_add_percent / 100;
			_charAttribute._mp_max_add_percent = 0;
		}
		
		// Only the character with index 13, while _isWolf is set, gets the extra wolf HP
		// percentage. It is applied after the general percentage, so 1200 with 50 becomes 1800.
		if(_char_index == 13 && _state._isWolf)
		{
			if(_state._wolfHpPercent > 0f)
			{
				_charAttribute._hp_max += _charAttribute._hp_max * _state._wolfHpPercent / 100;		
			}
		}	
		
		// Current HP and MP are only lowered here, to fit new maxima such as after removing gear;
		// EP is capped at 100.
		_state._hp = Mathf.Min(_state._hp, _charAttribute.Hp_max());
		_state._mp = Mathf.Min(_state._mp, _charAttribute.Mp_max());
		_state._ep = Mathf.Min(_state._ep, 100f);
		
		if(_ep_progress_control != null)
		{
			_ep_progress_control.SetProgress(_state._ep / 100f);
		}
		// Runs after the skill loop, so the _tempLevel values it reads are current.
		GeneratorGs();
		
		//防具
		if(this is HeroBase)
		{
			// Amulet checks from MapControl apply only to heroes and come after every other
			// source.
			if(MapControl.Instance.HasHufu(HuFu.HuFuType.YuanGuYouChong))
			{
				_charAttribute._immune_stun = true;
				_charAttribute._immune_poisoning = true;
				_charAttribute._immune_stone = true;
			}
			if(MapControl.Instance.HasHufu(HuFu.HuFuType.DuPingGuo))
			{
				_charAttribute._reduce_poisoning_damage_percent += 50f;
			}
			if(MapControl.Instance.HasHufu(HuFu.HuFuType.AoFaZhiShu))
			{
				_charAttribute._reduce_magic_damage_percent += 10f;
			}
			if(MapControl.Instance.HasHufu(HuFu.HuFuType.ZhanGu))
			{
				_charAttribute._attack_double_percent += 5f;
				_charAttribute._attack_double_value += 5f;
				_charAttribute._attack_magic_double_percent += 5f;
				_charAttribute._attack_magic_double_value += 5f;
			}
		}
	}
	
	/// <summary>
	/// Gear score is the sum of each equipped item's _gs, 40 per skill level including temporary
	/// levels, and the basic and item scores. A skill at level 2 with a temporary bonus of 1 adds
	/// 120.
	/// </summary>
	private void GeneratorGs()
	{
		_charAttribute._gs = 0;
		foreach (KeyValuePair<int, Equipment> item in _state._equipments)
		{
			_charAttribute._gs += item.Value._gs;
		}
		
		if(_skillTree != null)
		{
			foreach (SkillBase skill in _skillTree._skillList)
			{
				_charAttribute._gs += (skill._currentLevel + skill._tempLevel) * 40;
			}
		}
		
		_charAttribute._gs += _charBasicAttribute.CalculationGs(_additionLevel + _state._level);
		_charAttribute._gs += _charItemAttribute.CalculationGs();
	}
	
	public bool AddSkillLevel(int index)
	{
		// Spends one skill point on the skill at the given index. It fails with a tip when no
		// points remain or the skill is already at max, and logs an error when the index is past
		// the list's end.
		if(_state._skill_point <= 0)
		{
			Utils.Instance.ShowTip("无可用升级点");
			return false;
		}
		
		if (index >= _skillTree._skillList.Count) 
		{
			Debug.LogError("升级的技能不存在");
			return false;
		}
		
		if (_skillTree._skillList[index]._currentLevel == _skillTree._skillList[index]._maxLevel)
		{
			Utils.Instance.ShowTip("已达最高等级");
			return false;
		}
		
		_state._skill_point--;
		_skillTree._skillList[index]._currentLevel++;
		// On success, this and the other heroes are rebuilt before the state is saved.
		ResetAttribute();
		ResetOtherHeroAttr();
		DataControl.Instance.SaveHeroState(_char_index, false);
		return true;
	}
	
	/// <summary>
	/// Stores the slot, saves, then moves the transform. Tibu passes -1, which hides the character
	/// through SetupPosition's default case.
	/// </summary>
	public void SetPosition(int pos)
	{
		_state._position = pos;
		DataControl.Instance.SaveHeroState(_char_index, false);
		SetupPosition();
	}
	
	/// <summary>
	/// Slots 0 to 3 form a row at y 160 and slots 4 to 8 a row at y 0, 160 units apart. Any other
	/// value shrinks the character to 0.001 and moves it to x 10000, out of view.
	/// </summary>
	public void SetupPosition()
	{
		transform.localScale = Vector3.one;
		switch(_state._position)
		{
		case 0:
			transform.localPosition = new Vector3(-240, 160, 0);
			break;
		case 1:
			transform.localPosition = new Vector3(-80, 160, 0);
			break;
		case 2:
			transform.localPosition = new Vector3(80, 160, 0);
			break;
		case 3:
			transform.localPosition = new Vector3(240, 160, 0);
			break;
		case 4:
			transform.localPosition = new Vector3(-320, 0, 0);
			break;
		case 5:
			transform.localPosition = new Vector3(-160, 0, 0);
			break;
		case 6:
			transform.localPosition = new Vector3(0, 0, 0);
			break;
		case 7:
			transform.localPosition = new Vector3(160, 0, 0);
			break;
		case 8:
			transform.localPosition = new Vector3(320, 0, 0);
			break;
		default:			
			transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
			transform.localPosition = new Vector3(10000, 0, 0);
			break;
		}
	}
	
	public void SetupState(CharState state)
	{
		// Adopts the given state object. Unlocked characters are placed, added once to
		// BattleControl's hero list and rebuilt; locked ones are hidden off-screen without a
		// rebuild.
		_state = state;
		if(_state._unlocked)
		{
			SetupPosition();
			if(!BattleControl.Instance._heros.Contains(this))
			{
				BattleControl.Instance._heros.Add(this);
			}
			if(_state._guard != null)
			{
			}
			ResetAttribute();
		}
		else
		{
			transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
			transform.localPosition = new Vector3(10000, 0, 0);
		}
	}
	
	public void RefreshBulletShow() 
	{
		if(_bullet_show_obj == null) 
		{
			return;
		}
		
		// The first _bullet icons are lit with particles on, the rest black with particles off.
		// With _bullet 2 and four icons, indices 0 and 1 are lit.
		for (int i = 0; i < _bullet_shows.Count; i++) 
		{
			if (i < _bullet)
			{
				_bullet_shows[i].GetComponent<UITexture>().color = Color.white;
				_bullet_shows[i].GetComponentInChildren<ParticleSystem>().enableEmission = true;
			}
			else 
			{
				_bullet_shows[i].GetComponent<UITexture>().color = Color.black;
				_bullet_shows[i].GetComponentInChildren<ParticleSystem>().enableEmission = false;
			}
		}
	}
	
	//重置攻速，血量等回合数据
	public void Reset(bool recover) 
	{
		// The first RefreshBulletShow uses the current icon list; the icons are rebuilt further
		// down when a bullet object exists.
		_bullet = _bulletInitCount;
		RefreshBulletShow();
		
		//攻速控制
		_atk_cd = 0;
		
		//重置
		_has_cast_start_skill = false;
		// Clears the chosen skill, buffers and queued messages for a fresh round. _skillTree must
		// be non-null here.
		_skillTree.ResetCurrentSkill();
		
		_charAttribute._battleBuffer.Clear();
		_charAttribute._battleStatusMessage.Clear();
		
		// Dead characters are tinted red and living ones white. With recover set, only the living
		// are refilled to full HP and MP.
		if(IsDead()) 
		{			
			_draw.GetComponent<UIWidget>().color = Color.red;
		}
		else
		{
			_draw.GetComponent<UIWidget>().color = Color.white;
		}
		
		if(!IsDead() && recover)
		{
			 _draw.GetComponent<UIWidget>().color = Color.white;
			_state._hp = HPMax();
			_state._mp = MPMax();
		}
		
		RefreshHPBar();
		RefreshMPBar();
		
		RefreshEpProgress();
		
		//子弹显示效果
		if(_bullet_show_obj != null && _bullet > 0)
		{
			// Rebuilds Max_bullet() icons in two columns: odd indices shift 15 units right and
			// each pair sits 30 lower, starting at y 50. Index 3 lands at (15, 20). Skipped when
			// _bullet is 0.
			Utils.ClearChildren(_bullet_show_parent);
			_bullet_shows.Clear();
			for (int i = 0; i < _charAttribute.Max_bullet(); i++)
			{
				GameObject newItem = Utils.Instance.QuickInstantiate(_bullet_show_obj, _bullet_show_parent);
				newItem.transform.localPosition = new Vector3((i % 2 == 1) ? 15 : 0, 50 - (i/2) * 30, 0);
				_bullet_shows.Add(newItem);
			}
			RefreshBulletShow();
		}
		
		// Restores scale and slot position after tweens or a death shift.
		SetupPosition();
	}
	
	public void SetDead(bool dead = true)
	{
		_dead = dead;
	}
	
	public bool IsDead()
	{
		// While BattleControl's debug flag is on, this returns false for everyone, whatever _dead
		// holds.
		if(BattleControl.Instance._debug_never_dead)
		{
			return false;
		}
		return _dead;
	}
	
	public int Atk()
	{
		// Adds 0.5 before casting to int, so 12.5 becomes 13 and 12.4 becomes 12.
		return (int)(_charAttribute.Attack() + 0.5f);
	}
	
	public int AtkM()
	{
		return (int)(_charAttribute.Attack_magic() + 0.5f);
	}
	
	public int Def()
	{
		return (int)(_charAttribute.Def() + 0.5f);
	}
	
	public int DefM()
	{
		return (int)(_charAttribute.Def_magic() + 0.5f);
	}
	
	public float HPMax()
	{
		// Returns 1 before attributes exist, so the bar ratio in RefreshHPBar never divides by
		// zero.
		if(_charAttribute == null) {return 1f;}
		return _charAttribute.Hp_max();
	}
	
	public float MPMax()
	{
		if(_charAttribute == null) {return 1f;}
		return _charAttribute.Mp_max();
	}
	
	public int Spd()
	{
		// Charge added on each AtkCD tick, rounded like Atk.
		return (int)(_charAttribute.Speed() + 0.5f);
	}

	public void Fuhuo(float hpRatio, bool resetTransform = true)
	{
		// Acts only on a dead character. It clears the flag first so SetHp accepts the value, then
		// sets HP to hpRatio of max (0.5 gives half) and wipes buffers and messages. Optionally it
		// shifts the transform by -100000 on x and y, the reverse of LaterDisapear. Heroes are
		// saved.
		if(_dead) 
		{
			_dead = false;
			SetHp(HPMax() * hpRatio);
			_charAttribute.RemoveAllBattleBuffer();
			_charAttribute._battleStatusMessage.Clear();	
			if(resetTransform)
			{		
				transform.localPosition = new Vector3(transform.localPosition.x - 100000, transform.localPosition.y - 100000, 0);
			}
			_charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("pet_skill_name_FuHuo"));
			if(this is HeroBase)
			{
				DataControl.Instance.SaveHeroState(_char_index, false);
			}
		}
	}

	IEnumerator LaterDisapear()
	{
		// One second after death, the transform moves 100000 units on x and y unless the debug
		// flag keeps everyone alive.
		yield return new WaitForSeconds(1f);
		if(!BattleControl.Instance._debug_never_dead)
		{
			transform.localPosition = new Vector3(transform.localPosition.x + 100000, transform.localPosition.y + 100000, 0);				
		}
	}

	IEnumerator Tibu()
	{
		// Picks the unlocked, living, unplaced hero (position below 0) with the highest level,
		// breaking ties by higher exp. Because the comparisons are strict, the first such hero
		// wins a full tie, and a level 0 hero with 0 exp is never chosen.
		CharBase tibuHero = null;
		int maxlevel = 0;
		int maxexp = 0;
		foreach(CharBase hero in DataControl.Instance._heros)
		{
			if(hero._state._position < 0 && hero._state._unlocked && !hero.IsDead())
			{
				if(hero._state._level > maxlevel || (hero._state._level == maxlevel && hero._state._exp > maxexp))
				{
					maxexp = hero._state._exp;
					maxlevel = hero._state._level;
					tibuHero = hero;
				}
			}
		}

		if(tibuHero != null)
		{
			// After 0.2 s, the substitute takes this hero's slot, this hero moves to -1 and is
			// hidden, BattleControl swaps the two, and a pet popup with the current pet's icon is
			// attached to the substitute.
			yield return new WaitForSeconds(0.2f);
			tibuHero.SetPosition(_state._position);
			SetPosition(-1);
			BattleControl.Instance.ExchangeHero(this, tibuHero);
			tibuHero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("pet_skill_name_TiBu"));
			GameObject petShow = Resources.Load<GameObject>("SkillEffects/BattlePet");
			Utils.Instance.QuickInstantiate(petShow, tibuHero.gameObject.transform).GetComponent<BattlePet>().Setup(MapControl.Instance._pet_state.GetPet()._iconName, true, string.Empty);
		}
		yield return null;
	}

	IEnumerator Fuhuo()
	{
		// After 0.2 s, the dead flag is cleared before the setters run, since SetHp ignores dead
		// characters. HP and MP return at half of max.
		yield return new WaitForSeconds(0.2f);
		
		_dead = false;
		SetHp(HPMax() / 2f);
		SetMp(MPMax() / 2f);		
		
		_charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("pet_skill_name_FuHuo"));
		GameObject petShow = Resources.Load<GameObject>("SkillEffects/BattlePet");
		Utils.Instance.QuickInstantiate(petShow, transform).GetComponent<BattlePet>().Setup(MapControl.Instance._pet_state.GetPet()._iconName, true, string.Empty);
	}

	public void SetHp(float hp)
	{
		// Locked heroes and dead characters ignore HP changes; the revive paths clear _dead before
		// calling this.
		if(this is HeroBase && !_state._unlocked) {return;}
		if(IsDead()) {return;}
		
		// Any drop in HP removes BF_Huanxing and BF_Sleep, so taking damage ends both.
		if(hp < _state._hp)
		{
			//受伤打断冻结
			if(_charAttribute._battleBuffer.ContainsKey("BF_Huanxing"))
			{
				_charAttribute.RemoveBattleBuffer("BF_Huanxing");
			}
			
			if(_charAttribute._battleBuffer.ContainsKey("BF_Sleep"))
			{
				_charAttribute.RemoveBattleBuffer("BF_Sleep");
			}
		}
		
		// Clamped to the range 0 to Hp_max().
		_state._hp = Mathf.Max(0, hp);
		_state._hp = Mathf.Min (_charAttribute.Hp_max(), _state._hp);
		
		if(DataControl.Instance._debug_never_dead)
		{
			_state._hp = Mathf.Max(1, hp);
		}

		RefreshHPBar();
		
		if(_state._hp <= 0)
		{
			// At zero HP, if Recover_hp_when_dead is positive, a roll of Random.Range(0, 100)
			// below 30 saves the character with that percentage of max HP; 2000 max with 25 gives
			// 500.
			if (_charAttribute.Recover_hp_when_dead() > 0 && 30 > UnityEngine.Random.Range(0, 100))
			{
				float recover = _charAttribute.Hp_max() * _charAttribute.Recover_hp_when_dead() / 100;
				_state._hp = Mathf.Max(0, recover);
				_state._hp = Mathf.Min (_charAttribute.Hp_max(), _state._hp);
				_charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Heal, "+" + Utils.GetBattleNumberStr(recover));
				_charAttribute.ShowAddHPEffect();
			}
			else 
			{
				// Death clears all buffers and sets the flag before any revive or substitution is
				// tried.
				_charAttribute.RemoveAllBattleBuffer();
				_dead = true;
				if(this is HeroBase)
				{
					// Heroes get a pet revive only while the battle's revive counter is below 1,
					// rolled against the pet skill value as a percent. If that fails, the state is
					// saved and a substitution may follow under its own counter and roll. Enemies
					// fade out over 1 s and are moved away later.
					if(BattleControl.Instance._fuhuoTimes < 1 && MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.FuHuo) > 0f && UnityEngine.Random.Range(0, 100) < MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.FuHuo))
					{
						BattleControl.Instance._fuhuoTimes++;
						StartCoroutine(Fuhuo());
					}
					else
					{
						DataControl.Instance.SaveHeroState(_char_index, false);
						if(BattleControl.Instance._tibuTimes < 1 && MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.TiBu) > 0f && UnityEngine.Random.Range(0, 100) < MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.TiBu))
						{
							BattleControl.Instance._tibuTimes++;
							StartCoroutine(Tibu());
						}
					}
				}
				else
				{
					TweenAlpha.Begin(_draw.gameObject, 1, 0);
					StartCoroutine(LaterDisapear());
				}
			}
		}
		else if (!_inP2 && _p2AttrRatio > 1 && _state._hp <= _charAttribute.Hp_max() / 2)
		{
			// On the first call that leaves a living character with _p2AttrRatio above 1 at or
			// under half max HP, it scales up, resets its skill choice, clears buffers, may gain
			// immunities, and multiplies attack and defence by the ratio; ratio 1.5 turns 200
			// attack into 300. These changes hold until the next ResetAttribute.
			_inP2 = true;
			iTween.ScaleTo(gameObject, iTween.Hash(new object[]{"scale", new Vector3(1.2f, 1.2f, 1.2f), "islocal", true, "time", 0.3f }));
			if(BattleControl.Instance._p2_effect != null)
			{
				GameObject p2show = Utils.Instance.QuickInstantiate(BattleControl.Instance._p2_effect, transform);
				Utils.Instance.SetLayerRecursive(p2show, "BattleParticle");
			}
			_skillTree.ResetCurrentSkill();
			// Sets HP to exactly half, so any damage past the halfway mark in this hit is dropped.
			_state._hp = _charAttribute.Hp_max() / 2;
			if(_p2Immune)
			{
				_charAttribute._immune_forbid_magic = true;
				_charAttribute._immune_slow = true;
				_charAttribute._immune_stun  = true;
				_charAttribute._immune_stone  = true;
				_charAttribute._immune_sleep  = true;
			}

			_charAttribute.RemoveAllBattleBuffer();
			_charAttribute._attack *= _p2AttrRatio;
			_charAttribute._attack_magic *= _p2AttrRatio;
			_charAttribute._def *= _p2AttrRatio;
			_charAttribute._def_magic *= _p2AttrRatio;
			_charAttribute._reduce_phy_damage_percent += _p2ReduceDamage;
			_charAttribute._reduce_magic_damage_percent += _p2ReduceDamage;
		}
		
		// Outside battle, every hero HP change is saved at once with the flag true.
		if(this is HeroBase && !BattleControl.Instance._inBattle)
		{
			DataControl.Instance.SaveHeroState(_char_index, true);
		}
	}
	
	public void SetMp(float mp)
	{
		// Clamps MP to the range 0 to Mp_max(). Unlike SetHp, dead characters can still have their
		// MP set.
		if(this is HeroBase && !_state._unlocked) {return;}
		
		_state._mp = Mathf.Max(0, mp);
		_state._mp = Mathf.Min (_charAttribute.Mp_max(), _state._mp);
		
		RefreshMPBar();
		
		if(this is HeroBase && !BattleControl.Instance._inBattle)
		{
			DataControl.Instance.SaveHeroState(_char_index, true);
		}
	}
	
	public void SetEp(float ep)
	{
		if(this is HeroBase && !_state._unlocked) {return;}
		
		// EP always stays within 0 to 100.
		_state._ep = Mathf.Max(0, ep);
		_state._ep = Mathf.Min (100f, _state._ep);
		
		RefreshEpProgress();
		
		if(this is HeroBase && !BattleControl.Instance._inBattle)
		{
			DataControl.Instance.SaveHeroState(_char_index, true);
		}
	}
	
	public void SetBullet(int bullet)
	{
		if(this is HeroBase && !_state._unlocked) {return;}
		
		// Clamped to the range 0 to Max_bullet(), then the icons are refreshed.
		_bullet = Mathf.Max(0, bullet);
		_bullet = Mathf.Min (_charAttribute.Max_bullet(), _bullet);
		RefreshBulletShow();
	}
	
	//ep progress refresh
	private void RefreshEpProgress()
	{
		// The EP bar is shown only when the skill tree has a manual skill, filled to EP/100.
		if(_ep_progress_control != null)
		{
			if(_skillTree.FindManualSkill() != null)
			{
				_ep_progress_control.gameObject.SetActive(true);
				_ep_progress_control.SetProgress(_state._ep / 100f);
			}
			else
			{
				_ep_progress_control.gameObject.SetActive(false);
			}
		}
	}
	
	private void RefreshAtkCDProgress()
	{
		if(_atk_cd_progress != null)
		{
			UISprite sprite = _atk_cd_progress.GetComponent<UISprite>();
			// Width 100 means full charge; a charge of 500 out of 1000 gives width 50, and charge
			// above max is capped.
			float atk_cd = Mathf.Min(_atk_cd, _atk_max);
			sprite.width = (int)(100 * atk_cd / _atk_max);
		}
	}
	
	private void RefreshHPBar()
	{
		if(_hp_progress != null)
		{
			UISprite sprite = _hp_progress.GetComponent<UISprite>();
			// Width is the HP ratio times 100, capped at 100.
			sprite.width = (int)(100 * Mathf.Min(1f, _state._hp / HPMax()));
		}
	}
	
	private void RefreshMPBar()
	{
		if(_mp_progress != null)
		{
			UISprite sprite = _mp_progress.GetComponent<UISprite>();
			sprite.width = (int)(100 * Mathf.Min(1f, _state._mp / MPMax()));
		}
	}
	
	public void UpdateBattleStatus()
	{
		//poisoning 
		if(_charAttribute._battleBuffer.ContainsKey("BF_Poisoning"))
		{
			// Poison ticks once at least 3 action frames have passed. Damage spreads the remaining
			// total over the remaining duration for the elapsed frames, at least 1 and at most
			// what is left. 90 over 9 frames, after 3 frames, deals 30 and leaves 60 over 6.
			BattleBuffer _buffer = _charAttribute._battleBuffer["BF_Poisoning"];
			int action_interval = BattleControl.Instance._actionFrame - _buffer._lastFrame;
			if(action_interval >= 3)
			{
				_buffer._lastFrame = BattleControl.Instance._actionFrame;
				float value = _buffer._value * action_interval / _buffer._duration;
				value = Mathf.Min(_buffer._value, Mathf.Max(1, value));
				_buffer._value -= value;
				_buffer._duration -= action_interval;
				if(_buffer._duration <= 0)
				{
					// Removal happens before the damage is applied; the local reference still
					// serves the SetHp call and the message.
					_charAttribute.RemoveBattleBuffer(_buffer.key);
				}
				SetHp(_state._hp - value);
				_charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage, "- " + Utils.GetBattleNumberStr(value));
			}
		}
		if(_charAttribute._battleBuffer.ContainsKey("BF_Huanxing"))
		{
			// Uses the same spreading formula every 2 frames, but adds MP instead of dealing
			// damage.
			BattleBuffer _buffer = _charAttribute._battleBuffer["BF_Huanxing"];
			int action_interval = BattleControl.Instance._actionFrame - _buffer._lastFrame;
			if(action_interval >= 2)
			{
				_buffer._lastFrame = BattleControl.Instance._actionFrame;
				float value = _buffer._value * action_interval / _buffer._duration;
				value = Mathf.Min(_buffer._value, Mathf.Max(1, value));
				_buffer._value -= value;
				_buffer._duration -= action_interval;
				if(_buffer._duration <= 0)
				{
					_charAttribute.RemoveBattleBuffer(_buffer.key);
				}
				SetMp(_state._mp + value);
				_charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_mana, "+ " + Utils.GetBattleNumberStr(value));
			}
		}
		
		_charAttribute.RefreshBufferStatus();
		
		if(_draw != null)
		{
			if(IsDead())
			{
				_draw.GetComponent<UIWidget>().color = Color.red;
			}
			else 
			{
				_draw.GetComponent<UIWidget>().color = Color.white;
			}
		}
	}

	public float GetNextAtkCD()
	{
		// Preview of the charge after one more tick, without changing it.
		return _atk_cd + Spd();
	}

	public float GetAtkCD()
	{
		return _atk_cd;
	}

	public void SetAtkCD(float atkcd)
	{
		_atk_cd = Mathf.Max(0, atkcd);
		RefreshAtkCDProgress();
	}

	public bool CanAddAct()
	{
		// Any of the four disabling buffers, or BF_Huanxing, blocks further hits; Action checks
		// this before each hit of a multi-hit action.
		if (_charAttribute._battleBuffer.ContainsKey("BF_Stun") || 
			_charAttribute._battleBuffer.ContainsKey("BF_Sleep") ||
			_charAttribute._battleBuffer.ContainsKey("BF_Stone") ||
			_charAttribute._battleBuffer.ContainsKey("BF_Frozen"))
		{
			return false;
		}
		//受伤打断冻结
		if(_charAttribute._battleBuffer.ContainsKey("BF_Huanxing"))
		{
			return false;
		}
		return true;
	}
	
	public bool AtkCD()
	{
		// On reaching _atk_max, one attack is ready and the surplus carries over, capped at 500.
		// 950 + 120 = 1070 fires and leaves 70; 900 + 700 = 1600 fires and leaves 500, not 600.
		_atk_cd += Spd();
		RefreshAtkCDProgress();
		
		if(_atk_cd >= _atk_max)
		{
			_atk_cd -= _atk_max;
			_atk_cd = Mathf.Min(500, _atk_cd);
			return true; //every 2s atk
		}
		return false;
	}
	
	public SkillBase CheckStartSkill()
	{
		// Returns a start skill at most once per round; only Reset clears the flag. Current MP is
		// passed so the tree can choose.
		if (_skillTree != null && !_has_cast_start_skill)
		{
			SkillBase startSkill = _skillTree.FindStartSkill(_state._mp);
			if (startSkill != null)
			{
				_has_cast_start_skill = true;
				return startSkill;
			}
		}
		
		return null;
	}
	
	public void BeDark(bool isdark)
	{
		// Fades every UI widget in the hierarchy to alpha 0.2, or back to 1, over 0.15 s. Objects
		// whose names contain DamageShow are skipped, and dead characters are left as they are.
		if(IsDead()) 
		{
			return;
		}
		if (isdark)
		{
			UIWidget[] childs = GetComponentsInChildren<UIWidget>();
			foreach (UIWidget child in childs)
			{
				if(!child.gameObject.name.Contains("DamageShow"))
				{
					TweenAlpha.Begin(child.gameObject, 0.15f, 0.2f);
				}
			}
		}
		else
		{
			UIWidget[] childs = GetComponentsInChildren<UIWidget>();
			foreach (UIWidget child in childs)
			{
				if(!child.gameObject.name.Contains("DamageShow"))
				{
					TweenAlpha.Begin(child.gameObject, 0.15f, 1f);
				}
			}
		}
	}
	
	public void ReadyAction(bool isready)
	{
		// Ready characters scale to 1.2 on x and y; others return to 1.
		TweenColor.Begin(gameObject, 0.15f, Color.white);
		if(isready) 
		{
			iTween.ScaleTo(gameObject, iTween.Hash(new object[]{"scale", new Vector3(1.2f, 1.2f, 1), "time", 0.15f, "islocal", true }));
		}
		else 
		{
			iTween.ScaleTo(gameObject, iTween.Hash(new object[]{"scale", Vector3.one, "time", 0.15f, "islocal", true }));
		}
	}
	
	//skill为空 代表普攻
	public IEnumerator Action(List<CharBase> _heros, List<CharBase> _enemys, SkillBase skill, bool autoSeekSkill)
	{
		// A disabled character skips the whole action, including EP gain and skill cost.
		if (_charAttribute._battleBuffer.ContainsKey("BF_Stun") || 
			_charAttribute._battleBuffer.ContainsKey("BF_Sleep") ||
			_charAttribute._battleBuffer.ContainsKey("BF_Stone") ||
			_charAttribute._battleBuffer.ContainsKey("BF_Frozen"))
		{
			yield break;
		}

		SkillBase currentSkill = skill;
		
		// With no skill given and autoSeekSkill set, the tree picks one, using the phase flag.
		if(currentSkill == null && _skillTree != null && autoSeekSkill)
		{
			currentSkill = _skillTree.SeekCurrentSkill(this, _inP2);
		}
		
		// BF_Forbid_magic turns the action into a normal attack for every character except index
		// 11.
		if(_char_index != 11 && _charAttribute._battleBuffer.ContainsKey("BF_Forbid_magic"))
		{
			currentSkill = null;
		}

		if (_charAttribute._battleBuffer.ContainsKey("BF_Stay"))
		{
			if(currentSkill == null && _isMelee)
			{
				yield return null;
			}
			
			if(currentSkill != null && currentSkill._isMelee)
			{
				yield return null;
			}
		}
		
		int actionCount = 1;
		
		// The hit count comes from SkillHelper. EP +10 and the skill cost are paid once, before
		// any hit, even if later hits are blocked.
		actionCount = SkillHelper.GetInstance().CalculationSkillActionCount(currentSkill, this);
		
		//加怒气
		SkillHelper.GetInstance().AddEp(this, 10);
		
		//扣蓝
		SkillHelper.GetInstance().SkillCost(currentSkill, this);
		
		// World position before any movement: the return point for teleporting attacks and the
		// origin passed to skill effects.
		Vector3 old_pos = transform.position;
		int actionIndex = 0;
		
		while(actionIndex < actionCount)
		{
			if(!CanAddAct())
			{
				break;
			}
			
			List<CharBase> targetFriends = new List<CharBase>();
			List<CharBase> targetEnemies = new List<CharBase>();
			
			// Live lists are rebuilt on every hit, so characters killed by an earlier hit are left
			// out.
			List<CharBase> liveEnemies = new List<CharBase>();
			foreach(CharBase enemy in _enemys)
			{
				if(!enemy.IsDead())
				{
					liveEnemies.Add(enemy);
				}
			}
			List<CharBase> liveHeros = new List<CharBase>();
			foreach(CharBase hero in _heros)
			{
				if(!hero.IsDead())
				{
					liveHeros.Add(hero);
				}
			}
			
			SkillHelper.GetInstance().CalculationSkillTarget(currentSkill, this, liveHeros, liveEnemies, ref targetFriends, ref targetEnemies);
			
			//charge
			iTween.MoveTo(_draw.gameObject, iTween.Hash(new object[]{"y", _pre_y + 15, "time", 0.3f, "islocal", true }));
			// Bounce: up 15 units over 0.3 s, back to _pre_y after a 0.4 s delay, with a matching
			// 1.1 scale pulse.
			iTween.MoveTo(_draw.gameObject, iTween.Hash(new object[]{"y", _pre_y, "time", 0.2f, "islocal", true, "delay", 0.4f}));
			iTween.ScaleTo(_draw.gameObject, iTween.Hash(new object[]{"scale", new Vector3(1.1f, 1.1f, 1.1f),"time", 0.3f, "islocal", true }));
			iTween.ScaleTo(_draw.gameObject, iTween.Hash(new object[]{"scale", new Vector3(1f, 1f, 1f),"time", 0.2f, "islocal", true, "delay", 0.4f}));
			
			RefreshAtkCDProgress();
			
			if(_state._guard != null)
			{
			}
			
			// Defaults to the instance's attack object and sounds. The character with index 12
			// switches to _atk_obj2, the plain attack sound and no hit sound when slot 6 holds a
			// Weapon_Sword; a wolf-form character always switches.
			GameObject base_atk_obj = _atk_obj;
			string cur_attacksound = attackSound;
			string cur_hitsound = hitSound;
			if(_char_index == 12)
			{
				if(_state._equipments.ContainsKey(6) && _state._equipments[6] != null && _state._equipments[6]._type == Equipment.EquipmentType.Weapon_Sword && _atk_obj2 != null)
				{
					base_atk_obj = _atk_obj2;
					cur_attacksound = "normal_attack";
					cur_hitsound = string.Empty;
				}
			}
			if(_state._isWolf)
			{
				base_atk_obj = _atk_obj2;
				cur_attacksound = "normal_attack";
				cur_hitsound = string.Empty;
			}
			if(currentSkill == null)
			{
				if(cur_attacksound != null) {SoundManager.Instance.PlaySound(cur_attacksound);}
			}
			else
			{
				if(currentSkill.skillSound != null) {SoundManager.Instance.PlaySound(currentSkill.skillSound, currentSkill.skillSoundDelay);}
			}
			
			// Effect anchors: a single-target skill uses the first enemy, else the first friend.
			// Multi-target kinds use every enemy, then every friend. Fixed kinds use the battle's
			// enemy or hero center. A normal attack collects every target, like the multi-target
			// kinds.
			List<Transform> targets = new List<Transform>();
			if (currentSkill != null)
			{
				if(currentSkill._effect_pos_type == SkillBase.EffectPosType.SingleTarget)
				{
					if(targetEnemies.Count > 0) 
					{
						targets.Add(targetEnemies[0].transform);
					}
					else if(targetFriends.Count > 0)
					{
						targets.Add(targetFriends[0].transform);
					}
				}
				else if(currentSkill._effect_pos_type == SkillBase.EffectPosType.MultiTarget || currentSkill._effect_pos_type == SkillBase.EffectPosType.MultiTarget_Delay)
				{
					foreach(CharBase enemy in targetEnemies)
					{
						targets.Add(enemy.transform);
					}
					foreach(CharBase friend in targetFriends)
					{
						targets.Add(friend.transform);
					}
				}
				else if(currentSkill._effect_pos_type == SkillBase.EffectPosType.FixPos_EnemyAll)
				{
					targets.Add(BattleControl.Instance._enemy_center);
				}
				else if(currentSkill._effect_pos_type == SkillBase.EffectPosType.FixPos_HeroAll)
				{
					targets.Add(BattleControl.Instance._hero_center);
				}
			}
			else
			{
				foreach(CharBase enemy in targetEnemies)
				{
					targets.Add(enemy.transform);
				}
				foreach(CharBase friend in targetFriends)
				{
					targets.Add(friend.transform);
				}
			}

			float duration = 0f;
			for(int i = 0; i < targets.Count; i++)
			{
				Transform target = targets[i];
				GameObject effect_obj = null;
				//上飞行道具
				if(currentSkill != null && currentSkill._effect_obj != null)
				{
					// Only the last hit of the action passes true as the first effect flag; the
					// second flag is false for MultiTarget_Delay.
					if(actionIndex == actionCount - 1)
					{
						if(currentSkill._effect_pos_type == SkillBase.EffectPosType.MultiTarget_Delay)
						{
							StartCoroutine(currentSkill.PlayEffect(transform, target, old_pos, true, false));
						}
						else
						{
							StartCoroutine(currentSkill.PlayEffect(transform, target, old_pos, true, true));
						}
					}
					else
					{
						StartCoroutine(currentSkill.PlayEffect(transform, target, old_pos, false, false));
					}
					// After the last target, waits 80 percent of the effect's duration (1.0 s
					// becomes 0.8 s). For MultiTarget_Delay, earlier targets wait 0.3 s each.
					duration = currentSkill._effect_obj.GetComponent<EffectSingleTarget>()._duration * 0.8f;
					if(i == targets.Count - 1 && duration > 0)
					{
						yield return new WaitForSeconds(duration);
					}
					else if(currentSkill._effect_pos_type == SkillBase.EffectPosType.MultiTarget_Delay)
					{
						yield return new WaitForSeconds(0.3f);
					}
				}
				else
				{
					Vector3 pre_pos = old_pos;
					// Teleporting move types fade out and lift, reappear 0.15 above or below the
					// target and slide onto it. After the attack object spawns, they return to
					// pre_pos after 0.2 s; other types wait only after the last target.
					if(_movetype == SkillBase.MoveType.AppearFromUp || _movetype == SkillBase.MoveType.AppearFromDown)
					{
						TweenColor.Begin(gameObject, 0.15f, new Color(1f, 1f, 1f, 0f));
						iTween.MoveTo(gameObject, iTween.Hash(new object[]{"position", pre_pos + new Vector3(0, 0.1f, 0), "time", 0.15f, "easetype", iTween.EaseType.easeOutSine}));
						yield return new WaitForSeconds(0.3f);
						
						transform.position = target.position + new Vector3(0, (_movetype == SkillBase.MoveType.AppearFromUp) ? 0.15f : -0.15f, 0);
						TweenColor.Begin(gameObject, 0.25f, new Color(1f, 1f, 1f, 1f));
						iTween.MoveTo(gameObject, iTween.Hash(new object[]{"position", target.position + new Vector3(0, 0, -0.1f), "time", 0.25f, "easetype", iTween.EaseType.easeOutSine}));
						yield return new WaitForSeconds(0.3f);
					}
					
					// The attack object is spawned under this character's parent, at its position,
					// and aimed at the target.
					effect_obj = Utils.Instance.QuickInstantiate(base_atk_obj, transform.parent);
					effect_obj.transform.position = transform.position;
					effect_obj.GetComponent<EffectSingleTarget>()._target_pos = target.gameObject.transform.position;
					
					//特效有效果时间等待 或无效果时间等待(辅助技等)
					duration = base_atk_obj.GetComponent<EffectSingleTarget>()._duration * 0.8f;
					if(_movetype == SkillBase.MoveType.AppearFromUp || _movetype == SkillBase.MoveType.AppearFromDown)
					{
						yield return new WaitForSeconds(0.2f);
						transform.position = pre_pos + new Vector3(0, 0.1f, 0);
						iTween.MoveTo(gameObject, iTween.Hash(new object[]{"position", pre_pos, "time", 0.4f, "easetype", iTween.EaseType.easeOutSine}));
					}
					else if(target == targets[targets.Count - 1] && duration > 0)
					{
						yield return new WaitForSeconds(duration);
					}
				}
			}
			
			// Damage and effects are applied once per hit, after the animations; a normal attack
			// passes a null skill.
			SkillHelper.GetInstance().CastSkill(currentSkill, this, targetFriends, targetEnemies);
			
			// Only characters alive at the start of this hit tick their status and show one forced
			// message each.
			foreach(CharBase enemy in liveEnemies)
			{
				enemy.UpdateBattleStatus();
				enemy.UpdateDmageShow(true);
			}

			foreach(CharBase friend in liveHeros)
			{
				friend.UpdateBattleStatus();
				friend.UpdateDmageShow(true);
			}

			if(currentSkill == null)
			{
				if(cur_hitsound != null) {SoundManager.Instance.PlaySound(cur_hitsound);}
			}
			else
			{
				if(currentSkill.hitSound != null) {SoundManager.Instance.PlaySound(currentSkill.hitSound, currentSkill.hitSoundDelay);}
			}
			
			actionIndex++;
		}

		if (_charAttribute._battleBuffer.ContainsKey("Mifa_nengliang"))
		{
			// The buffer is dropped after any action whose passed-in skill is not of the
			// Mifa_nengliang effect type.
			if(skill == null || skill._effectType != SkillBase.SkillType.Mifa_nengliang)
			{
				_charAttribute.RemoveBattleBuffer("Mifa_nengliang");
			}
		}
		
		if(_state._guard != null)
		{
			// A guard rolls to act after every action except one started with a Start-type skill,
			// and this coroutine waits for the guard's action.
			bool bStart = skill != null && skill._castType == SkillBase.SkillCastType.Start;
			if(!bStart && _state._guard.CheckChance())
			{
				yield return StartCoroutine(_state._guard.Action(this, _heros, _enemys, SkillBase.SkillCastType.Active));
			}
		}
	}
	
	public void UpdateDmageShow(bool bForceShow)
	{
		// Each call shows only the oldest queued message. Unforced calls within 0.2 s of the last
		// popup do nothing.
		if(bForceShow || Time.time - _lastUpdateTime > 0.2f)
		{
			_lastUpdateTime = Time.time;
			//damage show
			if(_charAttribute._battleStatusMessage.Count > 0) 
			{
				BattleStatusMessage message = _charAttribute._battleStatusMessage[0];
				GameObject newDamageValue = Utils.Instance.QuickInstantiate(_damage_value_show, transform);
				
				//default offset
				newDamageValue.transform.localPosition -= new Vector3(0, 0, 0);
				
				newDamageValue.GetComponent<DamageShowControl>().Setup(message, 1f);
				_charAttribute._battleStatusMessage.RemoveAt(0);
			}
		}
	}
	
	//被穿戴
	public void SetGuard(GuardianSpirit guard)
	{
		// The previous guard is detached by setting its hero index to -1, then the new one is
		// linked both ways, rebuilt with the other heroes, and saved.
		if(_state._guard != null)
		{
			_state._guard._hero_index = -1;
		}
		
		_state._guard = guard;
		guard._hero_index = _char_index;
		
		ResetAttribute();
		ResetOtherHeroAttr();
		DataControl.Instance.SaveHeroGuard(_char_index, guard);
	}
	
	public void RemoveGuard(GuardianSpirit guard)
	{
		// Unlinks the guard on both sides, rebuilds this and the other heroes, and saves a null
		// guard.
		guard._hero_index = -1;
		_state._guard = null;
		ResetAttribute();
		ResetOtherHeroAttr();
		DataControl.Instance.SaveHeroGuard(_char_index, null);
	}
	
	public void SetEquipment(int pos, Equipment equip)
	{
		// Adds or overwrites slot pos, then rebuilds and saves.
		if(!_state._equipments.ContainsKey(pos))
		{
			_state._equipments.Add(pos,equip);
		}
		else 
		{
			_state._equipments[pos] = equip;
		}
		ResetAttribute();
		ResetOtherHeroAttr();
		DataControl.Instance.SaveHeroEquipment(_char_index, pos, equip);
	}
	
	public void RemoveEquipment(int pos)
	{
		// An empty slot leads to no rebuild and no save.
		if(_state._equipments.ContainsKey(pos))
		{
			_state._equipments.Remove(pos);
			ResetAttribute();
			ResetOtherHeroAttr();
			DataControl.Instance.SaveHeroEquipment(_char_index, pos, null);
		}
	}
	
	public void OnClickHero()
	{
	}
	
	public void CheckSthWhenEnemyDie()
	{
		if (_charAttribute.Recover_when_enemy_die() > 0)
		{
			// HP gain is the flat value plus a percentage of max HP, and MP gain is a tenth of the
			// flat value. Flat 50, 10 percent and 2000 max give 250 HP and 5 MP. Runs only when
			// the flat value is positive.
			float recover = _charAttribute.Recover_when_enemy_die() + _charAttribute.Recover_when_enemy_die_percent() * _charAttribute.Hp_max() / 100;
			float mp = _charAttribute.Recover_when_enemy_die() / 10;
			SetHp(_state._hp + recover);
			SetMp(_state._mp + mp);
			_charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Heal, "+" + Utils.GetBattleNumberStr(recover));
			_charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_mana, "+" + Utils.GetBattleNumberStr(mp));
		}
	}
	
	public int GetEquipmentPos(Equipment equip)
	{
		// Returns the key of the first slot whose value equals equip, or -1 if none does.
		foreach (KeyValuePair<int, Equipment> item in _state._equipments)
		{
			if(item.Value == equip)
			{
				return item.Key;
			}
		}
		return -1;
	}
	
	public string GetUnlockRequire()
	{
		// Treats _unlock_require as a localization key.
		return Localization.Get(_unlock_require);
	}
}
