/*
 * Sells goods for diamonds and drives the diamond store and free-diamond dialogs. Each diamond
 * purchase follows one pattern: an optional precondition check that shows a tip and returns, then
 * DataControl.Instance.AddDiamond with a negative amount. A true result from that call is the only
 * gate for granting the goods, showing a tip, refreshing the gold and diamond labels and logging
 * an analytics purchase. Hero unlocks are split in two: OnUnlockHero_* methods choose between
 * Utils.Instance.BuyHero and the diamond path by language and _shenhe_en, while UnlockHero_*
 * methods grant the hero without charging. Opening a dialog hides the map move buttons, and
 * closing it shows them again.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class DiamondStoreControl : MonoBehaviour
{
	/// <summary>
	/// Assigned in the constructor, so it refers to the most recently constructed store.
	/// </summary>
	public static DiamondStoreControl Instance;

	public GameObject _diamond_store_dlg;
	/// <summary>
	/// These three arrays are parallel with slots 0 to 7, which map to hero indices 5, 6, 7, 9, 10,
	/// 11, 12 and 13; hero 8 has no slot.
	/// </summary>
	public GameObject[] _unlock_hero_btns;
	public GameObject[] _already_unlock_hero_btns;
	public UILabel[] _unlock_hero_prices;

	public GameObject _free_diamond_dlg;

	public UILabel _gold_count;
	public UILabel _diamond_count;

	public GameObject _free_diamond_waiting;


	public GameObject _restore_btn;

	/// <summary>
	/// The English "1" branches are taken only while this holds "1"; Start overwrites any inspector
	/// value with "0".
	/// </summary>
	public string _shenhe_en;

	public DiamondStoreControl()
	{
		Instance = this;
	}
	
	// Use this for initialization
	void Start () {
		_shenhe_en = "0";

		RefreshUnlockHeroBtnState();

		// Because _shenhe_en was set to "0" on the line above, this condition holds at this point
		// in every language. The restore button is hidden and its parent moved to local x = 100.
		if(Localization.language == "Chinese" || _shenhe_en == null || _shenhe_en == "0")
		{
			_restore_btn.SetActive(false);
			_restore_btn.transform.parent.localPosition = new Vector3(100, 0, 0);
		}
	}

	/// <summary>
	/// For each slot exactly one of the two buttons is active: the unlock button while the hero is
	/// locked, the already-unlocked button once it is unlocked.
	/// </summary>
	void RefreshUnlockHeroBtnState()
	{
		_unlock_hero_btns[0].SetActive(!DataControl.Instance._heros[5]._state._unlocked);
		_unlock_hero_btns[1].SetActive(!DataControl.Instance._heros[6]._state._unlocked);
		_unlock_hero_btns[2].SetActive(!DataControl.Instance._heros[7]._state._unlocked);
		_unlock_hero_btns[3].SetActive(!DataControl.Instance._heros[9]._state._unlocked);
		_unlock_hero_btns[4].SetActive(!DataControl.Instance._heros[10]._state._unlocked);
		_unlock_hero_btns[5].SetActive(!DataControl.Instance._heros[11]._state._unlocked);
		_unlock_hero_btns[6].SetActive(!DataControl.Instance._heros[12]._state._unlocked);
		_unlock_hero_btns[7].SetActive(!DataControl.Instance._heros[13]._state._unlocked);

		_already_unlock_hero_btns[0].SetActive(DataControl.Instance._heros[5]._state._unlocked);
		_already_unlock_hero_btns[1].SetActive(DataControl.Instance._heros[6]._state._unlocked);
		_already_unlock_hero_btns[2].SetActive(DataControl.Instance._heros[7]._state._unlocked);
		_already_unlock_hero_btns[3].SetActive(DataControl.Instance._heros[9]._state._unlocked);
		_already_unlock_hero_btns[4].SetActive(DataControl.Instance._heros[10]._state._unlocked);
		_already_unlock_hero_btns[5].SetActive(DataControl.Instance._heros[11]._state._unlocked);
		_already_unlock_hero_btns[6].SetActive(DataControl.Instance._heros[12]._state._unlocked);
		_already_unlock_hero_btns[7].SetActive(DataControl.Instance._heros[13]._state._unlocked);

		// Prices are read from the "_dollar" localization keys only for English with _shenhe_en
		// equal to "1"; every other case uses the plain keys.
		if(Localization.language == "English" && _shenhe_en != null && _shenhe_en == "1")
		{
			_unlock_hero_prices[0].text = Localization.Get("iap_daozei_price_dollar");
			_unlock_hero_prices[1].text = Localization.Get("iap_siling_price_dollar");
			_unlock_hero_prices[2].text = Localization.Get("iap_huaxian_price_dollar");
			_unlock_hero_prices[3].text = Localization.Get("iap_kuangzhan_price_dollar");
			_unlock_hero_prices[4].text = Localization.Get("iap_mifashi_price_dollar");
			_unlock_hero_prices[5].text = Localization.Get("iap_shangjin_price_dollar");
			_unlock_hero_prices[6].text = Localization.Get("iap_gongzhu_price_dollar");
			_unlock_hero_prices[7].text = Localization.Get("iap_deluyi_price_dollar");
		}
		else
		{
			_unlock_hero_prices[0].text = Localization.Get("iap_daozei_price");
			_unlock_hero_prices[1].text = Localization.Get("iap_siling_price");
			_unlock_hero_prices[2].text = Localization.Get("iap_huaxian_price");
			_unlock_hero_prices[3].text = Localization.Get("iap_kuangzhan_price");
			_unlock_hero_prices[4].text = Localization.Get("iap_mifashi_price");
			_unlock_hero_prices[5].text = Localization.Get("iap_shangjin_price");
			_unlock_hero_prices[6].text = Localization.Get("iap_gongzhu_price");
			_unlock_hero_prices[7].text = Localization.Get("iap_deluyi_price");
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	public void OnOpenDiamondStore()
	{
		RefreshGoldAndDiamond();

		TouchControl.Instance.ShowMapMoveBtns(false);
		_diamond_store_dlg.SetActive(true);
	}

	public void RefreshGoldAndDiamond()
	{
		// The null checks let this run even when the count labels are not assigned.
		if(_gold_count != null)
			_gold_count.text = DataControl.Instance._gold.ToString();
		if(_diamond_count != null)
			_diamond_count.text = DataControl.Instance._diamond.ToString();
	}

	public void OnCloseDiamondStore()
	{
		TouchControl.Instance.ShowMapMoveBtns(true);
		_diamond_store_dlg.SetActive(false);
	}

	public void OnBuyGold()
	{
		// 10 diamonds buy 10000 gold; the analytics amount of 10 matches the diamond cost.
		if(DataControl.Instance.AddDiamond(-10))
		{
			DataControl.Instance.AddGold(10000);
			Utils.Instance.ShowTip(Localization.Get("tip_got_gold"), 0);
			RefreshGoldAndDiamond();

			Umeng.GA.Buy("gold", 1, 10);
		}
	}

	public void OnBuyCunQianGuan()
	{
		// The slot check comes before charging, so no diamonds are spent when the item could not
		// be placed. This check and the 20-diamond price are shared by the item purchases that
		// follow, except the 100-diamond bell.
		if(!MapControl.Instance.HasValidHuFuSlot())
		{
			Utils.Instance.ShowTip(Localization.Get("tip_failed_no_hufu_slot"), 0);
			return;
		}

		if(DataControl.Instance.AddDiamond(-20))
		{
			// The arguments 0 and -1 are passed as they stand, the same in every item purchase.
			MapControl.Instance.AddHuFu(HuFu.SetupHuFuByType(HuFu.HuFuType.CunQianGuan), 0, -1);
			Utils.Instance.ShowTip(Localization.Get("tip_got_hufu_cunqianguan"), 0);
			RefreshGoldAndDiamond();

			Umeng.GA.Buy("cunqianguan", 1, 20);
		}
	}

	public void OnBuyTiShenMuBei()
	{
		if(!MapControl.Instance.HasValidHuFuSlot())
		{
			Utils.Instance.ShowTip(Localization.Get("tip_failed_no_hufu_slot"), 0);
			return;
		}

		if(DataControl.Instance.AddDiamond(-20))
		{
			MapControl.Instance.AddHuFu(HuFu.SetupHuFuByType(HuFu.HuFuType.TiShenMuBei), 0, -1);
			Utils.Instance.ShowTip(Localization.Get("tip_got_hufu_tishen"), 0);
			RefreshGoldAndDiamond();

			Umeng.GA.Buy("tishenmubei", 1, 20);
		}
	}

	public void OnBuyNanGuaDeng()
	{
		if(!MapControl.Instance.HasValidHuFuSlot())
		{
			Utils.Instance.ShowTip(Localization.Get("tip_failed_no_hufu_slot"), 0);
			return;
		}

		if(DataControl.Instance.AddDiamond(-20))
		{
			MapControl.Instance.AddHuFu(HuFu.SetupHuFuByType(HuFu.HuFuType.NanGuaDeng), 0, -1);
			Utils.Instance.ShowTip(Localization.Get("tip_got_hufu_nanguadeng"), 0);
			RefreshGoldAndDiamond();

			Umeng.GA.Buy("nanguadeng", 1, 20);
		}
	}

	public void OnBuyLingHunDai()
	{
		if(!MapControl.Instance.HasValidHuFuSlot())
		{
			Utils.Instance.ShowTip(Localization.Get("tip_failed_no_hufu_slot"), 0);
			return;
		}

		if(DataControl.Instance.AddDiamond(-20))
		{
			MapControl.Instance.AddHuFu(HuFu.SetupHuFuByType(HuFu.HuFuType.LingHunDai), 0, -1);
			Utils.Instance.ShowTip(Localization.Get("tip_got_hufu_linghundai"), 0);
			RefreshGoldAndDiamond();

			Umeng.GA.Buy("linghundai", 1, 20);
		}
	}

	public void OnBuyXingYunLiHe()
	{
		if(!MapControl.Instance.HasValidHuFuSlot())
		{
			Utils.Instance.ShowTip(Localization.Get("tip_failed_no_hufu_slot"), 0);
			return;
		}

		if(DataControl.Instance.AddDiamond(-20))
		{
			MapControl.Instance.AddHuFu(HuFu.SetupHuFuByType(HuFu.HuFuType.XingYunLiHe), 0, -1);
			Utils.Instance.ShowTip(Localization.Get("tip_got_hufu_lihe"), 0);
			RefreshGoldAndDiamond();

			Umeng.GA.Buy("xinyunlihe", 1, 20);
		}
	}

	public void OnBuyJinYuMao()
	{
		if(!MapControl.Instance.HasValidHuFuSlot())
		{
			Utils.Instance.ShowTip(Localization.Get("tip_failed_no_hufu_slot"), 0);
			return;
		}

		if(DataControl.Instance.AddDiamond(-20))
		{
			MapControl.Instance.AddHuFu(HuFu.SetupHuFuByType(HuFu.HuFuType.JinYuMao), 0, -1);
			Utils.Instance.ShowTip(Localization.Get("tip_got_hufu_yumao"), 0);
			RefreshGoldAndDiamond();

			Umeng.GA.Buy("jinyumao", 1, 20);
		}
	}

	public void OnBuyDuPingGuo()
	{
		if(!MapControl.Instance.HasValidHuFuSlot())
		{
			Utils.Instance.ShowTip(Localization.Get("tip_failed_no_hufu_slot"), 0);
			return;
		}

		if(DataControl.Instance.AddDiamond(-20))
		{
			MapControl.Instance.AddHuFu(HuFu.SetupHuFuByType(HuFu.HuFuType.DuPingGuo), 0, -1);
			Utils.Instance.ShowTip(Localization.Get("tip_got_hufu_pingguo"), 0);
			RefreshGoldAndDiamond();

			Umeng.GA.Buy("dupingguo", 1, 20);
		}
	}

	/// <summary>
	/// Grants hero 5 without charging; the labels are refreshed because the diamond path has
	/// already spent 50. The logged amount of 50 matches that cost.
	/// </summary>
	public void UnlockHero_DaoZei()
	{
		DataControl.Instance.UnlockHero(5);
		Utils.Instance.ShowTip(Localization.Get("tip_got_hero_daozei"), 0);
		RefreshUnlockHeroBtnState();
		RefreshGoldAndDiamond();

		Umeng.GA.Buy("daozei", 1, 50);
	}

	public void OnUnlockHero_DaoZei()
	{
		// On the BuyHero branch no diamonds are spent here; the hero is passed by its English
		// name.
		if(Localization.language == "English" && _shenhe_en != null && _shenhe_en == "1")
		{
			Utils.Instance.BuyHero("Rogue");
		}
		else
		{
			if(DataControl.Instance.AddDiamond(-50))
			{
				UnlockHero_DaoZei();
			}
		}
	}

	public void UnlockHero_SiLing()
	{
		DataControl.Instance.UnlockHero(6);
		Utils.Instance.ShowTip(Localization.Get("tip_got_hero_siling"), 0);
		RefreshUnlockHeroBtnState();
		RefreshGoldAndDiamond();

		Umeng.GA.Buy("siling", 1, 300);
	}

	/// <summary>
	/// The same two-branch pattern repeats for each hero, with diamond costs of SiLing 300, HuaXian
	/// 600, KuangZhanShi 600, MiFaShi 300, ShangJin 900, GongZhu 600 and Deluyi 900. Each cost
	/// equals the amount logged by the matching UnlockHero_* method.
	/// </summary>
	public void OnUnlockHero_SiLing()
	{
		if(Localization.language == "English" && _shenhe_en != null && _shenhe_en == "1")
		{
			Utils.Instance.BuyHero("Necromancer");
		}
		else
		{
			if(DataControl.Instance.AddDiamond(-300))
			{
				UnlockHero_SiLing();
			}
		}
	}

	public void UnlockHero_HuaXian()
	{
		DataControl.Instance.UnlockHero(7);
		Utils.Instance.ShowTip(Localization.Get("tip_got_hero_xianzi"), 0);
		RefreshUnlockHeroBtnState();
		RefreshGoldAndDiamond();

		Umeng.GA.Buy("xianzi", 1, 600);
	}

	public void OnUnlockHero_HuaXian()
	{
		if(Localization.language == "English" && _shenhe_en != null && _shenhe_en == "1")
		{
			Utils.Instance.BuyHero("Chloris");
		}
		else
		{
			if(DataControl.Instance.AddDiamond(-600))
			{
				UnlockHero_HuaXian();
			}
		}
	}

	public void OnBuyPet()
	{
		// The >= 30 test caps the map at 30 pets and runs before charging, so a full map costs
		// nothing.
		if(MapControl.Instance.GetPetList().Count >= 30)
		{
			Utils.Instance.ShowTip(Localization.Get("tip_max_pet"), 0);
			return;
		}

		if(DataControl.Instance.AddDiamond(-100))
		{
			// The argument 3 is passed to GeneratePet as it stands, and the pet is dropped onto
			// the map rather than placed in a slot.
			MapControl.Instance.DropPetToMap(Pet.GeneratePet(3), null, true);
			Utils.Instance.ShowTip(Localization.Get("tip_got_pet"), 0);
			RefreshGoldAndDiamond();

			Umeng.GA.Buy("jingling", 1, 100);
		}
	}

	public void OnBuyXingMengLingDang()
	{
		if(!MapControl.Instance.HasValidHuFuSlot())
		{
			Utils.Instance.ShowTip(Localization.Get("tip_failed_no_hufu_slot"), 0);
			return;
		}

		// This item costs 100 diamonds, five times the other slotted items.
		if(DataControl.Instance.AddDiamond(-100))
		{
			MapControl.Instance.AddHuFu(HuFu.SetupHuFuByType(HuFu.HuFuType.XingMengLingDang), 0, -1);
			Utils.Instance.ShowTip(Localization.Get("tip_got_hufu_lingdang"), 0);
			RefreshGoldAndDiamond();

			Umeng.GA.Buy("xingmenglingdang", 1, 100);
		}
	}

	public void UnlockHero_KuangZhanShi()
	{
		// Hero 9 sits in button slot 3, since index 8 has no store slot.
		DataControl.Instance.UnlockHero(9);
		Utils.Instance.ShowTip(Localization.Get("tip_got_hero_kuangzhanshi"), 0);
		RefreshUnlockHeroBtnState();
		RefreshGoldAndDiamond();

		Umeng.GA.Buy("kuangzhanshi", 1, 600);
	}

	public void OnUnlockHero_KuangZhanShi()
	{
		if(Localization.language == "English" && _shenhe_en != null && _shenhe_en == "1")
		{
			Utils.Instance.BuyHero("Berserker");
		}
		else
		{
			if(DataControl.Instance.AddDiamond(-600))
			{
				UnlockHero_KuangZhanShi();
			}
		}
	}

	public void UnlockHero_MiFaShi()
	{
		DataControl.Instance.UnlockHero(10);
		Utils.Instance.ShowTip(Localization.Get("tip_got_hero_mifashi"), 0);
		RefreshUnlockHeroBtnState();
		RefreshGoldAndDiamond();

		Umeng.GA.Buy("mifashi", 1, 300);
	}

	public void OnUnlockHero_MiFaShi()
	{
		if(Localization.language == "English" && _shenhe_en != null && _shenhe_en == "1")
		{
			Utils.Instance.BuyHero("Mage");
		}
		else
		{
			if(DataControl.Instance.AddDiamond(-300))
			{
				UnlockHero_MiFaShi();
			}
		}
	}

	public void UnlockHero_ShangJin()
	{
		DataControl.Instance.UnlockHero(11);
		Utils.Instance.ShowTip(Localization.Get("tip_got_hero_shangjin"), 0);
		RefreshUnlockHeroBtnState();
		RefreshGoldAndDiamond();

		Umeng.GA.Buy("shangjinlieren", 1, 900);
	}

	/// <summary>
	/// This method calls UnlockHero_ShangJin, which unlocks hero 11 and logs "shangjinlieren".
	/// </summary>
	public void OnUnlockHero_ShangJinLieRen()
	{
		if(Localization.language == "English" && _shenhe_en != null && _shenhe_en == "1")
		{
			Utils.Instance.BuyHero("BountyHunter");
		}
		else
		{
			if(DataControl.Instance.AddDiamond(-900))
			{
				UnlockHero_ShangJin();
			}
		}
	}

	public void UnlockHero_GongZhu()
	{
		DataControl.Instance.UnlockHero(12);
		Utils.Instance.ShowTip(Localization.Get("tip_got_hero_gongzhu"), 0);
		RefreshUnlockHeroBtnState();
		RefreshGoldAndDiamond();

		Umeng.GA.Buy("gongzhu", 1, 600);
	}

	public void OnUnlockHero_GongZhu()
	{
		if(Localization.language == "English" && _shenhe_en != null && _shenhe_en == "1")
		{
			Utils.Instance.BuyHero("Princess");
		}
		else
		{
			if(DataControl.Instance.AddDiamond(-600))
			{
				UnlockHero_GongZhu();
			}
		}
	}

	public void UnlockHero_Deluyi()
	{
		DataControl.Instance.UnlockHero(13);
		Utils.Instance.ShowTip(Localization.Get("tip_got_hero_deluyi"), 0);
		RefreshUnlockHeroBtnState();
		RefreshGoldAndDiamond();

		Umeng.GA.Buy("deluyi", 1, 900);
	}

	public void OnUnlockHero_Deluyi()
	{
		if(Localization.language == "English" && _shenhe_en != null && _shenhe_en == "1")
		{
			Utils.Instance.BuyHero("Druid");
		}
		else
		{
			if(DataControl.Instance.AddDiamond(-900))
			{
				UnlockHero_Deluyi();
			}
		}
	}

	/// <summary>
	/// Hides the map move buttons while the dialog is open; OnClickCloseFreeDiamond and the success
	/// handlers show them again.
	/// </summary>
	public void ShowFreeDiamondDlg()
	{
		_free_diamond_dlg.SetActive(true);
		
		TouchControl.Instance.ShowMapMoveBtns(false);
	}
	
	public void OnClickCloseFreeDiamond()
	{
		_free_diamond_dlg.SetActive(false);
		
		TouchControl.Instance.ShowMapMoveBtns(true);
	}
	
	public void OnClickNeverShowFreeDiamond()
	{
		_free_diamond_dlg.SetActive(false);
		
		// Unlike plain closing, this also stores a flag in DataControl so the choice is kept.
		DataControl.Instance.SetNeverShowFreeDiamond(true);
		
		TouchControl.Instance.ShowMapMoveBtns(true);
	}
	
	/// <summary>
	/// Only shows the waiting overlay. It is hidden again by the interstitial handlers below or by
	/// OnClickCancelWait.
	/// </summary>
	public void OnClickFreeDiamond()
	{
		_free_diamond_waiting.SetActive(true);
		TouchControl.Instance.ShowMapMoveBtns(false);
	}
	
	/// <summary>
	/// The banner handlers only log, so diamonds and dialogs are unaffected.
	/// </summary>
	void adViewDidReceiveAdEvent()
		
	{
		
		UnityEngine.Debug.Log("adViewDidReceiveAdEvent");

	}
	
	void adViewFailedToReceiveAdEvent(string error)
		
	{
		
		UnityEngine.Debug.Log("adViewFailedToReceiveAdEvent: " + error);

	}
	
	/// <summary>
	/// On success the handler records two analytics events, adds 5 diamonds, closes both the
	/// waiting overlay and the dialog, and shows the map move buttons again.
	/// </summary>
	void interstitialDidReceiveAdEvent()
		
	{
		
		UnityEngine.Debug.Log("interstitialDidReceiveAdEvent");
		Umeng.Analytics.Event("AD_Display");
		Umeng.Analytics.Event("AD_Display_Admob");
		DataControl.Instance.AddDiamond(5);
		_free_diamond_waiting.SetActive(false);
		_free_diamond_dlg.SetActive(false);
		
		TouchControl.Instance.ShowMapMoveBtns(true);
	}
	
	/// <summary>
	/// On failure only the waiting overlay is hidden, so the free-diamond dialog stays open with
	/// the map move buttons still hidden.
	/// </summary>
	void interstitialFailedToReceiveAdEvent(string error)
		
	{
		
		UnityEngine.Debug.Log("interstitialFailedToReceiveAdEvent: " + error);

		_free_diamond_waiting.SetActive(false);
		
		Utils.Instance.ShowTip(Localization.Get("tip_failed_get_ad"), 0);
		
	}
	
	/// <summary>
	/// Same reward flow as the other success handler; only the logged text and second event name
	/// differ.
	/// </summary>
	void interstitialDidReceiveAdEvent_GDT()
	{
		UnityEngine.Debug.Log("interstitialDidReceiveAdEvent_GDT");
		Umeng.Analytics.Event("AD_Display");
		Umeng.Analytics.Event("AD_Display_GDT");
		DataControl.Instance.AddDiamond(5);
		_free_diamond_waiting.SetActive(false);
		_free_diamond_dlg.SetActive(false);
		
		TouchControl.Instance.ShowMapMoveBtns(true);
	}
	
	/// <summary>
	/// Same failure handling as above, but no error text is received or logged.
	/// </summary>
	void interstitialFailedToReceiveAdEvent_GDT()
	{
		UnityEngine.Debug.Log("interstitialFailedToReceiveAdEvent_GDT: ");
		
		Utils.Instance.ShowTip(Localization.Get("tip_failed_get_ad"), 0);
		_free_diamond_waiting.SetActive(false);
	}
	
	/// <summary>
	/// Cancelling only hides the overlay; the free-diamond dialog stays open until it is closed.
	/// </summary>
	public void OnClickCancelWait()
	{
		_free_diamond_waiting.SetActive(false);
	}
}
