using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// The toolbar group of a tool; with the priority inside the group it identifies the tool.
    /// </summary>
    public enum EToolGroup
    {
        Add,
        Remove,
        Drawing,
        PrmitiveShapes,
        Selection,
        Transform,
        Surface,
        Tweak,
        Misc
    }

    /// <summary>
    /// EditMode tools stay current and take input; immediate tools do their job on Start and hand
    /// back to the previous tool (recording an undo step unless NoUndoRecord).
    /// </summary>
    public enum ToolMode
    {
        EditMode,
        ImmediateMode,
        ImmediateModeNoUndoRecord
    }

    public enum ESwitchOptions
    {
        None
    }

    /// <summary>
    /// Group and priority of a tool.
    /// </summary>
    public struct ToolIdentifier : IEquatable<ToolIdentifier>, IComparable<ToolIdentifier>
    {
        public EToolGroup group;
        public int priority;

        public static readonly ToolIdentifier invalidID = new ToolIdentifier((EToolGroup)(-1), -1);

        public ToolIdentifier(EToolGroup _group, int _priority)
        {
            group = _group;
            priority = _priority;
        }

        public bool Equals(ToolIdentifier other)
        {
            return group == other.group && priority == other.priority;
        }

        public override bool Equals(object obj)
        {
            return obj is ToolIdentifier && Equals((ToolIdentifier)obj);
        }

        public override int GetHashCode()
        {
            return ((int)group * 397) ^ priority;
        }

        public int CompareTo(ToolIdentifier other)
        {
            int c = ((int)group).CompareTo((int)other.group);
            return c != 0 ? c : priority.CompareTo(other.priority);
        }

        public static bool operator ==(ToolIdentifier a, ToolIdentifier b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(ToolIdentifier a, ToolIdentifier b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return group + ":" + priority;
        }
    }

    public interface IPropertiesChanged
    {
        void OnPropertiesChanged();
    }

    public interface IRulerEdges
    {
        List<RulerEdge> GetRulerEdges();
    }

    public interface IRulerAABB
    {
        AABB GetRulerAABB();
    }

    public interface IPropertyFields
    {
        void PropertyFields();
    }

    public enum RulerType
    {
        Global,
        Local
    }

    /// <summary>
    /// The bounds of the active model, for the global ruler.
    /// </summary>
    public class GlobalRulerAABB : IRulerAABB
    {
        public AABB GetRulerAABB()
        {
            if (EditPolyEx.Context == null || EditPolyEx.Context.EditableMesh == null)
                return null;
            AABB box = new AABB();
            List<SimplePolygon> model = EditPolyEx.Context.EditableMesh.GetPolygons(0);
            for (int i = 0; i < model.Count; i++)
                box.Add(model[i].Aabb);
            return box.IsEmpty() ? null : box;
        }
    }

    public enum UModelerMessage
    {
        EnterEditor,
        LeaveEditor,
        UndoRecord,
        UndoRedoPerformed,
        Unwrapped,
        SelectedElements,
        MaterialChanged
    }

    /// <summary>
    /// What an undo step records. Scene and CompactScene record the model (the compact form
    /// leaves out the shelf); Target records the given object; SelectedElements and
    /// SelectionOnly only the selection; RecordNow records even inside an open undo group.
    /// </summary>
    [Flags]
    public enum UndoFlag
    {
        Scene = 1,
        CompactScene = 2,
        Target = 4,
        InstanceMaterial = 8,
        SelectedElements = 16,
        UModeler = 32,
        RecordNow = 64,
        SelectionOnly = 128
    }

    public class FoldingOutSettings : ScriptableObject
    {
        public bool enable;
    }

    public class ToolTipInfo
    {
        public Rect rect;
        public string text;
    }

    /// <summary>
    /// Marks a settings panel drawn in the editor GUI, in order of priority.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GUIAttribute : Attribute
    {
        public int priority;
    }

    public interface IGUI
    {
        bool OnSceneKeyDown(KeyCode keycode);
        void OnGUI();
    }

    /// <summary>
    /// Stages of the shape tools. Start and PutFirstSpot are the same stage (nothing drawn yet).
    /// </summary>
    public enum EShapeStage
    {
        Start = 0,
        PutFirstSpot = 0,
        DrawBase,
        RaiseHeight,
        Done,
        AssignProperties
    }

    public enum EInsetStage
    {
        Select,
        MultipleSelect,
        Scale,
        Done,
        AssignProperties
    }

    public enum EPushPullStage
    {
        ToolStarted,
        Select,
        ReadyForPushPull,
        PushPull,
        Done,
        AssignProperties
    }

    /// <summary>
    /// Push moves a face backward (against its normal), Pull forward. Backward is Push.
    /// </summary>
    public enum EPushPullType
    {
        Push = 0,
        Backward = 0,
        Pull = 1
    }

    /// <summary>
    /// Direction of a multiple push/pull: each face along its own normal, all along the average
    /// normal, or along a world axis.
    /// </summary>
    public enum PushPullType
    {
        Individual,
        AverageNormal,
        X,
        Y,
        Z
    }

    public enum InsetType
    {
        Individual,
        Group
    }

    public enum EVertexCombineType
    {
        First,
        Last,
        Center
    }

    /// <summary>
    /// What the cursor snapped to.
    /// </summary>
    public enum ESnapStatus
    {
        None,
        Vertex,
        StartingVertex,
        Edge,
        EdgeCenter,
        PolygonCenter,
        EitherXOrY,
        Plane,
        AuxiliaryLine,
        AuxiliaryPoint
    }

    public enum ESnapOption
    {
        None,
        WorldAxesAndCursorPlane,
        Snap_On_Plane
    }

    public enum ESnapToolStage
    {
        SelectPolygon,
        SelectPivot,
        SelectDirection,
        PutPolygon
    }

    public enum ETransformStage
    {
        None,
        Transform,
        Done,
        AssignProperties
    }

    public enum ESideStairStage
    {
        PutFirstPoint,
        PutSecondPoint,
        Done,
        AssignProperties
    }

    /// <summary>
    /// The extra shape data of a sphere: the points of its equator and its height.
    /// </summary>
    public struct SphereAdditionalInfo
    {
        public List<Vector3> equator_positions;
        public float height;
    }

    /// <summary>
    /// Names, resource paths and sizes of the modeller.
    /// </summary>
    public static class EditorDecl
    {
        public const string Name = "UModeler";
        public const string ModelerSpecificChildObjectName = "__modeler_specific__";
        public const string DefaultMaterial = "Materials/Mat";
        public const string UVEditorSelectRectMaterial = "Materials/UVEditorSelectRect";
        public const string tooltipTitleColor = "#ffffffff";
        public const string tooltipHotkeyColor = "#ffd700ff";
        /// <summary>
        /// Pick size of a vertex box, in pixels at the screen diagonal.
        /// </summary>
        public const float kVertexSize = 5.0f;
        /// <summary>
        /// Distance in pixels within which the cursor snaps.
        /// </summary>
        public const float kCursorSnapRange = 10.0f;
        public const float kTransformSnapRange = 10.0f;
    }

    /// <summary>
    /// Display settings of the modeller.
    /// </summary>
    public class GeneralSettings : ScriptableObject
    {
        public bool detailedTooltip = true;
        public Color selectionColor = new Color(1.0f, 0.55f, 0.0f, 1.0f);
        public Color edgeColor = new Color(0.1f, 0.1f, 0.1f, 1.0f);
        public Color mirroredPartColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

        static GeneralSettings instance_;

        public static GeneralSettings instance
        {
            get
            {
                if (instance_ == null)
                    instance_ = CreateInstance<GeneralSettings>();
                return instance_;
            }
        }
    }
}
