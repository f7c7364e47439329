/*
 * Runs the hire dialog. Show fills it from the hero at an index in DataControl's hero list, and
 * ConfirmHire spends that hero's hire price and unlocks the hero.
 */
using UnityEngine;

public class HireControl : MonoBehaviour {
    public static HireControl Instance;
    public GameObject _hire_dlg;
    public UITexture _icon;
    public UILabel _name, _desc, _price;

    int _hero_index;
	// Use this for initialization
	void Start () {
      
	}
	
	// Update is called once per frame
	void Update () {
	   
	}

    /// <summary>
    /// Instance points at the most recently constructed component.
    /// </summary>
    public HireControl()
    {
        Instance = this;
    }

    public void Show( int hero_index )
    {
        _hero_index = hero_index;
        _hire_dlg.SetActive(true);
        CharBase cb = DataControl.Instance._heros[_hero_index];
        _icon.mainTexture = cb._img;
        _name.text = cb.GetName();
        _desc.text = cb._desc;
        _price.text = cb._hire_price.ToString();
    }


    public void CloseHireDlg()
    {
        _hire_dlg.SetActive(false);
    }

    public void ConfirmHire()
    {
        // Everything below runs only when AddGold returns true for the negative price. Otherwise
        // the dialog stays open and nothing is unlocked.
        if (DataControl.Instance.AddGold(-DataControl.Instance._heros[_hero_index]._hire_price))
        {
            SoundManager.Instance.PlaySound("interface_coin_change");
            DataControl.Instance.UnlockHero( _hero_index );
            _hire_dlg.SetActive(false);
            MapControl.Instance.RefreshNPCState();
        }
    }
}
