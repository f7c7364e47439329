// Tests of the mended calls: a hero bought in the store is restored in another save slot, the
// party's total power sums every unlocked hero, and each hero can equip the weapon kinds its
// bag rule allows, driven through the game's own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MendTests {

	/// <summary>Gives every null public GameObject or widget field of c a child object to hold it.</summary>
	static void Fill(Component c) {
		foreach (FieldInfo field in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			if (field.GetValue(c) is UnityEngine.Object && (UnityEngine.Object)field.GetValue(c) != null) {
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
		string file = Path.Combine(Path.GetTempPath(), "mendtests_" + Guid.NewGuid().ToString("N") + ".txt");
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", file);
		Engine.ReloadPrefs();
	}

	/// <summary>
	/// The part of the game scene that loading a slot reaches: DataControl with the 14 heroes, the
	/// map and battle controllers (their own Start is not run: no map or battle here), the bag.
	/// </summary>
	static void BuildGame() {
		GameObject root = new GameObject("UI Root");
		Make<Utils>("Utils", root.transform);
		Make<SoundManager>("SoundManager", root.transform);

		MapControl map = Make<MapControl>("MapControl", root.transform);
		map._hero_states = new HeroStateControl[0];
		map._hufu_states = new HuFuStateControl[0];
		Fill(map);
		map.enabled = false;
		BattleControl battle = Make<BattleControl>("BattleControl", root.transform);
		battle.enabled = false;

		BagControl bag = Make<BagControl>("Bag", root.transform);
		bag._item_parent = new GameObject("Items").transform;
		bag._item_parent.parent = root.transform;
		BagItemControl item = Make<BagItemControl>("BagItem", null);
		Fill(item);
		item._stars = new UISprite[0];
		Engine.MakePrefab(item.gameObject);
		bag._item_obj = item.gameObject;
		bag.enabled = false;

		DataControl data = Make<DataControl>("DataControl", root.transform);
		Fill(data);
		data._heros = new CharBase[14];
		for (int i = 0; i < data._heros.Length; i++) {
			HeroBase hero = Make<HeroBase>("Hero" + i, root.transform);
			hero._char_index = i;
			hero._skillTree = hero.gameObject.AddComponent<SkillTree>();
			hero._charBasicAttribute = hero.gameObject.AddComponent<CharBasicAttribute>();
			hero._draw = new GameObject("Draw").transform;
			hero._draw.parent = hero.transform;
			data._heros[i] = hero;
		}
	}

	[Fact]
	public void HeroBoughtInTheStoreIsRestoredInAnotherSlot() {
		Engine.Reset();
		FreshPrefs();
		Engine.RegisterScene("Game", BuildGame);
		DataControl.SetCurSaveSlot(0);
		Engine.LoadScene("Game");
		Engine.Step();
		DataControl first = DataControl.Instance;
		Assert.True(first._heros[0]._state._unlocked);
		Assert.False(first._heros[5]._state._unlocked);

		// What the store does once hero 5 is paid for.
		first.UnlockHero(5);
		Assert.True(first._heros[5]._state._unlocked);

		// A new game in slot 1 has none of slot 0's heroes, but the purchase carries over.
		DataControl.SetCurSaveSlot(1);
		Engine.LoadScene("Game");
		Engine.Step();
		DataControl second = DataControl.Instance;
		Assert.NotSame(first, second);
		Assert.True(second._heros[0]._state._unlocked);
		Assert.True(second._heros[5]._state._unlocked);
		Assert.False(second._heros[6]._state._unlocked);
		Assert.True(PlayerPrefs.HasKey("slot_1_hero5_state"));
	}

	[Fact]
	public void TotalPowerSumsTheUnlockedHeroes() {
		Engine.Reset();
		FreshPrefs();
		Engine.RegisterScene("Game", BuildGame);
		DataControl.SetCurSaveSlot(0);
		Engine.LoadScene("Game");
		Engine.Step();
		DataControl data = DataControl.Instance;
		data.UnlockHero(3);

		int first = (int)data._heros[0]._charAttribute._gs;
		int second = (int)data._heros[3]._charAttribute._gs;
		Assert.True(first > 0);
		Assert.True(second > 0);
		Assert.Equal(first + second, data.GetAllHeroPower());
	}

	[Fact]
	public void EveryHeroEquipsEachWeaponKindItsRuleAllows() {
		Engine.Reset();
		FreshPrefs();
		Engine.RegisterScene("Game", BuildGame);
		DataControl.SetCurSaveSlot(0);
		Engine.LoadScene("Game");
		Engine.Step();
		DataControl data = DataControl.Instance;
		for (int i = 1; i < data._heros.Length; i++) {
			data.UnlockHero(i);
		}

		// One weapon of each kind the generator makes.
		Equipment.EquipmentType[] kinds = {
			Equipment.EquipmentType.Weapon_Staff, Equipment.EquipmentType.Weapon_Sword, Equipment.EquipmentType.Weapon_Bow,
			Equipment.EquipmentType.Weapon_Pike, Equipment.EquipmentType.Weapon_Gun,
		};
		foreach (Equipment.EquipmentType kind in kinds) {
			Assert.True(BagControl.Instance.AddItem(EquipmentGenerator.GetInstance().GeneratorWithTypeStar(10, 2, kind), -1, false));
		}

		const Equipment.EquipmentType Staff = Equipment.EquipmentType.Weapon_Staff;
		const Equipment.EquipmentType Sword = Equipment.EquipmentType.Weapon_Sword;
		const Equipment.EquipmentType Bow = Equipment.EquipmentType.Weapon_Bow;
		const Equipment.EquipmentType Pike = Equipment.EquipmentType.Weapon_Pike;
		const Equipment.EquipmentType Gun = Equipment.EquipmentType.Weapon_Gun;
		Equipment.EquipmentType[] allowed = {
			Sword, Staff, Staff, Pike | Sword, Gun | Bow, Sword, Staff, Staff,
			Staff | Sword, Sword | Pike, Staff, Gun | Bow, Staff | Sword, Staff | Pike,
		};

		Equipment.EquipmentType equipped = Equipment.EquipmentType.None;
		for (int i = 0; i < data._heros.Length; i++) {
			CharBase hero = data._heros[i];
			// Slot 6 is the weapon; hero 9 also holds a weapon in slot 7, the off hand.
			int[] slots = i == 9 ? new int[] { 6, 7 } : new int[] { 6 };
			foreach (int slot in slots) {
				string desc = string.Empty;
				List<Equipment> list = BagControl.Instance.GetEquipmentBySlotIndex(slot, i, ref desc);
				Equipment.EquipmentType offered = Equipment.EquipmentType.None;
				foreach (Equipment weapon in list) {
					offered |= weapon._type;
				}
				Assert.Equal(allowed[i], offered);

				foreach (Equipment weapon in list) {
					// As the hero screen does on a selection: out of the bag, onto the hero.
					BagControl.Instance.RemoveItem(weapon);
					hero.SetEquipment(slot, weapon);
					Assert.Same(weapon, hero._state._equipments[slot]);
					equipped |= weapon._type;
					hero.RemoveEquipment(slot);
					Assert.True(BagControl.Instance.AddItem(weapon, -1, false));
				}
			}
		}
		// Every kind the generator makes can be used by some hero.
		Assert.Equal(Staff | Sword | Bow | Pike | Gun, equipped);
	}
}
