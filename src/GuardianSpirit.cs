/*
 * A guardian item that is attached to a hero and fires its skills in battle. It is built at random
 * by GeneratWithType, with Generat and GeneratWithName only choosing the type, or restored from
 * saved JSON by Load. Both paths fill _skills, set _template and end in Setup, which computes
 * _attribute through ResetAttribute. Skill slot 0 holds the active skill that Action and
 * CheckProtect use, and later slots hold passives whose levels SetLevel spreads out from the
 * guard's level. AddExp, SetEquipment and RemoveEquipment recompute attributes and write Save's
 * JSON through DataControl.SaveGuard under the _index key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class GuardianSpirit : ItemBase
{
    public GuardianSpiritType _type;
    /// <summary>
    /// _template supplies base stats and the active skill. It stays null until GeneratWithType or
    /// Load assigns it, and GetGuardType, Setup and ResetAttribute dereference it.
    /// </summary>
    private GuardianSpiritTemplate _template;
    public string _name;
    public GuardianSpiritAttribute _attribute;

    /// <summary>
    /// _index is the save key. It is -1 until GuardianSpiritManager.AddGuard assigns one or Load
    /// reads one.
    /// </summary>
    public int _index = -1;
    /// <summary>
    /// -1 means the guard is attached to no hero, and CheckChance then skips the hero bonus and the
    /// 90 cap.
    /// </summary>
    public int _hero_index = -1;
    /// <summary>
    /// Percent trigger chance, copied into _attribute._chance by ResetAttribute. ObscuredInt values
    /// are cast to int before arithmetic throughout.
    /// </summary>
    public ObscuredInt _chance = 1;
    public ObscuredInt _level = 1;
    public ObscuredInt _exp = 0;
    public ObscuredInt _star = 1;
    /// <summary>
    /// Scales base stats by zizhi/100, so 100 is neutral. Rolled values run from 80 to 130.
    /// </summary>
    public ObscuredInt _zizhi = 100;
    /// <summary>
    /// Keys are equipment slots, and Load restores only slots 0 and 1.
    /// </summary>
    public Dictionary<int, Equipment> _equipments = new Dictionary<int, Equipment>();
    /// <summary>
    /// Index 0 is the active skill and the rest are passives. SetLevel and GeneratorGs iterate the
    /// whole list.
    /// </summary>
    public List<SkillBase> _skills = new List<SkillBase>();

    public string GetName()
    {
        return Localization.Get(_name);
    }

    public GuardianSpiritTemplate.TType GetGuardType()
    {
        return _template.GetGuardType();
    }

    static public GuardianSpirit Generat()
    {
        GuardianSpirit guard = new GuardianSpirit();
        // Range with int bounds excludes the upper bound, so the roll is an index from 0 to count
        // - 1, which is cast directly to the enum.
        int count = System.Enum.GetNames(guard._type.GetType()).Length;
        GuardianSpiritType gt = (GuardianSpiritType)UnityEngine.Random.Range(0, count);
        return GeneratWithType(gt);
    }

    static public GuardianSpirit GeneratWithName(string name)
    {
        GuardianSpiritType type;

        // An unknown name returns null instead of a guard. GuardianSpiritManager.AddGuard ignores
        // null.
        switch (name)
        {
            case "eneny_name_shouyuzhifeng":
                type = GuardianSpiritType.Shouyuzhifeng;
                break;

            case "eneny_name_jugui":
                type = GuardianSpiritType.Jugui;
                break;

            case "eneny_name_huoyanmoya":
                type = GuardianSpiritType.Moya;
                break;

            case "eneny_name_jumang":
                type = GuardianSpiritType.Jumang;
                break;

            case "eneny_name_shamojuxie":
                type = GuardianSpiritType.Shamojuxie;
                break;

            case "eneny_name_juxiongguai":
                type = GuardianSpiritType.Juxiongguai;
                break;

            case "eneny_name_bianyileiniao":
                type = GuardianSpiritType.Bianyileiniao;
                break;

            case "eneny_name_henanqishi":
                type = GuardianSpiritType.Heianqishi;
                break;

            case "eneny_name_heiwushi":
                type = GuardianSpiritType.Heiwushi;
                break;

            case "eneny_name_sishenshizhe":
                type = GuardianSpiritType.Sishenshizhe;
                break;

            case "eneny_name_duoluotianshi":
                type = GuardianSpiritType.Duoluotianshi;
                break;

            case "eneny_name_molong":
                type = GuardianSpiritType.Molong;
                break;

            case "eneny_name_pofazhihuang":
                type = GuardianSpiritType.Pofazhihuang;
                break;

            case "eneny_name_shamoduxie":
                type = GuardianSpiritType.Shamoduxie;
                break;

            case "eneny_name_shamoguaiying":
                type = GuardianSpiritType.Shamoguaiying;
                break;

            case "eneny_name_shamoyelang":
                type = GuardianSpiritType.Shamoyelang;
                break;

            case "eneny_name_bianfu":
                type = GuardianSpiritType.Bianfu;
                break;

            case "eneny_name_duxie":
                type = GuardianSpiritType.Duxie;
                break;

            case "eneny_name_zhizhu":
                type = GuardianSpiritType.Zhizhu;
                break;

            case "eneny_name_laoshu":
                type = GuardianSpiritType.Hedaolaoshu;
                break;

            case "eneny_name_mofaguaiyu":
                type = GuardianSpiritType.Mofaguaiyu;
                break;

            case "eneny_name_mobang":
                type = GuardianSpiritType.Mobang;
                break;

            case "eneny_name_moman":
                type = GuardianSpiritType.Moman;
                break;

            default:
                return null;
        }


        return GeneratWithType(type);
    }

    static public GuardianSpirit GeneratWithType(GuardianSpiritType type)
    {
        GuardianSpirit guard = new GuardianSpirit();
        guard._type = type;

        // ran is 0..9. A 0 gives 3 stars (10%), 1..3 gives 2 stars (30%) and 4..9 gives 1 star
        // (60%).
        int ran = UnityEngine.Random.Range(0, 10);
        if(ran <1 )
        {
            guard._star = 3;
        }
        else if(ran < 4)
        {
            guard._star = 2;
        }
        else
        {
            guard._star = 1;
        }

        // A 1-in-50 roll grants the top chance of 30. Otherwise the chance is 15 to 29, because
        // the upper bound is exclusive.
        if(UnityEngine.Random.Range(0, 50) == 0)
        {
            guard._chance = 30;
        }
        else
        {
            guard._chance = UnityEngine.Random.Range(15, 30);
        }

        // zizhi ends up between 80 and 130 inclusive.
        guard._zizhi = UnityEngine.Random.Range(80, 131);

        // Skills are added before SetLevel because SetLevel divides the level among whatever is in
        // _skills. The active skill goes in first so that it sits at index 0.
        guard._template = GuardianSpiritTemplate.GetTemplate(guard._type);
        guard._skills.Add(guard._template.GetMainSkill());
        List<SkillBase> passive = GuardianSpiritManager.Instance.GetPassiveSkills(guard._template);
        guard._skills.AddRange(passive);
        // Setup runs last because ResetAttribute needs the template, the skills and their levels.
        guard.SetLevel(1);
        guard.Setup();
        return guard;
    }

    public bool AddExp(int exp)
    {
        // _exp holds only the leftover toward the next level, because CheckLevelUp subtracts each
        // level's cost as that cost is consumed.
        _exp = (int)_exp + exp;
        bool ret = CheckLevelUp();
        // The guard is saved on every call, even when ret is false, so the new exp is persisted as
        // well as any level-up.
        JSONObject json = Save(this);
        if(json != null)
        {
            DataControl.Instance.SaveGuard(json, _index.ToString());
        }
        return ret;
    }

    private void SetLevel(int level)
    {
        _level = level;

        // Levels above 40 count half toward skill levels, and levels above 80 count a quarter.
        // Level 60 gives 50, level 100 gives 60 + 5 = 65, and level 80 gives 60 from the middle
        // branch, matching where the top branch starts.
        int tempLevel = level;

        if(level > 80)
        {
            tempLevel = 60 + (level - 80)/4;
        }
        else if(level > 40)
        {
            tempLevel = 40 + (level - 40) / 2;
        }
        else
        {
            tempLevel = level;
        }

        // tempLevel is split across the skills so the shares sum to it, with earlier skills taking
        // the remainder: 10 over 4 skills gives 3, 3, 2, 2. At level 1 only the active skill gets
        // level 1. Each share is capped at star * 2 + 14, which is 16 at 1 star and 20 at 3 stars.
        for(int i = 0; i < _skills.Count; ++i)
        {
            SkillBase base1 = _skills[i];
            base1._currentLevel = (tempLevel + _skills.Count - i - 1) / _skills.Count;
            int maxLevel = ((int)_star * 2 + 14);
            base1._currentLevel = Mathf.Min(maxLevel, base1._currentLevel);
        }
    }

    private bool CheckLevelUp()
    {
        bool ret = false;
        // A large exp gain can pass several levels in one call. Each pass charges the cost of the
        // next level at the current star count and rebuilds the attributes.
        while ((int)_exp >= LevelUpExp())
        {
            _exp -= LevelUpExp();
            SetLevel((int)_level + 1);
            ret = true;
            ResetAttribute();
        }
        return ret;
    }

    public int LevelUpExp()
    {
        return Economicystem.GetGuardLevelUpExp((int)_level + 1, (int)_star);
    }

    public bool CheckChance()
    {
        // Starts from the attribute value, which ResetAttribute seeds from _chance before it
        // applies equipment and skills.
        float realChance = _attribute._chance;

        if (MapControl.Instance.HasHufu(HuFu.HuFuType.LingHunDai))
            realChance += 5;


        // The 90 cap applies only to guards attached to a hero. Example: 25 base + 5 from the hufu
        // + 10 from the hero gives 40, so a roll of 0..39 out of 0..99 succeeds.
        if (_hero_index != -1)
        {
            realChance += DataControl.Instance._heros[_hero_index]._charAttribute._add_guard_chance;
            realChance = Mathf.Min(realChance, 90);
        }

        // _test_all_skill forces success regardless of the roll.
        if (UnityEngine.Random.Range(0, 100) < realChance || DataControl.Instance._test_all_skill)
        {
            return true;
        }

        return false;
    }

    private void Display(CharBase parentHero)
    {
        // Loads the BattleGuard prefab, parents a copy under the hero and places it 60 units along
        // the hero's local x axis.
        GameObject go = (GameObject)Resources.Load("SkillEffects/BattleGuard");
        GameObject guardOBJ = Utils.Instance.QuickInstantiate(go, parentHero.transform);
        BattleGuard bg = guardOBJ.GetComponent<BattleGuard>();
        bg.Setup(_iconName, string.Empty);
        guardOBJ.transform.localPosition = new Vector3(60f, 0, 0);
    }

    public float CheckProtect()
    {
        SkillBase currentSkill = null;

        if (_template != null)
        {
            currentSkill = _skills[0];
        }

        // Only the active skill at index 0 counts, and only when it fires on UnderAttack with type
        // Guard_Protect. Any other guard returns 0.
        if (currentSkill != null && currentSkill._castType == SkillBase.SkillCastType.UnderAttack && currentSkill._type == SkillBase.SkillType.Guard_Protect)
        {
            return currentSkill.GetCurrentValue();
        }

        return 0;
    }

    /// <summary>
    /// Coroutine that casts the active skill at index 0 when its cast type matches skillCastType.
    /// It plays the skill's visuals and sounds, applies the skill through SkillHelper.CastSkill
    /// with this guard's _attribute, and then refreshes every unit that was alive before the cast.
    /// </summary>
    public IEnumerator Action(CharBase parentHero, List<CharBase> _heros, List<CharBase> _enemys, SkillBase.SkillCastType skillCastType)
    {
        SkillBase currentSkill = null;

        if (_template != null)
        {
            currentSkill = _skills[0];
        }



        if (currentSkill != null)
        {
            if (currentSkill._castType != skillCastType)
            {
                // A mismatch ends the coroutine before anything is displayed, so a guard fires
                // only on the trigger its skill declares.
                yield break;
            }

            List<CharBase> targetFriends = new List<CharBase>();
            List<CharBase> targetEnemies = new List<CharBase>();
            List<CharBase> liveEnemies = new List<CharBase>();

            List<CharBase> liveHeros = new List<CharBase>();

            // The live lists are snapshots taken before casting, so the refresh loops at the end
            // still visit units that this cast kills.
            foreach (CharBase hero in _heros)
            {
                if (!hero.IsDead())
                {
                    liveHeros.Add(hero);
                }
            }

            foreach (CharBase enemy in _enemys)
            {
                if (!enemy.IsDead())
                {
                    liveEnemies.Add(enemy);
                }
            }


            Display(parentHero);

            // Fills targetFriends and targetEnemies from the live lists through ref.
            SkillHelper.GetInstance().CalculationSkillTarget(currentSkill, parentHero, liveHeros, liveEnemies, ref targetFriends, ref targetEnemies);

            if (currentSkill.skillSound != null)
            {
                SoundManager.Instance.PlaySound(currentSkill.skillSound, currentSkill.skillSoundDelay);
            }

            List<Transform> targets = new List<Transform>();
            // A single-target effect aims at the first enemy and falls back to the first friend.
            // If both lists are empty, targets stays empty and no effect plays, but CastSkill
            // still runs.
            if (currentSkill._effect_pos_type == SkillBase.EffectPosType.SingleTarget)
            {
                if (targetEnemies.Count > 0)
                {
                    targets.Add(targetEnemies[0].transform);
                }
                else if (targetFriends.Count > 0)
                {
                    targets.Add(targetFriends[0].transform);
                }

                


            }
            else if (currentSkill._effect_pos_type == SkillBase.EffectPosType.MultiTarget || currentSkill._effect_pos_type == SkillBase.EffectPosType.MultiTarget_Delay)
            {
                foreach (CharBase c in targetEnemies)
                {
                    targets.Add(c.transform);
                }

                foreach (CharBase c in targetFriends)
                {
                    targets.Add(c.transform);
                }
            }
            else if (currentSkill._effect_pos_type == SkillBase.EffectPosType.FixPos_EnemyAll)
            {
                // Whole-side effects play once at the battle's fixed center transform rather than
                // on each unit.
                targets.Add(BattleControl.Instance._enemy_center);
            }
            else if (currentSkill._effect_pos_type == SkillBase.EffectPosType.FixPos_HeroAll)
            {
                targets.Add(BattleControl.Instance._hero_center);
            }



            float duration = 0;
            for (int i = 0; i < targets.Count; ++i)
            {
                Transform target = targets[i];

                if (currentSkill != null)
                {
                    if (currentSkill._effect_obj != null)
                    {

                        parentHero.StartCoroutine(currentSkill.PlayEffect(parentHero.transform, target,
                            parentHero.transform.position, false, false));

                        // The wait is 80% of the duration read from the EffectSingleTarget
                        // component on the effect prefab.
                        duration = currentSkill._effect_obj.GetComponent<EffectSingleTarget>()._duration * 0.8f;

                        // Only the last effect waits that long, and with MultiTarget_Delay the
                        // earlier effects are spaced 0.3 s apart. Example: three targets and a 1 s
                        // effect wait 0.3 s, 0.3 s, then 0.8 s. Other types launch all but the
                        // last effect without waiting.
                        if (i == (targets.Count - 1) && duration > 0)
                        {
                            yield return new WaitForSeconds(duration);
                        }
                        else if (currentSkill._effect_pos_type == SkillBase.EffectPosType.MultiTarget_Delay)
                        {
                            yield return new WaitForSeconds(0.3f);
                        }
                    }
                }
            }
            
            // Damage is applied only after the effect waits have finished.
            SkillHelper.GetInstance().CastSkill(currentSkill, parentHero, targetFriends, targetEnemies, _attribute);

            foreach (CharBase enemy in liveEnemies)
            {
                enemy.UpdateBattleStatus();
                enemy.UpdateDmageShow(true);
            }

            foreach (CharBase friend in liveHeros)
            {
                friend.UpdateBattleStatus();
                friend.UpdateDmageShow(true);
            }

            if (currentSkill.hitSound != null)
            {
                SoundManager.Instance.PlaySound(currentSkill.hitSound, currentSkill.hitSoundDelay);
            }
        }

        yield return null;
    }

    private void Setup()
    {
        // _iconName and _descname are inherited from ItemBase. _descname ends up holding localized
        // text, not the key.
        _iconName = _template.GetIconName();
        _descname = Localization.Get(_template.GetDescName());
        ResetAttribute();
    }

    /// <summary>
    /// Rebuilds the attribute from scratch in a fixed order: chance, template base stats, each
    /// equipped item, then skill bonuses. Gear score comes last so it uses the chance as those
    /// steps left it.
    /// </summary>
    public void ResetAttribute()
    {
        _attribute = new GuardianSpiritAttribute();
        _attribute._chance = _chance;
        _template.CalculationAttribute(_level, _star, _zizhi, _attribute);

        foreach (KeyValuePair<int, Equipment> pair in _equipments)
        {
            EquipmentGenerator.GetInstance().CalculationEquipmentAttribute_Guard(pair.Value, _attribute);
        }

        if(_skills != null)
        {
            SkillHelper.GetInstance().CalculationSkillAttribute_guard(_skills, _attribute);
        }
        



        GeneratorGs();
    }

    void GeneratorGs()
    {
        // Gear score adds the template score, the equipment scores and 40 per skill level
        // including _tempLevel, then scales the total by chance / 50. Example: 100 plus skills at
        // levels 1 and 2 (120) gives 220, which becomes 110 at chance 25.
        _attribute._gs = 0;

        _attribute._gs += _template.CalculationGs(_level, _star, _zizhi);

        foreach (KeyValuePair<int, Equipment> pair in _equipments)
        {
            _attribute._gs += pair.Value._gs;
        }

        if (_skills != null)
        {
            foreach (SkillBase s in _skills)
            {
                _attribute._gs += (s._currentLevel + s._tempLevel) * 40;
            }
        }

        _attribute._gs *= (_attribute._chance / 50f);
    }

    public static GuardianSpirit Load(JSONObject json)
    {
        GuardianSpirit guardianSpirit = new GuardianSpirit();
        guardianSpirit._skills.Clear();

        //0元素是固定为主动技能
        if (json.HasField("skill_0_name"))
        {
            // A name that is not found is skipped rather than leaving a gap, so every later skill
            // shifts down one index.
            SkillBase skill = GuardianSpiritManager.Instance.GetActiveSkillByName(json["skill_0_name"].str);
            if(skill != null)
            {
                guardianSpirit._skills.Add(skill);
            }
        }

        //1-29元素是被动技能
        for (int i = 1; i < 30; ++i)
        {
            if (json.HasField("skill_"+i+"_name"))
            {
                SkillBase skill = GuardianSpiritManager.Instance.GetPassiveSkillByName(json["skill_"+i+"_name"].str);
                if (skill != null)
                {
                    guardianSpirit._skills.Add(skill);
                }
            }
        }

        //初始化技能等级
        if (json.HasField("exp"))
        {
            guardianSpirit._exp = (int)json["exp"].n;
        }

        // star must be read before level because SetLevel caps skill levels by _star, and SetLevel
        // also needs _skills already loaded. Without a level field SetLevel never runs, and the
        // skills keep the levels of their freshly instantiated components.
        if (json.HasField("star"))
        {
            guardianSpirit._star = (int)json["star"].n;
        }

        if (json.HasField("level"))
        {
            guardianSpirit.SetLevel((int)json["level"].n);
        }

        if (json.HasField("chance"))
        {
            guardianSpirit._chance = (int)json["chance"].n;
        }

        if (json.HasField("zizhi"))
        {
            guardianSpirit._zizhi = (int)json["zizhi"].n;
        }

        if (json.HasField("locked"))
        {
            guardianSpirit._locked = (int)json["locked"].n == 1;
        }

        if (json.HasField("index"))
        {
            guardianSpirit._index = (int)json["index"].n;
        }

        // Without a type field, _type keeps its default enum value 0. GetTemplate falls back to
        // the base template for any value it does not match.
        if (json.HasField("type"))
        {
            guardianSpirit._type = (GuardianSpiritType)(int)json["type"].n;
        }
        guardianSpirit._template = GuardianSpiritTemplate.GetTemplate(guardianSpirit._type);

        // Only slots 0 and 1 are restored, even though Save writes every key in _equipments.
        for (int i = 0; i < 2; ++i)
        {
            if (json.HasField("equip" + i))
            {
                Equipment equip = EquipmentGenerator.GetInstance().LoadEquipment(json["equip" + i]);
                if (equip != null)
                {
                    guardianSpirit._equipments.Add(i, equip);
                }
            }
        }

        // Setup recomputes _attribute, so stats are never read from the save data.
        guardianSpirit.Setup();
        return guardianSpirit;
    }

    public static JSONObject Save(GuardianSpirit guard)
    {
        JSONObject json = new JSONObject();
        json.AddField("exp", (int)guard._exp);
        json.AddField("level", (int)guard._level);
        json.AddField("star", (int)guard._star);
        json.AddField("chance", (int)guard._chance);
        json.AddField("zizhi", (int)guard._zizhi);
        json.AddField("index", guard._index);
        // The type is stored as its enum integer, so reordering GuardianSpiritType changes what
        // saved guards load as.
        json.AddField("type", (int)guard._type);
        json.AddField("locked", guard._locked ? 1 : 0);

        for (int i = 0; i < guard._skills.Count; ++i)
        {
            // Skill names are written in list order, and Load relies on this by looking up index 0
            // among the active skills.
            json.AddField("skill_" + i + "_name", guard._skills[i]._name);
        }

        foreach (KeyValuePair<int, Equipment> pair in guard._equipments)
        {
            JSONObject equip = EquipmentGenerator.GetInstance().SaveEquipment(pair.Value, false);
            json.AddField("equip" + pair.Key, equip);
        }

        return json;
    }

    /// <summary>
    /// Adds or replaces the item in slot pos, rebuilds the attributes and persists the guard under
    /// _index.
    /// </summary>
    public void SetEquipment(int pos, Equipment equip)
    {
        if (!_equipments.ContainsKey(pos))
        {
            _equipments.Add(pos, equip);
        }
        else
        {
            _equipments[pos] = equip;
        }

       
        ResetAttribute();
        
        JSONObject json = Save(this);
        if (json != null)
        {
            DataControl.Instance.SaveGuard(json, _index.ToString());
        }
    }

    public void RemoveEquipment(int pos)
    {
        // An empty slot leads to no recompute and no save.
        if(_equipments.ContainsKey(pos))
        {
            _equipments.Remove(pos);
           
            ResetAttribute();

            JSONObject json = Save(this);
            if (json != null)
            {
                DataControl.Instance.SaveGuard(json, _index.ToString());
            }
        }
    }
    
}
