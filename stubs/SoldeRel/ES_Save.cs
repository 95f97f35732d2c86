// Stand-in for the encrypted-save package's ES_Save: a plain JSON file store (no encryption) under
// Application.persistentDataPath, one file "<key>.save" per key (a leading '/' in the key is ignored).
using System.IO;
using System.Text.Json;

namespace SoldeRel.EncryptedSave
{
    public static class ES_Save
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        static string PathOf(string key) => Path.Combine(UnityEngine.Application.persistentDataPath, key.TrimStart('/', '\\') + ".save");

        public static bool Exists(string key) => File.Exists(PathOf(key));

        public static T Load<T>(string key) => JsonSerializer.Deserialize<T>(File.ReadAllText(PathOf(key)), options);

        public static void Save<T>(T data, string key)
        {
            var path = PathOf(key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(data, options));
        }
    }
}
