/*
 * Draws one hero's status card: the icon tint, health and mana bars sized by ratio, an experience
 * bar and a marker for unspent skill points. Each Setup call redoes all of this, with the
 * experience bar tweened from its current width through OnExpWidthUpdate.
 */
using UnityEngine;

public class HeroStateControl : MonoBehaviour {
    public UITexture _hero_icon;
    public UITexture _hp_progress, _mp_progress,_exp_progress;
    public Transform _upgrade_skill_tip;
    HeroBase _hero;
	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void Setup( HeroBase hero ) 
    {
        gameObject.SetActive(true);
        _hero = hero;
        _hero_icon.mainTexture = _hero._head_icon;
        if (_hero.IsDead())
        {
            _hero_icon.color = Color.red;
        }
        else
        {
            _hero_icon.color = Color.white;
        }
        // Scale and uvRect width use the same ratio, capped at 1 by Mathf.Min. For example, 30 of
        // 60 health gives half width.
        float hp_wid = Mathf.Min(1, _hero._state._hp / _hero.HPMax());
        _hp_progress.transform.localScale = new Vector3(hp_wid,1,1);
        _hp_progress.uvRect = new Rect( 0, _hp_progress.uvRect.y , hp_wid , _hp_progress.uvRect.height );

        float mp_wid = Mathf.Min(1, _hero._state._mp / _hero.MPMax());
        _mp_progress.transform.localScale = new Vector3(mp_wid, 1, 1);
        _mp_progress.uvRect = new Rect(0, _mp_progress.uvRect.y, mp_wid, _mp_progress.uvRect.height);

        // Integer division drops the fraction. Example: 45 of 200 exp gives 4500 / 200 = 22 percent.
        int value = 100 * _hero._state._exp / _hero._state.LevelUpExp();

        // A new percent more than one point below the current width means the bar dropped. In that
        // case it fills to 100 in 0.25 s, then runs from 0 to the new value after a 0.25 s delay.
        // For example, going from 80 to 10 uses both tweens, while going from 40 to 60 uses one
        // 0.5 s tween.
        if ( value < _exp_progress.uvRect.size.x * 100 - 1 )
        {
            iTween.ValueTo( gameObject , iTween.Hash( "from" , _exp_progress.uvRect.size.x * 100 , "to" , 100 , "time" ,0.25f,
                "easetype" , iTween.EaseType.easeInOutSine , "onupdate" , "OnExpWidthUpdate"));
            iTween.ValueTo(gameObject, iTween.Hash("from", 0 , "to", value ,"delay" , 0.25f , "time", 0.25f,
                "easetype", iTween.EaseType.easeInOutSine, "onupdate", "OnExpWidthUpdate"));
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", _exp_progress.uvRect.size.x * 100, "to", value, "time", 0.5f,
            "easetype", iTween.EaseType.easeInOutSine, "onupdate", "OnExpWidthUpdate"));
        }
        RefreshUpgradeSkillState();
	}

	public void OnClickHeroIcon(){
        TeamInfoControl.Instance.ShowHeroIndex(_hero._char_index);
	}

    /// <summary>
    /// Receives a percent from iTween and maps it to the range 0 to 1 for scale and uvRect width.
    /// </summary>
    void OnExpWidthUpdate( float value )
    {
        _exp_progress.transform.localScale = new Vector3(value / 100f, 1, 1);
        _exp_progress.uvRect = new Rect( 0 , 0 , value / 100f , 1 );
    }

    public void RefreshUpgradeSkillState()
    {
        // Shown only with skill points left and a level of 60 or below. It is hidden by shrinking
        // it to scale 0.001, not by deactivating it.
        if ( _hero._state._skill_point > 0 && _hero._state._level <= 60)
        {
            _upgrade_skill_tip.localScale = Vector3.one;
        }
        else
        {
            _upgrade_skill_tip.localScale = new Vector3(0.001f, 0.001f, 1f);
        }
    }
}
