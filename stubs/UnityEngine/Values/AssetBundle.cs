// Stand-in for UnityEngine (Unity 4 engine): AssetBundle, a named set of loaded objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        // The bundle's contents by asset name; whoever builds the bundle fills it.
        public readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public Object mainAsset { get; set; }

        public Object Load(string name, Type type)
        {
            if (!assets.TryGetValue(name, out var o) || o == null) return null;
            if (type.IsInstanceOfType(o)) return o;
            return o is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var o in assets.Values) if (o != null) DestroyImmediate(o);
            assets.Clear();
            mainAsset = null;
        }
    }
}
