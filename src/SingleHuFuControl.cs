/*
 * Detail dialog for a HuFu slot, covering a locked slot, an empty slot or an equipped HuFu, with
 * previous and next arrows when a slot index is given. Use and Drop pass the HuFu to MapControl.
 * Unlock pays the slot price, unlocks the slot through DataControl and redraws the dialog as an
 * empty slot. The map move buttons are hidden while the dialog is open and restored on close.
 */
using UnityEngine;

public class SingleHuFuControl : MonoBehaviour {

    public static SingleHuFuControl Instance;

    public GameObject _single_hufu_show_dlg;
    private HuFu _hufu;

    public UITexture _draw;
    public UILabel _name;
    public UILabel _detailDesc;

    public GameObject _close_btn;
    public GameObject _use_btn;
    public GameObject _drop_btn;
    public GameObject _unlock_btn;

    public Texture2D _locked_hufu;
    public UILabel _unlock_price;

    /// <summary>
    /// -1 means the dialog was opened for a HuFu without a slot; 0 to 5 are slot positions.
    /// </summary>
    private int _hufu_index = -1;
    public GameObject _pre_btn;
    public GameObject _next_btn;
    public GameObject _hufu_frame;

    public SingleHuFuControl()
    {
        Instance = this;
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void Show(HuFu hufu, EquipmentItemControl.EquipmentItemShowType showtype)
    {
        Show(hufu, showtype, false, -1);
    }

    public void Show(HuFu hufu, EquipmentItemControl.EquipmentItemShowType showtype, bool locked, int hufu_index)
    {
        // Set before Setup, which reads it for the unlock price of a locked slot.
        _hufu_index = hufu_index;
        // Arrows only appear for slots; slot 0 hides previous and slot 5 hides next.
        if (_hufu_index < 0)
        {
            _hufu_frame.SetActive(false);
            _pre_btn.SetActive(false);
            _next_btn.SetActive(false);
        }
        else
        {
            _hufu_frame.SetActive(true);
            _pre_btn.SetActive(true);
            _next_btn.SetActive(true);
            if(_hufu_index == 5)
            {
                _next_btn.SetActive(false);
            }
            else if(_hufu_index == 0)
            {
                _pre_btn.SetActive(false);
            }
        }

        TouchControl.Instance.ShowMapMoveBtns( false );
        _single_hufu_show_dlg.SetActive(true);
        Setup(hufu, locked);
        // A locked slot shows only the unlock button, with no close. An empty slot or the None
        // type shows only close. Otherwise close, use and drop are shown.
        if (locked || hufu == null || showtype == EquipmentItemControl.EquipmentItemShowType.None)
        {
            _close_btn.SetActive(!locked);
            _use_btn.SetActive(false);
            _drop_btn.SetActive(false);
            _unlock_btn.SetActive(locked);
        }
        else
        {
            _close_btn.SetActive(true);
            _use_btn.SetActive(true);
            _drop_btn.SetActive(true);
            _unlock_btn.SetActive(false);
        }
    }

    private void Setup(HuFu hufu, bool locked)
    {
        _hufu = hufu;
        if (locked)
        {
            _name.text = Localization.Get("ui_hufu_not_locked");
            _draw.mainTexture = _locked_hufu;
            _detailDesc.text = string.Empty;
            // The price depends on _hufu_index, so a locked slot must come with its slot index.
            _unlock_price.text = Utils.GetNumberStr(DataControl.Instance.GetUnlockHuFuPrice(_hufu_index), false);
        }
        else if( _hufu == null )
        {
            _name.text = Localization.Get("ui_hufu_not_equip");
            _draw.mainTexture = null;
            _detailDesc.text = string.Empty;
        }
        else
        {
            _name.text = _hufu._descname;
            _draw.mainTexture = UnityEngine.Resources.Load<UnityEngine.Texture2D>("HuFu/" + _hufu._iconName);
            _detailDesc.text = _hufu._detailDesc;
        }
    }

    public void OnClickUse()
    {
        if (_hufu != null)
        {
            MapControl.Instance.UseHuFu(_hufu);
            OnClickClose();
        }
    }

    public void OnClickDrop()
    {
        if (_hufu != null)
        {
            MapControl.Instance.DropHuFu(_hufu);
            OnClickClose();
        }
    }

    public void OnClickClose()
    {
        TouchControl.Instance.ShowMapMoveBtns(true);
        _single_hufu_show_dlg.SetActive(false);
        // Every close passes false and -1 to ShowHuFuListToFront.
        MapControl.Instance.ShowHuFuListToFront( false, -1 );
    }

    public void OnClickUnlock()
    {
        if (DataControl.Instance.AddGold(-DataControl.Instance.GetUnlockHuFuPrice(_hufu_index)))
        {
            DataControl.Instance.UnlockHuFuSlot( _hufu_index );
            Utils.Instance.ShowTip(Localization.Get("tip_hufu_slot_unlock"), 0f);
            // Redrawn with a null HuFu, which takes the empty-slot branch and shows only close;
            // the index is kept, so the arrows stay.
            Show(null, EquipmentItemControl.EquipmentItemShowType.Select, false, _hufu_index);
            MapControl.Instance.RefreshHuFuState();
        }
    }
}
