/*
 * Configures a Magic-type guardian template with its icon name, skill-name key and
 * description-name key.
 */
using UnityEngine;

// 火球
public class Guard_Mofaguaiyu : GuardianSpiritTemplate
{
    public Guard_Mofaguaiyu()
    {
        _type = TType.Magic;
        _iconName = "Mofaguaiyu";
        _skillName = "guard_skill_name_huoqiu";
        _descname = "eneny_name_mofaguaiyu";
    }
}
