/*
 * Concrete guardian templates, one per constructor. Each one fills the protected fields of
 * GuardianSpiritTemplate with a combat type, an icon name, the name of its active skill and a
 * description key, and keeps the base damage coefficients unless it overrides one.
 * GuardianSpiritTemplate.GetTemplate builds one of these from a GuardianSpiritType. GetMainSkill
 * then uses _skillName to find the matching active-skill prefab, and _type decides which passive
 * skills GuardianSpiritManager.GetPassiveSkills may roll for the guard.
 */
using UnityEngine;

public class Guard_Shouyuzhifeng : GuardianSpiritTemplate
{
    public Guard_Shouyuzhifeng()
    {
        // _type filters passive skills: a Magic template never rolls the skills
        // GuardianSpiritManager treats as physical-only, and a Phy template never rolls the
        // magic-only ones.
        _type = GuardianSpiritTemplate.TType.Magic;
        _iconName = "Shouyuzhifeng";

        // _skillName must equal the _name of a prefab in GuardianSpiritManager._activeSkills, or
        // GetMainSkill returns null.
        _skillName = "guard_skill_name_shouyu";
        // _descname is the localization key that GuardianSpirit.Setup passes to Localization.Get,
        // and it is also the key GeneratWithName switches on.
        _descname = "eneny_name_shouyuzhifeng";
    }
}
public class Guard_Jugui : GuardianSpiritTemplate
{
    public Guard_Jugui()
    {
        _type = GuardianSpiritTemplate.TType.Phy;
        _iconName = "Jugui";
        _skillName = "guard_skill_name_shouhu";
        _descname = "eneny_name_jugui";
    }
}

public class Guard_Moya : GuardianSpiritTemplate
{
    public Guard_Moya()
    {
        _type = GuardianSpiritTemplate.TType.Magic;
        _iconName = "Moya";
        _skillName = "guard_skill_name_huoyu";
        _descname = "eneny_name_huoyanmoya";
    }
}

public class Guard_Jumang : GuardianSpiritTemplate
{
    public Guard_Jumang()
    {
        _type = GuardianSpiritTemplate.TType.Magic;
        _iconName = "Jumang";
        _skillName = "guard_skill_name_shengji";
        _descname = "eneny_name_jumang";
    }
}

public class Guard_Shamojuxie : GuardianSpiritTemplate
{
    public Guard_Shamojuxie()
    {
        // Other excludes both the physical-only and the magic-only passive skills, so this guard
        // can roll only untyped passives.
        _type = GuardianSpiritTemplate.TType.Other;
        _iconName = "Shamojuxie";
        _skillName = "guard_skill_name_huiwu";
        _descname = "eneny_name_shamojuxie";
    }
}

public class Guard_Juxiongguai : GuardianSpiritTemplate
{
    public Guard_Juxiongguai()
    {
        _type = GuardianSpiritTemplate.TType.Phy;
        _iconName = "Juxiongguai";
        _skillName = "guard_skill_name_zhongquan";
        _descname = "eneny_name_juxiongguai";
    }
}

public class Guard_Bianyileiniao : GuardianSpiritTemplate
{
    public Guard_Bianyileiniao()
    {
        _type = GuardianSpiritTemplate.TType.Magic;
        _iconName = "Bianyileiniao";
        _skillName = "guard_skill_name_shandian";
        _descname = "eneny_name_bianyileiniao";
    }
}

public class Guard_Heianqishi : GuardianSpiritTemplate
{
    public Guard_Heianqishi()
    {
        _type = GuardianSpiritTemplate.TType.Phy;
        _iconName = "Heianqishi";
        _skillName = "guard_skill_name_shanji";
        // GeneratWithName maps this exact key back to Heianqishi, so the two strings must change
        // together.
        _descname = "eneny_name_henanqishi";
    }
}

public class Guard_Heiwushi : GuardianSpiritTemplate
{
    public Guard_Heiwushi()
    {
        _type = GuardianSpiritTemplate.TType.Phy;
        _iconName = "Heiwushi";
        _skillName = "guard_skill_name_zhongji";
        _descname = "eneny_name_heiwushi";
        // Raises the base crit chance from the template default of 5 to 50. CalculationAttribute
        // copies it straight into _attack_double_percent without scaling it by level, star or
        // zizhi.
        _attack_double_percent_b = 50;
    }
}

public class Guard_Sishenshizhe : GuardianSpiritTemplate
{
    public Guard_Sishenshizhe()
    {
        _type = GuardianSpiritTemplate.TType.Phy;
        _iconName = "Sishenshizhe";
        _skillName = "guard_skill_name_shouge";
        _descname = "eneny_name_sishenshizhe";
        // CalculationAttribute copies this flag into the attribute's _ignoreDef. Every other
        // template in this file keeps false.
        _ignoreDef = true;
    }
}

public class Guard_Duoluotianshi : GuardianSpiritTemplate
{
    public Guard_Duoluotianshi()
    {
        _type = GuardianSpiritTemplate.TType.Magic;
        _iconName = "Duoluotianshi";
        _skillName = "guard_skill_name_huihun";
        _descname = "eneny_name_duoluotianshi";
    }
}

public class Guard_Molong : GuardianSpiritTemplate
{
    public Guard_Molong()
    {
        _type = GuardianSpiritTemplate.TType.Phy;
        _iconName = "Molong";
        _skillName = "guard_skill_name_hengsao";
        _descname = "eneny_name_molong";
    }
}

public class Guard_Pofazhihuang : GuardianSpiritTemplate
{
    public Guard_Pofazhihuang()
    {
        _type = GuardianSpiritTemplate.TType.Magic;
        _iconName = "Pofazhihuang";
        _skillName = "guard_skill_name_pofa";
        _descname = "eneny_name_pofazhihuang";
    }
}

public class Guard_Shamoduxie: GuardianSpiritTemplate
{
    public Guard_Shamoduxie()
    {
        _type = GuardianSpiritTemplate.TType.Phy;
        _iconName = "Shamoduxie";
        _skillName = "guard_skill_name_duzhen";
        _descname = "eneny_name_shamoduxie";
    }
}
