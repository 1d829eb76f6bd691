/*
 * Builds countertop slabs and lofted edge strips over the cabinets selected in the scene. Each
 * Gen...Coroutine clears the shared static lists, clones the material and runs GetSectionFront,
 * which downloads a cross-section profile and stores it in the profile field picked by attrType,
 * so OnDangShuiSelected has to set attrType first. MergeBox then reads each cabinet's top outline
 * into allPointList, merges outlines that touch into pathPolygon, and may fill houDangShuiPath
 * through OrigionHouDangShuiPath. The coroutine offsets those outlines, lifts them into 3D paths
 * in pathPolygon3d, and extrudes or lofts meshes along them on the "Closet" layer.
 */
using Alchemy;
using LitJson;
using script.common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every member is static, and each generation coroutine clears the shared lists on entry, so two
/// runs in flight at once work on the same lists.
/// </summary>
public class BoardBlockGen
{
    public static int frontHegiht;
    public static int backHegiht;
    public static int leftExc;
    public static int rightExt;
    public static int frontExt;
    public static int backExt;
    /// <summary>
    /// Section id that each coroutine passes to GetSectionFront, where it is appended to
    /// IUrl.Section to form the request.
    /// </summary>
    public static int frontID;
    public static int backID;
    /// <summary>
    /// Corner points along the wall-facing edges. MergeBox resets it to null, then fills it from a
    /// "profile" child or through OrigionHouDangShuiPath; GenCupoardCoroutine only checks it for
    /// null.
    /// </summary>
    private static Vector3[] houDangShuiPath;

    /// <summary>
    /// Picks which profile field GetSectionFront fills: frontWater, backWater, dingxian or
    /// jiaoxian. Any other value leaves every field as it was.
    /// </summary>
    public static AttrType attrType;

    /// <summary>
    /// Only records the type. GetSectionFront reads it when the next download finishes, not when
    /// the download starts.
    /// </summary>
    public static void OnDangShuiSelected(MessageDef.OnTaimainData arg)
    {
        attrType = arg.arg_type;
    }

