// The host's stand-in for the scenes' button wiring: in Unity the scene and prefab files wire each
// button (or clickable widget) to a handler on a component. Here each line names a class, the
// object that holds the buttons (a field of the class, "Manager.field" for a field of another
// manager's Instance, or "." for the object itself), and the handlers those buttons call. A tap reaches only these, while the
// object holding the button is shown and not switched off. A button that the game switches off is named itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Maps a component and a handler name to the objects whose buttons may call that handler. The tap
/// command then keeps only the objects that are shown and switched on, before it invokes the
/// handler.
/// </summary>
public static class Buttons
{
	/// <summary>
	/// Each entry is split on single spaces. Word 0 is matched against a type's simple name. Word 1
	/// is "." for the component itself, a field name, or "Manager.field". Words 2 onward are
	/// handler names. One class may have several entries, and one handler may appear under several
	/// holders, as OnClickClose does under three ZhanglaoControl dialogs.
	/// </summary>
	static readonly string[] Wiring = {
		"AutoBattleSkillIconControl . OnClickRemove",
		"BagControl . OnTouchBag",
		"BagControl _bag_page OnTouchBagClose OnClickBag0 OnClickBag1 OnClickBag2 OnClickSortBag OnOpenBatSell",
		"BagControl _bat_sell_btns OnCloseBatSell OnClickSellAllStar1 OnClickSellAllStar2 OnClickSellAllStar3 OnClickSellAllStar4 OnClickSellAllStar5",
		"BagItemControl . OnClickItem",
		"BattleActionControl . OnSelected",
		"BattleAwardControl _award_dlg OnClickClose",
		"BattleControl _battle_all OnClickAutoBattle OnClickEscape",
		"ChenMiUI _fangchenmi_dlg ShowEditInfo CloseFangChenMi",
		"ChenMiUI _editinfo_dlg OnClickConfirmEditInfo CloseEditInfo",
		"Chenmi _dlg OnConfirmClicked",
		"DataControl _old_save_award OnGetOldSaveAward",
		"DeadControl _dead_screen OnClickResurrect OnClickRestart",
		"DiamondStoreControl . OnOpenDiamondStore",
		"DiamondStoreControl _diamond_store_dlg OnCloseDiamondStore OnBuyGold OnBuyCunQianGuan OnBuyTiShenMuBei OnBuyNanGuaDeng OnBuyLingHunDai OnBuyXingYunLiHe OnBuyJinYuMao OnBuyDuPingGuo OnBuyXingMengLingDang OnBuyPet OnUnlockHero_DaoZei OnUnlockHero_SiLing OnUnlockHero_HuaXian OnUnlockHero_KuangZhanShi OnUnlockHero_MiFaShi OnUnlockHero_ShangJinLieRen OnUnlockHero_GongZhu OnUnlockHero_Deluyi",
		"DiamondStoreControl _free_diamond_dlg OnClickFreeDiamond OnClickCloseFreeDiamond OnClickNeverShowFreeDiamond",
		"DiamondStoreControl _free_diamond_waiting OnClickCancelWait",
		"DreamControl TouchControl._dream_btn ShowGoToDreamDlg",
		"DreamControl _goto_dream_dlg ConfirmGoToDream CancelGoToDream",
		"DreamControl _dream_goto_level_dlg OnClickChooseMapLevel1 OnClickChooseMapLevel2 OnClickChooseMapLevel3 OnConfirmChooseMap",
		"DreamControl _dream_dead_wake_btn OnClickWake",
		"DreamControl _dream_dead_over_btn OnClickDead",
		"EquipmentItemControl _btn_select OnClickSelect",
		"EquipmentItemControl _btn_change OnClickChange",
		"EquipmentItemControl _btn_buy OnClickBuy",
		"EquipmentItemControl _btn_sell OnClickSell",
		"EquipmentItemControl _btn_levelup OnClickLevelUp",
		"EquipmentItemControl _btn_close OnClickClose",
		"EquipmentItemControl _lock_state OnClickLocked",
		"EventControl _event_dlg OnClickNext",
		"GuideControl _first_run OnHideFirstRun",
		"GuideControl _guide_ui OnGuideUIClose",
		"GuideControl _game_clear_dlg OnGameClear",
		"GuideControl _game_all_clear_dlg OnGameClear",
		"HeroSelectControl . OnClickSelect",
		"HeroSlotControl . OnClickHeroPos",
		"HeroStateControl . OnClickHeroIcon",
		"HireControl _hire_dlg ConfirmHire CloseHireDlg",
		"HuFuStateControl . OnClicked",
		"ItemDropControl . OnClickHuFu OnClickItem OnClickGuard OnClickPet",
		"JiTanItemControl . OnChoose OnClickItem",
		"MapBuffInfoControl _mapbuff_info_dlg CloseMapBuff",
		"MapControl . OnClickHome",
		"MapControl SingleHuFuControl._pre_btn ShowPreHuFu",
		"MapControl SingleHuFuControl._next_btn ShowNextHuFu",
		"OpenJiTanControl _jitan_dlg OnClickClose",
		"OptionControl . OnTouchOptionOpen",
		"PluginManager _quit_dlg OnClickQuit OnClickCloseQuit",
		"OptionControl _option_dlg OnTouchOptionClose OnTouchHome OnTouchControlSetting OnChangeSound OnChangeMusic OnChangeFreeDiamond OnTouchOptionWeixin OnTouchOptionComment OnClickDuiHuan",
		"OptionControl _control_choose_dlg OnChooseControl1 OnChooseControl2 OnChooseControl3 OnChooseControl4 OnTouchControlSettingClose",
		"OptionControl _duihuan_dlg ConfirmDuiHuan OnClickDuiHuanClose",
		"OptionControl _duihuan_waiting CancelDuiHuan",
		"PetStateControl . OnClicked",
		"RecoverHeroSingle . OnClickRecover",
		"SaveSlotControl . OnClickSelect",
		"SelectHeroControl _main_dlg OnClickClose",
		"SelectHeroSingleItem . OnClickHero",
		"SelectSpiritControl . SetSelected",
		"Shiming . OnConfirmClicked",
		"Shiming _confirm_panel OnClosePanelClicked",
		"ShopControl _shop_page OnTouchShopClose RefreshShopItems",
		"SingleConsumeItemControl _single_item_show_dlg OnClickUse OnClickSell OnClickClose",
		"SingleGuardControl GuardianSpiritManager._guard_btn ShowDlg",
		"SingleGuardControl _equip_btn OnClickEquip",
		"SingleGuardControl _single_guard_show_dlg OnClickSelect OnClickDrop OnClickRelease OnClickEatMohun OnClickLocked OnClickClose ShowPreGuard ShowNextGuard",
		"SingleGuardControl _equipment_slots OnClickEquipmentSlot",
		"SingleGuardControl _equipment_select_dlg HideSelectEquipmentDlg",
		"SingleHuFuControl _single_hufu_show_dlg OnClickUse OnClickDrop OnClickUnlock OnClickClose",
		"SinglePetControl _single_pet_show_dlg OnClickSetCur OnClickFeed OnClickLocked OnClickRelease OnClickFusion OnClickClose",
		"SinglePetControl _pre_btn OnClickPre",
		"SinglePetControl _next_btn OnClickNext",
		"SinglePetControl _fusion_dlg OnClickFusionConfirm OnClickFusionClose",
		"SkillItemControl . OnShowSkillInfo OnAddToAutoCastList",
		"SkillItemControl _upgrade_btn OnAddSkillLevel",
		"TeamInfoControl . OnTouchTeam",
		"TeamInfoControl _teaminfo_dlg OnTouchTeamClose ShowPre ShowNext OnClickEquipGuard OnClickReborn OnClickUseExpBook OnClickShowHeroDetail OnShowZhenXing OnClickOpenAutoCastSetting OnOpenAttrDetail",
		"TeamInfoControl _equipment_slots OnClickEquipmentSlot",
		"TeamInfoControl _equipment_select_dlg HideSelectEquipmentDlg",
		"TeamInfoControl _skill_info_dlg CloseSkillInfo",
		"TeamInfoControl _skill_info_upgrade_btn SkillInfoAddLevel",
		"TeamInfoControl _hero_detail_dlg OnClickCloseHeroDetail",
		"TeamInfoControl _auto_cast_setting_dlg OnClickCloseAutoCastSetting",
		"TeamSettingControl _teamsetting_dlg OnClickClose",
		"TitleControl . OnClickStart OnClickDelete OnClickShare",
		"TouchControl _map_move_btns OnTouchLeft OnTouchRight OnTouchUp OnTouchDown OnTouchWait",
		"TouchControl . OnTouchToturialOpen OnTouchOptionOpen",
		"TouchControl _tutorial_dlg OnTouchToturialClose",
		"TransportControl _transport_dlg OnCloseTransport",
		"TransportTargetControl . OnClickSelect",
		"UseMapItemControl . OnTouchFullHpMp",
		"Utils _buy_diamond_dlg OnBuyDiamond_1yuan OnBuyDiamond_6yuan OnBuyDiamond_18yuan OnBuyDiamond_90yuan OnCloseBuyDiamondDlg",
		"Utils _purchase_panel OnClosePurchase",
		"Utils _req_comment_equip_dlg OnCloseReqCommentEquip",
		"Utils _req_comment_dlg OnConfirmReqComment OnCloseReqComment",
		"Utils _ios6_dlg OnCloseIos6Dlg",
		"ZhanglaoControl _recover_btn_bg OnClickRecoverHero",
		"ZhanglaoControl _zhangLaoDlg OnClickResetMap OnClickClose",
		"ZhanglaoControl _resetDlg OnClickConfirmReset OnClickClose",
		"ZhanglaoControl _recoverDlg OnClickClose",
	};

