/*
 * Holds static tables of falling-line patterns and colours, built once in the static constructor.
 * Each fallingPatterns entry is an ArrayList of rows, and each row is an ArrayList wrapping one
 * int array; new int[1] holds a single zero. GetPatternColor reads colorPatterns and can shift the
 * higher indices.
 */
using System.Collections;
using UnityEngine;

using Random = UnityEngine.Random;

public class FallingPatterns {
	public static ArrayList fallingPatterns;
	public static ArrayList colorPatterns;

	public const int COLOR_REVERSE_OFFSET = 3;

	static FallingPatterns () {
		fallingPatterns = new ArrayList {
			new ArrayList {
				new ArrayList { new int[1] }
			},
			new ArrayList {
				new ArrayList { new int[1] },
				new ArrayList { new int[1] }
			},
			new ArrayList {
				new ArrayList { new int[1] },
				new ArrayList { new int[1] },
				new ArrayList { new int[1] }
			},
			new ArrayList {
				new ArrayList { new int[1] },
				new ArrayList { new int[1] },
				new ArrayList { new int[1] },
				new ArrayList { new int[1] }
			},

			new ArrayList {
				new ArrayList { new [] {0,1 } }
			},
			new ArrayList {
				new ArrayList { new [] {0,1 } },
				new ArrayList { new [] {0,1 } }
			},
			new ArrayList {
				new ArrayList { new [] {0,1 } },
				new ArrayList { new int[1] }
			},
			new ArrayList {
				new ArrayList { new [] {0,1,2 } }
			},


			new ArrayList {
				new ArrayList { new int[1] },
				new ArrayList { new [] {0,1 } },
				new ArrayList { new int[1] }
			},
			new ArrayList {
				new ArrayList { new [] {0,1,2} },
				new ArrayList { new [] {1} }
			},
			new ArrayList {
				new ArrayList { new int[1] },
				new ArrayList { new [] {0,1} },
				new ArrayList { new [] {1}}
			},
			new ArrayList {
				new ArrayList { new int[1] },
				new ArrayList { new int[1] },
				new ArrayList { new [] {0,1}}
			}


		};

		// Fifteen Color32 values, stored boxed; GetPatternColor unboxes them as Color32 before
		// they widen to Color.
		colorPatterns = new ArrayList {
			ColorUtils.ToColor (0xB3E9FF),
			ColorUtils.ToColor (0x21EDFF),
			ColorUtils.ToColor (0xCEFF33),
			ColorUtils.ToColor (0x9AFFE6),
			ColorUtils.ToColor (0xA7FF8F),
			ColorUtils.ToColor (0x95FF5D),
			ColorUtils.ToColor (0xDAEB16),
			ColorUtils.ToColor (0xFFC4B1),


			ColorUtils.ToColor (0xFF405C),
			ColorUtils.ToColor (0xFF684B),
			ColorUtils.ToColor (0xFF6A6F),
			ColorUtils.ToColor (0xFF3C40),
			ColorUtils.ToColor (0xFFB9FF),
			ColorUtils.ToColor (0xFE5FFF),
			ColorUtils.ToColor (0xD764FF),
		};

	}

	public static Color GetPatternColor(int index, bool reverse) {
		// With reverse set, indices 9 and above move up by three, so 10 reads entry 13. Since
		// there are fifteen entries, a reversed index must stay at or below 11.
		if (index >= 9 && reverse) {
			index += COLOR_REVERSE_OFFSET;
		}

		return (Color32) colorPatterns [index];
	}

}