    /// <summary>
    /// Downloads the profile for frontID and builds the outlines with MergeBox. It then extrudes a
    /// slab thicknes deep on each outline, cuts holes with BoardHole and, when qianDangShui is set,
    /// lofts frontProfile along every outline.
    /// </summary>
    public static IEnumerator GenCupoardCoroutine(Texture2D matTex)
    {
        pathPolygon.Clear();
        pathPolygon3d.Clear();
        allPointList.Clear();

        // Instantiate copies the material loaded from Resources, so setting the texture here
        // leaves the shared asset untouched.
        Material mat = GameObject.Instantiate(material);
        mat.mainTexture = matTex;
        // When run as a Unity coroutine, yielding the nested iterator waits until the download and
        // parsing have finished.
        yield return GetSectionFront(frontID);
        // After the download ends, suspends each frame until frontProfile holds a profile. The
        // field is never cleared, so a profile from an earlier run lets this go on at once.
        while (frontProfile == null)
        {
            yield return Message_Deal.IEwaitForEndOfFrame;
        }
        // Fills pathPolygon, allPointList and houDangShuiPath, and returns the selected cabinets
        // or null.
        List<GameObject> objs = MergeBox();
        if (objs == null)
        {
            yield return null;
        }
        //处理拐角多边形片数多于1个柜子的水台板
        for (int i = 0; i < pathPolygon.Count; i++)
        {
            // Offsets every merged outline by 0.01. GenDingXianCoroutine uses -0.01 and
            // GenJiaoXianCoroutine 0.00001 on the same kind of outlines.
            pathPolygon[i] = Polygon.PolygonOffset(pathPolygon[i], 0.01f);
        }

        //绑定到墙
        for (int i = 0; i < pathPolygon.Count; i++)
        {
            List<Vector3> newPath = new List<Vector3>();
            for (int j = 0; j < pathPolygon[i].Length; j++)
            {
                // Outline points are (x, z) pairs and become world points (x, height, z). The
                // height is the first top point of allPointList[i], so when several cabinets
                // merged into fewer outlines, outline i still takes the height of cabinet entry i.
                newPath.Add(new Vector3(pathPolygon[i][j].x, allPointList[i][0].y, pathPolygon[i][j].y));
            }
            // Appends the first point when the path is not closed. A single-cabinet outline from
            // MergeBox already ends on its first point, so this step is skipped for it.
            if (newPath[0] != newPath[newPath.Count - 1])
            {
                newPath.Add(newPath[0]);
            }
            // Reverses any path whose Polygon.Area is positive, so every stored path has the same
            // winding.
            if (Polygon.Area(newPath) > 0)
            {
                newPath.Reverse();
            }
            pathPolygon3d.Add(newPath);
        }

        for (int j = 0; j < pathPolygon.Count; j++)
        {
            // Copies back only the first pathPolygon[j].Length points of the 3D path, so a closing
            // point appended above is left out while the reversed order is kept. Example: open
            // square a,b,c,d becomes a,b,c,d,a, reversed a,d,c,b,a, and a,d,c,b is copied.
            Vector2[] _pathPolygon3d = new Vector2[pathPolygon[j].Length];
            for (int i = 0; i < pathPolygon[j].Length; i++)
            {
                _pathPolygon3d[i] = new Vector2(pathPolygon3d[j][i].x, pathPolygon3d[j][i].z);
            }
            GameObject obj = MeshGenerator.O_Extrude(_pathPolygon3d, thicknes, mat, "taimian");
            // The 2D outline carries no height, so the slab is moved up by the path height.
            obj.transform.Translate(0, pathPolygon3d[j][0].y, 0);
            // Replaces the UVs with ones from T_BuildUVW at 0.5 on each axis.
            obj.GetComponent<MeshFilter>().mesh.uv = MeshGenerator.T_BuildUVW(obj.GetComponent<MeshFilter>().mesh, 0.5f, 0.5f, 0.5f);
            obj.layer = LayerMask.NameToLayer("Closet");
            obj.tag = "ClosetBoard";

            // Cuts a hole in this slab for every child of the selected cabinets whose name
            // contains "chutai".
            obj.AddComponent<BoardHole>().CreateHole(objs);
        }

        if (houDangShui && houDangShuiPath != null)
        {
            Vector2[] profile = new Vector2[]
            {
                new Vector2(0f, 0f),
                new Vector2(0f, 0.05f),
                new Vector2(0.006f,0.05f),
                new Vector2(0.013f,0.043f),
                new Vector2(0.013f,0f),
                new Vector2(0f, 0f) //第一个点记得加两次
            };
        }

        //生成前挡水
        if (qianDangShui && frontProfile != null)
        {
            // Lofts frontProfile along each closed path, with Vector3.up as the up direction, into
            // a mesh named "qiandang".
            for (int i = 0; i < pathPolygon3d.Count; i++)
            {
                GameObject obj = MeshGenerator.T_LoftingForDJT(pathPolygon3d[i].ToArray(), frontProfile, mat, Vector3.up, "qiandang");
                // SmoothMesh runs as its own coroutine and is not awaited; the collider below is
                // set at once.
                SystemEvt.StartCoroutineAction(MeshGenerator.SmoothMesh(obj.GetComponent<MeshFilter>().mesh, 45f));
                // Reading .mesh above gives the filter its own mesh instance, so sharedMesh here
                // is that same instance and the collider shares it with the renderer.
                obj.AddComponent<MeshCollider>().sharedMesh = obj.GetComponent<MeshFilter>().sharedMesh;
                obj.layer = LayerMask.NameToLayer("Closet");
                obj.tag = "ClosetQianDang";
            }
        }
        // Final step: yields true once all meshes are built.
        yield return true;
    }
    /// <summary>
    /// Follows the same flow as GenCupoardCoroutine, with the outlines offset by -0.01. It lofts
    /// only dingxianProfile along each path, builds no slab, and tags each strip "ClosetDingXian".
    /// </summary>
    public static IEnumerator GenDingXianCoroutine(Texture2D matTex)
    {
        pathPolygon.Clear();
        pathPolygon3d.Clear();
        allPointList.Clear();

        Material mat = GameObject.Instantiate(material);
        mat.mainTexture = matTex;
        yield return GetSectionFront(frontID);
        // There is no wait loop here: if the field is still null after the download, nothing is
        // built, and a profile kept from an earlier run is used as is.
        if (dingxianProfile == null)
        {
            yield break;
        }
        List<GameObject> objs = MergeBox();
        //处理拐角多边形片数多于1个柜子的水台板
        for (int i = 0; i < pathPolygon.Count; i++)
        {
            pathPolygon[i] = Polygon.PolygonOffset(pathPolygon[i], -0.01f);
        }

        //绑定到墙
        for (int i = 0; i < pathPolygon.Count; i++)
        {
            List<Vector3> newPath = new List<Vector3>();
            for (int j = 0; j < pathPolygon[i].Length; j++)
            {
                newPath.Add(new Vector3(pathPolygon[i][j].x, allPointList[i][0].y, pathPolygon[i][j].y));
            }
            if (newPath[0] != newPath[newPath.Count - 1])
            {
                newPath.Add(newPath[0]);
            }
            if (Polygon.Area(newPath) > 0)
            {
                newPath.Reverse();
            }
            pathPolygon3d.Add(newPath);
        }
        for (int j = 0; j < pathPolygon3d.Count; j++)
        {
            GameObject dingxian = MeshGenerator.T_LoftingForDJT(pathPolygon3d[j].ToArray(), dingxianProfile, mat, Vector3.up, "t_mesh");
            SystemEvt.StartCoroutineAction(MeshGenerator.SmoothMesh(dingxian.GetComponent<MeshFilter>().mesh, 45f));
            dingxian.AddComponent<MeshCollider>().sharedMesh = dingxian.GetComponent<MeshFilter>().sharedMesh;
            dingxian.layer = LayerMask.NameToLayer("Closet");
            dingxian.tag = "ClosetDingXian";
        }
    }
    /// <summary>
    /// Builds a strip 0.02 wide and 0.1 tall around each outline from a fixed profile. Each object
    /// is placed at y = 0 and tagged "ClosetJiaoXian".
    /// </summary>
    public static IEnumerator GenJiaoXianCoroutine(Texture2D matTex)
    {
        pathPolygon.Clear();
        pathPolygon3d.Clear();
        allPointList.Clear();

        Material mat = GameObject.Instantiate(material);
        mat.mainTexture = matTex;
        // The download is started on its own and not awaited; the loft below uses the fixed
        // profile, not jiaoxianProfile.
        SystemEvt.StartCoroutineAction(GetSectionFront(frontID));
        List<GameObject> objs = MergeBox();
        //处理拐角多边形片数多于1个柜子的水台板
        for (int i = 0; i < pathPolygon.Count; i++)
        {
            pathPolygon[i] = Polygon.PolygonOffset(pathPolygon[i], 0.00001f);
        }

        //绑定到墙
        for (int i = 0; i < pathPolygon.Count; i++)
        {
            List<Vector3> newPath = new List<Vector3>();
            for (int j = 0; j < pathPolygon[i].Length; j++)
            {
                // Paths get a fixed height of 0.1. This method does no winding check, so each path
                // keeps the point order MergeBox produced.
                newPath.Add(new Vector3(pathPolygon[i][j].x, 0.1f, pathPolygon[i][j].y));
            }
            if (newPath[0] != newPath[newPath.Count - 1])
            {
                newPath.Add(newPath[0]);
            }
            pathPolygon3d.Add(newPath);
        }
        // Closed rectangle in profile space, 0.02 across and 0.1 up, with the first point repeated
        // at the end to close it.
        Vector2[] profile = new Vector2[5];
        profile[0] = new Vector2(0, 0);
        profile[1] = new Vector2(0, 0.1f);
        profile[2] = new Vector2(0.02f, 0.1f);
        profile[3] = new Vector2(0.02f, 0);
        profile[4] = new Vector2(0, 0);

        for (int i = 0; i < pathPolygon3d.Count; i++)
        {
            GameObject jiaoxian = MeshGenerator.T_LoftingForDJT(pathPolygon3d[i].ToArray(), profile, mat, Vector3.up, "t_mesh");
            Vector3 tt = jiaoxian.transform.position;
            // Keeps the lofted object's x and z and puts its origin at y = 0, wherever
            // T_LoftingForDJT placed it.
            tt.y = 0;
            jiaoxian.transform.position = tt;
            SystemEvt.StartCoroutineAction(MeshGenerator.SmoothMesh(jiaoxian.GetComponent<MeshFilter>().mesh, 45f));
            jiaoxian.AddComponent<MeshCollider>().sharedMesh = jiaoxian.GetComponent<MeshFilter>().sharedMesh;
            jiaoxian.layer = LayerMask.NameToLayer("Closet");
            jiaoxian.tag = "ClosetJiaoXian";
        }

        yield return null;
    }

