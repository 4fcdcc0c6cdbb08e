/*
 * Holds progress milestone rows with a gacha id and reward items, plus extension methods that step
 * a GameProgress to its neighbour in enum order. Both lazily cache Enum.GetValues, which lists
 * values sorted by number, and return None past either end.
 */
using System;

namespace Machikoro {
	[Serializable]
	public class GameProgressData {
		public int Id;
		public string Id2;
		public int GachaId;
		public GameProgress Progress;
		public RewardData[] Items;
	}

	public static class GameProgressExtension {
		static GameProgress[] values;
		// ※GameProgressはPlayerProgressのシリアライズに関係しているので、Enum値を変えてはいけない。

		public static GameProgress PrevProgress(this GameProgress progress) {
			if (values == null) {
				values = Enum.GetValues (typeof(GameProgress)) as GameProgress[];
			}
			// For the first defined value idx is 0, so None is returned.
			var idx = Array.IndexOf (values, progress);
			if (idx > 0) {
				return values [idx - 1];
			} else {
				return GameProgress.None;
			}
		}

		public static GameProgress NextProgress(this GameProgress progress) {
			if (values == null) {
				values = Enum.GetValues (typeof(GameProgress)) as GameProgress[];
			}
			// An undefined value gives index -1, so the next step is the first defined value.
			var idx = Array.IndexOf (values, progress);
			if (idx + 1 < values.Length) {
				return values [idx + 1];
			} else {
				return GameProgress.None;
			}
		}
	}
}
