// Stand-in for the Umeng analytics SDK (Umeng.Analytics, Umeng.GA), written for this project from the game's
// callers (not the library's code). Each call writes one log line and sends nothing.
using UnityEngine;

namespace Umeng {
	public class Analytics {
		public static void Event(string eventId) {
			Debug.Log("Umeng Event " + eventId);
		}

		public static void Event(string eventId, string label) {
			Debug.Log("Umeng Event " + eventId + " " + label);
		}
	}

	public class GA : Analytics {
		public enum PaySource {
			AppStore
		}

		public static void SetUserLevel(int level) {
			Debug.Log("Umeng SetUserLevel " + level);
		}

		public static void StartLevel(string level) {
			Debug.Log("Umeng StartLevel " + level);
		}

		public static void FinishLevel(string level) {
			Debug.Log("Umeng FinishLevel " + level);
		}

		public static void Buy(string item, int amount, double price) {
			Debug.Log("Umeng Buy " + item + " " + amount + " " + price);
		}

		public static void Pay(double cash, PaySource source, double coin) {
			Debug.Log("Umeng Pay " + cash + " " + source + " " + coin);
		}
	}
}
