/*
 * One hero row in the item-use picker. Clicking an unlocked hero spends one unit of the shared
 * ConsumeItem and applies its effect to that hero, then saves the hero's attributes. It also shows
 * a floating text and refreshes the count in the item detail dialog.
 */
using UnityEngine;

public class SelectHeroSingleItem : MonoBehaviour {

    public UILabel _heroName;
    public UITexture _draw;
    public GameObject _lockMask;
    public GameObject _damage_value_show_prefab;
    private CharBase _hero;
    private ConsumeItem _consumeItem;

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void Setup( CharBase hero, ConsumeItem consumeItem )
    {
        _consumeItem = consumeItem;
        _hero = hero;
        _heroName.text = _hero.GetName();
        // Locked heroes get the mask, and OnClickHero ignores them.
        _lockMask.SetActive(!_hero._state._unlocked);
        _draw.mainTexture = _hero._img;
    }

    public void OnClickHero()
    {
        if (!_hero._state._unlocked)
        {
            return;
        }

        //使用该物品
        if ( _consumeItem._count > 0 )
        {
            _consumeItem._count--;
            _consumeItem.CalculationAttribute(_hero);
            // Saved after CalculationAttribute so the stored attributes include the item's effect.
            DataControl.Instance.SaveHeroAttribute(_hero._char_index);
            _hero.ResetAttribute();

            //显示回复信息
            GameObject add_obj = Utils.Instance.QuickInstantiate(_damage_value_show_prefab, this.transform);
            add_obj.transform.localPosition -= new Vector3(0f, 0f, 0f);
            BattleStatusMessage msg = new BattleStatusMessage();
            msg._statusType = BattleStatusMessage.StatusType.Heal;
            // For a _desc of "X" and a _value of 5, the popup reads "X+5".
            msg._message = _consumeItem._desc + "+" + _consumeItem._value;
            add_obj.GetComponent<DamageShowControl>().Setup(msg, 0.8f);

            // Lets the open item dialog and the bag show the lowered count.
            SingleConsumeItemControl.Instance.RefreshCount();
        }
    }
}