    /// <summary>
    /// Set by GetSectionFront; each keeps the last downloaded profile of its type across runs.
    /// </summary>
    static Vector2[] frontProfile = null;
    static Vector2[] backProfile = null;
    static Vector2[] dingxianProfile = null;
    static Vector2[] jiaoxianProfile = null;
    /// <summary>
    /// qianDangShui gates the front loft in GenCupoardCoroutine; houDangShui is checked there
    /// together with houDangShuiPath.
    /// </summary>
    public static bool qianDangShui = true;
    public static bool houDangShui = false;
    /// <summary>
    /// Extrusion depth of the slab, in world units.
    /// </summary>
    public static float thicknes = 0.045f;
    public static float offset = 0.02f;

    /// <summary>
    /// Shared working lists, cleared at the start of each generation coroutine. allPointList holds
    /// one closed top loop per cabinet, pathPolygon the merged (x, z) outlines, and pathPolygon3d
    /// the closed 3D paths built from them.
    /// </summary>
    static List<Vector2[]> pathPolygon = new List<Vector2[]>();
    static List<List<Vector3>> pathPolygon3d = new List<List<Vector3>>();
    static List<List<Vector3>> allPointList = new List<List<Vector3>>();
    static bool mirrorProfile = false;

    /// <summary>
    /// Loaded once when the class is first used; each run works on a copy.
    /// </summary>
    static Material material = Resources.Load<Material>("Materials/Plane");

