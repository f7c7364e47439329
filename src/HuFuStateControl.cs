/*
 * One HuFu slot in the map's slot list, showing its icon or a lock. Setup is a coroutine and must
 * be started with StartCoroutine. It resets every hero's attributes and notifies the map at once,
 * but swaps the icon only after the delay.
 */
using UnityEngine;
using System.Collections;

public class HuFuStateControl : MonoBehaviour {
    public UITexture _hufu_texture;
    public UITexture _bg;

    HuFu _hufu;

    public bool _locked;

    public int _index;
    public Texture2D _lock_tex;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


    public void RefreshLockedState()
    {
        // Locked slots show the lock texture at half alpha. Unlocking restores full alpha and
        // clears the icon only when the slot holds no HuFu.
        if (_locked)
        {
            _hufu_texture.mainTexture = _lock_tex;
            _bg.color = new Color(_bg.color.r , _bg.color.g , _bg.color.b , 0.5f);
        }
        else
        {
            if ( _hufu == null)
            {
                _hufu_texture.mainTexture = null;
            }
            _bg.color = new Color(_bg.color.r, _bg.color.g, _bg.color.b, 1f);
        }
    }

    public IEnumerator Setup( HuFu hufu , float delay )
    {
        _hufu = hufu;
        foreach (CharBase cb in DataControl.Instance._heros)
        {
            cb.ResetAttribute();
        }
        MapControl.Instance.OnHufuSetup();

        if ( delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        if (_hufu == null )
        {
            _hufu_texture.mainTexture = null;
        }
        else
        {
            _hufu_texture.mainTexture = Resources.Load<Texture2D>("HuFu/" + _hufu._iconName);
        }
    }

    public HuFu GetHuFu()
    {
        return _hufu;
    }


    public void SetSelected( bool selected)
    {
        if ( selected)
        {
            transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        }
        else
        {
            transform.localScale = Vector3.one;
        }
    }


    /// <summary>
    /// Opens the HuFu detail in Select mode with this slot's lock flag and index, then brings the
    /// list to the front.
    /// </summary>
    public void OnClicked()
    {
        SingleHuFuControl.Instance.Show(_hufu, EquipmentItemControl.EquipmentItemShowType.Select, _locked, _index);
        MapControl.Instance.ShowHuFuListToFront(true, _index);
    }
}
