/*
 * Opens a hero picker for a consumable item. Show keeps the item, opens the dialog and rebuilds
 * one SelectHeroSingleItem per hero in DataControl, handing each row the same item so that a click
 * applies it to that hero. Instance is the last constructed object and is how other dialogs reach
 * this one.
 */
using UnityEngine;

public class SelectHeroControl : MonoBehaviour {

    public static SelectHeroControl Instance;
    public GameObject _main_dlg;
    public GameObject _item_parent;
    public GameObject _item_prefab;
    private ConsumeItem _consumeItem;

    public SelectHeroControl()
    {
        Instance = this;
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

	}

    private void Setup()
    {
        // Old rows are removed first so reopening does not stack duplicates.
        Utils.ClearChildren( _item_parent.transform );
        for (int i = 0; i < DataControl.Instance._heros.Length; i++)
        {
            GameObject item_obj = Utils.Instance.QuickInstantiate( _item_prefab, _item_parent.transform );
            SelectHeroSingleItem item_control = item_obj.GetComponent<SelectHeroSingleItem>();
            item_control.Setup(DataControl.Instance._heros[i], _consumeItem);
        }
        // Relayout after adding the rows so the table positions them.
        Utils.RefreshUITable(_item_parent.GetComponent<UITable>());
    }

    public void Show( ConsumeItem consumeItem )
    {
        // Stored before Setup because Setup passes it to every row.
        _consumeItem = consumeItem;
        _main_dlg.SetActive(true);
        Setup();
    }

    public void OnClickClose()
    {
        _main_dlg.SetActive(false);
    }
}
