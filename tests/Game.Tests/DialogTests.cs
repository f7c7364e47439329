// Tests of the game's own dialogs: the title screen's save slots and the equipment detail's buy
// button, driven through the game's code.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DialogTests {

	/// <summary>Gives every null public GameObject or widget field of c a child object to hold it.</summary>
	static void Fill(Component c) {
		foreach (FieldInfo field in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			if (field.GetValue(c) is UnityEngine.Object && (UnityEngine.Object)field.GetValue(c) != null) {
				continue;
			}
			if (field.FieldType == typeof(Texture2D)) {
				field.SetValue(c, new Texture2D(4, 4));
				continue;
			}
			if (field.FieldType != typeof(GameObject) && field.FieldType != typeof(UILabel) && field.FieldType != typeof(UITexture)) {
				continue;
			}
			GameObject child = new GameObject(field.Name);
			child.transform.parent = c.transform;
			if (field.FieldType == typeof(GameObject)) {
				field.SetValue(c, child);
			} else if (field.FieldType == typeof(UILabel)) {
				field.SetValue(c, child.AddComponent<UILabel>());
			} else {
				field.SetValue(c, child.AddComponent<UITexture>());
			}
		}
	}

	static T Make<T>(string name, Transform parent) where T : Component {
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.parent = parent;
		}
		return go.AddComponent<T>();
	}

	static void FreshPrefs() {
		string file = Path.Combine(Path.GetTempPath(), "dialogtests_" + Guid.NewGuid().ToString("N") + ".txt");
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", file);
		Engine.ReloadPrefs();
	}

	[Fact]
	public void TitleStartsAndDeletesTheSelectedSlot() {
		Engine.Reset();
		FreshPrefs();
		bool gameBuilt = false;
		Engine.RegisterScene("Game", () => { gameBuilt = true; });

		GameObject root = new GameObject("UI Root");
		TitleControl title = Make<TitleControl>("Title", root.transform);
		GameObject slotParent = new GameObject("SaveSlots");
		slotParent.transform.parent = root.transform;
		title._save_slots = slotParent;
		SaveSlotControl[] slots = new SaveSlotControl[3];
		for (int i = 0; i < slots.Length; i++) {
			slots[i] = Make<SaveSlotControl>("SaveSlot" + i, slotParent.transform);
			slots[i]._save_slot_index = i;
			Fill(slots[i]);
			// The cycle label sits on its badge.
			GameObject badge = new GameObject("Badge");
			badge.transform.parent = slots[i].transform;
			slots[i]._zhoumu.transform.parent = badge.transform;
		}
		Engine.Step();
		Assert.Equal("ui_unused", slots[1]._save_slot_content.text);

		slots[1].OnClickSelect();
		Assert.Equal(1, PlayerPrefs.GetInt("CurSaveSlotIndex", 0));
		title.OnClickStart();
		Assert.Equal(1, PlayerPrefs.GetInt("slot_1_state", 0));
		Assert.Equal(DataControl._save_version, PlayerPrefs.GetInt("slot_1_save_version", 0));
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("slot_1_state_content", string.Empty));
		Assert.False(PlayerPrefs.HasKey("slot_0_state"));
		Engine.Step();
		Assert.True(gameBuilt);
		Assert.Equal("Game", Engine.CurrentScene);

		// Back on the title screen: the used slot shows its floor and can be deleted.
		PlayerPrefs.SetInt("slot_1_gold", 500);
		Engine.RegisterScene("Start", () => {
			GameObject r = new GameObject("UI Root");
			title = Make<TitleControl>("Title", r.transform);
			GameObject p = new GameObject("SaveSlots");
			p.transform.parent = r.transform;
			title._save_slots = p;
			for (int i = 0; i < slots.Length; i++) {
				slots[i] = Make<SaveSlotControl>("SaveSlot" + i, p.transform);
				slots[i]._save_slot_index = i;
				Fill(slots[i]);
				GameObject badge = new GameObject("Badge");
				badge.transform.parent = slots[i].transform;
				slots[i]._zhoumu.transform.parent = badge.transform;
			}
		});
		Engine.LoadScene("Start");
		Engine.Step();
		Assert.NotEqual("ui_unused", slots[1]._save_slot_content.text);
		Assert.True(slots[1]._delete_btn.activeSelf);

		title.OnClickDelete();
		Assert.False(PlayerPrefs.HasKey("slot_1_state"));
		Assert.False(PlayerPrefs.HasKey("slot_1_save_version"));
		Assert.False(PlayerPrefs.HasKey("slot_1_gold"));
		Assert.Equal(1, PlayerPrefs.GetInt("CurSaveSlotIndex", 0));
		Assert.Equal("ui_unused", slots[1]._save_slot_content.text);
		Assert.False(slots[1]._delete_btn.activeSelf);
	}

	[Fact]
	public void EquipmentBoughtThroughTheDetailLandsInTheBagAndCostsItsPrice() {
		Engine.Reset();
		FreshPrefs();
		GameObject root = new GameObject("UI Root");
		DataControl data = Make<DataControl>("DataControl", root.transform);
		data._gold_label = Make<UILabel>("Gold", root.transform);
		data._gold = 1000;
		Make<Utils>("Utils", root.transform);
		Make<SoundManager>("SoundManager", root.transform);
		ShopControl shop = Make<ShopControl>("Shop", root.transform);

		BagControl bag = Make<BagControl>("Bag", root.transform);
		bag._item_parent = new GameObject("Items").transform;
		bag._item_parent.parent = root.transform;
		BagItemControl item = Make<BagItemControl>("BagItem", null);
		Fill(item);
		item._stars = new UISprite[0];
		Engine.MakePrefab(item.gameObject);
		bag._item_obj = item.gameObject;

		SingleItemShowControl show = Make<SingleItemShowControl>("SingleItemShow", root.transform);
		Fill(show);
		show._single_item_show_dlg.SetActive(false);
		show._equip_control = Make<EquipmentItemControl>("EquipmentItem", show._single_item_show_dlg.transform);
		Fill(show._equip_control);

		Equipment equipment = new Equipment();
		equipment._descname = "sword";
		equipment._iconName = "sword";
		equipment._type = Equipment.EquipmentType.Weapon_Sword;
		equipment._star = 2;
		equipment._level = 5;
		equipment._price = 300;

		show.Show(equipment, EquipmentItemControl.EquipmentItemShowType.Buy, EquipmentItemControl.EquipmentItemType.Bag, -1);
		Assert.True(show._single_item_show_dlg.activeSelf);
		Assert.True(show._equip_control._btn_buy.activeSelf);
		Assert.False(show._equip_control._btn_sell.activeSelf);
		Assert.Equal("300", show._equip_control._buy_price.text);

		show._equip_control.OnClickBuy();
		Assert.Equal(700, (int)data._gold);
		Assert.Equal(0, bag.GetEquipmentPos(equipment));
		Assert.Same(equipment, bag.GetItems()[new Vector2(0, 0)].GetItem());
		Assert.False(show._single_item_show_dlg.activeSelf);
	}
}
