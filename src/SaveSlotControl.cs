/*
 * Displays one save slot picked by _save_slot_index. Selecting it makes that index the current
 * save slot in DataControl and deselects every sibling slot under the same parent. RefreshState
 * runs at Start and pulls the content text, the selection, the delete button visibility and the
 * zhoumu badge from DataControl.
 */
using UnityEngine;

public class SaveSlotControl : MonoBehaviour {

    /// <summary>
    /// Set per instance; index 0 is titled "存档1" by SetMode.
    /// </summary>
    public int _save_slot_index = 0;
    public UILabel _title;
    public UILabel _save_slot_content;
    public UITexture _bg;
    public GameObject _delete_btn;
    private Color _bg_normal_color = Color.white;
    private bool _is_select;
    private bool _is_normal = true;
    public GameObject _glow;
    public UILabel _zhoumu;

	// Use this for initialization
	void Start () {
        RefreshState();
	}
        
    public int GetCurIndex()
    {
        return _save_slot_index;
    }

    public void RefreshState()
    {
        _save_slot_content.text = DataControl.GetSaveSlotContent( GetCurIndex() );
        // Only the slot matching DataControl's current slot is highlighted; selecting it here
        // writes the same index back.
        if (GetCurIndex() == DataControl.GetCurSaveSlot())
        {
            SetSelected(true);
        } else {
            SetSelected(false);
        }

        // An empty slot has nothing to delete, so its delete button is hidden.
        if( DataControl.IsSaveSlotEmpty(GetCurIndex()))
        {
            _delete_btn.SetActive(false);
        }
        else
        {
            _delete_btn.SetActive(true);
        }
        int zhoumu = DataControl.GetZhoumu(GetCurIndex());
        // A zhoumu of 0 hides the badge's parent object; a stored 1 shows "2", so the label is one
        // higher than the stored value.
        if (zhoumu > 0)
        {
            _zhoumu.text = (zhoumu + 1).ToString();
            _zhoumu.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            _zhoumu.transform.parent.gameObject.SetActive(false);
        }
    }

	// Update is called once per frame
	void Update () {
        
    }

    public void OnClickSelect()
    {
        // GetComponentsInChildren also returns this slot, hence the self check before deselecting.
        SaveSlotControl[] controls =  this.transform.parent.GetComponentsInChildren<SaveSlotControl>();
        foreach( SaveSlotControl c in controls )
        {
            if( c != this )
            {
                c.SetSelected( false );
            }
        }
        SetSelected( true );
    }

    /// <summary>
    /// Selecting lights the glow, enlarges the slot to 1.1 scale and records the index as current;
    /// deselecting also restores the background to _bg_normal_color.
    /// </summary>
    public void SetSelected( bool is_select )
    {
        _is_select = is_select;
        if( _is_select )
        {
            DataControl.SetCurSaveSlot(GetCurIndex());
            _glow.SetActive(true);
            transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        }
        else
        {
            _bg.color = _bg_normal_color;
            _glow.SetActive(false);
            transform.localScale = Vector3.one;
        }
    }

    public void SetMode(bool is_normal)
    {
        _bg_normal_color = Color.white;
        // Titles are one-based, so index 2 reads "存档3".
        _title.text = "存档"+(_save_slot_index+1);
    }
}
