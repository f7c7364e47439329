// Stand-in for the HighWind.Platform share SDK, written for this project from the game's callers (not the
// library's code). Nothing is shared; DirectShare answers at once with code 200 (the share went out).

namespace HighWind.Platform {
	public enum Platform {
		WEIXIN_CIRCLE
	}

	public class Social {
		public delegate void ShareDelegate(Platform platform, int stCode, string errorMsg);

		public static void SetPlatformShareContent(Platform platform, string title, string imagePath, string text, string url) {
		}

		public static void SetTargetUrl(string url) {
		}

		public static void DirectShare(Platform platform, string text, string imagePath, ShareDelegate callback) {
			callback(platform, 200, null);
		}
	}
}
