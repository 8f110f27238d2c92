// Stand-in for Unity's canvas objects (Canvas, CanvasGroup, CanvasRenderer, RectTransformUtility, TextGenerator).
// Values are kept; the layout is a plain fixed-width text layout.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public float scaleFactor = 1f;
		/// <summary>
		/// Does nothing in this stub, whereas Unity's ForceUpdateCanvases rebuilds pending canvas
		/// layouts and graphics at once.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true, ignoreParentGroups;
	}

	public class CanvasRenderer : Component
	{
		float m_Alpha = 1f;
		Color m_Color = Color.white;
		public void SetAlpha(float alpha) { m_Alpha = alpha; }
		public Color GetColor() { return m_Color; }
		public void SetColor(Color color) { m_Color = color; }
	}

	public struct UIVertex
	{
		public Vector3 position, normal;
		public Color32 color;
	}

	public struct UILineInfo
	{
		public int startCharIdx;
		public float height, topY;
	}

	public struct UICharInfo
	{
		public Vector2 cursorPos;
		public float charWidth;
	}

	/// <summary>A fixed-width layout: each character is half the font size wide, four vertices each, lines wrap at the rect's width.</summary>
	public class TextGenerator
	{
		public readonly List<UIVertex> verts = new List<UIVertex>();
		public readonly List<UILineInfo> lines = new List<UILineInfo>();
		public readonly List<UICharInfo> characters = new List<UICharInfo>();
		public int lineCount { get { return lines.Count; } }
		public int vertexCount { get { return verts.Count; } }

		/// <summary>
		/// Unity fills its TextGenerator through the public Populate method using font metrics;
		/// here Text.cachedTextGenerator reruns this fixed-width layout on every read.
		/// </summary>
		internal void Layout(string text, int fontSize, float lineSpacing, Rect rect, bool wrap)
		{
			verts.Clear(); lines.Clear(); characters.Clear();
			float cw = Mathf.Max(1, fontSize) * 0.5f, lh = Mathf.Max(1, fontSize) * lineSpacing;
			float x = rect.xMin, y = rect.yMax;
			lines.Add(new UILineInfo { startCharIdx = 0, height = lh, topY = y });
			for (int i = 0; i < (text ?? "").Length; i++)
			{
				char c = text[i];
				bool newline = c == '\n';
				if (!newline && wrap && x + cw > rect.xMax && x > rect.xMin)
				{
					x = rect.xMin; y -= lh;
					lines.Add(new UILineInfo { startCharIdx = i, height = lh, topY = y });
				}
				characters.Add(new UICharInfo { cursorPos = new Vector2(x, y), charWidth = newline ? 0f : cw });
				float w = newline ? 0f : cw;
				verts.Add(new UIVertex { position = new Vector3(x, y) });
				verts.Add(new UIVertex { position = new Vector3(x + w, y) });
				verts.Add(new UIVertex { position = new Vector3(x + w, y - lh) });
				verts.Add(new UIVertex { position = new Vector3(x, y - lh) });
				if (newline)
				{
					x = rect.xMin; y -= lh;
					lines.Add(new UILineInfo { startCharIdx = i + 1, height = lh, topY = y });
				}
				else x += cw;
			}
		}
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}
	}
}
