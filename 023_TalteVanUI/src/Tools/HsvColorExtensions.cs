/*
 * Conversions between System.Drawing colors and HsvColor, plus helpers that change one HSV
 * component by converting to HSV and back.
 */
using System;
using System.Drawing;

namespace TalteVan.UI.Tools
{
	public static class HsvColorExtensions
	{
		public static HsvColor ToHsvColor(this Color color)
		{
			var r = color.R / 255.0;
			var g = color.G / 255.0;
			var b = color.B / 255.0;
			var min = Math.Min(r, Math.Min(g, b));
			var max = Math.Max(r, Math.Max(g, b));
			var v = max;
			double s = 0;
			double h = 0;
			if (max != min)
			{
				// Saturation uses the HSV formula (max - min) / max, and the stored value is
				// the HSV max; e.g. pure red gives s = 1, v = 1.
				s = (max - min) / max;

				// Hue sector follows the largest channel, checked red, then green, then blue; e.g.
				// magenta (1,0,1) takes the red branch: (0-1)/1 = -1, times 60 is -60, which is
				// wrapped below to 300.
				if (max == r)
				{
					h = (g - b)/(max - min);
				}
				else if (max == g)
				{
					h = 2 + (b - r)/(max - min);
				}
				else
				{
					h = 4 + (r - g)/(max - min);
				}

				h *= 60;

				if (h < 0)
				{
					h += 360;
				}
			}

			return new HsvColor(h, s, v);
		}

		public static Color ToColor(this HsvColor hsvColor)
		{
			var hueOverSixty = Math.Floor(hsvColor.Hue/60.0);
			// Mod 6 maps a hue of exactly 360 back to sector 0, the same as hue 0.
			var hi = Convert.ToInt32(hueOverSixty)%6;
			var f = hsvColor.Hue/60.0 - Math.Floor(hsvColor.Hue/60.0);

			var p = hsvColor.Value*255.0;
			var v = Convert.ToInt32(p);
			var w = Convert.ToInt32(p*(1 - hsvColor.Saturation));
			var q = Convert.ToInt32(p*(1 - f*hsvColor.Saturation));
			var t = Convert.ToInt32(p*(1 - (1 - f)*hsvColor.Saturation));

			// Each sector orders the channels differently; e.g. hue 300, s 1, v 1 gives sector 5
			// and f 0, so FromArgb(255, 0, 255).
			if (hi == 0)
				return Color.FromArgb(v, t, w);
			if (hi == 1)
				return Color.FromArgb(q, v, w);
			if (hi == 2)
				return Color.FromArgb(w, v, t);
			if (hi == 3)
				return Color.FromArgb(w, q, v);
			return hi == 4 ? Color.FromArgb(t, w, v) : Color.FromArgb(v, w, q);
		}

		public static Color WithValue(this Color color, double value)
		{
			var hsvColor = color.ToHsvColor();
			return new HsvColor(hsvColor.Hue, hsvColor.Saturation, value).ToColor();
		}

		public static Color WithSaturation(this Color color, double saturation)
		{
			var hsvColor = color.ToHsvColor();
			return new HsvColor(hsvColor.Hue, saturation, hsvColor.Value).ToColor();
		}

		public static double GetValue(this Color color)
		{
			return color.ToHsvColor().Value;
		}

		public static Color WithFactorValue(this Color color, double factor)
		{
			// Factor 1 returns the input itself without the HSV round trip; other factors clamp
			// value at 1, e.g. 0.8 × 1.5 = 1.2 becomes 1.
			return factor == 1.0 ? color : color.WithValue(Math.Min(1.0, color.GetValue()*factor));
		}
	}
}
