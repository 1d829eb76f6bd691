using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenrovik.EditPloy;

/// <summary>
/// The in-app modeller run in this process as the program runs it: a camera, the input pump
/// (SystemEvt), the hard-decoration bar that holds the typed-value fields, and the modeller
/// session started through UModelerEditor; mouse and keys go through the engine's Input.
/// </summary>
public static class Modeller
{
    public static Camera View;

    static Modeller()
    {
        Environment.SetEnvironmentVariable("GAME_PERSISTENT", Path.Combine(Path.GetTempPath(), "modeller-" + Guid.NewGuid().ToString("N")));
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        Transform parent = canvas.transform;
        foreach (string name in new[] { "UIComm", "FloorTile", "m_bottom" })
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent);
            parent = child.transform;
        }
        View = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
        View.tag = "MainCamera";
        new GameObject("SystemEvt", typeof(SystemEvt));
        EngineLoop.RunFrame();
    }

    /// <summary>A new session on an empty model with the polygon tool, the camera looking down at the origin from the front.</summary>
    public static void Begin()
    {
        UModelerEditor.Instance.End();
        foreach (EditablePoly poly in UnityEngine.Object.FindObjectsOfType<EditablePoly>())
            UnityEngine.Object.DestroyImmediate(poly.gameObject);
        Auxiliary.Clear();
        EditorUndo.Clear();
        Look(new Vector3(0, 8, -8), Vector3.zero);
        Frame();
        UModelerEditor.Instance.Start();
        Use<PolygonTool>();
    }

    public static void Look(Vector3 from, Vector3 at)
    {
        View.transform.position = from;
        View.transform.rotation = Quaternion.LookRotation(at - from);
    }

    public static void Frame() { EngineLoop.RunFrame(); }

    public static void Use<T>() where T : BaseTool
    {
        EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(T)));
        Frame();
    }

    public static void Move(Vector3 world)
    {
        Input.MoveMouse(View.WorldToScreenPoint(world));
        Frame();
    }

    public static void Down() { Input.PressKey(KeyCode.Mouse0); Frame(); }
    public static void Up() { Input.ReleaseKey(KeyCode.Mouse0); Frame(); }

    public static void Click(Vector3 world) { Move(world); Down(); Up(); }

    /// <summary>Clicks through the given points, moving to each first.</summary>
    public static void Clicks(params Vector3[] points) { foreach (Vector3 p in points) Click(p); }

    public static void CtrlClick(Vector3 world) { Hold(KeyCode.LeftControl, () => Click(world)); }

    public static void Drag(Vector3 from, Vector3 to)
    {
        Move(from);
        Down();
        Move(Vector3.Lerp(from, to, 0.5f));
        Move(to);
        Up();
    }

    public static void Key(KeyCode key)
    {
        Input.PressKey(key);
        Frame();
        Input.ReleaseKey(key);
        Frame();
    }

    public static void Hold(KeyCode modifier, Action action)
    {
        Input.PressKey(modifier);
        try { action(); }
        finally { Input.ReleaseKey(modifier); Frame(); }
    }

    public static void Undo() { Hold(KeyCode.LeftControl, () => Key(KeyCode.Z)); }
    public static void Redo() { Hold(KeyCode.LeftControl, () => Key(KeyCode.Y)); }

    /// <summary>Presses the button with this label on the current tool's panel.</summary>
    public static void Press(string label)
    {
        GUI.Press(label);
        Frame();
    }

    /// <summary>The typed-value fields of the bar (label and text of each shown one).</summary>
    public static List<KeyValuePair<string, string>> Fields()
    {
        var list = new List<KeyValuePair<string, string>>();
        Transform bar = GameObject.Find("Canvas").transform.Find("UIComm/FloorTile/m_bottom");
        InputField input = null;
        foreach (Transform child in bar)
        {
            if (child.GetComponent<InputField>() != null)
                input = child.GetComponent<InputField>();
            else if (child.gameObject.activeSelf && input != null && input.gameObject.activeSelf)
                list.Add(new KeyValuePair<string, string>(child.GetComponent<Text>().text, input.text));
        }
        return list;
    }

    /// <summary>Types a value into the first field and presses Enter.</summary>
    public static void Type(string text)
    {
        Transform bar = GameObject.Find("Canvas").transform.Find("UIComm/FloorTile/m_bottom");
        bar.GetComponentsInChildren<InputField>().First(f => f.gameObject.activeSelf).text = text;
        Key(KeyCode.Return);
    }

    /// <summary>The offset tool on the polygon edge at (x, 0, 0.02), the pointer pulled to z and the distance typed in mm.</summary>
    public static void Offset(float x, float z, string mm)
    {
        UModelerEditor.Instance.OnOffset();
        Click(new Vector3(x, 0, 0.02f));
        Move(new Vector3(x, 0, z));
        Click(new Vector3(x, 0, z));
        Type(mm);
        Key(KeyCode.Space);
    }

    public static EditableMesh Model { get { return EditablePoly.ActiveObj.EditableMesh; } }

    /// <summary>The polygons of the model (not the shelf of what is being drawn).</summary>
    public static List<SimplePolygon> Polygons
    {
        get
        {
            EditableMesh mesh = Model;
            int canvas = mesh.Canvas;
            mesh.Canvas = 0;
            var list = new List<SimplePolygon>();
            for (int i = 0; i < mesh.GetPolygonCount(); i++)
                list.Add(mesh.GetPolygon(i));
            mesh.Canvas = canvas;
            return list;
        }
    }

    public static List<Vector3> Positions(SimplePolygon polygon)
    {
        var list = new List<Vector3>();
        for (int i = 0; i < polygon.GetVertexCount(); i++)
            list.Add(polygon.GetVertex(i).pos);
        return list;
    }

    /// <summary>The box around every vertex of the model.</summary>
    public static Bounds Extent
    {
        get
        {
            List<Vector3> all = Polygons.SelectMany(Positions).ToList();
            var bounds = new Bounds(all[0], Vector3.zero);
            foreach (Vector3 p in all)
                bounds.Encapsulate(p);
            return bounds;
        }
    }

    /// <summary>The engine mesh the model is shown with.</summary>
    public static Mesh Shown { get { return EditablePoly.ActiveObj.GetComponent<MeshFilter>().sharedMesh; } }

    public static int SelectedPolygons { get { return Count(EditPolyEx.SelectedElements.GetPolygonList()); } }
    public static int SelectedEdges { get { return Count(EditPolyEx.SelectedElements.GetEdgeList()); } }
    public static int SelectedVertices { get { return Count(EditPolyEx.SelectedElements.GetVertexList()); } }

    static int Count<T>(List<T> list) { return list == null ? 0 : list.Count; }

    public static bool Near(Vector3 a, Vector3 b, float eps = 0.001f) { return (a - b).magnitude < eps; }
}
