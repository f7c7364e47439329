/*
 * Shows one item dropped on the map and handles picking it up. Setup chooses the Resources folder,
 * the background color and the count label from the item's runtime type. With destroy true, the
 * item flies away after a random delay and is destroyed. With destroy false, it waits for a click,
 * and the matching OnClick handler hands it to the bag, the HuFu slots, the guards or the pets,
 * then plays the same fly-away effect. The flag lets each item be picked up once.
 */
using UnityEngine;
using System.Collections;

public class ItemDropControl : MonoBehaviour {

    public UITexture _draw;
    ItemBase _itemBase;

    public UITexture _bg;

    /// <summary>
    /// True only while the item can still be clicked. Setup sets it from !destroy, and a successful
    /// pickup clears it.
    /// </summary>
    bool _drop_or_equiped;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
    public void Setup( ItemBase itemBase , bool destroy = true )
    {
        _itemBase = itemBase;
        _drop_or_equiped = !destroy;
        string path = string.Empty;

        // The type checks run in this order. Any type not listed falls to the last branch and
        // loads from Items/ with a white background.
        if ( _itemBase is Equipment)
        {
            path = "Equipments/";
            Equipment equip = _itemBase as Equipment;
            if (_bg != null)
            {
                _bg.color =  Equipment.GetColorByStar((int)equip._star);
            }
        }
        else if ( _itemBase is HuFu) // with bg color
        {
            path = "HuFu/";

            if (_bg != null)
            {
                _bg.color = Color.yellow;
            }
        }
        else if ( _itemBase is Pet) // with just icon
        {
            path = "Pet/";
        }
        else if (_itemBase is GuardianSpirit )
        {
            path = "GuardianSpirit/";
        }
        else if (_itemBase is Bread ) // with label
        {
            path = "Items/";
            GetComponentInChildren<UILabel>().text = "x" + (_itemBase as Bread)._count;
        }
        else if(_itemBase is Mohun )// with label
        {
            path = "Items/";
            GetComponentInChildren<UILabel>().text = "x" + (_itemBase as Mohun)._count;
        }
        else if (_itemBase is ExpBook )// with label
        {
            path = "Items/";
            GetComponentInChildren<UILabel>().text = "x" + (_itemBase as ExpBook)._count;
        }
        else
        {
            path = "Items/";

            ConsumeItem cti = _itemBase as ConsumeItem;
            if (_bg != null)
            {
                _bg.color = Color.white;
            }
            
        }
        _draw.mainTexture = Resources.Load<Texture2D>(path + _itemBase._iconName);

        // Random.Range with floats includes both ends, so the effect starts 1 to 2 seconds after
        // Setup.
        if (destroy)
        {
            StartCoroutine(ShowEffect(Random.Range(1f, 2f)));
        }
    }

    /// <summary>
    /// Moves the object over 1 s to a point offset from the player's local position by item type. A
    /// 0.5 s fade starts halfway through the move, and the object is destroyed 1.5 s after the move
    /// began.
    /// </summary>
    IEnumerator ShowEffect( float delay )
    {
        if ( delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        if ( _itemBase is HuFu)
        {
            iTween.MoveTo(gameObject, iTween.Hash("position", MapControl.Instance._player.localPosition + new Vector3(0 , 480,0) , "islocal" ,true,"time", 1f, "easetype", iTween.EaseType.easeInOutSine));
        }
        else if ( _itemBase is Pet || _itemBase is Bread)
        {
            iTween.MoveTo(gameObject, iTween.Hash("position", MapControl.Instance._player.localPosition + new Vector3(270, 330, 0), "islocal" ,true, "time", 1f, "easetype", iTween.EaseType.easeInOutSine));
        }
        else if ( _itemBase is GuardianSpirit || _itemBase is Mohun)
        {
            iTween.MoveTo(gameObject, iTween.Hash("position", MapControl.Instance._player.localPosition + new Vector3(270, 225, 0), "islocal" ,true, "time", 1f, "easetype", iTween.EaseType.easeInOutSine));
        }
        else if(_itemBase is ExpBook)
        {
            iTween.MoveTo(gameObject, iTween.Hash("position", MapControl.Instance._player.localPosition + new Vector3(-270, 380, 0), "islocal" ,true, "time", 1f, "easetype", iTween.EaseType.easeInOutSine));
        }
        else
        {
            iTween.MoveTo(gameObject, iTween.Hash("position", MapControl.Instance._player.localPosition + new Vector3(130, -480, 0), "islocal", true,"time", 1f, "easetype", iTween.EaseType.easeInOutSine));
        }
        yield return new WaitForSeconds(0.5f);
        
        TweenAlpha.Begin( _draw.gameObject , 0.5f , 0);
        if (_bg != null)
        {
            TweenAlpha.Begin(_bg.gameObject, 0.5f, 0);
        }
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }

    /// <summary>
    /// The flag is checked first and cleared before the effect starts, so further clicks during the
    /// flight do nothing.
    /// </summary>
    public void OnClickHuFu()
    {
        if (_drop_or_equiped == false)
        {
            return;
        }
        // When AddHuFu returns false, the item stays on the map and a no-slot tip is shown.
        if (MapControl.Instance.AddHuFu(_itemBase as HuFu, 0, -1))
        {
            MapControl.Instance.RemoveHuFuOnMap(gameObject);
            _drop_or_equiped = false;
            StartCoroutine(ShowEffect(0));
        }
        else
        {
            Utils.Instance.ShowTip(Localization.Get("tip_no_hufu_slot"),0);
        }
    }

    public void OnClickItem()
    {
        if ( _drop_or_equiped == false)
        {
            return;
        }
        // If the bag refuses the item, nothing happens and it stays clickable.
        if (BagControl.Instance.AddItem( _itemBase, -1, false ))
        {
            MapControl.Instance.RemoveItemOnMap(gameObject);
            _drop_or_equiped = false;
            StartCoroutine(ShowEffect(0));
        }
    }

    public void OnClickGuard()
    {
        if (_drop_or_equiped == false)
        {
            return;
        }

        // Hands the guard to the map with null and false. Only a true return starts the fly-away.
        if (MapControl.Instance.DropGuardToMap(_itemBase as GuardianSpirit, null, false) == true) // add guard
        {
            _drop_or_equiped = false;
            StartCoroutine(ShowEffect(0));
            
        }
    }

    public void OnClickPet()
    {
        if (_drop_or_equiped == false)
        {
            return;
        }
        
        if (MapControl.Instance.DropPetToMap(_itemBase as Pet, null, false) == true)
        {
            _drop_or_equiped = false;
            StartCoroutine(ShowEffect(0));

        }
    }
}
