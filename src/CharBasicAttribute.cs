/*
 * Computes stats that grow with level and adds them into a CharAttribute passed by reference. Each
 * stat is its _b field plus its _a field times level. The hero method applies fixed weights to
 * each stat, the general method applies one shared ratio, and CalculationGs combines the same
 * formulas into one score.
 */
using UnityEngine;

public class CharBasicAttribute : MonoBehaviour {
    /// <summary>
    /// In each pair, _a is added once per level and _b is a flat base. With the defaults, attack at
    /// level 10 is 0 + 4 × 10 = 40.
    /// </summary>
    public float _atk_a = 4.0f;
    public float _atk_b;
    public float _def_a = 2.0f;
    public float _def_b;
    public float _atkm_a = 4.0f;
    public float _atkm_b;
    public float _defm_a = 2.0f;
    public float _defm_b;
    public float _spd_a;
    public float _spd_b = 100;
    public float _mp_max_a = 10;
    public float _mp_max_b;
    public float _hp_max_a = 10;
    public float _hp_max_b;

    /// <summary>
    /// The results are added to the existing values, so a second call adds them again. With the
    /// defaults at level 10, attack gains 40 × 0.6 = 24 and speed gains 100, because speed has no
    /// weight.
    /// </summary>
    public void CalculationAttributeForHero(int level, ref CharAttribute charAttribute)
    {
        charAttribute._attack += (_atk_b + _atk_a * level) * 0.6f;
        charAttribute._attack_magic += (_atkm_b + _atkm_a * level) * 0.6f;
        charAttribute._def += (_def_b + _def_a * level) * 0.4f;
        charAttribute._def_magic += (_defm_b + _defm_a * level) * 0.9f;
        charAttribute._hp_max += (_hp_max_b + _hp_max_a * level) * 0.9f;
        charAttribute._mp_max += (_mp_max_b + _mp_max_a * level) * 1.0f;
        charAttribute._speed += (_spd_b + _spd_a * level * 1.0f);
    }

    public void CalculationAttribute(int level, ref CharAttribute charAttribute, float ratio)
    {
        charAttribute._attack += (_atk_b + _atk_a * level) * ratio;
        charAttribute._attack_magic += (_atkm_b + _atkm_a * level) * ratio;
        charAttribute._def += (_def_b + _def_a * level) * ratio;
        charAttribute._def_magic += (_defm_b + _defm_a * level) * ratio;
        charAttribute._hp_max += (_hp_max_b + _hp_max_a * level) * ratio;
        charAttribute._mp_max += (_mp_max_b + _mp_max_a * level) * ratio;
        // Only the per-level speed term is multiplied by ratio. _spd_b is added in full.
        charAttribute._speed += (_spd_b + _spd_a * level * ratio);
    }

    public float CalculationGs(int level)
    {
        float gs = 0;
        gs += (_atk_b + _atk_a * level) * 2f;
        gs += (_def_b + _def_a * level) * 2f;
        gs += (_atkm_b + _atkm_a * level) * 2f;
        gs += (_defm_b + _defm_a * level) * 2f;
        gs += (_hp_max_b + _hp_max_a * level);
        gs += (_mp_max_b + _mp_max_a * level);
        // _spd_b does not count toward the score, only the per-level speed term times 20.
        gs += _spd_a * level * 20.0f;
        return gs;
    }
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
