// Stand-in for the SimpleFileBrowser asset's static FileBrowser (its old API), written for this project: the load dialog takes its answer from FileBrowser.PickedPath, which the host sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SimpleFileBrowser
{
    public class FileBrowser
    {
        /// <summary>
        /// A named group of file extensions ("Images": .jpg, .png).
        /// </summary>
        public class Filter
        {
            public readonly string name;
            public readonly HashSet<string> extensions;
            public readonly string defaultExtension;

            public Filter(string name)
            {
                this.name = name;
                extensions = null;
                defaultExtension = null;
            }

            public Filter(string name, string extension)
            {
                this.name = name;
                extension = extension.ToLowerInvariant();
                extensions = new HashSet<string> { extension };
                defaultExtension = extension;
            }

            public Filter(string name, params string[] extensions)
            {
                this.name = name;
                this.extensions = new HashSet<string>();
                for (int i = 0; i < extensions.Length; i++)
                {
                    this.extensions.Add(extensions[i].ToLowerInvariant());
                }
                defaultExtension = extensions.Length > 0 ? extensions[0].ToLowerInvariant() : null;
            }

            public bool Accepts(string path)
            {
                if (extensions == null) return true;
                return extensions.Contains(Path.GetExtension(path).ToLowerInvariant());
            }

            public override string ToString()
            {
                return extensions == null ? name : name + " (" + string.Join(", ", extensions) + ")";
            }
        }

        /// <summary>
        /// The host's answer to the dialog: the path of the chosen file or folder, or an empty
        /// string to cancel. It may be set before the dialog opens; the dialog takes it and clears
        /// it.
        /// </summary>
        public static string PickedPath;

        public static bool IsOpen { get; private set; }
        public static bool Success { get; private set; }
        public static string Result { get; private set; }

        static readonly List<Filter> filters = new List<Filter>();
        static bool showAllFilesFilter = true;
        static Filter defaultFilter;
        static readonly HashSet<string> excludedExtensions = new HashSet<string>();
        static readonly Dictionary<string, string> quickLinks = new Dictionary<string, string>();

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters)
        {
            FileBrowser.showAllFilesFilter = showAllFilesFilter;
            FileBrowser.filters.Clear();
            defaultFilter = null;
            if (filters != null) FileBrowser.filters.AddRange(filters);
        }

        public static void SetFilters(bool showAllFilesFilter, IEnumerable<Filter> filters)
        {
            SetFilters(showAllFilesFilter, new List<Filter>(filters).ToArray());
        }

        /// <summary>
        /// Picks the filter holding the extension as the one shown first; false when none does.
        /// </summary>
        public static bool SetDefaultFilter(string defaultFilter)
        {
            if (defaultFilter == null) { FileBrowser.defaultFilter = null; return true; }
            string ext = defaultFilter.ToLowerInvariant();
            for (int i = 0; i < filters.Count; i++)
            {
                if (filters[i].extensions != null && filters[i].extensions.Contains(ext))
                {
                    FileBrowser.defaultFilter = filters[i];
                    return true;
                }
            }
            return false;
        }

        public static void SetExcludedExtensions(params string[] excludedExtensions)
        {
            FileBrowser.excludedExtensions.Clear();
            if (excludedExtensions == null) return;
            for (int i = 0; i < excludedExtensions.Length; i++)
            {
                FileBrowser.excludedExtensions.Add(excludedExtensions[i].ToLowerInvariant());
            }
        }

        /// <summary>
        /// Adds a named shortcut to a folder; false when the folder does not exist here or the
        /// name is taken.
        /// </summary>
        public static bool AddQuickLink(string name, string path, Sprite icon = null)
        {
            if (string.IsNullOrEmpty(name) || quickLinks.ContainsKey(name) || !Directory.Exists(path)) return false;
            quickLinks.Add(name, path);
            return true;
        }

        /// <summary>
        /// Opens the load dialog and waits, a frame at a time, for the host's PickedPath. The
        /// dialog succeeds when the path exists (a folder in folder mode, otherwise a file that
        /// the filters admit and whose extension is not excluded); Success and Result tell.
        /// </summary>
        public static IEnumerator WaitForLoadDialog(bool folderMode = false, string initialPath = null, string title = "Load", string loadButtonText = "Select")
        {
            if (IsOpen)
            {
                Debug.LogError("Error: Multiple dialogs are not allowed!");
                yield break;
            }
            IsOpen = true;
            Success = false;
            Result = null;
            Debug.Log("FileBrowser: " + title + " (" + loadButtonText + ") waiting for a path");
            while (PickedPath == null)
            {
                yield return null;
            }
            string picked = PickedPath;
            PickedPath = null;
            IsOpen = false;

            if (picked.Length == 0) yield break;
            if (!Path.IsPathRooted(picked) && !string.IsNullOrEmpty(initialPath)) picked = Path.Combine(initialPath, picked);
            if (folderMode)
            {
                if (!Directory.Exists(picked)) yield break;
            }
            else
            {
                if (!File.Exists(picked) || !Admits(picked)) yield break;
            }
            Result = Path.GetFullPath(picked);
            Success = true;
        }

        static bool Admits(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if (excludedExtensions.Contains(ext)) return false;
            if (showAllFilesFilter || filters.Count == 0) return true;
            for (int i = 0; i < filters.Count; i++)
            {
                if (filters[i].Accepts(path)) return true;
            }
            return false;
        }
    }
}
