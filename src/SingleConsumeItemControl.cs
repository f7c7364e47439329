/*
 * Detail dialog for a consumable item: Show opens it, fills the name, icon, prices, count and
 * description, and picks the buttons by show type. Selling pays a quarter of the total price and
 * removes the item from BagControl. An HP, MP or HP+MP item heals every hero at once. Any other
 * type is handed to SelectHeroControl, whose hero rows spend it and call RefreshCount to update
 * these labels and the bag.
 */
using UnityEngine;

public class SingleConsumeItemControl : MonoBehaviour {

    public static SingleConsumeItemControl Instance;
    public GameObject _single_item_show_dlg;
    private ConsumeItem _consumeItem;
    public UITexture _draw;
    public UILabel _name;
    public GameObject _btn_sell;
    public GameObject _btn_buy;
    public GameObject _btn_use;
    public GameObject _btn_close;
    public UILabel _sell_price;
    public UILabel _buy_price;
    public UILabel _count;
    public UILabel _detailDesc;

    /// <summary>
    /// Instance is set in the constructor, so other dialogs reach the last constructed instance.
    /// </summary>
    public SingleConsumeItemControl()
    {
        Instance = this;
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Show( ConsumeItem consumeItem, EquipmentItemControl.EquipmentItemShowType type ) 
    {
        _single_item_show_dlg.SetActive(true);
        Setup(consumeItem, type);
    }

    private void Setup( ConsumeItem consumeItem, EquipmentItemControl.EquipmentItemShowType showtype)
    {
        _consumeItem = consumeItem;
        _name.text = _consumeItem._descname;
        _draw.mainTexture = UnityEngine.Resources.Load<UnityEngine.Texture2D>("Items/" + _consumeItem._iconName);
        _buy_price.text = _consumeItem.GetTotalPrice().ToString("f0");
        // The sell price is a quarter of GetTotalPrice, so 120 shows 30; "f0" prints no decimals.
        _sell_price.text = (_consumeItem.GetTotalPrice() * 0.25).ToString("f0");
        _count.text = Localization.Get("ui_consume_item_count") + _consumeItem._count;
        _detailDesc.text = _consumeItem._detailDesc;

        _btn_sell.SetActive(false);
        _btn_buy.SetActive(false);
        _btn_close.SetActive(false);
        _btn_use.SetActive(false);
        // Show types other than None, Sell and Buy leave all four buttons hidden.
        switch (showtype)
        {
            case EquipmentItemControl.EquipmentItemShowType.None:
                _btn_close.SetActive(true);
                break;
            // In Sell mode (the bag) the Use and Sell buttons are shown.
            case EquipmentItemControl.EquipmentItemShowType.Sell:
                _btn_use.SetActive(true);
                _btn_sell.SetActive(true);
                break;
            case EquipmentItemControl.EquipmentItemShowType.Buy:
                _btn_buy.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Called by SelectHeroSingleItem after each use; it reads _consumeItem, so Setup must have run
    /// first.
    /// </summary>
    public void RefreshCount()
    {
        _buy_price.text = _consumeItem.GetTotalPrice().ToString("f0");
        _sell_price.text = (_consumeItem.GetTotalPrice() * 0.25).ToString("f0");
        _count.text = Localization.Get("ui_consume_item_count") + _consumeItem._count;

        BagControl.Instance.RefreshCosumeItemCount( _consumeItem );
    }

    public void OnClickSell()
    {
        // The int cast drops fractions, so a total price of 10 pays 2 gold.
        DataControl.Instance.AddGold((int)(_consumeItem.GetTotalPrice() * 0.25));
        BagControl.Instance.RemoveItem( _consumeItem );
        _single_item_show_dlg.SetActive(false);
    }

    public void OnClickUse()
    {
        // Guards every branch, the picker included, against a spent item.
        if( _consumeItem._count <= 0 )
        {
            return;
        }
        if (_consumeItem._type == ConsumeItem.ConsumeItemType.AddHP)
        {
            foreach (var hero in DataControl.Instance._heros)
            {
                // Each hero gains half its max HP; for max HP 200 and hp 50 this calls SetHp(150).
                // One use costs one count however many heroes there are.
                hero.SetHp(hero._state._hp + hero._charAttribute.Hp_max() * 0.5f);
            }
            _consumeItem._count--;
            MapControl.Instance.RefreshMapHeroState();
            BagControl.Instance.RefreshCosumeItemCount(_consumeItem);
            OnClickClose();
            Utils.Instance.ShowTip(Localization.Get("tip_recover_hp"), 0f);
        }
        else if (_consumeItem._type == ConsumeItem.ConsumeItemType.AddMP)
        {
            foreach (var hero in DataControl.Instance._heros)
            {
                hero.SetMp(hero._state._mp + hero._charAttribute.Mp_max() * 0.5f);
            }
            _consumeItem._count--;
            MapControl.Instance.RefreshMapHeroState();
            BagControl.Instance.RefreshCosumeItemCount(_consumeItem);
            OnClickClose();
            Utils.Instance.ShowTip(Localization.Get("tip_recover_mp"), 0f);
        }
        else if (_consumeItem._type == ConsumeItem.ConsumeItemType.AddHPMP)
        {
            foreach (var hero in DataControl.Instance._heros)
            {
                hero.SetHp(hero._state._hp + hero._charAttribute.Hp_max() * 0.5f);
                hero.SetMp(hero._state._mp + hero._charAttribute.Mp_max() * 0.5f);
            }
            _consumeItem._count--;
            MapControl.Instance.RefreshMapHeroState();
            BagControl.Instance.RefreshCosumeItemCount(_consumeItem);
            OnClickClose();
            Utils.Instance.ShowTip(Localization.Get("tip_recover_all"), 0f);
        }
        else
        {
            // This branch does not lower the count; the hero rows do, once per click.
            if (_consumeItem._count> 0)
            {
                //弹出选人界面
                SelectHeroControl.Instance.Show( _consumeItem );
                // Closed after the picker opens, so the picker takes this dialog's place.
                OnClickClose();
            }
        }
    }

    public void OnClickClose()
    {
        _single_item_show_dlg.SetActive(false);
    }
}
