/*
 * Configures a Phy-type (physical) guardian template with its icon name, skill-name key and
 * description-name key.
 */
using UnityEngine;

// 头袭
public class Guard_Shamoyelang : GuardianSpiritTemplate
{
    public Guard_Shamoyelang()
    {
        _type = TType.Phy;
        _iconName = "Shamoyelang";
        _skillName = "guard_skill_name_touxi";
        _descname = "eneny_name_shamoyelang";
    }
}
