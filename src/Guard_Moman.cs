/*
 * Configures a Magic-type guardian template with its icon name, skill-name key and
 * description-name key.
 */
using UnityEngine;

// 电网
public class Guard_Moman : GuardianSpiritTemplate
{
    public Guard_Moman()
    {
        _type = TType.Magic;
        _iconName = "Moman";
        _skillName = "guard_skill_name_dianwang";
        _descname = "eneny_name_moman";
    }
}
