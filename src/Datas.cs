/*
 * Defines serializable name-value records for booleans, ints, floats and strings, plus a Data
 * container that holds a version number and arrays of the bool, int and float records.
 */
using UnityEngine;

[System.Serializable]
public class Data
{
    public int version;
    /// <summary>
    /// The arrays start empty rather than null, so a new Data has zero entries of each kind.
    /// </summary>
    public DataBool[] bools = new DataBool[0];
    public DataInt[] ints = new DataInt[0];
    public DataFloat[] floats = new DataFloat[0];
}

[System.Serializable]
public class DataBool
{
    public string name;
    public bool value;

    public DataBool(string _name, bool _value)
    {
        name = _name;
        value = _value;
    }
}

[System.Serializable]
public class DataFloat
{
    public string name;
    public float value;

    public DataFloat(string _name, float _value)
    {
        name = _name;
        value = _value;
    }
}

[System.Serializable]
public class DataInt
{
    public string name;
    public int value;

    public DataInt(string _name, int _value)
    {
        name = _name;
        value = _value;
    }
}

/// <summary>
/// No array in Data holds DataString entries.
/// </summary>
[System.Serializable]
public class DataString
{
    public string name;
    public string value;

    public DataString(string _name, string _value)
    {
        name = _name;
        value = _value;
    }
}
