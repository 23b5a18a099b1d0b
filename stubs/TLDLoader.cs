// Stand-in for the mod loader: the Mod base class the mod overrides and the bundle loader it calls.
// The loader's own part, creating the mod and calling its hooks, is done by example/.
using System;
using System.IO;
using UnityEngine;

namespace TLDLoader
{
    public abstract class Mod
    {
        public abstract string ID { get; }
        public abstract string Name { get; }
        public abstract string Author { get; }
        public abstract string Version { get; }
        public virtual bool UseAssetsFolder => false;
        public virtual bool LoadInMenu => false;
        public virtual bool LoadInDB => false;
        public virtual void OnLoad() { }
        public virtual void OnGUI() { }
        public virtual void Update() { }
        public virtual void OnMenuLoad() { }
        public virtual void dbLoad() { }
    }

    public static class LoadAssets
    {
        /// <summary>Opens Assets/&lt;mod ID&gt;/&lt;name&gt; under the running program's base folder.</summary>
        public static AssetBundle LoadBundle(Mod mod, string name)
        {
            return AssetBundle.LoadFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", mod.ID, name));
        }
    }
}
