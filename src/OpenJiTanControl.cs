using UnityEngine;

/// <summary>
/// The altar dialog. An altar offers a talisman, a piece of equipment and a potion for gold, at
/// the altar's level; buying one (JiTanItemControl.OnChoose) uses the altar up.
/// </summary>
public class OpenJiTanControl : MonoBehaviour {
	public static OpenJiTanControl Instance;

	public GameObject _jitan_dlg;
	public UIGrid _item_grid;
	// Row prefab carrying a JiTanItemControl.
	public GameObject _item_obj;

	MapChestControl _jitan;

	public OpenJiTanControl() {
		Instance = this;
	}

	void Start() {
	}

	void Update() {
	}

	public void Show(MapChestControl jitan) {
		_jitan = jitan;
		TouchControl.Instance.ShowMapMoveBtns(false);
		_jitan_dlg.SetActive(true);
		Utils.ClearChildren(_item_grid.transform);

		int level = jitan._level;
		int hufu_count = System.Enum.GetNames(typeof(HuFu.HuFuType)).Length;
		HuFu hufu = HuFu.SetupHuFuByType((HuFu.HuFuType)Random.Range(0, hufu_count));
		AddItem(hufu, Economicystem.GetHufuGold(level));

		Equipment equipment = EquipmentGenerator.GetInstance().Generator(level, jitan._star * 5 + 5, 0);
		AddItem(equipment, equipment._price);

		// Stat potions cost the attribute price, restoring potions the potion price.
		ConsumeItem potion = ConsumeItemGenerator.GetInstance().Generator(1, false);
		if(potion._type <= ConsumeItem.ConsumeItemType.MP) {
			AddItem(potion, Economicystem.GetAttrPotionGold(level));
		}
		else {
			AddItem(potion, Economicystem.GetPotionGold(level));
		}
		_item_grid.repositionNow = true;
	}

	void AddItem(ItemBase item, int price) {
		GameObject obj = Utils.Instance.QuickInstantiate(_item_obj, _item_grid.transform);
		obj.GetComponent<JiTanItemControl>().Setup(item, price);
	}

	public bool IsShowing() {
		return _jitan_dlg.activeSelf;
	}

	/// <summary>
	/// The bought item has been dropped: the altar is spent and the dialog closes.
	/// </summary>
	public void UseJiTan() {
		_jitan.Open();
		OnClickClose();
	}

	public void OnClickClose() {
		_jitan_dlg.SetActive(false);
		TouchControl.Instance.ShowMapMoveBtns(true);
	}
}
