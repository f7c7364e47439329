// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredInt, written for this project from the game's callers
// (not the library's code). A plain int: nothing is hidden in memory.

namespace CodeStage.AntiCheat.ObscuredTypes {
	public struct ObscuredInt {
		int value;

		ObscuredInt(int v) {
			value = v;
		}

		public static implicit operator ObscuredInt(int v) {
			return new ObscuredInt(v);
		}

		public static implicit operator int(ObscuredInt o) {
			return o.value;
		}

		public static ObscuredInt operator ++(ObscuredInt o) {
			return new ObscuredInt(o.value + 1);
		}

		public static ObscuredInt operator --(ObscuredInt o) {
			return new ObscuredInt(o.value - 1);
		}

		public override string ToString() {
			return value.ToString();
		}

		public string ToString(string format) {
			return value.ToString(format);
		}
	}
}
