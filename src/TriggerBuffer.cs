/*
 * Holds the data for a trigger-type buffer. It has string keys that name each trigger effect, plus
 * a value, an effect value, a duration in rounds and a trigger chance. The class has no behaviour.
 */
using UnityEngine;

/// <summary>
/// 触发型buffer
/// </summary>
public class TriggerBuffer
{
    // 沐思聪：智能气场
    public const string De_def_magic_if_double = "De_def_magic_if_double";
    // 楚城主：残杀之魅
    public const string Add_act_if_magic_double = "Add_act_if_magic_double";
    // 狂狼：狂意奔流
    public const string Add_speed_if_killone = "Add_speed_if_killone";
    // 千面：万物归一
    public const string Add_double_value_if_killone = "Add_double_value_if_killone";
    // 皮埃尔：噩梦符文
    public const string Add_bullet_if_killone = "Add_bullet_if_killone";
    // 罗兹：净化
	public const string De_def_percent = "De_def_percent";
    /// <summary>
    /// These keys lower an action value or speed. De_act takes a flat value, and the other two take
    /// a percentage.
    /// </summary>
    public const string De_act = "De_act"; 
    public const string De_act_pecent = "De_act_pecent"; 
    public const string De_speed_percent = "De_speed_percent";
    // 鹏吉雷：雷光漩涡时间增加
    public const string Attack_addition_time = "Attack_addition_time";
    // 鹏吉雷：雷光轨道增加速度
    public const string Add_all_speed_when_attack = "Add_all_speed_when_attack";

    /// <summary>
    /// 值
    /// </summary>
    public float _value;
    /// <summary>
    /// 作为技能状态的效果值
    /// </summary>
    public float _effectValue;
    /// <summary>
    /// 持续回合
    /// </summary>
    public float _duration;
    /// <summary>
    /// 触发概率
    /// </summary>
    public float _chance;

    /// <summary>
    /// Set to one of the constants above to choose the effect.
    /// </summary>
    public string key;
}
