/*
 * Opens the shared equipment detail dialog and passes the equipment, show type, equipment type and
 * hero index unchanged to EquipmentItemControl.Setup, which fills it. Instance is set in the
 * constructor so other code can call Show.
 */
using UnityEngine;

public class SingleItemShowControl : MonoBehaviour {

    public static SingleItemShowControl Instance;
    public GameObject _single_item_show_dlg;
    public EquipmentItemControl _equip_control;

    public SingleItemShowControl()
    {
        Instance = this;
    }

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {

	}

    public void Show(Equipment equip, EquipmentItemControl.EquipmentItemShowType showtype, EquipmentItemControl.EquipmentItemType type, int hero_index)
    {
        _single_item_show_dlg.SetActive(true);
        _equip_control.Setup(equip, showtype, type, hero_index);
    }
}
