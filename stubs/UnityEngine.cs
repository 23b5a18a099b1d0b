// Stand-in for the Unity engine: a plain object and component model with only the members that the
// mod, the host example and the tests call. Nothing is rendered; a mesh is a name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T));
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public bool TryGetComponent<T>(out T component) where T : Component
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>This object's components of type T, then those of every object below it.</summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        /// <summary>Calls the method of that name on each component that has one.</summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToArray())
            {
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(component, null);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public void SetParent(Transform parent)
        {
            parent.children.Add(this);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>In the stand-in, mesh and sharedMesh are one and the same mesh.</summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Mesh : Object { }

    public class Material : Object { }

    public class Sprite : Object { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponentAttribute : Attribute { }

    /// <summary>
    /// Reads a placeholder bundle: a text file, one line an asset, "&lt;asset name&gt; &lt;mesh name&gt;"
    /// (lines starting with # are comments). Each asset is a GameObject carrying a MeshFilter with that mesh.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly List<GameObject> assets = new List<GameObject>();

        public static AssetBundle LoadFromFile(string path)
        {
            AssetBundle bundle = new AssetBundle();
            foreach (string line in File.ReadAllLines(path).Where(line => !line.StartsWith("#")))
            {
                string[] parts = line.Split(' ');
                GameObject asset = new GameObject(parts[0]);
                asset.AddComponent<MeshFilter>().mesh = new Mesh { name = parts[1] };
                bundle.assets.Add(asset);
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return assets.Find(asset => asset.name == name) as T;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return assets.OfType<T>().ToArray();
        }

        /// <summary>Frees the bundle; the assets already loaded from it stay with their holders.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            assets.Clear();
        }
    }
}
