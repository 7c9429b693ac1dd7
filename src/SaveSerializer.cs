/*
 * Turns objects into System.Text.Json node trees and back by reflection, deep-copies object
 * graphs, and describes and compares the saved layout of types. GetSavedFields decides once per
 * type which fields ToJson writes, PasteJson fills and MetaChildren describes, so the three always
 * agree on field names. ToJson and FromJson test a value's kind in matching order: simple values
 * first, then arrays and lists, dictionaries, and finally plain objects. FromJson builds plain
 * objects with Create and fills them through PasteJson. A "$type" key, written with TypeKey and
 * read through Utils.ParseType, carries subclasses and boxed values. Clone works apart from all
 * this and copies every instance field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

/// <summary>
/// The save format behind Utils: walks the saved fields of an object (public or
/// [SerializeField], not [NonSerialized], as the engine's serializer picks them) and writes them
/// as JSON keyed by field name; reads them back by name into a type; deep-copies object graphs;
/// and builds SaveMeta descriptions of types. Engine objects are never written (null) and are
/// shared by copies.
/// </summary>
public static class SaveSerializer
{
	/// <summary>
	/// Nesting limit shared by ToJson, FromJson and MetaChildren; depths 0 to 64 are handled.
	/// ToJson keeps no record of visited objects, so this limit is what ends a reference cycle
	/// there.
	/// </summary>
	const int MaxDepth = 64;

	/// <summary>
	/// Compares by identity, so two distinct objects whose Equals says they match stay separate
	/// keys. RuntimeHelpers.GetHashCode ignores any GetHashCode override. A Clone map built with
	/// this comparer tracks each source object on its own.
	/// </summary>
	public sealed class ReferenceComparer : IEqualityComparer<object>
	{
		public static readonly ReferenceComparer Instance = new ReferenceComparer();

		/// <summary>
		/// The new modifier hides the inherited static object.Equals(object, object), which has the
		/// same signature.
		/// </summary>
		public new bool Equals(object a, object b)
		{
			return ReferenceEquals(a, b);
		}

		public int GetHashCode(object obj)
		{
			return RuntimeHelpers.GetHashCode(obj);
		}
	}

	/// <summary>
	/// Saved-field lists per type, built on first request by GetSavedFields under a lock on this
	/// dictionary. Entries are never removed, and the same List is handed to every caller.
	/// </summary>
	static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

	#region Type kinds

	/// <summary>
	/// These types are written as one JSON value, returned unchanged by Clone and treated as leaves
	/// in the meta tree.
	/// </summary>
	static bool IsSimple(Type t)
	{
		return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan);
	}

	static bool IsEngineObject(Type t)
	{
		return typeof(UnityEngine.Object).IsAssignableFrom(t);
	}

	static bool IsDelegate(Type t)
	{
		return typeof(Delegate).IsAssignableFrom(t);
	}

	/// <summary>
	/// Only List&lt;T&gt; itself counts; a subclass of List&lt;T&gt; or another IList gives null.
	/// </summary>
	static Type ListElementType(Type t)
	{
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
		{
			return t.GetGenericArguments()[0];
		}
		return null;
	}

	static bool IsDictionary(Type t)
	{
		return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>);
	}

	/// <summary>
	/// Matches on the short class name, with or without the Attribute suffix, so a SerializeField
	/// attribute from any namespace counts.
	/// </summary>
	static bool HasAttribute(FieldInfo f, string name)
	{
		foreach (CustomAttributeData a in f.CustomAttributes)
		{
			if (a.AttributeType.Name == name || a.AttributeType.Name == name + "Attribute")
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The saved fields of a type, base class first: public or [SerializeField], not static,
	/// const, readonly, [NonSerialized] or delegates. Structs save all their instance fields.
	/// Fields of the engine's own base classes are left out.
	/// </summary>
	public static List<FieldInfo> GetSavedFields(Type type)
	{
		// The lookup and the build both run inside the lock, so the list for a type is built once.
		// Callers share that instance and must not change it.
		lock (fieldCache)
		{
			List<FieldInfo> cached;
			if (fieldCache.TryGetValue(type, out cached))
			{
				return cached;
			}
			List<Type> chain = new List<Type>();
			// Climbs from the type to its bases and stops at object, ValueType or the first engine
			// class in a UnityEngine namespace. Each type is inserted at the front, so for B : A
			// the chain is [A, B] and base fields come first.
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !(t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && IsEngineObject(t)); t = t.BaseType)
			{
				chain.Insert(0, t);
			}
			List<FieldInfo> fields = new List<FieldInfo>();
			foreach (Type t in chain)
			{
				// DeclaredOnly gives each field once, from the class that declares it. Sorting by
				// MetadataToken fixes an order that GetFields alone does not promise, which keeps
				// the JSON key order stable.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).OrderBy(x => x.MetadataToken))
				{
					// Constants, [NonSerialized] fields and delegate-typed fields are skipped for
					// every type, structs included.
					if (f.IsLiteral || f.IsNotSerialized || IsDelegate(f.FieldType))
					{
						continue;
					}
					// In a struct every remaining field is saved, even a private readonly one. In
					// a class a field must be public or [SerializeField] and also not readonly, so
					// a public readonly class field is left out.
					bool saved = type.IsValueType || ((f.IsPublic || HasAttribute(f, "SerializeField")) && !f.IsInitOnly);
					if (saved)
					{
						fields.Add(f);
					}
				}
			}
			fieldCache[type] = fields;
			return fields;
		}
	}

	/// <summary>
	/// A new object of the type, through its parameterless constructor when it has one.
	/// </summary>
	public static object Create(Type type)
	{
		// Types that cannot be built here give null, which FromJson returns as the field's value.
		if (type == null || type.IsAbstract || type.IsInterface || IsEngineObject(type))
		{
			return null;
		}
		if (type.IsValueType)
		{
			return Activator.CreateInstance(type);
		}
		if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
		{
			return Activator.CreateInstance(type, true);
		}
		// With no parameterless constructor, the object is made without running any constructor or
		// field initializer, so every field is zero or null. PasteJson then sets only the fields
		// that the JSON or a SaveDefaultValueType supplies.
		return RuntimeHelpers.GetUninitializedObject(type);
	}

	#endregion

	#region Deep copy

	/// <summary>
	/// Deep copy keeping shared references shared (map holds what was copied already).
	/// </summary>
	public static object Clone(object value, Dictionary<object, object> map)
	{
		if (value == null)
		{
			return null;
		}
		Type t = value.GetType();
		// Simple values, engine objects, delegates and reflection objects come back as the same
		// reference, so the copy shares them with the source.
		if (IsSimple(t) || IsEngineObject(t) || IsDelegate(t) || t == typeof(Type) || typeof(MemberInfo).IsAssignableFrom(t))
		{
			return value;
		}
		object copy;
		// The map is checked before copying, so an object reached twice is copied once, and a
		// cycle gets the copy still being built. Structs are not tracked, because each is copied
		// by value.
		if (!t.IsValueType && map.TryGetValue(value, out copy))
		{
			return copy;
		}
		if (t.IsArray)
		{
			Array source = (Array)value;
			Array target = Array.CreateInstance(t.GetElementType(), source.Length);
			// The array is registered before its elements are cloned, so an element that points
			// back at the array gets the new one.
			map[value] = target;
			if (source.Rank == 1)
			{
				for (int i = 0; i < source.Length; i++)
				{
					target.SetValue(Clone(source.GetValue(i), map), i);
				}
			}
			else
			{
				// Arrays of rank 2 or more are copied shallowly with Array.Clone, so their
				// elements are shared with the source. The map entry is replaced by that copy.
				target = (Array)source.Clone();
				map[value] = target;
			}
			return target;
		}
		if (value is IList && t.IsGenericType)
		{
			// Any generic IList, not only an exact List<T>, is rebuilt with its parameterless
			// constructor and refilled item by item.
			IList list = (IList)Activator.CreateInstance(t);
			map[value] = list;
			foreach (object item in (IList)value)
			{
				list.Add(Clone(item, map));
			}
			return list;
		}
		if (value is IDictionary && t.IsGenericType)
		{
			IDictionary dictionary = (IDictionary)Activator.CreateInstance(t);
			map[value] = dictionary;
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				// Keys are cloned as well as values.
				dictionary[Clone(entry.Key, map)] = Clone(entry.Value, map);
			}
			return dictionary;
		}
		if (value is IEnumerable && t.Namespace != null && t.Namespace.StartsWith("System"))
		{
			// Other framework collections (sets, queues) are shared rather than rebuilt.
			return value;
		}
		// A struct arrives boxed, and its fields are written into that same box, which is then
		// returned. A class gets a new object made without running a constructor.
		copy = t.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(t);
		if (!t.IsValueType)
		{
			// The copy is registered before its fields are copied, so a field that refers back to
			// the object resolves to the copy.
			map[value] = copy;
		}
		// Unlike GetSavedFields, this copies every instance field of every class in the chain,
		// private, readonly and [NonSerialized] ones included.
		for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
		{
			foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				f.SetValue(copy, Clone(f.GetValue(value), map));
			}
		}
		return copy;
	}

	#endregion

	#region JSON

	/// <summary>
	/// The value as JSON: objects keyed by saved field name, lists as arrays, enums by name,
	/// engine objects as null. A value of a subclass of the declared type carries "$type".
	/// </summary>
	public static JsonNode ToJson(object value, Type declared, int depth)
	{
		// depth is 0 at the root and grows by one per nesting level. Deeper than MaxDepth, the
		// value is written as null.
		if (value == null || depth > MaxDepth)
		{
			return null;
		}
		Type t = value.GetType();
		// Engine objects are written only as the root (a component such as GameDB); fields
		// referring to them are not saved.
		if ((IsEngineObject(t) && depth > 0) || IsDelegate(t))
		{
			return null;
		}
		// A Type value is written as its TypeKey string.
		if (value is Type)
		{
			return JsonValue.Create(TypeKey((Type)value));
		}
		// Example: 3 held in an object field, or passed at the root with declared null, becomes
		// {"$type":"System.Int32","$value":3}. The inner call's declared type is int, so no
		// further wrapping happens.
		if ((declared == null || declared == typeof(object)) && IsSimple(t))
		{
			// A number or text held in an object field keeps its type beside it.
			JsonObject boxed = new JsonObject();
			boxed["$type"] = TypeKey(t);
			boxed["$value"] = ToJson(value, t, depth + 1);
			return boxed;
		}
		// Enums are written by name; FromJson accepts that name or a number.
		if (t.IsEnum)
		{
			return JsonValue.Create(value.ToString());
		}
		if (t == typeof(string))
		{
			return JsonValue.Create((string)value);
		}
		if (t == typeof(bool))
		{
			return JsonValue.Create((bool)value);
		}
		if (t == typeof(char))
		{
			return JsonValue.Create(value.ToString());
		}
		// NaN and the infinities have no JSON number form, so they are written as the invariant
		// strings "NaN", "Infinity" and "-Infinity", which the float and double parsers read back.
		if (t == typeof(float) || t == typeof(double))
		{
			double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			if (double.IsNaN(d) || double.IsInfinity(d))
			{
				return JsonValue.Create(((IFormattable)value).ToString("R", CultureInfo.InvariantCulture));
			}
			// A float stays a float node and keeps its short form: 0.1f is written as 0.1, where
			// its double would give 0.10000000149011612.
			if (t == typeof(float))
			{
				return JsonValue.Create((float)value);
			}
			return JsonValue.Create(d);
		}
		// Remaining integer types go through decimal, so 64-bit values such as ulong keep every
		// digit.
		if (t.IsPrimitive || t == typeof(decimal))
		{
			return JsonValue.Create(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
		}
		// The round-trip "o" form keeps the Kind, which FromJson restores with RoundtripKind.
		if (t == typeof(DateTime))
		{
			return JsonValue.Create(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
		}
		if (t == typeof(TimeSpan))
		{
			return JsonValue.Create(((TimeSpan)value).Ticks);
		}
		// Arrays and any generic IList become JSON arrays whose items are typed by the element
		// type. A multi-dimensional array is flattened in row order, because enumerating it visits
		// every element.
		if (t.IsArray || (value is IList && t.IsGenericType))
		{
			Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
			JsonArray array = new JsonArray();
			foreach (object item in (IEnumerable)value)
			{
				array.Add(ToJson(item, element, depth + 1));
			}
			return array;
		}
		// Dictionaries become arrays of {"Key","Value"} objects, so keys of any type survive; JSON
		// object keys could only be strings.
		if (value is IDictionary && IsDictionary(t))
		{
			Type[] args = t.GetGenericArguments();
			JsonArray array = new JsonArray();
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				JsonObject pair = new JsonObject();
				pair["Key"] = ToJson(entry.Key, args[0], depth + 1);
				pair["Value"] = ToJson(entry.Value, args[1], depth + 1);
				array.Add(pair);
			}
			return array;
		}
		JsonObject obj = new JsonObject();
		// "$type" is written only when a class value's runtime type differs from the declared one.
		// Example: a field declared Base that holds a Derived writes "$type":"Derived" next to
		// Derived's saved fields. Structs and root calls with declared null write none.
		if (declared != null && t != declared && !t.IsValueType)
		{
			obj["$type"] = TypeKey(t);
		}
		foreach (FieldInfo f in GetSavedFields(t))
		{
			// Each field's declared type is passed down, and that type decides "$type" and boxing
			// one level further in.
			obj[f.Name] = ToJson(f.GetValue(value), f.FieldType, depth + 1);
		}
		return obj;
	}

	/// <summary>
	/// Gives the text of a string node, or else the node's JSON text, so a number node 12 gives
	/// "12" and true gives "true". Every simple-value parser in FromJson reads this text.
	/// </summary>
	static string Raw(JsonNode node)
	{
		JsonValue v = node as JsonValue;
		string s;
		if (v != null && v.TryGetValue(out s))
		{
			return s;
		}
		return node.ToJsonString();
	}

	/// <summary>
	/// A value of the type read from JSON written by ToJson; existing is kept for engine-object
	/// fields (which the file does not hold).
	/// </summary>
	public static object FromJson(JsonNode node, Type type, object existing, int depth)
	{
		// Engine-object and delegate fields always keep their current value, whatever the JSON
		// holds.
		if (IsEngineObject(type) || IsDelegate(type))
		{
			return existing;
		}
		// A JSON null, a missing node or nesting past MaxDepth gives the type's default: a
		// zero-filled struct or null.
		if (node == null || depth > MaxDepth)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		if (type == typeof(Type))
		{
			return Utils.ParseType(Raw(node));
		}
		// A simple value that fails to parse gives the type's default instead of stopping the
		// read. Example: 300 read into a byte overflows in Convert.ChangeType and becomes 0.
		try
		{
			if (type.IsEnum)
			{
				string s = Raw(node);
				long number;
				// Example for CrewStateType: "2" and "malaria" both give Malaria, because
				// Enum.Parse is told to ignore case. A number that names no member is still
				// accepted.
				if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				{
					return Enum.ToObject(type, number);
				}
				return Enum.Parse(type, s, true);
			}
			if (type == typeof(string))
			{
				return Raw(node);
			}
			if (type == typeof(bool))
			{
				return bool.Parse(Raw(node));
			}
			if (type == typeof(char))
			{
				string s = Raw(node);
				// An empty string gives '\0'; longer text keeps only its first character.
				return s.Length > 0 ? s[0] : '\0';
			}
			if (type == typeof(float))
			{
				return float.Parse(Raw(node), NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			if (type == typeof(double))
			{
				return double.Parse(Raw(node), NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				// Other primitives parse through decimal, so "1e3" reads into an int as 1000. A
				// fraction is rounded to even by the conversion, so "2.5" becomes 2.
				return Convert.ChangeType(decimal.Parse(Raw(node), NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
			}
			if (type == typeof(DateTime))
			{
				return DateTime.Parse(Raw(node), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
			if (type == typeof(TimeSpan))
			{
				return new TimeSpan(long.Parse(Raw(node), CultureInfo.InvariantCulture));
			}
		}
		catch (Exception)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		if (type.IsArray)
		{
			// A node that is not an array gives an empty array, never null.
			JsonArray array = node as JsonArray;
			Type element = type.GetElementType();
			Array result = Array.CreateInstance(element, array == null ? 0 : array.Count);
			for (int i = 0; i < result.Length; i++)
			{
				result.SetValue(FromJson(array[i], element, null, depth + 1), i);
			}
			return result;
		}
		Type listElement = ListElementType(type);
		if (listElement != null)
		{
			// Only an exact List<T> is read back as a list; other collection types fall through to
			// the object path below.
			IList list = (IList)Activator.CreateInstance(type);
			JsonArray array = node as JsonArray;
			if (array != null)
			{
				foreach (JsonNode item in array)
				{
					list.Add(FromJson(item, listElement, null, depth + 1));
				}
			}
			return list;
		}
		if (IsDictionary(type))
		{
			Type[] args = type.GetGenericArguments();
			// Entries that are not objects, or whose key reads as null, are skipped. A repeated
			// key keeps its last value.
			IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
			JsonArray array = node as JsonArray;
			if (array != null)
			{
				foreach (JsonNode item in array)
				{
					JsonObject pair = item as JsonObject;
					if (pair == null)
					{
						continue;
					}
					object key = FromJson(pair["Key"], args[0], null, depth + 1);
					if (key != null)
					{
						dictionary[key] = FromJson(pair["Value"], args[1], null, depth + 1);
					}
				}
			}
			return dictionary;
		}
		JsonObject obj = node as JsonObject;
		if (obj == null)
		{
			// A node of any other kind, where an object was expected, gives the default.
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		Type actual = type;
		JsonNode typeNode;
		// "$type" names either a boxed simple value, read from "$value" as that type whatever the
		// declared type, or a subclass. The subclass is used only if it is assignable to the
		// declared type; an unknown or unrelated name falls back to the declared type.
		if (obj.TryGetPropertyValue("$type", out typeNode) && typeNode != null)
		{
			Type named = Utils.ParseType(Raw(typeNode));
			JsonNode boxedValue;
			if (named != null && obj.TryGetPropertyValue("$value", out boxedValue))
			{
				return FromJson(boxedValue, named, null, depth + 1);
			}
			if (named != null && type.IsAssignableFrom(named))
			{
				actual = named;
			}
		}
		// An abstract or interface type with no usable "$type" ends here as null.
		object instance = Create(actual);
		if (instance == null)
		{
			return null;
		}
		// The same depth is passed on, because PasteJson adds one for each field.
		PasteJson(obj, instance, depth);
		return instance;
	}

	/// <summary>
	/// Sets the saved fields of instance from the JSON object, by name. A field the JSON lacks
	/// takes its SaveDefaultValueType value, or else keeps its value.
	/// </summary>
	public static void PasteJson(JsonObject obj, object instance, int depth)
	{
		if (obj == null || instance == null)
		{
			return;
		}
		// JSON keys with no matching saved field are ignored. Only saved fields that the JSON
		// lacks can be defaulted.
		foreach (FieldInfo f in GetSavedFields(instance.GetType()))
		{
			JsonNode value;
			if (obj.TryGetPropertyValue(f.Name, out value))
			{
				// The field's current value goes in as existing, which only engine-object and
				// delegate fields use.
				f.SetValue(instance, FromJson(value, f.FieldType, f.GetValue(instance), depth + 1));
			}
			else
			{
				// When the file lacks the key, a SaveDefaultValueType value replaces what
				// construction left. If Utils.ConvertValue gives null, the field is left as it is.
				SaveDefaultValueTypeAttribute attribute = f.GetCustomAttribute<SaveDefaultValueTypeAttribute>();
				if (attribute != null)
				{
					object converted = Utils.ConvertValue(attribute.Value, f.FieldType);
					if (converted != null)
					{
						f.SetValue(instance, converted);
					}
				}
			}
		}
	}

	/// <summary>
	/// The JSON object of a save file; null (logged) when missing or unreadable.
	/// </summary>
	public static JsonObject ReadFile(string fileName)
	{
		// A missing file and invalid JSON are both logged and give null. Valid JSON whose root is
		// not an object also gives null, through the as cast, but without a log entry.
		if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
		{
			UnityEngine.Debug.LogError("Save file not found: " + fileName);
			return null;
		}
		try
		{
			return JsonNode.Parse(File.ReadAllText(fileName)) as JsonObject;
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("Save file unreadable: " + fileName + ": " + e.Message);
			return null;
		}
	}

	#endregion

	#region Meta

	/// <summary>
	/// The name under which a type is written and found again (Utils.ParseType reads it).
	/// </summary>
	public static string TypeKey(Type t)
	{
		// Example: List<Dictionary<string,int>> gives
		// System.Collections.Generic.List<System.Collections.Generic.Dictionary<System.String,System.Int32>>,
		// and int[] gives System.Int32[]. The backtick arity suffix is cut from generic names.
		if (t.IsArray)
		{
			return TypeKey(t.GetElementType()) + "[]";
		}
		if (t.IsGenericType)
		{
			string name = t.GetGenericTypeDefinition().FullName;
			int tick = name.IndexOf('`');
			if (tick >= 0)
			{
				name = name.Substring(0, tick);
			}
			return name + "<" + string.Join(",", t.GetGenericArguments().Select(a => TypeKey(a)).ToArray()) + ">";
		}
		// FullName is null for generic parameters, so the bare Name is used for them.
		return t.FullName ?? t.Name;
	}

	/// <summary>
	/// stack holds the types being expanded on the current path. A type that contains itself,
	/// directly or through other types, is listed with no children where it repeats, and expansion
	/// stops past MaxDepth.
	/// </summary>
	public static List<SaveMetaObject> MetaChildren(Type type, List<Type> stack)
	{
		List<SaveMetaObject> children = new List<SaveMetaObject>();
		if (stack.Contains(type) || stack.Count > MaxDepth)
		{
			return children;
		}
		stack.Add(type);
		foreach (FieldInfo f in GetSavedFields(type))
		{
			children.Add(MetaOf(f.Name, f.FieldType, f, stack));
		}
		// The type is popped on the way out, so sibling fields of the same type are each expanded
		// in full.
		stack.RemoveAt(stack.Count - 1);
		return children;
	}

	/// <summary>
	/// Only a real field can give a default value. List items and dictionary keys and values pass
	/// null as the field, so their default is empty.
	/// </summary>
	static SaveMetaObject MetaOf(string name, Type type, FieldInfo field, List<Type> stack)
	{
		SaveMetaObject meta = new SaveMetaObject();
		meta.Name = name;
		meta.Type = TypeKey(type);
		SaveDefaultValueTypeAttribute attribute = field == null ? null : field.GetCustomAttribute<SaveDefaultValueTypeAttribute>();
		meta.DefaultValue = attribute != null ? attribute.Value : string.Empty;
		// Simple and engine types are leaves and keep ChildObjects unset.
		if (IsSimple(type) || IsEngineObject(type))
		{
			return meta;
		}
		// An array or List<T> gets one child named Item for its element, and a dictionary gets Key
		// and Value. Other types list their saved fields.
		Type element = type.IsArray ? type.GetElementType() : ListElementType(type);
		if (element != null)
		{
			meta.ChildObjects = new SaveMetaObject[] { MetaOf("Item", element, null, stack) };
		}
		else if (IsDictionary(type))
		{
			Type[] args = type.GetGenericArguments();
			meta.ChildObjects = new SaveMetaObject[] { MetaOf("Key", args[0], null, stack), MetaOf("Value", args[1], null, stack) };
		}
		else
		{
			meta.ChildObjects = MetaChildren(type, stack).ToArray();
		}
		return meta;
	}

	/// <summary>
	/// Matches children by name only, so default values are not compared. A name found only in a is
	/// Removed, only in b is Added, and in both with another type string is Type changed. Otherwise
	/// the entries are compared in depth, with the path extended by the name and a dot. Example: a
	/// field Crew, a List of a class that lost an int field Age, gives "Removed: Crew.Item.Age
	/// (System.Int32)".
	/// </summary>
	public static void CompareMetas(string path, SaveMetaObject[] a, SaveMetaObject[] b, List<string> differences)
	{
		a = a ?? new SaveMetaObject[0];
		b = b ?? new SaveMetaObject[0];
		foreach (SaveMetaObject x in a)
		{
			SaveMetaObject y = b.FirstOrDefault(m => m.Name == x.Name);
			if (y == null)
			{
				differences.Add("Removed: " + path + x.Name + " (" + x.Type + ")");
			}
			else if (x.Type != y.Type)
			{
				differences.Add("Type changed: " + path + x.Name + " " + x.Type + " -> " + y.Type);
			}
			else
			{
				CompareMetas(path + x.Name + ".", x.ChildObjects, y.ChildObjects, differences);
			}
		}
		foreach (SaveMetaObject y in b)
		{
			if (!a.Any(m => m.Name == y.Name))
			{
				differences.Add("Added: " + path + y.Name + " (" + y.Type + ")");
			}
		}
	}

	#endregion
}
