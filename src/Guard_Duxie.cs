/*
 * Configures a Magic-type guardian template with its icon name, skill-name key and
 * description-name key.
 */
using UnityEngine;

// 毒雾
public class Guard_Duxie : GuardianSpiritTemplate
{
    public Guard_Duxie()
    {
        _type = TType.Magic;
        _iconName = "Duxie";
        _skillName = "guard_skill_name_duwu";
        _descname = "eneny_name_duxie";
    }
}
