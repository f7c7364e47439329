/*
 * Builds consumable items either at random or from saved JSON, and writes them back to JSON. Both
 * Generator and Load end in GeneratorAddtion, which fills the icon, names and description from the
 * item's type and value and sets the price to 1, so those fields are never stored. A single lazily
 * created instance serves all callers through GetInstance.
 */
using UnityEngine;

public class ConsumeItemGenerator{
    /// <summary>
    /// Created on the first GetInstance call and returned by every later call.
    /// </summary>
    static ConsumeItemGenerator instance;
    public static ConsumeItemGenerator GetInstance(
        ) {
        if ( instance == null) {
            instance = new ConsumeItemGenerator();
        }
        return instance;
    }
    /// <summary>
    /// Stores only the type (as its enum number), the value and the count, because the descriptive
    /// fields and the price are rebuilt on Load. When isBag is true, an extra itemtype field of 2
    /// is added, which Load itself does not read.
    /// </summary>
    public JSONObject Save(ConsumeItem consumeItem , bool isBag ) {
        JSONObject json = new JSONObject();
        json.AddField("type" , (int)consumeItem._type );
        json.AddField("value" , (float)consumeItem._value );
        json.AddField("count" , (int)consumeItem._count );
        if (isBag ) json.AddField("itemtype" , 2 );
        return json;
    }

    public ConsumeItem Load(JSONObject json ) {
        ConsumeItem consumeItem = new ConsumeItem();

        // A missing field is skipped and keeps its default, which for type is Attack. Numbers
        // arrive as JSON floats through .n and the int casts truncate them, so a count of 3.9
        // becomes 3.
        if (json.HasField("type")) consumeItem._type = (ConsumeItem.ConsumeItemType)((int)json["type"].n );
        if (json.HasField("value")) consumeItem._value = (float)json["value"].n;
        if (json.HasField("count")) consumeItem._count = (int)json["count"].n;
        // A loaded count above 890 calls DataControl.SetCheat, but the item is still built and
        // returned.
        if ((int)consumeItem._count > 890)
        {
            DataControl.Instance.SetCheat();
        }

        GeneratorAddtion(consumeItem);
        return consumeItem;
    }

    /// <summary>
    /// Makes an item with a random type, a strength of 5 and the given count. Random.Range with
    /// ints excludes the upper bound. With withoutPotion it picks 0 to 5 (Attack through MP, the
    /// six attribute raisers). Otherwise it picks 0 to 8, which also allows AddHP, AddMP and
    /// AddHPMP.
    /// </summary>
    public ConsumeItem Generator(int count, bool withoutPotion) //NPC 没有药剂
    {
        ConsumeItem consumeItem = new ConsumeItem();

        if (withoutPotion)
        {
            consumeItem._type = (ConsumeItem.ConsumeItemType)Random.Range(0, 6);
        }
        else
        {
            consumeItem._type = (ConsumeItem.ConsumeItemType)Random.Range(0, 9);
        }
        consumeItem._value = 5;
        consumeItem._count = count;

        GeneratorAddtion(consumeItem);
       
        return consumeItem;
    }

