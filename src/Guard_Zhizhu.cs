/*
 * Configures a Magic-type guardian template with its icon name, skill-name key and
 * description-name key.
 */
using UnityEngine;

// 蛛网
public class Guard_Zhizhu : GuardianSpiritTemplate
{
    public Guard_Zhizhu()
    {
        _type = TType.Magic;
        _iconName = "Zhizhu";
        _skillName = "guard_skill_name_zhuwang";
        _descname = "eneny_name_zhizhu";
    }
}
