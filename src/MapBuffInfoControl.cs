/*
 * Shows a popup with a map buff's name and description along with a sound, and hides it on close.
 */
using UnityEngine;

public class MapBuffInfoControl : MonoBehaviour {
    public static MapBuffInfoControl Instance;

    public GameObject _mapbuff_info_dlg;
    public UILabel _title, _desc;

    /// <summary>
    /// Instance is set in the constructor, so it refers to the most recently constructed component.
    /// </summary>
    public MapBuffInfoControl()
    {
        Instance = this;
    }
	// Use this for initialization
	void Start () {
	
	}

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowMapBuff(MapBuffer buff)
    {
        SoundManager.Instance.PlaySound("interface_popup_small");
        _title.text = buff._name;
        _desc.text = buff._desc;
        _mapbuff_info_dlg.SetActive(true);

    }
    public void CloseMapBuff()
    {
        _mapbuff_info_dlg.SetActive(false);
    }
}
