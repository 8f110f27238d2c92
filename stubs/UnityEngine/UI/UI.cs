// Stand-in for UnityEngine.UI and EventSystems: components keep their values; buttons, toggles, sliders and
// scrollbars invoke their listeners. The host clicks a button as the EventSystem would (OnPointerClick).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
	}

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public Vector2 position, delta, pressPosition;
		public InputButton button;
		public int pointerId;
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		/// <summary>
		/// This stub always returns false, while Unity's EventSystem raycasts and reports whether
		/// the pointer is over a UI object.
		/// </summary>
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }
		protected override void OnEnable() { current = this; }
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public CanvasRenderer canvasRenderer { get { var r = GetComponent<CanvasRenderer>(); return r != null ? r : gameObject.AddComponent<CanvasRenderer>(); } }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Type type;
		public float fillAmount = 1f;
		public Texture mainTexture { get { return sprite?.texture; } }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public enum HorizontalWrapMode { Wrap, Overflow }

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public Font font;
		public int fontSize = 14;
		public float lineSpacing = 1f;
		public TextAnchor alignment;
		public HorizontalWrapMode horizontalOverflow;
		readonly TextGenerator m_Generator = new TextGenerator();
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public TextGenerator cachedTextGenerator
		{
			get
			{
				RectTransform rt = rectTransform;
				m_Generator.Layout(m_Text, fontSize, lineSpacing, rt != null ? rt.rect : new Rect(0, 0, 1e6f, 1e6f), horizontalOverflow == HorizontalWrapMode.Wrap);
				return m_Generator;
			}
		}
		public float preferredWidth { get { return m_Text.Split('\n').Max(l => l.Length) * fontSize * 0.5f; } }
		public float preferredHeight { get { return cachedTextGenerator.lineCount * fontSize * lineSpacing; } }
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
		public float colorMultiplier, fadeDuration;
		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
					selectedColor = new Color(0.96f, 0.96f, 0.96f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f
				};
			}
		}
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		[SerializeField] bool m_Interactable = true;
		public ColorBlock colors = ColorBlock.defaultColorBlock;
		public Graphic targetGraphic;
		/// <summary>
		/// This stub only stores the transition and colors; targetGraphic is never tinted or
		/// swapped as the state changes, unlike Unity's Selectable.
		/// </summary>
		public Transition transition = Transition.ColorTint;
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		/// <summary>Interactable, and every CanvasGroup above it allows interaction (up to one that ignores its parents).</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) return true;
				}
			return true;
		}
		public virtual void Select() { EventSystem.current?.SetSelectedGameObject(gameObject); }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		internal readonly List<Toggle> m_Toggles = new List<Toggle>();
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		[SerializeField] bool m_IsOn;
		ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;
		public ToggleGroup group
		{
			get { return m_Group; }
			set { m_Group?.m_Toggles.Remove(this); m_Group = value; m_Group?.m_Toggles.Add(this); }
		}
		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value, true); }
		}
		void Set(bool value, bool notify)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (value && m_Group != null) foreach (Toggle t in m_Group.m_Toggles.ToArray()) if (t != this) t.isOn = false;
			// The checkmark's alpha changes at once here, while Unity's Toggle fades it over a
			// short time by default.
			if (graphic != null) graphic.canvasRenderer.SetAlpha(value ? 1f : 0f);
			if (notify) onValueChanged.Invoke(value);
		}
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			if (m_IsOn && m_Group != null && !m_Group.allowSwitchOff) return;
			isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		[SerializeField] float m_Value;
		public float minValue, maxValue = 1f;
		public bool wholeNumbers;
		public Direction direction;
		/// <summary>
		/// This stub stores fillRect but never resizes it when the value changes, unlike Unity's
		/// Slider, which updates its fill and handle rects.
		/// </summary>
		public RectTransform fillRect;
		public SliderEvent onValueChanged = new SliderEvent();
		public float value { get { return m_Value; } set { Set(value, true); } }
		public void SetValueWithoutNotify(float input) { Set(input, false); }
		void Set(float input, bool notify)
		{
			float v = Mathf.Clamp(input, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
			if (wholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			if (notify) onValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class ScrollEvent : UnityEvent<float> { }
		[SerializeField] float m_Value;
		public float size = 0.2f;
		public Direction direction;
		public ScrollEvent onValueChanged = new ScrollEvent();
		public float value
		{
			get { return m_Value; }
			set { float v = Mathf.Clamp01(value); if (m_Value == v) return; m_Value = v; onValueChanged.Invoke(v); }
		}
		public void SetValueWithoutNotify(float input) { m_Value = Mathf.Clamp01(input); }
	}

	/// <summary>
	/// This stub only holds settings: content is never moved, velocity never decays and
	/// onValueChanged is never raised, whereas Unity's ScrollRect moves content and raises the
	/// event while scrolling.
	/// </summary>
	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content;
		public bool horizontal = true, vertical = true;
		public Scrollbar horizontalScrollbar, verticalScrollbar;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		Vector2 m_Normalized;
	}

	/// <summary>
	/// This stub never writes the canvas's scaleFactor, unlike Unity's CanvasScaler, which sets it
	/// from its mode and resolution.
	/// </summary>
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public ScaleMode uiScaleMode;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float scaleFactor = 1f;
	}

	public class LayoutElement : UIBehaviour
	{
		public float minHeight = -1, preferredWidth = -1, preferredHeight = -1;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
	}

	/// <summary>
	/// This stub stores cellSize and spacing but never positions the children, unlike Unity's
	/// GridLayoutGroup.
	/// </summary>
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100, 100), spacing;
	}

}
