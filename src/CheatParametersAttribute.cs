/*
 * Marks a cheat method and turns each given parameter type into a tooltip string, in the same
 * order, stored in possibleValues. Calling it with no types gives an empty array.
 */
#region

using System;
using System.Linq;

#endregion

[AttributeUsage(AttributeTargets.Method, Inherited = false)]
public class CheatParametersAttribute : Attribute
{
	public string[] possibleValues;

	public CheatParametersAttribute(params Type[] paramTypes)
	{
		possibleValues = new string[paramTypes.Length];

		for (var i = 0; i < paramTypes.Length; i++)
		{
			possibleValues[i] = GetCheatTooltipFromType(paramTypes[i]);
		}
	}

	private string GetCheatTooltipFromType(Type t)
	{
		// Null and unsupported types both yield an empty string.
		if (t == null)
		{
			return string.Empty;
		}

		if (t == typeof (int))
		{
			return "Integer Value";
		}

		if (t == typeof (float))
		{
			return "Float Value";
		}

		if (t == typeof (string))
		{
			return "String Value";
		}

		if (t == typeof (bool))
		{
			return "Bool Value";
		}

		if (t.IsEnum)
		{
			// For enums, the tooltip is the type's member names joined by Utils.GetPhrasedList.
			return Utils.GetPhrasedList(Enum.GetNames(t).ToList());
		}

		return string.Empty;
	}
}
