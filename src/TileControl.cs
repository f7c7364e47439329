using UnityEngine;

/// <summary>
/// One tile of the map. Blocks and water stop the player; a step onto a ladder or a lit transport
/// exit leaves the floor through MapControl. A tile may carry one item, a potion or a trap, that
/// acts when the player steps on it.
/// </summary>
public class TileControl : MonoBehaviour {
	public enum ItemType {
		None,
		Hp,
		Mp,
		Trap,
		Trap_big1,
		Trap_big2,
	}

	public Vector2 _pos;
	public TileType _type;
	public ItemType _item_type = ItemType.None;
	// The item's picture on the tile. Traps are shown only while the true-sight talisman is held.
	public GameObject _item;
	// Picture of the potion left by GeneratePotion.
	public GameObject _potion_obj;
	// Down ladder: shown once the floor may be left.
	public GameObject _key_show;
	// Transport exit: its ground effect.
	public TransportState _transport;

	public TileControl() {
	}

	void Start() {
	}

	void Update() {
	}

	public void SetUp(Vector2 pos, TileType type) {
		_pos = pos;
		_type = type;
	}

	/// <summary>
	/// realGo is true only for a real step. A real step onto a ladder, or onto a transport exit
	/// while the floor may be left, hands over to MapControl's floor change and stops the step
	/// here: the new floor places the player. Without a real step ladders count as passable, so
	/// the move-target search walks onto them.
	/// </summary>
	public bool CanPass(bool realGo) {
		switch(_type) {
		case TileType.Block:
		case TileType.Water:
			return false;
		case TileType.LadderDown:
			if(realGo) {
				MapControl.Instance.GoDown(_pos);
				return false;
			}
			return true;
		case TileType.LadderUp:
			if(realGo) {
				MapControl.Instance.GoUp();
				return false;
			}
			return true;
		case TileType.TransportOut:
			// An unlit exit is plain floor.
			if(realGo && MapControl.Instance.CanGoDown()) {
				MapControl.Instance.GoDown(_pos);
				return false;
			}
			return true;
		default:
			return true;
		}
	}

	/// <summary>
	/// Runs the item under the player. Potions are used up; traps stay and strike again.
	/// </summary>
	public void CheckItem() {
		switch(_item_type) {
		case ItemType.Hp:
			MapControl.Instance.OnGetMapHp();
			RemoveItem();
			break;
		case ItemType.Mp:
			MapControl.Instance.OnGetMapMp();
			RemoveItem();
			break;
		case ItemType.Trap:
			MapControl.Instance.OnMeetTrap();
			break;
		case ItemType.Trap_big1:
			MapControl.Instance.OnMeetTrap_big1();
			break;
		case ItemType.Trap_big2:
			MapControl.Instance.OnMeetTrap_big2();
			break;
		default:
			break;
		}
	}

	public void RemoveItem() {
		if(_item != null) {
			Destroy(_item);
			_item = null;
		}
		_item_type = ItemType.None;
	}

	/// <summary>
	/// The supply pet leaves an HP potion here, in place of any item the tile had.
	/// </summary>
	public void GeneratePotion() {
		RemoveItem();
		_item = Utils.Instance.QuickInstantiate(_potion_obj, transform);
		_item_type = ItemType.Hp;
	}

	/// <summary>
	/// The floor key lights the down ladder.
	/// </summary>
	public void OnGetKey() {
		_key_show.SetActive(true);
	}

	public void RefreshTrapShow() {
		if(_item_type == ItemType.Trap || _item_type == ItemType.Trap_big1 || _item_type == ItemType.Trap_big2) {
			_item.SetActive(MapControl.Instance.HasHufu(HuFu.HuFuType.ZhenShiZhiTong));
		}
	}

	/// <summary>
	/// Down ladders and transport exits are lit when the floor may be left (a cleared floor, a map
	/// key, the gold-key talisman or no enemies left).
	/// </summary>
	public void RefreshTransportShow() {
		if(_type == TileType.LadderDown) {
			_key_show.SetActive(MapControl.Instance.CanGoDown());
		}
		else if(_type == TileType.TransportOut) {
			_transport.SetEffect(MapControl.Instance.CanGoDown());
		}
	}
}
