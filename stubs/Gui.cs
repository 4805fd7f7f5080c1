// Stand-in for Unity 3's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin): nothing is painted;
// each frame records what was drawn, and a queued tap is taken by the first button drawn under it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class GUISkin : Object { }

	public class GUIStyle
	{
		public string name;
		public static implicit operator GUIStyle(string name) { return new GUIStyle { name = name }; }
	}

	/// <summary>One thing drawn in a frame: its kind, its rect on the screen and its text or texture name.</summary>
	public class Drawn
	{
		public string kind;
		public Rect rect;
		public string text;
		public override string ToString() { return string.Format("{0} \"{1}\" {2}", kind, text, rect); }
	}

	public static class GUI
	{
		internal static List<Drawn> drawing = new List<Drawn>();
		internal static List<Drawn> drawn = new List<Drawn>();
		internal static Vector2? tap;

		public static GUISkin skin { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		internal static void BeginFrame() { drawing = new List<Drawn>(); }
		internal static void EndFrame()
		{
			drawn = drawing;
			tap = null;
		}

		static Rect ToScreen(Rect r)
		{
			Matrix4x4 m = matrix;
			return new Rect(r.x * m.m00 + m.m03, r.y * m.m11 + m.m13, r.width * m.m00, r.height * m.m11);
		}

		static void Record(string kind, Rect r, string text)
		{
			drawing.Add(new Drawn { kind = kind, rect = ToScreen(r), text = text ?? "" });
		}

		static string Name(Texture t) { return t ? t.name : ""; }

		internal static bool Press(Rect r, string text)
		{
			Record("button", r, text);
			Rect s = ToScreen(r);
			if (tap.HasValue && s.Contains(tap.Value)) {
				tap = null;
				return true;
			}
			return false;
		}

		public static bool Button(Rect r, string text) { return Press(r, text); }
		public static bool Button(Rect r, string text, GUIStyle style) { return Press(r, text); }
		public static bool Button(Rect r, Texture image) { return Press(r, Name(image)); }
		public static bool Button(Rect r, Texture image, GUIStyle style) { return Press(r, Name(image)); }
		public static void Label(Rect r, string text) { Record("label", r, text); }
		public static void Label(Rect r, string text, GUIStyle style) { Record("label", r, text); }
		public static void Label(Rect r, Texture image, GUIStyle style) { Record("texture", r, Name(image)); }
		public static void DrawTexture(Rect r, Texture image) { Record("texture", r, Name(image)); }
		public static void DrawTexture(Rect r, Texture image, ScaleMode mode) { Record("texture", r, Name(image)); }
	}

	public class GUILayoutOption
	{
		internal float maxWidth, maxHeight;
	}

	/// <summary>A plain fixed-size layout: rows of 60 stacked down an area, 20 for a flexible space.</summary>
	public static class GUILayout
	{
		const float HEIGHT = 60, SPACE = 4, FLEXIBLE = 20;
		static Rect area;
		static float y, x, rowHeight;
		static bool horizontal;

		public static GUILayoutOption MaxWidth(float w) { return new GUILayoutOption { maxWidth = w }; }
		public static GUILayoutOption MaxHeight(float h) { return new GUILayoutOption { maxHeight = h }; }

		public static void BeginArea(Rect r)
		{
			area = r;
			y = r.y;
		}
		public static void EndArea() { }

		public static void BeginHorizontal()
		{
			horizontal = true;
			x = area.x;
			rowHeight = 0;
		}
		public static void EndHorizontal()
		{
			horizontal = false;
			y += rowHeight + SPACE;
		}

		public static void FlexibleSpace()
		{
			if (!horizontal) {
				y += FLEXIBLE;
			}
		}

		static Rect Next(GUILayoutOption[] options)
		{
			float w = horizontal ? area.width * 0.75f : area.width, h = HEIGHT;
			foreach (GUILayoutOption o in options) {
				if (o.maxWidth > 0) {
					w = Mathf.Min(w, o.maxWidth);
				}
				if (o.maxHeight > 0) {
					h = Mathf.Min(h, o.maxHeight);
				}
			}
			if (horizontal) {
				Rect r = new Rect(x, y, w, h);
				x += w + SPACE;
				rowHeight = Mathf.Max(rowHeight, h);
				return r;
			}
			Rect v = new Rect(area.x, y, w, h);
			y += h + SPACE;
			return v;
		}

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Press(Next(options), text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Press(Next(options), text); }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return GUI.Press(Next(options), image ? image.name : ""); }
	}
}
