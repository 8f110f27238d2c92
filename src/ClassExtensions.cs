using UnityEngine;

public static class ClassExtensions
{
	/// <summary>
	/// This is an extension for shuffling array types.
	/// </summary>
	/// <param name="array"></param>
	/// <typeparam name="T"></typeparam>
	public static void Shuffle<T>(this T[] array)
	{
		int n = array.Length;
		// Fisher-Yates from the end; arrays of length 0 or 1 are left unchanged.
		for (int i = n - 1; i > 0; i--)
		{
			// Whether i itself can be drawn depends on Next's upper bound.
			int j = CydaNix.Util.RealRandom.Next(0, i);
			T temp = array[i];
			array[i] = array[j];
			array[j] = temp;

		}
	}

	public static bool ContainsParam(this Animator _Anim, string _ParamName)
	{

		if (_Anim == null)
		{
			return false;
		}

		foreach (var param in _Anim.parameters)
		{
			if (param.name == _ParamName) return true;
		}
		return false;

	}






	public static int FindFirst(this string text, string search)
	{
		int index = text.IndexOf(search);

		if (index < 0)
		{
			return -1;
		}

		return index;
	}


	/// <summary>
	/// Sugar for insert a new component and copy settings from a source object. 
	/// Example usage: heroParent.AddComponent(heroTemplate.GetComponent<Hero>());
	/// </summary>
	public static T AddComponent<T>(this GameObject go, T toAdd) where T : Component
	{
		return go.AddComponent<T>().GetCopyOf(toAdd);
	}

	/// <summary>
	/// Copies settings from a component to this component. The base copied from needs to be an instance of this class.
	/// Sementic sugar: Just defines the unified interface used to run the copy.
	/// </summary>
	public static T GetCopyOf<T>(this Component comp, T other) where T : Component
	{
		System.Type type = comp.GetType();
		// Returns null when the runtime types differ; a subclass instance is rejected too.
		if (type != other.GetType()) return null; // type mis-match
		// DeclaredOnly copies only members declared on the exact type, not inherited ones.
		System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly;
		System.Reflection.PropertyInfo[] pinfos = type.GetProperties(flags);
		foreach (var pinfo in pinfos)
		{
			if (pinfo.CanWrite)
			{
				// Some engine properties throw on get or set; those are skipped silently.
				try
				{
					pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
				}
				catch { } // In case of NotImplementedException being thrown. For some reason specifying that exception didn't seem to catch it, so I didn't catch anything specific.
			}
		}
		System.Reflection.FieldInfo[] finfos = type.GetFields(flags);
		foreach (var finfo in finfos)
		{
			// Fields are copied by value assignment, so reference fields end up shared with the
			// source.
			finfo.SetValue(comp, finfo.GetValue(other));
		}
		return comp as T;
	}

	public static Rect RectTransformToScreenSpace(RectTransform transform)
	{
		Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
		// Converts the Y axis to a top-left origin. For height 1080 and y 1000, rect.y becomes 80
		// before the pivot shift.
		Rect rect = new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
		// Shifts by the pivot so the rect starts at the element's corner, not its pivot.
		rect.x -= (transform.pivot.x * size.x);
		rect.y -= ((1.0f - transform.pivot.y) * size.y);
		return rect;
	}

	public static Vector3 Invert(this Vector3 vector)
	{
		Vector3 inverted = vector;
		inverted.x = -inverted.x;
		inverted.y = -inverted.y;
		inverted.z = -inverted.z;
		return inverted;
	}

}
