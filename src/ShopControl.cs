/*
 * Runs the equipment shop. At Start it lays out a 5 by 5 grid of slot backgrounds and fills it
 * with 10 to 19 randomly generated items, each keyed by its (row, column) cell. Paying the refresh
 * price regenerates the whole stock, and buying removes the item from the grid and hands it to
 * BagControl. Opening and closing the page hide and restore the map move buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopControl : MonoBehaviour {
    public static ShopControl Instance;

    public GameObject _shop_page;
    public GameObject _slot_obj;
    public Transform _slot_parent;
    public UILabel _refreshGold;
    public GameObject _item_obj;

    private int _slot_width_count = 5;
    private int _slot_height_count = 5;

    /// <summary>
    /// The key is (row, column), not (x, y); AddItem maps the row to the vertical position and the
    /// column to the horizontal one.
    /// </summary>
    private Dictionary<Vector2, BagItemControl> _items = new Dictionary< Vector2, BagItemControl >();

    public ShopControl()
    {
        Instance = this;
    }
	
	// Use this for initialization
	void Start () {
        LoadSlot();
        RefreshAll();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnTouchShop()
    {
        TouchControl.Instance.ShowMapMoveBtns(false);
        _shop_page.SetActive(true);
        // The refresh price depends on the highest hero level and is read when the page opens.
        _refreshGold.text = Economicystem.GetRefreshShopGold(DataControl.Instance.GetHeroMaxLevel()).ToString();
    }

    public void OnTouchShopClose()
    {
        TouchControl.Instance.ShowMapMoveBtns(true);
        _shop_page.SetActive(false);
    }

    //加载网格插槽
    private void LoadSlot()
    {
        for (int i = 0; i < _slot_height_count; i++)
        {
            for (int j = 0; j < _slot_width_count; j++)
            {
                GameObject obj = GameObject.Instantiate(_slot_obj);
                obj.transform.parent = _slot_parent;
                // Cells are 110 units apart: column 0 sits at x -220 and column 4 at 220, row 0 at
                // y 365 and row 4 at -75.
                obj.transform.localPosition = new Vector3( -220 + j * 110, 365 - i * 110, 0f );
                obj.transform.localScale = Vector3.one;
            }
        }
    }

    //刷新所有
    private void RefreshAll()
    {
        //先消除原有的装备
        foreach (var temp in _items)
        {
            // The old item objects are destroyed before the dictionary is cleared, so none stay in
            // the scene.
            Destroy(temp.Value.gameObject);
        }
        _items.Clear();

        // Integer Random.Range excludes its upper bound, so this gives 10 to 19 items, always
        // fewer than the 25 cells.
        int cou = Random.Range(10, 20);
        for (int i = 0; i < cou; i++)
        {
            int maxLevel = DataControl.Instance.GetHeroMaxLevel();
            // The first argument is drawn from 1 to 59, since the integer range excludes 60.
            AddItem(EquipmentGenerator.GetInstance().Generator(Random.Range(1, 60), 100f, 0f));
        }
    }

    //刷新所有商店物品
    public void RefreshShopItems()
    {
        // The stock is rebuilt only when AddGold accepts the negative price.
        if(DataControl.Instance.AddGold( -Economicystem.GetRefreshShopGold( DataControl.Instance.GetHeroMaxLevel() ) ))
        {
            RefreshAll();
            SoundManager.Instance.PlaySound("interface_coin_change");
        }
        else
        {
        }
    }

    private void AddItem(Equipment equipment)
    {
        // 25 items fill the grid; any further item is dropped with an error log.
        if (_items.Count == _slot_width_count * _slot_height_count)
        {
            Debug.LogError("商店槽位已满！");
            return;
        }
        GameObject obj = GameObject.Instantiate(_item_obj);
        BagItemControl itemControl = obj.GetComponent< BagItemControl > ();
        itemControl.Setup(equipment, EquipmentItemControl.EquipmentItemShowType.Buy);

        //先判断可以放在哪个位置
        Vector2 location = new Vector2();
        int dabian_index = -1;
        // Scans row by row, left to right, and takes the first free cell. With (0,0) and (0,1)
        // taken, the item goes to (0,2) with dabian_index 2, which only serves to leave the outer
        // loop.
        for (int i = 0; i < _slot_height_count; i++)
        {
            for (int j = 0; j < _slot_width_count; j++)
            {
                if ( !_items.ContainsKey( new Vector2( i, j )))
                {
                    location = new Vector2( i, j );
                    dabian_index = i * _slot_width_count + j;
                    break;
                }
            }
            if (dabian_index != -1) break;
        }

        obj.transform.parent = _slot_parent;
        // location.y is the column and location.x the row, matching LoadSlot's layout.
        obj.transform.localPosition = new Vector3(-220 + location.y * 110, 365 - location.x * 110, 0f);
        obj.transform.localScale = Vector3.one;

        if (_items.ContainsKey(location))
        {
            Utils.Instance.ShowTip("装备位置有重复!", 0f);
            return;
        }

        _items.Add(location, itemControl);
    }

    public void BuyEquipment( Equipment equipment )
    {
        // The bag check comes first, so no gold is charged when the bag is full.
        if( !BagControl.Instance.IsFull() && DataControl.Instance.AddGold( -equipment._price ) )
        {
            SoundManager.Instance.PlaySound("interface_coin_change");
            foreach (var pair in _items)
            {
                // Items are matched by reference. Removing from the dictionary inside foreach
                // works only because the loop breaks right after.
                if (pair.Value.GetItem() == equipment)
                {
                    GameObject.Destroy(pair.Value.gameObject);
                    _items.Remove(pair.Key);
                    break;
                }
            }

            BagControl.Instance.AddItem( equipment, -1, false );
            //将背包这个装备增加进去
        }
    }
}
