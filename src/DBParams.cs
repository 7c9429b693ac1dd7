/*
 * Holds typed parameter lists written as strings and converts them to objects. A spec lists type
 * names in sourceTypes, and DBParams keeps its values as strings that Validate and Init reconcile
 * against those names. Order matters here. Validate or Init must run while the spec still has
 * sourceTypes. The spec's ParseParams then fills ParametersTypes and nulls sourceTypes, and only
 * after that can DBParams.ParseParams convert the values and null its own strings. The
 * single-value classes follow the same two steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DBParamsSpec<T> where T : struct, IConvertible
{
    public T Type;
    public Type[] ParametersTypes;

    public List<string> sourceTypes;


    /// <summary>
    /// Each type name is converted once and sourceTypes is then nulled, so a second call would fail
    /// on the null list.
    /// </summary>
    public void ParseParams()
    {
        var sourceTypes = new List<Type>();
        for (var i = 0; i < this.sourceTypes.Count; i++)
        {
            sourceTypes.Add(Utils.ParseType(this.sourceTypes[i]));
        }
        this.ParametersTypes = sourceTypes.ToArray();
        this.sourceTypes = null;
    }
}

[Serializable]
public class DBParamSpec<T> where T : struct, IConvertible
{
    public T Type;
    public Type ParameterType;

    public String sourceType;

    public void ParseParam()
    {
        this.ParameterType = Utils.ParseType(this.sourceType);
        this.sourceType = null;
    }
}

[Serializable]
public class DBParams<Spec, TypeEnum> 
    where Spec : DBParamsSpec<TypeEnum>
    where TypeEnum : struct, IConvertible
{
    public TypeEnum Type;
    public object[] Parameters;
    public List<String> sourceParams;

    /// <summary>
    /// A missing list, or a count that differs from the spec, resets every value to its type's
    /// default. Otherwise only strings that fail conversion are replaced: with two types where only
    /// the second string fails, the first is kept.
    /// </summary>
    public void Validate(Spec spec)
    {
        if (this.sourceParams == null)
        {
            this.Init(spec);
            return;
        }

        if (this.sourceParams.Count != spec.sourceTypes.Count)
        {
            this.Init(spec);
            return;
        }

        for (var i = 0; i < spec.sourceTypes.Count; i++)
        {
            var type = Utils.ParseType(spec.sourceTypes[i]);
            var val = Utils.ConvertValue(this.sourceParams[i], type);
            if (val == null)
            {
                this.sourceParams[i] = Utils.GetDefaultValue(type).ToString();
            }
        }
    }

    public void Init(Spec spec)
    {
        this.sourceParams = new List<string>();
        for (var i = 0; i < spec.sourceTypes.Count; i++)
        {
            this.sourceParams.Add(Utils.GetDefaultValue(Utils.ParseType(spec.sourceTypes[i])).ToString());
        }
    }

    /// <summary>
    /// Strings are matched to spec.ParametersTypes by index, so the spec must already be parsed and
    /// hold at least as many types.
    /// </summary>
    public void ParseParams(Spec spec)
    {
        var parameters = new List<object>();
        for (var i = 0; i < this.sourceParams.Count; i++)
        {
            parameters.Add(Utils.ConvertValue(this.sourceParams[i], spec.ParametersTypes[i]));
        }
        this.Parameters = parameters.ToArray();
        this.sourceParams = null;
    }

    public void ToStringList(ref List<String> outStrings)
    {
        outStrings.Add(this.Type.ToString());
        if (this.sourceParams == null)
            Debug.Log("source params null");
        for (var i = 0; i < this.sourceParams.Count; i++)
        {
            outStrings.Add(this.sourceParams[i]);
        }
    }

    /// <summary>
    /// Compares the parsed Parameters element by element with Equals, so both sides must have been
    /// through ParseParams.
    /// </summary>
    public bool EqualTo(DBParams<Spec, TypeEnum> other)
    {
        if (this.Parameters.Length != other.Parameters.Length)
            return false;

        for (var i = 0; i < this.Parameters.Length; i++)
        {
            if (!this.Parameters[i].Equals(other.Parameters[i]))
                return false;
        }
        return true;
    }
}

[Serializable]
public class DBParam<Spec, TypeEnum>
    where Spec : DBParamSpec<TypeEnum>
    where TypeEnum : struct, IConvertible
{
    public TypeEnum Type;
    public object Parameter;
    public string sourceParam;

    public void ParseParam(Spec spec)
    {
        this.Parameter = Utils.ConvertValue(this.sourceParam, spec.ParameterType);
        this.sourceParam = null;
    }
}
