using UnityEngine;

/// <summary>
/// 战斗buffer
/// A timed battle effect on one fighter, kept in CharAttribute._battleBuffer under its key.
/// Durations are counted in action frames from _lastFrame (SkillHelper.AddBuffer scales the
/// rounds of a skill by 10, or 3 and 5 for debuffs on bosses and rare enemies).
/// </summary>
public class BattleBuffer
{
	/// <summary>
	/// One of the "BF_*" keys, or "Mifa_nengliang".
	/// </summary>
	public string key;
	/// <summary>
	/// 值
	/// </summary>
	public float _value;
	/// <summary>
	/// 持续帧数
	/// </summary>
	public float _duration;
	/// <summary>
	/// BattleControl._actionFrame when the buffer was put on, renewed or last ticked.
	/// </summary>
	public int _lastFrame;
	/// <summary>
	/// Stack count; only Mifa_nengliang stacks.
	/// </summary>
	public int _level;
	/// <summary>
	/// Effect object shown while the buffer lasts (the BuffMiFa of Mifa_nengliang).
	/// </summary>
	public GameObject _effectObj;

	/// <summary>
	/// Harmful effects, the ones the cleansing skills remove and bosses shake off sooner.
	/// </summary>
	public bool IsDebuffer()
	{
		switch (key)
		{
		case "BF_Stun":
		case "BF_Sleep":
		case "BF_Stone":
		case "BF_Frozen":
		case "BF_Slow":
		case "BF_Forbid_magic":
		case "BF_Blindness":
		case "BF_Poisoning":
		case "BF_Noheal":
		case "BF_Stay":
		case "BF_Sub_attack":
		case "BF_Sub_attack_magic":
		case "BF_Sub_def":
		case "BF_Sub_def_magic":
		case "BF_Sub_Speed":
			return true;
		default:
			return false;
		}
	}
}
