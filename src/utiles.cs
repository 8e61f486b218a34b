using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Helpers: child lookup by name, Arabic text, float members by reflection.
/// </summary>
public static class utiles
{
	/// <summary>
	/// The first descendant of go with that name (depth first); inactive objects and what lies
	/// under them are searched only with includeInactive.
	/// </summary>
	public static GameObject findChildByName (GameObject go, string name, bool includeInactive)
	{
		Transform t = findChild<Transform> (go.transform, name, includeInactive);
		return t != null ? t.gameObject : null;
	}

	public static T findChildByName<T> (GameObject go, string name, bool includeInactive) where T : Component
	{
		return findChild<T> (go.transform, name, includeInactive);
	}

	public static T findChildByName<T> (Component c, string name, bool includeInactive = false) where T : Component
	{
		return findChild<T> (c.transform, name, includeInactive);
	}

	static T findChild<T> (Transform parent, string name, bool includeInactive) where T : Component
	{
		for (int i = 0; i < parent.childCount; i++) {
			Transform child = parent.GetChild (i);
			if (!includeInactive && !child.gameObject.activeSelf) {
				continue;
			}
			if (child.name == name) {
				T comp = child as T ?? child.GetComponent<T> ();
				if (comp != null) {
					return comp;
				}
			}
			T found = findChild<T> (child, name, includeInactive);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Shows or hides every descendant with that name, inactive ones included.
	/// </summary>
	public static void enableChildrenByName (Transform parent, bool enable, string name)
	{
		for (int i = 0; i < parent.childCount; i++) {
			Transform child = parent.GetChild (i);
			if (child.name == name) {
				child.gameObject.SetActive (enable);
			}
			enableChildrenByName (child, enable, name);
		}
	}

	public static void ClearChildren (Transform parent)
	{
		for (int i = parent.childCount - 1; i >= 0; i--) {
			UnityEngine.Object.Destroy (parent.GetChild (i).gameObject);
		}
	}

	/// <summary>
	/// The object at a scene path such as "Root/Child", or null.
	/// </summary>
	public static Transform Find (string path)
	{
		GameObject go = GameObject.Find (path);
		return go != null ? go.transform : null;
	}

	public static bool Find<T> (T[] array, T item)
	{
		return array != null && Array.IndexOf (array, item) >= 0;
	}

	static bool IsArabicChar (char c)
	{
		return (c >= '\u0600' && c <= '\u06FF') || (c >= '\u0750' && c <= '\u077F') || (c >= '\u08A0' && c <= '\u08FF')
			|| (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
	}

	public static bool IsArabic (string text)
	{
		if (string.IsNullOrEmpty (text)) {
			return false;
		}
		foreach (char c in text) {
			if (IsArabicChar (c)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Turns each Arabic run (Arabic letters and the spaces between them) around, so a label that
	/// prints left to right shows it in reading order; other text stays as it is.
	/// </summary>
	public static string ToArabic (string text)
	{
		if (!IsArabic (text)) {
			return text;
		}
		StringBuilder sb = new StringBuilder (text.Length);
		int i = 0;
		while (i < text.Length) {
			if (!IsArabicChar (text [i])) {
				sb.Append (text [i]);
				i++;
				continue;
			}
			int end = i;
			for (int j = i; j < text.Length && (IsArabicChar (text [j]) || text [j] == ' '); j++) {
				if (IsArabicChar (text [j])) {
					end = j;
				}
			}
			for (int j = end; j >= i; j--) {
				sb.Append (text [j]);
			}
			i = end + 1;
		}
		return sb.ToString ();
	}

	/// <summary>
	/// Value of a public float field or property of the component; 0 when it has none of that name.
	/// </summary>
	public static float GetComponentFValue (Component comp, string name)
	{
		Type type = comp.GetType ();
		FieldInfo field = type.GetField (name);
		if (field != null && field.FieldType == typeof(float)) {
			return (float)field.GetValue (comp);
		}
		PropertyInfo prop = type.GetProperty (name);
		if (prop != null && prop.PropertyType == typeof(float) && prop.CanRead) {
			return (float)prop.GetValue (comp, null);
		}
		return 0;
	}

	public static void SetComponentFValue (Component comp, string name, float value)
	{
		Type type = comp.GetType ();
		FieldInfo field = type.GetField (name);
		if (field != null && field.FieldType == typeof(float)) {
			field.SetValue (comp, value);
			return;
		}
		PropertyInfo prop = type.GetProperty (name);
		if (prop != null && prop.PropertyType == typeof(float) && prop.CanWrite) {
			prop.SetValue (comp, value, null);
		}
	}

	/// <summary>
	/// Names of the component's public float fields and read-write float properties.
	/// </summary>
	public static string[] GetAllFloats (Component comp)
	{
		List<string> names = new List<string> ();
		Type type = comp.GetType ();
		foreach (FieldInfo field in type.GetFields (BindingFlags.Public | BindingFlags.Instance)) {
			if (field.FieldType == typeof(float)) {
				names.Add (field.Name);
			}
		}
		foreach (PropertyInfo prop in type.GetProperties (BindingFlags.Public | BindingFlags.Instance)) {
			if (prop.PropertyType == typeof(float) && prop.CanRead && prop.CanWrite && prop.GetIndexParameters ().Length == 0) {
				names.Add (prop.Name);
			}
		}
		return names.ToArray ();
	}

	/// <summary>
	/// Whole part of the value (3.5 gives 3).
	/// </summary>
	public static int ToInt (this float value)
	{
		return (int)value;
	}

	public static bool NotNullOrEmpty (this string text)
	{
		return !string.IsNullOrEmpty (text);
	}
}
