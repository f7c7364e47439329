/*
 * Stores passive values that apply to the whole team in one shared dictionary. Repeated additions
 * under a key overwrite the value, so the same skill on several characters counts once.
 * CalculationAttribute then applies each stored key to a CharAttribute passed by reference.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 全局被动技
/// 在多个角色中相同技能只生效一次。如穆氏治疗术，邓琪护盾术。
/// </summary>
public class GlobalPassive
{
    public const string MuShi_recover_hp = "MS_recover_hp";
    public const string MuShi_recover_hp_percent = "MuShi_recover_hp_percent";
    public const string MuShi_mf = "MS_mf";
    public const string Dunqi_def_magic = "Dunqi_def_magic";

    /// <summary>
    /// Created on the first GetInstance call and shared by every later caller.
    /// </summary>
    private static GlobalPassive instance;

    public Dictionary<string, float> _passiveAttr = new Dictionary<string,float>();

    public static GlobalPassive GetInstance()
    {
        if(instance == null)
        {
            instance = new GlobalPassive();
        }
        return instance;
    }

    /// <summary>
    /// An existing key is overwritten rather than summed.
    /// </summary>
    public void AddAttr(string key, float value)
    {
        if(_passiveAttr.ContainsKey(key))
        {
            _passiveAttr[key] = value;
        }
        else
        {
            _passiveAttr.Add(key, value);
        }
    }

    public void CalculationAttribute(ref CharAttribute charAttribute)
    {
        if(_passiveAttr.ContainsKey(MuShi_recover_hp))
        {
            charAttribute._recover_hp += _passiveAttr[MuShi_recover_hp];
        }

        if (_passiveAttr.ContainsKey(MuShi_recover_hp_percent))
        {
            charAttribute._recover_hp_percent += _passiveAttr[MuShi_recover_hp_percent];
        }

        // This is a percentage of the value held at the time of the call. For example, _mf of 200
        // with a value of 10 becomes 220. Contributions added later are not scaled.
        if (_passiveAttr.ContainsKey(MuShi_mf))
        {
            charAttribute._mf += charAttribute._mf * _passiveAttr[MuShi_mf] / 100.0f;
        }

        if (_passiveAttr.ContainsKey(Dunqi_def_magic))
        {
            // A second call applies the percentage again on top of the result.
            charAttribute._def_magic += charAttribute._def_magic * _passiveAttr[Dunqi_def_magic] / 100.0f;
        }
    }
}
