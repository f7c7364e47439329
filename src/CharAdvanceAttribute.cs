using UnityEngine;

/// <summary>
/// 进阶属性
/// Fixed advancement bonuses of one character, set on its prefab; CharBase adds them right after
/// the level-based stats, so later percent bonuses scale them too.
/// </summary>
public class CharAdvanceAttribute : MonoBehaviour {
	public float _attack;
	public float _attack_magic;
	public float _def;
	public float _def_magic;
	public float _hp_max;
	public float _mp_max;
	public float _speed;

	public void CalculationAttribute(ref CharAttribute charAttribute)
	{
		charAttribute._attack += _attack;
		charAttribute._attack_magic += _attack_magic;
		charAttribute._def += _def;
		charAttribute._def_magic += _def_magic;
		charAttribute._hp_max += _hp_max;
		charAttribute._mp_max += _mp_max;
		charAttribute._speed += _speed;
	}
}
