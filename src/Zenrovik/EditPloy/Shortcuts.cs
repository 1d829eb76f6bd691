/*
 * Maps modifier-plus-key pairs to tools. UpdateShortcuts builds the map from ToolFactory's
 * name-sorted list, and ProcessShortcut matches a pressed key and the current event's modifiers
 * against it to switch tools. ResetShortcuts copies shortcuts declared on tool class attributes
 * back into ToolFactory's entries. LoadShortcuts rebuilds the map. ProcessShortcut finds nothing
 * until the map has been built.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    public class Shortcuts
    {
        static string shortcut_path = EditorDecl.Name + ".Shortcut";
        /// <summary>
        /// Key is (modifiers, keycode). When two tools share a shortcut, the first one in name
        /// order keeps it.
        /// </summary>
        static Dictionary<KeyValuePair<EventModifiers, KeyCode>, ToolAttribute> toolsSortedByShortucut_
            = new Dictionary<KeyValuePair<EventModifiers, KeyCode>, ToolAttribute>();

        public static bool ProcessShortcut(KeyCode keycode)
        {
            // A None key, or an unavailable editor, returns false without checking the map.
            if (keycode == KeyCode.None || !UModelerEditor.IsUModelerAvailable())
                return false;

            Event current = Event.current;
            foreach (var i in toolsSortedByShortucut_)
            {
                KeyCode keyCodeOfTool = i.Key.Value;
                EventModifiers modifierOfTool = i.Key.Key;

                // Only Shift, Control and Alt are compared, so other modifier flags neither block
                // nor require a match. Example: Control+S matches only with Control down and Shift
                // and Alt up.
                bool shift = (modifierOfTool & EventModifiers.Shift) > 0;
                bool control = (modifierOfTool & EventModifiers.Control) > 0;
                bool alt = (modifierOfTool & EventModifiers.Alt) > 0;

                if (keycode == keyCodeOfTool
                    && shift == current.shift
                    && control == current.control
                    && alt == current.alt)
                {
                    EditPolyEx.SwitchTool(ToolFactory.FindTool(i.Value.name), ESwitchOptions.None);
                    return true;
                }
            }
            return false;
        }

        public static void UpdateShortcuts()
        {
            toolsSortedByShortucut_.Clear();
            for (int i = 0; i < ToolFactory.toolListSortedByName.Count; ++i)
            {
                ToolAttribute tool = ToolFactory.toolListSortedByName[i];
                if (tool.shortcutKeycode != KeyCode.None)
                {
                    KeyValuePair<EventModifiers, KeyCode> shortcut = new KeyValuePair<EventModifiers, KeyCode>(tool.shortcutModifiers, tool.shortcutKeycode);
                    // A duplicate is logged and skipped rather than replacing the existing entry.
                    if (!toolsSortedByShortucut_.ContainsKey(shortcut))
                        toolsSortedByShortucut_.Add(shortcut, tool);
                    else
                        Debug.Log(tool.shortcutModifiers + "+" + tool.shortcutKeycode + " is duplicated with " + toolsSortedByShortucut_[shortcut].name + " and " + tool.name);
                }
            }
        }

        public static void StoreShortcuts()
        {
            for (int i = 0; i < ToolFactory.toolListSortedByName.Count; ++i)
            {
                ToolAttribute toolAttribute = ToolFactory.toolListSortedByName[i];
                string val = EditorUtil.ToShortcutText(toolAttribute.shortcutModifiers, toolAttribute.shortcutKeycode);
            }
        }

        public static void ResetShortcuts()
        {
            for (int i = 0; i < ToolFactory.toolListSortedByName.Count; ++i)
            {
                ToolAttribute toolAttribute = ToolFactory.toolListSortedByName[i];
            }

            // Scans non-abstract BaseTool subclasses in the executing assembly. The attribute is
            // found by the type name "ToolAttribute", and only the first one per class is used.
            // Its declared key and modifiers overwrite the registered entry with the same
            // Identifier. The map itself is rebuilt only when UpdateShortcuts runs.
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Type toolType = typeof(BaseTool);
            foreach (System.Type typeinfo in assembly.GetTypes())
            {
                if (typeinfo.IsClass && typeinfo.IsSubclassOf(toolType) && !typeinfo.IsAbstract)
                {
                    object[] attributes = typeinfo.GetCustomAttributes(false);
                    for (int i = 0; i < attributes.Length; ++i)
                    {
                        if (attributes[i].GetType().Name == "ToolAttribute")
                        {
                            ToolAttribute tool = (ToolAttribute)attributes[i];
                            if (ToolFactory.sortedToolsByIdentifier.ContainsKey(tool.Identifier))
                            {
                                ToolAttribute toolAttribute1 = ToolFactory.sortedToolsByIdentifier[tool.Identifier];
                                toolAttribute1.shortcutKeycode = tool.shortcutKeycode;
                                toolAttribute1.shortcutModifiers = tool.shortcutModifiers;
                            }
                            break;
                        }
                    }
                }
            }
        }

        public static void LoadShortcuts()
        {
            for (int i = 0; i < ToolFactory.toolListSortedByName.Count; ++i)
            {
                ToolAttribute toolAttribute = ToolFactory.toolListSortedByName[i];
            }
            // Rebuilds the lookup map from the current tool attributes.
            UpdateShortcuts();
        }
    }
}
