/*
 * Configures a Magic-type guardian template with its icon name, skill-name key and
 * description-name key.
 */
using UnityEngine;

// 音波
public class Guard_Bianfu : GuardianSpiritTemplate
{
    public Guard_Bianfu()
    {
        _type = TType.Magic;
        _iconName = "Bianfu";
        _skillName = "guard_skill_name_yinbo";
        _descname = "eneny_name_bianfu";
    }
}
