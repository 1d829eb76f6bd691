// Stand-in for VRTK's SDK descriptions (VRTK 3.x), written for this project: the fallback SDK bases, the description and define-predicate attributes, and the type lookup the descriptors use.
using System;
using UnityEngine;

namespace VRTK
{
    /// <summary>Describes an SDK; a class may carry several, told apart by index.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class SDK_DescriptionAttribute : Attribute
    {
        public readonly string prettyName;
        public readonly string symbol;
        public readonly string vrDeviceName;
        public readonly string buildTargetGroup;
        public readonly int index;

        public SDK_DescriptionAttribute(string prettyName, string symbol, string vrDeviceName, string buildTargetGroup, int index = 0)
        {
            this.prettyName = prettyName;
            this.symbol = symbol;
            this.vrDeviceName = vrDeviceName;
            this.buildTargetGroup = buildTargetGroup;
            this.index = index;
        }

        /// <summary>Copies the description of another SDK class that has the same index.</summary>
        public SDK_DescriptionAttribute(Type typeToCopyExistingDescriptionFrom, int index = 0)
        {
            foreach (SDK_DescriptionAttribute d in (SDK_DescriptionAttribute[])GetCustomAttributes(typeToCopyExistingDescriptionFrom, typeof(SDK_DescriptionAttribute), false))
            {
                if (d.index == index)
                {
                    prettyName = d.prettyName;
                    symbol = d.symbol;
                    vrDeviceName = d.vrDeviceName;
                    buildTargetGroup = d.buildTargetGroup;
                    break;
                }
            }
            this.index = index;
        }
    }

    /// <summary>Marks a static bool method that tells whether a scripting define may be set for a build target group.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class SDK_ScriptingDefineSymbolPredicateAttribute : Attribute
    {
        public readonly string symbol;
        public readonly string buildTargetGroup;

        public SDK_ScriptingDefineSymbolPredicateAttribute(string symbol, string buildTargetGroup)
        {
            this.symbol = symbol;
            this.buildTargetGroup = buildTargetGroup;
        }
    }

    /// <summary>The SDK bases used when no headset SDK is present; SDK classes derive from them.</summary>
    public class SDK_FallbackSystem : ScriptableObject { }
    public class SDK_FallbackHeadset : ScriptableObject { }
    public class SDK_FallbackController : ScriptableObject { }
    public class SDK_FallbackBoundaries : ScriptableObject { }

    public static class VRTK_SharedMethods
    {
        /// <summary>The type with this full name in any loaded assembly, or null.</summary>
        public static Type GetTypeUnknownAssembly(string typeName)
        {
            Type type = Type.GetType(typeName);
            if (type != null)
            {
                return type;
            }
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
    }
}