    /// <summary>
    /// 获取所有与选定柜子相邻的柜子的点信息并合并
    /// </summary>
    /// <returns></returns>
    static List<GameObject> MergeBox()
    {
        List<GameObject> objs = BoundsLine.GetSelectedCabinet();
        // Cleared so that a path from an earlier selection does not carry over.
        houDangShuiPath = null;
        if (objs.Count == 0)
        {
            return null;
        }

        // maxHight is the top of the current cabinet and topHight the highest so far. isQJDXC
        // turns false as soon as any cabinet has a filled "profile" child.
        float maxHight = 0;
        float topHight = 0;
        bool isQJDXC = true;
        for (int j = 0; j < objs.Count; j++)
        {
            // Folds the previous cabinet's top into topHight before maxHight is reset; the last
            // cabinet is folded in after the loop. Example: tops 0.93 then 0.85 give topHight 0.93
            // on the second pass and a final maxHight of 0.93.
            topHight = Mathf.Max(topHight, maxHight);
            maxHight = 0;
            float minx = float.MaxValue;
            float maxx = float.MinValue;
            float minz = float.MaxValue;
            float maxz = float.MinValue;
            List<Vector3> topPoint = new List<Vector3>();

            if (objs[j] == null)
            {
                CommonUtils.SetErrorLog("objs[" + j + "] = null");
                continue;
            }

            // A filled "profile" child supplies the top loop directly: the world positions of its
            // children, in child order.
            if (objs[j].transform.Find("profile") != null && objs[j].transform.Find("profile").childCount != 0)
            {
                houDangShuiPath = new Vector3[3];

                Transform tran = objs[j].transform.Find("profile");
                for (int s = 0; s < tran.childCount; s++)
                {
                    topPoint.Add(tran.GetChild(s).position);
                }
                // With more than four profile points, the first three children give
                // houDangShuiPath in reverse order.
                if (tran.childCount > 4)
                {
                    houDangShuiPath[2] = tran.GetChild(0).position;
                    houDangShuiPath[1] = tran.GetChild(1).position;
                    houDangShuiPath[0] = tran.GetChild(2).position;
                }
                isQJDXC = false;
            }
            else
            {
                // Otherwise the loop is the x/z bounding box of the top vertices of every child on
                // the "Board" layer. A child without a MeshFilter is read through its own
                // children's meshes instead.
                for (int i = 0; i < objs[j].transform.childCount; i++)
                {
                    if (objs[j].transform.GetChild(i).gameObject.layer != LayerMask.NameToLayer("Board"))
                        continue;

                    MeshFilter meshFilter = null;
                    Vector3[] verticleArr = null;
                    meshFilter = objs[j].transform.GetChild(i).GetComponent<MeshFilter>();
                    if (meshFilter != null)
                    {
                        verticleArr = meshFilter.mesh.vertices;
                    }
                    else if (objs[j].transform.GetChild(i).childCount != 0)
                    {
                        for (int x = 0; x < objs[j].transform.GetChild(i).childCount; x++)
                        {
                            meshFilter = objs[j].transform.GetChild(i).GetChild(x).GetComponent<MeshFilter>();
                            if (meshFilter != null)
                            {
                                verticleArr = meshFilter.mesh.vertices;
                            }
                            else
                            {
                                continue;
                            }
                            //遍历并取出最大高度和最大Z轴坐标
                            for (int k = 0; k < verticleArr.Length; k++)
                            {
                                // Multiplying by localToWorldMatrix with w = 1 gives the vertex in
                                // world space, translation included.
                                Vector3 temp = objs[j].transform.GetChild(i).GetChild(x).localToWorldMatrix * new Vector4(verticleArr[k].x, verticleArr[k].y, verticleArr[k].z, 1);
                                // Skips vertices more than 0.03 below the highest seen so far, so
                                // only the top board shapes the box. maxHight starts again for
                                // each cabinet. Example: at 0.93, anything under 0.90
                                // is ignored.
                                if (temp.y < maxHight - 0.03f)   //老版默认高度93（0.03为顶板厚度）
                                    continue;
                                maxHight = Mathf.Max(temp.y, maxHight);

                                if (temp.x < minx)
                                {
                                    minx = temp.x;
                                }
                                if (temp.x > maxx)
                                {
                                    maxx = temp.x;
                                }

                                if (temp.z < minz)
                                {
                                    minz = temp.z;
                                }
                                if (temp.z > maxz)
                                {
                                    maxz = temp.z;
                                }
                            }
                        }
                        // The grandchild meshes have been handled, so the direct vertex loop below
                        // is skipped for this child.
                        continue;
                    }
                    else
                    {
                        continue;
                    }

                    //遍历并取出最大高度和最大Z轴坐标
                    for (int k = 0; k < verticleArr.Length; k++)
                    {
                        Vector3 temp = objs[j].transform.GetChild(i).localToWorldMatrix * new Vector4(verticleArr[k].x, verticleArr[k].y, verticleArr[k].z, 1);
                        // Same top-board filter as for grandchildren. It compares against the
                        // running maximum, so vertices met before the top is reached still widen
                        // the x/z bounds.
                        if (temp.y < maxHight - 0.03f)   //老版默认高度93（0.03为顶板厚度）
                            continue;
                        maxHight = Mathf.Max(temp.y, maxHight);

                        if (temp.x < minx)
                        {
                            minx = temp.x;
                        }
                        if (temp.x > maxx)
                        {
                            maxx = temp.x;
                        }

                        if (temp.z < minz)
                        {
                            minz = temp.z;
                        }
                        if (temp.z > maxz)
                        {
                            maxz = temp.z;
                        }
                    }
                }
                // Corners go (maxx, maxz), (maxx, minz), (minx, minz), (minx, maxz) at the top
                // height, and OrigionHouDangShuiPath picks edges by these indices. If no Board
                // vertex was found, the bounds keep their float.MaxValue and float.MinValue starts
                // and the height is 0.
                topPoint.Add(new Vector3(maxx, maxHight, maxz));
                topPoint.Add(new Vector3(maxx, maxHight, minz));
                topPoint.Add(new Vector3(minx, maxHight, minz));
                topPoint.Add(new Vector3(minx, maxHight, maxz));
            }

            // Repeats the first point to close the loop, so a box loop has five entries.
            topPoint.Add(topPoint[0]);
            allPointList.Add(topPoint);
        }

        // After the loop, maxHight holds the highest top of all cabinets.
        maxHight = Mathf.Max(topHight, maxHight);
        //拿到框框化原点
        if (allPointList.Count == 0)
        {
            return null;
        }

        // A single loop is used as the outline unchanged, still closed.
        if (allPointList.Count == 1)
        {
            Vector2[] _path = new Vector2[allPointList[0].Count];
            for (int i = 0; i < allPointList[0].Count; i++)
            {
                _path[i] = new Vector2(allPointList[0][i].x, allPointList[0][i].z);
            }
            pathPolygon.Add(_path);
        }
        else
        {
            List<Vector2[]> _path3d = new List<Vector2[]>();
            for (int i = 0; i < allPointList.Count; i++)
            {
                Vector2[] _path = new Vector2[allPointList[i].Count];
                for (int j = 0; j < allPointList[i].Count; j++)
                {
                    _path[j] = new Vector2(allPointList[i][j].x, allPointList[i][j].z);
                }
                _path3d.Add(_path);
            }

            // Each pass seeds a group with the first remaining outline and merges in every outline
            // sharing at least two points with it, within 0.05, until a sweep finds none. Example:
            // A touches B and B touches C, but A does not touch C. The first sweep merges B, the
            // second finds C against AB, and the third finds none, giving one outline.
            while (_path3d.Count > 0)
            {
                bool Mergerd = true; // 标记：从一个多边形开始为基础，全部相加。防止出现多边形框选后无法连接的情况
                Stack<Vector2[]> StagePath = new Stack<Vector2[]>();  // 暂存多边形堆栈
                Vector2[] vectosOut = _path3d[0];
                _path3d.RemoveAt(0);
                while (Mergerd) // 存在合并
                {
                    Mergerd = false;
                    for (int i = 0; i < _path3d.Count; i++)   // 判断出去本身主轮廓多边形剩下的轮廓片碎片多边形中两边是否相邻
                    {
                        //判断两个多边形是否相邻，那么判断条件至少是2个以上重合的点
                        if (Polygon.Adjacent(vectosOut, _path3d[i], 0.05f) >= 2) // 相邻    多计算判断容差值精度，默认值0.05f
                        {
                            Mergerd = true;
                            StagePath.Push(_path3d[i]);  // 放入堆栈    
                        }
                    }
                    while (StagePath.Count > 0)  // 堆栈中有多边形
                    {
                        Vector2[] CPath = StagePath.Pop(); //顶部弹出一个多边形，合并
                        vectosOut = Polygon.MergePolygon(vectosOut, CPath);  // 主轮廓多边形包含相邻多边形
                        _path3d.Remove(CPath); // 移除
                    }
                }
                // Outlines that touch nothing in this group seed a later group, so disjoint runs
                // of cabinets give separate outlines.
                pathPolygon.Add(vectosOut);   // 最终出的结果放到总路径库中
            }
        }

        //如果只是一个柜体，默认生成前挡水，否则直接计算后挡水路径
        if (isQJDXC && objs.Count == 1)
        {
        }
        else
        {
            OrigionHouDangShuiPath(pathPolygon, maxHight);
        }

        return objs;
    }

