// Stand-in for Unity's UnityEngine.Resources: there are no asset files here, so Load gives a blank asset named after its path.
using System;

namespace UnityEngine {
    public static class Resources {
        public static T Load<T>(string path) where T : Object {
            T asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = path;
            return asset;
        }
    }
}
