// Tests of the heroes across the roster, run from the host: a hero bought in the store is
// restored in another save slot, the party's total power sums every unlocked hero, and each hero
// can equip the weapon kinds its bag rule allows.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class HeroRosterTests
{
	[Fact]
	public void HeroBoughtInTheStoreIsRestoredInAnotherSlot()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			Assert.False(DataControl.Instance._heros[5]._state._unlocked);
			// Hero 5 bought with diamonds in the diamond store.
			DataControl.Instance.AddDiamond(50);
			s.Run("tap DiamondStoreControl.OnOpenDiamondStore", "tap DiamondStoreControl.OnUnlockHero_DaoZei", "tap DiamondStoreControl.OnCloseDiamondStore");
			Assert.True(DataControl.Instance._heros[5]._state._unlocked);

			// A new game in slot 1 has none of slot 0's heroes, but the purchase carries over.
			s.Run("tap TouchControl.OnTouchOptionOpen", "tap OptionControl.OnTouchHome", "wait 0.5");
			s.NewGame(1);
			Assert.Equal(1, DataControl.GetCurSaveSlot());
			Assert.True(DataControl.Instance._heros[0]._state._unlocked);
			Assert.True(DataControl.Instance._heros[5]._state._unlocked);
			Assert.False(DataControl.Instance._heros[6]._state._unlocked);
			Assert.True(PlayerPrefs.HasKey("slot_1_hero5_state"));
		}
	}

	[Fact]
	public void TotalPowerSumsTheUnlockedHeroes()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			DataControl data = DataControl.Instance;
			data.UnlockHero(3);

			int first = (int)data._heros[0]._charAttribute._gs;
			int second = (int)data._heros[3]._charAttribute._gs;
			Assert.True(first > 0);
			Assert.True(second > 0);
			Assert.Equal(first + second, data.GetAllHeroPower());
		}
	}

	[Fact]
	public void EveryHeroEquipsEachWeaponKindItsRuleAllows()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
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
}
