/*
 * Stage, option and axis enums plus a parameterless draw callback for the polygon editing tools.
 * Stage enums list their steps in order, so a later step has a larger value. EArcStage and
 * EBoundaryHandling are internal to the assembly.
 */
namespace Zenrovik.EditPloy
{
    public enum BevelToolStage
    {
        Started,
        Ready,
        Bevel,
        Finished
    }

    public enum CloneArrangement
    {
        Divide,
        Multiply
    }

    public delegate void DrawDelegate();

    public enum EAlignAxis
    {
        X,
        Y,
        Z
    }

    public enum EAlignLocation
    {
        Min,
        Middle,
        Max
    }

    internal enum EArcStage
    {
        PutFirstSpot,
        PutSecondSpot,
        DrawArc,
        Done,
        AssignProperties
    }

    internal enum EBoundaryHandling
    {
        Remove,
        Remain,
        Ignore
    }

    public enum EClipObjective
    {
        /// <summary>
        /// Each operation comes as a 0 and a 1 variant with values 0 to 5, then ClipOutside is 6
        /// and ClipInside 7.
        /// </summary>
        Union0,
        Union1,
        Subtract0,
        Subtract1,
        Intersection0,
        Intersection1,
        ClipOutside,
        ClipInside
    }

    public enum ECloneStage
    {
        Select,
        ReadyForClone,
        Clone,
        AssignProperties,
        Done
    }

    public enum ECursorUpdate
    {
        OnPlane,
        OnPolygon
    }

    public enum ECutType
    {
        Single,
        Both
    }

    public enum EDBResetFlags
    {
        Vertex,
        Plane,
        Both
    }

    public enum EDirection
    {
        Right,
        Left,
        Up,
        Down,
        Other
    }

    public enum EDistanceToEdgeDesc
    {
        EdgeP0,
        Middle,
        EdgeP1
    }

    public enum EDragStatus
    {
        CouldStart,
        Started,
        Transforming,
        Finished
    }

    public enum EElementType
    {
        /// <summary>
        /// Values are powers of two, so they can be OR-ed together; Vertex | Edge is 3, a value
        /// that no member names.
        /// </summary>
        None = 0,
        Vertex = 1,
        Edge = 2,
        Polygon = 4
    }

    public enum EFlipAxis
    {
        X,
        Y,
        Z
    }

    public enum EFlipPivot
    {
        Center,
        Cursor
    }

    public enum EGizmoAxis
    {
        /// <summary>
        /// Single axes are 0 to 2, planes 3 to 5, XYZ 6 and the rectangle handles 7 to 14, with
        /// None last at 15 rather than 0.
        /// </summary>
        X,
        Y,
        Z,
        XY,
        XZ,
        YZ,
        XYZ,
        RECT_VERTEX_UPLEFT,
        RECT_VERTEX_UPRIGHT,
        RECT_VERTEX_DOWNLEFT,
        RECT_VERTEX_DOWNRIGHT,
        RECT_EDGE_UP,
        RECT_EDGE_DOWN,
        RECT_EDGE_LEFT,
        RECT_EDGE_RIGHT,
        None
    }

    public enum EGizmoType
    {
        Translation,
        Rotate,
        Scale
    }
}
