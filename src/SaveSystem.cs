using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Keeps the values in one JSON file in the data folder, written again at each SetValue.
/// </summary>
public class SaveSystem
{
    readonly string path = Path.Combine(Application.persistentDataPath, "save.json");
    readonly Dictionary<string, JsonElement> values;

    public SaveSystem()
    {
        values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
    }

    public T GetValue<T>(string key) => GetValue(key, default(T));

    public T GetValue<T>(string key, T defaultValue) => values.TryGetValue(key, out var value) ? value.Deserialize<T>() : defaultValue;

    public void SetValue<T>(string key, T value)
    {
        values[key] = JsonSerializer.SerializeToElement(value);
        File.WriteAllText(path, JsonSerializer.Serialize(values));
    }
}
