// Tests of the village and the map's offers, run from the host as a player runs them: hiring,
// the shop, the elder, the altar, drops, charms, the game clear and the special maps.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TownTests
{
	/// <summary>A new game past the guide, then home to the village (the player at (15,2)).</summary>
	static HostSession Village()
	{
		HostSession s = new HostSession();
		s.NewGame();
		s.PassGuide();
		s.Run("tap MapControl.OnClickHome", "wait 2");
		return s;
	}

	static int Gold()
	{
		return (int)DataControl.Instance._gold;
	}

	/// <summary>A value the game saved in the current slot.</summary>
	static string Saved(string key)
	{
		return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("slot_" + DataControl.GetCurSaveSlot() + "_" + key, "");
	}

	static HeroBase Hero(int i)
	{
		return (HeroBase)DataControl.Instance._heros[i];
	}

	// ------------------------------------------------------------------ hire a hero

	/// <summary>
	/// The knight for hire on the village's top row: his dialog shows his price, paying it puts
	/// him in the team and he leaves the village; the thief joins after his talk.
	/// </summary>
	[Fact]
	public void HireForGold_HeroJoins()
	{
		using (HostSession s = Village()) {
			DataControl.Instance.AddGold(5000 - Gold());
			s.Walk("UUUUU");
			s.Walk("L");
			string dlg = s.Run("tap TouchControl.OnTouchUp", "wait 0.5", "screen");
			Assert.Contains("HireControl/_hire_dlg [open]", dlg);
			Assert.Contains("_price: 3000", dlg);
			Assert.Contains("_name: hero_name_3", dlg);

			string hired = s.Run("tap HireControl.ConfirmHire", "wait 0.5", "screen");
			Assert.DoesNotContain("_hire_dlg [open]", hired);
			Assert.Equal(2000, Gold());
			Assert.True(Hero(3)._state._unlocked);
			Assert.True(Hero(3)._state._position >= 0);
			Assert.Contains("\"unlocked\":1", Saved("hero3_state"));
			Assert.DoesNotContain(HostCommands.FindActive("MapNPCControl"), c => c.name.StartsWith("tile_npc_dunqishi"));

			// The thief joins for nothing after his talk.
			s.Walk("L");
			string talk = s.Run("tap TouchControl.OnTouchUp", "wait 0.5", "screen");
			Assert.Contains("ev_hero4_content_0", talk);
			s.Run("tap EventControl.OnClickNext", "wait 0.5", "tap EventControl.OnClickNext", "wait 0.5");
			Assert.True(Hero(4)._state._unlocked);
			Assert.Equal(2000, Gold());
			// His after-chat takes him off the map: the way is free.
			Assert.DoesNotContain(HostCommands.FindActive("MapNPCControl"), c => c.name.StartsWith("tile_npc_hero4"));
		}
	}

	/// <summary>Without the price in gold the hire is refused: a tip, the dialog stays, no hero.</summary>
	[Fact]
	public void Hire_RefusedWithoutGold()
	{
		using (HostSession s = Village()) {
			s.Walk("UUUUU");
			s.Walk("L");
			s.Run("tap TouchControl.OnTouchUp", "wait 0.5");
			string refused = s.Run("tap HireControl.ConfirmHire", "screen");
			Assert.Contains("tip_no_gold", refused);
			Assert.Contains("_hire_dlg [open]", refused);
			Assert.Equal(200, Gold());
			Assert.False(Hero(3)._state._unlocked);
		}
	}

	// ------------------------------------------------------------------ the shop

	/// <summary>Walks from (15,2) to the shop keeper at (12,5) and opens the shop.</summary>
	static string OpenShop(HostSession s)
	{
		s.Walk("UUU");
		s.Walk("LL");
		return s.Run("tap TouchControl.OnTouchLeft", "wait 0.5", "screen");
	}

	/// <summary>The pieces on the shop's shelves.</summary>
	static List<ItemBase> Stock()
	{
		return HostCommands.FindActive("BagItemControl").Where(c => c.transform.parent == ShopControl.Instance._slot_parent)
			.Select(c => ((BagItemControl)c).GetItem()).ToList();
	}

	static int ShopCount()
	{
		return Stock().Count;
	}

	/// <summary>
	/// The shop shows 10-19 pieces; one is inspected and bought (its price paid, it goes to the bag
	/// and leaves the shop), then the stock is refreshed for the shown price.
	/// </summary>
	[Fact]
	public void Shop_Buy_Refresh()
	{
		using (HostSession s = Village()) {
			DataControl.Instance.AddGold(1000000 - Gold());
			string shop = OpenShop(s);
			Assert.Contains("ShopControl/_shop_page [open]", shop);
			Assert.Contains("_refreshGold: 120", shop);
			int count = ShopCount();
			Assert.InRange(count, 10, 19);

			BagItemControl first = (BagItemControl)HostCommands.FindActive("BagItemControl")[0];
			Equipment item = (Equipment)first.GetItem();
			string show = s.Run("tap BagItemControl#0.OnClickItem", "screen");
			Assert.Contains("_single_item_show_dlg [open]", show);
			Assert.Contains("_buy_price: " + item._price, show);
			s.Run("tap EquipmentItemControl.OnClickBuy", "wait 0.5");
			Assert.Equal(1000000 - item._price, Gold());
			Assert.Equal(count - 1, ShopCount());
			Assert.Equal(0, BagControl.Instance.GetEquipmentPos(item));
			Assert.NotEqual("", Saved("bag_item0"));

			int gold = Gold();
			List<ItemBase> old = Stock();
			s.Run("tap ShopControl.RefreshShopItems", "wait 0.5");
			Assert.Equal(gold - 120, Gold());
			Assert.Empty(Stock().Intersect(old));
			Assert.InRange(ShopCount(), 10, 19);

			string closed = s.Run("tap ShopControl.OnTouchShopClose", "screen");
			Assert.DoesNotContain("_shop_page [open]", closed);
		}
	}

	/// <summary>
	/// Refusals: a piece dearer than the gold, a refresh without 120 gold and a buy into a full
	/// bag (three pages) take nothing and leave the stock as it was.
	/// </summary>
	[Fact]
	public void Shop_RefusedWithoutGoldOrRoom()
	{
		using (HostSession s = Village()) {
			DataControl.Instance.AddGold(-Gold());
			OpenShop(s);
			List<ItemBase> stock = Stock();
			string buy = s.Run("tap BagItemControl#0.OnClickItem", "tap EquipmentItemControl.OnClickBuy", "screen");
			Assert.Contains("tip_no_gold", buy);
			string refresh = s.Run("wait 3", "tap ShopControl.RefreshShopItems", "screen");
			Assert.Contains("tip_no_gold", refresh);
			Assert.Equal(0, Gold());
			Assert.Equal(stock, Stock());
			Assert.Equal(-1, BagControl.Instance.GetEquipmentPos((Equipment)stock[0]));

			// A full bag: 144 pieces.
			DataControl.Instance.AddGold(1000000);
			for (int i = 0; i < 144; i++) {
				BagControl.Instance.AddItem(EquipmentGenerator.GetInstance().Generator(1, 100f, 0f), -1, false);
			}
			s.Run("tap BagItemControl#0.OnClickItem", "tap EquipmentItemControl.OnClickBuy");
			Assert.Equal(1000000, Gold());
			Assert.Equal(stock, Stock());
		}
	}

	// ------------------------------------------------------------------ the recover light

	/// <summary>
	/// The recover light beside the spawn, at (16,3): it heals every hero of the team and refills
	/// the bottles, on every visit.
	/// </summary>
	[Fact]
	public void RecoverLight_HealsAndRefillsBottles()
	{
		using (HostSession s = Village()) {
			// The thief's talk hands him over with this call.
			DataControl.Instance.UnlockHero(4);
			Hero(0).SetHp(1);
			Assert.Contains("_recover_bottle_label: 2/3", s.Run("tap UseMapItemControl.OnTouchFullHpMp", "screen"));
			string log = "";
			System.Action<string> print = Engine.Log;
			Engine.Log = line => log += line + "\n";
			try {
				foreach (string path in new[] { "UR", "R" }) {
					Hero(0).SetHp(1);
					Hero(4).SetHp(1);
					string lit = s.Walk(path) + s.Run("wait 1", "screen");
					Assert.Contains("_recover_bottle_label: 3/3", lit);
					Assert.Contains("_tip_label: tip_heal", lit);
					Assert.Equal(Hero(0)._charAttribute.Hp_max(), Hero(0)._state._hp);
					Assert.Equal(Hero(4)._charAttribute.Hp_max(), Hero(4)._state._hp);
				}
			} finally {
				Engine.Log = print;
			}
			Assert.DoesNotContain("Exception", log);
		}
	}

	// ------------------------------------------------------------------ the elder

	/// <summary>
	/// The elder at the top right: a dead hero is revived for his price from the revive list (the
	/// list closes when none is dead, and the revive button is off), then the maps are reset for the shown price (opened chests
	/// close again) and the player walks on.
	/// </summary>
	[Fact]
	public void Elder_Revive_ResetMaps()
	{
		using (HostSession s = Village()) {
			DataControl.Instance.AddGold(100000 - Gold());
			Hero(0).SetHp(0);
			DataControl.Instance.SaveChestState("0_chest");
			s.Walk("UUUUU");
			string elder = s.Run("tap TouchControl.OnTouchUp", "wait 0.5", "screen");
			Assert.Contains("ZhangLaoDlg [open]", elder);

			int price = Economicystem.GetRecoverHeroGold((int)Hero(0)._state._level);
			string list = s.Run("tap ZhanglaoControl.OnClickRecoverHero", "screen");
			Assert.Contains("RecoverDlg [open]", list);
			Assert.DoesNotContain("Exception", list);
			Assert.Contains("_name: hero_name_0", list);
			Assert.Contains("_gold: 需要花费" + price + "金币", list);
			string revived = s.Run("tap RecoverHeroSingle.OnClickRecover", "wait 0.5", "screen");
			Assert.False(Hero(0).IsDead());
			Assert.Equal(100000 - price, Gold());
			Assert.Contains("tip_fuhuo", revived);
			Assert.DoesNotContain("RecoverDlg [open]", revived);
			Assert.Contains("\"isdead\":false", Saved("hero0_state"));

			int reset = Economicystem.GetResetMapGold(DataControl.Instance.GetHeroMaxLevel());
			string ask = s.Run("tap TouchControl.OnTouchUp", "wait 0.5", "tap ZhanglaoControl.OnClickRecoverHero",
				"tap ZhanglaoControl.OnClickResetMap", "screen");
			// With no hero dead the revive button is switched off.
			Assert.Contains("no button for ZhanglaoControl.OnClickRecoverHero", ask);
			Assert.Contains("ResetGold: 是否花费" + reset + "金币重置所有地图", ask);
			string done = s.Run("tap ZhanglaoControl.OnClickConfirmReset", "screen");
			Assert.DoesNotContain("ResetDlg [open]", done);
			Assert.Contains("player: map -100, tile (15, 6)", s.Run("tap TouchControl.OnTouchDown", "wait 0.5", "screen"));
			Assert.Equal(100000 - price - reset, Gold());
			Assert.Equal("", Saved("chest_opened"));
		}
	}

	/// <summary>Without gold the revive and the reset are refused: the hero stays dead, chests stay open.</summary>
	[Fact]
	public void Elder_RefusedWithoutGold()
	{
		using (HostSession s = Village()) {
			DataControl.Instance.AddGold(-Gold());
			Hero(0).SetHp(0);
			DataControl.Instance.SaveChestState("0_chest");
			s.Walk("UUUUU");
			string revive = s.Run("tap TouchControl.OnTouchUp", "wait 0.5", "tap ZhanglaoControl.OnClickRecoverHero",
				"tap RecoverHeroSingle.OnClickRecover", "screen");
			Assert.Contains("tip_no_gold", revive);
			Assert.Contains("RecoverDlg [open]", revive);
			Assert.True(Hero(0).IsDead());

			string reset = s.Run("tap ZhanglaoControl.OnClickClose", "wait 3", "tap TouchControl.OnTouchUp", "wait 0.5",
				"tap ZhanglaoControl.OnClickResetMap", "tap ZhanglaoControl.OnClickConfirmReset", "screen");
			Assert.Contains("tip_no_gold", reset);
			Assert.Contains("ResetDlg [open]", reset);
			Assert.Equal("0_chest", Saved("chest_opened"));
		}
	}

	// ------------------------------------------------------------------ the altar

	/// <summary>
	/// The altar on floor 1 at (2,6) offers a charm, a piece of gear and a potion; the charm is
	/// bought: its price is paid, it goes into a free charm slot and the altar is spent.
	/// </summary>
	[Fact]
	public void Altar_BuyOneItem()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			DataControl.Instance.AddGold(1000000 - Gold());
			s.Walk("R");
			string altar = s.Run("tap TouchControl.OnTouchDown", "wait 0.5", "screen");
			Assert.Contains("_jitan_dlg [open]", altar);
			Assert.Contains("_type: ui_hufu_title", altar);
			Assert.Contains("_type: ui_equip", altar);
			Assert.Contains("_type: ui_jitan_item", altar);

			JiTanItemControl offer = (JiTanItemControl)HostCommands.FindActive("JiTanItemControl")[0];
			int price = int.Parse(offer._price.text);
			string bought = s.Run("tap JiTanItemControl#0.OnChoose", "wait 1", "screen");
			Assert.DoesNotContain("_jitan_dlg [open]", bought);
			Assert.Equal(1000000 - price, Gold());
			Assert.NotNull(MapControl.Instance._hufu_states[0].GetHuFu());
			Assert.NotEqual("", Saved("chest_opened"));

			// A spent altar offers nothing more.
			string again = s.Run("tap TouchControl.OnTouchDown", "wait 0.5", "screen");
			Assert.DoesNotContain("_jitan_dlg [open]", again);
		}
	}

	/// <summary>Without the price the altar keeps its offer and is not spent.</summary>
	[Fact]
	public void Altar_RefusedWithoutGold()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			DataControl.Instance.AddGold(-Gold());
			s.Walk("R");
			s.Run("tap TouchControl.OnTouchDown", "wait 0.5");
			string refused = s.Run("tap JiTanItemControl#0.OnChoose", "screen");
			Assert.Contains("tip_no_gold", refused);
			Assert.Contains("_jitan_dlg [open]", refused);
			Assert.Null(MapControl.Instance._hufu_states[0].GetHuFu());
			Assert.Equal("", Saved("chest_opened"));
		}
	}

	// ------------------------------------------------------------------ drops on the map

	static HuFu Charm(HuFu.HuFuType type)
	{
		return HuFu.SetupHuFuByType(type);
	}

	/// <summary>
	/// Drops a chest or a battle leaves: bread, an exp book, a pet and a guardian are stored at
	/// once and fly away; a charm with no free slot and gear with a full bag stay on the map until
	/// the player makes room and taps them.
	/// </summary>
	[Fact]
	public void PickUpDrops()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			int bread = DataControl.Instance.GetBreadCount();
			int books = DataControl.Instance.GetExpBookCount();
			MapControl.Instance.DropBreadToMap(3, null);
			MapControl.Instance.DropExpBookToMap(2, null);
			MapControl.Instance.DropPetToMap(Pet.GeneratePet(1), null);
			MapControl.Instance.DropGuardToMap(GuardianSpirit.Generat(), null);
			string shown = s.Run("screen");
			Assert.Contains("count: x3", shown);
			Assert.Contains("count: x2", shown);
			Assert.Equal(bread + 3, DataControl.Instance.GetBreadCount());
			Assert.Equal(books + 2, DataControl.Instance.GetExpBookCount());
			Assert.Single(MapControl.Instance.GetPetList());
			Assert.Single(GuardianSpiritManager.Instance._guards);
			s.Run("wait 4");
			Assert.Empty(HostCommands.FindActive("ItemDropControl"));

			// Three charms fill the free slots; the fourth stays on the map.
			foreach (HuFu.HuFuType type in new[] { HuFu.HuFuType.WuGuiLinPian, HuFu.HuFuType.HuPo, HuFu.HuFuType.FeiZao, HuFu.HuFuType.JinYaoShi }) {
				MapControl.Instance.DropHuFuToMap(Charm(type), true, null);
			}
			s.Run("wait 4");
			Assert.Single(HostCommands.FindActive("ItemDropControl"));
			s.Run("tap HuFuStateControl#0.OnClicked", "tap SingleHuFuControl.OnClickUse", "wait 0.5");
			s.Run("tap ItemDropControl.OnClickHuFu", "wait 4");
			Assert.Equal(HuFu.HuFuType.JinYaoShi, MapControl.Instance._hufu_states[0].GetHuFu()._type);
			Assert.Empty(HostCommands.FindActive("ItemDropControl"));

			// Gear dropped with a full bag stays; once a piece is sold it can be picked up.
			for (int i = 0; i < 144; i++) {
				BagControl.Instance.AddItem(EquipmentGenerator.GetInstance().Generator(1, 100f, 0f), -1, false);
			}
			Equipment gear = EquipmentGenerator.GetInstance().Generator(5, 100f, 0f);
			MapControl.Instance.DropEquipmentToMap(gear, null);
			s.Run("wait 4");
			Assert.Single(HostCommands.FindActive("ItemDropControl"));
			Assert.Equal(-1, BagControl.Instance.GetEquipmentPos(gear));
			s.Run("tap BagControl.OnTouchBag", "tap BagItemControl#0.OnClickItem", "tap EquipmentItemControl.OnClickSell", "tap BagControl.OnTouchBagClose");
			s.Run("tap ItemDropControl.OnClickItem", "wait 4");
			Assert.True(BagControl.Instance.GetEquipmentPos(gear) >= 0);
			Assert.Empty(HostCommands.FindActive("ItemDropControl"));
		}
	}

	/// <summary>
	/// A charm tapped with no free slot stays with a tip; gear tapped with a full bag stays; a pet
	/// over the cap of 30 is refused with a tip.
	/// </summary>
	[Fact]
	public void PickUp_RefusedWithoutRoom()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			foreach (HuFu.HuFuType type in new[] { HuFu.HuFuType.WuGuiLinPian, HuFu.HuFuType.HuPo, HuFu.HuFuType.FeiZao, HuFu.HuFuType.JinYaoShi }) {
				MapControl.Instance.DropHuFuToMap(Charm(type), true, null);
			}
			s.Run("wait 4");
			string charm = s.Run("tap ItemDropControl.OnClickHuFu", "screen");
			Assert.Contains("tip_no_hufu_slot", charm);
			Assert.Single(HostCommands.FindActive("ItemDropControl"));

			for (int i = 0; i < 144; i++) {
				BagControl.Instance.AddItem(EquipmentGenerator.GetInstance().Generator(1, 100f, 0f), -1, false);
			}
			MapControl.Instance.DropEquipmentToMap(EquipmentGenerator.GetInstance().Generator(5, 100f, 0f), null);
			s.Run("wait 4", "tap ItemDropControl#1.OnClickItem", "wait 4");
			Assert.Equal(2, HostCommands.FindActive("ItemDropControl").Count);

			for (int i = 0; i < 30; i++) {
				MapControl.Instance.DropPetToMap(Pet.GeneratePet(1), null, false);
			}
			MapControl.Instance.DropPetToMap(Pet.GeneratePet(1), null);
			string pet = s.Run("wait 4", "tap ItemDropControl#2.OnClickPet", "screen");
			Assert.Contains("tip_max_pet", pet);
			Assert.Equal(30, MapControl.Instance.GetPetList().Count);
			Assert.Equal(3, HostCommands.FindActive("ItemDropControl").Count);
		}
	}

	// ------------------------------------------------------------------ charms

	/// <summary>
	/// Slot 3 is bought for its price; a coin-jar charm from a drop is used on the map for gold and
	/// leaves its slot empty (saved); a turtle-scale charm shields a hero when a battle starts, and
	/// the game scene built again from the save loads it back by its type, with the slots' locks.
	/// </summary>
	[Fact]
	public void Charms_Unlock_Use_InBattle()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			int price = DataControl.Instance.GetUnlockHuFuPrice(3);
			DataControl.Instance.AddGold(price - Gold());
			string locked = s.Run("tap HuFuStateControl#3.OnClicked", "screen");
			Assert.Contains("_single_hufu_show_dlg [open]", locked);
			Assert.Contains("_name: ui_hufu_not_locked", locked);
			Assert.Contains("_unlock_price: " + Utils.GetNumberStr(price, false), locked);
			string unlocked = s.Run("tap SingleHuFuControl.OnClickUnlock", "wait 0.5", "screen");
			Assert.Contains("tip_hufu_slot_unlock", unlocked);
			Assert.Contains("_name: ui_hufu_not_equip", unlocked);
			Assert.Equal(0, Gold());
			Assert.False(MapControl.Instance._hufu_states[3]._locked);
			Assert.Contains("\"hufu3_state\":-1", Saved("hufu_state"));
			s.Run("tap SingleHuFuControl.OnClickClose");

			MapControl.Instance.DropHuFuToMap(Charm(HuFu.HuFuType.CunQianGuan), true, null);
			string shown = s.Run("wait 1", "tap HuFuStateControl#0.OnClicked", "screen");
			Assert.Contains("_name: hufu_CunQianGuan", shown);
			Assert.Contains("_detailDesc: hufu_desc_CunQianGuan", shown);
			Assert.True(SingleHuFuControl.Instance._close_btn.activeSelf);
			s.Run("tap SingleHuFuControl.OnClickUse", "wait 0.5");
			Assert.Equal(1000 * DataControl.Instance.GetHeroMaxLevel(), Gold());
			Assert.Null(MapControl.Instance._hufu_states[0].GetHuFu());
			Assert.Contains("\"hufu0_state\":-1", Saved("hufu_state"));

			// In battle: the enemy group at (5,6), reached along row 7.
			MapControl.Instance.DropHuFuToMap(Charm(HuFu.HuFuType.WuGuiLinPian), true, null);
			s.Run("wait 1");
			Assert.Contains("\"hufu0_state\":" + (int)HuFu.HuFuType.WuGuiLinPian, Saved("hufu_state"));
			s.Walk("RRRR");
			string battle = s.Run("tap TouchControl.OnTouchDown", "wait 1.5", "screen");
			Assert.Contains("BattleHuFu(Clone)/_hufu_label/_hufu_label: 乌龟鳞片", battle);

			Engine.LoadScene("Game");
			Engine.Run(1);
			HuFuStateControl[] slots = MapControl.Instance._hufu_states;
			HuFu hufu = slots[0].GetHuFu();
			Assert.Equal(HuFu.HuFuType.WuGuiLinPian, hufu._type);
			Assert.Equal("WuGuiLinPian", hufu._iconName);
			Assert.Equal(Localization.Get("hufu_WuGuiLinPian"), hufu._descname);
			Assert.Null(slots[1].GetHuFu());
			Assert.False(slots[1]._locked);
			Assert.Null(slots[3].GetHuFu());
			Assert.False(slots[3]._locked);
			Assert.True(slots[4]._locked);
		}
	}

	/// <summary>Without its price a locked slot stays locked, with a tip.</summary>
	[Fact]
	public void UnlockSlot_RefusedWithoutGold()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			string refused = s.Run("tap HuFuStateControl#3.OnClicked", "tap SingleHuFuControl.OnClickUnlock", "screen");
			Assert.Contains("tip_no_gold", refused);
			Assert.Contains("_name: ui_hufu_not_locked", refused);
			Assert.True(MapControl.Instance._hufu_states[3]._locked);
			Assert.Equal(200, Gold());
		}
	}

	/// <summary>Two stun charms in a row: the enemy group near the start, stunned once, keeps the longer stun.</summary>
	[Fact]
	public void StunCharms_OnAStunnedEnemy()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			MapControl.Instance.DropHuFuToMap(Charm(HuFu.HuFuType.FeiZao), true, null);
			MapControl.Instance.DropHuFuToMap(Charm(HuFu.HuFuType.JianGuo), true, null);
			string used = s.Run("wait 1", "tap HuFuStateControl#0.OnClicked", "tap SingleHuFuControl.OnClickUse", "wait 0.5",
				"tap HuFuStateControl#1.OnClicked", "tap SingleHuFuControl.OnClickUse", "wait 0.5");
			Assert.DoesNotContain("Exception", used);
			Assert.Null(MapControl.Instance._hufu_states[1].GetHuFu());
			MapEnemyControl enemy = HostCommands.FindActive("MapEnemyControl").Select(c => (MapEnemyControl)c).First(e => e._hufuDeBuffer.ContainsKey("Stun"));
			Assert.Equal(6, enemy._hufuDeBuffer["Stun"]._duration);
		}
	}

	// ------------------------------------------------------------------ boss arena, training ground

	/// <summary>
	/// From the village's top row: the arena keeper takes the player to the boss arena, whose boss
	/// fights at the stored boss level and is beaten in an auto battle; the way out leads back to
	/// the village; the trainer takes the player to the training ground.
	/// </summary>
	[Fact]
	public void BossArena_TrainingGround()
	{
		using (HostSession s = Village()) {
			s.Walk("UUUUU");
			s.Walk("LLL");
			string arena = s.Run("tap TouchControl.OnTouchUp", "wait 1.5", "screen");
			Assert.Contains("MapDesc: 角斗场", arena);
			Assert.Equal(new Vector2(5, 5), MapControl.Instance.GetPlayerPos());
			MapEnemyControl boss = (MapEnemyControl)HostCommands.FindActive("MapEnemyControl").Single();
			Assert.Equal(DataControl.Instance._bossLevel, boss._ememyLevel);
			Assert.False(DreamControl.Instance.InDream());

			s.Run("tap TouchControl.OnTouchUp", "wait 0.5", "tap TouchControl.OnTouchUp", "wait 1");
			Assert.True(BattleControl.Instance._battle_all.activeSelf);
			s.Run("tap BattleControl.OnClickAutoBattle", "wait 60");
			Assert.False(BattleControl.Instance._battle_all.activeSelf);
			// Beaten: the boss shrinks away.
			Assert.True(boss.transform.localScale.x < 0.01f);

			string home = s.Run("tap TouchControl.OnTouchDown", "wait 0.5", "tap TouchControl.OnTouchDown", "wait 1.5", "screen");
			Assert.Contains("MapDesc: 村庄", home);
			Assert.Equal(-100, MapControl.Instance.GetCurMapIndex());

			s.Walk("UUUUU");
			s.Walk("LLLL");
			string train = s.Run("tap TouchControl.OnTouchUp", "wait 1.5", "screen");
			Assert.Contains("MapDesc: 训练场", train);
			Assert.Equal(-1, ((MapEnemyControl)HostCommands.FindActive("MapEnemyControl").Single())._ememyLevel);
		}
	}

	// ------------------------------------------------------------------ game clear, cycles

	/// <summary>
	/// On the last floor the final boss talks, then is beaten in an auto battle: the cycle count
	/// goes up and the run is reset to floor 1. The final scene plays along the after-talk and the
	/// all-clear crawl returns to the title; the slot shows cycle 2, and the next cycle starts on
	/// floor 1 with the cycle shown, enemies 50 levels higher and the level cap lifted.
	/// </summary>
	[Fact]
	public void FinalBoss_GameClear_NextCycle()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			// The player has come down to the last floor.
			MapControl.Instance.GoToMap(2, true, true);
			s.Run("wait 1.5");
			Assert.Equal(new Vector2(5, 8), MapControl.Instance.GetPlayerPos());

			string talk = s.Run("tap TouchControl.OnTouchDown", "wait 1", "screen");
			Assert.Contains("EventDlg/Title: ev_final_char_0", talk);
			s.Run("tap EventControl.OnClickNext", "wait 1");
			Assert.True(BattleControl.Instance._battle_all.activeSelf);
			string won = s.Run("tap BattleControl.OnClickAutoBattle", "wait 60", "screen");
			Assert.False(BattleControl.Instance._battle_all.activeSelf);
			Assert.Equal(1, DataControl.Instance.GetZhoumu());
			Assert.Equal(0, DataControl.Instance._last_map_index);
			Assert.Equal(GameProgress.GuideOver, DataControl.Instance._game_progress);

			// The final scene: the player's figure gives way to it, the sword shows at the last line.
			Assert.Contains("EventDlg/Title: ev_final_after_char_0", won);
			FinalAnimControl scene = MapControl.Instance._tile_parent.GetComponentInChildren<FinalAnimControl>();
			Assert.Equal(Vector3.one, scene.transform.localScale);
			for (int i = 0; i < 11; i++) {
				s.Run("tap EventControl.OnClickNext", "wait 1");
			}
			Assert.True(scene._mojian.activeSelf);
			Assert.Contains("GuideControl/_game_all_clear_dlg [open]", s.Run("screen"));
			string title = s.Run("wait 6", "tap GuideControl.OnGameClear", "wait 1", "screen");
			Assert.Equal("Start", Engine.CurrentScene);
			Assert.Contains("SaveSlot0/_zhoumu/_zhoumu: 2", title);

			string next = s.Run("tap SaveSlotControl#0.OnClickSelect", "tap TitleControl.OnClickStart", "wait 6", "screen");
			Assert.Equal("Game", Engine.CurrentScene);
			Assert.Equal(0, MapControl.Instance.GetCurMapIndex());
			Assert.Contains("ZhoumuBg/Zhoumu: 2", next);
			Assert.Equal(10000, DataControl.Instance._maxLevel);
			MapEnemyControl enemy = (MapEnemyControl)HostCommands.FindActive("MapEnemyControl")[0];
			Assert.Equal(1 + DataControl.Instance._levelPerZhoumu, enemy._ememyLevel);
		}
	}
}
