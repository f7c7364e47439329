/*
 * Displays one bag entry. Setup stores the item and fills in the icon, star sprites, label and
 * background according to the item's runtime type; later calls keep the label or new-item marker
 * current. GetItem lets the bag match widgets to items by reference, and OnClickItem opens the
 * detail view for that type.
 */
using UnityEngine;

public class BagItemControl : MonoBehaviour {
    public UITexture _draw = null;
    public UISprite[] _stars = null;
    public UILabel _lv = null;

    private ItemBase _itemBase = null;
    public UITexture _bg = null;
    public GameObject _new = null;

    public EquipmentItemControl.EquipmentItemShowType _btn_type;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Only consumables show a count here; for other item types this does nothing.
    /// </summary>
    public void RefreshItemCount()
    {
        if (_itemBase as ConsumeItem != null)
        {
            ConsumeItem consumeItem = _itemBase as ConsumeItem;
            _lv.text = consumeItem._count.ToString();;
        }
    }
    /// <summary>
    /// Only equipment shows a level; for other item types this does nothing.
    /// </summary>
    public void RefreshItem()
    {
        if (_itemBase as Equipment != null)
        {
            Equipment item = _itemBase as Equipment;
            _lv.text = "lv" + item._level;
        }
    }
    /// <summary>
    /// The folder is chosen by item type, checking Equipment first, and the icon loads from
    /// Resources at folder plus _iconName. Stars below the equipment's star count or the
    /// consumable's _value turn gold, and the rest keep the prefab's sprite. An item of none of the
    /// three types loads from the bare icon name.
    /// </summary>
    public void Setup(ItemBase itemBase, EquipmentItemControl.EquipmentItemShowType btn_type)
    {
        _itemBase = itemBase;
        _btn_type = btn_type;

        string filePath = string.Empty;
        if (_itemBase as Equipment != null)
        {
            filePath = "Equipments/";
            Equipment equip = _itemBase as Equipment;
            for (int i = 0; i < _stars.Length; i++)
            {
                if (i < (int)equip._star)
                {
                    _stars[i].spriteName = "skill_star_gold";
                }
            }
            _lv.text = "lv" + equip._level;
            if (_bg != null)
            {
                _bg.color = Equipment.GetColorByStar((int)equip._star);
            }
        }
        else if (_itemBase as ConsumeItem != null)
        {
            filePath = "Items/";
            ConsumeItem consumeItem = _itemBase as ConsumeItem;
            for (int i = 0; i < _stars.Length; i++)
            {
                if (i < consumeItem._value)
                {
                    _stars[i].spriteName = "skill_star_gold";
                }
            }
            _lv.text = consumeItem._count.ToString();
        }
        else if (_itemBase as HuFu != null)
        {
            filePath = "HuFu/";
            HuFu hufu = _itemBase as HuFu;
            _lv.text = "护符";
            _lv.color = Color.yellow;
            if (_bg != null)
            {
                _bg.color = new Color(1.0f, 1.0f, 0);
            }
        }
        _draw.mainTexture = Resources.Load(filePath + _itemBase._iconName) as Texture2D;
        if (_new != null)
        {
            _new.SetActive(itemBase._isnew);
        }
    }

    /// <summary>
    /// Works as a two-step marker. The first call on a new item only clears _isnew and leaves the
    /// marker showing; the next call hides it. The marker therefore stays visible through the first
    /// bag opening after the item arrived.
    /// </summary>
    public void OnShowInBag()
    {
        if (_itemBase != null)
        {
            if (_itemBase._isnew == true)
            {
                _itemBase._isnew = false;
            }
            else
            {
                _new.SetActive(false);
            }
        }
    }

    public Texture2D GetItemTexture()
    {
        return _draw.mainTexture as Texture2D;
    }

    public ItemBase GetItem()
    {
        return _itemBase;
    }

    /// <summary>
    /// Each item type opens its own detail view; Equipment opens with the Bag origin and index -1.
    /// </summary>
    private void OnClickItem()
    {
        if (_itemBase as Equipment != null)
        {
            SingleItemShowControl.Instance.Show(_itemBase as Equipment, _btn_type, EquipmentItemControl.EquipmentItemType.Bag, -1);
        }
        else if (_itemBase as ConsumeItem != null)
        {
            SingleConsumeItemControl.Instance.Show(_itemBase as ConsumeItem, _btn_type);
        }
        else if (_itemBase as HuFu != null)
        {
            SingleHuFuControl.Instance.Show(_itemBase as HuFu, EquipmentItemControl.EquipmentItemShowType.Select);
        }
    }

    public void SetNew(bool isnew)
    {
        _new.SetActive(isnew);
    }
}
