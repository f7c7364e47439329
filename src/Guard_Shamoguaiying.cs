/*
 * Configures an Other-type guardian template with its icon name, skill-name key and
 * description-name key.
 */
using UnityEngine;

// 飞行
public class Guard_Shamoguaiying : GuardianSpiritTemplate
{
    public Guard_Shamoguaiying()
    {
        _type = TType.Other;
        _iconName = "Shamoguaiying";
        _skillName = "guard_skill_name_feixing";
        _descname = "eneny_name_shamoguaiying";
    }
}
