// Stand-in for Unity written for this project: the engine's built-in resources that the catalogue's model views name.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class Resources
    {
        /// <summary>The engine's built-in meshes, by their names ("Cube.fbx", "Sphere.fbx", ...): the primitives; null for other names.</summary>
        public static Object GetBuiltinResource(Type type, string path)
        {
            if (type != typeof(Mesh) || !path.EndsWith(".fbx") || !Enum.TryParse(Path.GetFileNameWithoutExtension(path), out PrimitiveType primitive)) return null;
            return Mesh.Primitive(primitive);
        }

        public static T GetBuiltinResource<T>(string path) where T : Object { return (T)GetBuiltinResource(typeof(T), path); }
    }
}
