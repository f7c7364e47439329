// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs, written for this project from the game's
// callers (not the library's code). Values are kept in PlayerPrefs under the same keys, not encrypted.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes {
	public static class ObscuredPrefs {
		public static int GetInt(string key, int defaultValue) {
			return PlayerPrefs.GetInt(key, defaultValue);
		}

		public static void SetInt(string key, int value) {
			PlayerPrefs.SetInt(key, value);
		}

		public static string GetString(string key, string defaultValue) {
			return PlayerPrefs.GetString(key, defaultValue);
		}

		public static void SetString(string key, string value) {
			PlayerPrefs.SetString(key, value);
		}

		public static bool HasKey(string key) {
			return PlayerPrefs.HasKey(key);
		}

		public static void DeleteKey(string key) {
			PlayerPrefs.DeleteKey(key);
		}
	}
}
