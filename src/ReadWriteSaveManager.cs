using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps named values in a Data saved as a json file under Application.persistentDataPath. The
/// last flag of each call writes the file now.
/// </summary>
public class ReadWriteSaveManager : MonoBehaviour
{
    public static ReadWriteSaveManager Instance;
    private Data data = new Data();
    private string path;

    void Awake()
    {
        Instance = this;
        path = Path.Combine(Application.persistentDataPath, "save.json");
        if (File.Exists(path))
        {
            data = JsonUtility.FromJson<Data>(File.ReadAllText(path));
        }
    }

    /// <summary>
    /// The stored value, else the fallback; with write, a missing value is stored and written.
    /// </summary>
    public int GetData(string name, int fallback, bool write)
    {
        DataInt d = System.Array.Find(data.ints, x => x.name == name);
        if (d != null)
        {
            return d.value;
        }
        if (write)
        {
            SetData(name, fallback, true);
        }
        return fallback;
    }

    public bool GetData(string name, bool fallback, bool write)
    {
        DataBool d = System.Array.Find(data.bools, x => x.name == name);
        if (d != null)
        {
            return d.value;
        }
        if (write)
        {
            SetData(name, fallback, true);
        }
        return fallback;
    }

    public void SetData(string name, int value, bool write)
    {
        List<DataInt> ints = new List<DataInt>(data.ints);
        ints.RemoveAll(x => x.name == name);
        ints.Add(new DataInt(name, value));
        data.ints = ints.ToArray();
        if (write)
        {
            Save();
        }
    }

    public void SetData(string name, bool value, bool write)
    {
        List<DataBool> bools = new List<DataBool>(data.bools);
        bools.RemoveAll(x => x.name == name);
        bools.Add(new DataBool(name, value));
        data.bools = bools.ToArray();
        if (write)
        {
            Save();
        }
    }

    private void Save()
    {
        File.WriteAllText(path, JsonUtility.ToJson(data));
    }
}
