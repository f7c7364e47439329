/*
 * Holds flat stat bonuses as obscured floats. It adds them into a CharAttribute passed by
 * reference and scores them with the same weights as the level-based score.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CharItemAttribute
{
    public ObscuredFloat _attack;
    public ObscuredFloat _attack_magic;
    public ObscuredFloat _def;
    public ObscuredFloat _def_magic;
    public ObscuredFloat _hp;
    public ObscuredFloat _mp;

    public void CalculationAttribute(ref CharAttribute charAttribute)
    {
        charAttribute._attack += _attack;
        charAttribute._attack_magic += _attack_magic ;
        charAttribute._def += _def ;
        charAttribute._def_magic += _def_magic ;
        charAttribute._hp_max += _hp ;
        charAttribute._mp_max += _mp ;
    }

    /// <summary>
    /// There is no speed here, so the score is twice the four attack and defence values plus HP and
    /// MP.
    /// </summary>
    public float CalculationGs()
    {
        float gs = 0;
        gs += _attack * 2;
        gs += _attack_magic * 2;
        gs += _def * 2;
        gs += _def_magic * 2;
        gs += _hp ;
        gs += _mp ;
        return gs;
    }
}
