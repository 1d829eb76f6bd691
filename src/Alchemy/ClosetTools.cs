/*
 * Measures, registers and serializes cabinet objects for a Unity closet editor through static
 * helpers over shared static collections. Geometry helpers derive box extents, sizes and centers
 * from renderer bounds, collider sizes or mesh vertices, and three wall probes cast four rays from
 * a center against WallLayer to report which sides touch a wall. Saving walks
 * CabinetData.CabinetObjsDic: for each root cabinet, GetMeshData gathers per-child mesh data,
 * SetBoardData turns it into a tree of BoardData, and LitJson writes the result as text with
 * floats kept as strings. SetCabinetAttribute and the Vec_* and ParseJson helpers read such values
 * back. RevokeStack, RecoverStack and NeedToDestroyCabinetList form an undo/redo set whose pop
 * helpers move an object between them, and ClearNeedDestoryCabinet empties all three.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Alchemy
{
    public static class ClosetTools
    {
        public static bool isCouldDrag = true;//关闭影子Canvas上的拖动UI时长按拖动正在拖动的物件，检索的时候，被Canvas挡了。
        /// <summary>
        /// Registry from a scene object to its BoxData, read through GetData.
        /// </summary>
        public static Dictionary<GameObject, BoxData> dicClosets = new Dictionary<GameObject, BoxData>();

        /// <summary>
        /// Frame data by name, read through GetFrameData.
        /// </summary>
        public static Dictionary<string, FrameData> FrameDataDic = new Dictionary<string, FrameData>();

        /// <summary>
        /// Returns the stored entry, or logs an error and returns null when the name is unknown, so
        /// callers must handle null. A null name throws, since Dictionary keys cannot be null.
        /// </summary>
        public static FrameData GetFrameData(string name)
        {
            if (FrameDataDic.ContainsKey(name))
            {
                return FrameDataDic[name];
            }
            Debug.LogError("当前键值不存在.");
            return null;
        }

        //自定义的添加到顶线柜
        private static Dictionary<string, GameObject> TopLineCabinet = new Dictionary<string, GameObject>();

        /// <summary>
        /// Hands out the dictionary field itself, so additions or removals by the caller change the
        /// same registry that AddTopLineCabinet and ClearTopLineCabinet edit.
        /// </summary>
        public static Dictionary<string, GameObject> GetTopLineCabinet()
        {
            return TopLineCabinet;
        }


        /// <summary>
        /// Insert-or-replace: an existing name is removed and added again with the new object, so
        /// the last call for a name wins and no duplicate-key exception occurs.
        /// </summary>
        public static void AddTopLineCabinet(string name, GameObject obj)
        {
            if (TopLineCabinet.ContainsKey(name))
            {
                TopLineCabinet.Remove(name);
                TopLineCabinet.Add(name, obj);
            }
            else
            {
                TopLineCabinet.Add(name, obj);
            }
        }
        public static void ClearTopLineCabinet()
        {
            TopLineCabinet.Clear();
        }


        /// <summary>
        /// Finds the box enclosing all rendered children of box, in the space GetSidePos gives with
        /// worldSpace true. Each child's six side positions are collected, then the largest plus
        /// side and the smallest minus side on each axis bound the box. Size is max minus min and
        /// center is max minus half the size, so x sides at -0.5 and 1.5 give size 2 and center
        /// 0.5. Children without a MeshRenderer are left out of the box.
        /// </summary>
        public static FrameSize CalculateFrameSize(GameObject box) //UP-093以上拖动改变板大小算法，计算null部分，不改变骨架大小
        {
            BoxType type = GetData(box).type;
            List<float> xPlusList = new List<float>();
            List<float> yPlusList = new List<float>();
            List<float> zPlusList = new List<float>();
            List<float> xMinusList = new List<float>();
            List<float> yMinusList = new List<float>();
            List<float> zMinusList = new List<float>();
            Transform difengban_qian = null;
            Transform difengban = null;
            for (int i = 0; i < box.transform.childCount; i++)
            {//计算组合框外包围盒
                Transform board = box.transform.GetChild(i);
                MeshRenderer mr = board.GetComponent<MeshRenderer>();
                if (!mr) continue;
                Vector3 size = board.GetComponent<MeshRenderer>().bounds.size;
                SidePos sp = GetSidePos(board.gameObject, true);
                xPlusList.Add(sp.xPlus);
                yPlusList.Add(sp.yPlus);
                zPlusList.Add(sp.zPlus);
                xMinusList.Add(sp.xMinus);
                yMinusList.Add(sp.yMinus);
                zMinusList.Add(sp.zMinus);
                // Both names are lowercased before comparing, so these two matches ignore letter
                // case; the child named dingfengban-qian is the one kept in difengban_qian.
                if (board.name.ToLower() == "dingfengban-qian")
                {
                    difengban_qian = board;
                }
                if (board.name.ToLower() == "difengban")
                {
                    difengban = board;
                }
            }

            float xPlusMax = Mathf.Max(xPlusList.ToArray());
            float yPlusMax = Mathf.Max(yPlusList.ToArray());
            float zPlusMax = Mathf.Max(zPlusList.ToArray());
            float xMinusMin = Mathf.Min(xMinusList.ToArray());
            float yMinusMin = Mathf.Min(yMinusList.ToArray());
            float zMinusMin = Mathf.Min(zMinusList.ToArray());
            FrameSize fs = new FrameSize();
            fs.size = new Vector3(xPlusMax - xMinusMin, yPlusMax - yMinusMin, zPlusMax - zMinusMin);
            fs.center = new Vector3(xPlusMax - fs.size.x / 2f, yPlusMax - fs.size.y / 2f, zPlusMax - fs.size.z / 2f);
            // For a Frame, the height is trimmed by the stretch between half the frame height and
            // the bottom face of the dingfengban-qian child (its local y minus half its bounds
            // height), and offset.y records half that trim. Example: size.y 2, child local y 0.9,
            // bounds height 0.2 gives bottom 0.8, trim 1 - 0.8 = 0.2, size.y 1.8 and offset.y 0.1.
            // The difengban child trims the depth the same way along z.
            if (type == BoxType.Frame)
            {
                if (difengban_qian != null)
                {
                    float y = fs.size.y / 2 - (difengban_qian.localPosition.y - difengban_qian.GetComponent<MeshRenderer>().bounds.size.y / 2);
                    fs.size.y = fs.size.y - y;
                    fs.offset.y = y / 2;

                }
                if (difengban != null)
                {
                    float z = fs.size.z / 2 - (difengban.localPosition.z - difengban.GetComponent<MeshRenderer>().bounds.size.z / 2);
                    fs.size.z = fs.size.z - z;
                    fs.offset.z = z / 2;
                }
            }

            return fs;
        }
        /// <summary>
        /// Extension that gives six side coordinates: position plus or minus half the size on each
        /// axis, plus the BoxCollider center when a collider exists. Size comes from MeshRenderer
        /// bounds when a renderer exists and otherwise from BoxCollider bounds, so the object needs
        /// one of the two. With worldSpace true, size and position first pass through
        /// SpaceAlgrim.RoByMtx with the object's rotation; with false they are used as read.
        /// Example: position x 1, size x 0.4 and no collider give xMinus 0.8 and xPlus 1.2.
        /// </summary>
        public static SidePos GetSidePos(this GameObject obj, bool worldSpace)
        {
            SidePos sp = new SidePos();
            Quaternion rotation = obj.transform.rotation;
            BoxCollider bc = obj.GetComponent<BoxCollider>();
            Vector3 size = obj.GetComponent<MeshRenderer>() ? obj.GetComponent<MeshRenderer>().bounds.size : bc.bounds.size;
            size = worldSpace ? SpaceAlgrim.RoByMtx(size, rotation, true, true) : size;
            Vector3 pos = worldSpace ? SpaceAlgrim.RoByMtx(obj.transform.position, rotation, true, false) : obj.transform.position;
            Vector3 center = bc ? bc.center : Vector3.zero;
            sp.xMinus = pos.x - size.x / 2 + center.x;
            sp.xPlus = pos.x + size.x / 2 + center.x;
            sp.yMinus = pos.y - size.y / 2 + center.y;
            sp.yPlus = pos.y + size.y / 2 + center.y;
            sp.zMinus = pos.z - size.z / 2 + center.z;
            sp.zPlus = pos.z + size.z / 2 + center.z;
            return sp;
        }

        /// <summary>
        /// With set true, wraps obj in a new empty pivot placed at obj's minus corner (GetSidePos
        /// with worldSpace false), with unit scale, under obj's old parent, so scaling the pivot
        /// stretches obj away from that corner. With set false, obj must be such a pivot: its first
        /// child goes back to the pivot's parent, the pivot is destroyed and null is returned; a
        /// pivot with no child makes GetChild(0) throw.
        /// </summary>
        public static GameObject SetScaleParent(GameObject obj, bool set)
        {
            if (set)
            {
                GameObject scaleParent = new GameObject();
                // The pivot takes obj's rotation so its local axes match obj's, and scaling along
                // them stretches obj along its own axes.
                scaleParent.transform.rotation = obj.transform.rotation;
                SidePos sp = GetSidePos(obj, false);

                scaleParent.transform.position = new Vector3(sp.xMinus, sp.yMinus, sp.zMinus);
                // Position is set first in world space; SetParent keeps the world pose by default,
                // so the pivot stays at the corner after joining obj's parent, and obj keeps its
                // place when moved under the pivot.
                scaleParent.transform.SetParent(obj.transform.parent);
                scaleParent.transform.localScale = Vector3.one;
                obj.transform.SetParent(scaleParent.transform);
                return scaleParent;
            }
            else
            {
                obj.transform.GetChild(0).SetParent(obj.transform.parent);
                // The child is moved out first so it is not destroyed along with the pivot;
                // Object.Destroy itself takes effect at the end of the frame.
                UnityEngine.Object.Destroy(obj);
                return null;
            }
        }

        /// <summary>
        /// For each board in obj's BoxData, stores in befScalePos the minus corner a scale pivot
        /// would take, by wrapping the board in a pivot and unwrapping it again so its parent ends
        /// as before. Each pass creates one pivot GameObject and queues it for destruction.
        /// </summary>
        public static void RecordPosBefScale(GameObject obj)
        {
            BoxData data = GetData(obj);
            foreach (BoxData board in data.boards.Values)
            {
                GameObject scaleBoard = SetScaleParent(board.box, true);
                // The pivot's position is the board's minus corner, and it must be read here,
                // before the next call moves the board out and destroys the pivot.
                board.befScalePos = scaleBoard.transform.position;
                SetScaleParent(scaleBoard, false);
            }
        }


        /// <summary>
        /// Picks the axis whose component is strictly smaller than both others, and otherwise falls
        /// through to ZAxis. Example: (0.02, 1, 2) gives XAxis.
        /// </summary>
        public static MinAxis GetMinAxisOfBoard(Vector3 v3)
        {
            if (v3.x < v3.y && v3.x < v3.z) return MinAxis.XAxis;
            if (v3.y < v3.x && v3.y < v3.z) return MinAxis.YAxis;
            return MinAxis.ZAxis;
        }

        /// <summary>
        /// A miss returns a new BoxData that is not added to dicClosets, so this never returns null
        /// but changes made to that fallback are not kept. A C# null obj throws, since Dictionary
        /// keys cannot be null.
        /// </summary>
        public static BoxData GetData(GameObject obj)
        {
            if (dicClosets.ContainsKey(obj))
            {
                return dicClosets[obj];
            }
            return new BoxData();
        }

        /// <summary>
        /// Builds planar UVs for each vertex from its mesh-local position, choosing the plane by
        /// the normal. A normal within 45° of up or down uses (x, z), one within 45° of forward or
        /// back uses (x, y), and any other uses (z, y). With a factor of 1, one UV unit is one mesh
        /// unit. Example: normal (0, 1, 0) and vertex (0.5, 0.02, 0.3) give (0.5, 0.3). The mesh
        /// needs one normal per vertex.
        /// </summary>
        public static Vector2[] GetMeshUV(Mesh mesh)
        {
            Vector2[] ulist = new Vector2[mesh.vertices.Length];
            for (int i = 0; i < mesh.vertexCount; i++)
            {
                if (Vector3.Angle(mesh.normals[i], Vector3.up) < 45 || Vector3.Angle(mesh.normals[i], Vector3.down) < 45)
                {
                    ulist[i].x = mesh.vertices[i].x * 1;
                    ulist[i].y = mesh.vertices[i].z * 1;
                }
                else if (Vector3.Angle(mesh.normals[i], Vector3.forward) < 45 || Vector3.Angle(mesh.normals[i], Vector3.back) < 45)
                {
                    ulist[i].x = mesh.vertices[i].x * 1;
                    ulist[i].y = mesh.vertices[i].y * 1;
                }
                else
                {
                    ulist[i].y = mesh.vertices[i].y * 1;
                    ulist[i].x = mesh.vertices[i].z * 1;
                }

            }
            return ulist;
        }

        /// <summary>
        /// Frame组件骨骼
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static FrameBoard GetFrameBoard(GameObject obj)
        {
            FrameBoard fb = new FrameBoard();
            // Looks only at direct children and matches exact, case-sensitive names; fields with
            // no matching child keep their default, and a repeated name keeps the last child
            // found. The child youceban fills fb.zuoceban and zuoceban fills fb.youceban, while
            // the -ding children fill fields of their own name.
            foreach (Transform item in obj.transform)
            {

                if (item.name == "difengban")
                {
                    fb.difengban = item.gameObject;
                }
                else if (item.name == "difengban-qian")
                {
                    fb.difengban_qian = item.gameObject;
                }
                else if (item.name == "difengban-hou")
                {
                    fb.difengban_hou = item.gameObject;
                }
                else if (item.name == "dingfengban")
                {
                    fb.dingfengban = item.gameObject;
                }
                else if (item.name == "dingfengban-qian")
                {
                    fb.dingfengban_qian = item.gameObject;
                }
                else if (item.name == "youceban")
                {
                    fb.zuoceban = item.gameObject;
                }
                else if (item.name == "zuoceban-ding")
                {
                    fb.zuoceban_ding = item.gameObject;
                }
                else if (item.name == "zuoceban")
                {
                    fb.youceban = item.gameObject;
                }
                else if (item.name == "youceban-ding")
                {
                    fb.youceban_ding = item.gameObject;
                }
            }
            return fb;
        }


        /// <summary>
        /// Same direct-child, exact-name scan as GetFrameBoard for a unit cabinet's boards, with
        /// the same cross-over: youceban fills zuoceban and zuoceban fills youceban.
        /// </summary>
        public static UnitCabinetBoard GetUnitCabinetBoard(GameObject obj)
        {
            UnitCabinetBoard fb = new UnitCabinetBoard();
            foreach (Transform item in obj.transform)
            {
                if (item.name == "diban")
                {
                    fb.diban = item.gameObject;
                }
                else if (item.name == "diban-qian")
                {
                    fb.diban_qian = item.gameObject;
                }
                else if (item.name == "beiban")
                {
                    fb.beiban = item.gameObject;
                }
                else if (item.name == "dingban")
                {
                    fb.dingban = item.gameObject;
                }

                else if (item.name == "youceban")
                {
                    fb.zuoceban = item.gameObject;
                }
                else if (item.name == "zuoceban")
                {
                    fb.youceban = item.gameObject;
                }
            }
            return fb;
        }

        /// <summary>
        /// 底线柜折弯切角 路径上下左右 对应 框架前、后、左、右
        /// </summary>
        /// <param name="center"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<DXDirAgstTWall> GetDXDirectionAgainstTheWall(Vector3 center, Vector3[] path)
        {
            // Casts up to four rays from center, one per side. A side is listed for each ray that
            // hits a WallLayer collider within the path's half extent plus 0.1, in the order
            // forward, back, left, right, so the list can be empty or hold several sides.
            int layerMask = 1 << LayerMask.NameToLayer("WallLayer");
            float xMax = float.MinValue;
            float zMax = float.MinValue;
            float xMin = float.MaxValue;
            float zMin = float.MaxValue;
            // The path's x and z ranges set the ray lengths. Example: x from -1 to 1 and z from 0
            // to 0.6 make halfPathWidth 1 and halfPathDepth 0.3, so the forward and back rays
            // reach 0.4 and the left and right rays reach 1.1. With an empty path the seeds stay
            // in place and both halves become negative infinity.
            foreach (Vector3 v3 in path)
            {
                xMax = Mathf.Max(v3.x, xMax);
                xMin = Mathf.Min(v3.x, xMin);
                zMax = Mathf.Max(v3.z, zMax);
                zMin = Mathf.Min(v3.z, zMin);
            }
            float halfPathWidth = (xMax - xMin) * 0.5f;
            float halfPathDepth = (zMax - zMin) * 0.5f;
            GameObject selObj = SelectionMgr.selectedObj;
            Vector3 forward = Vector3.forward;
            Vector3 back = Vector3.back;
            Vector3 left = Vector3.left;
            Vector3 right = Vector3.right;
            // When the selected object's name contains 切角 or 转角 and its tag is not ClosetFloor,
            // the rays follow that object's own axes instead of world axes.
            // SelectionMgr.selectedObj must be set, since its name is read here.
            if (selObj.name.Contains("切角") || selObj.name.Contains("转角"))
            {
                if (selObj.tag != "ClosetFloor")
                {
                    forward = selObj.transform.forward;
                    back = -selObj.transform.forward;
                    left = -selObj.transform.right;
                    right = selObj.transform.right;
                }
            }

            DXDirAgstTWall dx = DXDirAgstTWall.None;
            List<DXDirAgstTWall> listDX = new List<DXDirAgstTWall>();

            if (Physics.Raycast(center, forward, halfPathDepth + 0.1f, layerMask))
            {
                Debug.Log("forward ");
                // A forward hit under the same rotated-axes condition is recorded as QJ_Forward;
                // the other three sides use plain values in every case.
                if (selObj.name.Contains("切角") || selObj.name.Contains("转角"))
                {
                    if (selObj.tag != "ClosetFloor")
                    {
                        dx = DXDirAgstTWall.QJ_Forward;
                    }
                    else dx = DXDirAgstTWall.Forward;
                }
                else dx = DXDirAgstTWall.Forward;
                listDX.Add(dx);
            }
            if (Physics.Raycast(center, back, halfPathDepth + 0.1f, layerMask))
            {
                Debug.Log("back ");
                dx = DXDirAgstTWall.Back;
                listDX.Add(dx);
            }
            if (Physics.Raycast(center, left, halfPathWidth + 0.1f, layerMask))
            {
                Debug.Log("left ");
                dx = DXDirAgstTWall.Left;
                listDX.Add(dx);
            }
            if (Physics.Raycast(center, right, halfPathWidth + 0.1f, layerMask))
            {
                Debug.Log("right ");
                dx = DXDirAgstTWall.Right;
                listDX.Add(dx);
            }

            return listDX;
        }


        /// <summary>
        /// 吉祥系列网柜 上下左右坐标系 对应 框架 前、后、左、右
        /// </summary>
        /// <param name="center"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<JXDirAgstTWall> GetJXDirectionAgainstTheWall(Vector3 center, Vector3[] path)
        {
            // Same ray test as GetDXDirectionAgainstTheWall, with the same reach of half extent
            // plus 0.1 and the same axis choice from the selected object, but with its own mapping
            // of hits to JXDirAgstTWall values.
            int layerMask = 1 << LayerMask.NameToLayer("WallLayer");
            float xMax = float.MinValue;
            float zMax = float.MinValue;
            float xMin = float.MaxValue;
            float zMin = float.MaxValue;

            foreach (Vector3 v3 in path)
            {
                xMax = Mathf.Max(v3.x, xMax);
                xMin = Mathf.Min(v3.x, xMin);
                zMax = Mathf.Max(v3.z, zMax);
                zMin = Mathf.Min(v3.z, zMin);
            }
            float halfPathWidth = (xMax - xMin) * 0.5f;
            float halfPathDepth = (zMax - zMin) * 0.5f;
            GameObject selObj = SelectionMgr.selectedObj;
            Vector3 forward = Vector3.forward;
            Vector3 back = Vector3.back;
            Vector3 left = Vector3.left;
            Vector3 right = Vector3.right;
            if (selObj.name.Contains("切角") || selObj.name.Contains("转角"))
            {
                if (selObj.tag != "ClosetFloor")
                {
                    forward = selObj.transform.forward;
                    back = -selObj.transform.forward;
                    left = -selObj.transform.right;
                    right = selObj.transform.right;
                }
            }

            JXDirAgstTWall jx = JXDirAgstTWall.None;
            List<JXDirAgstTWall> listJX = new List<JXDirAgstTWall>();
            if (Physics.Raycast(center, forward, halfPathDepth + 0.1f, layerMask))
            {
                jx = JXDirAgstTWall.Forward;
                listJX.Add(jx);
            }
            if (Physics.Raycast(center, back, halfPathDepth + 0.1f, layerMask))
            {
                // In the rotated-axes case (name contains 切角 or 转角, tag not ClosetFloor), a back
                // hit becomes QJ_Back, a left hit becomes Right and a right hit becomes QJ_Right.
                // Otherwise each side maps to its own plain value, and a forward hit is Forward in
                // both cases.
                if (selObj.name.Contains("切角") || selObj.name.Contains("转角"))
                {
                    if (selObj.tag != "ClosetFloor")
                    {
                        jx = JXDirAgstTWall.QJ_Back;
                    }
                    else jx = JXDirAgstTWall.Back;
                }
                else jx = JXDirAgstTWall.Back;
                listJX.Add(jx);
            }
            if (Physics.Raycast(center, left, halfPathWidth + 0.1f, layerMask))
            {
                if (selObj.name.Contains("切角") || selObj.name.Contains("转角"))
                {
                    if (selObj.tag != "ClosetFloor")
                    {
                        jx = JXDirAgstTWall.Right;
                    }
                    else jx = JXDirAgstTWall.Left;
                }
                else jx = JXDirAgstTWall.Left;
                listJX.Add(jx);
            }
            if (Physics.Raycast(center, right, halfPathWidth + 0.1f, layerMask))
            {
                if (selObj.name.Contains("切角") || selObj.name.Contains("转角"))
                {
                    if (selObj.tag != "ClosetFloor")
                    {
                        jx = JXDirAgstTWall.QJ_Right;
                    }
                    else jx = JXDirAgstTWall.Right;
                }
                else jx = JXDirAgstTWall.Right;
                listJX.Add(jx);
            }

            return listJX;
        }

        /// <summary>
        /// 自定义联体网柜中 前背左右坐标系 对应 框架 前、后、左、右
        /// </summary>
        /// <param name="center"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<FWDirAgstTWall> GetFWDirectionAgainstTheWall(Vector3 center, Vector3[] path)
        {
            // Same ray test as the other two wall probes, but the reach is the half extent plus
            // 0.01 instead of 0.1, so a wall must lie closer to the path edge to count.
            int layerMask = 1 << LayerMask.NameToLayer("WallLayer");
            float xMax = float.MinValue;
            float zMax = float.MinValue;
            float xMin = float.MaxValue;
            float zMin = float.MaxValue;

            foreach (Vector3 v3 in path)
            {
                xMax = Mathf.Max(v3.x, xMax);
                xMin = Mathf.Min(v3.x, xMin);
                zMax = Mathf.Max(v3.z, zMax);
                zMin = Mathf.Min(v3.z, zMin);
            }
            float halfPathWidth = (xMax - xMin) * 0.5f;
            float halfPathDepth = (zMax - zMin) * 0.5f;
            GameObject selObj = SelectionMgr.selectedObj;
            Vector3 forward = Vector3.forward;
            Vector3 back = Vector3.back;
            Vector3 left = Vector3.left;
            Vector3 right = Vector3.right;
            if (selObj.name.Contains("切角") || selObj.name.Contains("转角"))
            {
                if (selObj.tag != "ClosetFloor")
                {
                    forward = selObj.transform.forward;
                    back = -selObj.transform.forward;
                    left = -selObj.transform.right;
                    right = selObj.transform.right;
                }
            }

            FWDirAgstTWall d = FWDirAgstTWall.None;
            List<FWDirAgstTWall> listD = new List<FWDirAgstTWall>();
            if (Physics.Raycast(center, forward, halfPathDepth + 0.01f, layerMask))
            {
                // Of the four sides, the forward hit alone changes with the rotated-axes case,
                // becoming QJ_Forward.
                if (selObj.name.Contains("切角") || selObj.name.Contains("转角"))
                {
                    if (selObj.tag != "ClosetFloor")
                    {
                        d = FWDirAgstTWall.QJ_Forward;
                    }
                    else d = FWDirAgstTWall.Forward;
                }
                else d = FWDirAgstTWall.Forward;
                listD.Add(d);
            }
            if (Physics.Raycast(center, back, halfPathDepth + 0.01f, layerMask))
            {
                d = FWDirAgstTWall.Back;
                listD.Add(d);
            }
            if (Physics.Raycast(center, left, halfPathWidth + 0.01f, layerMask))
            {
                d = FWDirAgstTWall.Left;
                listD.Add(d);
            }
            if (Physics.Raycast(center, right, halfPathWidth + 0.01f, layerMask))
            {
                d = FWDirAgstTWall.Right;
                listD.Add(d);
            }

            return listD;
        }

        /// <summary>
        /// 包围盒中提供获取组合组件大小的方法,物件底面中心点必须与原点重合
        /// </summary>
        /// <param name="target_obj"></param>
        /// <param name="cg"></param>
        /// <param name="drag_obj"></param>
        /// <returns></returns>
        public static Vector3 GetCabinetSize(GameObject target_obj, ClosetGeometryTool cg, GameObject drag_obj = null)
        {
            Vector3[] vertexs = null;
            // The current rotation is saved here and put back at the end, after the measurement
            // runs with the rotation cleared.
            Quaternion target_qua = target_obj.transform.rotation;
            BoxData data = GetData(target_obj);

            //Handle 把手 不参与页面上boundary的确认
            //判断柱体
            if (data.type == BoxType.Pillar || data.type == BoxType.Handle || data.type == BoxType.Lintel || data.type == BoxType.DoorFrame
                || (target_obj.transform.childCount == 0 && (target_obj.tag == "GroupBoard" || Define.selectModel == Define.SelectStatus.Board)))
            {
                // Pillars, handles, lintels, door frames, and childless objects tagged GroupBoard
                // or measured while Define.selectModel is Board take their size from the
                // BoxCollider size times localScale, with no vertex scan, so they need a collider.
                // Example: collider (1, 2, 0.5) and scale (1, 1.2, 1) give (1, 2.4, 0.5).
                Vector3 v3 = target_obj.GetComponent<BoxCollider>().size;
                v3.x *= target_obj.transform.localScale.x;
                v3.y *= target_obj.transform.localScale.y;
                v3.z *= target_obj.transform.localScale.z;
                return v3;
            }

            //先将组合的旋转角度清零，递归获取组合下所有子板的mesh.vertices转成worldspace中的坐标点列表，获取xMax,xMin,yMax,yMin,zMax,zMin运算得出组合的长宽高。最后旋转归零。
            target_obj.transform.rotation = new Quaternion(0, 0, 0, 0);
            // Leaf children add their vertices to the extents in cg, children with children
            // recurse with the same cg, and children of the four special types are skipped. The
            // extents in cg are only widened and never reset, so the result covers whatever cg
            // already held plus the vertices found here.
            for (int i = 0; i < target_obj.transform.childCount; i++)
            {
                BoxData childBoxData = GetData(target_obj.transform.GetChild(i).gameObject);
                if (childBoxData.type == BoxType.Pillar || childBoxData.type == BoxType.Handle || childBoxData.type == BoxType.Lintel || childBoxData.type == BoxType.DoorFrame)
                {
                    continue;
                }
                if (target_obj.transform.GetChild(i).childCount != 0) //递归调用
                {
                    // When target_obj is drag_obj, the loop stops at its first child that has
                    // children, so that child and all later children add nothing; leaf children
                    // before it still count.
                    if (target_obj == drag_obj)
                    {
                        break;
                    }
                    cg.size = GetCabinetSize(target_obj.transform.GetChild(i).gameObject, cg, drag_obj);
                }
                else
                {
                    MeshFilter mf = target_obj.transform.GetChild(i).GetComponent<MeshFilter>();
                    if (mf != null)
                    {
                        vertexs = mf.mesh.vertices;
                    }
                    else continue;
                    foreach (var v in vertexs)
                    {
                        // Each mesh-local vertex is carried to world space by the child's
                        // localToWorldMatrix (w = 1 keeps the translation), and the Vector4 result
                        // is cut to a Vector3.
                        Vector3 v3 = target_obj.transform.GetChild(i).localToWorldMatrix * new Vector4(v.x, v.y, v.z, 1);
                        if (v3.x < cg.xMin) { cg.xMin = v3.x; }
                        if (v3.x > cg.xMax) { cg.xMax = v3.x; }
                        if (v3.y < cg.yMin) { cg.yMin = v3.y; }
                        if (v3.y > cg.yMax) { cg.yMax = v3.y; }
                        if (v3.z < cg.zMin) { cg.zMin = v3.z; }
                        if (v3.z > cg.zMax) { cg.zMax = v3.z; }
                    }
                }
            }
            // Example: leaves spanning x from -0.5 to 0.5, y from 0 to 2 and z from -0.3 to 0.3
            // give size (1, 2, 0.6). Any size assigned by nested calls is overwritten here.
            cg.size.x = cg.xMax - cg.xMin;
            cg.size.y = cg.yMax - cg.yMin;
            cg.size.z = cg.zMax - cg.zMin;
            target_obj.transform.rotation = target_qua;
            return cg.size;
        }


        //获取组件中心坐标，Reset的时候改了size和center的计算方式，避免每次计算size和center，加上方便维护，所以将中心点和size分开来计算。
        //SetCabinetScale中缩放时要获取组件缩放之前的size和中心点。
        public static Vector3 GetCabinetCenter(this GameObject target_obj, ClosetGeometryTool cg, GameObject drag_obj = null)
        {
            // Returns the midpoint of the same vertex extents that GetCabinetSize gathers and
            // accumulates into the same cg fields. Its own leaf children are read in their current
            // rotation, without clearing it. Children with children are measured through
            // GetCabinetSize, whose returned size is dropped here; only its widening of cg is
            // kept.
            Vector3[] vertexs = null;
            BoxData data = GetData(target_obj);

            // The four special types return their transform position directly, with no vertex
            // scan.
            if (data.type == BoxType.Pillar || data.type == BoxType.Handle || data.type == BoxType.Lintel || data.type == BoxType.DoorFrame) return target_obj.transform.position;

            for (int i = 0; i < target_obj.transform.childCount; i++)
            {
                BoxData childBoxData = GetData(target_obj.transform.GetChild(i).gameObject);
                if (childBoxData.type == BoxType.Pillar || childBoxData.type == BoxType.Handle || childBoxData.type == BoxType.Lintel || childBoxData.type == BoxType.DoorFrame)
                {
                    continue;
                }
                if (target_obj.transform.GetChild(i).childCount != 0)
                {
                    // Same early stop as in GetCabinetSize when target_obj is drag_obj.
                    if (target_obj == drag_obj)
                    {
                        break;
                    }
                    GetCabinetSize(target_obj.transform.GetChild(i).gameObject, cg, drag_obj);
                }
                else
                {
                    MeshFilter mf = target_obj.transform.GetChild(i).GetComponent<MeshFilter>();
                    if (mf != null) vertexs = mf.mesh.vertices;
                    else continue;
                    foreach (var v in vertexs)
                    {
                        Vector3 v3 = target_obj.transform.GetChild(i).localToWorldMatrix * new Vector4(v.x, v.y, v.z, 1);
                        if (v3.x < cg.xMin) { cg.xMin = v3.x; }
                        if (v3.x > cg.xMax) { cg.xMax = v3.x; }
                        if (v3.y < cg.yMin) { cg.yMin = v3.y; }
                        if (v3.y > cg.yMax) { cg.yMax = v3.y; }
                        if (v3.z < cg.zMin) { cg.zMin = v3.z; }
                        if (v3.z > cg.zMax) { cg.zMax = v3.z; }

                    }
                }
            }
            Vector3 passSizeV3 = new Vector3();
            // The center is the midpoint on each axis: xMin -0.5 and xMax 1.5 give x 0.5.
            passSizeV3.x = (cg.xMax + cg.xMin) * 0.5f;
            passSizeV3.y = (cg.yMax + cg.yMin) * 0.5f;
            passSizeV3.z = (cg.zMax + cg.zMin) * 0.5f;

            return passSizeV3;
        }

        /// <summary>
        /// Builds world-axis bounds from the BoxCollider size times localScale around
        /// transform.position, leaving out the collider center and the rotation. Example: position
        /// (2, 0, 1), size (1, 2, 0.6) and scale 1 give Forward 1.3, Back 0.7, Left 1.5, Right 2.5,
        /// Up 1 and Down -1. The object needs a BoxCollider.
        /// </summary>
        public static Boundary GetCabinetBoundary(GameObject target_obj)
        {
            BoxCollider bc = target_obj.GetComponent<BoxCollider>();
            Vector3 size = bc.size;
            Vector3 scale = target_obj.transform.localScale;
            Boundary boundary = new Boundary()
            {
                B_Forward = target_obj.transform.position.z + size.z * scale.z * 0.5f,
                B_Back = target_obj.transform.position.z - size.z * scale.z * 0.5f,
                B_Left = target_obj.transform.position.x - size.x * scale.x * 0.5f,
                B_Right = target_obj.transform.position.x + size.x * scale.x * 0.5f,
                B_Up = target_obj.transform.position.y + size.y * scale.y * 0.5f,
                B_Down = target_obj.transform.position.y - size.y * scale.y * 0.5f,
            };
            return boundary;
        }


        #region 撤销，恢复一键增删柜体。
        //撤销栈
        public static Stack<GameObject> RevokeStack = new Stack<GameObject>();

        public static void AddRevokeStack(GameObject go)
        {
            RevokeStack.Push(go);
        }

        /// <summary>
        /// Undo step: pops the latest object, moves it to RecoverStack, marks it in
        /// NeedToDestroyCabinetList and returns it for the caller to act on. A null entry is popped
        /// and returned without being moved or marked, and an empty stack returns null.
        /// </summary>
        public static GameObject RemoveRevokeStack()
        {
            if (RevokeStack.Count > 0)
            {
                GameObject go = RevokeStack.Pop();
                if (go != null)
                {
                    AddRecoverStack(go);
                    NeedToDestroyCabinetList.Add(go);
                }
                return go;
            }
            return null;
        }

        /// <summary>
        /// Redo stack, filled by RemoveRevokeStack.
        /// </summary>
        public static Stack<GameObject> RecoverStack = new Stack<GameObject>();

        public static void AddRecoverStack(GameObject go)
        {
            RecoverStack.Push(go);
        }

        /// <summary>
        /// Redo step, the mirror of RemoveRevokeStack: the popped object goes back to RevokeStack
        /// and is unmarked, so an undo followed by a redo leaves NeedToDestroyCabinetList as
        /// before. List.Remove drops only the first match.
        /// </summary>
        public static GameObject RemoveRecoverStack()
        {
            if (RecoverStack.Count > 0)
            {
                GameObject go = RecoverStack.Pop();
                if (go != null)
                {
                    AddRevokeStack(go);
                    NeedToDestroyCabinetList.Remove(go);
                }
                return go;
            }
            return null;
        }


        /// <summary>
        /// Objects that were undone and not redone; ClearNeedDestoryCabinet destroys them.
        /// </summary>
        public static List<GameObject> NeedToDestroyCabinetList = new List<GameObject>();

        /// <summary>
        /// Empties both stacks first, so no undo or redo is left afterward, then removes each
        /// pending object's CabinetData entry by name and destroys the object. The list is cleared
        /// after the loop, since changing it inside foreach would throw.
        /// </summary>
        public static void ClearNeedDestoryCabinet()
        {
            RecoverStack.Clear();
            RevokeStack.Clear();
            if (NeedToDestroyCabinetList.Count == 0) return;
            foreach (GameObject g in NeedToDestroyCabinetList)
            {
                CabinetData.RemoveValue(g.name);
                GameObject.Destroy(g);
            }
            NeedToDestroyCabinetList.Clear();
        }


        #endregion

        /// <summary>
        /// Serializes each cabinet in CabinetData.CabinetObjsDic whose object has no parent; a
        /// nested cabinet's object is reached instead as a child while its root's children are
        /// walked. The cabinet name is the dictionary key, position and rotation are world values,
        /// scale is localScale, and every number becomes a string before LitJson writes the list.
        /// </summary>
        public static string AddCabinetJsonDataToServer()
        {
            List<CabinetBodyData> MyList = new List<CabinetBodyData>();
            foreach (KeyValuePair<string, CabinetInfo> kvp in CabinetData.CabinetObjsDic)
            {
                if (kvp.Value.thisObj.transform.parent != null) continue;
                CabinetBodyData cbd = new CabinetBodyData();
                Dictionary<GameObject, MeshData> md_board = GetMeshData(kvp.Value.thisObj);
                SetBoardData(md_board, cbd);
                cbd.name = kvp.Key;
                cbd.scale = Vec3ToVec_3(kvp.Value.thisObj.transform.localScale);
                cbd.position = Vec3ToVec_3(kvp.Value.thisObj.transform.position);
                cbd.rotation = QuaToVec_4(kvp.Value.thisObj.transform.rotation);
                cbd.cabinetInfo = ChangeCbInfoDataStruct(kvp.Value);
                MyList.Add(cbd);
            }
            string jsonForServer = LitJson.JsonMapper.ToJson(MyList);
            return jsonForServer;
        }

        /// <summary>
        /// 组合组件解析数据递归调用
        /// </summary>
        /// <param name="meshData"></param>
        /// <param name="cbd"></param>
        /// <param name="bds"></param>
        private static void SetBoardData(Dictionary<GameObject, MeshData> meshData, CabinetBodyData cbd, BoardData bds = null)
        {
            // Turns each entry from GetMeshData into a BoardData. When called for a group, leaves
            // and the special types go into bds.boards; at the top level they go into cbd.boards.
            // Groups recurse with their own BoardData passed as bds.
            foreach (KeyValuePair<GameObject, MeshData> kvp in meshData)
            {

                BoxData bd = GetData(kvp.Key);
                BoardData data = new BoardData();
                MeshData md = new MeshData();

                //id的处理，根据时间确定唯一性的ID
                int ran = UnityEngine.Random.Range(0, 999999);
                // The id joins the DateTime.Now text with slashes, colons and spaces removed, the
                // current millisecond, and a random int from 0 to 999998 (the int max of
                // Random.Range is exclusive). The date text follows the current culture, so any
                // other separators it holds stay in the id, and two boards built in the same
                // millisecond differ by the random part alone.
                string strCodeId = System.DateTime.Now.ToString(); //时间形式为2019/7/24 11:50:11
                strCodeId = strCodeId.Replace("/", string.Empty);
                strCodeId = strCodeId.Replace(":", string.Empty);
                strCodeId = strCodeId.Replace(" ", string.Empty) + System.DateTime.Now.Millisecond + ran;

                data.id = strCodeId;
                // A handle's origionID comes from ClosetHandleMgr.dicHandle, keyed by the handle's
                // parent object, so a handle needs a parent registered there; every other board
                // looks its id up by name in CabinetData.
                if (bd.type == BoxType.Handle) data.origionID = ClosetHandleMgr.dicHandle[kvp.Key.transform.parent.gameObject].arg_id.ToString();
                else data.origionID = CabinetData.GetOrigionID(kvp.Key.name);
                data.layer = CabinetData.GetLayer(kvp.Key.name);
                data.name = kvp.Key.name;
                data.texName = kvp.Value.texName;
                data.position = Vec3ToVec_3(kvp.Key.transform.position);
                data.localPos = Vec3ToVec_3(kvp.Key.transform.localPosition);
                data.rotation = QuaToVec_4(kvp.Key.transform.rotation);
                data.pc = CabinetData.GetPCAddress(kvp.Key.name);
                data.web = CabinetData.GetWEBAddress(kvp.Key.name);
                data.ios = CabinetData.GetIOSAddress(kvp.Key.name);
                data.android = CabinetData.GetAndroidAddress(kvp.Key.name);

                BoxCollider bc = kvp.Key.GetComponent<BoxCollider>();
                // Collider size, collider center and localScale are saved only when a BoxCollider
                // exists; without one these fields keep their defaults.
                if (bc != null)
                {
                    data.bc_size = Vec3ToVec_3(bc.size);
                    data.bc_center = Vec3ToVec_3(bc.center);
                    data.scale = Vec3ToVec_3(kvp.Key.transform.localScale);
                }

                // Groups other than handles, pillars, lintels and door frames recurse (GetMeshData skips the children of
                // those). Their boards are attached to the nested data, and the group itself is added at the top level.
                if (kvp.Key.transform.childCount != 0 && bd.type != BoxType.Handle && bd.type != BoxType.Pillar && bd.type != BoxType.Lintel && bd.type != BoxType.DoorFrame)
                {
                    //递归方法
                    Dictionary<GameObject, MeshData> md_board = GetMeshData(kvp.Key);
                    SetBoardData(md_board, cbd, data);

                    // The group is added after its recursion returns, so deeper groups come first.
                    // Example: group G holding leaf L and group H, with H holding leaf M, puts L
                    // in G.boards and M in H.boards, and orders cbd.boards as H then G.
                    cbd.boards.Add(data);
                }
                else
                {
                    //已展开组件 或者 单个底线柜组件 柱体 辅助横梁/门框 为空
                    if (bd.type != BoxType.Pillar && bd.type != BoxType.Lintel && bd.type != BoxType.DoorFrame)
                    {
                        // Pillars, lintels and door frames keep an empty MeshData. Other leaves,
                        // handles included, take the lists GetMeshData built; for a handle, those
                        // come from the fresh MeshData that GetMeshData stores for it.
                        md.vertices = kvp.Value.vertices;
                        md.index = kvp.Value.index;
                        md.normals = kvp.Value.normals;
                        md.uv = kvp.Value.uv;
                    }
                    data.meshData = md;
                    if (bds != null)
                    {
                        bds.boards.Add(data);
                    }
                    else cbd.boards.Add(data);
                }
            }
        }


        /// <summary>
        /// Returns one entry per direct child of obj, or a single entry for obj itself when obj is
        /// a handle, pillar, lintel or door frame. Children that have children, lack a MeshFilter
        /// or MeshRenderer, or are of those four types get an empty MeshData, so SetBoardData can
        /// still record them or recurse into them. Other children have their mesh copied in
        /// mesh-local space.
        /// </summary>
        public static Dictionary<GameObject, MeshData> GetMeshData(GameObject obj)
        {
            //本方法判断 单个的拉门， 抽屉 底线柜 联体柜及吉祥柜的 情况
            Dictionary<GameObject, MeshData> meshData = new Dictionary<GameObject, MeshData>();
            BoxData data = GetData(obj);
            //新增后期柱体的判断
            if (data.type == BoxType.Handle || data.type == BoxType.Pillar || data.type == BoxType.Lintel || data.type == BoxType.DoorFrame)
            {
                meshData.Add(obj, new MeshData());
            }
            else
            {
                foreach (Transform item in obj.transform)
                {
                    MeshFilter mesh = item.GetComponent<MeshFilter>();
                    MeshRenderer mr = item.GetComponent<MeshRenderer>();
                    BoxData data_child = GetData(item.gameObject);
                    if (item.childCount != 0 || mesh == null || mr == null || data_child.type == BoxType.Handle || data_child.type == BoxType.Pillar || data_child.type == BoxType.Lintel || data_child.type == BoxType.DoorFrame)
                    {
                        meshData.Add(item.gameObject, new MeshData());
                        continue;
                    }
                    MeshData md = new MeshData();
                    Vector3[] vertices = mesh.mesh.vertices;
                    int[] triangles = mesh.mesh.triangles;
                    Vector3[] normals = mesh.mesh.normals;
                    Vector2[] uv = mesh.mesh.uv;
                    // The texture name is read from the main texture of the renderer's material,
                    // so a mesh child needs a material with a main texture.
                    md.texName = mr.material.mainTexture.name;
                    // Vertices, triangle indices, normals and UVs are each copied in order, so the
                    // indices stay valid against the vertex list.
                    for (int i = 0; i < vertices.Length; i++)
                    {
                        md.vertices.Add(Vec3ToVec_3(vertices[i]));
                    }

                    for (int i = 0; i < triangles.Length; i++)
                    {
                        md.index.Add(triangles[i]);
                    }

                    for (int i = 0; i < normals.Length; i++)
                    {
                        md.normals.Add(Vec3ToVec_3(normals[i]));
                    }

                    for (int i = 0; i < uv.Length; i++)
                    {
                        md.uv.Add(Vec2ToVec_2D(uv[i]));
                    }
                    meshData.Add(item.gameObject, md);
                }
            }

            return meshData;
        }


        /// <summary>
        /// Float components become strings in the current culture's default format. Vec_2DToVec2,
        /// Vec_3DToVec3 and Vec_4DToQuat parse them with the current culture, so the text reads
        /// back under a culture with the same decimal separator.
        /// </summary>
        public static Vector_2D Vec2ToVec_2D(Vector2 v2)
        {
            Vector_2D v2d = new Vector_2D() { x = v2.x.ToString(), y = v2.y.ToString() };
            return v2d;
        }
        public static Vector_3D Vec3ToVec_3(Vector3 v3)
        {
            Vector_3D v3d = new Vector_3D() { x = v3.x.ToString(), y = v3.y.ToString(), z = v3.z.ToString() };
            return v3d;
        }

        /// <summary>
        /// Stores x, y, z and w in that order, which is the order Vec_4DToQuat reads them back.
        /// </summary>
        public static Vector_4D QuaToVec_4(Quaternion v4)
        {
            Vector_4D v4d = new Vector_4D() { x = v4.x.ToString(), y = v4.y.ToString(), z = v4.z.ToString(), w = v4.w.ToString() };
            return v4d;
        }

        /// <summary>
        /// float.Parse throws on null or non-numeric text, so every component must hold a number.
        /// </summary>
        public static Vector2 Vec_2DToVec2(Vector_2D v_2)
        {
            Vector2 v2 = new Vector2(float.Parse(v_2.x), float.Parse(v_2.y));
            return v2;
        }

        public static Vector3 Vec_3DToVec3(Vector_3D v_3)
        {
            Vector3 v3 = new Vector3(float.Parse(v_3.x), float.Parse(v_3.y), float.Parse(v_3.z));
            return v3;
        }




        public static Quaternion Vec_4DToQuat(Vector_4D v_4)
        {
            Quaternion v4 = new Quaternion(float.Parse(v_4.x), float.Parse(v_4.y), float.Parse(v_4.z), float.Parse(v_4.w));
            return v4;
        }

        /// <summary>
        /// Reads the keys x, y and z and parses the ToString of each node, so numeric JSON values
        /// and numbers stored as strings both work.
        /// </summary>
        private static Vector3 ParseJsonToV3(LitJson.JsonData data)
        {
            Vector3 v3 = new Vector3(float.Parse(data["x"].ToString()), float.Parse(data["y"].ToString()), float.Parse(data["z"].ToString()));
            return v3;
        }

        private static Vector2 ParseJsonToV2(LitJson.JsonData data)
        {
            Vector2 v2 = new Vector2(float.Parse(data["x"].ToString()), float.Parse(data["y"].ToString()));
            return v2;
        }

        /// <summary>
        /// Each element of data carries a json field whose value is itself JSON text. That text is
        /// parsed a second time into a list of cabinets, and each cabinet entry is handed, with its
        /// name, to ClosetJsonMgr.ParseJsonToData2.
        /// </summary>
        public static void RegainYGData(LitJson.JsonData data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                Debug.Log(data[i]["json"].ToString());
                LitJson.JsonData cabinetData = LitJson.JsonMapper.ToObject(data[i]["json"].ToString());
                for (int j = 0; j < cabinetData.Count; j++)
                {
                    LitJson.JsonData boards = cabinetData[j]["boards"];
                    string name = cabinetData[j]["name"].ToString();
                    BoxData boxIntData = ClosetJsonMgr.ParseJsonToData2(cabinetData[j], name);
                }
            }
        }


        /// <summary>
        /// 将组件参数转换为保存用的数据结构
        /// </summary>
        /// <param name="cbInfo"></param>
        /// <returns></returns>
        public static CabInfoFSaveAndRegain ChangeCbInfoDataStruct(CabinetInfo cbInfo)
        {
            // Copies datumPoint, isAutoFixed and origionID as they are, converts the two collider
            // vectors with Vec3ToVec_3, and turns every other field into a string through
            // ToString, so numbers follow the current culture's format.
            CabInfoFSaveAndRegain jd = new CabInfoFSaveAndRegain()
            {
                datumPoint = cbInfo.datumPoint,
                bc_size = ClosetTools.Vec3ToVec_3(cbInfo.bc_size),
                bc_center = ClosetTools.Vec3ToVec_3(cbInfo.bc_center),
                isAutoFixed = cbInfo.isAutoFixed,
                origionID = cbInfo.origionID,
                FBdatum = cbInfo.FBdatum.ToString(),
                LRdatum = cbInfo.LRdatum.ToString(),
                UDdatum = cbInfo.UDdatum.ToString(),
                wAdapt = cbInfo.wAdapt.ToString(),
                dAdapt = cbInfo.dAdapt.ToString(),
                hAdapt = cbInfo.hAdapt.ToString(),
                layer = cbInfo.layer.ToString(),
                placeMethod = cbInfo.placeMethod.ToString(),
                fixedScale = cbInfo.fixedScale.ToString(),
                xScale = cbInfo.xScale.ToString(),
                yScale = cbInfo.yScale.ToString(),
                zScale = cbInfo.zScale.ToString(),
                angle = cbInfo.angle.ToString(),
                height = cbInfo.height.ToString(),
                offground = cbInfo.offground.ToString(),
                wMin = cbInfo.wMin.ToString(),
                wMax = cbInfo.wMax.ToString(),
                dMin = cbInfo.dMin.ToString(),
                dMax = cbInfo.dMax.ToString(),
                hMin = cbInfo.hMin.ToString(),
                hMax = cbInfo.hMax.ToString(),

            };
            return jd;
        }



        /// <summary>
        /// Builds a CabinetInfo for loadObj from a saved cabinetInfo node and registers it under
        /// loadObj.name. It reads the collider vectors, isAutoFixed, layer, fixedScale,
        /// placeMethod, offground, the three adapt values, the three scales and the six min/max
        /// limits. The saved datumPoint, origionID, the three datum fields, angle and height are
        /// not read here.
        /// </summary>
        public static void SetCabinetAttribute(LitJson.JsonData cbInfo, GameObject loadObj)
        {
            Vector3 bc_size = ParseJsonToV3(cbInfo["bc_size"]);
            Vector3 bc_center = ParseJsonToV3(cbInfo["bc_center"]);
            bool isAutoFixed = false;
            // Only the text "true", in any letter case, sets the flag. Any other value leaves it false.
            if (string.Equals(cbInfo["isAutoFixed"].ToString(), "true", StringComparison.OrdinalIgnoreCase)) isAutoFixed = true;


            // A name not yet in CabinetObjsDic gets a new entry; an existing entry is left
            // untouched, so loading a second cabinet under the same name keeps the first one's
            // data. Integer fields go through Convert.ToInt32 and float fields through
            // float.Parse, so each must hold plain numeric text.
            if (!CabinetData.CabinetObjsDic.ContainsKey(loadObj.name))
            {
                CabinetInfo cbInfoTest = new CabinetInfo();
                cbInfoTest.thisObj = loadObj;
                cbInfoTest.bc_size = bc_size;
                cbInfoTest.bc_center = bc_center;
                cbInfoTest.layer = Convert.ToInt32(cbInfo["layer"].ToString());
                cbInfoTest.isAutoFixed = isAutoFixed;
                cbInfoTest.fixedScale = Convert.ToInt32(cbInfo["fixedScale"].ToString());
                cbInfoTest.placeMethod = Convert.ToInt32(cbInfo["placeMethod"].ToString());
                cbInfoTest.offground = float.Parse(cbInfo["offground"].ToString());
                cbInfoTest.wAdapt = Convert.ToInt32(cbInfo["wAdapt"].ToString());
                cbInfoTest.dAdapt = Convert.ToInt32(cbInfo["dAdapt"].ToString());
                cbInfoTest.hAdapt = Convert.ToInt32(cbInfo["hAdapt"].ToString());
                cbInfoTest.xScale = float.Parse(cbInfo["xScale"].ToString());
                cbInfoTest.yScale = float.Parse(cbInfo["yScale"].ToString());
                cbInfoTest.zScale = float.Parse(cbInfo["zScale"].ToString());
                cbInfoTest.wMin = float.Parse(cbInfo["wMin"].ToString());
                cbInfoTest.wMax = float.Parse(cbInfo["wMax"].ToString());
                cbInfoTest.dMin = float.Parse(cbInfo["dMin"].ToString());
                cbInfoTest.dMax = float.Parse(cbInfo["dMax"].ToString());
                cbInfoTest.hMin = float.Parse(cbInfo["hMin"].ToString());
                cbInfoTest.hMax = float.Parse(cbInfo["hMax"].ToString());
                CabinetData.CabinetObjsDic.Add(loadObj.name, cbInfoTest);
            }
        }
    }
}
