using System;
using System.Collections.Generic;

/// <summary>
/// Names of an enum's values, looked up once and kept, so GUI code can show a value's name
/// without boxing it each frame.
/// </summary>
public static class EnumUtil<T> where T : struct
{
	private static Dictionary<T, string> names;

	// The value's name as the enum declares it.
	public static string ToString(T value)
	{
		if (names == null)
		{
			names = new Dictionary<T, string>();
			foreach (T v in Enum.GetValues(typeof(T)))
			{
				if (!names.ContainsKey(v))
					names.Add(v, Enum.GetName(typeof(T), v));
			}
		}
		string name;
		return names.TryGetValue(value, out name) ? name : value.ToString();
	}

	// The names of all the enum's values, in declaration order.
	public static string[] GetNames()
	{
		return Enum.GetNames(typeof(T));
	}
}
