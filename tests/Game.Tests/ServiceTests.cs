// Tests of the outside services, through the host's scenes and the player's commands: the
// real-name check and age lock, the share for diamonds, gift cards, the rate-the-app gift, buying
// diamonds and free diamonds for an ad.
using System;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ServiceTests
{
	const string MinorId = "110101201503071248";
	const string BadChecksumId = "110101199003071234";
	const string LetterId = "11010A199003071233";
	const string LockText = "根据国家规定，为保障您的身心健康，您在此时间段不能进行游戏，请您退出游戏，好好休息！";

	static int Diamonds()
	{
		return (int)DataControl.Instance._diamond;
	}

	/// <summary>A slot chosen and the game started, with no real name given yet.</summary>
	static string StartUnverified(HostSession s)
	{
		return s.Run("tap SaveSlotControl#0.OnClickSelect", "tap TitleControl.OnClickStart", "wait 6", "screen");
	}

	// ---------------------------------------------------------------- anti-addiction

	/// <summary>The real-name notice opens after 5 s; an adult ID passes and no lock follows.</summary>
	[Fact]
	public void RealName_AdultIdPasses_NoLock()
	{
		using (HostSession s = new HostSession()) {
			Assert.Contains("UI Root/FangChenMiDlg [open]", StartUnverified(s));
			string screen = s.Run("tap ChenMiUI.ShowEditInfo", "type UIInput#0 Zhang San",
				"type UIInput#1 " + HostSession.AdultId, "tap ChenMiUI.OnClickConfirmEditInfo", "wait 1", "screen");
			Assert.Contains("填写成功", screen);
			Assert.DoesNotContain("FangChenMiDlg [open]", screen);
			Assert.DoesNotContain("ChenmiDlg [open]", s.Run("wait 12", "screen"));
			Assert.Equal(HostSession.AdultId, ChenMiDataManager.GetShenFenZheng());
			Assert.Equal("Zhang San", ChenMiDataManager.GetRealName());
		}
	}

	/// <summary>
	/// An empty field, an ID with a wrong check digit and one with a letter are refused (the birth date is not kept); a minor's ID
	/// is accepted by the server but locks the game, and confirming the lock quits.
	/// </summary>
	[Fact]
	public void RealName_EmptyAndBadIdRefused_MinorIsLockedOutAndQuits()
	{
		using (HostSession s = new HostSession()) {
			StartUnverified(s);
			string empty = s.Run("tap ChenMiUI.ShowEditInfo", "tap ChenMiUI.OnClickConfirmEditInfo", "screen");
			Assert.Contains("信息不能为空", empty);
			Assert.Contains("UI Root/EditInfoDlg [open]", empty);

			int birthday = ChenMiDataManager.GetBirthDay();
			string bad = s.Run("type UIInput#0 Li Si", "type UIInput#1 " + BadChecksumId,
				"tap ChenMiUI.OnClickConfirmEditInfo", "wait 0.5", "screen");
			Assert.Contains("请输入正确的姓名和身份证号", bad);
			Assert.Contains("UI Root/EditInfoDlg [open]", bad);
			Assert.Equal("", ChenMiDataManager.GetShenFenZheng());
			Assert.Equal(birthday, ChenMiDataManager.GetBirthDay());
			string letter = s.Run("type UIInput#1 " + LetterId, "tap ChenMiUI.OnClickConfirmEditInfo", "screen");
			Assert.DoesNotContain("Exception", letter);
			Assert.Contains("UI Root/EditInfoDlg [open]", letter);

			string minor = s.Run("type UIInput#1 " + MinorId, "tap ChenMiUI.OnClickConfirmEditInfo", "wait 0.5", "screen");
			Assert.Equal(MinorId, ChenMiDataManager.GetShenFenZheng());
			Assert.Contains("UI Root/ChenmiDlg [open]", minor);
			Assert.Contains("UI Root/ChenmiDlg/Desc: " + LockText, minor);
			Assert.Contains("blocked by UI Root/ChenmiDlg", s.Run("tap TouchControl.OnTouchOptionOpen"));

			Assert.False(Engine.QuitRequested);
			s.Run("tap Chenmi.OnConfirmClicked");
			Assert.True(Engine.QuitRequested);
		}
	}

	/// <summary>
	/// A player who gives no ID counts as a minor: the lock opens after 10 s of play. An adult's ID that the server never
	/// confirms (no answer) keeps no birth date: the game started again still locks.
	/// </summary>
	[Fact]
	public void RealName_NoIdGiven_LockAfterTenSeconds()
	{
		using (HostSession s = new HostSession()) {
			Assert.DoesNotContain("ChenmiDlg [open]", StartUnverified(s));
			string screen = s.Run("wait 5", "screen");
			Assert.Contains("UI Root/ChenmiDlg/Desc: " + LockText, screen);
			Assert.Contains("blocked by UI Root/ChenmiDlg", s.Run("tap ChenMiUI.ShowEditInfo"));
		}
		using (HostSession s = new HostSession(false)) {
			int birthday = ChenMiDataManager.GetBirthDay();
			s.NewGame();
			Assert.Equal(birthday, ChenMiDataManager.GetBirthDay());
			Engine.LoadScene("Game");
			Assert.Contains("UI Root/ChenmiDlg/Desc: " + LockText, s.Run("wait 11", "screen"));
		}
	}

	// ---------------------------------------------------------------- share for diamonds

	/// <summary>A share from the options gives 40 diamonds once a day, the date checked with the server.</summary>
	[Fact]
	public void Share_FromOptions_FortyDiamondsOnceADay()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			Assert.True(OptionControl.Instance._reddot.activeSelf);
			string first = s.Run("tap OptionControl.OnTouchOptionOpen", "tap OptionControl.OnTouchOptionWeixin", "wait 1", "screen");
			Assert.Equal(40, Diamonds());
			Assert.Contains("tip_got_diamond_40", first);
			Assert.Contains("_diamond_label: 40", first);
			Assert.False(OptionControl.Instance._reddot.activeSelf);

			s.Run("tap OptionControl.OnTouchOptionWeixin", "wait 1");
			Assert.Equal(40, Diamonds());
		}
	}

	/// <summary>The title screen's share stores the diamonds in the save; the game shows them.</summary>
	[Fact]
	public void Share_FromTitle_DiamondsInTheSave()
	{
		using (HostSession s = new HostSession()) {
			s.Run("tap TitleControl.OnClickShare", "wait 1");
			Assert.Equal(40, PlayerPrefs.GetInt("diamond", 0));
			s.NewGame();
			Assert.Equal(40, Diamonds());
		}
	}

	/// <summary>With no server to check the date, a share gives nothing and may be tried again.</summary>
	[Fact]
	public void Share_NoServer_NoDiamonds()
	{
		using (HostSession s = new HostSession(false)) {
			s.Run("tap TitleControl.OnClickShare", "wait 1");
			Assert.Equal(0, PlayerPrefs.GetInt("diamond", 0));
			Assert.True(GlobalUtils.CanGetDiamondByShare());
		}
	}

	// ---------------------------------------------------------------- gift cards

	static string Redeem(HostSession s, string code)
	{
		return s.Run("type UIInput#0 " + code, "tap OptionControl.ConfirmDuiHuan", "wait 3", "screen");
	}

	/// <summary>
	/// A card the server holds gives its diamonds once per device; a sixth-kind card's sub-code is
	/// kept in the save, so another card with that sub-code is refused here even after a restart.
	/// </summary>
	[Fact]
	public void GiftCard_HeldCardRedeemedOnce()
	{
		using (HostSession s = new HostSession()) {
			s.Server.AddCard("m2m1ABCDE", "m1");
			s.Server.AddCard("m2m6AAA07", "m6");
			s.Server.AddCard("m2m6BBB07", "m6");
			s.NewGame();
			s.PassGuide();
			s.Run("tap OptionControl.OnTouchOptionOpen", "tap OptionControl.OnClickDuiHuan");
			string ok = Redeem(s, "m2m1ABCDE");
			Assert.Contains("tip_giftcard_code_successx100", ok);
			Assert.DoesNotContain("DuiHuanDlg [open]", ok);
			Assert.Equal(100, Diamonds());

			s.Run("tap OptionControl.OnTouchOptionOpen", "tap OptionControl.OnClickDuiHuan");
			Assert.Contains("tip_giftcard_code_failed", Redeem(s, "m2m1ABCDE"));
			Assert.Equal(100, Diamonds());

			Redeem(s, "m2m6AAA07");
			Assert.Equal(200, Diamonds());
			s.Run("tap TouchControl.OnTouchOptionOpen", "tap OptionControl.OnTouchHome", "wait 0.5", "tap SaveSlotControl#0.OnClickSelect", "tap TitleControl.OnClickStart", "wait 1",
				"tap OptionControl.OnTouchOptionOpen", "tap OptionControl.OnClickDuiHuan");
			Assert.Contains("tip_giftcard_code_failed", Redeem(s, "m2m6BBB07"));
			Assert.Equal(200, Diamonds());
		}
	}

	/// <summary>An empty field sends nothing; a code of a wrong length and a card the server does not hold are refused.</summary>
	[Fact]
	public void GiftCard_EmptyShortAndUnknownRefused()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			s.Run("tap OptionControl.OnTouchOptionOpen", "tap OptionControl.OnClickDuiHuan", "tap OptionControl.ConfirmDuiHuan");
			Assert.False(OptionControl.Instance._duihuan_waiting.activeSelf);

			Assert.Contains("tip_giftcard_code_failed", Redeem(s, "abc"));
			string unknown = Redeem(s, "m2m1ZZZZZ");
			Assert.Contains("tip_giftcard_code_failed", unknown);
			Assert.Contains("UI Root/DuiHuanDlg [open]", unknown);
			Assert.Equal(0, Diamonds());
		}
	}

	// ---------------------------------------------------------------- rate-the-app gift

	/// <summary>The saved bag item that holds the name, or null.</summary>
	static string BagItemNamed(string name)
	{
		for (int i = 0; i < 20; i++) {
			string item = PlayerPrefs.GetString("slot_0_bag_item" + i, "");
			if (item.Contains("\"" + name + "\"")) {
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// After a chest opens the gift offer may follow (30 %: a seeded run where it does); closing it
	/// puts the unique item 1 in the bag and asks for a rating.
	/// </summary>
	[Fact]
	public void RateTheApp_GiftAfterAChest()
	{
		using (HostSession s = new HostSession(true, 6)) {
			s.NewGame();
			s.PassGuide();
			s.Walk("DDDDDD");
			Assert.Contains("UI Root/Utils/_req_comment_equip_dlg [open]", s.Run("wait 3", "screen"));
			Assert.True(DataControl.Instance.HasShowCommentGift());
			Assert.Null(BagItemNamed("fixed_equip_name_1"));
			string ask = s.Run("tap Utils.OnCloseReqCommentEquip", "wait 2", "screen");
			Assert.Contains("UI Root/Utils/_req_comment_dlg [open]", ask);
			Assert.DoesNotContain("_req_comment_equip_dlg [open]", ask);
			Assert.True(DataControl.Instance.HasGotCommentGift());
			Assert.NotNull(BagItemNamed("fixed_equip_name_1"));
			Assert.DoesNotContain("_req_comment_dlg [open]", s.Run("tap Utils.OnConfirmReqComment", "screen"));
		}
	}

	// ---------------------------------------------------------------- buying diamonds

	/// <summary>
	/// Too few diamonds open the purchase dialog; the payment plugin never answers, so nothing
	/// arrives until the test's own call delivers the pending item, once; a failed answer gives nothing.
	/// </summary>
	[Fact]
	public void BuyDiamonds_OnlyThePaymentAnswerDelivers()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			string store = s.Run("tap DiamondStoreControl.OnOpenDiamondStore", "tap DiamondStoreControl.OnBuyGold", "screen");
			Assert.Contains("UI Root/Utils/_buy_diamond_dlg [open]", store);
			Assert.Equal(200, (int)DataControl.Instance._gold);

			s.Run("tap Utils.OnBuyDiamond_6yuan", "wait 10");
			Assert.Equal(0, Diamonds());
			PluginManager.Instance.PayResult("failed");
			Assert.Equal(0, Diamonds());

			PluginManager.Instance.PayResult("diamond6yuan");
			string paid = s.Run("wait 0.5", "screen");
			Assert.Equal(100, Diamonds());
			Assert.Contains("tip_got_diamond_100", paid);
			Assert.Contains("_diamond_label: 100", paid);
			PluginManager.Instance.PayResult("diamond6yuan");
			Assert.Equal(100, Diamonds());
		}
	}

	/// <summary>A player without a real name counts as a minor: no purchase dialog, the real-name form instead.</summary>
	[Fact]
	public void BuyDiamonds_RefusedToAMinor()
	{
		using (HostSession s = new HostSession()) {
			string screen = s.Run("tap SaveSlotControl#0.OnClickSelect", "tap TitleControl.OnClickStart",
				"tap GuideControl.OnHideFirstRun", "tap DiamondStoreControl.OnOpenDiamondStore", "tap DiamondStoreControl.OnBuyGold", "wait 0.5", "screen");
			Assert.Contains("未成年人不能进行内购", screen);
			Assert.Contains("UI Root/EditInfoDlg [open]", screen);
			Assert.DoesNotContain("_buy_diamond_dlg [open]", screen);
		}
	}

	// ---------------------------------------------------------------- free diamonds for an ad

	/// <summary>
	/// A diamond chest offers free diamonds: the player waits for an ad that never comes; an ad that
	/// fails leaves the offer open; only the test's own ad callback pays 5 diamonds.
	/// </summary>
	[Fact]
	public void FreeDiamonds_WaitingForAnAd()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			s.Walk("DDDDRDD");
			Assert.Contains("UI Root/DiamondStoreControl/_free_diamond_dlg [open]", s.Run("wait 2", "screen"));
			DiamondStoreControl store = DiamondStoreControl.Instance;

			s.Run("tap DiamondStoreControl.OnClickFreeDiamond", "wait 10");
			Assert.True(store._free_diamond_waiting.activeSelf);
			Assert.Equal(0, Diamonds());
			Assert.DoesNotContain("blocked", s.Run("tap DiamondStoreControl.OnClickCancelWait"));
			Assert.False(store._free_diamond_waiting.activeSelf);
			Assert.True(store._free_diamond_dlg.activeSelf);
			s.Run("tap DiamondStoreControl.OnClickFreeDiamond");

			store.gameObject.SendMessage("interstitialFailedToReceiveAdEvent", "no fill", SendMessageOptions.RequireReceiver);
			string failed = s.Run("wait 0.5", "screen");
			Assert.Contains("tip_failed_get_ad", failed);
			Assert.Contains("_free_diamond_dlg [open]", failed);
			Assert.False(store._free_diamond_waiting.activeSelf);

			s.Run("tap DiamondStoreControl.OnClickFreeDiamond");
			store.gameObject.SendMessage("interstitialDidReceiveAdEvent", null, SendMessageOptions.RequireReceiver);
			Assert.Equal(5, Diamonds());
			Assert.DoesNotContain("_free_diamond_dlg [open]", s.Run("wait 0.5", "screen"));
		}
	}
}
