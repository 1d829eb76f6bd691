/*
 * Edits the editable mesh's smoothing groups from an inspector panel while the user selects
 * polygons. OnInspectorGUI draws a grid of group names that sets selected_group_ and a grid of
 * eight action buttons; each clicked action sits between an undo record and a model recompile.
 * Group actions need selected_group_ to be set, polygon actions read the current polygon
 * selection, and both report problems through warning dialogs. Auto Smooth splits the selection
 * into regions of adjacent faces with close normals and gives each region a new group. After each
 * action the panel's polygon count is refreshed from the selected group.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    [Tool(EToolGroup.Surface, true, desc = @"Manages smoothing groups for smooth shading.

<b>Steps</b>
1. Select Smoothing Group tool.
2. Select polygons with which you want to make a new smoothing group.
3. Type a smoothing group name in Group Name in Properties.
4. Click on Add Group button in Properties to add a new smoothing group.
5. Make sure that the new smoothing group with the name in Group Name property will be created.

<b>Steps - Auto Smooth</b>
1. Select Smoothing Group tool.
2. Select polygons you want to include for Auto Smooth.
3. Fill Angle property out with the specific angle.
4. Click on Auto Smooth button", docwebsite = "https://tooldocs.example/surfacetools.html#smoothing-group-tool", priority = 6)]
    public class SmoothingGroupTool : SelectTool
    {
        /// <summary>
        /// Button labels; their order must match the case numbers in OnInspectorGUI.
        /// </summary>
        GUIContent[] menuItems_;

        /// <summary>
        /// Index of the chosen group in the manager, or -1 for none; it is reset to -1 wherever
        /// groups are removed.
        /// </summary>
        [SerializeField]
        int selected_group_ = -1;

        public SmoothingGroupTool() :
            base(EElementType.Polygon)
        {
        }

        public void OnEnable()
        {
            // Uses the non-validating properties object, which holds the group name, the angle and
            // the displayed count.
            SetProperties(null, typeof(SmoothingGroupToolPropertiesNoValidate));

            menuItems_ = new GUIContent[]
            {
                EditorUtil.MakeTooltipGUIContent("Add Group", string.Empty, "Adds a new smoothing group from the current selected polygons."),
                EditorUtil.MakeTooltipGUIContent("Remove Group", string.Empty, "Removes the current smoothing group."),
                EditorUtil.MakeTooltipGUIContent("Rename Group", string.Empty, "Renames the current smoothing group."),
                EditorUtil.MakeTooltipGUIContent("Remove Empty", string.Empty, "Removes smoothing groups which have no polygons."),
                EditorUtil.MakeTooltipGUIContent("Select Polygons", string.Empty, "Selects polygons in the current smoothing group."),
                EditorUtil.MakeTooltipGUIContent("Add Polygons", string.Empty, "Adds the selected polygons to the current smoothing group."),
                EditorUtil.MakeTooltipGUIContent("Remove Polygons", string.Empty, "Gets rid of the selected polygons from the current smoothing group."),
                EditorUtil.MakeTooltipGUIContent("Auto Smooth", string.Empty, "Runs Auto Smooth from the selected polygons based on the value in Angle property. Auto Smooth sets the smoothing groups based on the angle between faces. Any two adjacent faces are put in the same smoothing group if the angle between their normals is less than the value in Angle property.")
            };
        }

        /// <summary>
        /// Typed group name with surrounding whitespace trimmed, so "  Floor " reads as "Floor".
        /// </summary>
        string groupName
        {
            get => PropertiesNoValidate<SmoothingGroupToolPropertiesNoValidate>().groupName.Trim();
        }

        /// <summary>
        /// Auto Smooth threshold in degrees; AutoSmooth converts it to radians.
        /// </summary>
        float angleForAutoSmooth
        {
            get => PropertiesNoValidate<SmoothingGroupToolPropertiesNoValidate>().angle;
        }

        SmoothingGroupManager smoothingGroups
        {
            get => EditPolyEx.Context.EditableMesh.smoothingGroups;
        }

        public override void Start()
        {
            base.Start();
            selected_group_ = -1;

            UpdatePolygonCountParam();
        }

        protected override void Cancel()
        {
            EditPolyEx.SwitchToolToDefault();
        }

        /// <summary>
        /// Copies the selected group's polygon count into the properties for display, or 0 when no
        /// group is selected.
        /// </summary>
        void UpdatePolygonCountParam()
        {
            var p = PropertiesNoValidate<SmoothingGroupToolPropertiesNoValidate>();

            // Get polygon count in the selected group to display in Polygons.
            if (selected_group_ != -1)
            {
                var group = smoothingGroups.GetSmoothingGroup(selected_group_);
                p.polygonCount = group.GetPolygonCount();
            }
            else
            {
                p.polygonCount = 0;
            }
        }

        /// <summary>
        /// Undo can change group membership, so the displayed count is refreshed.
        /// </summary>
        public override void JobsAfterUndo()
        {
            base.JobsAfterUndo();
            UpdatePolygonCountParam();
        }

        public override bool OnInspectorGUI(bool display = true)
        {
            if (!display)
            {
                return true;
            }

            var props = PropertiesNoValidate<SmoothingGroupToolPropertiesNoValidate>();

            // A change made earlier in this GUI pass refreshes the count, and the flag is cleared
            // so the check after the name grid reacts only to a new group pick.
            if (GUI.changed)
            {
                UpdatePolygonCountParam();
                GUI.changed = false;
            }

            if (smoothingGroups.GetNames() != null)
            {
                // Three-column grid of group names; the returned index becomes the selection.
                selected_group_ = GUILayout.SelectionGrid(selected_group_, smoothingGroups.GetNames(), 3);

                if (GUI.changed)
                {
                    UpdatePolygonCountParam();
                    if (selected_group_ != -1)
                    {
                        // Clearing keyboard focus lets a focused Group Name field show the copied
                        // name instead of its old text.
                        GUI.FocusControl(string.Empty);     // defocus
                        var group = smoothingGroups.GetSmoothingGroup(selected_group_);
                        // Copies the picked group's name into the name field, ready for Rename
                        // Group.
                        props.groupName = group.name;
                    }
                    GUI.changed = false;
                }
            }

            // Two-column action grid drawn with nothing selected, so it returns -1 unless a button
            // was clicked in this pass.
            var n = GUILayout.SelectionGrid(-1, menuItems_, 2);
            if (n != -1)
            {
                // One undo record covers the whole action, including both steps of Add Group.
                EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler");
            }
            switch (n)
            {
                case 0:
                    // Creates and selects a new group, then moves the selected polygons into it.
                    AddGroup();
                    AddPolygons();
                    break;
                case 1:
                    RemoveGroup();
                    break;
                case 2:
                    RenameGroup();
                    break;
                case 3:
                    RemoveEmpty();
                    break;
                case 4:
                    SelectPolygons();
                    break;
                case 5:
                    AddPolygons();
                    break;
                case 6:
                    RemovePolygons();
                    break;
                case 7:
                    AutoSmooth();
                    break;
                default:
                    break;
            }

            if (n != -1)
            {
                // Rebuilds the model so shading reflects the changed groups, then refreshes the
                // count and redraws.
                EditPolyEx.Context.CompileModel();
                UpdatePolygonCountParam();
                Display();
            }
            return true;
        }

        void AddGroup()
        {
            // An empty name falls back to "Group"; MakeValidName then adds a number if that name
            // is taken.
            var name = groupName.Length == 0 ? "Group" : groupName;
            smoothingGroups.AddSmoothingGroup(MakeValidName(name));
            // Selects the last group, so a following AddPolygons targets it.
            selected_group_ = smoothingGroups.GetSmoothingGroupCount() - 1;
        }

        void RemoveGroup()
        {
            if (!IsSmoothingGroupSelected())
            {
                return;
            }

            smoothingGroups.RemoveGroup(selected_group_);
            selected_group_ = -1;
            EditPolyEx.SelectedElements.Clear();
        }

        void RemoveEmpty()
        {
            smoothingGroups.RemoveAllEmpty();
            // Remaining groups may sit at other indices after removal, so no group stays selected.
            selected_group_ = -1;
        }

        void RenameGroup()
        {
            if (!IsSmoothingGroupSelected())
            {
                return;
            }

            var selected = smoothingGroups.GetSmoothingGroup(selected_group_);
            // Skipped when the name is unchanged; otherwise MakeValidName would find the group's
            // own name and add a suffix.
            if (selected.name != groupName)
            {
                selected.name = MakeValidName(groupName);
            }
        }

        void SelectPolygons()
        {
            if (!IsSmoothingGroupSelected())
            {
                return;
            }

            // Replaces the current selection with the group's polygons.
            EditPolyEx.SelectedElements.Clear();

            var group = smoothingGroups.GetSmoothingGroup(selected_group_);
            for (int i = 0; i < group.GetPolygonCount(); ++i)
            {
                EditPolyEx.SelectedElements.AddPolygon(group.GetPolygon(i));
            }
            EditPolyEx.SelectedElements.Compile();
        }

        void AddPolygons()
        {
            if (!IsSmoothingGroupSelected())
            {
                return;
            }

            var polygons = GetSelectedPolygons();
            if (polygons == null)
            {
                return;
            }

            // Each selected polygon goes through the manager's RemovePolygon before it is added to
            // the selected group.
            RemovePolygons();
            AddPolygons(polygons);
        }

        /// <summary>
        /// Does no checks; every caller has already set a valid selected_group_.
        /// </summary>
        void AddPolygons(List<SimplePolygon> polygons)
        {
            var group = smoothingGroups.GetSmoothingGroup(selected_group_);
            for (int i = 0; i < polygons.Count; ++i)
            {
                group.AddPolygon(polygons[i]);
            }
        }

        /// <summary>
        /// Needs no selected group and works on the polygon selection alone; AddPolygons also uses
        /// it as its first step.
        /// </summary>
        void RemovePolygons()
        {
            var polygons = GetSelectedPolygons();
            if (polygons == null)
            {
                return;
            }

            for (int i = 0; i < polygons.Count; ++i)
            {
                smoothingGroups.RemovePolygon(polygons[i]);
            }
        }

        /// <summary>
        /// Grows regions by flood fill: each seed from FindCandidatePolygon gathers every unused
        /// selected polygon linked to the region through adjacent faces whose normals differ by
        /// less than the angle, and each region becomes a new group.
        /// </summary>
        void AutoSmooth()
        {
            var polygons = GetSelectedPolygons();
            if (polygons == null)
            {
                return;
            }

            var used_flag = new bool[polygons.Count];
            for (int i = 0; i < used_flag.Length; ++i)
            {
                used_flag[i] = false;
            }

            // The default of 30 degrees gives about 0.524 radians.
            var threshold_radian = Mathf.Deg2Rad * angleForAutoSmooth;
            var temp_list = new List<SimplePolygon>();
            temp_list.Add(polygons[0]);

            SimplePolygon candidate;
            while ((candidate = FindCandidatePolygon(used_flag, polygons)) != null)
            {
                temp_list.Add(candidate);

                var done = true;
                // Full passes repeat until one adds nothing, since a polygon added late in a pass
                // can make one scanned earlier qualify.
                while (done)
                {
                    done = false;
                    for (int i = 0; i < polygons.Count; ++i)
                    {
                        if (!used_flag[i] && IsLessThanAngle(threshold_radian, temp_list, polygons[i]))
                        {
                            used_flag[i] = true;
                            temp_list.Add(polygons[i]);
                            done = true;
                        }
                    }
                }

                // Each region gets its own selected group; with an empty name field the groups are
                // named "Group", then "Group1", "Group2" and so on, taking the first free name.
                AddGroup();

                // Remove from previous group
                for (int i = 0; i < temp_list.Count; ++i)
                {
                    smoothingGroups.RemovePolygon(temp_list[i]);
                }

                AddPolygons(temp_list);

                // Emptied so the next seed starts a fresh region.
                temp_list.Clear();
            }
        }

        /// <summary>
        /// Returns the first unused polygon and marks it used, or null once all are used, which
        /// ends AutoSmooth.
        /// </summary>
        SimplePolygon FindCandidatePolygon(bool[] used_flags, List<SimplePolygon> polygons)
        {
            for (int i = 0; i < polygons.Count; ++i)
            {
                if (!used_flags[i])
                {
                    used_flags[i] = true;
                    return polygons[i];
                }
            }
            return null;
        }

        /// <summary>
        /// True when the polygon is adjacent to any region member and the acos of their normals'
        /// dot product is below the threshold: normals 20 degrees apart give 0.349 &lt; 0.524 and
        /// join, 90 degrees gives 1.571 and does not.
        /// </summary>
        bool IsLessThanAngle(float threshold_radian, List<SimplePolygon> polygon_list, SimplePolygon polygon)
        {
            for (int i = 0; i < polygon_list.Count; ++i)
            {
                if (polygon_list[i].IsAdjacent(polygon) &&
                    Mathf.Acos(Vector3.Dot(polygon_list[i].Plane.Normal, polygon.Plane.Normal)) < threshold_radian)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns name if no group uses it, otherwise name plus the first free number counting
        /// from 1: with "Wall" and "Wall1" taken it returns "Wall2".
        /// </summary>
        string MakeValidName(string name)
        {
            var newName = name.Clone() as string;

            for (int index = 0; ContainsName(newName); ++index)
            {
                newName = name + (index + 1);
            }
            return newName;
        }

        /// <summary>
        /// Linear scan using exact, case-sensitive string equality.
        /// </summary>
        bool ContainsName(string name)
        {
            for (int i = 0; i < smoothingGroups.GetSmoothingGroupCount(); ++i)
            {
                if (smoothingGroups.GetSmoothingGroup(i).name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Warns and returns false when no group is selected; group actions return early on false.
        /// </summary>
        bool IsSmoothingGroupSelected()
        {
            if (selected_group_ == -1)
            {
                EditorUtil.WarningDialog("Smoothing Group : A smoothing group should be selected.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Warns when nothing is selected and still returns null, which every caller checks before
        /// use.
        /// </summary>
        List<SimplePolygon> GetSelectedPolygons()
        {
            var polygons = EditPolyEx.SelectedElements.GetPolygonList();
            if (polygons == null)
            {
                EditorUtil.WarningDialog("Smoothing Group : At least a polygon should be selected.");
            }
            return polygons;
        }
    }

    /// <summary>
    /// Plain data edited in the properties panel; the tool writes polygonCount for display and
    /// never reads it.
    /// </summary>
    public class SmoothingGroupToolPropertiesNoValidate : ScriptableObject
    {
        [Tooltip("The polygon count in the current smoothing group.")]
        public int polygonCount = 0;

        [Tooltip("The current smoothing group name")]
        public string groupName = string.Empty;

        /// <summary>
        /// Degrees.
        /// </summary>
        [Tooltip("The threshold angle for Auto Smooth.")]
        public float angle = 30.0f;
    }
}
