using UnityEngine;

/// <summary>
/// A charm held in one of the six charm slots. It carries only its type and texts; every effect is
/// implemented where the charm is checked (MapControl.UseHuFu, HasHufu callers).
/// </summary>
public class HuFu : ItemBase {

	public HuFuType _type;
	public string _detailDesc;

	/// <summary>
	/// Saved as int in "hufu_state", so the order must not change.
	/// </summary>
	public enum HuFuType
	{
		AoFaZhiShu,
		CunQianGuan,
		DuPingGuo,
		DuanDi,
		FeiZao,
		FengBaoZhiQiu,
		HuPo,
		HuiFuYaoJi,
		JianGuo,
		JinYaoShi,
		JinYuMao,
		LieBaoDiaoXiang,
		LingHunDai,
		LongXueZhuiShi,
		MoFaGuoZhi,
		MoFaPing,
		NanGuaDeng,
		NengLiangPing,
		ShengMingLvYe,
		TiShenMuBei,
		WoNiuKe,
		WuGuiLinPian,
		XingMengLingDang,
		XingYunLiHe,
		XingYunSaiZi,
		YanDou,
		YangPiJuan,
		YeNiuJiao,
		YuanGuXueShi,
		YuanGuYouChong,
		ZhanGu,
		ZhenShiZhiTong,
	}

	/// <summary>
	/// Name and text keys and the icon ("HuFu/" + _iconName) all follow the type's name, so they
	/// follow the current localization.
	/// </summary>
	public static HuFu SetupHuFuByType(HuFuType type)
	{
		HuFu hufu = new HuFu();
		hufu._type = type;
		hufu._iconName = type.ToString();
		hufu._descname = Localization.Get("hufu_" + type);
		hufu._detailDesc = Localization.Get("hufu_desc_" + type);
		return hufu;
	}

	/// <summary>
	/// Rebuilds a charm from the int saved in "hufu_state".
	/// </summary>
	public static HuFu Load(int type)
	{
		return SetupHuFuByType((HuFuType)type);
	}
}
