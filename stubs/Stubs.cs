// Stand-ins for what no registry serves: plain ones for Unity, BepInEx and the game (RoR2 and
// its hooks), and a small working replacement for the parts of R2API that the plugin calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RoR2;
using UnityEngine;

namespace UnityEngine
{
    public class Object { public string name; }
    public class Component : Object { public GameObject gameObject; }
    public class MonoBehaviour : Component { }
    public class Renderer : Component { }
    public class Material : Object { }
    public class Mesh : Object { }
    public class Sprite : Object { public Color[] colors; }

    public struct Color
    {
        public float r, g, b;
        public Color(float r, float g, float b) => (this.r, this.g, this.b) = (r, g, b);
        public static Color black => new Color(0, 0, 0);
        /// <summary>
        /// Unlike Unity's Color, this struct has no alpha channel, so black and white carry only r,
        /// g and b.
        /// </summary>
        public static Color white => new Color(1, 1, 1);
    }

    public class GameObject
    {
        readonly List<Component> components = new List<Component>();

        // Runs Awake as the engine does: so BepInEx starts a plugin.
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        /// <summary>
        /// Unlike Unity, which searches the object and its children, this looks only at the
        /// components added to this object and ignores includeInactive.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class AssetBundle
    {
        string[] paths;

        /// <summary>
        /// Unity reads a binary asset bundle here; this stub reads the stream as text and splits it
        /// on newlines into a list of asset paths.
        /// </summary>
        public static AssetBundle LoadFromStream(Stream stream) => new AssetBundle { paths = new StreamReader(stream).ReadToEnd().Trim().Split('\n') };
        /// <summary>
        /// Each call builds a new object named after the path, whereas Unity returns the asset
        /// stored in the bundle.
        /// </summary>
        public T LoadAsset<T>(string path) where T : Object, new() => Array.IndexOf(paths, path) < 0 ? null : new T { name = path };
    }

    public static class Resources
    {
        // R2API hooks this: "@Prefix:path" goes to the bundle registered as "@Prefix".
        public static T Load<T>(string path) where T : Object, new()
        {
            var parts = path.Split(new[] { ':' }, 2);
            return parts.Length == 2 && R2API.ResourcesAPI.Bundles.TryGetValue(parts[0], out var bundle) ? bundle.LoadAsset<T>(parts[1]) : null;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { On }
}

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour { }
    public class BepInPlugin : Attribute { public BepInPlugin(string guid, string name, string version) { } }

    public class BepInDependency : Attribute { public enum DependencyFlags { HardDependency } public BepInDependency(string guid, DependencyFlags flags) { } }
}

namespace RoR2
{
    public enum SurvivorIndex { Mage }
    public class SurvivorDef { public GameObject bodyPrefab; }
    public class ModelSkinController : MonoBehaviour { public SkinDef[] skins; }
    public class CharacterModel
    {
        public struct RendererInfo { public Material defaultMaterial; public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode; public bool ignoreOverlays; public Renderer renderer; }
    }

    public class SkinDef : UnityEngine.Object
    {
        public R2API.LoadoutAPI.SkinDefInfo info;
        public struct MeshReplacement { public Mesh mesh; public Renderer renderer; }
        public struct GameObjectActivation { } public struct ProjectileGhostReplacement { } public struct MinionSkinReplacement { }
    }

    public static class Language
    {
        internal static readonly Dictionary<(string, string), string> strings = new Dictionary<(string, string), string>();

        public static string GetString(string token, string language) => strings.TryGetValue((language, token), out var value) || strings.TryGetValue((null, token), out value) ? value : token;
    }

    public static class BodyCatalog
    {
        static GameObject[] bodyPrefabs;
        static SkinDef[][] skins;

        internal static void Init(params GameObject[] bodies)
        {
            bodyPrefabs = bodies;
            skins = Array.ConvertAll(bodies, body => body.GetComponentInChildren<ModelSkinController>().skins);
        }

