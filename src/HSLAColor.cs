using UnityEngine;

/// <summary>
/// HSLAColor class. This has little to do with Master2D and provides an experimental conversion and reading function
/// to read RGBA values of textures, decode which HSL values these colors are compound of, provides graceful
/// clamping and conversion into an instance of Unity.Color. Means you can easily check the lightness of a pixel
/// and modify things depending on those values.
/// </summary>

public struct HSLAColor
{

	float h;
	float s;
	float l;
	float a;

	/// <summary>
	/// Initializes a new instance of the <see cref="HSLAColor"/> struct.
	/// </summary>
	/// <param name="hue">The hue.</param>
	/// <param name="saturation">The saturation.</param>
	/// <param name="lightness">The lightness.</param>
	/// <param name="alpha">The alpha.</param>
	public HSLAColor(float hue, float saturation, float lightness, float alpha) : this() {
		this.hue = hue;
		s = saturation;
		l = lightness;
		a = alpha;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="HSLAColor"/> struct.
	/// Converts an instance of Unity.Color into a HSL/A color representation.
	/// </summary>
	/// <param name="c">C.</param>
	public HSLAColor(Color c) {
		float max = Mathf.Max(Mathf.Max(c.r, c.g), c.b);
		float min = Mathf.Min(Mathf.Min(c.r, c.g), c.b);
		l = (max + min) * 0.5f;
		if (max == min) {
			s = 0f;
			h = 0f;
		} else {
			if (l < 0.5f) {
				s = (max - min) / (max + min);
			} else {
				s = (max - min) / (2f - max - min);
			}
			if (c.r == max) {
				h = (c.g - c.b) / (max - min);
			} else if (c.g == max) {
				h = 2f + (c.b - c.r) / (max - min);
			} else if (c.b == max) {
				h = 4f + (c.r - c.g) / (max - min);
			} else {
				h = 0.5f;
			}
			h /= 6f;
			if (h < 0f) {
				h += 1f;
			}
		}
		a = c.a;
	}

	/// <summary>
	/// Gets or sets the hue. There is a light transformation % function applied, because some
	/// peeps like to use negative values. Setting a negative hue will equal to reduce the hue by the % rest,
	/// if > 1.0 then vice versa.
	/// </summary>
	/// <value>The hue.</value>
	public float hue {
		get { return h; }
		set { h = value; h %= 1f; if (h < 0f) { h = 1f + h; } }
	}
	/// <summary>
	/// Gets or sets the saturation.
	/// </summary>
	/// <value>The saturation.</value>
	public float saturation {
		get { return s; }
		set { s = Mathf.Clamp01(value); }
	}
	/// <summary>
	/// Gets or sets the lightness.
	/// </summary>
	/// <value>The lightness.</value>
	public float lightness {
		get { return l; }
		set { l = Mathf.Clamp01(value); }
	}
	/// <summary>
	/// Gets or sets the alpha.
	/// </summary>
	/// <value>The alpha.</value>
	public float alpha {
		get { return a; }
		set { a = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// Converts a HSLAColor object into Unity.Color
	/// </summary>
	public Color ToRGB() {
		Color c = Color.black;
		if (s == 0f) {
			return new Color(l,l,l,a);
		} else {
			float t1, t2;
			if (l < 0.5f) {
				t2 = l * (1f + s);
			} else {
				t2 = (l + s) - (l * s);
			}
			t1 = 2 * l - t2;
			c.r = h + (1f/3f);
			c.g = h;
			c.b = h - (1f/3f);
			if (c.b < 0) c.b += 1;
			if (c.r > 1) c.r -= 1;
			for (int i = 0; i < 3; i++) {
				if ( (6f * c[i]) < 1f ) {
					c[i] = t1 + (t2 - t1) * 6f * c[i];
				} else if ((2f * c[i]) < 1f) {
					c[i] = t2;
				} else if ((3f * c[i]) < 2f) {
					c[i] = t1 + (t2 - t1) * ((2f/3f) - c[i]) * 6f;
				} else {
					c[i] = t1;
				}
			}
			c.a = a;
		}
		return c;
	}

}