	/// <summary>The objects holding the component's buttons that call the handler; none when no button does.</summary>
	public static List<GameObject> Holders(Component component, string handler)
	{
		// Duplicates are kept: when two entries for the class name the handler, each one adds its
		// holders, in Wiring order.
		List<GameObject> holders = new List<GameObject>();
		// Walks from the runtime type up through every base type, so a subclass also finds the
		// entries written for its bases. The derived type's holders come first in the list.
		for (Type type = component.GetType(); type != null; type = type.BaseType) {
			foreach (string line in Wiring) {
				// Splits each entry again on every pass, for each type in the chain.
				string[] words = line.Split(' ');
				// Array.IndexOf with start index 2 searches only the handler words, so a handler
				// spelled like the class word or the field word never matches here; the result is
				// either -1 or at least 2. Example: for BagControl and OnClickBag1, the _bag_page
				// entry has it at index 4 and matches, while "BagControl . OnTouchBag" does not.
				if (words[0] == type.Name && Array.IndexOf(words, handler, 2) >= 2) {
					// AddRange enumerates the lazy Objects sequence at this point, so the field is
					// read at the time of the call.
					holders.AddRange(Objects(component, type, words[1]));
				}
			}
		}
		// Empty when no entry names the handler, or when every named field holds null or destroyed
		// objects.
		return holders;
	}