        public static int FindBodyIndex(GameObject body) => Array.IndexOf(bodyPrefabs, body);
        public static SkinDef[] GetBodySkins(int bodyIndex) => skins[bodyIndex];
    }

    public static class SurvivorCatalog
    {
        static SurvivorDef[] survivorDefs;

        public static SurvivorDef GetSurvivorDef(SurvivorIndex survivorIndex) => survivorDefs[(int)survivorIndex];

        // The game's own Init, inside the hooks, fills the catalogs.
        public static void Init() => On.RoR2.SurvivorCatalog.Run(() =>
        {
            var body = new GameObject();
            for (int i = 0; i < 8; i++) body.AddComponent<Renderer>().name = "Renderer" + i;
            body.AddComponent<ModelSkinController>().skins = new[] { new SkinDef { name = "Default", info = { NameToken = "DEFAULT_SKIN" } } };
            survivorDefs = new[] { new SurvivorDef { bodyPrefab = body } };
            BodyCatalog.Init(body);
        });
    }
}

namespace On.RoR2
{
    public static class SurvivorCatalog
    {
        public delegate void orig_Init();
        public delegate void hook_Init(orig_Init orig);
        public static event hook_Init Init;

        internal static void Run(orig_Init orig)
        {
            foreach (hook_Init hook in Init?.GetInvocationList() ?? new Delegate[0]) { var inner = orig; orig = () => hook(inner); }
            orig();
        }
    }
}

namespace R2API
{
    public enum CompatibilityLevel { NoNeedForSync }
    public enum VersionStrictness { EveryoneNeedSameModVersion }
    public class NetworkCompatibility : Attribute { public NetworkCompatibility(CompatibilityLevel level, VersionStrictness strictness) { } }
    public class R2APISubmoduleDependency : Attribute { public R2APISubmoduleDependency(params string[] submodules) { } }
    public static class PrefabAPI { }
    public static class SurvivorAPI { }

    public class AssetBundleResourcesProvider
    {
        internal string prefix; internal AssetBundle bundle;
        public AssetBundleResourcesProvider(string prefix, AssetBundle bundle) => (this.prefix, this.bundle) = (prefix, bundle);
    }

    public static class ResourcesAPI
    {
        internal static readonly Dictionary<string, AssetBundle> Bundles = new Dictionary<string, AssetBundle>();
        public static void AddProvider(AssetBundleResourcesProvider provider) => Bundles[provider.prefix] = provider.bundle;
    }

    public static class LanguageAPI
    {
        public static void Add(string key, string value, string language = null) => Language.strings[(language, key)] = value;
    }

    public static class LoadoutAPI
    {
        public struct SkinDefInfo
        {
            public Sprite Icon; public string Name, NameToken, UnlockableName; public GameObject RootObject; public SkinDef[] BaseSkins;
            public SkinDef.GameObjectActivation[] GameObjectActivations; public CharacterModel.RendererInfo[] RendererInfos;
            public SkinDef.MeshReplacement[] MeshReplacements; public SkinDef.ProjectileGhostReplacement[] ProjectileGhostReplacements;
            public SkinDef.MinionSkinReplacement[] MinionSkinReplacements;
        }

        /// <summary>
        /// R2API draws a sprite from the four colors; this stub only keeps them in an array, in the
        /// order top, right, bottom, left.
        /// </summary>
        public static Sprite CreateSkinIcon(Color top, Color right, Color bottom, Color left) => new Sprite { colors = new[] { top, right, bottom, left } };
        public static SkinDef CreateNewSkinDef(SkinDefInfo skinDefInfo) => new SkinDef { name = skinDefInfo.Name, info = skinDefInfo };
    }
}

namespace R2API.Utils
{
    public static class Reflection
    {
        static FieldInfo Field(Type type, string name) => type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic);
        public static T GetFieldValue<T>(Type staticType, string fieldName) => (T)Field(staticType, fieldName).GetValue(null);
        public static void SetFieldValue<T>(Type staticType, string fieldName, T value) => Field(staticType, fieldName).SetValue(null, value);
    }
}
