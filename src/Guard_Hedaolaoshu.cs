/*
 * Configures a Phy-type (physical) guardian template with its icon name, skill-name key and
 * description-name key.
 */
using UnityEngine;

// 肯食
public class Guard_Hedaolaoshu : GuardianSpiritTemplate
{
    public Guard_Hedaolaoshu()
    {
        _type = TType.Phy;
        _iconName = "Hedaolaoshu";
        _skillName = "guard_skill_name_kenshi";
        _descname = "eneny_name_laoshu";
    }
}
