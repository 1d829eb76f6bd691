/*
 * Shared delegate signatures, layer-name constants, plain data structs for events, frames and side
 * offsets, and the delete and select interfaces. The structs are value types with only public
 * fields, so an unset one holds zeros and null references.
 */
using System.Collections;
using UnityEngine;

public delegate void BoundPointDelegateEvent(GameObject obj, MEventType.EventType type);

public delegate void ClickedEventHandler(object sender, ClickedEventArgs e);

public delegate void GazeEventHandler(object sender, GazeEventArgs e);

/// <summary>
/// Object here resolves to UnityEngine.Object, because the file imports UnityEngine but not System.
/// </summary>
public delegate bool MBaseDelegateEvent(MEventType.EventType type, Object sender, Vector3 mousePosi);

public delegate void PointerEventHandler(object sender, PointerEventArgs e);

/// <summary>
/// Matches MonoBehaviour.StartCoroutine(IEnumerator), so that method can be passed in as this
/// delegate.
/// </summary>
public delegate Coroutine StartCoroutineDelegate(IEnumerator function);

public delegate void UnVisibleEvent(MEventType.EngineType type, bool bl);

public struct BoxLayer
{
    /// <summary>
    /// Each string equals the name of the Layer enum member of the same meaning, for lookups by
    /// layer name.
    /// </summary>
    public const string closet = "Closet";
    public const string frame = "Frame";
    public const string board = "Board";
    public const string wallLayer = "WallLayer";
    public const string floorLayer = "FloorLayer";
}

public struct ClickedEventArgs
{
    public uint controllerIndex;
    public uint flags;
    public float padX;
    public float padY;
}

public struct FrameSize
{
    public Vector3 size;
    public Vector3 offset;
    public Vector3 center;
}

public struct GazeEventArgs
{
    public float distance;
}

public interface IDelete
{
    void Delete();
}

public interface ISelecte
{
    void Selecte();
    void UnSelecte();
}

public struct JieGouOrderInfo
{
    public string px;
    public string py;
    public string pz;
    public string rx;
    public string ry;
    public string rz;
    public string sx;
    public string sy;
    public string sz;
    public string goodID;
    public string jiegouType;
}

public struct LisbaryData
{
    public OperateTool.ToolType toolType;
    public Color32 InitColor;
}

public struct PointerEventArgs
{
    public uint controllerIndex;
    public uint flags;
    public float distance;
    public Transform target;
}

public struct SidePos
{
    /// <summary>
    /// One float for each face direction, plus and minus on every axis.
    /// </summary>
    public float xPlus;
    public float xMinus;
    public float yPlus;
    public float yMinus;
    public float zPlus;
    public float zMinus;
}

public struct SpaceAndSize
{
    public Vector3 pos;
    public Vector3 space;
}
