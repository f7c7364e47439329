// Tests of the bag, one equipment's actions, a hero's gear, consumables and the diamond store,
// run from the host as a player runs them: a new game past the guide, loot handed to the player
// as the map hands it (into the bag, or left on the map).
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BagTests
{
	static HostSession Game()
	{
		HostSession s = new HostSession();
		s.NewGame();
		s.PassGuide();
		return s;
	}

	/// <summary>Loot at the player's feet: into the bag when it has room.</summary>
	static Equipment Give(int star, Equipment.EquipmentType type = Equipment.EquipmentType.Weapon_Sword)
	{
		Equipment equip = EquipmentGenerator.GetInstance().GeneratorWithTypeStar(5, star, type);
		MapControl.Instance.DropEquipmentToMap(equip, null);
		return equip;
	}

	static ConsumeItem GivePotion(ConsumeItem.ConsumeItemType type, int count)
	{
		ConsumeItem item = ConsumeItemGenerator.GetInstance().Load(new JSONObject("{\"type\":" + (int)type + ",\"value\":5,\"count\":" + count + "}"));
		MapControl.Instance.DropItemToMap(item, MapControl.Instance._player);
		return item;
	}

	/// <summary>Home to the village and along to the shop keeper at (12,5): the shop opens.</summary>
	static void OpenShop(HostSession s)
	{
		s.Run("tap MapControl.OnClickHome", "wait 2");
		s.Walk("UUULLL");
	}

	/// <summary>The equipment dialog's control (the one the detail dialog shows).</summary>
	static EquipmentItemControl Detail()
	{
		return SingleItemShowControl.Instance._equip_control;
	}

	static ItemBase BagAt(int row, int column)
	{
		BagItemControl item;
		return BagControl.Instance.GetItems().TryGetValue(new Vector2(row, column), out item) ? item.GetItem() : null;
	}

	/// <summary>The game scene again, from the save (as after a restart of the slot).</summary>
	static void Reload()
	{
		Engine.LoadScene("Game");
		Engine.Run(1);
	}

	/// <summary>
	/// An item is inspected and locked, the bag is sorted (potions first, then by stars)
	/// onto two pages, page two shows the overflow, the two-star items sell in bulk except the
	/// locked one, and the bag comes back from the save.
	/// </summary>
	[Fact]
	public void Bag_InspectSortPagesBulkSell()
	{
		using (HostSession s = Game()) {
			Equipment two = Give(2);
			Equipment kept = Give(2);
			for (int i = 0; i < 46; i++) {
				Give(1, Equipment.EquipmentType.Ring);
			}
			ConsumeItem potion = GivePotion(ConsumeItem.ConsumeItemType.AddHP, 3);
			Equipment three = Give(3);
			Assert.Equal(50, BagControl.Instance.GetItems().Count);

			string shown = s.Run("tap BagControl.OnTouchBag", "tap BagItemControl#1.OnClickItem", "screen");
			Assert.Contains("SingleItemShowControl/_single_item_show_dlg [open]", shown);
			Assert.Contains("_sell_price: " + (int)(kept._price * 0.25f), shown);
			s.Run("tap EquipmentItemControl.OnClickLocked", "tap EquipmentItemControl.OnClickClose");
			Assert.True(kept._locked);

			s.Run("tap BagControl.OnClickSortBag");
			Assert.Same(potion, BagAt(0, 0));
			Assert.Same(three, BagAt(0, 1));
			Assert.IsType<Equipment>(BagAt(8, 1));
			Assert.Null(BagAt(8, 2));

			string page2 = s.Run("tap BagControl.OnClickBag1", "screen");
			Assert.Contains("_bag_title: ui_bag_two", page2);
			// The page's top row shows row 8.
			Transform overflow = BagControl.Instance.GetItems()[new Vector2(8, 1)].transform;
			Assert.Equal(405f, overflow.localPosition.y + BagControl.Instance._item_parent.localPosition.y);
			Assert.Contains("_bag_title: ui_bag_one", s.Run("tap BagControl.OnClickBag0", "screen"));

			int gold = DataControl.Instance._gold;
			s.Run("tap BagControl.OnOpenBatSell", "tap BagControl.OnClickSellAllStar2");
			Assert.Equal(gold + (int)(two._price * 0.25f), (int)DataControl.Instance._gold);
			Assert.Equal(49, BagControl.Instance.GetItems().Count);
			Assert.True(BagControl.Instance.GetEquipmentPos(kept) >= 0);
			Assert.Equal(-1, BagControl.Instance.GetEquipmentPos(two));

			Reload();
			Assert.Equal(49, BagControl.Instance.GetItems().Count);
			Assert.Equal(ConsumeItem.ConsumeItemType.AddHP, ((ConsumeItem)BagAt(0, 0))._type);
			Assert.Equal(3, (int)((ConsumeItem)BagAt(0, 0))._count);
		}
	}

	static JSONObject Saved(int bagPos)
	{
		return new JSONObject(PlayerPrefs.GetString("slot_0_bag_item" + bagPos, ""));
	}

	/// <summary>
	/// In the second cycle a red item levels up for gold (price by its forge level) and is
	/// locked, both kept in the save; a bag item sells for a quarter of its price; a shop item is
	/// bought into the bag.
	/// </summary>
	[Fact]
	public void Equipment_LevelUpLockSellBuy()
	{
		using (HostSession s = Game()) {
			DataControl.Instance.SaveZhoumu(1);
			DataControl.Instance.AddGold(50000);
			Equipment red = EquipmentGenerator.GetInstance().GeneratorFixedEquipmentById(1);
			MapControl.Instance.DropEquipmentToMap(red, null);
			Equipment plain = Give(2);
			int level = red._level;

			string shown = s.Run("tap BagControl.OnTouchBag", "tap BagItemControl#0.OnClickItem", "screen");
			Assert.Contains("_levelup_price: 10000", shown);
			Assert.True(Detail()._btn_levelup.activeInHierarchy);
			Assert.True(Detail()._lock_state.gameObject.activeInHierarchy);
			string up = s.Run("tap EquipmentItemControl.OnClickLevelUp", "tap EquipmentItemControl.OnClickLocked", "screen");
			Assert.Equal(level + 1, (int)red._level);
			Assert.Equal(50200 - 10000, (int)DataControl.Instance._gold);
			Assert.Contains("_equip_control/_lv/_lv: lv" + (level + 1), up);
			Assert.Contains("_levelup_price: 20000", up);
			Assert.Contains("_item_parent/bag_item(Clone)/_lv/_lv: lv" + (level + 1), up);
			Assert.Equal(level + 1, (int)Saved(0)["level"].n);
			Assert.Equal(1, (int)Saved(0)["locked"].n);

			int gold = DataControl.Instance._gold;
			s.Run("tap EquipmentItemControl.OnClickClose", "tap BagItemControl#1.OnClickItem");
			Assert.True(Detail()._btn_sell.activeInHierarchy);
			Assert.False(Detail()._btn_levelup.activeInHierarchy);
			string sold = s.Run("tap EquipmentItemControl.OnClickSell", "screen");
			Assert.Equal(gold + (int)(plain._price * 0.25f), (int)DataControl.Instance._gold);
			Assert.Equal(-1, BagControl.Instance.GetEquipmentPos(plain));
			Assert.DoesNotContain("_single_item_show_dlg [open]", sold);
			Assert.Equal("", PlayerPrefs.GetString("slot_0_bag_item1", ""));

			s.Run("tap BagControl.OnTouchBagClose");
			OpenShop(s);
			s.Run("tap BagItemControl#0.OnClickItem");
			Equipment wares = (Equipment)HostCommands.FindActive("BagItemControl")[0].GetComponent<BagItemControl>().GetItem();
			gold = DataControl.Instance._gold;
			Assert.True(Detail()._btn_buy.activeInHierarchy);
			Assert.False(Detail()._lock_state.gameObject.activeInHierarchy);
			s.Run("tap EquipmentItemControl.OnClickBuy");
			Assert.Equal(gold - wares._price, (int)DataControl.Instance._gold);
			Assert.Equal(1, BagControl.Instance.GetEquipmentPos(wares));

			// With more than a page (48) in the bag, there is still room to buy.
			s.Run("menu Get5StarEquip", "tap BagItemControl#0.OnClickItem");
			wares = (Equipment)HostCommands.FindActive("BagItemControl")[0].GetComponent<BagItemControl>().GetItem();
			s.Run("tap EquipmentItemControl.OnClickBuy");
			Assert.Equal(122, BagControl.Instance.GetEquipmentPos(wares));
		}
	}

	/// <summary>
	/// Refusals: a locked item does not sell, a level-up without the gold changes nothing, a
	/// shop item without the gold stays in the shop, and in the first cycle a red item offers no
	/// level-up.
	/// </summary>
	[Fact]
	public void Equipment_Refusals()
	{
		using (HostSession s = Game()) {
			Equipment red = EquipmentGenerator.GetInstance().GeneratorFixedEquipmentById(1);
			MapControl.Instance.DropEquipmentToMap(red, null);
			string first = s.Run("tap BagControl.OnTouchBag", "tap BagItemControl#0.OnClickItem", "screen");
			Assert.DoesNotContain("_levelup_price", first);
			Assert.False(Detail()._btn_levelup.activeInHierarchy);
			Assert.Contains("_sell_price", first);

			DataControl.Instance.SaveZhoumu(1);
			int level = red._level;
			s.Run("tap EquipmentItemControl.OnClickClose", "tap BagItemControl#0.OnClickItem");
			Assert.True(Detail()._btn_levelup.activeInHierarchy);
			string poor = s.Run("tap EquipmentItemControl.OnClickLevelUp", "screen");
			Assert.Contains("tip_no_gold", poor);
			Assert.Equal(level, (int)red._level);
			Assert.Equal(200, (int)DataControl.Instance._gold);

			string locked = s.Run("tap EquipmentItemControl.OnClickLocked", "tap EquipmentItemControl.OnClickSell", "screen");
			Assert.Contains("tip_item_locked", locked);
			Assert.Contains("_single_item_show_dlg [open]", locked);
			Assert.Equal(0, BagControl.Instance.GetEquipmentPos(red));
			Assert.Equal(200, (int)DataControl.Instance._gold);

			DataControl.Instance.AddGold(-200);
			s.Run("tap EquipmentItemControl.OnClickClose", "tap BagControl.OnTouchBagClose");
			OpenShop(s);
			s.Run("tap BagItemControl#0.OnClickItem");
			Equipment wares = (Equipment)HostCommands.FindActive("BagItemControl")[0].GetComponent<BagItemControl>().GetItem();
			Assert.Contains("tip_no_gold", s.Run("tap EquipmentItemControl.OnClickBuy", "wait 0.5", "screen"));
			Assert.Equal(-1, BagControl.Instance.GetEquipmentPos(wares));
			Assert.Same(wares, HostCommands.FindActive("BagItemControl")[0].GetComponent<BagItemControl>().GetItem());
		}
	}

	/// <summary>
	/// The first hero takes a sword from the bag into the weapon slot (its gear score rises,
	/// the save keeps it over a reload), then takes it off: it drops at the player and goes back
	/// into the bag.
	/// </summary>
	[Fact]
	public void Hero_EquipAndUnequip()
	{
		using (HostSession s = Game()) {
			Equipment sword = Give(3);
			CharBase hero = DataControl.Instance._heros[0];
			float gs = hero._charAttribute._gs;

			string list = s.Run("tap TeamInfoControl.OnTouchTeam", "tap TeamInfoControl.OnClickEquipmentSlot EquipSlot6", "screen");
			Assert.Contains("TeamInfoControl/_equipment_select_dlg [open]", list);
			Assert.Contains("_equipment_select_dlg/ScrollView/Grid/equipment_select(Clone)/_name/_name: " + sword._descname, list);
			Assert.True(HostCommands.FindActive("EquipmentItemControl")[0].GetComponent<EquipmentItemControl>()._btn_select.activeInHierarchy);
			string worn = s.Run("tap EquipmentItemControl.OnClickSelect", "screen");
			Assert.DoesNotContain("_equipment_select_dlg [open]", worn);
			Assert.Contains("EquipSlot6/bag_item(Clone)/_lv/_lv: lv5", worn);
			Assert.Same(sword, hero._state._equipments[6]);
			Assert.True(hero._charAttribute._gs > gs);
			Assert.Empty(BagControl.Instance.GetItems());

			Reload();
			hero = DataControl.Instance._heros[0];
			Assert.Equal(sword._descname, hero._state._equipments[6]._descname);
			Assert.Empty(BagControl.Instance.GetItems());

			string info = s.Run("tap TeamInfoControl.OnTouchTeam", "tap TeamInfoControl.OnClickEquipmentSlot EquipSlot6", "screen");
			Assert.Contains("SingleItemShowControl/_single_item_show_dlg [open]", info);
			Assert.True(Detail()._btn_change.activeInHierarchy);
			string off = s.Run("tap EquipmentItemControl.OnClickChange", "wait 1", "screen");
			Assert.DoesNotContain("_single_item_show_dlg [open]", off);
			Assert.DoesNotContain("EquipSlot6/bag_item(Clone)", off);
			Assert.False(hero._state._equipments.ContainsKey(6));
			Assert.Equal(sword._descname, ((Equipment)BagAt(0, 0))._descname);
			Assert.Equal(gs, hero._charAttribute._gs);
		}
	}

	/// <summary>
	/// Refusals: the first hero cannot hold a staff (the list stays shut with a tip), and a
	/// hero not yet unlocked takes no gear.
	/// </summary>
	[Fact]
	public void Hero_WrongWeaponAndLockedHero()
	{
		using (HostSession s = Game()) {
			Give(3, Equipment.EquipmentType.Weapon_Staff);
			string refused = s.Run("tap TeamInfoControl.OnTouchTeam", "tap TeamInfoControl.OnClickEquipmentSlot EquipSlot6", "screen");
			Assert.Contains("tip_no_equip", refused);
			Assert.DoesNotContain("_equipment_select_dlg [open]", refused);
			Assert.False(DataControl.Instance._heros[0]._state._equipments.ContainsKey(6));

			// The staff fits hero 1, who is still locked.
			string locked = s.Run("swipe Left", "screen");
			Assert.Contains("_name/_name: hero_name_1", locked);
			string none = s.Run("tap TeamInfoControl.OnClickEquipmentSlot EquipSlot6", "screen");
			Assert.DoesNotContain("_equipment_select_dlg [open]", none);
			Assert.DoesNotContain("_single_item_show_dlg [open]", none);
			Assert.Single(BagControl.Instance.GetItems());
		}
	}

	/// <summary>
	/// A healing potion heals the party by half and counts down, a strength potion adds 5 to
	/// the chosen hero's attack for good (saved with the hero) and leaves the bag when used up, and
	/// a potion sells for a quarter of its total price.
	/// </summary>
	[Fact]
	public void Consumables_HealStatSell()
	{
		using (HostSession s = Game()) {
			ConsumeItem heal = GivePotion(ConsumeItem.ConsumeItemType.AddHP, 2);
			ConsumeItem strength = GivePotion(ConsumeItem.ConsumeItemType.Attack, 1);
			ConsumeItem spare = GivePotion(ConsumeItem.ConsumeItemType.AddMP, 8);
			CharBase hero = DataControl.Instance._heros[0];
			hero.SetHp(2);

			s.Run("tap BagControl.OnTouchBag", "tap BagItemControl#0.OnClickItem");
			Assert.True(SingleConsumeItemControl.Instance._btn_use.activeInHierarchy);
			string healed = s.Run("tap SingleConsumeItemControl.OnClickUse", "screen");
			Assert.Contains("tip_recover_hp", healed);
			Assert.Equal(2 + hero._charAttribute.Hp_max() * 0.5f, hero._state._hp);
			Assert.Equal(1, (int)heal._count);
			Assert.Equal(1, (int)Saved(0)["count"].n);
			Assert.DoesNotContain("SingleConsumeItemControl/_single_item_show_dlg [open]", healed);

			float attack = hero._charAttribute._attack;
			string pick = s.Run("tap BagItemControl#1.OnClickItem", "tap SingleConsumeItemControl.OnClickUse", "screen");
			Assert.Contains("SelectHeroControl/_main_dlg [open]", pick);
			Assert.Contains("select_hero_item(Clone)/_heroName/_heroName: hero_name_0", pick);
			foreach (string behind in new[] { "BagControl.OnTouchBagClose", "BagControl.OnTouchBag", "TeamInfoControl.OnTouchTeam" }) {
				Assert.Contains("blocked by UI Root/SelectHeroControl/_main_dlg", s.Run("tap " + behind));
			}
			s.Run("tap SelectHeroSingleItem#0.OnClickHero", "tap SelectHeroControl.OnClickClose");
			Assert.Equal(5f, (float)hero._charItemAttribute._attack);
			Assert.True(hero._charAttribute._attack > attack);
			Assert.DoesNotContain(BagControl.Instance.GetItems().Values, i => i.GetItem() == strength);
			Assert.Equal("", PlayerPrefs.GetString("slot_0_bag_item1", ""));
			Reload();
			Assert.Equal(5f, (float)DataControl.Instance._heros[0]._charItemAttribute._attack);

			int gold = DataControl.Instance._gold;
			s.Run("tap BagControl.OnTouchBag", "tap BagItemControl#1.OnClickItem");
			Assert.True(SingleConsumeItemControl.Instance._btn_sell.activeInHierarchy);
			s.Run("tap SingleConsumeItemControl.OnClickSell");
			Assert.Equal(gold + 2, (int)DataControl.Instance._gold);
			Assert.Null(BagAt(0, 2));
			Assert.Single(BagControl.Instance.GetItems());
		}
	}

	/// <summary>Refusal: a hero not yet unlocked takes no potion; the count stays.</summary>
	[Fact]
	public void Consumables_LockedHeroRefused()
	{
		using (HostSession s = Game()) {
			ConsumeItem strength = GivePotion(ConsumeItem.ConsumeItemType.Def, 1);
			CharBase locked = DataControl.Instance._heros[1];

			s.Run("tap BagControl.OnTouchBag", "tap BagItemControl#0.OnClickItem", "tap SingleConsumeItemControl.OnClickUse",
				"tap SelectHeroSingleItem#1.OnClickHero");
			Assert.Equal(1, (int)strength._count);
			Assert.Equal(0f, (float)locked._charItemAttribute._def);
			Assert.Same(strength, BagAt(0, 0));
		}
	}

	/// <summary>
	/// Diamonds bought with money: the purchase dialog, opened by a store item the player is short
	/// of, and its pack, delivered by the test's own call of the payment plugin's answer (the plugin
	/// itself never answers).
	/// </summary>
	static void BuyDiamonds(HostSession s, string handler, string product)
	{
		s.Run("tap DiamondStoreControl.OnOpenDiamondStore", "tap DiamondStoreControl.OnBuyGold", "tap Utils." + handler);
		PluginManager.Instance.PayResult(product);
		s.Run("tap Utils.OnCloseBuyDiamondDlg", "tap DiamondStoreControl.OnCloseDiamondStore");
	}

	/// <summary>
	/// Diamonds buy 10000 gold, a charm into the first charm slot, a pet and the rogue hero;
	/// the store's counts follow, and all of it is kept over a reload.
	/// </summary>
	[Fact]
	public void DiamondStore_GoldCharmPetHero()
	{
		using (HostSession s = Game()) {
			BuyDiamonds(s, "OnBuyDiamond_18yuan", "diamond18yuan");
			Assert.Equal(500, (int)DataControl.Instance._diamond);

			string store = s.Run("tap DiamondStoreControl.OnOpenDiamondStore", "tap DiamondStoreControl.OnBuyGold", "screen");
			Assert.Contains("_gold_count/_gold_count: 10200", store);
			Assert.Contains("_diamond_count/_diamond_count: 490", store);
			Assert.Contains("tip_got_gold", store);

			s.Run("tap DiamondStoreControl.OnBuyCunQianGuan", "wait 1");
			Assert.Equal(HuFu.HuFuType.CunQianGuan, MapControl.Instance._hufu_states[0].GetHuFu()._type);
			s.Run("tap DiamondStoreControl.OnBuyPet", "wait 2");
			Assert.Single(MapControl.Instance.GetPetList());
			Assert.Equal(3, (int)MapControl.Instance.GetPetList()[0].Star);

			DiamondStoreControl store2 = DiamondStoreControl.Instance;
			Assert.True(store2._unlock_hero_btns[0].activeSelf);
			string hero = s.Run("tap DiamondStoreControl.OnUnlockHero_DaoZei", "screen");
			Assert.Contains("tip_got_hero_daozei", hero);
			Assert.Contains("_diamond_count/_diamond_count: 320", hero);
			Assert.True(DataControl.Instance._heros[5]._state._unlocked);
			Assert.False(store2._unlock_hero_btns[0].activeSelf);
			Assert.True(store2._already_unlock_hero_btns[0].activeSelf);

			Reload();
			Assert.Equal(320, (int)DataControl.Instance._diamond);
			Assert.Equal(10200, (int)DataControl.Instance._gold);
			Assert.True(DataControl.Instance._heros[5]._state._unlocked);
			Assert.Single(MapControl.Instance.GetPetList());
			Assert.Equal(HuFu.HuFuType.CunQianGuan, MapControl.Instance._hufu_states[0].GetHuFu()._type);
		}
	}

	/// <summary>
	/// Refusals: short of diamonds a hero opens the purchase dialog, whose payment never
	/// answers, so nothing is bought; with the three charm slots full, or thirty pets, the store
	/// takes no diamonds.
	/// </summary>
	[Fact]
	public void DiamondStore_Refusals()
	{
		using (HostSession s = Game()) {
			string shortOf = s.Run("tap DiamondStoreControl.OnOpenDiamondStore", "tap DiamondStoreControl.OnUnlockHero_SiLing", "screen");
			Assert.Contains("Utils/_buy_diamond_dlg [open]", shortOf);
			s.Run("tap Utils.OnBuyDiamond_6yuan", "wait 5");
			Assert.Equal(0, (int)DataControl.Instance._diamond);
			Assert.False(DataControl.Instance._heros[6]._state._unlocked);

			PluginManager.Instance.PayResult("diamond6yuan");
			s.Run("tap Utils.OnCloseBuyDiamondDlg",
				"tap DiamondStoreControl.OnBuyTiShenMuBei", "tap DiamondStoreControl.OnBuyNanGuaDeng", "tap DiamondStoreControl.OnBuyJinYuMao", "wait 1");
			Assert.Equal(40, (int)DataControl.Instance._diamond);
			Assert.Contains("tip_failed_no_hufu_slot", s.Run("tap DiamondStoreControl.OnBuyDuPingGuo", "screen"));
			Assert.Equal(40, (int)DataControl.Instance._diamond);

			for (int i = 0; i < 30; i++) {
				MapControl.Instance.DropPetToMap(Pet.GeneratePet(1), null, false);
			}
			Assert.Contains("tip_max_pet", s.Run("wait 3", "tap DiamondStoreControl.OnBuyPet", "screen"));
			Assert.Equal(40, (int)DataControl.Instance._diamond);
			Assert.Equal(30, MapControl.Instance.GetPetList().Count);
		}
	}
}
