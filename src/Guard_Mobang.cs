/*
 * Configures an Other-type guardian template with its icon name, skill-name key and
 * description-name key.
 */
using UnityEngine;

// 闭合
public class Guard_Mobang : GuardianSpiritTemplate
{
    public Guard_Mobang()
    {
        _type = TType.Other;
        _iconName = "Mobang";
        _skillName = "guard_skill_name_bihe";
        _descname = "eneny_name_mobang";
    }
}
