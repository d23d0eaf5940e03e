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
		int index = UnityEngine.Random.Range (0, ColorUtils.colorThemePatterns.Count/3);
		for (int i = 0; i < colorFrom.Length; i++) {
			colorFrom[i] = (Color)(Color32)ColorUtils.colorThemePatterns [3*index + i];
		} 
		colorFrom [2].a = alpha;
		index = UnityEngine.Random.Range (0, ColorUtils.colorThemePatterns.Count/3);
		for (int i = 0; i < colorTo.Length; i++) {
			colorTo[i] = (Color)(Color32)ColorUtils.colorThemePatterns [3*index + i];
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
				colorTo[i] = (Color)(Color32)ColorUtils.colorThemePatterns [3*index + i];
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