    /// <summary>
    /// Picks the outline edges that lie against walls. The last outline in pathPolygon, raised to
    /// maxHight, forms path. ClosetTools.GetJXDirectionAgainstTheWall reports wall sides from the
    /// centre of path's bounding box, and the number of sides sets how many consecutive corners go
    /// into houDangShuiPath. For zero or more than four sides, houDangShuiPath is left unchanged.
    /// </summary>
    private static void OrigionHouDangShuiPath(List<Vector2[]> pathPolygon, float maxHight)
    {
        Vector3[] path = new Vector3[0];
        int j = 0;
        // After the loop, path holds only the last outline, because each pass replaces it.
        foreach (Vector2[] vs in pathPolygon)
        {
            path = new Vector3[vs.Length];
            int i = 0;
            for (int ii = 0; ii < vs.Length; ii++)
            {
                path[ii] = new Vector3(vs[ii].x, maxHight, vs[ii].y);
                i++;
            }
            j++;
        }

        float maxX = float.MinValue;
        float maxZ = float.MinValue;
        float minX = float.MaxValue;
        float minZ = float.MaxValue;
        foreach (Vector3 v in path)
        {
            maxX = Mathf.Max(v.x, maxX);
            minX = Mathf.Min(v.x, minX);
            maxZ = Mathf.Max(v.z, maxZ);
            minZ = Mathf.Min(v.z, minZ);
        }
        //找到对于墙壁的方位;
        List<JXDirAgstTWall> myDir = ClosetTools.GetJXDirectionAgainstTheWall(new Vector3((maxX + minX) / 2, maxHight, (maxZ + minZ) / 2), path);
        AgainstWallDir agstDir = new AgainstWallDir();
        foreach (JXDirAgstTWall dir in myDir)
        {
            if (dir == JXDirAgstTWall.Forward)
            {
                agstDir.Forward = IsAgainstWall.True;
                continue;
            }
            if (dir == JXDirAgstTWall.Back)
            {
                agstDir.Back = IsAgainstWall.True;
                continue;
            }
            if (dir == JXDirAgstTWall.Left)
            {
                agstDir.Left = IsAgainstWall.True;
                continue;
            }
            if (dir == JXDirAgstTWall.Right)
            {
                agstDir.Right = IsAgainstWall.True;
            }
        }
        // For a box loop from MergeBox, path[0..3] are (maxx, maxz), (maxx, minz), (minx, minz)
        // and (minx, maxz). So Right picks the x = maxx edge, Back the z = minz edge, Left the x =
        // minx edge and Forward the z = maxz edge.
        if (myDir.Count == 1)
        {
            houDangShuiPath = new Vector3[2];
            if (agstDir.Right == IsAgainstWall.True)
            {
                houDangShuiPath[0] = path[0];
                houDangShuiPath[1] = path[1];
            }
            else if (agstDir.Back == IsAgainstWall.True)
            {
                houDangShuiPath[0] = path[1];
                houDangShuiPath[1] = path[2];
            }
            else if (agstDir.Left == IsAgainstWall.True)
            {
                houDangShuiPath[0] = path[2];
                houDangShuiPath[1] = path[3];
            }
            else if (agstDir.Forward == IsAgainstWall.True)
            {
                houDangShuiPath[0] = path[0];
                houDangShuiPath[1] = path[3];
            }
        }
        else if (myDir.Count == 2)
        {
            houDangShuiPath = new Vector3[3];
            if (agstDir.Left == IsAgainstWall.True && agstDir.Forward == IsAgainstWall.True)
            {
                houDangShuiPath[0] = path[2];
                houDangShuiPath[1] = path[3];
                houDangShuiPath[2] = path[0];
            }
            else if (agstDir.Left == IsAgainstWall.True && agstDir.Back == IsAgainstWall.True)
            {
                houDangShuiPath[0] = path[1];
                houDangShuiPath[1] = path[2];
                houDangShuiPath[2] = path[3];
            }
            else if (agstDir.Right == IsAgainstWall.True && agstDir.Forward == IsAgainstWall.True)
            {
                houDangShuiPath[0] = path[3];
                houDangShuiPath[1] = path[0];
                houDangShuiPath[2] = path[1];
            }
            else if (agstDir.Right == IsAgainstWall.True && agstDir.Back == IsAgainstWall.True)
            {
                houDangShuiPath[0] = path[0];
                houDangShuiPath[1] = path[1];
                houDangShuiPath[2] = path[2];
            }
        }
        else if (myDir.Count == 3)
        {
            houDangShuiPath = new Vector3[4];
            if (agstDir.Left == IsAgainstWall.True && agstDir.Right == IsAgainstWall.True && agstDir.Forward == IsAgainstWall.True)
            {
                houDangShuiPath[0] = path[2];
                houDangShuiPath[1] = path[3];
                houDangShuiPath[2] = path[0];
                houDangShuiPath[3] = path[1];
            }
            else if (agstDir.Left == IsAgainstWall.True && agstDir.Right == IsAgainstWall.True && agstDir.Back == IsAgainstWall.True)
            {
                houDangShuiPath[0] = path[0];
                houDangShuiPath[1] = path[1];
                houDangShuiPath[2] = path[2];
                houDangShuiPath[3] = path[3];
            }
            else if (agstDir.Left == IsAgainstWall.True && agstDir.Forward == IsAgainstWall.True && agstDir.Back == IsAgainstWall.True)
            {
                houDangShuiPath[0] = path[1];
                houDangShuiPath[1] = path[2];
                houDangShuiPath[2] = path[3];
                houDangShuiPath[3] = path[0];
            }
            else if (agstDir.Right == IsAgainstWall.True && agstDir.Forward == IsAgainstWall.True && agstDir.Back == IsAgainstWall.True)
            {
                houDangShuiPath[0] = path[3];
                houDangShuiPath[1] = path[0];
                houDangShuiPath[2] = path[1];
                houDangShuiPath[3] = path[2];
            }
        }
        else if (myDir.Count == 4)
        {
            houDangShuiPath = new Vector3[5];
            houDangShuiPath[0] = path[0];
            houDangShuiPath[1] = path[1];
            houDangShuiPath[2] = path[2];
            houDangShuiPath[3] = path[3];
            houDangShuiPath[4] = path[4];
        }
    }

