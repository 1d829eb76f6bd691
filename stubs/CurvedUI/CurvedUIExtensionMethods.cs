// Stand-in for the CurvedUI asset's extension methods, written for this project: only the members the project calls.
using UnityEngine;

namespace CurvedUI
{
    public static class CurvedUIExtensionMethods
    {
        /// <summary>
        /// The component of type T on the transform's object, added first when it has none.
        /// </summary>
        public static T AddComponentIfMissing<T>(this Transform transform) where T : Component
        {
            T component = transform.GetComponent<T>();
            if (component == null)
            {
                component = transform.gameObject.AddComponent<T>();
            }
            return component;
        }
    }
}
