// Stand-in for the Unity engine's immediate-mode GUI and script attributes (UnityEngine): nothing is drawn, no button is ever pressed.
using System;

namespace UnityEngine
{
	public sealed class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
		/// <summary>
		/// The text comes back unchanged because no key is ever typed, whereas Unity's text field
		/// gives back the edited text.
		/// </summary>
		public static string TextField(Rect position, string text) { return text; }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
	}

	public sealed class GUIStyleState
	{
		public Color textColor;
	}

	public sealed class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
		/// <summary>
		/// Only the normal text colour is copied here, while Unity's copy constructor copies every
		/// setting of the style.
		/// </summary>
		public GUIStyle(GUIStyle other) { normal.textColor = other.normal.textColor; }
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle box { get; set; } = new GUIStyle();
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
}
