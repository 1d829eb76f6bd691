/*
 * Applies tiled textures to meshes and records the MatInfoEx applied to each object and material
 * slot in a static dictionary. It also offers a brush mode that copies a material from one clicked
 * surface onto others. Records are keyed by object name plus slot id, so objects that share a name
 * share records. SetMat writes the texture, regenerates UVs and then stores the info;
 * TryGetMatInfo and Get read it back. Clicks do nothing until Brush is called, and ESC or a right
 * click ends the mode and forgets the picked material.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatsUtil
{
    static Dictionary<string, MatInfoEx> matInfos = new Dictionary<string, MatInfoEx>();

    private static Material stdMat;
    private static Material stdMatTrans;
    /// <summary>
    /// Loads and tunes the base material once (light grey, low metal and gloss), then returns a
    /// fresh instance on each read so callers can change their copy without altering the base.
    /// </summary>
    public static Material StdMat
    {
        get
        {
            if (stdMat == null)
            {
                stdMat = Resources.Load<Material>("Materials/Standard");
                stdMat.mainTexture = null;
                stdMat.SetColor("_Color", new Color32(200, 200, 200, 255));
                stdMat.SetFloat("_Metallic", 0.05f);
                stdMat.SetFloat("_Glossiness", 0.01f);
            }
            return Object.Instantiate(stdMat);
        }
    }
    /// <summary>
    /// Same as StdMat but loaded from the transparent asset, with an alpha of 100 out of 255.
    /// </summary>
    public static Material StdMatTrans
    {
        get
        {
            if (stdMatTrans == null)
            {
                stdMatTrans = Resources.Load<Material>("Materials/StandardTrans");
                stdMatTrans.mainTexture = null;
                stdMatTrans.SetColor("_Color", new Color32(200, 200, 200, 100));
                stdMatTrans.SetFloat("_Metallic", 0.05f);
                stdMatTrans.SetFloat("_Glossiness", 0.01f);
            }
            return Object.Instantiate(stdMatTrans);
        }
    }

    public static MatInfoEx TryGetMatInfo(RaycastHit hit)
    {        
        int p_id = 0;
        // Editable-poly objects can hold several materials in one mesh, so the slot id comes from
        // the polygon that the editable-mesh context's FindPolygon returns; all other objects use
        // slot 0.
        if (hit.collider.CompareTag("EditPolyUtil"))
        {
            p_id = Zenrovik.EditPloy.EditPolyEx.Context.EditableMesh.FindPolygon().MatID;
        }
        string key = GetKey(hit.collider.name, p_id);
        if (matInfos.ContainsKey(key))
            return matInfos[key];
        return null;
    }

    internal static void Clear()
    {
        matInfos.Clear();
    }

    /// <summary>
    /// Returns the applied texture, or null when info is null or the object has no MeshRenderer; in
    /// those cases nothing is recorded.
    /// </summary>
    public static Texture SetMat(MatInfoEx info, GameObject _obj = null, Zenrovik.EditPloy.SimplePolygon simplePolygon = null)
    {
        if (info == null)
            return null;

        // A given _obj rebinds the passed info itself rather than a copy of it.
        if (_obj != null)
        {
            info.obj = _obj;
        }

        MeshRenderer render = info.obj.GetComponent<MeshRenderer>();

        if (render == null)
            return null;

        if (info.obj.CompareTag("EditPolyUtil"))
        {
            // Editable-poly objects hand texture and UV work to MaterialTool, whose returned slot
            // id becomes part of the record key.
            info.MatID = Zenrovik.EditPloy.MaterialTool.SetMat(info, simplePolygon);
        }
        else
        {
            // Clearing MainTex makes the getter build a new tile texture from the current layout
            // before it is assigned below.
            info.MainTex = null;
            info.origTex = render.materials[info.MatID].mainTexture;
            render.materials[info.MatID].mainTexture = info.MainTex;

            if (DWinfo.hole_frame.Count != 0) 
            {
                for (int i = 0; i < DWinfo.hole_frame.Count; i++)
                {
                    DWinfo.hole_frame[i].gameObject.GetComponent<BoxCollider>().enabled = true;
                }
            }

            info.obj.GetComponent<MeshFilter>().mesh.RecalculateBounds();

            Vector2[] uvs;

            PolygonInfo polygonInfo;

            // Walls with polygon data get their UVs from their outline laid flat rather than from
            // their mesh, so the tiling follows the wall face.
            if (info.obj.CompareTag("WALL") && (polygonInfo = info.obj.GetComponent<PolygonInfo>()) != null)
            {
                //得出墙体法线旋转至Y轴正方向的旋转角度
                Quaternion rot1 = Quaternion.FromToRotation(polygonInfo.polyNormal, Vector3.up);

                //将墙体坐标按重心进行偏移并旋转对齐与XOZ平面重合
                List<Vector3> tempPoint = new List<Vector3>(polygonInfo.polygon);

                Vector3 center = AnalyticGeometry3D.CalcCenter(tempPoint.ToArray());//墙面坐标重心

                for (int i = 0; i < tempPoint.Count; i++)
                {
                    tempPoint[i] -= center;
                }

                for (int i = 0; i < tempPoint.Count; i++)
                {
                    tempPoint[i] = rot1 * tempPoint[i];
                }

                Quaternion rot2;

                // FromToRotation has no single axis when the two vectors are opposite, so an edge
                // pointing exactly backward gets a fixed 180° turn about Y instead; for example
                // (0,0,-1) becomes (0,0,1).
                if ((tempPoint[1] - tempPoint[0]).normalized == -Vector3.forward)
                {
                    rot2 = new Quaternion(0, 1, 0, 0);
                }
                else
                {
                    // The first rotation put the face in the XZ plane, so this turns the first
                    // edge onto +Z and the tiling runs along that edge.
                    rot2 = Quaternion.FromToRotation((tempPoint[1] - tempPoint[0]), Vector3.forward);
                }

                for (int i = 0; i < tempPoint.Count; i++)
                {
                    tempPoint[i] = rot2 * tempPoint[i];
                }

                Mesh mesh = new Mesh() { vertices = tempPoint.ToArray() };

                mesh.RecalculateBounds();

                // Offsets are divided by 1000 before use; for example an ofstX of 250 is passed as
                // 0.25.
                uvs = MeshGenerator.T_BuildUV(mesh, new Vector2(info.matUVInfo.width, info.matUVInfo.height), new Vector2(info.matUVInfo.ofstX / 1000f, info.matUVInfo.ofstY / 1000f), info.matUVInfo.angle, info.matUVInfo.aliType,false);
            }
            else
            {
                switch (info.YZ_Type)
                {
                    // Decorating and kicking lines ignore the stored tile size, offset and angle
                    // and use the UVW builder with all factors set to 1.
                    case Enums.YZ_type.DecoratingLine:
                    case Enums.YZ_type.KickingLine:
                        uvs = MeshGenerator.T_BuildUVW(info.obj.GetComponent<MeshFilter>().mesh, 1, 1, 1);
                        break;
                    default:
                        uvs = MeshGenerator.T_BuildUV(info.obj.GetComponent<MeshFilter>().mesh, new Vector2(info.matUVInfo.width, info.matUVInfo.height), new Vector2(info.matUVInfo.ofstX / 1000f, info.matUVInfo.ofstY / 1000f), info.matUVInfo.angle, info.matUVInfo.aliType,false);
                        break;
                }
            }
            info.obj.GetComponent<MeshFilter>().mesh.uv = uvs;
        }


        // For editable-poly objects the key uses the slot id that MaterialTool returned; a later
        // SetMat on the same name and slot replaces the earlier record.
        string key = GetKey(info.obj.name, info.MatID);

        if (matInfos.ContainsKey(key))
        {
            matInfos[key] = info;
        }
        else
        {
            matInfos.Add(key, info);
        }
        return info.MainTex;
    }

    internal static bool ContainsKey(string name, int matID)
    {
        return matInfos.ContainsKey(GetKey(name, matID));
    }

    internal static MatInfoEx Get(string name, int matID = 0)
    {
        string key = GetKey(name, matID);
        if (matInfos.ContainsKey(key))
            return matInfos[key];
        return null;
    }


    /// <summary>
    /// active stops the input handlers from being subscribed twice; mat holds the picked copy and
    /// stays null until a recorded surface is clicked.
    /// </summary>
    static bool active = false;
    static MatInfoEx mat = null;
    public static void Brush()
    {
        if (active) return;
        active = true;
        CursorCtr.Apply(Enums.CursorStyle.Straw, 0f, 32f);
        InputEvt.LeftMouseBtnDown += LMBDown;
        InputEvt.Key_ESC_Down += DoneBrush;
        InputEvt.RightMouseBtnDown += DoneBrush;
    }

    /// <summary>
    /// The first click on a recorded surface picks a copy and changes the cursor. A click on an
    /// unrecorded surface leaves mat null, so the next click tries to pick again. Later clicks
    /// paint a new copy onto each hit object, so painted objects do not share one MatInfoEx
    /// instance.
    /// </summary>
    private static void LMBDown()
    {
        if (ShareFunction.CursorOnGUI)
            return;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, Mathf.Infinity, Camera.main.cullingMask))
        {
            if (mat == null)
            {
                mat = MatsUtil.TryGetMatInfo(hit);
                if (mat != null)
                {
                    mat = new MatInfoEx(mat);
                    CursorCtr.Apply(Enums.CursorStyle.Brush, 0f, 32f);
                }
            }
            else
            {
                MatsUtil.SetMat(new MatInfoEx(mat), hit.collider.gameObject);
            }
        }
    }

    private static void DoneBrush()
    {
        // ESC and right click both end here; once the mode is off, a second call does nothing.
        if (active == false) return;
        active = false;
        InputEvt.LeftMouseBtnDown -= LMBDown;
        InputEvt.Key_ESC_Down -= DoneBrush;
        InputEvt.RightMouseBtnDown -= DoneBrush;
        CursorCtr.Apply((Texture2D)null, 0, 0);
        mat = null;
    }

    internal static bool Remove(string name, int matID = 0)
    {
        string key = GetKey(name, matID);
        if (matInfos.ContainsKey(key))
        {
            matInfos.Remove(key);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike SetMat, Add keeps an existing record and returns false instead of overwriting it.
    /// </summary>
    internal static bool Add(string name, int matID, MatInfoEx info)
    {
        string key = GetKey(name, matID);
        if (matInfos.ContainsKey(key))
            return false;
        Debug.Log("保存了");
        matInfos.Add(key, info);
        return true;
    }

    private static string GetKey(string name, int matID)
    {
        // Builds a JSON-shaped key; for example name Wall_1 with slot 2 gives
        // {"name":"Wall_1","id":"2"}.
        return "{\"name\":\"" + name + "\",\"id\":\"" + matID + "\"}";
    }

    /// <summary>
    /// Dictionary enumerators throw once the dictionary changes, so no record may be added or
    /// removed while this enumerator is in use.
    /// </summary>
    internal static Dictionary<string, MatInfoEx>.Enumerator GetEnumerator()
    {
        return matInfos.GetEnumerator();
    }
}
