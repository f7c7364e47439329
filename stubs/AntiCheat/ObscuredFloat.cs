// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat, written for this project from the game's
// callers (not the library's code). A plain float: nothing is hidden in memory.

namespace CodeStage.AntiCheat.ObscuredTypes {
	public struct ObscuredFloat {
		float value;

		ObscuredFloat(float v) {
			value = v;
		}

		public static implicit operator ObscuredFloat(float v) {
			return new ObscuredFloat(v);
		}

		public static implicit operator float(ObscuredFloat o) {
			return o.value;
		}

		public override string ToString() {
			return value.ToString();
		}
	}
}
