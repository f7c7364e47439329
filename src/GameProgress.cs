/// <summary>
/// Guide stages, saved as int in "game_progress". 0 is a fresh start; from GuideOver (6) on, the
/// guide is finished.
/// </summary>
public enum GameProgress
{
	GameStart1 = 0,
	MoveGuide,
	MeetVillage,
	FirstGoToDungeon,
	FirstShowHeroInfoBtn,
	FirstShowHeroInfoDetail,
	GuideOver = 6,
	Map50Clear,
}
