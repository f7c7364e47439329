/*
 * One formation slot that shows the hero placed at position _hero_pos, or an empty look. Clicking
 * it takes the hero off the team unless that hero is the last one placed. Each change calls
 * TeamSettingControl.RefreshHeroList so the list matches the slots.
 */
using UnityEngine;

public class HeroSlotControl : MonoBehaviour {
	public int _hero_pos;
	public UITexture _hero_draw;
	public GameObject _empty_show;
	public UITexture _bg;
    public GameObject _dead;
    public GameObject _del_btn;



	CharBase _hero;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Passing null clears the slot. A dead hero gets a red background, a black picture and the
	/// dead marker. The picture returns to local zero in every case.
	/// </summary>
	public void SetHeroIn( CharBase hero )
	{
		_hero = hero;
        if (_hero == null)
        {
            _hero_draw.gameObject.SetActive(false);
            _empty_show.SetActive( true );
            _del_btn.SetActive(false);
            _bg.color = new Color( 0.8f , 0.8f , 0.8f);
            _dead.SetActive(false);
        }
        else
        {
            _hero_draw.gameObject.SetActive( true);
            _hero_draw.mainTexture = _hero._img;
            _empty_show.SetActive( false );
            _del_btn.SetActive(true);
        }
        _hero_draw.transform.localPosition = Vector3.zero;

        if ( hero != null )
        {
            if (hero.IsDead())
            {
                _bg.color = new Color(1f, 0.5f, 0.5f);
                _hero_draw.color = Color.black;
                _dead.SetActive(true);
            }
            else
            {
                _bg.color = new Color(0.8f, 0.8f, 0.8f);
                _hero_draw.color = Color.white;
                _dead.SetActive(false);
            }
        }
        TeamSettingControl.Instance.RefreshHeroList();
	}

    void OnClickHeroPos()
    {
        if ( _hero != null)
        {
            // Counts unlocked heroes with a position of 0 or more. With one or none, the tip shows
            // and the hero stays, so this click cannot empty the team.
            int heroCount = 0;
            foreach (CharBase cb in DataControl.Instance._heros)
            {
                if (cb._state._unlocked && cb._state._position >= 0)
                {
                    heroCount++;
                }
            }

            if ( heroCount <= 1 )
            {
                Utils.Instance.ShowTip(Localization.Get("tip_one_hero_atleast"), 0);
                return;
            }
            // Position -1 is the unplaced value that HeroSelectControl checks for. It is set
            // before the slot is emptied.
            _hero.SetPosition(-1);
            SetHeroIn(null);
        }
        TeamSettingControl.Instance.RefreshHeroList();
    }

    public bool ExistHero()
    {
        return _hero != null;
    }
    public CharBase GetHero()
    {
        return _hero;
    }
}
