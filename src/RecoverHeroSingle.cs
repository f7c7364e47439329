/*
 * Shows one hero in a revive list with its name, its level and a revive cost derived from that
 * level. On click it charges that cost and revives the hero if dead, then plays a heal popup and
 * asks ZhanglaoControl to rebuild the revive dialog. Setup must run before RefreshState or
 * OnClickRecover, since both read _hero.
 */
using UnityEngine;

public class RecoverHeroSingle : MonoBehaviour {

    public UITexture _hero_draw;
    public UILabel _name;
    public UILabel _level;
    public UILabel _gold;
    public GameObject _damage_value_show_prefab;
    private HeroBase _hero;

    public void Setup( CharBase hero )
    {
        // `as` yields null for a CharBase that is not a HeroBase, and RefreshState then
        // dereferences _hero.
        _hero = hero as HeroBase;
        _hero_draw.mainTexture = hero._img;
        RefreshState();
    }

    public void RefreshState()
    {
        _name.text = _hero.GetName();
        _level.text = "等级" + _hero._state._level.ToString();
        // The shown cost comes from the same level-based call that OnClickRecover charges, so
        // label and charge agree.
        _gold.text = "需要花费" + Economicystem.GetRecoverHeroGold( _hero._state._level ) + "金币";
    }

    public void OnClickRecover()
    {
        // The && short-circuits, so gold is only charged for a dead hero, and the revive runs only
        // when AddGold returns true for the negative amount.
        if (_hero.IsDead() && DataControl.Instance.AddGold(-Economicystem.GetRecoverHeroGold(_hero._state._level)))
        {
            SoundManager.Instance.PlaySound("interface_coin_change");
            //显示回复信息
            GameObject add_obj = Utils.Instance.QuickInstantiate( _damage_value_show_prefab, this.transform );
            add_obj.transform.localPosition -= new Vector3(0f, 0f, 0f);
            BattleStatusMessage msg = new BattleStatusMessage();
            msg._statusType = BattleStatusMessage.StatusType.Heal;
            msg._message = "复活";
            add_obj.GetComponent<DamageShowControl>().Setup(msg, 0.8f);
            _hero.Recover();
            Utils.Instance.ShowTip("[ff0000]" + _hero.GetName() + "[ffffff] " + Localization.Get("tip_fuhuo"), 0f);
            ZhanglaoControl.Instance.RefreshRecoverDlg();
        }
    }

	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	    
	}
}
