/*
 * Snaps a dragged cabinet GameObject against walls and neighbouring cabinets in a Unity room
 * scene, using raycasts and overlap spheres. AttachCtr works from five marker children, a0 to a4,
 * that InitMgr creates at the collider's face centres and at its centre; it moves the object so
 * that a marker lands on a nearby hit. AttachCtr2 is the mouse-driven path: it corrects wall
 * overlaps at the corners, turns the cabinet away from the wall under the cursor, and may stack it
 * on a cabinet below through CeilLRLimitByAttach; otherwise it hands off to LRAttach for wall and
 * side-by-side snapping. All state is static, so what one call leaves behind carries into the
 * next: hitPoint, the top and floor trim sizes, isMouseAttachToWall and the mouse fields shared by
 * GetInputDirection and LRAttach.
 */
using Alchemy;
using MessageDef;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace script.common
{
    /// <summary>
    /// Every member is static, so the class is used without an instance and every caller shares one
    /// set of state.
    /// </summary>
    public class AttachMgr
    {
        /// <summary>
        /// 鼠标拖拽滑动方向，垂直拖拽，默认判定为左右滑动
        /// </summary>
        public static Vector3 dragDir = Vector3.zero;
        #region AttachCtrl
        /// <summary>
        /// 用射线和距离自动吸附靠墙与靠门
        /// </summary>
        ///动态计算靠墙距离
        public static void AttachCtr(GameObject obj, int layerMask, Vector3 forward, bool bl, float value)
        {
            /// let the precedence of attaching your back on wall
            Vector3 tpos = Vector3.zero;
            // The rays below check the back, left, right and front sides, in that order. Each
            // accepted hit moves obj horizontally so that the matching marker sits on the hit
            // point, and tpos remembers the last position so that later snaps can keep one axis of
            // it. value is the snap distance; bl set to true turns off both the axis-keeping and
            // the SetAnagle rotation.
            RaycastHit hit0, hit1, hit2, hit3;
            // origin is the world-space bounds centre. It is computed once and reused as the start
            // of every ray below, including the rays cast after obj has already been moved.
            Vector3 origin = obj.GetComponent<Collider>().bounds.center;
            Vector3 box = obj.GetComponent<Collider>().bounds.size;

            // InitMgr creates markers only when a0 is missing, so the marker layout is fixed by
            // the pose and bounds obj had on its first call here.
            InitMgr(obj, origin, box);

            var _a0 = obj.transform.Find("a0").gameObject;
            var _a1 = obj.transform.Find("a1").gameObject;
            var _a2 = obj.transform.Find("a2").gameObject;
            var _a3 = obj.transform.Find("a3").gameObject;
            var _a4 = obj.transform.Find("a4").gameObject;
            // Marker positions are captured before any move. The distance checks compare hits with
            // these starting positions, while each snap reads the marker's current position again
            // through Find.
            Vector3 v0 = _a0.transform.position;//a0
            Vector3 v1 = _a1.transform.position;//a1
            Vector3 v2 = _a2.transform.position;//a2
            Vector3 v3 = _a3.transform.position;//a3

            if (!bl)
            {
                float valuetmp = Distance(v0, v2, origin);
                valuetmp = valuetmp + value + 1.0f;
            }

            // Back side: the ray runs along a4's negative forward. If the hit lies within value of
            // the back marker a1, obj is shifted by the hit point minus a1.
            if (Physics.Raycast(origin, -_a4.transform.forward, out hit2, float.PositiveInfinity, layerMask))
            {
                if (Vector3.Distance(v1, hit2.point) < value)
                {
                    tpos = hit2.point;
                    Vector3 up = obj.transform.Find("a1").position;
                    // Both y values are forced to 0.1, so their difference cancels and the snap
                    // moves obj only in x and z.
                    tpos.y = up.y = 0.1f;

                    Vector3 pos = obj.transform.position + tpos - up;
                    obj.transform.position = pos;
                    tpos = pos;
                }
            }

            if (Physics.Raycast(origin, -_a4.transform.right, out hit1, float.PositiveInfinity, layerMask))
            {
                float dis = Vector3.Distance(v2, hit1.point);
                if (dis < value)
                {
                    Vector3 left = hit1.point;
                    Vector3 pos_left = obj.transform.Find("a2").position;
                    left.y = pos_left.y = 0.1f;
                    Vector3 lpos = obj.transform.position + left - pos_left;
                    // When an earlier snap has already set tpos, this keeps one coordinate of it
                    // so the left snap does not undo the back snap. Vector3.Angle returns 0 to
                    // 180. With obj unrotated, the left direction is world left and the angle is
                    // 180, so z is taken from tpos and only x moves. At exactly 90, x is kept
                    // instead; any other angle keeps neither coordinate.
                    if (!bl && tpos != Vector3.zero)
                    {
                        var revolveAngle = Vector3.Angle(Vector3.right, -_a4.transform.right);
                        if (revolveAngle == 90)
                        {
                            lpos.x = tpos.x;
                        }
                        else if (revolveAngle == 180 || revolveAngle == 0)
                        {
                            lpos.z = tpos.z;
                        }
                    }
                    obj.transform.position = lpos;
                    tpos = lpos;

                    // After the side move the back ray is cast again, so the back-wall snap is
                    // reapplied. It still starts from the pre-move origin and compares against the
                    // original a1 position v1.
                    if (Physics.Raycast(origin, -_a4.transform.forward, out hit2, float.PositiveInfinity, layerMask))
                    {
                        if (Vector3.Distance(v1, hit2.point) < value)
                        {
                            Vector3 fpos = hit2.point;
                            Vector3 pos = obj.transform.Find("a1").position;
                            fpos.y = pos.y = 0.1f;
                            Vector3 fpos1 = obj.transform.position + fpos - pos;
                            obj.transform.position = fpos1;
                            tpos = fpos1;
                        }
                    }

                    // Rotation toward the wall runs only for hits on the layer named WallLayer,
                    // not for other layers allowed by layerMask.
                    if (!bl && hit1.collider.gameObject.layer == LayerMask.NameToLayer("WallLayer"))
                        SetAnagle(hit1, obj, forward, bl);
                }
            }

            // The right side mirrors the left-side block, using marker a3 and a4's positive right
            // direction.
            if (Physics.Raycast(origin, _a4.transform.right, out hit0, float.PositiveInfinity, layerMask))
            {
                float dis = Vector3.Distance(v3, hit0.point);
                if (dis < value)
                {
                    Vector3 right = hit0.point;
                    Vector3 des = obj.transform.Find("a3").position;
                    right.y = des.y = 0.1f;
                    Vector3 rpos = obj.transform.position + right - des;
                    if (!bl && tpos != Vector3.zero)
                    {
                        var revolveAngle = Vector3.Angle(Vector3.right, -_a4.transform.right);
                        if (revolveAngle == 90)
                        {
                            rpos.x = tpos.x;
                        }
                        else if (revolveAngle == 180 || revolveAngle == 0)
                        {
                            rpos.z = tpos.z;
                        }
                    }
                    obj.transform.position = rpos;
                    tpos = rpos;

                    if (Physics.Raycast(origin, -_a4.transform.forward, out hit2, float.PositiveInfinity, layerMask))
                    {
                        if (Vector3.Distance(v1, hit2.point) < value)
                        {
                            Vector3 hitpos = hit2.point;
                            Vector3 up = obj.transform.Find("a1").position;
                            hitpos.y = up.y = 0.1f;
                            Vector3 fpos = obj.transform.position + hitpos - up;
                            obj.transform.position = fpos;
                            tpos = fpos;
                        }
                    }

                    if (!bl && hit0.collider.gameObject.layer == LayerMask.NameToLayer("WallLayer") && !bl0)
                        SetAnagle(hit0, obj, forward, bl);
                }
            }


            /// 拖拽到边界的距离检测【长度】
            if (Physics.Raycast(origin, _a4.transform.forward, out hit3, float.PositiveInfinity, layerMask))
            {
                // The front side uses marker a0 and the forward ray. It runs after the side snaps,
                // so a front snap moves obj again from wherever those snaps left it.
                if (Vector3.Distance(v0, hit3.point) < value)
                {
                    Vector3 fpos = hit3.point;
                    Vector3 bpos = obj.transform.Find("a0").position;
                    fpos.y = bpos.y = 0.1f;
                    Vector3 fpos1 = obj.transform.position + fpos - bpos;
                    obj.transform.position = fpos1;
                    tpos = fpos1;

                    if (!bl && hit3.collider.gameObject.layer == LayerMask.NameToLayer("WallLayer"))
                        SetAnagle(hit3, obj, forward, bl);
                }

                // AttachLeftR runs whenever the front ray hits anything, even when the front snap
                // was out of range. It uses a fixed snap distance of 0.3 and the latest tpos.
                AttachLeftR(origin, _a4, layerMask, obj, v2, v3, tpos, 0.3f);

            }
        }

        /// <summary>
        /// Returns true only when the cursor ray hits WallLayer and the cabinet fits between the
        /// side walls at that spot. The position of dragObj may already have changed when false is
        /// returned.
        /// </summary>
        public static bool AttachCtr2(GameObject dragObj, int layerMask, float attachDistanse)
        {
            #region 检测
            BoxCollider dragObjCdr = dragObj.GetComponent<BoxCollider>();
            Vector3 drag_hsize = dragObjCdr.size * 0.5f;
            Vector3 drag_scale = dragObj.transform.localScale;
            // cabinet_hsize comes from ClosetTools' whole-cabinet size, while drag_hsize is the
            // unscaled BoxCollider half size. The wall offset below uses the former; the clearance
            // checks use the latter multiplied by localScale.
            Vector3 cabinet_hsize = ClosetTools.GetCabinetSize(dragObj, new ClosetGeometryTool()) * 0.5f;
            Vector3 cabinet_center = ClosetTools.GetCabinetCenter(dragObj, new ClosetGeometryTool());

            // The trim caches are cleared on each call, so the stacking calculation in
            // CeilLRLimitByAttach uses only trim sizes read from this cabinet. When the cabinet
            // has no such child, the trim contributes zero.
            top_size = Vector3.zero;
            top_scale = Vector3.zero;
            floor_size = Vector3.zero;
            floor_scale = Vector3.zero;

            if (dragObjCdr == null)
            {
                CommonUtils.SetLog("AttachMgr -- None Collider ");
                return false;
            }

            bool attachFlag = false;
            bool needCeil = true;
            // LRBroderRecheck also sets the static hitPoint that CornerAttach switches on, so the
            // two calls must run in this order.
            RaycastHit hitInfo = LRBroderRecheck(dragObj, dragObjCdr);

            #region 柜门边界检查
            CornerAttach(hitInfo, dragObj, drag_hsize, drag_scale);
            #endregion

            RaycastHit mousehit;
            // linecast hit wall
            int wallMask = 1 << LayerMask.NameToLayer("WallLayer");
            // The cursor ray is limited to WallLayer. Its result decides between the wall-snapping
            // branch and the neighbour-only path.
            bool hitWall = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out mousehit, float.MaxValue, wallMask);
            #endregion
            if (hitWall)
            {
                #region 靠墙
                Quaternion originRotation = dragObj.transform.rotation;
                // FromToRotation between opposite vectors has no unique axis, so a wall normal of
                // exactly -forward is handled with the quaternion (0,1,0,0), which is a 180° turn
                // about y. After this, the cabinet's forward equals the wall normal and points out
                // of the wall.
                if (mousehit.normal == -Vector3.forward)
                {
                    dragObj.transform.rotation = new Quaternion(0, 1, 0, 0);
                }
                else
                {
                    dragObj.transform.rotation = Quaternion.FromToRotation(Vector3.forward, mousehit.normal);
                }
                Vector3 pos2 = Vector3.zero;
                BoxData bd = ClosetTools.GetData(dragObj);

                RaycastHit hit2;
                // A ray runs from the front face back toward the wall, 2.5 scaled half depths
                // long. When it finds the wall, the cabinet is placed half its depth out from that
                // point rather than from the cursor hit.
                bool cast1 = Physics.Raycast(dragObj.transform.position + dragObj.transform.forward * drag_hsize.z * drag_scale.z, -dragObj.transform.forward, out hit2, drag_hsize.z * drag_scale.z * 2.5f, wallMask);

                if (cast1)
                {
                    pos2 = hit2.point + dragObj.transform.forward * cabinet_hsize.z;
                }
                else
                {
                    pos2 = mousehit.point + dragObj.transform.forward * cabinet_hsize.z;
                }
                // While SelectionMgr reports couldSelected, the cursor's wall point is used
                // whatever the ray above found.
                if (SelectionMgr.Instance.couldSelected)
                {
                    pos2 = mousehit.point + dragObj.transform.forward * cabinet_hsize.z;
                }

                // GetOffground's value is divided by 1000 before it is used as a world height, and
                // y is set to half the cabinet height above it.
                float offVal = CabinetData.GetOffground(dragObj.name) / 1000;
                pos2.y = cabinet_hsize.y + offVal;

                Vector3 ray_0 = pos2;
                ray_0.y = mousehit.point.y;

                // A downward probe from the planned spot, at cursor height, against the Frame and
                // Closet layers finds what the cabinet would stand over.
                int fmask = 1 << LayerMask.NameToLayer("Frame") | 1 << LayerMask.NameToLayer("Closet");
                RaycastHit hit3;
                bool cast2 = Physics.Raycast(ray_0, Vector3.down, out hit3, float.PositiveInfinity, fmask);

                bool flag = true;
                if (cast2)
                {
                    // Hits on the four trim tags are ignored, so only a cabinet body can trigger
                    // stacking.
                    if (hit3.collider.tag == "ClosetDingXian" || hit3.collider.tag == "ClosetJiaoXian" || hit3.collider.tag == "ClosetQianDang" || hit3.collider.tag == "ClosetBoard")
                    {
                        flag = false;
                    }
                    if (flag)
                    {
                        // Stacking applies when the off-ground height is below the top face of the
                        // hit box, which is its centre y plus half its scaled height. The position
                        // then comes from CeilLRLimitByAttach, and clearing needCeil skips
                        // LRAttach.
                        if (CabinetData.GetOffground(dragObj.name) / 1000 < hit3.transform.position.y + (hit3.collider as BoxCollider).size.y * hit3.transform.localScale.y * 0.5f)
                        {
                            top = dragObj.transform.Find("dingfengban-qian");
                            if(top != null)
                            {
                                top_bc = top.GetComponent<BoxCollider>();
                                top_scale = top.localScale;
                                top_size = top_bc.size;
                            }
                            ray_0 = CeilLRLimitByAttach(ray_0, dragObj, hit3, drag_hsize, drag_scale);// 添加柜体顶部检测，确保柜体位于顶柜下方。
                            pos2 = ray_0;
                            needCeil = false;
                        }
                    }
                }

                dragObj.transform.position = pos2;
                // LRSpaceCheck returns 0 when either side ray misses, and 0 fails this test.
                // Example: a half width of 0.3 at scale 1 needs at least 0.6 between the side
                // walls. On failure only the rotation is restored; the position set above stays.
                float dis = LRSpaceCheck(dragObj, wallMask);
                if (dis < drag_hsize.x * drag_scale.x * 2)
                {
                    dragObj.transform.rotation = originRotation;
                    return false;
                }
                else
                {
                    // BLRthroughWallCheck then pushes the cabinet out of any wall behind it or
                    // beside it.
                    BLRthroughWallCheck(dragObj, drag_hsize, drag_scale);
                    attachFlag = true;
                    // isMouseAttachToWall tells LRAttach to skip its own wall snap on this call.
                    isMouseAttachToWall = true;
                }
                #endregion
            }
            else
            {
                isMouseAttachToWall = false;
            }

            // 判断此时柜体需要往吊顶方向偏移还是地面方向偏移。
            // 如果不靠墙就靠四周柜体
            if (needCeil)
            {
                // LRAttach runs both when no wall was under the cursor and after a wall snap,
                // unless stacking happened.
                LRAttach(dragObj, dragObjCdr);
            }
            return attachFlag;

        }

        /// <summary>
        /// 吊柜 射线检测之后的吸附
        /// </summary>
        /// <param name="pos2"></param>
        /// <param name="dragObj"></param>
        /// <param name="hitToCabinet"></param>
        /// <returns></returns>
        private static Vector3 CeilLRLimitByAttach(Vector3 pos2, GameObject dragObj, RaycastHit hitToCabinet, Vector3 drag_hsize,Vector3 drag_scale)
        {
            // Returns the position for a cabinet stacked on hitToCabinet. As a side effect it
            // rescales dragObj's z so that its depth matches that cabinet.
            Vector3 curTopScale = drag_scale;
            Vector3 parentScale = Vector3.one;
            Vector3 tmpCabSize = (hitToCabinet.collider as BoxCollider).size;
            var tmpCabScale = hitToCabinet.transform.localScale;
            // With a parent, the stacked height is the hit box's top face, plus half the scaled
            // top trim height, plus the dragged half height scaled by the parent's y scale as
            // well.
            if(dragObj.transform.parent != null)
            {
                parentScale = dragObj.transform.parent.localScale;
                pos2.y = hitToCabinet.transform.position.y + tmpCabSize.y * 0.5f * tmpCabScale.y + top_size.y * top_scale.y * 0.5f * curTopScale.y + drag_hsize.y * drag_scale.y * parentScale.y;
            }
            else  // 柜体防止到吊顶划入范围
            if (CabinetData.GetOffground(dragObj.name) / 1000 > (hitToCabinet.transform.position.y + tmpCabSize.y * tmpCabScale.y * 0.5f)
                                    || hitToCabinet.collider.tag == "ClosetCeil" || hitToCabinet.collider.tag == "KitchenCeil")
            {

                // When unparented, a hit tagged ClosetCeil or KitchenCeil, or a hit whose top is
                // below the off-ground height, keeps the cabinet at its own off-ground height
                // instead of stacking.
                pos2.y = CabinetData.GetOffground(dragObj.name) / 1000 + drag_hsize.y * drag_scale.y;
            }
            else
            {
                // Otherwise the cabinet stacks as in the parented case, but without the parent
                // scale.
                pos2.y = hitToCabinet.transform.position.y + tmpCabSize.y * 0.5f * tmpCabScale.y + top_size.y * top_scale.y * 0.5f * curTopScale.y + drag_hsize.y * drag_scale.y;
            }
            // The horizontal clamps work on values passed through RoByMtx with the hit cabinet's
            // rotation. The final position goes back through RoByMtx with the extra true argument.
            pos2 = SpaceAlgrim.RoByMtx(pos2, hitToCabinet.transform.rotation);
            Vector3 curHitCabPos = ClosetTools.GetCabinetCenter(hitToCabinet.collider.gameObject, new ClosetGeometryTool());
            Vector3 tmp = SpaceAlgrim.RoByMtx(hitToCabinet.point, hitToCabinet.transform.rotation);
            Vector3 curHithitCabPos = SpaceAlgrim.RoByMtx(curHitCabPos, hitToCabinet.transform.rotation);
            // Clamps x so the dragged cabinet's half width stays within the hit cabinet's width,
            // judged from the hit point. Example: hit cabinet centre x 0, half width 1.0, dragged
            // half width 0.3. A hit at x 0.9 exceeds 0.7, so pos2.x becomes 0.7; a hit at 0.2
            // leaves pos2.x as it was.
            if (tmp.x > curHithitCabPos.x + tmpCabSize.x * tmpCabScale.x * 0.5f - drag_hsize.x * drag_scale.x)
            {
                pos2.x = curHithitCabPos.x + tmpCabSize.x * tmpCabScale.x * 0.5f - drag_hsize.x * drag_scale.x;
            }
            if (tmp.x < curHithitCabPos.x - tmpCabSize.x * tmpCabScale.x * 0.5f + drag_hsize.x * drag_scale.x)
            {
                pos2.x = curHithitCabPos.x - tmpCabSize.x * tmpCabScale.x * 0.5f + drag_hsize.x * drag_scale.x;
            }
            // Depth is not clamped: z is set to the hit cabinet's centre, so the two boxes line up
            // front to back.
            pos2.z = curHithitCabPos.z;
            pos2 = SpaceAlgrim.RoByMtx(pos2, hitToCabinet.transform.rotation, true);


            /*  解决boardData更改尺寸后调用boxdefault带来的该柜体显示尺寸问题  */
            Vector3 cabinetSize = ClosetTools.GetCabinetSize(hitToCabinet.collider.gameObject, new ClosetGeometryTool());
            Vector3 dragCabinetScale = dragObj.transform.localScale;
            Vector3 cabDoorSize = Vector3.zero;
            // The first child whose name contains Door or pinbanmen supplies the door depth. With
            // no such child, the door adds zero.
            foreach (Transform child in dragObj.transform)
            {
                if (child.name.Contains("Door") || child.name.Contains("pinbanmen"))
                {
                    var childBc = child.GetComponent<BoxCollider>();
                    cabDoorSize.x = childBc.size.x * child.localScale.x;
                    cabDoorSize.y = childBc.size.y * child.localScale.y;
                    cabDoorSize.z = childBc.size.z * child.localScale.z;
                    break;
                }
            }
            // The z scale makes collider depth plus door depth equal the hit cabinet's depth.
            // Example: cabinet depth 0.6, drag_hsize.z 0.25 and door depth 0.02 give 0.6 / 0.52 ≈
            // 1.154.
            dragCabinetScale.z = cabinetSize.z / (drag_hsize.z * 2 + cabDoorSize.z);
            dragObj.transform.localScale = dragCabinetScale;
            /*  解决boardData更改尺寸后调用boxdefault带来的该柜体显示尺寸问题  */

            return pos2;

        }

        /// <summary>
        /// 靠墙检测
        /// </summary>
        /// <param name="v0实际物体中心"></param>
        /// <param name="v2"></param>
        /// <param name="v4中点计算，减少碰撞器误差"></param>
        /// <returns></returns>
        /// v0 中点 v1 v2 AttachLeftR:左右两头检测靠墙
        private static float Distance(Vector3 v0, Vector3 v2, Vector3 v4)
        {
            // Returns the larger of the two distances from v4, to v0 and to v2; a tie returns d0.
            // Example: d0 0.4 and d2 0.6 give 0.6.
            float d0 = Vector3.Distance(v4, v0);
            float d2 = Vector3.Distance(v4, v2);
            float value = 0f;
            if (d0 < d2)
            {
                value = d2;
            }
            else if (d0 >= d2)
            {
                value = d0;
            }
            return value;
        }
        /// <summary>
        /// Repeats the left and right side snaps. It decides which axis to keep from tpos by the
        /// angle between the hit's surface normal and world right, instead of by the object's
        /// orientation.
        /// </summary>
        private static void AttachLeftR(Vector3 origin, GameObject obj4, int layerMask, GameObject obj, Vector3 v2, Vector3 v3, Vector3 tpos, float value)
        {
            RaycastHit hit0, hit1;
            if (Physics.Raycast(origin, -obj4.transform.right, out hit0, float.PositiveInfinity, layerMask))
            {
                if (Vector3.Distance(v2, hit0.point) < value)
                {
                    Vector3 v = hit0.point;
                    Vector3 up = obj.transform.Find("a2").position;
                    up.y = v.y = 0.1f;
                    Vector3 tmp = obj.transform.position + v - up;
                    float angle = Vector3.Angle(hit0.normal, Vector3.right);
                    // When the normal is within a degree of right angles to world x, x is kept
                    // from tpos; at exactly 0 or 180, z is kept. Any other angle leaves obj where
                    // it was. The right-hand block below also allows one degree of tolerance
                    // around 0 and 180.
                    if (angle == 90 || 89 < angle && angle < 91)
                    {
                        obj.transform.position = new Vector3(tpos.x, tmp.y, tmp.z);
                    }
                    else if (angle == 0 || angle == 180)
                    {
                        obj.transform.position = new Vector3(tmp.x, tmp.y, tpos.z);
                    }
                }
            }
            if (Physics.Raycast(origin, obj4.transform.right, out hit1, float.PositiveInfinity, layerMask))
            {
                if (Vector3.Distance(v3, hit1.point) < value)
                {
                    Vector3 v = hit1.point;
                    Vector3 des = obj.transform.Find("a3").position;
                    des.y = v.y = 0.1f;
                    Vector3 tmp = obj.transform.position + v - des;
                    float angle = Vector3.Angle(hit1.normal, Vector3.right);
                    if (angle == 90 || 89 < angle && angle < 91)
                    {
                        obj.transform.position = new Vector3(tpos.x, tmp.y, tmp.z);
                    }
                    else if (angle == 0 || angle == 180 || -1 < angle && angle < 1 || 179 < angle && angle < 181)
                    {
                        obj.transform.position = new Vector3(tmp.x, tmp.y, tpos.z);
                    }
                }
            }
        }

        private static bool bl0 = false;
        /// <summary>
        /// Set by AttachCtr2 when it snapped to a wall under the cursor. LRAttach reads it to skip
        /// its own wall snap.
        /// </summary>
        private static bool isMouseAttachToWall = false;
        private static bool cabinetIsDraging = false;
        /// <summary>
        /// True means LRAttach may capture a fresh mousePos on its next horizontal drag.
        /// GetInputDirection sets it back to true on each press and whenever the drag passes its
        /// threshold.
        /// </summary>
        private static bool isRelocalMouse = true;
        /// <summary>
        /// Holds the corner chosen by the last LRBroderRecheck that accepted a hit. It is not reset
        /// when no hit is accepted.
        /// </summary>
        private static HitPoint hitPoint = HitPoint.None;

        /// 根据基准点创建物体，解决旋转带来的问题
        private static ArrayList list = new ArrayList();

        /// <summary>
        /// Keeps its last value while the button is up, and while the drag angle is between 45° and
        /// 135°.
        /// </summary>
        private static Vector3 mouseMoveDir = Vector3.zero;//鼠标移动方向
        /// <summary>
        /// The screen point that drag offsets are measured from.
        /// </summary>
        private static Vector3 mousePos = Vector3.zero;//鼠标位置
        private static List<GameObject> checkedCabinetList = new List<GameObject>();
        /// <summary>
        /// 柜体吊顶尺寸和底部踢脚线尺寸
        /// </summary>
        private static Transform top = null;
        private static Transform floor = null;
        private static BoxCollider top_bc = null;
        private static BoxCollider floor_bc = null;
        /// <summary>
        /// Trim sizes and scales cached by SetFrameTopAndFloorValue and by the stacking code. A
        /// missing trim child leaves the previous values in place.
        /// </summary>
        private static Vector3 top_scale = Vector3.one;
        private static Vector3 floor_scale = Vector3.one;
        private static Vector3 top_size = Vector3.zero;
        private static Vector3 floor_size = Vector3.zero;

        ///吸附方向（右）
        ///n为顺时针旋转90次得到的左、前、后
        public static bool isLeft = true;
        /// <summary>
        /// 是否采用球形检测用于零散物体的吸附
        /// </summary>
        public static bool isSphereAttach = true;

        /// <summary>
        /// 四角点检测：检测是否存在柜体零件的边界穿透状态。
        /// </summary>
        /// <param name="obj">拖拽物体</param>
        /// <param name="objCdr">拖拽物体的碰撞器</param>
        /// <returns></returns>
        private static RaycastHit LRBroderRecheck(GameObject obj, BoxCollider objCdr)
        {
            #region 灰框角点检测
            // From the centres of the front and back faces, four rays go right and left toward
            // WallLayer. A hit counts only if it lies within the scaled half width plus 0.05,
            // meaning the cabinet is touching or overlapping that wall. Example: a half width of
            // 0.3 accepts hits closer than 0.35.
            Vector3 origin = obj.transform.TransformPoint(objCdr.center);
            Vector3 scale = obj.transform.localScale;
            Vector3 half_size = objCdr.size * 0.5f;
            Vector3 frontPoint = origin + obj.transform.forward * half_size.z * scale.z;
            Vector3 backPoint = origin - obj.transform.forward * half_size.z * scale.z;

            RaycastHit forwardHit4Right, forwardHit4Left, backwardHit4Right, backwardHit4Left;
            float calHitDistance = 0;
            // The slots are ordered front-right, front-left, back-right, back-left. Slots with no
            // accepted hit stay at MaxValue, so they never win.
            float[] dis4WallModify = new float[] { float.MaxValue, float.MaxValue, float.MaxValue, float.MaxValue };
            RaycastHit[] hitGroup = new RaycastHit[] { new RaycastHit(), new RaycastHit(), new RaycastHit(), new RaycastHit() };
            int wallMask = 1 << LayerMask.NameToLayer("WallLayer");
            if (Physics.Raycast(frontPoint, obj.transform.right, out forwardHit4Right, float.MaxValue, wallMask))
            {
                calHitDistance = Vector3.Distance(frontPoint, forwardHit4Right.point);
                if (calHitDistance < half_size.x * scale.x + 0.05f)
                {
                    dis4WallModify[0] = calHitDistance;
                    hitGroup[0] = forwardHit4Right;
                }
            }
            if (Physics.Raycast(frontPoint, -obj.transform.right, out forwardHit4Left, float.MaxValue, wallMask))
            {
                calHitDistance = Vector3.Distance(frontPoint, forwardHit4Left.point);
                if (calHitDistance < half_size.x * scale.x + 0.05f)
                {
                    dis4WallModify[1] = calHitDistance;
                    hitGroup[1] = forwardHit4Left;
                }
            }
            if (Physics.Raycast(backPoint, obj.transform.right, out backwardHit4Right, float.MaxValue, wallMask))
            {
                calHitDistance = Vector3.Distance(backPoint, backwardHit4Right.point);
                if (calHitDistance < half_size.x * scale.x + 0.05f)
                {
                    dis4WallModify[2] = calHitDistance;
                    hitGroup[2] = backwardHit4Right;
                }
            }
            if (Physics.Raycast(backPoint, -obj.transform.right, out backwardHit4Left, float.MaxValue, wallMask))
            {
                calHitDistance = Vector3.Distance(backPoint, backwardHit4Left.point);
                if (calHitDistance < half_size.x * scale.x + 0.05f)
                {
                    dis4WallModify[3] = calHitDistance;
                    hitGroup[3] = backwardHit4Left;
                }
            }
            #endregion

            // The closest accepted hit is returned, and its index is cast straight to HitPoint for
            // CornerAttach to read. With no accepted hit, a default RaycastHit is returned, whose
            // point is zero.
            float minDistance = float.MaxValue;
            int minIndex = -1;
            for (int i = 0; i < dis4WallModify.Length; i++)
            {
                if (dis4WallModify[i] < minDistance)
                {
                    minDistance = dis4WallModify[i];
                    minIndex = i;
                    hitPoint = (HitPoint)i;
                }
            }
            if (minIndex == -1)
                return new RaycastHit();
            return hitGroup[minIndex];
        }

        /// <summary>
        /// 对射线检测到的点进行偏移位置修正。
        /// </summary>
        /// <param name="hitInfo"></param>
        /// <param name="dragObj"></param>
        /// <param name="drag_hsize"></param>
        private static void CornerAttach(RaycastHit hitInfo, GameObject dragObj, Vector3 drag_hsize, Vector3 drag_scale)
        {
            // A zero point means LRBroderRecheck accepted nothing, so the cabinet is left alone.
            if (hitInfo.point != Vector3.zero)
            {
                switch (hitPoint)
                {
                    // Each case moves the centre half a width and half a depth away from the hit,
                    // so that corner of the box ends on the wall point. For RightForward, the
                    // centre ends up to the left of and behind the hit.
                    case HitPoint.RightForward:
                        dragObj.transform.position = hitInfo.point
                            - dragObj.transform.right * drag_hsize.x * drag_scale.x
                            - dragObj.transform.forward * drag_hsize.z * drag_scale.z;
                        break;
                    case HitPoint.LeftForward:
                        dragObj.transform.position = hitInfo.point
                            + dragObj.transform.right * drag_hsize.x * drag_scale.x
                            - dragObj.transform.forward * drag_hsize.z * drag_scale.z;
                        break;
                    case HitPoint.RightBack:
                        dragObj.transform.position = hitInfo.point
                            - dragObj.transform.right * drag_hsize.x * drag_scale.x
                            + dragObj.transform.forward * drag_hsize.z * drag_scale.z;
                        break;
                    case HitPoint.LeftBack:
                        dragObj.transform.position = hitInfo.point
                            + dragObj.transform.right * drag_hsize.x * drag_scale.x
                            + dragObj.transform.forward * drag_hsize.z * drag_scale.z;
                        break;
                }
            }
        }

        /// <summary>
        /// Measures the gap between the walls found to the right and to the left of the cabinet's
        /// pivot. Returns 0 if either ray misses.
        /// </summary>
        private static float LRSpaceCheck(GameObject dragObj, int layer)
        {
            RaycastHit lHit, rHit;
            bool castR = Physics.Raycast(dragObj.transform.position, dragObj.transform.right, out rHit, float.PositiveInfinity, layer);
            bool castL = Physics.Raycast(dragObj.transform.position, -dragObj.transform.right, out lHit, float.PositiveInfinity, layer);
            float dis = 0;
            if (castR && castL)
            {
                dis = Vector3.Distance(lHit.point, rHit.point);
            }
            return dis;
        }

        /// <summary>
        /// 检查在柜与柜之间移动时D是否会被遮挡或是穿透墙会相邻柜体发生错误的吸附。
        /// </summary>
        /// <param name="obj"></param>
        private static void BLRthroughWallCheck(GameObject dragObj, Vector3 drag_hsize, Vector3 drag_scale)
        {
            // The back check comes first. Its ray starts at the front face, so a wall already
            // inside the box is still found behind it.
            int wallMask = 1 << LayerMask.NameToLayer("WallLayer");
            float dis = int.MaxValue;
            RaycastHit hitBack;
            if (Physics.Raycast(dragObj.transform.position + dragObj.transform.forward * drag_hsize.z * drag_scale.z, -dragObj.transform.forward,
                out hitBack, float.PositiveInfinity, wallMask))
            {
                dis = Vector3.Distance(hitBack.point, dragObj.transform.position);
                // If the back wall is within half a depth of the centre, the back face is set
                // flush against it. The side checks that follow start from this updated position.
                if (dis <= drag_hsize.z * drag_scale.z)
                {
                    dragObj.transform.position = hitBack.point + dragObj.transform.forward * drag_hsize.z * drag_scale.z;
                }
            }

            RaycastHit hitRight, hitLeft;
            if (Physics.Raycast(dragObj.transform.position, dragObj.transform.right, out hitRight, float.PositiveInfinity, wallMask))
            {
                dis = Vector3.Distance(hitRight.point, dragObj.transform.position);
                // A side wall closer than half the scaled width pushes the cabinet until that side
                // face touches it. Right is handled before left.
                if (dis < drag_hsize.x * drag_scale.x)
                {
                    dragObj.transform.position = hitRight.point - dragObj.transform.right * drag_hsize.x * drag_scale.x;
                }
            }


            if (Physics.Raycast(dragObj.transform.position, -dragObj.transform.right, out hitLeft, float.PositiveInfinity, wallMask))
            {
                dis = Vector3.Distance(hitLeft.point, dragObj.transform.position);
                if (dis < drag_hsize.x * drag_scale.x)
                {
                    dragObj.transform.position = hitLeft.point + dragObj.transform.right * drag_hsize.x * drag_scale.x;
                }
            }
        }

        /// <summary>
        /// 普通柜体的碰撞器与射线吸附，吸附墙和柜体。
        /// 因为手机上是用鼠标直接拖拽，所以在TouchAttach方法中暂无普通柜体的碰撞器与射线吸附逻辑。
        /// </summary>
        /// <param name="dragObj"></param>
        /// <param name="objCdr"></param>
        /// <param name="layer"></param>
        private static void LRAttach(GameObject dragObj, BoxCollider objCdr, GameObject attachedObj = null, bool reverse = false)
        {
            #region LRattach
            // Gathers nearby colliders, first snaps to a wall of the current room, then snaps to
            // each matching neighbour cabinet in turn. A later neighbour can therefore override an
            // earlier one.
            Collider[] cods = new Collider[0];
            Collider[] xlcods, crcods, jzcods;
            xlcods = crcods = jzcods = cods;
            Quaternion quat;
            GameObject collideObj = null;
            BoxCollider collideBc = null;
            Vector3 hitPos = Vector3.zero;
            Vector3 cScale = Vector3.zero;

            // 获取拖拽物体高度的一半用于zzy检测
            float offground = CabinetData.GetOffground(dragObj.name) / 1000f;
            Vector3 drag_hsize = objCdr.size / 2;
            Vector3 drag_scale = dragObj.transform.localScale;
            Vector3 origin = dragObj.transform.TransformPoint(objCdr.center);
            Vector3 up_point = origin + dragObj.transform.up * drag_hsize.y * drag_scale.y;
            Vector3 down_point = origin - dragObj.transform.up * drag_hsize.y * drag_scale.y;

            #region 距离检查
            if (attachedObj == null)
            {
                // Without attachedObj, the sphere radius is the larger of the scaled half width
                // and half depth. The same radius is used around the centre, top and bottom
                // points.
                float maxSelfDistance = Mathf.Max(drag_hsize.x * drag_scale.x, drag_hsize.z * drag_scale.z);
                float calSelfLDistace = drag_hsize.z * drag_scale.z * 0.25f;
                maxSelfDistance = maxSelfDistance > calSelfLDistace ? maxSelfDistance : calSelfLDistace;
                xlcods = Physics.OverlapSphere(origin, maxSelfDistance);
                crcods = Physics.OverlapSphere(up_point, maxSelfDistance);
                jzcods = Physics.OverlapSphere(down_point, maxSelfDistance);
            }
            else
            {
                BoxCollider attobjCdr = attachedObj.GetComponent<BoxCollider>();
                float maxAttachedDistance = Mathf.Max(attobjCdr.size.x, attobjCdr.size.z);
                cods = Physics.OverlapSphere(attachedObj.transform.TransformPoint(attobjCdr.center), maxAttachedDistance);
            }
            Collider[] linecs = cods;

            linecs = xlcods.Length > crcods.Length ? crcods : crcods;
            // Of the top and bottom sets, the larger is kept; on a tie the bottom set is kept.
            linecs = linecs.Length > jzcods.Length ? linecs : jzcods;
            #endregion

            #region 靠墙情况
            foreach (Collider lc in linecs)
            {
                // The wall snap runs only when AttachCtr2 did not already snap to a wall under the
                // cursor. It also applies only to walls listed under the "walls" child of the room
                // found at SelectionMgr's oriPosition.
                if (lc.tag == "WALL" && !isMouseAttachToWall)
                {
                    // If no room matches that position, this collider is skipped.
                    AnalyticGeometry2D.Point findWallPoint = DrawHouseUnit.unique.CheckIndex(SelectionMgr.Instance.oriPosition);
                    if (findWallPoint == null)
                        continue;
                    Transform t = HouseMng.rooms[findWallPoint].transform.Find("walls");
                    bool flag = false;
                    foreach (Transform t1 in t)
                    {
                        if (lc.name == t1.name)
                            flag = true;
                    }
                    if (!flag)
                        continue;
                    /// 判断应该靠当前房间的墙还是邻近房间的墙进行靠墙计算
                    int wallMask = 1 << LayerMask.NameToLayer("WallLayer");
                    var cp = lc.gameObject.GetComponent<PolygonInfo>();

                    RaycastHit hit1;
                    float topTmpY = 0f;
                    float downTmpY = 0f;
                    // Frame-type boxes add their top trim to the height and half the floor trim's
                    // depth to the wall offset. Both values are read through
                    // SetFrameTopAndFloorValue.
                    BoxData bd = ClosetTools.GetData(dragObj);
                    if (bd.type == BoxType.Frame)
                    {
                        SetFrameTopAndFloorValue(dragObj);
                        Vector3 dragObjectScale = drag_scale;
                        topTmpY = drag_hsize.y * drag_scale.y + top_size.y * top_scale.y * 0.5f * dragObjectScale.y;
                        downTmpY = floor_size.z * floor_scale.z * 0.5f * dragObjectScale.z;
                    }
                    // Same orientation rule as in AttachCtr2, but using the wall polygon's stored
                    // normal instead of a ray hit normal.
                    if (cp.polyNormal == -Vector3.forward)
                    {
                        dragObj.transform.rotation = new Quaternion(0, 1, 0, 0);
                    }
                    else
                    {
                        dragObj.transform.rotation = Quaternion.FromToRotation(Vector3.forward, cp.polyNormal);
                    }
                    // The ray reaches 0.3 past the back face, so only a wall that close moves the
                    // cabinet.
                    bool cast = Physics.Raycast(origin + dragObj.transform.forward * drag_hsize.z * drag_scale.z,
                        -dragObj.transform.forward, out hit1, drag_hsize.z * drag_scale.z + 0.3f, wallMask);
                    if (cast)
                    {
                        Vector3 wallAttachPosition = hit1.point;
                        if (bd.type == BoxType.Frame)
                        {
                            wallAttachPosition.y = topTmpY + offground;
                            wallAttachPosition = wallAttachPosition + dragObj.transform.forward * (drag_hsize.z * drag_scale.z + downTmpY);
                        }
                        else
                        {
                            wallAttachPosition.y = drag_hsize.y * drag_scale.y + offground;
                            wallAttachPosition = wallAttachPosition + dragObj.transform.forward * drag_hsize.z * drag_scale.z;
                        }
                        dragObj.transform.position = wallAttachPosition;
                    }
                    // The loop stops at the first matching wall, even if the ray missed.
                    break;
                }
            }
            #endregion

            #region 靠柜
            foreach (Collider cd in linecs)
            {
                /// 不需要对自身碰撞器做计算 || 当量存在锁定关系时计算上下相邻柜体
                if (cd.gameObject == dragObj ||
                    cd.gameObject == attachedObj || cd.transform.parent == dragObj.transform)
                    continue;

                /// 柜体水平靠墙计算
                if (cd.tag == "ClosetFloor" || cd.tag == "Frame" || cd.tag == "Pillar" || cd.tag == "KitchenBox" || cd.tag == "ClosetCeil" || cd.tag == "KitchenCeil")
                {
                    if (cd.tag == "ClosetBoard" || cd.tag == "ClosetQianDang" || cd.tag == "ClosetDingXian")
                    {
                        continue;
                    }
                    // From here the neighbour is treated as attached. ClosetDrag.isAttached is set
                    // and PointUpEvtHdl is called before any of the height checks below, and the
                    // dragged cabinet takes the neighbour's rotation.
                    ClosetDrag.isAttached = true;

                    Quaternion values = dragObj.transform.rotation;//旋转值
                    #region 接边吸附计算
                    ClosetDrag.PointUpEvtHdl(dragObj, cd.gameObject);///自动对边
                    collideObj = cd.gameObject;//自动对边的柜体
                    collideBc = collideObj.GetComponent<BoxCollider>();
                    // A neighbour without a BoxCollider ends the whole method, not just this
                    // iteration.
                    if(collideBc == null)
                    {
                        return;
                    }
                    hitPos = collideObj.transform.TransformPoint(collideBc.center);
                    cScale = collideObj.transform.localScale;
                    quat = collideObj.transform.rotation;//自动对边的柜体旋转值
                    dragObj.transform.rotation = quat;//拖拽柜体旋转值
                    #endregion

                    // A dragged ceiling cabinet whose off-ground height is above the neighbour's
                    // top face also ends the method.
                    if (dragObj.tag == "ClosetCeil" || dragObj.tag == "KitchenCeil")
                    {
                        if (offground > cd.transform.position.y + collideBc.size.y * cScale.y * 0.5f)
                            return;
                    }
                    // A ceiling neighbour is skipped when the dragged cabinet's top, its
                    // off-ground height plus its full scaled height, stays below the neighbour's
                    // bottom face.
                    if (cd.tag == "ClosetCeil" || cd.tag == "KitchenCeil")
                    {
                        if (drag_hsize.y * drag_scale.y * 2 + offground < cd.transform.position.y - collideBc.size.y * cScale.y * 0.5f)
                            continue;
                    }

                    // OnOffground is dispatched for every neighbour that gets this far.
                    MessageInterface<OnOffground>.Dispatch(new OnOffground() { offground = offground });
                    #region 自动吸附拖拽原理
                    Vector3 T2Vec = dragObj.transform.position - cd.transform.position;
                    // The sign of the y component of neighbour-forward × offset picks the side.
                    // Example: neighbour facing +z, dragged cabinet on its +x side:
                    // (0,0,1)×(1,0,0) = (0,1,0), which is positive, so the side is Right.
                    float crossResult = Vector3.Cross(cd.transform.forward, T2Vec).y;//拖拽柜体在墙法向量左或者右.

                    AttachDirection goLeft = AttachDirection.None;
                    AttachDirection ischeckthirdtime = AttachDirection.None;

                    if (crossResult < 0)
                    {
                        goLeft = AttachDirection.Left;
                    }
                    else
                    {
                        goLeft = AttachDirection.Right;
                    }

                    int wallMask = 1 << LayerMask.NameToLayer("WallLayer");//地图mask
                    #region 判断靠 左或者右 应该靠非边界侧面墙
                    // For neighbours whose name contains either corner substring, a wall within
                    // the neighbour's scaled half width plus 0.1, on either side, sets
                    // ischeckthirdtime to Forward.
                    if (cd.name.Contains("转角") || cd.name.Contains("切角"))
                    {
                        RaycastHit tnxx, tnyy;
                        float otxdis = 0f;
                        if (Physics.Raycast(cd.transform.position, cd.transform.right, out tnyy, float.PositiveInfinity, wallMask))
                        {
                            otxdis = Vector3.Distance(tnyy.point, cd.transform.position);
                            if (otxdis < cScale.x * 0.5f * collideBc.size.x + 0.1f)
                            {
                                ischeckthirdtime = AttachDirection.Forward;
                            }
                        }
                        if (Physics.Raycast(cd.transform.position, -cd.transform.right, out tnxx, float.PositiveInfinity, wallMask))
                        {
                            otxdis = Vector3.Distance(tnxx.point, cd.transform.position);
                            if (otxdis < cScale.x * 0.5f * collideBc.size.x + 0.1f)
                            {
                                ischeckthirdtime = AttachDirection.Forward;
                            }
                        }
                    }
                    #endregion
                    // A horizontal dragDir captures mousePos once per gesture, gated by
                    // isRelocalMouse, and is then cleared.
                    if (dragDir == Vector3.right || dragDir == Vector3.left)
                    {
                        if (isRelocalMouse)
                        {
                            mousePos = Input.mousePosition;
                            isRelocalMouse = false;
                            cabinetIsDraging = false;
                        }
                        dragDir = Vector3.zero;
                    }
                    RaycastHit hitOut;
                    float lrDis = 0;
                    // hitPos is the neighbour's collider centre, moved to the dragged cabinet's
                    // current height.
                    hitPos.y = dragObj.transform.position.y;
                    if (goLeft == AttachDirection.Left)
                    {
                        if (Physics.Raycast(collideObj.transform.position, -collideObj.transform.right, out hitOut, float.PositiveInfinity, wallMask))
                        {
                            lrDis = Vector3.Distance(hitOut.point, collideObj.transform.position);
                            // The cabinet goes beside the neighbour only if the wall on that side
                            // is farther away than the neighbour's half width plus the dragged
                            // cabinet's full width; otherwise it is placed on the other side.
                            // Example: neighbour half width 0.4 and dragged half width 0.3, both
                            // unscaled. The wall must be beyond 1.0, and the centre is then put
                            // 0.7 from hitPos. If the ray misses, no side move happens.
                            if (lrDis > collideBc.size.x * 0.5f * cScale.x + drag_hsize.x * 2 * drag_scale.x)
                            {
                                dragObj.transform.position = hitPos - collideObj.transform.right * (collideBc.size.x * cScale.x * 0.5f + drag_hsize.x * drag_scale.x);
                            }
                            else
                            {
                                if (ischeckthirdtime == AttachDirection.Left)
                                {
                                    dragObj.transform.rotation = values;
                                    dragObj.transform.position = hitPos + collideObj.transform.forward * (collideBc.size.z * cScale.z * 0.5f + drag_hsize.x * drag_scale.x);
                                }
                                else
                                {
                                    dragObj.transform.position = hitPos + collideObj.transform.right * (collideBc.size.x * cScale.x * 0.5f + drag_hsize.x * drag_scale.x);
                                }
                            }
                        }

                    }
                    else if (goLeft == AttachDirection.Right)
                    {
                        if (Physics.Raycast(collideObj.transform.position, collideObj.transform.right, out hitOut, float.PositiveInfinity, wallMask))
                        {
                            lrDis = Vector3.Distance(hitOut.point, collideObj.transform.position);
                            if (lrDis > collideBc.size.x * 0.5f * cScale.x + drag_hsize.x * 2 * drag_scale.x)
                            {
                                dragObj.transform.position = hitPos + collideObj.transform.right * (collideBc.size.x * cScale.x * 0.5f + drag_hsize.x * drag_scale.x);
                            }
                            else
                            {
                                if (ischeckthirdtime == AttachDirection.Left)
                                {
                                    dragObj.transform.rotation = values;
                                    dragObj.transform.position = hitPos + collideObj.transform.forward * (collideBc.size.z * cScale.z * 0.5f + drag_hsize.x * drag_scale.x);
                                }
                                else
                                {
                                    dragObj.transform.position = hitPos - collideObj.transform.right * (collideBc.size.x * cScale.x * 0.5f + drag_hsize.x * drag_scale.x);
                                }
                            }

                        }

                    }

                    ///吸附顶板
                    if (dragObj.name.Contains("Ceil"))
                    {
                        // For a cabinet whose name contains Ceil, next to a neighbour on layer 17
                        // or 18, height is rebuilt from y 0. It rises along the neighbour's up by
                        // the neighbour's full height plus the dragged half height.
                        if (collideObj.layer == 17 || collideObj.layer == 18)
                        {
                            Vector3 pos = dragObj.transform.position; pos.y = 0;
                            dragObj.transform.position = pos + collideObj.transform.up * (collideBc.size.y * cScale.y + drag_hsize.y * drag_scale.y);
                        }
                    }
                    // The back-wall search distance is the larger of the two boxes' unscaled half
                    // depths.
                    float d = Mathf.Max(collideBc.size.z * 0.5f, drag_hsize.z);
                    AlignWithWall(dragObj, collideBc, drag_hsize, drag_scale, d, wallMask);
                    isSphereAttach = false;
                    #endregion

                }
            }
            #endregion

            #endregion
        }

        /// <summary>
        /// 自动靠墙走向。
        /// </summary>
        /// <param name="dragObj"></param>
        /// <param name="colBoxcdr"></param>
        /// <param name="drag_hsize"></param>
        /// <param name="drag_scale"></param>
        /// <param name="distance"></param>
        /// <param name="layer2"></param>
        private static void AlignWithWall(GameObject dragObj, BoxCollider colBoxcdr, Vector3 drag_hsize, Vector3 drag_scale, float distance, int layer2)
        {
            // Casts back from the pivot up to distance + 0.05. On a hit it sets the back face
            // against the wall. For Frame boxes the offset also includes half the scaled floor
            // trim depth, through frontTmpZ.
            RaycastHit hitN;
            if (Physics.Raycast(dragObj.transform.position, -dragObj.transform.forward, out hitN, distance + 0.05f, layer2))
            {
                float topTmpY = 0.0f;
                float frontTmpZ = 0.0f;
                BoxData bd = ClosetTools.GetData(dragObj);
                if(bd.type == BoxType.Frame)
                {
                    SetFrameTopAndFloorValue(dragObj);
                    Vector3 dragObjectScale = drag_scale;
                    topTmpY = drag_hsize.y * drag_scale.y + top_size.y * top_scale.y * 0.5f * dragObjectScale.y;
                    frontTmpZ = drag_hsize.z * drag_scale.z + floor_size.z * floor_scale.z * 0.5f * dragObjectScale.z;
                }
                if (bd.type == BoxType.Frame)
                {
                    dragObj.transform.position = hitN.point + dragObj.transform.forward * frontTmpZ;
                }
                else
                {
                    dragObj.transform.position = hitN.point + dragObj.transform.forward * (drag_hsize.z * drag_scale.z);
                }
            }
        }
        /// <summary>
        /// 自动靠墙走向。墙面是一个射线
        /// args:不能拆接，因为拆体并不方箱吸附
        /// </summary>
        /// <param name="dragObj"></param>
        /// <param name="drag_objhsize"></param>
        /// <param name="distance"></param>
        /// <param name="layer"></param>
        private static void AlignWithWall(GameObject dragObj, Vector3 drag_objhsize, float distance, int layer)
        {
            // This overload takes an already scaled half size. It snaps to the back wall, then
            // resets y to half the height plus the off-ground height.
            RaycastHit hitN;
            Vector3 posit = Vector3.zero;
            if (Physics.Raycast(dragObj.transform.position, -dragObj.transform.forward, out hitN, distance + 0.05f, layer))
            {
                dragObj.transform.position = hitN.point + dragObj.transform.forward * drag_objhsize.z;
                posit = dragObj.transform.position;
                posit.y = drag_objhsize.y + CabinetData.GetOffground(dragObj.name) / 1000f;
                dragObj.transform.position = posit;
            }
        }

        /// <summary>
        /// Reads the two trim children's collider size and localScale into the static cache. A
        /// missing child keeps whatever an earlier call stored.
        /// </summary>
        private static void SetFrameTopAndFloorValue(GameObject dragObj)
        {
            top = dragObj.transform.Find("dingfengban-qian");
            floor = dragObj.transform.Find("difengban");
            if (top != null)
            {
                top_bc = top.GetComponent<BoxCollider>();
                top_scale = top.localScale;
                top_size = top_bc.size;
            }
            if (floor != null)
            {
                floor_bc = floor.GetComponent<BoxCollider>();
                floor_scale = floor.localScale;
                floor_size = floor_bc.size;
            }
        }

        /// <summary>
        /// 根据基准点创建物体，解决旋转带来的问题
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="origin"></param>
        /// <param name="size"></param>
        private static void InitMgr(GameObject obj, Vector3 origin, Vector3 size)
        {
            // The five markers are placed along world axes from origin and size: a0 at +z half
            // size, a1 at −z, a2 at −x, a3 at +x, and a4 at the centre. Example: origin (0,0,0)
            // with size (2,1,1) gives a2 at (−1,0,0) and a0 at (0,0,0.5).
            if (obj.transform.Find("a0") == null)
            {
                for (int i = 0; i < 5; i++)
                {
                    // SetParent keeps each marker's world pose, so markers start with world
                    // identity rotation and then turn with obj. a4's forward and right are the
                    // directions AttachCtr casts along.
                    GameObject go = new GameObject("a" + i);
                    go.transform.SetParent(obj.transform);
                    // Each created marker is also appended to the static list.
                    list.Add(go);
                }
                var _a0 = obj.transform.Find("a0").gameObject;
                var _a1 = obj.transform.Find("a1").gameObject;
                var _a2 = obj.transform.Find("a2").gameObject;
                var _a3 = obj.transform.Find("a3").gameObject;
                var _a4 = obj.transform.Find("a4").gameObject;
                Vector3 v0 = new Vector3(origin.x, origin.y, origin.z + size.z / 2);
                Vector3 v1 = new Vector3(origin.x, origin.y, origin.z - size.z / 2);
                Vector3 v2 = new Vector3(origin.x - size.x / 2, origin.y, origin.z);
                Vector3 v3 = new Vector3(origin.x + size.x / 2, origin.y, origin.z);
                _a0.transform.position = v0;//a0

                _a1.transform.position = v1;//a1

                _a2.transform.position = v2;//a2
                _a3.transform.position = v3;//a3

                _a4.transform.position = origin;
            }
        }

        /// <summary>
        /// Call this every frame while dragging. It classifies the drag as right, left or neither
        /// from the mouse offset since the press.
        /// </summary>
        public static Vector3 GetInputDirection()
        {
            /// 根据鼠标拖拽方向来判断该进行垂直拖拽还是左右滑动
            if (Input.GetMouseButtonDown(0))
            {
                isRelocalMouse = true;
                cabinetIsDraging = false;
                mousePos = Input.mousePosition;
            }
            if (Input.GetMouseButton(0))
            {
                var direction = (Input.mousePosition - mousePos);
                // Offsets of 70 pixels or less give zero. Beyond that, the angle to screen right
                // decides: up to 45° gives right, 135° or more gives left, and anything in between
                // keeps the previous value. Example: an offset of (100, 20) is about 102 pixels at
                // about 11°, so the result is right.
                if (direction.magnitude > 70)
                {
                    var v = Mathf.Acos(Vector3.Dot(direction.normalized, Vector2.right)) * Mathf.Rad2Deg;
                    if (v <= 45)
                    {
                        mouseMoveDir = Vector3.right;
                    }
                    else if (v >= 135)
                    {
                        mouseMoveDir = Vector3.left;
                    }

                    cabinetIsDraging = true;
                    // mousePos is not reset here, so every later frame of the same press is
                    // measured from the press point again.
                    isRelocalMouse = true;
                }
                else
                {
                    mouseMoveDir = Vector3.zero;
                }
            }
            return mouseMoveDir;
        }
        /// <summary>
        /// 通过计算旋转角度来改变拖拽柜体的旋转值吸附墙角
        /// </summary>
        /// <param name="hit"></param>
        /// <param name="obj"></param>
        /// <param name="forward"></param>
        /// <param name="bl"></param>
        public static void SetAnagle(RaycastHit hit, GameObject obj, Vector3 forward, bool bl)
        {
            // With bl true, the rotation is left unchanged.
            if (bl)
            {
                return;
            }
            Vector3 normal = hit.normal;
            // Adds the unsigned angle between the hit normal and forward to the current yaw. The
            // sign comes from ShareFunction.AngleDir, taken about the camera's up.
            float dAngle = Vector3.Angle(normal, forward);
            float leftOrRight = ShareFunction.AngleDir(normal, forward, Camera.main.transform.up);
            obj.transform.rotation = Quaternion.Euler(obj.transform.rotation.x, obj.transform.eulerAngles.y + dAngle * leftOrRight, obj.transform.rotation.z);
        }
        #endregion
    }
}
