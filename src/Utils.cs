using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;

/// <summary>
/// Shared helpers: save and load of the game state with its meta, deep copies, random picks,
/// calendar arithmetic, number and CSV formats, callbacks found by method name, and the 2D
/// geometry of boxes, cones, Bezier curves and polygons.
/// </summary>
public static class Utils
{
	/// <summary>
	/// Nationality sentinels compared with a crew member's NationDB.NationType.
	/// </summary>
	public static class Nationality
	{
		public const NationDB.NationType NoNation = (NationDB.NationType)(-1);
	}

	static readonly System.Random sysRandom = new System.Random();

	#region Random picks

	/// <summary>
	/// A random element (UnityEngine.Random); default for an empty or null list.
	/// </summary>
	public static T GetRandomListElement<T>(List<T> list)
	{
		if (list == null || list.Count == 0)
		{
			return default(T);
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static T GetRandomArrayElement<T>(T[] array)
	{
		if (array == null || array.Length == 0)
		{
			return default(T);
		}
		return array[UnityEngine.Random.Range(0, array.Length)];
	}

	/// <summary>
	/// Same as GetRandomListElement but with System.Random, so it can run off the main thread.
	/// </summary>
	public static T GetSysRandomListElement<T>(List<T> list)
	{
		if (list == null || list.Count == 0)
		{
			return default(T);
		}
		lock (sysRandom)
		{
			return list[sysRandom.Next(list.Count)];
		}
	}

	public static T GetRandomEnumElement<T>() where T : struct
	{
		Array values = Enum.GetValues(typeof(T));
		return (T)values.GetValue(UnityEngine.Random.Range(0, values.Length));
	}

	/// <summary>
	/// count random cut points in [min, max), sorted ascending (they may repeat).
	/// </summary>
	public static List<int> GetRandomValuesInRange(int min, int max, int count)
	{
		List<int> values = new List<int>();
		for (int i = 0; i < count; i++)
		{
			values.Add(UnityEngine.Random.Range(min, max));
		}
		values.Sort();
		return values;
	}

	/// <summary>
	/// The integers from min to max, both included.
	/// </summary>
	public static List<int> GetValuesList(int min, int max)
	{
		List<int> values = new List<int>();
		for (int i = min; i <= max; i++)
		{
			values.Add(i);
		}
		return values;
	}

	/// <summary>
	/// The smallest non-negative integer not in ids (0 for none).
	/// </summary>
	public static int GetFirstAvailableInt(int[] ids)
	{
		HashSet<int> taken = new HashSet<int>(ids ?? new int[0]);
		int candidate = 0;
		while (taken.Contains(candidate))
		{
			candidate++;
		}
		return candidate;
	}

	#endregion

	#region Arrays

	public static void FillArray<T>(ref T[] array, T value)
	{
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = value;
		}
	}

	/// <summary>
	/// Makes array hold size default elements, reusing it when it already has that size.
	/// </summary>
	public static void ClearOrCreateArray<T>(ref T[] array, int size)
	{
		if (array == null || array.Length != size)
		{
			array = new T[size];
		}
		else
		{
			Array.Clear(array, 0, array.Length);
		}
	}

	/// <summary>
	/// Keeps a scroll offset within [0, count - visibleSlots] (0 when everything fits).
	/// </summary>
	public static int ClampScrollOffset(int offset, int count, int visibleSlots)
	{
		int max = Mathf.Max(0, count - visibleSlots);
		return Mathf.Clamp(offset, 0, max);
	}

	#endregion

	#region Numbers and texts

	public static string GetSignedNumber(int value)
	{
		return (value >= 0 ? "+" : string.Empty) + value.ToString(CultureInfo.InvariantCulture);
	}

	public static string GetSignedNumber(long value)
	{
		return (value >= 0 ? "+" : string.Empty) + value.ToString(CultureInfo.InvariantCulture);
	}

	public static string GetSignedNumber(float value)
	{
		return (value >= 0f ? "+" : string.Empty) + value.ToString(CultureInfo.InvariantCulture);
	}

	public static string GetSignedNumber(double value)
	{
		return (value >= 0.0 ? "+" : string.Empty) + value.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Signed number in green when positive, red when negative (rich text).
	/// </summary>
	public static string GetSignedColoredNumber(object value)
	{
		double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
		string text = GetSignedNumber(number);
		return number < 0.0 ? GetRedString(text) : GetGreenString(text);
	}

	public static string GetRedString(string text)
	{
		return "<color=red>" + text + "</color>";
	}

	public static string GetGreenString(string text)
	{
		return "<color=green>" + text + "</color>";
	}

	public static string GetBlueString(string text)
	{
		return "<color=blue>" + text + "</color>";
	}

	public static string GetEnabledDisabledString(bool enabled)
	{
		return enabled ? "enabled" : "disabled";
	}

	public static string GetEnableDisableString(bool enable)
	{
		return enable ? "enable" : "disable";
	}

	public static string GetPausedRunningString(bool running)
	{
		return running ? "running" : "paused";
	}

	public static string GetPauseResumeString(bool resume)
	{
		return resume ? "resume" : "pause";
	}

	/// <summary>
	/// Number of decimal digits of the value's magnitude (1 for 0).
	/// </summary>
	public static int GetDigitCount(int value)
	{
		long v = Math.Abs((long)value);
		int digits = 1;
		while (v >= 10)
		{
			v /= 10;
			digits++;
		}
		return digits;
	}

	public static int GetDigitCount(float value)
	{
		return GetDigitCount((int)value);
	}

	/// <summary>
	/// The value left-padded with zeros to digits characters (3 in 2 digits gives "03").
	/// </summary>
	public static string FillIntInDigits(int value, int digits)
	{
		return value.ToString("D" + Mathf.Max(1, digits), CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// "a", "a and b", "a, b and c".
	/// </summary>
	public static string GetPhrasedList(List<string> items)
	{
		if (items == null || items.Count == 0)
		{
			return string.Empty;
		}
		if (items.Count == 1)
		{
			return items[0];
		}
		return string.Join(", ", items.Take(items.Count - 1).ToArray()) + " and " + items[items.Count - 1];
	}

	public static string GetStringFromIntList(IEnumerable<int> list)
	{
		if (list == null)
		{
			return string.Empty;
		}
		return string.Join(",", list.Select(i => i.ToString(CultureInfo.InvariantCulture)).ToArray());
	}

	/// <summary>
	/// Every tag of the text, delimiters included: "a %X1% b %Y%" gives "%X1%" and "%Y%". An
	/// unclosed delimiter at the end is ignored.
	/// </summary>
	public static List<string> GetTags(string text, char delimiter = '%')
	{
		List<string> tags = new List<string>();
		if (string.IsNullOrEmpty(text))
		{
			return tags;
		}
		int start = -1;
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] != delimiter)
			{
				continue;
			}
			if (start < 0)
			{
				start = i;
			}
			else
			{
				tags.Add(text.Substring(start, i - start + 1));
				start = -1;
			}
		}
		return tags;
	}

	/// <summary>
	/// Event IDs are the sub-category number followed by a three-digit index: 15 and 15 give
	/// "15015".
	/// </summary>
	public static string CreateEventID<TSubCategory>(TSubCategory subCategory, int index) where TSubCategory : struct, IConvertible
	{
		return subCategory.ToInt32(CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + index.ToString("D3", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Rebuilds an event's ID (its ID field) from its SubCategory field, keeping the index (the
	/// last three digits).
	/// </summary>
	public static string FixEventID(object evnt)
	{
		Type type = evnt.GetType();
		FieldInfo idField = type.GetField("ID");
		FieldInfo subCategoryField = type.GetField("SubCategory");
		string id = (idField == null ? null : idField.GetValue(evnt) as string) ?? string.Empty;
		string tail = id.Length >= 3 ? id.Substring(id.Length - 3) : id;
		int index;
		if (!int.TryParse(tail, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
		{
			index = 1;
		}
		int subCategory = subCategoryField == null ? 0 : Convert.ToInt32(subCategoryField.GetValue(evnt), CultureInfo.InvariantCulture);
		return subCategory.ToString(CultureInfo.InvariantCulture) + index.ToString("D3", CultureInfo.InvariantCulture);
	}

	#endregion

	#region CSV

	static string CsvCell(string cell)
	{
		if (cell == null)
		{
			return string.Empty;
		}
		if (cell.IndexOfAny(new char[] { ',', '"', '\n', '\r' }) >= 0)
		{
			return "\"" + cell.Replace("\"", "\"\"") + "\"";
		}
		return cell;
	}

	/// <summary>
	/// One CSV line per string (the strings are already formatted rows).
	/// </summary>
	public static string GetCSVFromStrings(List<string> rows)
	{
		StringBuilder sb = new StringBuilder();
		foreach (string row in rows)
		{
			sb.Append(row).Append('\n');
		}
		return sb.ToString();
	}

	/// <summary>
	/// One CSV line per inner list, cells separated by commas.
	/// </summary>
	public static string GetCSVFromLists(List<List<string>> rows)
	{
		StringBuilder sb = new StringBuilder();
		foreach (List<string> row in rows)
		{
			sb.Append(string.Join(",", row.Select(c => CsvCell(c)).ToArray())).Append('\n');
		}
		return sb.ToString();
	}

	/// <summary>
	/// The inverse of SplitCsvGrid: grid[column, row], leaving out its extra last column and row.
	/// </summary>
	public static string GetCSVFromArrays(string[,] grid)
	{
		StringBuilder sb = new StringBuilder();
		int columns = grid.GetUpperBound(0);
		int rows = grid.GetUpperBound(1);
		for (int y = 0; y < rows; y++)
		{
			for (int x = 0; x < columns; x++)
			{
				if (x > 0)
				{
					sb.Append(',');
				}
				sb.Append(CsvCell(grid[x, y]));
			}
			sb.Append('\n');
		}
		return sb.ToString();
	}

	#endregion

	#region Calendar

	static readonly int[] daysInMonthNoLeap = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };

	static int DayOfYearNoLeap(int day, int month)
	{
		int total = 0;
		for (int m = 1; m < month; m++)
		{
			total += daysInMonthNoLeap[m - 1];
		}
		return total + day - 1;
	}

	/// <summary>
	/// Days from (fromDay, fromMonth) forward to (toDay, toMonth) in a 365-day year, wrapping
	/// over the new year; 0 for the same day.
	/// </summary>
	public static int GetDaysDifference(int toDay, int toMonth, int fromDay, int fromMonth)
	{
		int diff = DayOfYearNoLeap(toDay, toMonth) - DayOfYearNoLeap(fromDay, fromMonth);
		if (diff < 0)
		{
			diff += 365;
		}
		return diff;
	}

	/// <summary>
	/// Days from the date "from" to the date "to", with the fraction of the day elapsed in each
	/// (negative when "to" is earlier).
	/// </summary>
	public static float GetDaysDifference(TimeStamp to, TimeStamp from)
	{
		float secondsPerDay = GetGameSecondsPerDay();
		return (float)(to.GetDateTime() - from.GetDateTime()).TotalDays + (to.DaySeconds - from.DaySeconds) / secondsPerDay;
	}

	/// <summary>
	/// Adds days to a day of the year (no year, 365-day year).
	/// </summary>
	public static void AddDays(int day, int month, int days, out int newDay, out int newMonth)
	{
		int dayOfYear = (DayOfYearNoLeap(day, month) + days) % 365;
		if (dayOfYear < 0)
		{
			dayOfYear += 365;
		}
		int m = 1;
		while (dayOfYear >= daysInMonthNoLeap[m - 1])
		{
			dayOfYear -= daysInMonthNoLeap[m - 1];
			m++;
		}
		newDay = dayOfYear + 1;
		newMonth = m;
	}

	/// <summary>
	/// A new date days later (earlier when negative), keeping the seconds of the day.
	/// </summary>
	public static TimeStamp AddDays(TimeStamp date, int days)
	{
		TimeStamp result = new TimeStamp(date);
		result.AddDays(days);
		return result;
	}

	/// <summary>
	/// Whether the day lies in the interval from start to end (both included) of any year; the
	/// interval may wrap over the new year.
	/// </summary>
	public static bool IsDateInIntervalNoYear(int day, int month, int startDay, int startMonth, int endDay, int endMonth)
	{
		int d = DayOfYearNoLeap(day, month);
		int s = DayOfYearNoLeap(startDay, startMonth);
		int e = DayOfYearNoLeap(endDay, endMonth);
		if (s <= e)
		{
			return d >= s && d <= e;
		}
		return d >= s || d <= e;
	}

	/// <summary>
	/// Months from (fromMonth, fromYear) to (toMonth, toYear); negative when "to" is earlier.
	/// </summary>
	public static int GetMonthsDifference(int toMonth, int toYear, int fromMonth, int fromYear)
	{
		return (toYear - fromYear) * 12 + (toMonth - fromMonth);
	}

	/// <summary>
	/// Game seconds from "from" to "to": whole days times the game seconds per day, plus the
	/// difference of the seconds of the day.
	/// </summary>
	public static float GetSecondsDifference(TimeStamp to, TimeStamp from)
	{
		float secondsPerDay = GetGameSecondsPerDay();
		double days = (to.GetDateTime() - from.GetDateTime()).TotalDays;
		return (float)(days * secondsPerDay) + (to.DaySeconds - from.DaySeconds);
	}

	/// <summary>
	/// Game seconds in a day of the calendar in use: the SimulationEventManager keeps it equal to
	/// the static data's CalendarInfo.GameSecondsPerDay (86400 until then).
	/// </summary>
	public static float GameSecondsPerDay = 86400f;

	public static float GetGameSecondsPerDay()
	{
		return GameSecondsPerDay > 0f ? GameSecondsPerDay : 86400f;
	}

	public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTimeStamp).ToLocalTime();
	}

	/// <summary>
	/// The date and time usable in a file or folder name, in word characters only (the bug
	/// reports find it back with \w+): "20240501_130509".
	/// </summary>
	public static string GetStringifiedDate(DateTime date)
	{
		return date.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
	}

	#endregion

	#region Types and values

	static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

	/// <summary>
	/// A type from its name as the data tables write it: C# keywords (int, float, bool, string),
	/// framework names, or game types, nested ones with a dot ("CrewClassDB.ClassType").
	/// Null when unknown.
	/// </summary>
	public static Type ParseType(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		name = name.Trim();
		lock (typeCache)
		{
			Type cached;
			if (typeCache.TryGetValue(name, out cached))
			{
				return cached;
			}
			Type found = FindType(name);
			typeCache[name] = found;
			return found;
		}
	}

	static Type FindType(string name)
	{
		switch (name.ToLowerInvariant())
		{
			case "int": return typeof(int);
			case "float": return typeof(float);
			case "double": return typeof(double);
			case "bool": return typeof(bool);
			case "string": return typeof(string);
			case "long": return typeof(long);
			case "byte": return typeof(byte);
			case "char": return typeof(char);
		}
		Type t = Type.GetType(name, false, true);
		if (t != null)
		{
			return t;
		}
		string nested = name.Replace('.', '+');
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			t = assembly.GetType(name, false, true) ?? assembly.GetType(nested, false, true);
			if (t != null)
			{
				return t;
			}
		}
		// Last try: a type whose full name ends with the given name, dots or pluses alike.
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types.Where(x => x != null).ToArray();
			}
			foreach (Type candidate in types)
			{
				string full = (candidate.FullName ?? candidate.Name).Replace('+', '.');
				if (string.Equals(full, name, StringComparison.OrdinalIgnoreCase) || full.EndsWith("." + name, StringComparison.OrdinalIgnoreCase))
				{
					return candidate;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The text read as a value of the type; null when it does not convert.
	/// </summary>
	public static object ConvertValue(string text, Type type)
	{
		if (type == null || text == null)
		{
			return null;
		}
		string s = text.Trim();
		try
		{
			if (type == typeof(string))
			{
				return text;
			}
			if (type.IsEnum)
			{
				int number;
				if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				{
					return Enum.ToObject(type, number);
				}
				return Enum.Parse(type, s, true);
			}
			if (type == typeof(bool))
			{
				bool b;
				if (bool.TryParse(s, out b))
				{
					return b;
				}
				if (s == "0" || s == "1")
				{
					return s == "1";
				}
				return null;
			}
			if (type == typeof(float))
			{
				return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			if (type == typeof(double))
			{
				return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
			}
		}
		catch (Exception)
		{
			return null;
		}
		return null;
	}

	/// <summary>
	/// The value a field of the type has before anything is set: 0, false, "" for strings, the
	/// first value of an enum.
	/// </summary>
	public static object GetDefaultValue(Type type)
	{
		if (type == null || type == typeof(string))
		{
			return string.Empty;
		}
		if (type.IsEnum)
		{
			Array values = Enum.GetValues(type);
			return values.Length > 0 ? values.GetValue(0) : Activator.CreateInstance(type);
		}
		if (type.IsValueType)
		{
			return Activator.CreateInstance(type);
		}
		return string.Empty;
	}

	/// <summary>
	/// The enum value whose name equals the text (any case), or else the only one that starts
	/// with it, or else the only one that contains it.
	/// </summary>
	public static bool ParsePartialEnum<T>(string text, out T value) where T : struct
	{
		value = default(T);
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
		string[] names = Enum.GetNames(typeof(T));
		string match = names.FirstOrDefault(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase));
		if (match == null)
		{
			string[] starts = names.Where(n => n.StartsWith(text, StringComparison.OrdinalIgnoreCase)).ToArray();
			if (starts.Length == 1)
			{
				match = starts[0];
			}
			else if (starts.Length == 0)
			{
				string[] contains = names.Where(n => n.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
				if (contains.Length == 1)
				{
					match = contains[0];
				}
			}
		}
		if (match == null)
		{
			return false;
		}
		value = (T)Enum.Parse(typeof(T), match);
		return true;
	}

	#endregion

	#region Callbacks by method name

	static MethodInfo FindMethod(object target, string name, Type[] parameters)
	{
		if (target == null)
		{
			return null;
		}
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
			if (method != null)
			{
				return method;
			}
		}
		return null;
	}

	/// <summary>
	/// The target's parameterless method of that name (any visibility) as an action; logs an
	/// error and returns an action that does nothing when there is none.
	/// </summary>
	public static UnityAction GetAction(object target, string methodName)
	{
		UnityAction action = GetActionOrNull(target, methodName);
		if (action == null)
		{
			Debug.LogError("Method not found: " + methodName);
			action = () => { };
		}
		return action;
	}

	/// <summary>
	/// Same as GetAction, silently null when the method does not exist.
	/// </summary>
	public static UnityAction GetActionOrNull(object target, string methodName)
	{
		MethodInfo method = FindMethod(target, methodName, Type.EmptyTypes);
		if (method == null)
		{
			return null;
		}
		return (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, method);
	}

	public static UnityAction GetActionFromEnum<E>(E value, object target, string prefix)
	{
		return GetAction(target, prefix + value.ToString()) ?? (() => { });
	}

	/// <summary>
	/// One action per enum value, indexed by the value: prefix + value name. Values with no
	/// method get a no-op, as the callers invoke every slot.
	/// </summary>
	public static UnityAction[] GetActionsFromEnum<E>(object target, string prefix)
	{
		Array values = Enum.GetValues(typeof(E));
		int size = EnumArraySize(values);
		UnityAction[] actions = new UnityAction[size];
		foreach (object value in values)
		{
			actions[Convert.ToInt32(value, CultureInfo.InvariantCulture)] = GetActionOrNull(target, prefix + value.ToString()) ?? (() => { });
		}
		return actions;
	}

	/// <summary>
	/// As GetActionsFromEnum, for methods taking two arguments.
	/// </summary>
	public static UnityAction<A1, A2>[] GetActionsFromEnum<E, A1, A2>(object target, string prefix)
	{
		Array values = Enum.GetValues(typeof(E));
		int size = EnumArraySize(values);
		UnityAction<A1, A2>[] actions = new UnityAction<A1, A2>[size];
		foreach (object value in values)
		{
			MethodInfo method = FindMethod(target, prefix + value.ToString(), new Type[] { typeof(A1), typeof(A2) });
			if (method != null)
			{
				actions[Convert.ToInt32(value, CultureInfo.InvariantCulture)] = (UnityAction<A1, A2>)Delegate.CreateDelegate(typeof(UnityAction<A1, A2>), target, method);
			}
		}
		return actions;
	}

	static int EnumArraySize(Array values)
	{
		int max = -1;
		foreach (object value in values)
		{
			max = Math.Max(max, Convert.ToInt32(value, CultureInfo.InvariantCulture));
		}
		return max + 1;
	}

	/// <summary>
	/// Actions prefix + 0 to prefix + (count - 1).
	/// </summary>
	public static UnityAction[] GetActionsFromIntegers(object target, string prefix, int count)
	{
		UnityAction[] actions = new UnityAction[count];
		for (int i = 0; i < count; i++)
		{
			actions[i] = GetActionOrNull(target, prefix + i);
		}
		return actions;
	}

	/// <summary>
	/// An action that invokes the event (its inspector-set listeners).
	/// </summary>
	public static UnityAction GetActionFromEvent(UnityEvent ev)
	{
		if (ev == null)
		{
			return null;
		}
		return ev.Invoke;
	}

	#endregion

	#region Geometry

	/// <summary>
	/// A vector marking "no value" (every component NaN); see ExtensionMethods.IsInvalid.
	/// </summary>
	public static Vector2 CreateInvalidVector2()
	{
		return new Vector2(float.NaN, float.NaN);
	}

	public static Vector3 CreateInvalidVector3()
	{
		return new Vector3(float.NaN, float.NaN, float.NaN);
	}

	/// <summary>
	/// Point of the cubic Bezier curve p0..p3 at t in [0, 1].
	/// </summary>
	public static Vector2 CalculateBezierPoint(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
	{
		float u = 1f - t;
		return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
	}

	/// <summary>
	/// Tangent of the curve at t, not normalised.
	/// </summary>
	public static Vector2 CalculateBezierTangent(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
	{
		float u = 1f - t;
		return 3f * u * u * (p1 - p0) + 6f * u * t * (p2 - p1) + 3f * t * t * (p3 - p2);
	}

	/// <summary>
	/// The z rotation in degrees (counter-clockwise from the x axis) of the curve's direction at t.
	/// </summary>
	public static float CalculateBezierZAngle(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
	{
		Vector2 tangent = CalculateBezierTangent(t, p0, p1, p2, p3);
		if (tangent.sqrMagnitude < 1e-12f)
		{
			tangent = p3 - p0;
		}
		return ExtensionMethods.AngleCCW(Vector2.right, tangent);
	}

	/// <summary>
	/// Length of the curve between t0 and t1, summed over steps straight pieces.
	/// </summary>
	public static float CalculateBezierLength(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t0, float t1, int steps)
	{
		steps = Mathf.Max(1, steps);
		float length = 0f;
		Vector2 previous = CalculateBezierPoint(t0, p0, p1, p2, p3);
		for (int i = 1; i <= steps; i++)
		{
			float t = Mathf.Lerp(t0, t1, (float)i / steps);
			Vector2 point = CalculateBezierPoint(t, p0, p1, p2, p3);
			length += (point - previous).magnitude;
			previous = point;
		}
		return length;
	}

	/// <summary>
	/// pos moved toward origin so that it is at most maxDistance from it.
	/// </summary>
	public static Vector2 ClampPointDistance(Vector2 origin, Vector2 pos, float maxDistance)
	{
		Vector2 offset = pos - origin;
		if (offset.magnitude <= maxDistance)
		{
			return pos;
		}
		return origin + offset.normalized * maxDistance;
	}

	/// <summary>
	/// The point of the cone (apex origin, axis direction, half-angle maxAngle degrees) closest to
	/// pos: pos itself inside, else its projection on the nearer edge (the apex behind it).
	/// </summary>
	public static Vector2 GetClosestPointInCone(Vector2 origin, Vector2 direction, float maxAngle, Vector2 pos)
	{
		Vector2 offset = pos - origin;
		if (offset.sqrMagnitude < 1e-12f || direction.sqrMagnitude < 1e-12f)
		{
			return pos;
		}
		float angle = Vector2.Angle(direction, offset);
		if (angle <= maxAngle)
		{
			return pos;
		}
		float sign = direction.x * offset.y - direction.y * offset.x >= 0f ? 1f : -1f;
		float rad = sign * maxAngle * Mathf.Deg2Rad;
		Vector2 d = direction.normalized;
		Vector2 edge = new Vector2(d.x * Mathf.Cos(rad) - d.y * Mathf.Sin(rad), d.x * Mathf.Sin(rad) + d.y * Mathf.Cos(rad));
		return GetClosestPointInRay(origin, edge, pos);
	}

	/// <summary>
	/// Projection of pos on the ray from origin along direction (origin when behind it).
	/// </summary>
	public static Vector2 GetClosestPointInRay(Vector2 origin, Vector2 direction, Vector2 pos)
	{
		Vector2 d = direction.normalized;
		float along = Vector2.Dot(pos - origin, d);
		if (along < 0f)
		{
			return origin;
		}
		return origin + d * along;
	}

	/// <summary>
	/// Rotates from one direction toward another by the fraction t of the angle between them,
	/// keeping unit length.
	/// </summary>
	public static Vector2 SlerpDirections(Vector2 from, Vector2 to, float t)
	{
		float a0 = Mathf.Atan2(from.y, from.x);
		float a1 = Mathf.Atan2(to.y, to.x);
		float delta = a1 - a0;
		while (delta > Mathf.PI)
		{
			delta -= 2f * Mathf.PI;
		}
		while (delta < -Mathf.PI)
		{
			delta += 2f * Mathf.PI;
		}
		float a = a0 + delta * t;
		return new Vector2(Mathf.Cos(a), Mathf.Sin(a));
	}

	/// <summary>
	/// A local offset (x along direction, y to its left) placed at position.
	/// </summary>
	public static Vector2 GetTrasformedPointWithOffset(Vector2 offset, Vector2 position, Vector2 direction)
	{
		Vector2 d = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.right;
		Vector2 left = new Vector2(-d.y, d.x);
		return position + d * offset.x + left * offset.y;
	}

	public static Vector2 GetAveragePoint(Vector2[] points)
	{
		if (points == null || points.Length == 0)
		{
			return Vector2.zero;
		}
		Vector2 sum = Vector2.zero;
		foreach (Vector2 p in points)
		{
			sum += p;
		}
		return sum / points.Length;
	}

	/// <summary>
	/// The box scaled by factor around its centre.
	/// </summary>
	public static Vector2[] ScaleBox(Vector2[] box, float factor)
	{
		Vector2 center = GetAveragePoint(box);
		Vector2[] scaled = new Vector2[box.Length];
		for (int i = 0; i < box.Length; i++)
		{
			scaled[i] = center + (box[i] - center) * factor;
		}
		return scaled;
	}

	/// <summary>
	/// Whether the convex polygon (corners in order, either winding) contains the point.
	/// </summary>
	public static bool IsPointInBox(Vector2[] box, Vector2 point)
	{
		if (box == null || box.Length < 3)
		{
			return false;
		}
		bool hasPositive = false;
		bool hasNegative = false;
		for (int i = 0; i < box.Length; i++)
		{
			Vector2 a = box[i];
			Vector2 b = box[(i + 1) % box.Length];
			float cross = (b.x - a.x) * (point.y - a.y) - (b.y - a.y) * (point.x - a.x);
			if (cross > 0f)
			{
				hasPositive = true;
			}
			else if (cross < 0f)
			{
				hasNegative = true;
			}
		}
		return !(hasPositive && hasNegative);
	}

	public static bool IsPointInBox(Vector2[] box, Vector3 point)
	{
		return IsPointInBox(box, (Vector2)point);
	}

	/// <summary>
	/// Whether two convex polygons overlap (separating axis test).
	/// </summary>
	public static bool OverlapBoxes(Vector2[] box1, Vector2[] box2)
	{
		if (box1 == null || box2 == null || box1.Length == 0 || box2.Length == 0)
		{
			return false;
		}
		return !HasSeparatingAxis(box1, box2) && !HasSeparatingAxis(box2, box1);
	}

	/// <summary>
	/// Whether any box of the first list overlaps any box of the second.
	/// </summary>
	public static bool OverlapBoxes(List<Vector2[]> boxes1, List<Vector2[]> boxes2)
	{
		foreach (Vector2[] b1 in boxes1)
		{
			foreach (Vector2[] b2 in boxes2)
			{
				if (OverlapBoxes(b1, b2))
				{
					return true;
				}
			}
		}
		return false;
	}

	static bool HasSeparatingAxis(Vector2[] a, Vector2[] b)
	{
		for (int i = 0; i < a.Length; i++)
		{
			Vector2 edge = a[(i + 1) % a.Length] - a[i];
			Vector2 axis = new Vector2(-edge.y, edge.x);
			float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
			foreach (Vector2 p in a)
			{
				float d = Vector2.Dot(p, axis);
				minA = Mathf.Min(minA, d);
				maxA = Mathf.Max(maxA, d);
			}
			foreach (Vector2 p in b)
			{
				float d = Vector2.Dot(p, axis);
				minB = Mathf.Min(minB, d);
				maxB = Mathf.Max(maxB, d);
			}
			if (maxA < minB || maxB < minA)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The point's coordinates in the box (corners 0, 1, 3 spanning it): (0, 0) at corner 0,
	/// (1, 0) at corner 1, (0, 1) at corner 3.
	/// </summary>
	public static Vector2 GetNormalizedCoords(Vector2[] box, Vector2 point)
	{
		Vector2 origin = box[0];
		Vector2 u = box[1] - origin;
		Vector2 v = box[box.Length - 1] - origin;
		Vector2 p = point - origin;
		float x = u.sqrMagnitude > 0f ? Vector2.Dot(p, u) / u.sqrMagnitude : 0f;
		float y = v.sqrMagnitude > 0f ? Vector2.Dot(p, v) / v.sqrMagnitude : 0f;
		return new Vector2(x, y);
	}

	public static Vector2 GetNormalizedCoords(Vector2[] box, Vector3 point)
	{
		return GetNormalizedCoords(box, (Vector2)point);
	}

	/// <summary>
	/// The inverse of GetNormalizedCoords.
	/// </summary>
	public static Vector2 GetPointInBox(Vector2[] box, Vector2 coords)
	{
		Vector2 origin = box[0];
		Vector2 u = box[1] - origin;
		Vector2 v = box[box.Length - 1] - origin;
		return origin + u * coords.x + v * coords.y;
	}

	/// <summary>
	/// A world position seen by one camera moved to the same screen point of another camera.
	/// </summary>
	public static Vector3 TransformPositionToCamera(Vector3 position, Camera from, Camera to)
	{
		if (from == null || to == null || from == to)
		{
			return position;
		}
		Vector3 screen = from.WorldToScreenPoint(position);
		Vector3 world = to.ScreenToWorldPoint(screen);
		world.z = position.z;
		return world;
	}

	/// <summary>
	/// Whether the collider's whole world bounds are inside the camera's view.
	/// </summary>
	public static bool IsColliderInScreen(Collider2D collider, Camera camera)
	{
		if (collider == null || camera == null)
		{
			return false;
		}
		Bounds bounds = collider.bounds;
		Vector3 min = camera.WorldToViewportPoint(bounds.min);
		Vector3 max = camera.WorldToViewportPoint(bounds.max);
		return min.x >= 0f && min.y >= 0f && max.x <= 1f && max.y <= 1f;
	}

	/// <summary>
	/// A square of the given world size centred on the mouse (main camera).
	/// </summary>
	public static Rect GetRectAroundMouse(float size)
	{
		Vector2 mouse = Camera.main != null ? (Vector2)ExtensionMethods.MouseToWorldPoint(Camera.main) : (Vector2)Input.mousePosition;
		return new Rect(mouse.x - size * 0.5f, mouse.y - size * 0.5f, size, size);
	}

	/// <summary>
	/// Even-odd test of the point against the polygon. With tolerance, points on or very near
	/// an edge count as inside.
	/// </summary>
	public static bool InsidePolygon(Vector2[] polygon, Vector2 point, bool tolerance = false)
	{
		if (polygon == null || polygon.Length < 3)
		{
			return false;
		}
		if (tolerance)
		{
			Vector2 closest = ClosestPointToPolygon(polygon, point);
			if ((closest - point).sqrMagnitude < 1e-6f)
			{
				return true;
			}
		}
		bool inside = false;
		for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
		{
			Vector2 a = polygon[i];
			Vector2 b = polygon[j];
			if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
			{
				inside = !inside;
			}
		}
		return inside;
	}

	public static bool InsidePolygon(Vector2[] polygon, Vector3 point, bool tolerance = false)
	{
		return InsidePolygon(polygon, (Vector2)point, tolerance);
	}

	public static Vector2 ClosestPointToPolygon(Vector2[] polygon, Vector2 point)
	{
		Vector2 best = point;
		float bestDistance = float.MaxValue;
		for (int i = 0; i < polygon.Length; i++)
		{
			Vector2 a = polygon[i];
			Vector2 b = polygon[(i + 1) % polygon.Length];
			Vector2 ab = b - a;
			float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(point - a, ab) / ab.sqrMagnitude) : 0f;
			Vector2 candidate = a + ab * t;
			float distance = (candidate - point).sqrMagnitude;
			if (distance < bestDistance)
			{
				bestDistance = distance;
				best = candidate;
			}
		}
		return best;
	}

	/// <summary>
	/// Whether segments a1-a2 and b1-b2 cross (touching at an end point does not count).
	/// </summary>
	public static bool LineSegmentsCross(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
	{
		float d1 = Cross(b2 - b1, a1 - b1);
		float d2 = Cross(b2 - b1, a2 - b1);
		float d3 = Cross(a2 - a1, b1 - a1);
		float d4 = Cross(a2 - a1, b2 - a1);
		return ((d1 > 0f && d2 < 0f) || (d1 < 0f && d2 > 0f)) && ((d3 > 0f && d4 < 0f) || (d3 < 0f && d4 > 0f));
	}

	static float Cross(Vector2 a, Vector2 b)
	{
		return a.x * b.y - a.y * b.x;
	}

	/// <summary>
	/// Whether the segment start-end stays clear of the polygon: it crosses no edge and its
	/// middle is not inside.
	/// </summary>
	public static bool InLineOfSight(Vector2[] polygon, Vector2 start, Vector2 end)
	{
		for (int i = 0; i < polygon.Length; i++)
		{
			if (LineSegmentsCross(start, end, polygon[i], polygon[(i + 1) % polygon.Length]))
			{
				return false;
			}
		}
		return !InsidePolygon(polygon, (start + end) * 0.5f);
	}

	/// <summary>
	/// Whether the polygon's vertex at index points inward (its interior angle is over 180
	/// degrees), for either winding.
	/// </summary>
	public static bool IsVertexConcave(Vector2[] polygon, int index)
	{
		int n = polygon.Length;
		float area = 0f;
		for (int i = 0; i < n; i++)
		{
			area += Cross(polygon[i], polygon[(i + 1) % n]);
		}
		Vector2 previous = polygon[(index + n - 1) % n];
		Vector2 current = polygon[index];
		Vector2 next = polygon[(index + 1) % n];
		float turn = Cross(current - previous, next - current);
		return area >= 0f ? turn < 0f : turn > 0f;
	}

	#endregion

	#region Deep copies

	/// <summary>
	/// A deep copy of the object: lists, arrays and data classes are copied, engine objects
	/// (components, sprites...) stay shared.
	/// </summary>
	public static T DeepCopy<T>(T obj)
	{
		return (T)SaveSerializer.Clone(obj, new Dictionary<object, object>(SaveSerializer.ReferenceComparer.Instance));
	}

	public static object ProcessDeepCopy(object obj)
	{
		return SaveSerializer.Clone(obj, new Dictionary<object, object>(SaveSerializer.ReferenceComparer.Instance));
	}

	/// <summary>
	/// Deep copies of the saved fields of the object (public or [SerializeField], not
	/// [NonSerialized]), in field order; DeepPasteAbstract puts them back.
	/// </summary>
	public static object[] DeepCopyAbstract(object obj)
	{
		List<FieldInfo> fields = SaveSerializer.GetSavedFields(obj.GetType());
		object[] values = new object[fields.Count];
		for (int i = 0; i < fields.Count; i++)
		{
			values[i] = ProcessDeepCopy(fields[i].GetValue(obj));
		}
		return values;
	}

	/// <summary>
	/// Sets the saved fields of obj from copies of values (so the same values can be pasted
	/// again later).
	/// </summary>
	public static void DeepPasteAbstract<T>(ref T obj, object[] values)
	{
		PasteFields(obj, values, false);
	}

	/// <summary>
	/// As DeepPasteAbstract, leaving fields of type SaveMeta as they are.
	/// </summary>
	public static void DeepPasteAbstractSkipMeta<T>(ref T obj, object[] values)
	{
		object boxed = obj;
		PasteFields(boxed, values, true);
		obj = (T)boxed;
	}

	static void PasteFields(object obj, object[] values, bool skipMeta)
	{
		if (obj == null || values == null)
		{
			return;
		}
		List<FieldInfo> fields = SaveSerializer.GetSavedFields(obj.GetType());
		int count = Math.Min(fields.Count, values.Length);
		for (int i = 0; i < count; i++)
		{
			if (skipMeta && fields[i].FieldType == typeof(SaveMeta))
			{
				continue;
			}
			fields[i].SetValue(obj, ProcessDeepCopy(values[i]));
		}
	}

	/// <summary>
	/// The object's meta with, second, its saved data (as SaveObjectArrayToFile writes them).
	/// </summary>
	public static object[] DeepCopyAbstract2(object obj)
	{
		return new object[] { GenerateMeta(obj), SaveSerializer.ToJson(obj, obj.GetType(), 0) };
	}

	/// <summary>
	/// Whether both objects hold the same saved data.
	/// </summary>
	public static bool AreObjectEqual(object a, object b)
	{
		if (a == null || b == null)
		{
			return a == null && b == null;
		}
		JsonNode ja = SaveSerializer.ToJson(a, a.GetType(), 0);
		JsonNode jb = SaveSerializer.ToJson(b, b.GetType(), 0);
		string sa = ja == null ? "null" : ja.ToJsonString();
		string sb = jb == null ? "null" : jb.ToJsonString();
		return sa == sb;
	}

	#endregion

	#region Save files

	/// <summary>
	/// The meta of the object's type: one entry per saved field with its name, type, default
	/// (from SaveDefaultValueType) and the entries of its own fields.
	/// </summary>
	public static SaveMeta GenerateMeta(object obj)
	{
		SaveMeta meta = new SaveMeta();
		if (obj == null)
		{
			return meta;
		}
		Type type = obj.GetType();
		meta.Type = SaveSerializer.TypeKey(type);
		meta.Objects = SaveSerializer.MetaChildren(type, new List<Type>()).ToArray();
		return meta;
	}

	/// <summary>
	/// Logs the fields added, removed or changed in type from meta1 to meta2.
	/// </summary>
	public static void DebugCompareMetas(SaveMeta meta1, SaveMeta meta2)
	{
		List<string> differences = new List<string>();
		SaveSerializer.CompareMetas(string.Empty, meta1 == null ? null : meta1.Objects, meta2 == null ? null : meta2.Objects, differences);
		if (differences.Count == 0)
		{
			Debug.Log("Metas are equal");
		}
		foreach (string difference in differences)
		{
			Debug.Log(difference);
		}
	}

	/// <summary>
	/// Writes the object and its meta to the file (JSON: {"Meta": ..., "Data": ...}, the data
	/// holding each saved field by name).
	/// </summary>
	public static void SaveObjectToFileWithMeta<T>(T obj, string fileName)
	{
		SaveObjectArrayToFile(DeepCopyAbstract2(obj), fileName);
	}

	/// <summary>
	/// Reads a file written by SaveObjectToFileWithMeta into obj: fields are matched by name, so
	/// files of older layouts load; a field the file lacks takes its SaveDefaultValueType value
	/// or keeps its current one. False when the file is missing or unreadable.
	/// </summary>
	public static bool LoadObjectFromFileWithMeta<T>(ref T obj, string fileName)
	{
		JsonObject root = SaveSerializer.ReadFile(fileName);
		if (root == null)
		{
			return false;
		}
		JsonNode data = root["Data"];
		object boxed = obj;
		if (boxed == null)
		{
			obj = (T)SaveSerializer.FromJson(data, typeof(T), null, 0);
			return obj != null;
		}
		SaveSerializer.PasteJson(data as JsonObject, boxed, 0);
		obj = (T)boxed;
		return true;
	}

	/// <summary>
	/// Reads only the saved field rootName of the file into obj. False when the file or the
	/// field is missing.
	/// </summary>
	public static bool GetRootObjectFromFile<T>(ref T obj, string fileName, string rootName)
	{
		JsonObject root = SaveSerializer.ReadFile(fileName);
		if (root == null)
		{
			return false;
		}
		JsonObject data = root["Data"] as JsonObject;
		JsonNode value;
		if (data == null || !data.TryGetPropertyValue(rootName, out value))
		{
			return false;
		}
		obj = (T)SaveSerializer.FromJson(value, typeof(T), null, 0);
		return true;
	}

	/// <summary>
	/// Writes what DeepCopyAbstract2 returns: the meta, then the data.
	/// </summary>
	public static void SaveObjectArrayToFile(object[] metaAndData, string fileName)
	{
		JsonObject root = new JsonObject();
		SaveMeta meta = metaAndData.Length > 0 ? metaAndData[0] as SaveMeta : null;
		root["Meta"] = SaveSerializer.ToJson(meta, typeof(SaveMeta), 0);
		JsonNode data = metaAndData.Length > 1 ? metaAndData[1] as JsonNode : null;
		root["Data"] = data == null ? null : data.DeepClone();
		File.WriteAllText(fileName, root.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
	}

	/// <summary>
	/// Reads a file written by SaveObjectArrayToFile: the meta and the data; null when missing.
	/// </summary>
	public static object[] LoadObjectArrayFromFile(string fileName)
	{
		JsonObject root = SaveSerializer.ReadFile(fileName);
		if (root == null)
		{
			return null;
		}
		SaveMeta meta = (SaveMeta)SaveSerializer.FromJson(root["Meta"], typeof(SaveMeta), null, 0);
		JsonNode data = root["Data"];
		return new object[] { meta, data == null ? null : data.DeepClone() };
	}

	/// <summary>
	/// Saved data (from LoadObjectArrayFromFile) laid out as the type that targetMeta describes:
	/// the values of its saved fields in order, matched by name, ready for DeepPasteAbstract.
	/// </summary>
	public static object[] ConvertObject(SaveMeta targetMeta, object[] saved)
	{
		Type type = targetMeta == null ? null : ParseType(targetMeta.Type);
		if (type == null || saved == null || saved.Length < 2)
		{
			return new object[0];
		}
		object instance = SaveSerializer.Create(type);
		SaveSerializer.PasteJson(saved[1] as JsonObject, instance, 0);
		return DeepCopyAbstract(instance);
	}

	#endregion
}
