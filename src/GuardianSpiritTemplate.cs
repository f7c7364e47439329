/*
 * Base stat template for a guardian. It holds per-type coefficients and names, turns level, star
 * and zizhi into attack, crit and gear-score values, and maps each GuardianSpiritType to its
 * subclass. Every scaled stat shares the factor level * star * zizhi / 100, so doubling any one of
 * the three doubles the scaled part.
 */
using UnityEngine;

public class GuardianSpiritTemplate
{
    public enum TType
    {
        Phy = 0,
        Magic,
        Other,
    }

    /// <summary>
    /// The _a fields are multiplied by the shared factor, while the _b fields are flat values added
    /// or copied unchanged.
    /// </summary>
    protected float _attack_a = 8;
    protected float _attack_magic_a = 8;

    protected float _attack_double_percent_b = 5;
    protected float _attack_double_value_b = 120;
    protected float _attack_double_value_a = 1;

    protected float _attack_magic_double_percent_b = 5;
    protected float _attack_magic_double_value_b = 120;
    protected float _attack_magic_double_value_a = 1;

    protected string _iconName;
    protected string _skillName;
    protected string _descname;
    protected bool _ignoreDef = false;

    protected TType _type = TType.Phy;

    public TType GetGuardType()
    {
        return _type;
    }
    public string GetIconName()
    {
        return _iconName;
    }

    public string GetDescName()
    {
        return _descname;
    }

    public SkillBase GetMainSkill()
    {
        return GuardianSpiritManager.Instance.GetActiveSkillByName(_skillName);
    }

    public float CalculationGs(int level, int star, int zizhi)
    {
        float gs = 0;
        // Both attack kinds and both crit-bonus terms count regardless of _type, and the crit
        // terms count double. Example: level 10, star 2 and zizhi 100 give a factor of 20 and a gs
        // of 160 + 160 + 40 + 40 = 400.
        gs += _attack_a * level * star * zizhi / 100f;
        gs += _attack_magic_a * level * star * zizhi / 100f;
        gs += _attack_double_value_a * level * star * zizhi / 100f * 2;
        gs += _attack_magic_double_value_a * level * star * zizhi / 100f * 2;
        return gs;
    }

    public void CalculationAttribute(int level, int star, int zizhi, GuardianSpiritAttribute attribute)
    {
        // With the same example, attack and magic attack are both 160 and the crit values are 120
        // + 20 = 140, while the crit percents stay at the flat 5.
        attribute._attack = _attack_a * level * star * zizhi / 100f;
        attribute._attack_magic = _attack_magic_a * level * star * zizhi / 100f;

        attribute._attack_double_percent = _attack_double_percent_b;
        attribute._attack_double_value = _attack_double_value_b + _attack_double_value_a * level * star * zizhi / 100f;

        attribute._attack_magic_double_percent = _attack_magic_double_percent_b;
        attribute._attack_magic_double_value = _attack_magic_double_value_b + _attack_magic_double_value_a * level * star * zizhi / 100f;
        attribute._ignoreDef = _ignoreDef;
    }

    static public GuardianSpiritTemplate GetTemplate(GuardianSpiritType type)
    {
        // Each call builds a new template object. A value with no case returns a plain base
        // template with null names and type Phy.
        switch (type)
        {
            case GuardianSpiritType.Shouyuzhifeng:
                return new Guard_Shouyuzhifeng();

            case GuardianSpiritType.Jugui:
                return new Guard_Jugui();

            case GuardianSpiritType.Moya:
                return new Guard_Moya();

            case GuardianSpiritType.Pofazhihuang:
                return new Guard_Pofazhihuang();

            case GuardianSpiritType.Molong:
                return new Guard_Molong();

            case GuardianSpiritType.Duoluotianshi:
                return new Guard_Duoluotianshi();

            case GuardianSpiritType.Sishenshizhe:
                return new Guard_Sishenshizhe();

            case GuardianSpiritType.Heiwushi:
                return new Guard_Heiwushi();

            case GuardianSpiritType.Heianqishi:
                return new Guard_Heianqishi();

            case GuardianSpiritType.Bianyileiniao:
                return new Guard_Bianyileiniao();

            case GuardianSpiritType.Juxiongguai:
                return new Guard_Juxiongguai();

            case GuardianSpiritType.Jumang:
                return new Guard_Jumang();

            case GuardianSpiritType.Shamojuxie:
                return new Guard_Shamojuxie();

            case GuardianSpiritType.Shamoduxie:
                return new Guard_Shamoduxie();

            case GuardianSpiritType.Shamoguaiying:
                return new Guard_Shamoguaiying();

            case GuardianSpiritType.Shamoyelang:
                return new Guard_Shamoyelang();

            case GuardianSpiritType.Bianfu:
                return new Guard_Bianfu();

            case GuardianSpiritType.Duxie:
                return new Guard_Duxie();

            case GuardianSpiritType.Zhizhu:
                return new Guard_Zhizhu();

            case GuardianSpiritType.Hedaolaoshu:
                return new Guard_Hedaolaoshu();

            case GuardianSpiritType.Mofaguaiyu:
                return new Guard_Mofaguaiyu();

            case GuardianSpiritType.Mobang:
                return new Guard_Mobang();

            case GuardianSpiritType.Moman:
                return new Guard_Moman();

            default:
                return new GuardianSpiritTemplate();
        }
    }
}
