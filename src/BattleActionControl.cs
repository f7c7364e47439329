/*
 * Drives one button in the battle action list. Setup takes a skill, or null for the basic attack,
 * along with precomputed cast blockers. It renders the icon, the name and a cost label whose form
 * depends on the cost type, and colours mark blocked actions. OnSelected either shows the first
 * blocker as a tip or hands this button to BattleControl.
 */
using UnityEngine;

public class BattleActionControl : MonoBehaviour {
    /// <summary>
    /// None means the action can be cast; each other value selects the tip that OnSelected shows.
    /// </summary>
    public enum CantCastReason
    {
        None,
        Mp,
        Ep,
        Bullet,
        NoDead,
        IsWolf,
        IsNotWolf,
    }
    /// <summary>
    /// Chooses how the cost label is drawn: an MP number, the ui_battle_ragefull text, or a bullet
    /// count. Ep also gives both labels a dark red outline.
    /// </summary>
    public enum CostType
    {
        Mp,
        Ep,
        Bullet,
    }

    public UITexture _icon = null;
    public UITexture _icon_bg = null;
    public UILabel _name = null;
    public UILabel _mp_cost = null;

    private SkillBase _skill = null;
    CantCastReason _cantCastReason;
    CostType _costType;

    /// <summary>
    /// Both flags are set by Setup, and either one blocks selection before the cost reason is
    /// checked.
    /// </summary>
    bool _forbid_magic = false;
    bool _lowhp = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Setup(CharBase hero, SkillBase skill, CantCastReason cantCastReason, CostType costType, bool forbid_magic, bool lowhp)
    {
        gameObject.SetActive(true);
        _forbid_magic = forbid_magic;
        _cantCastReason = cantCastReason;
        _costType = costType;
        _lowhp = lowhp;

        _skill = skill;

        if(_costType == CostType.Ep)
        {
        	_name.effectColor = new Color(0.5f, 0.0f, 0.0f);
        	_mp_cost.effectColor = new Color(0.5f, 0.0f, 0.0f);
        }
        else
        {
        	_name.effectColor = new Color(0.0f, 0.0f, 0.0f);
        	_mp_cost.effectColor = new Color(0.0f, 0.0f, 0.0f);
        }

        if (_skill == null) //choosebasicattack
        {
            _icon.mainTexture = BattleControl.Instance._action_normal_attack;
            _name.text = Localization.Get("ui_battle_basic_atk");
            _mp_cost.text = string.Empty;
        }
        else
        {
            string _spriteName = "Skills/" + _skill.GetIconName();
            _icon.mainTexture = Resources.Load(_spriteName) as Texture2D;
            _name.text = _skill.GetName();
            
            if(_costType == CostType.Mp)
            {
                // Reduce_manacost is applied as a percentage; for example, base cost 40 with a
                // reduction of 25 shows MP:30.
                float mpCost = skill.GetCurrentManaCost() * ((100 - hero._charAttribute.Reduce_manacost()) / 100.0f);
                // For _dontAddCost skills the result is capped between 0 and the base cost, so a
                // negative reduction never shows more than the base cost.
                if(skill._dontAddCost)
                {
                   mpCost = Mathf.Max(0, Mathf.Min(skill.GetCurrentManaCost(), mpCost));
                }
                _mp_cost.text = "MP:" + mpCost.ToString("f0");
            }
            else if(_costType == CostType.Ep)
            {
                _mp_cost.text = Localization.Get("ui_battle_ragefull");
            }
            else if(_costType == CostType.Bullet)
            {
                _mp_cost.text = Localization.Get("ui_battle_bullet") + skill.GetCurrentBulletCost();
            }

            // A blocked action gets an icon dimmed to 25% grey and a dark red cost label (black
            // for Ep). A castable action gets a light grey label and a full-colour icon.
            if (_cantCastReason != CantCastReason.None)
            {
                if(_costType == CostType.Ep)
                {
                    _mp_cost.color = Color.black;
                }
                else
                {
                    _mp_cost.color = new Color(0.5f, 0.0f, 0.0f);
                }
                _icon.color = new Color(0.25f, 0.25f, 0.25f);
            }
            else
            {
                _mp_cost.color = new Color(0.8f, 0.8f, 0.8f);
                _icon.color = Color.white;
            }
            // The name turns dark red when magic is forbidden or HP is too low, independent of the
            // cost state.
            if(_forbid_magic || _lowhp)
            {
                _name.color = new Color(0.5f, 0.0f, 0.0f);
            }
            else
            {
                _name.color = Color.white;
            }
        } 
    }

    //OnClickSkill
    public void OnSelected()
    {
        // Checks run in a fixed order, so forbidden magic takes precedence over low HP, and both
        // take precedence over cost reasons. None of them tests whether _skill is null, so these
        // flags block a basic-attack button too.
        if (_forbid_magic)
        {
            Utils.Instance.ShowTip(Localization.Get("tip_forbid_skill"), 0.0f);
            return;
        }
        if(_lowhp)
        {
            Utils.Instance.ShowTip(Localization.Get("tip_no_hp"), 0.0f);
            return;
        }
        if (_cantCastReason != CantCastReason.None)
        {
            if (_cantCastReason == CantCastReason.Mp)
            {
                Utils.Instance.ShowTip(Localization.Get("tip_no_mp"), 0.0f);
            }
            else if (_cantCastReason == CantCastReason.Ep)
            {
                Utils.Instance.ShowTip(Localization.Get("tip_no_ep"), 0.0f);
            }
            else if (_cantCastReason == CantCastReason.Bullet)
            {
                Utils.Instance.ShowTip(Localization.Get("tip_no_bullet"), 0.0f);
            }
            else if (_cantCastReason == CantCastReason.NoDead)
            {
                Utils.Instance.ShowTip(Localization.Get("tip_no_fuhuo"), 0.0f);
            }
            else if (_cantCastReason == CantCastReason.IsWolf)
            {
                Utils.Instance.ShowTip(Localization.Get("tip_is_wolf"), 0.0f);
            }
            else if (_cantCastReason == CantCastReason.IsNotWolf)
            {
                Utils.Instance.ShowTip(Localization.Get("tip_is_not_wolf"), 0.0f);
            }
        }
        else
        {
            // Reached only when nothing blocks the action; BattleControl receives the button
            // itself, and GetSkill returns null for the basic attack.
            BattleControl.Instance.OnActionSelected(this);
        }
    }

    public SkillBase GetSkill()
    {
        return _skill;
    }
}
