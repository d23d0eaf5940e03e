/*
 * Converts colours between RGB and HSL and builds colour sequences by interpolation. StackColor
 * holds hue, saturation, lightness and alpha, each in 0..1, and converts implicitly to and from
 * Color through ColorUtils. StackColorHandler fades between random colours in 16-step runs, and
 * ThemeColorHandler fades between three-colour themes from colorThemePatterns over 1500 steps.
 */
using System;

using UnityEngine;

[Serializable]
public struct StackColor
{
	public float h;
	public float s;
	public float l;
	public float a;

	public StackColor(float h, float s, float l, float a = 1.0f)
	{
		this.h = h;
		this.s = s;
		this.l = l;
		this.a = a;
	}

	public StackColor (Color c) {
		StackColor converted = ColorUtils.FromColor(c);
		this.h = converted.h;
		this.s = converted.s;
		this.l = converted.l;
		this.a = converted.a;
	}

	public static implicit operator StackColor(Color src)
	{
		return ColorUtils.FromColor(src);
	}

	public static implicit operator Color(StackColor src)
	{
		return ColorUtils.ToColor(src);
	}
}

public class StackColorHandler {
	public Color colorFrom;
	public Color colorTo;

	Color lastColor;

	int count;

	int stepColor = 16;

	bool reverse;

	public StackColorHandler () {
		colorFrom = ColorUtils.GetRandomColor ();
		colorTo = ColorUtils.GetRandomColor ();
	}

	public Color GetNextColor () {
		// On every 16th call the old target becomes the start and a new random target is drawn. t
		// = (count % 16) / 15 then runs 0, 1/15 ... 1, so the last call of a run returns colorTo
		// exactly.
		if (count % stepColor == 0) {
			colorFrom = colorTo;
			colorTo = ColorUtils.GetRandomColor ();
		}
			
		Color c = Color.Lerp (colorFrom, colorTo, ((count % stepColor) / ((float)stepColor-1)));

		count++;

		return c;
	}
}

public class ThemeColorHandler {
	Color[] colorFrom = new Color[3];
	Color[] colorTo = new Color[3];

	int count;

	int stepColor = 1500;

	float alpha = 0.6705f;


	public ThemeColorHandler () {
		// Random.Range with ints excludes the top, so with four triples index is 0..3 and reads
		// entries 3*index to 3*index+2.
		int index = UnityEngine.Random.Range (0, ColorUtils.colorThemePatterns.Count/3);
		for (int i = 0; i < colorFrom.Length; i++) {
			colorFrom[i] = (Color32)ColorUtils.colorThemePatterns [3*index + i];
		} 
		// Only the third colour of a theme gets the 0.6705 alpha, and the first two stay opaque.
		colorFrom [2].a = alpha;
		index = UnityEngine.Random.Range (0, ColorUtils.colorThemePatterns.Count/3);
		for (int i = 0; i < colorTo.Length; i++) {
			colorTo[i] = (Color32)ColorUtils.colorThemePatterns [3*index + i];
		} 
		colorTo[2].a = alpha;
	}

	public Color[] GetNextColor () {
		if (count % stepColor == 0) {
			int index = UnityEngine.Random.Range (0, ColorUtils.colorThemePatterns.Count/3);
			for (int i = 0; i < colorFrom.Length; i++) {
				colorFrom[i] = colorTo[i];
			} 
			for (int i = 0; i < colorTo.Length; i++) {
				colorTo[i] = (Color32)ColorUtils.colorThemePatterns [3*index + i];
			} 
			colorTo [2].a = alpha;
		}

		Color[] c = new Color[3];
		for (int i = 0; i < colorTo.Length; i++) {
			c[i] = Color.Lerp (colorFrom[i], colorTo[i], ((count % stepColor) / ((float)stepColor-1)));
		}

		count++;

		return c;
	}
}

public class ColorUtils {
	// Triples of top, bottom and third colour, one a theme.
	public static System.Collections.ArrayList colorThemePatterns = new System.Collections.ArrayList {
		ToColor (0xFF7E5F), ToColor (0xFEB47B), ToColor (0xFFE0C2),
		ToColor (0x2193B0), ToColor (0x6DD5ED), ToColor (0xCFF4FC),
		ToColor (0x8E2DE2), ToColor (0x4A00E0), ToColor (0xD9C2FF),
		ToColor (0x11998E), ToColor (0x38EF7D), ToColor (0xC9F8DA)
	};

	public static Color32 ToColor(int hex) {
		// Takes the low 24 bits as red, green and blue bytes with full alpha; 0x123456 gives
		// (0x12, 0x34, 0x56, 255).
		return new Color32((byte)((hex >> 16) & 0xFF), (byte)((hex >> 8) & 0xFF), (byte)(hex & 0xFF), 255);
	}

	public static StackColor FromColor(Color c) {
		float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
		float min = Mathf.Min(c.r, Mathf.Min(c.g, c.b));
		float d = max - min;
		float l = (max + min) / 2f;
		float h = 0f;
		float s = 0f;
		// Grey inputs keep hue and saturation at zero. Pure red (1,0,0) gives l 0.5, s 1 and h 0,
		// because g equals b.
		if (d > 0f) {
			s = l > 0.5f ? d / (2f - max - min) : d / (max + min);
			if (max == c.r) {
				h = (c.g - c.b) / d + (c.g < c.b ? 6f : 0f);
			} else if (max == c.g) {
				h = (c.b - c.r) / d + 2f;
			} else {
				h = (c.r - c.g) / d + 4f;
			}
			h /= 6f;
		}
		return new StackColor(h, s, l, c.a);
	}

	public static Color ToColor(StackColor c) {
		// Reverses FromColor. Pure red's HSL (0, 1, 0.5) gives q 1 and p 0, and HueToRGB then
		// yields 1, 0 and 0 for the three hue offsets.
		float q = c.l < 0.5f ? c.l * (1f + c.s) : c.l + c.s - c.l * c.s;
		float p = 2f * c.l - q;
		return new Color(HueToRGB(p, q, c.h + 1f / 3f), HueToRGB(p, q, c.h), HueToRGB(p, q, c.h - 1f / 3f), c.a);
	}

	private static float HueToRGB(float p, float q, float t) {
		// Wraps hue offsets such as h - 1/3 back into 0..1 before the piecewise segment is picked.
		t = Mathf.Repeat(t, 1f);
		if (t < 1f / 6f) {
			return p + (q - p) * 6f * t;
		}
		if (t < 0.5f) {
			return q;
		}
		if (t < 2f / 3f) {
			return p + (q - p) * (2f / 3f - t) * 6f;
		}
		return p;
	}

	public static Color GetRandomColor() {
		// Hue can take any value, saturation falls in 0.6..0.9 and lightness in 0.5..0.65; alpha
		// defaults to 1.
		return ToColor(new StackColor(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0.6f, 0.9f), UnityEngine.Random.Range(0.5f, 0.65f)));
	}
}
