/// <summary>
/// One value per Guard_* template, in the order of GuardianSpiritTemplate.GetTemplate. Saved as int
/// and picked at random by GuardianSpirit.Generat, so the values run 0..count-1 with no gaps.
/// </summary>
public enum GuardianSpiritType
{
	Shouyuzhifeng,
	Jugui,
	Moya,
	Pofazhihuang,
	Molong,
	Duoluotianshi,
	Sishenshizhe,
	Heiwushi,
	Heianqishi,
	Bianyileiniao,
	Juxiongguai,
	Jumang,
	Shamojuxie,
	Shamoduxie,
	Shamoguaiying,
	Shamoyelang,
	Bianfu,
	Duxie,
	Zhizhu,
	Hedaolaoshu,
	Mofaguaiyu,
	Mobang,
	Moman,
}
