/*
 * Shows one hero in the team picker, greyed when already placed and tinted black on red when dead.
 * On click it moves that hero into the first empty slot of TeamSettingControl.
 */
using UnityEngine;

public class HeroSelectControl : MonoBehaviour {
	public UITexture _bg,_hero_draw;
	public UILabel _desc;
	CharBase _hero;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Setup( CharBase hero )
    {
        _hero = hero;
        _hero_draw.mainTexture = hero._img;
        RefreshState();
    }
    /// <summary>
    /// Placement is read from _state._position, where 0 or more means placed. The dead check runs
    /// last, so its colors replace the placed or unplaced ones while the label text stays.
    /// </summary>
    public void RefreshState()
    {
        if (_hero._state._position >= 0)
        {
            _hero_draw.color = Color.gray;
            _bg.color = Color.gray;
            _desc.text = Localization.Get("ui_on_battled");
        }
        else
        {
            _hero_draw.color = Color.white;
            _bg.color = new Color(200/256f, 200/256f, 200/256f);
            _desc.text = Localization.Get("ui_click_on_battle");
        }


        if (_hero.IsDead())
        {
            _hero_draw.color = Color.black;
            _bg.color = new Color(1f, 0.5f, 0.5f);
        }
    }

    public void OnClickSelect()
    {
        // Only unplaced heroes move. The position is set before RefreshState so the refresh sees
        // it, and if no slot is empty nothing changes.
        if (_hero._state._position < 0)
        {
            foreach (HeroSlotControl slot in TeamSettingControl.Instance._slots)
            {
                if ( slot.ExistHero() == false)
                {
                    _hero.SetPosition(slot._hero_pos);
                    RefreshState();
                    slot.SetHeroIn(_hero);
                    break;
                }
            }
        }
    }
}