    /// <summary>
    /// Resets _detailDesc to the shared prefix, then appends text for the type. The six raising
    /// types append the attribute name, the increase text, the numeric value and the closing text,
    /// so a value of 5 shows the number 5 between localized pieces. The three restoring types
    /// append only the recover text. It must run after _type and _value are set, as Generator and
    /// Load both do.
    /// </summary>
    void GeneratorAddtion(ConsumeItem consumeItem)
    {
        consumeItem._detailDesc = Localization.Get("potion_decs");
        switch (consumeItem._type)
        {
            case ConsumeItem.ConsumeItemType.Attack:
                {
                    consumeItem._iconName = "ConsumeItem_attr_physic";
                    consumeItem._descname = Localization.Get("potion_liliang");
                    consumeItem._desc = Localization.Get("attr_phy_attack");
                    consumeItem._detailDesc += consumeItem._desc + Localization.Get("attr_potion_increase") + consumeItem._value + Localization.Get("attr_potion_increase_end");
                    break;
                }
            case ConsumeItem.ConsumeItemType.Attack_magic:
                {
                    consumeItem._iconName = "ConsumeItem_attr_magic";
                    consumeItem._descname = Localization.Get("potion_zhihui");
                    consumeItem._desc = Localization.Get("attr_magic_attack");
                    consumeItem._detailDesc += consumeItem._desc + Localization.Get("attr_potion_increase") + consumeItem._value + Localization.Get("attr_potion_increase_end");
                    break;
                }
            case ConsumeItem.ConsumeItemType.Def:
                {
                    consumeItem._iconName = "ConsumeItem_def_physic";
                    consumeItem._descname = Localization.Get("potion_jianren");
                    consumeItem._desc = Localization.Get("attr_phy_def");
                    consumeItem._detailDesc += consumeItem._desc + Localization.Get("attr_potion_increase") + consumeItem._value + Localization.Get("attr_potion_increase_end");
                    break;
                }
            case ConsumeItem.ConsumeItemType.Def_magic:
                {
                    consumeItem._iconName = "ConsumeItem_def_magic";
                    consumeItem._descname = Localization.Get("potion_dikang");
                    consumeItem._desc = Localization.Get("attr_magic_def");
                    consumeItem._detailDesc += consumeItem._desc + Localization.Get("attr_potion_increase") + consumeItem._value + Localization.Get("attr_potion_increase_end");
                    break;
                }
            case ConsumeItem.ConsumeItemType.HP:
                {
                    consumeItem._iconName = "ConsumeItem_hp";
                    consumeItem._descname = Localization.Get("potion_shengming");
                    consumeItem._desc = Localization.Get("attr_max_life");
                    consumeItem._detailDesc += consumeItem._desc + Localization.Get("attr_potion_increase") + consumeItem._value + Localization.Get("attr_potion_increase_end");
                    break;
                }
            case ConsumeItem.ConsumeItemType.MP:
                {
                    consumeItem._iconName = "ConsumeItem_mp";
                    consumeItem._descname = Localization.Get("potion_mofa");
                    consumeItem._desc = Localization.Get("attr_max_mana");
                    consumeItem._detailDesc += consumeItem._desc + Localization.Get("attr_potion_increase") + consumeItem._value + Localization.Get("attr_potion_increase_end");
                    break;
                }
            case ConsumeItem.ConsumeItemType.AddHP:
                {
                    consumeItem._iconName = "ConsumeItem_addhp";
                    consumeItem._descname = Localization.Get("potion_nailao");
                    consumeItem._desc = Localization.Get("attr_life");//"生命"
                    consumeItem._detailDesc += consumeItem._desc + Localization.Get("attr_potion_recover") ;
                    break;
                }
            case ConsumeItem.ConsumeItemType.AddMP:
                {
                    consumeItem._iconName = "ConsumeItem_addmp";
                    consumeItem._descname = Localization.Get("potion_pijiu");
                    consumeItem._desc = Localization.Get("attr_mana");
                    consumeItem._detailDesc += consumeItem._desc + Localization.Get("attr_potion_recover") ;
                    break;
                }
            case ConsumeItem.ConsumeItemType.AddHPMP:
                {
                    consumeItem._iconName = "ConsumeItem_addhpmp";
                    consumeItem._descname = Localization.Get("potion_dangao");
                    consumeItem._desc = Localization.Get("attr_life_and_mana");
                    consumeItem._detailDesc += consumeItem._desc + Localization.Get("attr_potion_recover") ;
                    break;
                }
            default:
                break;
        }
       
        // The price is fixed at 1 for every consumable whatever its type, which makes
        // GetTotalPrice equal the count.
        consumeItem._price = 1 ;
    }
}
