using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The saved progress of one character: level, experience, skill points, current HP/MP/EP, party
/// slot, equipment and guardian.
/// </summary>
public class CharState
{
	public int _char_index;
	public bool _unlocked;
	public int _state;
	/// <summary>
	/// Party slot 0-8; -1 means not in the party (bench or locked).
	/// </summary>
	public int _position = -1;
	public int _level = 1;
	/// <summary>
	/// Experience gathered towards the next level.
	/// </summary>
	public int _exp;
	public int _skill_point;
	public float _hp;
	public float _mp;
	public float _ep;
	public bool _isWolf;
	public float _wolfHpPercent;
	/// <summary>
	/// Equipment by slot: 0 head, 1 neck, 2 chest, 3 feet, 4-5 rings, 6 weapon, 7 shield / off-hand.
	/// </summary>
	public Dictionary<int, Equipment> _equipments = new Dictionary<int, Equipment>();
	public GuardianSpirit _guard;

	/// <summary>
	/// Experience needed to leave the current level.
	/// </summary>
	public int LevelUpExp()
	{
		return Economicystem.GetLevelUpExp(_level);
	}

	public bool CanLevelUp()
	{
		return _level < DataControl.Instance._maxLevel;
	}

	/// <summary>
	/// Returns true if at least one level was gained. One gain can pass several levels; the exp
	/// left over stays for the next one, and every level brings one skill point. At the level cap
	/// the exp keeps adding up.
	/// </summary>
	public bool AddExp(int exp)
	{
		_exp += exp;
		bool ret = false;
		while (CanLevelUp() && _exp >= LevelUpExp())
		{
			_exp -= LevelUpExp();
			_level++;
			_skill_point++;
			ret = true;
		}
		return ret;
	}
}
