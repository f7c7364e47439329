/*
 * Builds, scores, saves and restores equipment items, and folds their attributes into character or
 * guardian stat totals. A lazily created shared instance fills two tables in Init: per-type name
 * lists and an ordered list of attribute templates, and the generation, load and scoring paths
 * depend on them. Random drops run Generator, then GeneratorStar and GeneratorType, then
 * GeneratorWithTypeStar, which rolls one base attribute plus star-minus-one extra ones and then
 * sets name, price and _gs. Star-6 items come instead from fixed-equipment prefabs through
 * GeneratorFixedEquipment and can be raised with FixedEquipmentLevelUp. LoadEquipment reverses
 * SaveEquipment and recomputes _gs rather than reading it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipmentGenerator
{
	/// <summary>
	/// Public, but it leaves both tables empty. Only GetInstance runs Init, so on a directly
	/// constructed generator any template lookup throws ArgumentOutOfRangeException and any name
	/// lookup throws KeyNotFoundException.
	/// </summary>
	public EquipmentGenerator()
	{
	}

	/// <summary>
	/// Creates the shared instance on the first call and runs Init on it once. Later calls return
	/// the same object, with its tables as they were built then.
	/// </summary>
	public static EquipmentGenerator GetInstance()
	{
		if (EquipmentGenerator.instance == null)
		{
			EquipmentGenerator.instance = new EquipmentGenerator();
			EquipmentGenerator.instance.Init();
		}
		return EquipmentGenerator.instance;
	}

	/// <summary>
	/// Adds one item's attributes to a guardian attribute object, covering only attack, status and
	/// reward types. Any other type, such as defence or speed, has no case and is ignored. Base
	/// attack values are held until after the loop so that percent bonuses scale only the base,
	/// while flat adds go straight in. Nothing is reset, so calling it once per item sums them all.
	/// </summary>
	public void CalculationEquipmentAttribute_Guard(Equipment equipment, GuardianSpiritAttribute attribute)
	{
		// Base values are assigned, not summed, so if a list holds two entries of the same base
		// type the later one wins.
		float baseAttack = 0f;
		float baseMagicAttack = 0f;
		// Percent totals start at 100 so that each bonus entry raises the multiplier: a single +20
		// entry makes it 120.
		float attackPercent = 100f;
		float magicAttackPercent = 100f;
		for (int i = 0; i < equipment._equipmentAttList.Count; i++)
		{
			EquipmentAtt equipmentAtt = equipment._equipmentAttList[i];
			switch (equipmentAtt._type)
			{
			case EquipmentAtt.EquipmentAttType.Attack:
				baseAttack = equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_magic:
				baseMagicAttack = equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Add:
				attribute._attack += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Add_Percent:
				attackPercent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Magic_Add:
				attribute._attack_magic += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Magic_Add_Percent:
				magicAttackPercent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Double_Percent:
				attribute._attack_double_percent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Double_Value:
				attribute._attack_double_value += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Magic_Double_Percent:
				attribute._attack_magic_double_percent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Magic_Double_Value:
				attribute._attack_magic_double_value += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Rate:
				attribute._attack_rate += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Stun:
				attribute._stun += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Sleep:
				attribute._sleep += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Stone:
				attribute._stone += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Slow:
				attribute._slow += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Forbid_Magic:
				attribute._forbid_magic += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Blindness:
				attribute._blindness += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Poisoning:
				attribute._poisoning += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Noheal:
				attribute._noheal += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Guard_Chance:
				attribute._chance += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.MagicFind:
				attribute._mf += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Gold_Add:
				attribute._gold += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Exp_Add:
				attribute._exp += equipmentAtt._value;
				break;
			}
		}
		// Example: base attack 50, one +20 percent entry and one +10 flat entry give 10 from the
		// loop plus 50 * 120 / 100 = 60 here, 70 in total. With no base entry the percent entries
		// add nothing.
		attribute._attack += baseAttack * attackPercent / 100f;
		attribute._attack_magic += baseMagicAttack * magicAttackPercent / 100f;
	}

	/// <summary>
	/// Does the same as the guardian version but over the full character attribute set, including
	/// defence, HP and MP, immunities, skill levels and skill enhancements. Every numeric case adds
	/// into charAttribute and no field is reset, so calling it once per equipped item builds totals
	/// on top of whatever charAttribute held before the first call. Types with no case leave
	/// charAttribute unchanged.
	/// </summary>
	public void CalculationEquipmentAttribute(Equipment equipment, ref CharAttribute charAttribute)
	{
		// As in the guardian version, each base value is overwritten per entry and scaled after
		// the loop, and each percent starts at 100 so that entries add to it.
		float baseAttack = 0f;
		float baseMagicAttack = 0f;
		float baseDef = 0f;
		float baseMagicDef = 0f;
		float attackPercent = 100f;
		float magicAttackPercent = 100f;
		float defPercent = 100f;
		float magicDefPercent = 100f;
		for (int i = 0; i < equipment._equipmentAttList.Count; i++)
		{
			EquipmentAtt equipmentAtt = equipment._equipmentAttList[i];
			switch (equipmentAtt._type)
			{
			case EquipmentAtt.EquipmentAttType.Attack:
				baseAttack = equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_magic:
				baseMagicAttack = equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Def:
				baseDef = equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Def_magic:
				baseMagicDef = equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Add:
				charAttribute._attack += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Add_Percent:
				attackPercent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Magic_Add:
				charAttribute._attack_magic += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Magic_Add_Percent:
				magicAttackPercent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Def_Add:
				charAttribute._def += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Def_Add_Percent:
				defPercent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Def_Magic_Add:
				charAttribute._def_magic += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Def_Magic_Add_Percent:
				magicDefPercent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Speed:
				charAttribute._speed += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Double_Percent:
				charAttribute._attack_double_percent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Double_Value:
				charAttribute._attack_double_value += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Magic_Double_Percent:
				charAttribute._attack_magic_double_percent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Magic_Double_Value:
				charAttribute._attack_magic_double_value += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Attack_Rate:
				charAttribute._attack_rate += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Dodge:
				charAttribute._dodge += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Block:
				charAttribute._block += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Steal_HP:
				charAttribute._steal_hp += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Steal_MP:
				charAttribute._steal_mp += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Recover_HP:
				charAttribute._recover_hp += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Recover_MP:
				charAttribute._recover_mp += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Hp_Add:
				charAttribute._hp_max += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Mp_Add:
				charAttribute._mp_max += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Hp_Add_Percent:
				charAttribute._hp_max_add_percent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Mp_Add_Percent:
				charAttribute._mp_max_add_percent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Stun:
				charAttribute._stun += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Sleep:
				charAttribute._sleep += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Stone:
				charAttribute._stone += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Slow:
				charAttribute._slow += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Forbid_Magic:
				charAttribute._forbid_magic += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Blindness:
				charAttribute._blindness += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Poisoning:
				charAttribute._poisoning += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Noheal:
				charAttribute._noheal += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Immune_Stun:
				// Immunities are flags: any entry sets them whatever its value, and nothing in
				// this method clears them.
				charAttribute._immune_stun = true;
				break;
			case EquipmentAtt.EquipmentAttType.Immune_Slow:
				charAttribute._immune_slow = true;
				break;
			case EquipmentAtt.EquipmentAttType.Immune_Forbid_Magic:
				charAttribute._immune_forbid_magic = true;
				break;
			case EquipmentAtt.EquipmentAttType.Immune_Blindness:
				charAttribute._immune_blindness = true;
				break;
			case EquipmentAtt.EquipmentAttType.Immune_Poisoning:
				charAttribute._immune_poisoning = true;
				break;
			case EquipmentAtt.EquipmentAttType.Thorns:
				charAttribute._thorns_percent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Abs_Magic:
				charAttribute._abs_Magic += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.MagicFind:
				charAttribute._mf += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Lucky:
				charAttribute._lucky += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.All_Skill_Add:
				// Skill bonuses round to the nearest int by adding 0.5 and then truncating, so 2.6
				// gives 3 and 2.4 gives 2. The cast truncates toward zero, so -0.7 becomes -0.2
				// and then 0.
				charAttribute._all_skill_add += (int)(equipmentAtt._value + 0.5f);
				break;
			case EquipmentAtt.EquipmentAttType.Active_Skill_Add:
				charAttribute._active_skill_add += (int)(equipmentAtt._value + 0.5f);
				break;
			case EquipmentAtt.EquipmentAttType.Passive_Skill_Add:
				charAttribute._passive_skill_add += (int)(equipmentAtt._value + 0.5f);
				break;
			case EquipmentAtt.EquipmentAttType.Gold_Add:
				charAttribute._gold += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Exp_Add:
				charAttribute._exp += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Reduce_Phy:
				charAttribute._reduce_phy_damage_percent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Reduce_Magic:
				charAttribute._reduce_magic_damage_percent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Reduce_Poisoning:
				charAttribute._reduce_poisoning_damage_percent += equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Bullet_Add:
				// Unlike the skill cases, the bullet bonus truncates without rounding, so a value
				// of 1.9 adds 1.
				charAttribute._max_bullet += (int)equipmentAtt._value;
				break;
			case EquipmentAtt.EquipmentAttType.Enhance_Skill_Duqu:
				// Enhancement entries append skill keys and ignore the entry's value. The list can
				// hold the same key more than once when several items carry the same enhancement.
				charAttribute._enhanceSkill.Add("skill_name_siling_duqu");
				break;
			case EquipmentAtt.EquipmentAttType.Enhance_Skill_Huoqiu:
				charAttribute._enhanceSkill.Add("skill_name_fashi_huoqiu");
				break;
			case EquipmentAtt.EquipmentAttType.Enhance_Skill_Lianji:
				charAttribute._enhanceSkill.Add("skill_name_daozei_lianji");
				break;
			case EquipmentAtt.EquipmentAttType.Enhance_Skill_Mifaqingxie:
				// This enhancement type appends two keys, one after the other.
				charAttribute._enhanceSkill.Add("skill_name_mifashi_chongji");
				charAttribute._enhanceSkill.Add("skill_name_mifashi_qingxie");
				break;
			case EquipmentAtt.EquipmentAttType.Enhance_Skill_Tiandan:
				charAttribute._enhanceSkill.Add("skill_name_shangjin_tiandan");
				break;
			case EquipmentAtt.EquipmentAttType.Enhance_Skill_Xunjieweifeng:
				charAttribute._enhanceSkill.Add("skill_name_xianzi_xunjie");
				break;
			case EquipmentAtt.EquipmentAttType.Enhance_Skill_Zhendi:
				charAttribute._enhanceSkill.Add("skill_name_yongzhe_zhendi");
				break;
			case EquipmentAtt.EquipmentAttType.Enhance_Skill_Xinlingzhenbao:
				charAttribute._enhanceSkill.Add("skill_name_mushi_zhenbao");
				break;
			case EquipmentAtt.EquipmentAttType.Enhance_Skill_Dunci:
				charAttribute._enhanceSkill.Add("skill_name_qishi_dunci");
				break;
			case EquipmentAtt.EquipmentAttType.Enhance_Skill_Pomoji:
				charAttribute._enhanceSkill.Add("skill_name_qumoshi_pomoji");
				charAttribute._enhanceSkill.Add("skill_name_qumoshi_mohua");
				break;
			case EquipmentAtt.EquipmentAttType.Enhance_Skill_Wangnu:
				charAttribute._enhanceSkill.Add("skill_name_gongzhu_wangnu");
				charAttribute._enhanceSkill.Add("skill_name_gongzhu_fuhuo");
				break;
			case EquipmentAtt.EquipmentAttType.Enhance_Skill_Shalu:
				charAttribute._enhanceSkill.Add("skill_name_gongjianshou_zhiming");
				break;
			}
		}
		// The scaled base totals are added last, after every flat add, so a flat bonus is never
		// multiplied by a percent entry.
		charAttribute._attack += baseAttack * attackPercent / 100f;
		charAttribute._attack_magic += baseMagicAttack * magicAttackPercent / 100f;
		charAttribute._def += baseDef * defPercent / 100f;
		charAttribute._def_magic += baseMagicDef * magicDefPercent / 100f;
	}

	/// <summary>
	/// Writes one item as a JSON object, with enums and the lock flag stored as ints. _gs and
	/// _isnew are not written, so a reload recomputes the first and leaves the second at the new
	/// object's default.
	/// </summary>
	public JSONObject SaveEquipment(Equipment equipment, bool isBag)
	{
		JSONObject json = new JSONObject();
		json.AddField("type", (int)equipment._type);
		json.AddField("star", (int)equipment._star);
		json.AddField("name", equipment._descname);
		json.AddField("level", (int)equipment._level);
		json.AddField("forgelevel", (int)equipment._forgeLevel);
		json.AddField("price", equipment._price);
		json.AddField("icon", equipment._iconName);
		// Stored as 1 when locked and 0 otherwise, which matches the equality test against 1 in
		// LoadEquipment.
		json.AddField("locked", (!equipment._locked) ? 0 : 1);
		if (isBag)
		{
			// Marks entries saved from the bag; LoadEquipment does not read this field.
			json.AddField("itemtype", 1);
		}
		JSONObject attrs = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < equipment._equipmentAttList.Count; i++)
		{
			EquipmentAtt equipmentAtt = equipment._equipmentAttList[i];
			// Null entries are skipped, so the saved array can be shorter than the in-memory list.
			if (equipmentAtt != null)
			{
				JSONObject attr = new JSONObject();
				attr.AddField("attrtype", (int)equipmentAtt._type);
				// Each attribute keeps only its type and value; on load, the template for the type
				// fills in the other fields.
				attr.AddField("attrvalue", equipmentAtt._value);
				attrs.Add(attr);
			}
		}
		json.AddField("attrs", attrs);
		return json;
	}

	/// <summary>
	/// Rebuilds an item from SaveEquipment output. Each top-level field is optional and leaves the
	/// new Equipment's default when it is absent. The attrtype and attrvalue fields inside each
	/// attribute entry are read with no presence check.
	/// </summary>
	public Equipment LoadEquipment(JSONObject json)
	{
		Equipment equipment = new Equipment();
		if (json.HasField("type"))
		{
			// The stored int is cast straight back to the enum, so a saved item keeps its type
			// only while the enum's numbering stays the same.
			equipment._type = (Equipment.EquipmentType)((int)json["type"].n);
		}
		if (json.HasField("star"))
		{
			equipment._star = (int)json["star"].n;
		}
		if (json.HasField("level"))
		{
			equipment._level = (int)json["level"].n;
		}
		if (json.HasField("forgelevel"))
		{
			equipment._forgeLevel = (int)json["forgelevel"].n;
		}
		if (json.HasField("price"))
		{
			// Truncated to int on read, so any fraction in the stored number is dropped.
			equipment._price = (int)json["price"].n;
		}
		if (json.HasField("icon"))
		{
			equipment._iconName = json["icon"].str;
		}
		if (json.HasField("locked"))
		{
			// Any stored value other than 1 reads as unlocked.
			equipment._locked = ((int)json["locked"].n == 1);
		}
		if (json.HasField("name"))
		{
			equipment._descname = json["name"].str;
		}
		if (json.HasField("attrs"))
		{
			JSONObject attrs = json["attrs"];
			if (attrs.Count > 0)
			{
				for (int i = 0; i < attrs.Count; i++)
				{
					JSONObject attr = attrs[i];
					if ((object)attr != null)
					{
						EquipmentAtt equipmentAtt = new EquipmentAtt();
						equipmentAtt._type = (EquipmentAtt.EquipmentAttType)((int)attr["attrtype"].n);
						equipmentAtt._value = attr["attrvalue"].f;
						// The template is found by position from the stored type number, so saved
						// data lines up only while Init keeps its template order.
						EquipmentAttTemplate equipmentAttTemplate = this.FindEquipmentAttTemplate(equipmentAtt._type);
						equipmentAttTemplate.FillEquipmentAtt(equipmentAtt);
						equipment._equipmentAttList.Add(equipmentAtt);
					}
				}
			}
		}
		// _gs was never saved, so it is recomputed here from the restored attributes and level.
		this.GeneratorGs(equipment);
		return equipment;
	}

	/// <summary>
	/// Icon names use one tier per ten levels, capped at 8. Levels 1 to 10 give tier 0, 35 gives 3,
	/// and every level from 81 up gives 8. Level 0 also gives 0 because C# integer division
	/// truncates toward zero. Guard types use fixed names with no tier, and a type with no case
	/// gets an empty string.
	/// </summary>
	private string GetIconNameByType(Equipment.EquipmentType type, int equipmentLevel)
	{
		int tier = (equipmentLevel - 1) / 10;
		tier = Mathf.Min(8, tier);
		switch (type)
		{
		case Equipment.EquipmentType.Shield:
			return "Shield" + tier;
		case Equipment.EquipmentType.Head:
			return "Head" + tier;
		case Equipment.EquipmentType.Body:
			return "Body" + tier;
		case Equipment.EquipmentType.Foot:
			return "Foot" + tier;
		case Equipment.EquipmentType.Ring:
			return "Ring" + tier;
		case Equipment.EquipmentType.Neck:
			return "Neck" + tier;
		case Equipment.EquipmentType.Weapon_Staff:
			return "Weapon_Staff" + tier;
		case Equipment.EquipmentType.Weapon_Sword:
			return "Weapon_Sword" + tier;
		case Equipment.EquipmentType.Weapon_Bow:
			return "Weapon_Bow" + tier;
		case Equipment.EquipmentType.Weapon_Pike:
			return "Weapon_Pike" + tier;
		case Equipment.EquipmentType.Weapon_Gun:
			return "Weapon_Gun" + tier;
		case Equipment.EquipmentType.Guard_Weapon:
			return "ball_zhihui";
		case Equipment.EquipmentType.Guard_Misc:
			return "Guard_Misc";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Rolls only the type from the star; the caller supplies the star.
	/// </summary>
	public Equipment GeneratorWithStar(int equipmentLevel, int star)
	{
		Equipment.EquipmentType type = this.GeneratorType(star);
		return this.GeneratorWithTypeStar(equipmentLevel, star, type);
	}

	/// <summary>
	/// Builds a random item of the given level, star and type. A star of 6 first tries a fixed item
	/// for the level and returns it, ignoring the type argument. When no fixed item exists, the
	/// star drops to 5 and normal generation continues.
	/// </summary>
	public Equipment GeneratorWithTypeStar(int equipmentLevel, int star, Equipment.EquipmentType type)
	{
		Equipment equipment = new Equipment();
		equipment._level = equipmentLevel;
		equipment._star = star;
		if ((int)equipment._star == 6)
		{
			GameObject fixedEquipmentObj = FixedEquipmentDB.Instance.FindByLevel(equipmentLevel, false);
			if (fixedEquipmentObj != null)
			{
				Equipment fixedEquipment = this.GeneratorFixedEquipment(fixedEquipmentObj);
				// A fixed item is raised only when it has more than one attribute, GetZhoumu() is
				// at least 1, and its own level is more than 10 below the requested one. With int
				// arguments Random.Range excludes the upper bound, so the new level falls between
				// the fixed level and the requested level minus 10. Example: fixed 30 and
				// requested 60 give a level of 30 to 50, an increase of 0 to 20, with the forge
				// level left unchanged.
				if (fixedEquipment._equipmentAttList.Count > 1 && DataControl.Instance.GetZhoumu() >= 1 && (int)fixedEquipment._level < equipmentLevel - 10)
				{
					int newLevel = UnityEngine.Random.Range((int)fixedEquipment._level, equipmentLevel - 9);
					int addlevel = newLevel - (int)fixedEquipment._level;
					this.FixedEquipmentLevelUp(fixedEquipment, addlevel, false);
				}
				return fixedEquipment;
			}
			// Fallback when no fixed item matches the level: a 5-star item with five attribute
			// rolls is built instead.
			equipment._star = 5;
		}
		equipment._type = type;
		equipment._iconName = this.GetIconNameByType(equipment._type, (int)equipment._level);
		List<EquipmentAttTemplate> baseTemplates = new List<EquipmentAttTemplate>();
		// At most one base attribute is chosen, uniformly, from the base templates that support
		// this type. If none support it, the item gets only the extra rolls.
		foreach (EquipmentAttTemplate equipmentAttTemplate in this.equipmentAttTemplateList)
		{
			if (equipmentAttTemplate.IsBaseAtt() && equipmentAttTemplate.IsSupport(equipment._type))
			{
				baseTemplates.Add(equipmentAttTemplate);
			}
		}
		if (baseTemplates.Count > 0)
		{
			EquipmentAttTemplate baseTemplate = baseTemplates[UnityEngine.Random.Range(0, baseTemplates.Count)];
			EquipmentAtt equipmentAtt = baseTemplate.Generator(equipmentLevel, (int)equipment._star, equipment._type);
			baseTemplate.FillEquipmentAtt(equipmentAtt);
			equipment._equipmentAttList.Add(equipmentAtt);
		}
		// A star-N item gets N - 1 extra rolls on top of the base one, so a 3-star item tries for
		// three attributes in all and a 1-star item gets only its base attribute. Extra rolls do
		// not check for duplicates, so the same type can appear twice.
		int extraAttCount = (int)equipment._star;
		extraAttCount--;
		for (int i = 0; i < extraAttCount; i++)
		{
			this.GeneratorEquipmentAtt(equipment, equipmentLevel);
		}
		// The name and price depend only on level, star and type, but _gs reads the attribute
		// list, so it has to run after all the rolls.
		this.GeneratorDescName(equipment);
		this.GeneratorPrice(equipment);
		this.GeneratorGs(equipment);
		// Only this random path sets _isnew; the early star-6 return above and the fixed-item
		// builders leave it unchanged.
		equipment._isnew = true;
		return equipment;
	}

	/// <summary>
	/// Main entry for random drops: the star comes from the level and the two mf values, then the
	/// type comes from the star.
	/// </summary>
	public Equipment Generator(int equipmentLevel, float enemyMf, float heroMf)
	{
		int star = this.GeneratorStar(equipmentLevel, enemyMf, heroMf);
		Equipment.EquipmentType type = this.GeneratorType(star);
		return this.GeneratorWithTypeStar(equipmentLevel, star, type);
	}

	/// <summary>
	/// Fills both lookup tables. Each name list is a comma-split localized string, indexed by level
	/// tier in GeneratorDescName. The template list works by position: FindEquipmentAttTemplate
	/// maps attribute type value n to index n - 1, so adding, removing or reordering entries here
	/// changes which template serves saved, fixed and generated attribute types.
	/// </summary>
	private void Init()
	{
		// Cleared first so that a repeat call rebuilds the table instead of keeping stale lists.
		this._equipmentNames.Clear();
		this._equipmentNames[Equipment.EquipmentType.Shield] = Localization.Get("equip_name_shield").Split(new char[]
		{
			','
		});
		this._equipmentNames[Equipment.EquipmentType.Body] = Localization.Get("equip_name_body").Split(new char[]
		{
			','
		});
		this._equipmentNames[Equipment.EquipmentType.Head] = Localization.Get("equip_name_head").Split(new char[]
		{
			','
		});
		this._equipmentNames[Equipment.EquipmentType.Foot] = Localization.Get("equip_name_foot").Split(new char[]
		{
			','
		});
		this._equipmentNames[Equipment.EquipmentType.Weapon_Bow] = Localization.Get("equip_name_bow").Split(new char[]
		{
			','
		});
		this._equipmentNames[Equipment.EquipmentType.Weapon_Pike] = Localization.Get("equip_name_pike").Split(new char[]
		{
			','
		});
		this._equipmentNames[Equipment.EquipmentType.Weapon_Sword] = Localization.Get("equip_name_sword").Split(new char[]
		{
			','
		});
		this._equipmentNames[Equipment.EquipmentType.Weapon_Staff] = Localization.Get("equip_name_staff").Split(new char[]
		{
			','
		});
		this._equipmentNames[Equipment.EquipmentType.Ring] = Localization.Get("equip_name_ring").Split(new char[]
		{
			','
		});
		this._equipmentNames[Equipment.EquipmentType.Neck] = Localization.Get("equip_name_neck").Split(new char[]
		{
			','
		});
		this._equipmentNames[Equipment.EquipmentType.Weapon_Gun] = Localization.Get("equip_name_gun").Split(new char[]
		{
			','
		});
		this._equipmentNames[Equipment.EquipmentType.Guard_Weapon] = Localization.Get("equip_name_guard_weapon").Split(new char[]
		{
			','
		});
		this._equipmentNames[Equipment.EquipmentType.Guard_Misc] = Localization.Get("equip_name_guard_misc").Split(new char[]
		{
			','
		});
		// Also cleared first. The order of the Add calls below is the index order that type
		// lookups rely on.
		this.equipmentAttTemplateList.Clear();
		this.equipmentAttTemplateList.Add(new AttTemplate_Attack());
		this.equipmentAttTemplateList.Add(new AttTemplate_AttackM());
		this.equipmentAttTemplateList.Add(new AttTemplate_Def());
		this.equipmentAttTemplateList.Add(new AttTemplate_DefM());
		this.equipmentAttTemplateList.Add(new AttTemplate_Attack_Add());
		this.equipmentAttTemplateList.Add(new AttTemplate_Attack_Add_Percent());
		this.equipmentAttTemplateList.Add(new AttTemplate_Attack_Magic_Add());
		this.equipmentAttTemplateList.Add(new AttTemplate_Attack_Magic_Add_Percent());
		this.equipmentAttTemplateList.Add(new AttTemplate_Def_Add());
		this.equipmentAttTemplateList.Add(new AttTemplate_Def_Add_Percent());
		this.equipmentAttTemplateList.Add(new AttTemplate_Def_Magic_Add());
		this.equipmentAttTemplateList.Add(new AttTemplate_Def_Magic_Add_Percent());
		this.equipmentAttTemplateList.Add(new AttTemplate_Speed());
		this.equipmentAttTemplateList.Add(new AttTemplate_Attack_Double_Percent());
		this.equipmentAttTemplateList.Add(new AttTemplate_Attack_Magic_Double_Percent());
		this.equipmentAttTemplateList.Add(new AttTemplate_Attack_Rate());
		this.equipmentAttTemplateList.Add(new AttTemplate_Dodge());
		this.equipmentAttTemplateList.Add(new AttTemplate_Block());
		this.equipmentAttTemplateList.Add(new AttTemplate_Steal_HP());
		this.equipmentAttTemplateList.Add(new AttTemplate_Steal_MP());
		this.equipmentAttTemplateList.Add(new AttTemplate_Recover_HP());
		this.equipmentAttTemplateList.Add(new AttTemplate_Recover_MP());
		this.equipmentAttTemplateList.Add(new AttTemplate_Str_Add());
		this.equipmentAttTemplateList.Add(new AttTemplate_Dex_Add());
		this.equipmentAttTemplateList.Add(new AttTemplate_Con_Add());
		this.equipmentAttTemplateList.Add(new AttTemplate_Int_Add());
		this.equipmentAttTemplateList.Add(new AttTemplate_All_Add());
		this.equipmentAttTemplateList.Add(new AttTemplate_Hp_Add());
		this.equipmentAttTemplateList.Add(new AttTemplate_Mp_Add());
		this.equipmentAttTemplateList.Add(new AttTemplate_Hp_Add_Percent());
		this.equipmentAttTemplateList.Add(new AttTemplate_Mp_Add_Percent());
		this.equipmentAttTemplateList.Add(new AttTemplate_Stun());
		this.equipmentAttTemplateList.Add(new AttTemplate_Slow());
		this.equipmentAttTemplateList.Add(new AttTemplate_Forbid_Magic());
		this.equipmentAttTemplateList.Add(new AttTemplate_Blindness());
		this.equipmentAttTemplateList.Add(new AttTemplate_Poisoning());
		this.equipmentAttTemplateList.Add(new AttTemplate_Noheal());
		this.equipmentAttTemplateList.Add(new AttTemplate_Immune_Stun());
		this.equipmentAttTemplateList.Add(new AttTemplate_Immune_Slow());
		this.equipmentAttTemplateList.Add(new AttTemplate_Immune_Forbid_Magic());
		this.equipmentAttTemplateList.Add(new AttTemplate_Immune_Blindness());
		this.equipmentAttTemplateList.Add(new AttTemplate_Immune_Poisoning());
		this.equipmentAttTemplateList.Add(new AttTemplate_Thorns());
		this.equipmentAttTemplateList.Add(new AttTemplate_AbsMagic());
		this.equipmentAttTemplateList.Add(new AttTemplate_MF());
		this.equipmentAttTemplateList.Add(new AttTemplate_Lucky());
		this.equipmentAttTemplateList.Add(new AttTemplate_AllSkill());
		this.equipmentAttTemplateList.Add(new AttTemplate_Gold());
		this.equipmentAttTemplateList.Add(new AttTemplate_Exp());
		this.equipmentAttTemplateList.Add(new AttTemplate_Reduce_Phy());
		this.equipmentAttTemplateList.Add(new AttTemplate_Reduce_Magic());
		this.equipmentAttTemplateList.Add(new AttTemplate_Reduce_Poisoning());
		this.equipmentAttTemplateList.Add(new AttTemplate_Attack_Double_Value());
		this.equipmentAttTemplateList.Add(new AttTemplate_Attack_Magic_Double_Value());
		this.equipmentAttTemplateList.Add(new AttTemplate_ActiveSkill());
		this.equipmentAttTemplateList.Add(new AttTemplate_PassiveSkill());
		this.equipmentAttTemplateList.Add(new AttTemplate_Bullet());
		this.equipmentAttTemplateList.Add(new AttTemplate_Stone());
		this.equipmentAttTemplateList.Add(new AttTemplate_Enhance_Skill_Huoqiu());
		this.equipmentAttTemplateList.Add(new AttTemplate_Enhance_Skill_Zhendi());
		this.equipmentAttTemplateList.Add(new AttTemplate_Enhance_Skill_Lianji());
		this.equipmentAttTemplateList.Add(new AttTemplate_Enhance_Skill_Xunjieweifeng());
		this.equipmentAttTemplateList.Add(new AttTemplate_Enhance_Skill_Duqu());
		this.equipmentAttTemplateList.Add(new AttTemplate_Enhance_Skill_Mifaqingxie());
		this.equipmentAttTemplateList.Add(new AttTemplate_Enhance_Skill_Tiandan());
		this.equipmentAttTemplateList.Add(new AttTemplate_Sleep());
		this.equipmentAttTemplateList.Add(new AttTemplate_GuardChance());
		this.equipmentAttTemplateList.Add(new AttTemplate_Enhance_Skill_Xinlingzhenbao());
		this.equipmentAttTemplateList.Add(new AttTemplate_Enhance_Skill_Dunci());
		this.equipmentAttTemplateList.Add(new AttTemplate_Enhance_Skill_Pomoji());
		this.equipmentAttTemplateList.Add(new AttTemplate_Enhance_Skill_Wangnu());
		this.equipmentAttTemplateList.Add(new AttTemplate_Enhance_Skill_Shalu());
	}

	/// <summary>
	/// The forge cost is 10000 times the next forge level, then cut by the current value of the
	/// DuanZao pet skill taken as a percent. Example: forge level 2 with a value of 20 costs 3 *
	/// 10000 * 80 / 100 = 24000. With no positive value the full price applies.
	/// </summary>
	public float LevelUpPrice(Equipment equipment)
	{
		float price = ((int)equipment._forgeLevel + 1) * 10000;
		if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.DuanZao) > 0f)
		{
			price = price * (100f - MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.DuanZao)) / 100f;
		}
		return price;
	}

	/// <summary>
	/// The price is the level's base gold from Economicystem multiplied by the star, so a 5-star
	/// item costs five times a 1-star item of the same level.
	/// </summary>
	private void GeneratorPrice(Equipment equipment)
	{
		equipment._price = Economicystem.GetEquipmentGold((int)equipment._level);
		equipment._price *= (int)equipment._star;
	}

	/// <summary>
	/// The name index follows the icon tier rule, (level - 1) / 10, but is capped by the length of
	/// this type's name list instead of by 8, so the last name repeats for every higher tier. A
	/// type with no entry in _equipmentNames makes the dictionary lookup throw
	/// KeyNotFoundException.
	/// </summary>
	private void GeneratorDescName(Equipment equipment)
	{
		int level = (int)equipment._level;
		int nameIndex = (level - 1) / 10;
		nameIndex = Mathf.Min(nameIndex, this._equipmentNames[equipment._type].Length - 1);
		if (nameIndex < this._equipmentNames[equipment._type].Length)
		{
			equipment._descname = this._equipmentNames[equipment._type][nameIndex];
		}
	}

	/// <summary>
	/// Lookup by position: attribute type value 1 maps to the first template added in Init, 2 to
	/// the second, and so on. A value of 0, or one larger than the list size, throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	private EquipmentAttTemplate FindEquipmentAttTemplate(EquipmentAtt.EquipmentAttType equipmentAttType)
	{
		return this.equipmentAttTemplateList[(int)equipmentAttType - 1];
	}

	/// <summary>
	/// Adds at most one extra attribute by a weighted draw. The first pass sums the weights of
	/// non-base templates that support both the item type and the level.
	/// </summary>
	private void GeneratorEquipmentAtt(Equipment equipment, int equipmentLevel)
	{
		float totalWeight = 0f;
		foreach (EquipmentAttTemplate equipmentAttTemplate in this.equipmentAttTemplateList)
		{
			if (!equipmentAttTemplate.IsBaseAtt() && equipmentAttTemplate.IsSupport(equipment._type) && equipmentAttTemplate.IsSupportLevel(equipmentLevel))
			{
				totalWeight += equipmentAttTemplate.GetWeight();
			}
		}
		float roll = UnityEngine.Random.Range(0f, 1f);
		float runningShare = 0f;
		// The second pass walks the same filtered templates in list order, adding each weight as a
		// share of the total, and stops at the first running share that reaches the roll. Example:
		// weights 3 and 1 give shares 0.75 and 1.0, so a roll of 0.8 picks the second template.
		for (int i = 0; i < this.equipmentAttTemplateList.Count; i++)
		{
			EquipmentAttTemplate equipmentAttTemplate = this.equipmentAttTemplateList[i];
			if (!equipmentAttTemplate.IsBaseAtt() && equipmentAttTemplate.IsSupport(equipment._type) && equipmentAttTemplate.IsSupportLevel(equipmentLevel))
			{
				runningShare += equipmentAttTemplate.GetWeight() / totalWeight;
				if (roll <= runningShare)
				{
					EquipmentAtt equipmentAtt = equipmentAttTemplate.Generator(equipmentLevel, (int)equipment._star, equipment._type);
					equipmentAttTemplate.FillEquipmentAtt(equipmentAtt);
					equipment._equipmentAttList.Add(equipmentAtt);
					break;
				}
			}
		}
	}

	/// <summary>
	/// _gs is the sum of each attribute's template score at the item's level, rounded by
	/// Mathf.Round, which sends exact halves to the even neighbour: 12.5 gives 12.
	/// </summary>
	private void GeneratorGs(Equipment equipment)
	{
		float gs = 0f;
		for (int i = 0; i < equipment._equipmentAttList.Count; i++)
		{
			EquipmentAtt equipmentAtt = equipment._equipmentAttList[i];
			EquipmentAttTemplate equipmentAttTemplate = this.FindEquipmentAttTemplate(equipmentAtt._type);
			gs += equipmentAttTemplate.GetGs(equipmentAtt, equipment._level);
		}
		equipment._gs = (int)Mathf.Round(gs);
	}

	/// <summary>
	/// Star roll. Each of the six stars has a base weight, and every weight gets the same mfBonus,
	/// so a higher mf evens out the odds in favour of high stars. Hero mf is divided by level + 10,
	/// so it counts for less at higher levels, while enemy mf adds in full.
	/// </summary>
	private int GeneratorStar(int equipmentLevel, float enemyMf, float heroMf)
	{
		float[] starWeights = new float[]
		{
			60f,
			20f,
			1f,
			-9f,
			-19f,
			-29f
		};
		// Example: heroMf 100 at level 40 with enemyMf 0 gives 1000 / 50 = 20. The weights become
		// 80, 40, 21, 11, 1 and -9, and the total counts only the five positive ones, 153.
		float mfBonus = heroMf * 10f / (equipmentLevel + 10) + enemyMf;
		float totalWeight = 0f;
		for (int i = 0; i < starWeights.Length; i++)
		{
			if (starWeights[i] + mfBonus > 0f)
			{
				totalWeight += starWeights[i] + mfBonus;
			}
		}
		// The roll lies in [0, totalWeight], and the method returns the first star whose running
		// sum reaches it. With mfBonus 0 the total is 81, so a roll up to 60 gives star 1, up to
		// 80 gives star 2, and the rest give star 3.
		float roll = UnityEngine.Random.Range(0f, totalWeight);
		float runningWeight = 0f;
		for (int j = 0; j < starWeights.Length; j++)
		{
			runningWeight += starWeights[j] + mfBonus;
			if (roll <= runningWeight)
			{
				return j + 1;
			}
		}
		// Reached only when the roll exceeds every running sum.
		return 1;
	}

	/// <summary>
	/// Type roll. Index j of the weight table gives the enum value 1 &lt;&lt; j, so index 0 is
	/// value 1 and index 4 is value 16. The weights total 92. A 1-star roll zeroes indices 4 and 5,
	/// which leaves 78, so those two values are never picked at star 1. Index 12 has weight 0.
	/// </summary>
	private Equipment.EquipmentType GeneratorType(int star)
	{
		float[] typeWeights = new float[]
		{
			10f,
			10f,
			10f,
			10f,
			8f,
			6f,
			15f,
			8f,
			4f,
			6f,
			4f,
			1f,
			0f
		};
		if (star == 1)
		{
			typeWeights[4] = (typeWeights[5] = 0f);
		}
		float totalWeight = 0f;
		for (int i = 0; i < typeWeights.Length; i++)
		{
			totalWeight += typeWeights[i];
		}
		// The roll in [0, 1] is checked against the running shares. typeValue stays 0 only if no
		// share reaches the roll.
		float roll = UnityEngine.Random.Range(0f, 1f);
		float runningShare = 0f;
		int typeValue = 0;
		for (int j = 0; j < typeWeights.Length; j++)
		{
			runningShare += typeWeights[j] / totalWeight;
			if (roll <= runningShare)
			{
				typeValue = 1 << j;
				break;
			}
		}
		return (Equipment.EquipmentType)typeValue;
	}

	/// <summary>
	/// Builds the fixed item with this id, or returns null when the database has none. When
	/// GetZhoumu() is at least 1, the item is raised by a random 0 to GetZhoumu() * 50 levels
	/// without changing its forge level. Example: level 20 with GetZhoumu() 2 draws a new level
	/// from 20 to 120, because the int Random.Range excludes its upper bound of 121.
	/// </summary>
	public Equipment GeneratorFixedEquipmentById(int id)
	{
		GameObject fixedEquipmentObj = FixedEquipmentDB.Instance.FindById(id);
		if (fixedEquipmentObj != null)
		{
			Equipment equipment = this.GeneratorFixedEquipment(fixedEquipmentObj);
			if (DataControl.Instance.GetZhoumu() >= 1)
			{
				int newLevel = UnityEngine.Random.Range((int)equipment._level, (int)equipment._level + DataControl.Instance.GetZhoumu() * 50 + 1);
				int addlevel = newLevel - (int)equipment._level;
				this.FixedEquipmentLevelUp(equipment, addlevel, false);
			}
			return equipment;
		}
		return null;
	}

	/// <summary>
	/// Tries FindByLevel with true first and falls back to false, returning null if neither finds a
	/// prefab. Unlike the id path, no random level-up is applied.
	/// </summary>
	public Equipment GeneratorFixedEquipmentByLevel(int level)
	{
		GameObject fixedEquipmentObj = FixedEquipmentDB.Instance.FindByLevel(level, true);
		if (fixedEquipmentObj != null)
		{
			return this.GeneratorFixedEquipment(fixedEquipmentObj);
		}
		fixedEquipmentObj = FixedEquipmentDB.Instance.FindByLevel(level, false);
		if (fixedEquipmentObj != null)
		{
			return this.GeneratorFixedEquipment(fixedEquipmentObj);
		}
		return null;
	}

	/// <summary>
	/// Raises an item of star 6 or more by addlevel levels and rerolls each attribute at the new
	/// level; for a lower star it returns false and changes nothing. Each attribute keeps the
	/// larger of its current and rerolled values, so values do not fall, and this applies to every
	/// attribute whatever its _fixedValue flag.
	/// </summary>
	public bool FixedEquipmentLevelUp(Equipment equipment, int addlevel = 1, bool add_forgelevel = true)
	{
		if ((int)equipment._star >= 6)
		{
			equipment._level += addlevel;
			if (add_forgelevel)
			{
				equipment._forgeLevel += addlevel;
			}
			for (int i = 0; i < equipment._equipmentAttList.Count; i++)
			{
				EquipmentAtt equipmentAtt = equipment._equipmentAttList[i];
				EquipmentAttTemplate equipmentAttTemplate = this.FindEquipmentAttTemplate(equipmentAtt._type);
				EquipmentAtt rolledAtt = equipmentAttTemplate.Generator(equipment._level, (int)equipment._star, equipment._type);
				equipmentAtt._value = Mathf.Max(equipmentAtt._value, rolledAtt._value);
				// For a single-attribute item at level 100 or more, the value becomes ten times
				// the fresh roll, which overrides the keep-the-larger rule just above.
				if (equipment._equipmentAttList.Count == 1 && (int)equipment._level >= 100)
				{
					equipmentAtt._value = rolledAtt._value * 10f;
				}
				equipmentAttTemplate.FillEquipmentAtt(equipmentAtt);
			}
			// The price is recomputed only for multi-attribute items; single-attribute items keep
			// their current price.
			if (equipment._equipmentAttList.Count > 1)
			{
				this.GeneratorPrice(equipment);
			}
			// _gs is always refreshed, since both the level and the values may have changed.
			this.GeneratorGs(equipment);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Turns a fixed-equipment prefab into an Equipment with star 6 at the prefab's drop level.
	/// Attributes come from the FixedEquipmentAtt components on the object and its children,
	/// inactive ones included because of the true argument, in the order Unity returns them.
	/// </summary>
	public Equipment GeneratorFixedEquipment(GameObject fixedEquipmentObj)
	{
		FixedEquipment fixedEquipment = fixedEquipmentObj.GetComponent<FixedEquipment>();
		Equipment equipment = new Equipment();
		equipment._level = fixedEquipment._dropLevel;
		equipment._star = 6;
		equipment._type = fixedEquipment._type;
		// A null icon falls back to the tier-based name, so prefabs only need an icon when they
		// differ from the standard art.
		if (fixedEquipment._icon != null)
		{
			equipment._iconName = fixedEquipment._icon;
		}
		else
		{
			equipment._iconName = this.GetIconNameByType(equipment._type, (int)equipment._level);
		}
		FixedEquipmentAtt[] fixedAtts = fixedEquipmentObj.GetComponentsInChildren<FixedEquipmentAtt>(true);
		for (int i = 0; i < fixedAtts.Length; i++)
		{
			EquipmentAttTemplate equipmentAttTemplate = this.FindEquipmentAttTemplate(fixedAtts[i]._type);
			EquipmentAtt equipmentAtt = null;
			// A positive preset value is kept as it is and flagged _fixedValue; zero or a negative
			// value means the value is rolled from the template at the item's level.
			if (fixedAtts[i]._value > 0f)
			{
				equipmentAtt = new EquipmentAtt();
				equipmentAtt._type = fixedAtts[i]._type;
				equipmentAtt._value = fixedAtts[i]._value;
				equipmentAtt._fixedValue = true;
			}
			else
			{
				equipmentAtt = equipmentAttTemplate.Generator(equipment._level, (int)equipment._star, equipment._type);
			}
			equipmentAttTemplate.FillEquipmentAtt(equipmentAtt);
			equipment._equipmentAttList.Add(equipmentAtt);
		}
		equipment._descname = fixedEquipment.GetDescName();
		// A prefab price of 0 means it is derived from level and star, so six times the level's
		// base gold.
		if (fixedEquipment._price == 0)
		{
			this.GeneratorPrice(equipment);
		}
		else
		{
			equipment._price = fixedEquipment._price;
		}
		this.GeneratorGs(equipment);
		return equipment;
	}

	/// <summary>
	/// Debug helper: tries ids 0 to 999 and adds each fixed item found to the bag, each with any
	/// random level-up from GeneratorFixedEquipmentById.
	/// </summary>
	public void Test()
	{
		UnityEngine.Debug.Log("测试装备生成");
		for (int i = 0; i < 1000; i++)
		{
			Equipment equipment = this.GeneratorFixedEquipmentById(i);
			if (equipment != null)
			{
				BagControl.Instance.AddItem(equipment, -1, false);
			}
		}
	}

	/// <summary>
	/// Debug helper: generates count random items at the given level with enemyMf 0 and heroMf set
	/// to mf, adds each one to the bag, and logs one report listing the star, name and full
	/// attribute descriptions of each.
	/// </summary>
	private void test(int count, int level, int mf)
	{
		string report = string.Concat(new object[]
		{
			"装备等级: ",
			level,
			"  mf值: ",
			mf,
			"  生成个数: ",
			count,
			"\n\n"
		});
		for (int i = 0; i < count; i++)
		{
			Equipment equipment = this.Generator(level, 0f, mf);
			string itemText = "装备星级： " + equipment._star;
			itemText = itemText + "  \t装备名称： " + equipment._descname;
			itemText += "  \n装备属性：";
			foreach (EquipmentAtt equipmentAtt in equipment._equipmentAttList)
			{
				itemText += equipmentAtt._attFullDesc;
				itemText += "; ";
			}
			report = report + itemText + "\n\n";
			BagControl.Instance.AddItem(equipment, -1, false);
		}
		UnityEngine.Debug.Log(report);
	}

	/// <summary>
	/// Shared instance, created and initialized on demand by GetInstance.
	/// </summary>
	private static EquipmentGenerator instance;

	/// <summary>
	/// Name lists per type, filled by Init and indexed by level tier; a type with no entry cannot
	/// be named.
	/// </summary>
	private Dictionary<Equipment.EquipmentType, string[]> _equipmentNames = new Dictionary<Equipment.EquipmentType, string[]>();

	/// <summary>
	/// Attribute templates in Init order. The position of each entry is what maps an attribute type
	/// number to its template.
	/// </summary>
	private List<EquipmentAttTemplate> equipmentAttTemplateList = new List<EquipmentAttTemplate>();
}