	/// <summary>
	/// Resolves the field word of one entry to game objects. The field is read either from the
	/// component or from another manager's Instance.
	/// </summary>
	static IEnumerable<GameObject> Objects(Component component, Type type, string field)
	{
		// The owner stays the component itself unless the field word names another manager.
		object owner = component;
		int dot = field.IndexOf('.');
		// "." has its dot at index 0, so the test dot > 0 leaves it unsplit; only "Manager.field"
		// switches the owner.
		if (dot > 0) {
			// Looks up the manager type by the name as written, in the assembly that declares the
			// component's type. Its static Instance field supplies the object whose field is read.
			// For example, "TouchControl._dream_btn" reads _dream_btn from TouchControl.Instance.
			type = type.Assembly.GetType(field.Substring(0, dot));
			owner = type.GetField("Instance").GetValue(null);
			field = field.Substring(dot + 1);
		}
		// Reads the field with public and non-public instance binding, so private fields can also
		// name holders.
		object value = field == "." ? owner : type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
		// Walks a collection, such as a List of slot objects, item by item. A Component is
		// excluded even when it is enumerable, because a Transform enumerates its children and
		// would yield them instead of itself. A lone value, null included, is wrapped in a
		// one-item array.
		IEnumerable values = value is IEnumerable && !(value is Component) ? (IEnumerable)value : new[] { value };
		foreach (object v in values) {
			// The comparison runs after the cast, so it uses Unity's overloaded equality; null and
			// destroyed objects are skipped.
			if (v is GameObject && (GameObject)v != null) {
				yield return (GameObject)v;
			} else if (v is Component && (Component)v != null) {
				// A component stands for the object it is attached to. Items of any other type
				// yield nothing.
				yield return ((Component)v).gameObject;
			}
		}
	}
}
