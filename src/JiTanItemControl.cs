/*
 * One priced offer in the JiTan list. Setup shows a HuFu, an equipment piece or a consumable with
 * its price. OnChoose buys the item and drops it on the map at the player, and OnClickItem opens
 * its detail view.
 */
using UnityEngine;

public class JiTanItemControl : MonoBehaviour {
    
    public UITexture _item_tex;
    public UISprite _item_bg;
    public UILabel _item_name;
    public UILabel _item_lv;
    public UILabel _price;
    public UILabel _type;

    ItemBase _item;
    int _price_value;
    

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Setup( ItemBase item , int price )
    {
        _item = item;
        _price_value = price;
        _price.text = price.ToString();

        // The level badge is hidden first and shown again only for equipment (its level) and for
        // consumables (their count).
        _item_lv.transform.parent.gameObject.SetActive(false);
        if (_item is HuFu)
        {
            _item_tex.mainTexture = Resources.Load<Texture2D>("HuFu/" + _item._iconName);
            _item_bg.color = Color.yellow;
            _item_name.color = Color.yellow;
            _type.text = Localization.Get("ui_hufu_title");
            _type.color = Color.yellow;
        }
        else if (_item is Equipment)
        {           
            _item_tex.mainTexture = Resources.Load<Texture2D>("Equipments/" + _item._iconName);
            Equipment equip = _item as Equipment;
            _item_name.color = _item_bg.color = Equipment.GetColorByStar((int)equip._star);

            _item_lv.text = "lv" + equip._level;
            _item_lv.transform.parent.gameObject.SetActive(true);
            _type.text = Localization.Get("ui_equip");
            _type.color = Color.green;
        }
        else if ( _item is ConsumeItem)
        {
            _item_tex.mainTexture = Resources.Load<Texture2D>("Items/" + _item._iconName);
            ConsumeItem consume = _item as ConsumeItem;
            _item_name.color = _item_bg.color = Color.white;

            _item_lv.text = "" + consume._count;
            _item_lv.transform.parent.gameObject.SetActive(true);
            _type.text = Localization.Get("ui_jitan_item");
            _type.color = Color.white;
        }
        // The name is set after the branches for every item. Any other item type keeps whatever
        // texture and colors were there before.
        _item_name.text = _item._descname;
        if (Localization.language == "English")
        {
            _type.gameObject.SetActive(false);
        }
    }


    public void OnChoose()
    {

        // Gold is spent first. Only when AddGold returns true is the item dropped at the player,
        // the JiTan use counted and pet experience added.
        if (DataControl.Instance.AddGold(-_price_value))
        {
            MapControl.Instance.DropItemToMap(_item, true, MapControl.Instance._player);
            OpenJiTanControl.Instance.UseJiTan();

            // Pet experience comes from the current map index and is truncated to int, so 12.7
            // becomes 12.
            float value = Economicystem.GetChestPetExp(MapControl.Instance.GetCurMapIndex());
            BattleAwardControl.Instance.AddPetExp((int)value);
        }
    }


    public void OnClickItem()
    {
        // Each type opens its own detail popup in None show mode, and equipment is shown as a bag
        // item with index -1.
        if (_item != null)
        {
            if (_item is Equipment)
            {
                SingleItemShowControl.Instance.Show(_item as Equipment, EquipmentItemControl.EquipmentItemShowType.None, EquipmentItemControl.EquipmentItemType.Bag, -1);
            }
            else if (_item is ConsumeItem)
            {
                SingleConsumeItemControl.Instance.Show(_item as ConsumeItem, EquipmentItemControl.EquipmentItemShowType.None);
            }
            else if (_item is HuFu)
            {
                SingleHuFuControl.Instance.Show(_item as HuFu, EquipmentItemControl.EquipmentItemShowType.None);
            }

        }
    }
}
