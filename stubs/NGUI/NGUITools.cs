// Stand-in for NGUI's NGUITools, written for this project from the game's callers (not the library's code).

public static class NGUITools {
	public static float soundVolume = 1f;
}
