/*
 * Field attribute that carries one string, exposed read-only through Value.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class SaveDefaultValueTypeAttribute : Attribute
{
  public readonly string val;

  public SaveDefaultValueTypeAttribute(string v)
  {
    val = v;
  }

  public string Value
  {
    get { return val; }
  }
}
