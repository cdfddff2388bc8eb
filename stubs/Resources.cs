// Stand-in for Unity's Resources (UnityEngine): loads assets from the folder named Resources beside the
// running program, the path given without its extension. A TextAsset is the file's text, a Texture2D the
// decoded PNG, a Sprite a sprite over that whole texture. A MonoBehaviour or ScriptableObject comes from a
// prefab file whose lines read "field: path", each naming a serialized field and the asset to put in it.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string fullPath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string directory = Path.GetDirectoryName(fullPath);
            string[] files = Directory.Exists(directory) ? Directory.GetFiles(directory, Path.GetFileName(fullPath) + ".*") : new string[0];
            if (files.Length == 0)
                return null;

            // The first file with the name is used whatever the asked type; Unity returns only an
            // asset of that type.
            Object asset;
            if (systemTypeInstance == typeof(TextAsset))
                asset = new TextAsset(File.ReadAllText(files[0]));
            else if (systemTypeInstance == typeof(Texture2D))
                asset = Texture2D.LoadPNG(files[0]);
            else if (systemTypeInstance == typeof(Sprite))
                asset = Sprite.Create(Texture2D.LoadPNG(files[0]), default, default, 100f);
            else
                asset = LoadPrefab(files[0], systemTypeInstance);

            asset.name = Path.GetFileNameWithoutExtension(files[0]);
            return asset;
        }

        private static Object LoadPrefab(string file, Type type)
        {
            var asset = (Object)Activator.CreateInstance(type, true);
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split(':', 2);
                if (parts.Length < 2)
                    continue;

                FieldInfo field = type.GetField(parts[0].Trim(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                field.SetValue(asset, Load(parts[1].Trim(), field.FieldType));
            }
            return asset;
        }
    }
}
