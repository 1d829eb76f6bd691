/*
 * Lets the user drag one edge of an editable region in the X–Z plane. The edge is highlighted
 * while hovered or dragged, and its new endpoints are committed on release. OnMouseDown records
 * cursor offsets to both endpoints and picks a single drag axis from the edge's direction.
 * OnMouseDrag moves the transform and builds candidate endpoints in movedP1 and movedP2, and
 * OnMouseUp copies them into the edge and calls ReCalcRegion. Edge 2D coordinates (x, y) map to
 * world (x, z).
 */
using UnityEngine;
using AnalyticGeometry2D;

public class EdgeEditor : MonoBehaviour
{
    public EdEdge e;
    public EditRegion editRegion;

    private Vector3 offset = Vector3.zero;
    private Vector2 offP1 = Vector2.zero;
    private Vector2 offP2 = Vector2.zero;
    private Point movedP1 = null;
    private Point movedP2 = null;
    public Vector3[] quad;
    public Enums.EdgeDir edgeDir;

    /// <summary>
    /// Static, so every instance shares one copy of the Gizm material; a colour set on it changes
    /// the highlight of all edges.
    /// </summary>
    private static Material highLtMat = null;
    private static Material caliperMat = null;

    private enum MoveMode
    {
        Free, X_Only, Z_Only
    }

    private MoveMode moveMode = MoveMode.Free;

    /// <summary>
    /// Static, so a drag on any edge keeps OnMouseExit from removing the highlight when the cursor
    /// leaves that edge.
    /// </summary>
    public static bool dragFlag = false;
    public static float caliperWid = 0.008f;

    void Start()
    {
        if (highLtMat == null)
            highLtMat = Object.Instantiate<Material>(Resources.Load<Material>("Materials/Gizm"));
        if (caliperMat == null)
            caliperMat = Object.Instantiate<Material>(Resources.Load<Material>("Materials/Gizm"));
        caliperMat.color = new Color32(0, 0, 0, 120);
        edgeDir = e.dir;
    }

    void CreateInputUI(Edge e1, Edge e2, Vector2 objPos, int length)
    {
        // Projects the world point (x, 0, y) to screen pixels, then moves the origin from the
        // bottom-left corner to the screen centre.
        Vector3 pos = Camera.main.WorldToScreenPoint(new Vector3(objPos.x, 0, objPos.y));
        pos -= new Vector3(Screen.width / 2, Screen.height / 2, 0);
        e.uiPos = objPos;
        e.uiTrans = CommonUtils.OnInputShow(e1, e2, pos, length);
    }

    void OnMouseEnter()
    {
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) return;
        if (e.type != Enums.EdgeType.normal) return;
        if (EditRegion.drawType != Enums.DrawType.None) return;
        highLtMat.color = new Color32(88, 163, 243, 255);
        // HighLight runs through the shared highlight event until it is removed on exit, on
        // release or on destroy.
        Alchemy.UFrame.OnLineHighLightEvt += HighLight;
    }

    void OnMouseExit()
    {
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) return;
        if (e.type != Enums.EdgeType.normal) return;
        if (!dragFlag)
            Alchemy.UFrame.OnLineHighLightEvt -= HighLight;
    }

    void OnMouseDown()
    {
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) return;
        if (e.type != Enums.EdgeType.normal) return;

        if (EditRegion.drawType != Enums.DrawType.None) return;

        Vector3 mPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        offset = mPos - this.transform.position;

        // These offsets stay fixed for the whole drag, so each endpoint keeps its original
        // distance from the cursor; e.g. cursor x 1.0 and p1.x 0.2 give offP1.x 0.8, and dragging
        // the cursor to x 1.5 yields movedP1.x 0.7.
        offP1 = new Vector2(mPos.x, mPos.z) - new Vector2(e.p1.x, e.p1.y);
        offP2 = new Vector2(mPos.x, mPos.z) - new Vector2(e.p2.x, e.p2.y);

        // offP2 - offP1 equals p1 - p2, the edge direction. An edge within 45° of the vertical
        // axis, such as p1 (0,0) to p2 (0,2), which gives (0,-2), is dragged only along X. Any
        // other edge is dragged only along Z, so an edge moves across its own length.
        if (Vector2.Angle(offP2 - offP1, Vector2.up) < 45 || Vector2.Angle(offP2 - offP1, Vector2.down) < 45)
            moveMode = MoveMode.X_Only;
        else
            moveMode = MoveMode.Z_Only;
    }

    void OnMouseUp()
    {
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) return;
        if (e.type != Enums.EdgeType.normal) return;

        // Cleared before the draw-mode check, so the drag ends even if a draw mode began mid-drag.
        dragFlag = false;
        if (EditRegion.drawType != Enums.DrawType.None) return;
        // Assigning null removes every HighLight subscriber, not only this edge's.
        Alchemy.UFrame.OnLineHighLightEvt = null;
        // A click with no drag leaves both candidates null, so the edge stays unchanged.
        if (movedP1 == null || movedP2 == null) return;
        e.p1.x = movedP1.x;
        e.p1.y = movedP1.y;
        e.p2.x = movedP2.x;
        e.p2.y = movedP2.y;
        // The region is recomputed only after both endpoints have been written.
        editRegion.ReCalcRegion();
        movedP1 = null;
        movedP2 = null;
    }

    void OnMouseDrag()
    {
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) return;
        if (e.type != Enums.EdgeType.normal) return;

        // Set before the draw-mode check; OnMouseUp clears it the same way.
        dragFlag = true;
        if (EditRegion.drawType != Enums.DrawType.None) return;
        Cam.freezeCam = true;

        Vector3 mPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        switch (moveMode)
        {
            case MoveMode.X_Only:
                this.transform.position = new Vector3(mPos.x - offset.x, transform.position.y, transform.position.z);
                movedP1 = new Point(mPos.x - offP1.x, e.p1.y);
                movedP2 = new Point(mPos.x - offP2.x, e.p2.y);
                break;
            case MoveMode.Z_Only:
                this.transform.position = new Vector3(transform.position.x, transform.position.y, mPos.z - offset.z);
                movedP1 = new Point(e.p1.x, mPos.z - offP1.y);
                movedP2 = new Point(e.p2.x, mPos.z - offP2.y);
                break;
            case MoveMode.Free:
                this.transform.position = mPos - offset;
                movedP1 = new Point(mPos.x - offP1.x, mPos.z - offP1.y);
                movedP2 = new Point(mPos.x - offP2.x, mPos.z - offP2.y);
                break;
        }
    }

    void HighLight()
    {
        Vector3[] quad;
        // Draws the candidate endpoints during a drag and the stored endpoints otherwise, as a
        // quad 0.05 wide.
        if (movedP1 != null && movedP2 != null)
            quad = Edge.GetQuad(new Vector2(movedP1.x, movedP1.y), new Vector2(movedP2.x, movedP2.y), 0.05f, 0)[0];
        else
            quad = Edge.GetQuad(e.p1, e.p2, 0.05f, 0)[0];

        highLtMat.SetPass(0);
        GL.PushMatrix();
        GL.Begin(GL.QUADS);
        for (int i = 0; i < quad.Length; i++)
        {
            GL.Vertex3(quad[i].x, quad[i].y, quad[i].z);
        }
        GL.End();
        GL.PopMatrix();
    }

    void OnDestroy()
    {
        // Unsubscribes so the shared event stops calling this component once it is destroyed.
        Alchemy.UFrame.OnLineHighLightEvt -= HighLight;
    }
}
