/*
 * Static scroll, item and name-map fields for a shortcut settings view; Show has an empty body.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    public class ShortcutSettings
    {
        private static SortedDictionary<string, int> sortedToolsByFullname_ = null;

        private static int selectedShortcutItem_ = 0;
        private static Vector2 scrollPosition_ = Vector2.zero;
        public static void Show()
        {
        }
    }
}
