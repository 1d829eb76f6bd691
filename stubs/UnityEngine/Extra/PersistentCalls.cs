// Stand-in for the Unity engine, written for this project: a view's saved listeners (an event's persistent calls).
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static partial class ViewLoader
    {
        /// <summary>An event with the listeners saved in the view: [{"target": path, "method": name}], the method of a component on that object.</summary>
        static object PersistentCalls(JArray calls, Type type, GameObject root)
        {
            var e = (Events.UnityEventBase)Activator.CreateInstance(type);
            foreach (JObject call in calls)
            {
                var go = (GameObject)Resolve((string)call["target"], typeof(GameObject), root);
                string method = (string)call["method"];
                Component target = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(m => m.Name == method));
                e.m_PersistentCalls.Add(new Events.PersistentCall { m_Target = target ?? throw new ArgumentException("View " + root.name + ": no method " + method + " at " + call["target"]), m_MethodName = method });
            }
            return e;
        }
    }
}