    /// <summary>
    /// Downloads the section with this id and parses it into a profile. A reply whose "code" is
    /// "200" carries data.package, a JSON string holding an array of objects with "x" and "y"; each
    /// becomes one Vector2, in order. Any other code leaves every profile field untouched.
    /// </summary>
    private static IEnumerator GetSectionFront(int id)
    {
        WWW www = new WWW(IUrl.Section + id);
        // Yielding the WWW object waits until the request completes.
        yield return www;
        Vector2[] profileOut = null;
        JsonData json = JsonMapper.ToObject(www.text);
        if (json["code"].ToString() == "200")
        {
            string package = json["data"]["package"].ToString();
            // package is a JSON string nested inside the reply, so it is parsed a second time.
            JsonData a = JsonMapper.ToObject(package);
            profileOut = new Vector2[a.Count];
            for (int i = 0; i < a.Count; i++)
            {
                profileOut[i] = new Vector2(float.Parse(a[i]["x"].ToString()), float.Parse(a[i]["y"].ToString()));
            }

            // attrType is read here, after the download, not when the request was made.
            switch (attrType)
            {
                case AttrType.frontWater:
                    frontProfile = profileOut;
                    break;
                case AttrType.backWater:
                    backProfile = profileOut;
                    break;
                case AttrType.dingxian:
                    dingxianProfile = profileOut;
                    break;
                case AttrType.jiaoxian:
                    jiaoxianProfile = profileOut;
                    break;
            }
        }
    }
}
