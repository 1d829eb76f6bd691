/*
 * Build runs once, on the first call to any member, and fills three views of the same
 * ToolAttribute objects: a list by class name, a dictionary sorted by identifier and a lookup by
 * type. Every Find method goes through these views. The instance it returns comes from the
 * attribute, so one tool object exists per class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// The registry of tools: every non-abstract BaseTool class marked with [Tool], one instance
    /// each (created on first use by ToolAttribute.instance).
    /// </summary>
    public static class ToolFactory
    {
        static List<ToolAttribute> toolListSortedByName_;
        static SortedDictionary<ToolIdentifier, ToolAttribute> sortedToolsByIdentifier_;
        static Dictionary<Type, ToolAttribute> byType_;

        static void Build()
        {
            // Once the list exists the registry is complete, and it is never rebuilt.
            if (toolListSortedByName_ != null)
                return;
            toolListSortedByName_ = new List<ToolAttribute>();
            sortedToolsByIdentifier_ = new SortedDictionary<ToolIdentifier, ToolAttribute>();
            byType_ = new Dictionary<Type, ToolAttribute>();

            List<Type> types = new List<Type>();
            // Only types in BaseTool's own assembly are scanned.
            foreach (Type type in typeof(BaseTool).Assembly.GetTypes())
            {
                if (type.IsClass && !type.IsAbstract && type.IsSubclassOf(typeof(BaseTool)))
                    types.Add(type);
            }
            // Sorting by full name fixes the order in which clashing identifiers are resolved, so
            // the same tool is bumped the same way on every run.
            types.Sort((a, b) => string.CompareOrdinal(a.FullName, b.FullName));
            for (int i = 0; i < types.Count; i++)
            {
                // The attribute is read with inherit set to false, so a subclass of a registered
                // tool is a tool only when it carries its own [Tool].
                ToolAttribute attribute = (ToolAttribute)Attribute.GetCustomAttribute(types[i], typeof(ToolAttribute), false);
                if (attribute == null)
                    continue;
                attribute.type = types[i];
                attribute.name = types[i].Name;
                if (string.IsNullOrEmpty(attribute.displayName))
                    attribute.displayName = EditorUtil.ToDisplayName(types[i].Name.EndsWith("Tool") ? types[i].Name.Substring(0, types[i].Name.Length - 4) : types[i].Name);
                // Tools declaring the same group and priority keep their declared order by the
                // secondary priority.
                while (sortedToolsByIdentifier_.ContainsKey(attribute.Identifier))
                {
                    // Bumping repeats until the identifier is free. For two tools declared at one
                    // group and priority 3, the one first by full name keeps 3 and the later one
                    // is moved on.
                    attribute.priority++;
                    attribute.secondaryPriority++;
                }
                sortedToolsByIdentifier_.Add(attribute.Identifier, attribute);
                byType_.Add(types[i], attribute);
                toolListSortedByName_.Add(attribute);
            }
            // The loop added tools in full-name order, so the list is re-sorted here by short
            // name.
            toolListSortedByName_.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        }

        public static List<ToolAttribute> toolListSortedByName
        {
            get
            {
                Build();
                return toolListSortedByName_;
            }
        }

        /// <summary>
        /// Returns the registry's own dictionary, not a copy, so changes to it change later
        /// lookups.
        /// </summary>
        public static IDictionary<ToolIdentifier, ToolAttribute> sortedToolsByIdentifier
        {
            get
            {
                Build();
                return sortedToolsByIdentifier_;
            }
        }

        public static ToolAttribute FindAttribute(Type type)
        {
            Build();
            ToolAttribute attribute;
            return type != null && byType_.TryGetValue(type, out attribute) ? attribute : null;
        }

        /// <summary>
        /// The tool of this class (null for a class that is not a registered tool).
        /// </summary>
        public static BaseTool FindTool(Type type)
        {
            ToolAttribute attribute = FindAttribute(type);
            return attribute != null ? attribute.instance : null;
        }

        /// <summary>
        /// The tool with this class name.
        /// </summary>
        public static BaseTool FindTool(string name)
        {
            // Matches the short class name, not the full name, by a linear scan; the first match
            // in name order wins.
            Build();
            for (int i = 0; i < toolListSortedByName_.Count; i++)
                if (toolListSortedByName_[i].name == name)
                    return toolListSortedByName_[i].instance;
            return null;
        }

        public static BaseTool FindTool(ToolIdentifier identifier)
        {
            Build();
            ToolAttribute attribute;
            return sortedToolsByIdentifier_.TryGetValue(identifier, out attribute) ? attribute.instance : null;
        }

        /// <summary>
        /// A null or unregistered tool gives invalidID.
        /// </summary>
        public static ToolIdentifier FindToolIdentifier(BaseTool tool)
        {
            if (tool == null)
                return ToolIdentifier.invalidID;
            ToolAttribute attribute = FindAttribute(tool.GetType());
            return attribute != null ? attribute.Identifier : ToolIdentifier.invalidID;
        }

        public static string FindDisplayName(ToolIdentifier identifier)
        {
            Build();
            ToolAttribute attribute;
            // An unknown identifier gives an empty string.
            return sortedToolsByIdentifier_.TryGetValue(identifier, out attribute) ? attribute.displayName : string.Empty;
        }
    }
}
