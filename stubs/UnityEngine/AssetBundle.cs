// Stand-in for Unity's AssetBundle. The game's bundles are built by the Unity editor and are not in this
// repository: a bundle here is its path under Application.streamingAssetsPath. Text assets are read from the
// files there (the game's data files); a sprite or audio clip is a blank placeholder of the asked name; a
// prefab is a blank placeholder GameObject built by Placeholders from the table in PrefabTable.cs.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundle : Object
    {
        string m_Path;
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        // the load finishes at the next frame, as an asynchronous load would
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var bundle = new AssetBundle { m_Path = path, name = Path.GetFileName(path) };
            return new AssetBundleCreateRequest { assetBundle = bundle, m_DoneFrame = Time.frameCount + 1 };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!m_Loaded.TryGetValue(typeof(T).Name + "/" + name, out var asset))
                m_Loaded[typeof(T).Name + "/" + name] = asset = Load(typeof(T), name);
            return asset as T;
        }

        public T[] LoadAllAssets<T>() where T : Object =>
            Placeholders.BundleContents(name).Select(n => LoadAsset<T>(n)).Where(a => a != null).ToArray();

        Object Load(System.Type type, string assetName)
        {
            if (type == typeof(TextAsset))
            {
                var file = new[] { ".json", ".txt", "" }.Select(ext => Path.Combine(m_Path, assetName + ext)).FirstOrDefault(File.Exists);
                return file == null ? null : new TextAsset { name = assetName, text = File.ReadAllText(file) };
            }
            if (type == typeof(Sprite)) return new Sprite { name = assetName };
            if (type == typeof(AudioClip)) return new AudioClip { name = assetName };
            if (type == typeof(GameObject)) return Placeholders.Build(assetName);
            return null;
        }
    }
}
