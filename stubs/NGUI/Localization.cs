// Stand-in for NGUI's Localization, written for this project from the game's callers (not the library's code).
// The game's text tables are assets that are not here, so Get returns the key itself.

public static class Localization {
	// The game compares this with "English" and "Chinese"; a Chinese-market build starts in Chinese.
	public static string language = "Chinese";

	public static string Get(string key) {
		return key;
	}
}
