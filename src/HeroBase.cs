/*
 * Hero-specific behaviour built on CharBase. It covers full revival, recovery after a victory,
 * levelling, the basic-attack icon, and a form switch that changes textures and scales maximum HP.
 * Most state-changing methods save the hero through DataControl and rebuild attributes with
 * ResetAttribute.
 */
using UnityEngine;

public class HeroBase : CharBase {
    public Texture2D _head_icon;
    public Texture2D _basic_atk_icon;

    public Texture2D _img_deluyi;
    public Texture2D _img_wolf;

    public Texture2D _head_icon_deluyi;
    public Texture2D _head_icon_wolf;

    public HeroBase()
    {
        _additionLevel = 1;
    }

	// Use this for initialization
    protected override void Start()
	{
        base.Start();
	}
	
	// Update is called once per frame
    protected override void Update()
	{
        base.Update();
	}

    /// <summary>
    /// Revives the hero and fills HP and MP, then rebuilds attributes after saving.
    /// </summary>
    public void Recover()
    {
        _dead = false;
        _state._hp = HPMax();
        _state._mp = MPMax();
        DataControl.Instance.SaveHeroState(_char_index, false);
        ResetAttribute();
    }

    public void RecoverAfterWin()
    {
        if (!_dead)
        {
            // Flat recovery plus a percentage of max HP. For example, 5 + 200 × 10 / 100 = 25.
            float hp = _charAttribute.Recover_hp() + _charAttribute.Hp_max() * _charAttribute.Recover_hp_percent() / 100;
            _charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Heal, "+" + hp.ToString("f0"));
            SetHp(_state._hp + hp);

            float mp = _charAttribute.Recover_mp() + _charAttribute.Mp_max() * _charAttribute.Recover_mp_percent() / 100;
            SetMp(_state._mp + mp);
            _charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_mana, "+" + mp.ToString("f0"));

            // Energy is restored only while the map holds this talisman type, and always by a
            // fixed 20.
            if (MapControl.Instance.HasHufu(HuFu.HuFuType.NengLiangPing))
            {
                float ep = 20;

                SetEp(_state._ep + ep);
                _charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_act, "+" + ep.ToString("f0"));
           }
            DataControl.Instance.SaveHeroState(_char_index, true);
        }

        // Battle buffs are cleared and attributes are rebuilt for every hero, including dead ones.
        _charAttribute.RemoveAllBattleBuffer();
        ResetAttribute();
    }

    public bool AddExp(int exp)
    {
        bool isUpgrade = _state.AddExp(exp);

        if (isUpgrade)
        {
            // Attributes are rebuilt before refilling so the new level's HP and MP maxima are
            // used. The hero is saved whether or not it levelled up.
            ResetAttribute();
            SetHp(_charAttribute.Hp_max());
            SetMp(_charAttribute.Mp_max());
        }
        DataControl.Instance.SaveHeroState(_char_index, true);
        return isUpgrade;
    }

    public Texture2D GetBasicAtkIcon()
    {
        // Slot 6 is checked first. Slot 7 is a fallback only for hero index 9, and the built-in
        // icon is the last resort.
        if(_state._equipments.ContainsKey(6))
        {
            return Resources.Load<Texture2D>("Equipments/" + _state._equipments[6]._iconName);
        }
        else if(_char_index == 9 && _state._equipments.ContainsKey(7))
        {
            return Resources.Load<Texture2D>("Equipments/" + _state._equipments[7]._iconName);
        }
        else
        {
            return _basic_atk_icon;
        }
    }

    public void SetWolf(bool wolf, float hpPercent, bool save = false)
    {
        // Only hero index 13 has this form switch.
        if(_char_index != 13)
        {
            return;
        }

        // Nothing happens if the hero is already in the requested form, so repeated calls neither
        // redraw nor rescale.
        if (_state._isWolf != wolf)
        {
            _state._isWolf = wolf;
            _state._wolfHpPercent = hpPercent;

            if(_state._isWolf)
            {
                _img = _img_wolf;
                _draw.GetComponent<UITexture>().mainTexture = _img_wolf;
                _head_icon = _head_icon_wolf;
            }
            else 
            {
                _img = _img_deluyi;
                _draw.GetComponent<UITexture>().mainTexture = _img_deluyi;
                _head_icon = _head_icon_deluyi;
            }

            // Max HP is scaled only when saving. With a percent of 50 in both directions, 1000
            // becomes 1500 and then returns to 1000.
            if (save)
            {
                if(wolf)
                {
                    _charAttribute._hp_max *= 1.0f + _state._wolfHpPercent / 100.0f;
                }
                else
                {
                    _charAttribute._hp_max /= 1.0f + _state._wolfHpPercent / 100.0f;
                }

                DataControl.Instance.SaveHeroState(_char_index, false);
            }
        }
    }
}
