/*
 * Measures the free space around an object being dragged over a cabinet and rescales the object to
 * fit that space. RangeCalculate casts a ray from the mouse through the main camera onto layers
 * chosen by the dragged object's BoxType. From the dragged object's position it then casts six
 * rays along the axes of the object that was hit (RayCheck). GetSpaceAndCenter2 turns those six
 * hits into a box size and center, kept in the static SAS, and the mouse hit is kept in the static
 * cloHit. Resize reads both statics, so it needs an earlier RangeCalculate call whose mouse ray
 * hit something. RoByMtx moves points between world space and the hit object's rotated frame
 * throughout.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//Space Algrim to calculate the space left and the position of the space.
namespace Alchemy
{
    public static class SpaceAlgrim
    {//范围检测
        /// <summary>
        /// Set only when the mouse ray in RangeCalculate hits. A miss leaves the value from the
        /// previous hit in place, and Resize still uses it.
        /// </summary>
        private static SpaceAndSize _sas;
        public static SpaceAndSize SAS { get { return _sas; } }
        /// <summary>
        /// Mouse-ray result from the latest RangeCalculate call, hit or miss. Resize reads its
        /// collider, scale and name, so it must refer to an object that is still alive.
        /// </summary>
        private static RaycastHit cloHit;

        /// <summary>
        /// 范围算法
        /// </summary>
        /// <param name="checkObj">检查的物体</param>
        /// <returns> / </returns>
        public static CheckData RangeCalculate(GameObject checkObj)
        {
            
            var boxData = ClosetTools.GetData(checkObj);
            Ray checkObjRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            var searchLayer = 0;
            // Picks the layers the mouse ray may hit. Floor cabinets and frames test only Frame;
            // ceiling cabinets test Frame or Closet; every other type, for example a Board, tests
            // only Closet.
            switch (boxData.type)
            {
                case BoxType.ClosetFloor:
                    searchLayer = 1 << LayerMask.NameToLayer("Frame");//frame层级专门用于射线检测
                    break;
                case BoxType.ClosetCeil:
                    searchLayer = (1 << LayerMask.NameToLayer("Frame")) | (1 << LayerMask.NameToLayer("Closet"));
                    break;
                case BoxType.Frame:
                    searchLayer = (1 << LayerMask.NameToLayer("Frame"));
                    break;
                default:
                    searchLayer = 1 << LayerMask.NameToLayer("Closet");
                    break;
            }


            CheckData cd = null;
            RaycastHit cloHit;
            // Unlimited length, so the first collider on the chosen layers under the cursor wins,
            // however far away it is.
            if (Physics.Raycast(checkObjRay, out cloHit, Mathf.Infinity, searchLayer))
            {//进行射线检测，检测后获得如下数据
                var cloBox = cloHit.collider as BoxCollider;
                Vector3 boxSize2 = Vector3.zero;

                // The six measuring rays start at the dragged object's current world position, not
                // at the point the mouse ray hit.
                boxSize2 = checkObj.transform.position;

                var pScale = cloHit.transform.localScale;
                // The measuring rays also see Board colliders, whatever mask the mouse ray used,
                // so inner boards can bound the space.
                int layerId = (1 << LayerMask.NameToLayer("Frame")) | (1 << LayerMask.NameToLayer("Closet")) | (1 << LayerMask.NameToLayer("Board"));
                // Each ray is as long as the hit collider's size times the hit transform's
                // localScale on that axis. With size.x 1 and scale.x 2, the left and right rays
                // reach 2 units.
                cd = RayCheck(boxSize2, layerId, cloHit.transform.rotation, cloBox.size, pScale, cloHit.transform);
                // Besides returning the space, this rewrites the six hit points inside cd into the
                // hit object's rotated frame. The lHit to bHit copies below read those rewritten
                // points.
                var sasDate = GetSpaceAndCenter2(cd, cloHit, boxSize2);
                _sas = sasDate;
                var lHit = cd.lHit;
                var rHit = cd.rHit;
                var uHit = cd.uHit;
                var dHit = cd.dHit;
                var fHit = cd.fHit;
                var bHit = cd.bHit;

                // Only these five types get movement limits; boards, doors, lintels and others
                // leave boxData unchanged.
                switch (boxData.type)
                {
                    case BoxType.ClosetCeil:
                    case BoxType.ClosetFloor:
                    case BoxType.Drawer:
                    case BoxType.Frame:
                    case BoxType.GroupBoards:
                        cd.minAxis = ClosetTools.GetData(cloHit.collider.gameObject).minAxis;
                        cd.bounds = cloBox;
                        var dragObjCollider = checkObj.GetComponent<BoxCollider>();
                        var dragObjSize = dragObjCollider.size;
                        var dragScale = checkObj.transform.localScale;
                        // Root objects have no parent, so a parent scale of one keeps the
                        // half-size products below correct.
                        var dragParentScale = Vector3.one;
                        if (checkObj.transform.parent != null)
                        {
                            dragParentScale = checkObj.transform.parent.localScale;
                        }
                        // Keeps the dragged object's center half its height (collider size times
                        // own scale times parent scale) inside the up and down hits. With uHit y
                        // 2, dHit y 0, collider y 0.5 and both scales 1, upLimit is 1.75 and
                        // downLimit is 0.25.
                        boxData.upLimit = uHit.point.y - dragObjSize.y * 0.5f * dragScale.y * dragParentScale.y;
                        boxData.downLimt = dHit.point.y + dragObjSize.y * 0.5f * dragScale.y * dragParentScale.y;
                        // Only ceiling cabinets get a nonzero fix, which widens both horizontal
                        // limits outward by the hit object's minAxis value.
                        float fix = 0;
                        if (boxData.type == BoxType.ClosetCeil)
                        {
                            fix = cd.minAxis;
                        }
                        // The left and right points are already in the hit object's frame; here
                        // they also go through the inverse of the dragged object's rotation. With
                        // an identity rotation they pass through unchanged.
                        var ro1 = SpaceAlgrim.RoByMtx(lHit.point, checkObj.transform.rotation, true, false);
                        var ro2 = SpaceAlgrim.RoByMtx(rHit.point, checkObj.transform.rotation, true, false);
                        boxData.leftLimit = ro1.x + dragObjSize.x * 0.5f * dragScale.x * dragParentScale.x - fix;
                        boxData.rightLimit = ro2.x - dragObjSize.x * 0.5f * dragScale.x * dragParentScale.x + fix;
                        // The object is wider than the gap. Example: ro1.x 0, ro2.x 1, object
                        // width 1.2 gives left 0.6 and right 0.4. With space.x 1 both limits then
                        // become 0.5, which pins the object to the middle of the gap.
                        if (boxData.leftLimit > boxData.rightLimit)
                        {
                            boxData.leftLimit = ro1.x + sasDate.space.x * 0.5f - fix;
                            boxData.rightLimit = ro2.x - sasDate.space.x * 0.5f + fix;
                        }

                        break;
                }
            }
            // cd stays null when the mouse ray misses, so callers must handle a null result.
            if (cd != null)
            {
                cd.box = checkObj;
            }
            // The local declared above hides this field, so this assignment is what hands the hit
            // over to Resize.
            SpaceAlgrim.cloHit = cloHit;
            return cd;
        }

        #region 板柜调整
        /// <summary>
        /// Sets localScale so that collider size times scale matches SAS.space on the axes each
        /// type adapts. Example: space.x 0.8 with collider size.x 0.4 gives scale x 2. It reads
        /// cloHit and SAS, so it belongs after a RangeCalculate call that hit something.
        /// </summary>
        public static void Resize(CheckData checkData, Quaternion rotation)
        {
            var resizeCheck = checkData.box;
            var obj_cdr = resizeCheck.GetComponent<BoxCollider>();
            var drag_obj = resizeCheck;//用于展示变化的obj
            var substitute = drag_obj.transform.localScale;
            var hit_boxCdr = cloHit.collider as BoxCollider;
            var hit_scale = cloHit.transform.localScale;
            var boardData = ClosetTools.GetData(checkData.box);
            bool isRebounding = true;
            switch (boardData.type)
            {
                case BoxType.Board://此处对应的是横层板与竖板
                    // The board's thinnest original axis decides which two scale axes follow the
                    // space; the thin axis keeps its scale.
                    var mi = ClosetTools.GetMinAxisOfBoard(boardData.oriSize);

                    if (mi == MinAxis.ZAxis)//分类确定当前需要调整的具体轴
                    {
                        var temp = SpaceAlgrim.SAS;
                        // Depth gets 0.1 taken off in scale units. This branch divides by collider
                        // size only, while the YAxis branch also divides by the hit object's
                        // scale.
                        substitute.z = temp.space.z / obj_cdr.size.z - 0.1f;
                        var temp2 = SpaceAlgrim.SAS;
                        substitute.y = temp2.space.y / obj_cdr.size.y;
                        drag_obj.transform.localScale = substitute;
                    }
                    else if (mi == MinAxis.YAxis)
                    {
                        var temp = SpaceAlgrim.SAS;
                        // Example: space.z 0.6, collider size.z 1 and hit scale.z 1 give 0.6 minus
                        // 0.1, which is 0.5.
                        substitute.z = temp.space.z / obj_cdr.size.z / hit_scale.z - 0.1f;
                        var temp2 = SpaceAlgrim.SAS;
                        substitute.x = temp2.space.x / obj_cdr.size.x / hit_scale.x;
                        drag_obj.transform.localScale = substitute;
                    }

                    break;
                case BoxType.Door://柜门的两个轴都调整
                    var temp3 = SpaceAlgrim.SAS;
                    // A door fills width and height; its depth scale is kept.
                    substitute.x = temp3.space.x / obj_cdr.size.x;
                    var temp4 = SpaceAlgrim.SAS;
                    substitute.y = temp4.space.y / obj_cdr.size.y;
                    drag_obj.transform.localScale = substitute;
                    break;
                case BoxType.GroupBoards:
                    // A root group board is not nested in the hit object, so the hit object's
                    // scale is not divided out.
                    if (drag_obj.transform.parent == null) { hit_scale = Vector3.one; }
                    // Which axes adapt is looked up by the object's name, and GroupBoardAutoAdapt
                    // applies them.
                    var autoAdaptAxis = CabinetData.GetAutoAdaptAxis(drag_obj.name);
                    GroupBoardAutoAdapt(drag_obj, hit_scale, SpaceAlgrim._sas, obj_cdr, autoAdaptAxis);
                    break;
                case BoxType.Lintel://上柜的横向线条需要进行x轴上的自动适应调整
                    var temp5 = SpaceAlgrim.SAS;

                    // Adds the lintel's own depth twice on top of the space width. Example:
                    // space.x 1, size.x 1, size.z 0.02 and scale.z 1 give 1.04.
                    substitute.x = temp5.space.x / obj_cdr.size.x + substitute.z * obj_cdr.size.z * 2;

                    drag_obj.transform.localScale = substitute;
                    break;

                case BoxType.ClosetCeil:
                case BoxType.ClosetFloor:
                    var cabInfo = CabinetData.GetCabinetInfo(drag_obj.name);
                    // Frame data is looked up by the hit collider's name; lowerCabHeight is
                    // divided by 1000 before use. Example: 800 with collider size.y 0.5 gives
                    // scale y 1.6.
                    var frameData = ClosetTools.GetFrameData(cloHit.collider.name);
                    if (drag_obj.transform.parent == null)//当且仅当柜体为顶层物体时
                    {
                        // Objects named "竖板" keep their x scale; all others stretch to the space
                        // width.
                        if (boardData.name != "竖板")
                        {
                            var temp6 = SpaceAlgrim.SAS;
                            substitute.x = temp6.space.x / obj_cdr.size.x;
                        }
                        // Ceiling cabinets keep their height; other cabinets take it from the
                        // frame data, not from the measured space.
                        if (boardData.type != BoxType.ClosetCeil)
                        {
                            substitute.y = frameData.lowerCabHeight / 1000f / obj_cdr.size.y;
                        }
                        var temp7 = SpaceAlgrim.SAS;
                        substitute.z = temp7.space.z / obj_cdr.size.z;


                    }
                    else//当且仅当柜体为子物体时
                    {
                        // Same rules as the root case, but each axis is also divided by the hit
                        // object's scale.
                        if (boardData.name != "竖板")
                        {
                            var temp8 = SpaceAlgrim.SAS;
                            substitute.x = temp8.space.x / obj_cdr.size.x / hit_scale.x;
                        }
                        if (boardData.type != BoxType.ClosetCeil)
                        {
                            substitute.y = frameData.lowerCabHeight / 1000f / obj_cdr.size.y / hit_scale.y;
                        }
                        var temp9 = SpaceAlgrim.SAS;
                        substitute.z = temp9.space.z / obj_cdr.size.z / hit_scale.z;
                    }
                    if (isRebounding)
                    {
                        drag_obj.transform.localScale = substitute;
                    }

                    // Runs after the new scale is set, so the children are updated against the
                    // final size.
                    ClosetScale.ChildScaleChange(resizeCheck, obj_cdr);
                    break;
                case BoxType.Drawer:
                    //调整抽屉空间
                    var temp10 = SpaceAlgrim.SAS;
                    // A drawer fills width and depth; its height scale is kept.
                    substitute.x = temp10.space.x / obj_cdr.size.x;
                    var temp11 = SpaceAlgrim.SAS;
                    substitute.z = temp11.space.z / obj_cdr.size.z;
                    resizeCheck.transform.localScale = substitute;
                    break;
            }
        }

        /// <summary>
        /// 板子自动适应
        /// </summary>
        /// <param name="drag_obj">移动的板子</param>
        /// <param name="adaptAxis">适应的轴向</param>

        private static void BoardAutoAdapt(GameObject drag_obj, AutoAdaptAxis adaptAxis)
        {
            var substitute = drag_obj.transform.localScale;
            switch (adaptAxis)
            {
                case AutoAdaptAxis.None:
                    break;
                case AutoAdaptAxis.y_Axis:
                    break;
                case AutoAdaptAxis.z_Axis:
                    break;
                case AutoAdaptAxis.xy_Axis:
                    break;
                case AutoAdaptAxis.xz_Axis:
                    break;
                case AutoAdaptAxis.yz_Axis:
                    break;
                case AutoAdaptAxis.xyz_Axis:
                    break;
                default:
                    break;
            }

            drag_obj.transform.localScale = substitute;
        }
        /// <summary>
        /// 柜门自动适应
        /// </summary>
        /// <param name="drag_obj">移动的柜门</param>
        /// <param name="adaptAxis">适应的轴向</param>
        private static void DoorAutoAdapt(GameObject drag_obj, AutoAdaptAxis adaptAxis)
        {
            var substitute = drag_obj.transform.localScale;
            switch (adaptAxis)
            {
                case AutoAdaptAxis.None:
                    break;
                case AutoAdaptAxis.y_Axis:
                    break;
                case AutoAdaptAxis.z_Axis:
                    break;
                case AutoAdaptAxis.xy_Axis:
                    break;
                case AutoAdaptAxis.xz_Axis:
                    break;
                case AutoAdaptAxis.yz_Axis:
                    break;
                case AutoAdaptAxis.xyz_Axis:
                    break;
                default:
                    break;
            }

            drag_obj.transform.localScale = substitute;
        }
        /// <summary>
        /// Each axis named by adaptAxis becomes space divided by collider size and by hit_scale;
        /// axes it does not name keep their scale. The result is always written back, including for
        /// None.
        /// </summary>
        private static void GroupBoardAutoAdapt(GameObject drag_obj, Vector3 hit_scale, SpaceAndSize SAS, BoxCollider obj_cdr, AutoAdaptAxis adaptAxis)
        {
            var substitute = drag_obj.transform.localScale;
            switch (adaptAxis)
            {
                case AutoAdaptAxis.None:
                    break;
                case AutoAdaptAxis.x_Axis:
                    substitute.x = SAS.space.x / obj_cdr.size.x / hit_scale.x;
                    // An x scale below 0.1 is rejected and the previous value kept. Example:
                    // space.x 0.02 with size and hit scale 1 gives 0.02, so x is unchanged. y and
                    // z have no such floor.
                    substitute.x = substitute.x < 0.1 ? drag_obj.transform.localScale.x : substitute.x;

                    break;
                case AutoAdaptAxis.y_Axis:
                    substitute.y = SAS.space.y / obj_cdr.size.y / hit_scale.y;
                    break;
                case AutoAdaptAxis.z_Axis:
                    substitute.z = SAS.space.z / obj_cdr.size.z / hit_scale.z;
                    break;
                case AutoAdaptAxis.xy_Axis:
                    substitute.x = SAS.space.x / obj_cdr.size.x / hit_scale.x;
                    substitute.x = substitute.x < 0.1 ? drag_obj.transform.localScale.x : substitute.x;
                    substitute.y = SAS.space.y / obj_cdr.size.y / hit_scale.y;
                    break;
                case AutoAdaptAxis.xz_Axis:
                    substitute.x = SAS.space.x / obj_cdr.size.x / hit_scale.x;
                    substitute.x = substitute.x < 0.1 ? drag_obj.transform.localScale.x : substitute.x;
                    substitute.z = SAS.space.z / obj_cdr.size.z / hit_scale.z;
                    break;
                case AutoAdaptAxis.yz_Axis:
                    substitute.y = SAS.space.y / obj_cdr.size.y / hit_scale.y;
                    substitute.z = SAS.space.z / obj_cdr.size.z / hit_scale.z;
                    break;
                case AutoAdaptAxis.xyz_Axis:
                    substitute.x = SAS.space.x / obj_cdr.size.x / hit_scale.x;
                    substitute.x = substitute.x < 0.1 ? drag_obj.transform.localScale.x : substitute.x;
                    substitute.y = SAS.space.y / obj_cdr.size.y / hit_scale.y;
                    substitute.z = SAS.space.z / obj_cdr.size.z / hit_scale.z;
                    break;
                default:
                    break;
            }

            drag_obj.transform.localScale = substitute;
        }
        /// <summary>
        /// 上柜框线自动适应
        /// </summary>
        /// <param name="drag_obj">移动的框线</param>
        /// <param name="adaptAxis">适应的轴向</param>
        private static void LintelAutoAdapt(GameObject drag_obj, AutoAdaptAxis adaptAxis)
        {
            var substitute = drag_obj.transform.localScale;
            switch (adaptAxis)
            {
                case AutoAdaptAxis.None:
                    break;
                case AutoAdaptAxis.y_Axis:
                    break;
                case AutoAdaptAxis.z_Axis:
                    break;
                case AutoAdaptAxis.xy_Axis:
                    break;
                case AutoAdaptAxis.xz_Axis:
                    break;
                case AutoAdaptAxis.yz_Axis:
                    break;
                case AutoAdaptAxis.xyz_Axis:
                    break;
                default:
                    break;
            }

            drag_obj.transform.localScale = substitute;
        }

        /// <summary>
        /// 柜体自动适应
        /// </summary>
        /// <param name="drag_obj">移动的柜体</param>
        /// <param name="adaptAxis">适应的轴向</param>
        private static void ClosetAutoAdapt(GameObject drag_obj, AutoAdaptAxis adaptAxis)
        {
            var substitute = drag_obj.transform.localScale;
            switch (adaptAxis)
            {
                case AutoAdaptAxis.None:
                    break;
                case AutoAdaptAxis.y_Axis:
                    break;
                case AutoAdaptAxis.z_Axis:
                    break;
                case AutoAdaptAxis.xy_Axis:
                    break;
                case AutoAdaptAxis.xz_Axis:
                    break;
                case AutoAdaptAxis.yz_Axis:
                    break;
                case AutoAdaptAxis.xyz_Axis:
                    break;
                default:
                    break;
            }

            drag_obj.transform.localScale = substitute;
        }

        /// <summary>
        /// 抽屉自动适应
        /// </summary>
        /// <param name="drag_obj">移动的抽柜体</param>
        /// <param name="adaptAxis">适应的轴向</param>
        private static void DrawerAutoAdapt(GameObject drag_obj, AutoAdaptAxis adaptAxis)
        {
            var substitute = drag_obj.transform.localScale;
            switch (adaptAxis)
            {
                case AutoAdaptAxis.None:
                    break;
                case AutoAdaptAxis.y_Axis:
                    break;
                case AutoAdaptAxis.z_Axis:
                    break;
                case AutoAdaptAxis.xy_Axis:
                    break;
                case AutoAdaptAxis.xz_Axis:
                    break;
                case AutoAdaptAxis.yz_Axis:
                    break;
                case AutoAdaptAxis.xyz_Axis:
                    break;
                default:
                    break;
            }

            drag_obj.transform.localScale = substitute;
        }
        #endregion


        #region 射线检测
        /// <summary>
        /// The six rays with no length limit, for measuring to whatever is nearest.
        /// </summary>
        public static CheckData RayCheck(Vector3 startPoint, int mask, Quaternion direction)
        {
            // Infinite size times a scale of one gives each of the six rays unlimited length.
            Vector3 unlimited = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
            return RayCheck(startPoint, mask, direction, unlimited, Vector3.one);
        }

        /// <summary>
        /// 射线检测，分为六个方向
        /// </summary>
        /// <param name="startPoint">射线发起源</param>
        /// <param name="mask">检测的遮罩层</param>
        /// <param name="scale">物体的变换缩放</param>
        /// <param name="trans">射线发送的父亲物体，用于解决parent问题</param>
        /// <returns>射线检测对象，暂时写死</returns>
        public static CheckData RayCheck(Vector3 startPoint, int mask, Quaternion direction, Vector3 size, Vector3 scale, Transform trans = null)
        {
            // Each direction gets its own ray and hit, so a miss on one side does not affect the
            // others.
            var cd = new CheckData();
            var mtx = new Matrix4x4();
            // A rotation-only matrix with zero translation, so MultiplyPoint3x4 of a unit axis
            // gives that axis turned by direction.
            mtx.SetTRS(Vector3.zero, direction, Vector3.one);
            RaycastHit lHit, rHit, uHit, dHit, fHit, bHit;
            Ray lRay = new Ray(startPoint, mtx.MultiplyPoint3x4(Vector3.left));
            Ray rRay = new Ray(startPoint, mtx.MultiplyPoint3x4(Vector3.right));
            Ray uRay = new Ray(startPoint, mtx.MultiplyPoint3x4(Vector3.up));
            Ray dRay = new Ray(startPoint, mtx.MultiplyPoint3x4(Vector3.down));
            Ray fRay = new Ray(startPoint, mtx.MultiplyPoint3x4(Vector3.forward));
            Ray bRay = new Ray(startPoint, mtx.MultiplyPoint3x4(Vector3.back));
            // These draw unit-length lines in the Scene view only; the measuring rays below use
            // their own lengths.
            Debug.DrawRay(startPoint, mtx.MultiplyPoint3x4(Vector3.left));
            Debug.DrawRay(startPoint, mtx.MultiplyPoint3x4(Vector3.right));
            Debug.DrawRay(startPoint, mtx.MultiplyPoint3x4(Vector3.up));
            Debug.DrawRay(startPoint, mtx.MultiplyPoint3x4(Vector3.down));
            Debug.DrawRay(startPoint, mtx.MultiplyPoint3x4(Vector3.forward));
            Debug.DrawRay(startPoint, mtx.MultiplyPoint3x4(Vector3.back));
            // The bool results are ignored. A ray that misses leaves a hit with a null collider,
            // and GetSpaceAndCenter2 checks for that to choose fallback points.
            Physics.Raycast(lRay, out lHit, size.x * scale.x, mask);
            Physics.Raycast(rRay, out rHit, size.x * scale.x, mask);
            Physics.Raycast(uRay, out uHit, size.y * scale.y, mask);
            Physics.Raycast(dRay, out dHit, size.y * scale.y, mask);
            Physics.Raycast(fRay, out fHit, size.z * scale.z, mask);
            Physics.Raycast(bRay, out bHit, size.z * scale.z, mask);

            cd.lHit = lHit;
            cd.rHit = rHit;
            cd.uHit = uHit;
            cd.dHit = dHit;
            cd.fHit = fHit;
            cd.bHit = bHit;
            // The origin is stored so callers can tell where the measurement was taken from.
            cd.rayPos = startPoint;

            return cd;
        }
        #endregion

        #region 数学计算

        /// <summary>
        /// Prefers the MeshRenderer's world bounds, which are axis-aligned; otherwise uses the
        /// BoxCollider's local size; with neither, uses zero. The size then goes through RoByMtx
        /// with its defaults, giving positive extents in the rotated frame. Example: (2,1,0) with a
        /// 90° turn about y becomes (0,1,2).
        /// </summary>
        public static Vector3 GetBoundSize(this GameObject obj, Quaternion rotation)
        {
            Vector3 boundSize = new Vector3();
            var render = obj.GetComponent<MeshRenderer>();
            // The bool casts use Unity's object test, so a missing or destroyed component counts
            // as absent.
            if (!(bool)render)
            {
                var collider = obj.GetComponent<BoxCollider>();
                boundSize = (bool)collider ? collider.size : default;

            }
            else
            {
                boundSize = render.bounds.size;
            }
            return RoByMtx(boundSize, rotation);

        }


        /// <summary>
        /// 矩阵辅助计算
        /// </summary>
        /// <returns></returns>
        public static Vector3 RoByMtx(this Vector3 point, Quaternion rotate, bool inverse = true, bool abs = true)
        {
            // Applies rotation only; MultiplyVector ignores translation. With inverse true a world
            // vector is expressed in the rotated frame; with false it is turned back to world.
            // Example: a 90° turn about y maps (1,0,0) to (0,0,1) when inverse is true and to
            // (0,0,-1) when it is false.
            Matrix4x4 mtx = new Matrix4x4();
            mtx.SetTRS(Vector3.zero, rotate, Vector3.one);
            mtx = inverse ? mtx.inverse : mtx;
            Vector3 tempS = mtx.MultiplyVector(point);

            // The defaults take absolute values, which suits extents. Point conversions pass false
            // so signs and positions survive.
            if (abs)
            {
                tempS.x = Mathf.Abs(tempS.x);
                tempS.y = Mathf.Abs(tempS.y);
                tempS.z = Mathf.Abs(tempS.z);
            }
            return tempS;
        }

        public static void DrawPoint(Vector3 point)
        {
            // The int Range excludes its upper bound, so each channel is 10 to 254 and never near
            // black.
            var r = UnityEngine.Random.Range(10, 255);
            var g = UnityEngine.Random.Range(10, 255);
            var b = UnityEngine.Random.Range(10, 255);
            Color32 color = new Color32((byte)r, (byte)g, (byte)b, 255);

            // The end point is the start scaled by 1.0005 from the world origin, so the line is
            // 0.0005 times the point's distance from the origin and vanishes at the origin. It
            // stays for one second.
            Debug.DrawLine(point, point *= 1.0005f, color, 1);
        }

        private static SpaceAndSize GetSpaceAndCenter(CheckData cd, RaycastHit closetHit, Vector3 dragObjPos)
        {
            SpaceAndSize sas = new SpaceAndSize();
            var rotation = closetHit.transform.rotation;
            var centerPos = closetHit.transform.TransformPoint(closetHit.transform.position);
            var size = (closetHit.collider as BoxCollider).size;
            var scale = closetHit.transform.localScale;
            var rayPos = cd.rayPos;

            Vector3 lDistance, rDistance, uDistance, dDistance, fDistance, bDistance, lPoint, rPoint, uPoint, dPoint, fPoint, bPoint;
            if (cd.lHit.collider == null)
            {
                var temp = closetHit.collider.transform.position;
                temp.y = dragObjPos.y;
                lDistance = RoByMtx(temp - closetHit.transform.right * size.x * 0.5f * scale.x, rotation);
                lPoint = lDistance;

            }
            else
            {
                lDistance = RoByMtx(cd.lHit.point, rotation);
                if (IsSameParent(cd.lHit, closetHit))
                {
                    lPoint = lDistance;
                }
                else
                {
                    lPoint = new Vector3(centerPos.x - size.x * 0.5f * scale.x, closetHit.point.y, centerPos.z);
                }

            }

            if (cd.rHit.collider == null)
            {
                var temp2 = closetHit.collider.transform.position;
                temp2.y = dragObjPos.y;
                rDistance = RoByMtx(temp2 + closetHit.transform.right * size.x * 0.5f * scale.x, rotation);
                rPoint = rDistance;

            }
            else
            {
                rDistance = RoByMtx(cd.rHit.point, rotation);
                if (IsSameParent(cd.rHit, closetHit))
                {
                    rPoint = rDistance;
                }
                else
                {
                    rPoint = new Vector3(centerPos.x + size.x * 0.5f * scale.x, closetHit.point.y, centerPos.z);
                }

            }

            if (cd.uHit.collider == null)
            {

                uDistance = RoByMtx(closetHit.collider.transform.position + closetHit.transform.up * size.y * 0.5f * scale.y, rotation);
                uDistance.x = RoByMtx(closetHit.point, rotation).x;

                uPoint = uDistance;

            }
            else
            {
                uDistance = RoByMtx(cd.uHit.point, rotation);

                if (IsSameParent(cd.uHit, closetHit))
                {
                    uPoint = uDistance;
                }
                else
                {
                    uPoint = new Vector3(centerPos.x, centerPos.y + size.y * 0.5f * scale.y, centerPos.z);
                }

            }

            if (cd.dHit.collider == null)
            {
                dDistance = RoByMtx(closetHit.collider.transform.position - closetHit.transform.up * size.y * 0.5f * scale.y, rotation);
                dDistance.x = RoByMtx(closetHit.point, rotation).x;

                dPoint = dDistance;

            }
            else
            {
                dDistance = RoByMtx(cd.dHit.point, rotation);

                if (IsSameParent(cd.dHit, closetHit))
                {
                    dPoint = dDistance;
                }
                else
                {
                    dPoint = new Vector3(centerPos.x, centerPos.y - size.y * 0.5f * scale.y, centerPos.z);
                }

            }

            if (cd.fHit.collider == null)
            {
                var temp = closetHit.collider.transform.position;
                temp.y = dragObjPos.y;
                fDistance = RoByMtx(temp + closetHit.transform.forward * size.z * 0.5f * scale.z, rotation);
                fDistance.x = RoByMtx(closetHit.point, rotation).x;

                fPoint = fDistance;

            }
            else
            {
                fDistance = RoByMtx(cd.fHit.point, rotation);

                if (IsSameParent(cd.fHit, closetHit))
                {
                    fPoint = fDistance;
                }
                else
                {
                    fPoint = new Vector3(centerPos.x, closetHit.point.y, centerPos.z + size.z * 0.5f * scale.z);
                }

            }

            if (cd.bHit.collider == null)
            {
                var temp = closetHit.collider.transform.position;
                temp.y = dragObjPos.y;
                bDistance = RoByMtx(temp - closetHit.transform.forward * size.z * 0.5f * scale.z, rotation);
                bDistance.x = RoByMtx(closetHit.point, rotation).x;

                bPoint = bDistance;

            }
            else
            {
                bDistance = RoByMtx(cd.bHit.point, rotation);
                if (cd.fHit.collider == null)
                {
                    bDistance.x = RoByMtx(closetHit.point, rotation).x;
                }
                if (IsSameParent(cd.bHit, closetHit))
                {
                    bPoint = bDistance;
                }
                else
                {
                    bPoint = new Vector3(centerPos.x, closetHit.point.y, centerPos.z - size.z * 0.5f * scale.z);
                }

            }

            #region 重新设置击中点
            cd.fHit.point = fPoint;
            cd.rHit.point = rPoint;
            cd.bHit.point = bPoint;
            cd.lHit.point = lPoint;
            cd.uHit.point = uPoint;
            cd.dHit.point = dPoint;
            #endregion

            #region 坐标与拓展矩阵求空间
            float width = Vector3.Distance(rPoint, lPoint);
            float wCenPos = lPoint.x + (width / 2f);

            float height = Vector3.Distance(uPoint, dPoint);
            float hCenPos = dPoint.y + (height / 2f);

            float depth = Vector3.Distance(fPoint, bPoint);
            float dCenPos = bPoint.z + (depth / 2f);

            sas.space = new Vector3(width, height, depth);
            sas.pos = RoByMtx(new Vector3(wCenPos, hCenPos, dCenPos), rotation, false, false);
            #endregion
            return sas;

        }

        /// <summary>
        /// Builds the six boundary points in the hit object's rotated frame, using a fallback
        /// wherever a ray missed, and writes them back into cd. Width, height and depth are the
        /// distances between opposite points. The center is the left, down and back point plus half
        /// of each, turned back to world.
        /// </summary>
        private static SpaceAndSize GetSpaceAndCenter2(CheckData cd, RaycastHit closetHit, Vector3 dragObjPos)
        {
            SpaceAndSize sas = new SpaceAndSize();
            var rotation = closetHit.transform.rotation;
            // Uses the collider's center in world space, not the transform pivot, so an offset
            // collider still gives the right top face.
            var centerPos = closetHit.transform.TransformPoint((closetHit.collider as BoxCollider).center);
            var size = (closetHit.collider as BoxCollider).size;
            var scale = closetHit.transform.localScale;
            var rayPos = cd.rayPos;

            Vector3 lDistance, rDistance, uDistance, dDistance, fDistance, bDistance, lPoint, rPoint, uPoint, dPoint, fPoint, bPoint;
            // Left ray missed: the wall is taken from the hit object's pivot at the dragged
            // object's height, moved half the scaled width along the hit object's left.
            if (cd.lHit.collider == null)
            {
                var temp = closetHit.collider.transform.position;
                temp.y = dragObjPos.y;
                lDistance = RoByMtx(temp - closetHit.transform.right * size.x * 0.5f * scale.x, rotation, true, false);
                lPoint = lDistance;

            }
            else
            {
                // The points are signed coordinates in the rotated frame, so the math below holds
                // on either side of the origin.
                lPoint = RoByMtx(cd.lHit.point, rotation, true, false);

            }

            if (cd.rHit.collider == null)
            {
                var temp2 = closetHit.collider.transform.position;
                temp2.y = dragObjPos.y;
                rDistance = RoByMtx(temp2 + closetHit.transform.right * size.x * 0.5f * scale.x, rotation, true, false);
                rPoint = rDistance;

            }
            else
            {
                rPoint = RoByMtx(cd.rHit.point, rotation, true, false);
            }

            if (cd.uHit.collider == null)
            {//天花板处理
                // Both vertical rays missed: the top is the hit collider's top face, taken above
                // the mouse hit point.
                if (cd.dHit.collider == null)
                {
                    var temp3 = closetHit.point;
                    temp3.y = centerPos.y + size.y * 0.5f * scale.y;
                    uPoint = RoByMtx(temp3, rotation, true, false);
                }
                else
                {
                    // Finds the cabinet under the dragged object. A board hit uses the board's
                    // parent, a cabinet hit uses itself, and any other hit leaves cabGo null.
                    GameObject cabGo = null;
                    BoxData boxData = ClosetTools.GetData(cd.dHit.transform.gameObject);
                    if (boxData.type == BoxType.Board)
                    {
                        cabGo = cd.dHit.transform.parent.gameObject;
                    }
                    else if (boxData.type == BoxType.ClosetCeil || boxData.type == BoxType.ClosetFloor)
                    {
                        cabGo = cd.dHit.transform.gameObject;
                    }

                    var carob = Vector3.zero;
                    var parentScale = Vector3.zero;
                    var carScale = Vector3.one;
                    if (cabGo != null)
                    {
                        parentScale = cabGo.transform.localScale;
                        if (cabGo.transform.parent != null)
                        {
                            carScale = cabGo.transform.parent.localScale;
                        }


                    }
                    if (cabGo != null)
                    {
                        carob = cabGo.GetComponent<BoxCollider>().size;

                    }
                    // The top is set at the down hit plus the hit object's world height minus the
                    // cabinet's world height. Example: hit height 2 (size 1, scale 2), cabinet
                    // collider y 0.5, cabinet scale 2, parent scale 1 gives 2 minus 1, so 1 above
                    // dHit. With cabGo null, carob is zero and the full hit height is added.
                    var fix = cd.dHit.point + closetHit.collider.transform.up * (size.y * scale.y - carob.y * parentScale.y * carScale.y);
                    var temp3 = RoByMtx(fix, rotation, true, false);
                    uPoint = temp3;
                }
            }
            else
            {
                uPoint = RoByMtx(cd.uHit.point, rotation, true, false);

            }

            // Down ray missed: the floor is the up point dropped to y 0 in the rotated frame, so
            // the up point must be computed first.
            if (cd.dHit.collider == null)
            {//地板
                var temp = uPoint;
                temp.y = 0;
                dPoint = temp;

            }
            else
            {
                dPoint = RoByMtx(cd.dHit.point, rotation, true, false);

            }

            if (cd.fHit.collider == null)
            {//后柜门
                // Front ray missed: the mouse hit point itself serves as the front.
                var temp = RoByMtx(closetHit.point, rotation, true, false);
                fPoint = temp;

            }
            else
            {
                var temp = RoByMtx(cd.fHit.point, rotation, true, false);
                fPoint = temp;

            }

            if (cd.bHit.collider == null)
            {
                // Back ray missed: the back is the mouse hit point moved one full scaled depth
                // against the hit object's forward.
                var temp = RoByMtx(closetHit.point - closetHit.transform.forward * size.z * scale.z, rotation, true, false);
                bPoint = temp;

            }
            else
            {
                var temp = RoByMtx(cd.bHit.point, rotation, true, false);
                bPoint = temp;


            }

            #region 重新设置击中点
            // cd is a reference type, so these writes reach the caller, and RangeCalculate reads
            // them for its limits.
            cd.fHit.point = fPoint;
            cd.rHit.point = rPoint;
            cd.bHit.point = bPoint;
            cd.lHit.point = lPoint;
            cd.uHit.point = uPoint;
            cd.dHit.point = dPoint;
            #endregion

            #region 坐标与拓展矩阵求空间
            // Distance is measured in 3D, so offsets on other axes add to the span: left at
            // (0,0,0) and right at (3,0,4) give a width of 5. Each center is the lower point plus
            // half the span, which is the midpoint only when the two points differ on that axis
            // alone.
            float width = Vector3.Distance(rPoint, lPoint);
            float wCenPos = lPoint.x + (width / 2f);

            float height = Vector3.Distance(uPoint, dPoint);
            float hCenPos = dPoint.y + (height / 2f);

            float depth = Vector3.Distance(fPoint, bPoint);
            float dCenPos = bPoint.z + (depth / 2f);

            sas.space = new Vector3(width, height, depth);
            // The points are rotated world positions with no translation, so turning the center
            // back by the rotation alone gives world coordinates.
            sas.pos = RoByMtx(new Vector3(wCenPos, hCenPos, dCenPos), rotation, false, false);
            #endregion
            return sas;

        }

        private static bool IsSameParent(RaycastHit hit, RaycastHit closetHit)
        {
            var hitP = hit.transform;
            var closetHitP = closetHit.transform;

            while (true)
            {
                if (hitP == closetHitP)
                {
                    return true;
                }
                else
                {
                    if (hitP)
                    {
                        hitP = hitP.parent;
                    }
                    else
                    {
                        break;
                    }

                }
            }

            return false;
        }
        #endregion

    }
}
