/*
 * Drives the ruler prefab, made of a "scale" bar and two end handles named "r" and "l". Dragging
 * the bar moves the whole ruler. Dragging an end moves that end and re-centres, stretches and
 * turns the bar so that its local x scale equals the distance between the ends, which is the value
 * LinMoTuMgr.SetScale reads. On release it dispatches OnRulerScale with the bar's position, and
 * the bar instance draws GL dimension lines each render.
 */
using UnityEngine;
using System.Collections;
using System;

public class ScaleDrag : MonoBehaviour
{
    /// <summary>
    /// Snap distance in world units for lining up one end with the other.
    /// </summary>
    static readonly float thred = 0.08f;
    /// <summary>
    /// These are static, so every instance shares the first ruler found by Start.
    /// </summary>
    public static Transform scale;
    public static Transform r;
    public static Transform l;
    Action sizeLine;
    public Material mat;
    Vector3 attachP;
    void Start()
    {
        if (scale == null)
        {
            // GameObject.Find only returns active objects, so the ruler must be active when the
            // first Start runs.
            scale = GameObject.Find("scale").transform;
            r = scale.parent.transform.Find("r");
            l = scale.parent.transform.Find("l");
        }
        if (name == "scale" && sizeLine == null)
        {
            sizeLine = DrawSizeLine;
        }
    }
    void DrawSizeLine()
    {
        //算方向
        Vector2 dir = (Quaternion.Euler(0, 0, 90) * new Vector2(r.position.x - l.position.x, r.position.z - l.position.z));
        // The material pass must be set before GL draws the lines.
        mat.SetPass(0);
        GL.PushMatrix();
        GL.Begin(GL.LINES);

        // Each end gets a tick from 0.2 to 0.6 along the perpendicular, and a line at 0.4 joins
        // them, all at height 0.1.
        GL.Vertex3(l.position.x + dir.normalized.x * 0.2f, 0.1f, l.position.z + dir.normalized.y * 0.2f);
        GL.Vertex3(l.position.x + dir.normalized.x * 0.6f, 0.1f, l.position.z + dir.normalized.y * 0.6f);

        GL.Vertex3(r.position.x + dir.normalized.x * 0.2f, 0.1f, r.position.z + dir.normalized.y * 0.2f);
        GL.Vertex3(r.position.x + dir.normalized.x * 0.6f, 0.1f, r.position.z + dir.normalized.y * 0.6f);

        GL.Vertex3(l.position.x + dir.normalized.x * 0.4f, 0.1f, l.position.z + dir.normalized.y * 0.4f);
        GL.Vertex3(r.position.x + dir.normalized.x * 0.4f, 0.1f, r.position.z + dir.normalized.y * 0.4f);

        GL.End();
        GL.PopMatrix();
    }
    /// <summary>
    /// Unity runs an IEnumerator OnMouseDown as a coroutine, so the loops below go on frame by
    /// frame while the left button is held.
    /// </summary>
    IEnumerator OnMouseDown()
    {
        if (name == "scale")
        {
            // The offset keeps the grab point under the cursor so the ruler does not jump to it.
            Vector3 offset = transform.parent.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
            while (Input.GetMouseButton(0))
            {
                Cam.freezeCam = true;
                transform.parent.position = Camera.main.ScreenToWorldPoint(Input.mousePosition) + offset;
                yield return Message_Deal.IEwaitForEndOfFrame;
            }
        }
        else
        {
            if (name == "r")
            {
                // The dragged end snaps to the fixed opposite end.
                attachP = l.position;
            }
            else
            {
                attachP = r.position;
            }
            Vector3 offset = transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 origPos = scale.localPosition;
            Vector3 origScale = scale.localScale;
            while (Input.GetMouseButton(0))
            {
                Cam.freezeCam = true;
                transform.position = Attach(Camera.main.ScreenToWorldPoint(Input.mousePosition) + offset);
                origPos.x = (r.localPosition.x + l.localPosition.x) / 2;
                origPos.z = (r.localPosition.z + l.localPosition.z) / 2;
                scale.localPosition = origPos;
                // The length is measured in world positions and then stored as the bar's local x
                // scale.
                origScale.x = (r.position - l.position).magnitude;
                scale.localScale = origScale;
                // Negating atan(dz/dx) lines the bar's x axis up with l to r. With dz = dx, atan
                // gives 45, and the rotation of -45 maps x to (0.707, 0, 0.707).
                scale.rotation = Quaternion.Euler(0, -Mathf.Rad2Deg * Mathf.Atan((r.localPosition.z - l.localPosition.z) / (r.localPosition.x - l.localPosition.x)), 0);
                yield return Message_Deal.IEwaitForEndOfFrame;
            }
        }

        MessageInterface<MessageDef.OnRulerScale>
           .Dispatch(new MessageDef.OnRulerScale() { m_ison =true ,m_po = scale.position });
    }
    /// <summary>
    /// Snaps only one axis per call, checking x before z. With attachP = (2, 0, 5), p = (2.05, 0,
    /// 7) becomes (2, 0, 7).
    /// </summary>
    Vector3 Attach(Vector3 p)
    {
        if (Mathf.Abs(p.x - attachP.x) < thred)
        {
            p.x = attachP.x;
        }
        else if (Mathf.Abs(p.z - attachP.z) < thred)
        {
            p.z = attachP.z;
        }
        return p;
    }

    void OnRenderObject()
    {
        // Only the bar instance has sizeLine set, so the end handles draw nothing.
        if (sizeLine == null)
            return;
        sizeLine();
    }
}
