// Loads a plain data file that ships with the game (src/Data/NAME.json, copied next to the game)
// into a scene component's fields, as Unity's scene loader fills the serialized values that a
// scene file holds. Each top-level JSON property names a field of the component.
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;

public static class SceneData
{
    static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() } };

    public static T Load<T>(T target, string name)
    {
        using var doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name + ".json")));
        foreach (var p in doc.RootElement.EnumerateObject())
        {
            var f = target.GetType().GetField(p.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                ?? throw new Exception(name + ": no field " + p.Name);
            f.SetValue(target, p.Value.Deserialize(f.FieldType, Options));
        }
        return target;
    }
}
