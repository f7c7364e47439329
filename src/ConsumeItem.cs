/*
 * Defines a stackable consumable whose kind, count and strength decide which hero attribute it
 * raises. The ObscuredInt and ObscuredFloat values are cast back to plain numbers before use, and
 * ConsumeItemGenerator fills the display fields.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ConsumeItem : ItemBase {

    public ConsumeItemType _type;
    public ObscuredInt _count;
    public string _detailDesc;
    public string _desc;
    public ObscuredFloat _value;

    /// <summary>
    /// Count times unit price. Generated or loaded items get a price of 1, so a count of 3 totals
    /// 3.
    /// </summary>
    public int GetTotalPrice()
    {
        return (int)_count * _price;
    }

    public enum ConsumeItemType
    {
        Attack,
        Attack_magic,
        Def,
        Def_magic,
        HP,
        MP,
        AddHP,
        AddMP,
        AddHPMP,
    }
    /// <summary>
    /// Adds _value to one field of the hero's CharItemAttribute. AddHP, AddMP and AddHPMP fall to
    /// default and change nothing here.
    /// </summary>
    public void CalculationAttribute( CharBase hero)
    {
        CharItemAttribute attr = hero._charItemAttribute;
        switch (_type)
        {
            case ConsumeItem.ConsumeItemType.Attack:
                attr._attack += _value;
                break;
            case ConsumeItem.ConsumeItemType.Attack_magic:
                attr._attack_magic += _value;
                break;
            case ConsumeItem.ConsumeItemType.Def:
                attr._def += _value;
                break;
            case ConsumeItem.ConsumeItemType.Def_magic:
                attr._def_magic += _value;
                break;
            case ConsumeItem.ConsumeItemType.HP:
                attr._hp += _value;
                break;
            case ConsumeItem.ConsumeItemType.MP:
                attr._mp += _value;
                break;
            default:
                break;
        }
    }
}
