/*
 * Resizes and places the selected structure object (JieGouDrag.lastEelecObj) from eight top-face
 * handles named "0" to "7". It also moves a target object to a typed distance from whatever a ray
 * from one of its faces hits. OnDrag turns the mouse into a point on a horizontal plane and limits
 * it to an axis or a diagonal. It then passes that point, with the opposite handle, to SetScale,
 * which sets the scale and centres the object between the two. InputValue casts from a face point
 * built by GetPos and lets KeyCtrPos place that face, but only while keyModel is enter. The up and
 * down cases also store and broadcast the height off the floor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Linq;

public class JieGouRayline
{
    public enum KeyModel { enter, canle }

    /// <summary>
    /// Objects that CleanData destroys and clears.
    /// </summary>
    public static List<GameObject> dragList = new List<GameObject>();

    /// <summary>
    /// enter arms KeyCtrPos for exactly one move; it drops back to canle after each use, including
    /// on empty input.
    /// </summary>
    public static KeyModel keyModel = KeyModel.canle;

    private static Dictionary<string, int> wb;
    static Action action;

    /// <summary>
    /// Passes null to OperateTool.UpdateTool; MBaseEvent.VisibleCtr calls this when switching
    /// between tools.
    /// </summary>
    public static void InitMgr(bool bl)
    {
        OperateTool.UpdateTool(null);

    }

    public static void OnDrag(GameObject obj)
    {
      

        if (obj.name.Contains("rotation"))
        {
            return;
        }
        if (!obj || !JieGouDrag.lastEelecObj)
        {
            return;
        }
        // Depth 100 only picks a point along the mouse ray; the y is then replaced by the object's
        // pivot height, so dragging happens in a horizontal plane through the object.
        Vector3 worldPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 100);
        //计算此屏幕坐标对应的世界坐标
        worldPosition = Camera.main.ScreenToWorldPoint(worldPosition);
        worldPosition.y = JieGouDrag.lastEelecObj.transform.position.y;
        // Local coordinates let the edge handles keep just the component along the object's own z
        // or x axis.
        Vector3 endPointVector = JieGouDrag.lastEelecObj.transform.InverseTransformPoint(worldPosition);


        float db0 = 0;
        float db1 = 0;





        // Edge handles 1 and 5 slide along local z, and 3 and 7 along local x; the other
        // components are zeroed, so the point lies on that axis through the pivot.
        if (obj.name == "1" || obj.name == "3" || obj.name == "5" || obj.name == "7")
        {
            switch (obj.name)
            {
                case "1":
                    endPointVector = new Vector3(0, 0, endPointVector.z);

                    break;
                case "3":
                    endPointVector = new Vector3(endPointVector.x, 0, 0);

                    break;
                case "5":
                    endPointVector = new Vector3(0, 0, endPointVector.z);

                    break;
                case "7":
                    endPointVector = new Vector3(endPointVector.x, 0, 0);

                    break;
            }
            worldPosition = JieGouDrag.lastEelecObj.transform.TransformPoint(endPointVector);
        }
        else if (obj.name == "0" || obj.name == "2" || obj.name == "4" || obj.name == "6")
        {



            // Top-face corners, where 0 and 4 are opposite, as are 2 and 6.
            Vector3 pos0 = mGetWorldPos(0);


            Vector3 pos4 = mGetWorldPos(4);

            Vector3 pos2 = mGetWorldPos(2);


            Vector3 pos6 = mGetWorldPos(6);



            float p02 = Vector3.Distance(pos0, pos2);

            float p06 = Vector3.Distance(pos0, pos6);
            float p04 = Vector3.Distance(pos0, pos4);

            // 0–2 runs along local x and 0–6 along local z, so db0 is width over diagonal and db1
            // is depth over diagonal. SetScale uses them to split a new diagonal while keeping the
            // footprint's proportions; e.g. a 3 by 4 footprint gives 0.6 and 0.8.
            db0 = p02 / p04;
            db1 = p06 / p04;

            if (obj.name == "0" || obj.name == "4")
            {
                // Projects the mouse point onto the diagonal through corners 0 and 4 in the xz
                // plane.
                Vector3 dir = pos0 - pos4;
                dir.y = 0;
                Vector3 m = pos4 + Vector3.Project(worldPosition - pos4, dir);
                worldPosition = new Vector3(m.x, worldPosition.y, m.z);


            }
            else if (obj.name == "2" || obj.name == "6")
            {
                // Same projection onto the other diagonal, through corners 2 and 6.
                Vector3 dir = pos2 - pos6;
                dir.y = 0;
                Vector3 m = pos6 + Vector3.Project(worldPosition - pos6, dir);
                worldPosition = new Vector3(m.x, worldPosition.y, m.z);

            }

        }

        // Each handle is paired with the handle four indices away, which becomes the fixed anchor;
        // edge handles rescale one axis, and corners scale both axes together ("dengbi").
        switch (obj.name)
        {
            case "1":
                SetScale("5", worldPosition, "forward", db0, db1);
                break;
            case "3":
                SetScale("7", worldPosition, "right", db0, db1);
                break;
            case "5":
                SetScale("1", worldPosition, "forward", db0, db1);
                break;
            case "7":
                SetScale("3", worldPosition, "right", db0, db1);
                break;
            case "0":
                SetScale("4", worldPosition, "dengbi", db0, db1);
                break;
            case "2":
                SetScale("6", worldPosition, "dengbi", db0, db1);
                break;
            case "4":
                SetScale("0", worldPosition, "dengbi", db0, db1);
                break;
            case "6":
                SetScale("2", worldPosition, "dengbi", db0, db1);
                break;
        }
    }

    /// <summary>
    /// Returns handle i in world space on the collider's top face, with even indices at corners and
    /// odd indices at edge midpoints. In local terms they run 0 (-x,+z), 1 (+z), 2 (+x,+z), 3 (+x),
    /// 4 (+x,-z), 5 (-z), 6 (-x,-z), 7 (-x), so i and i+4 face each other. Any other index returns
    /// Vector3.zero.
    /// </summary>
    private static Vector3 mGetWorldPos(int i)
    {


        Vector3 pos = Vector3.zero;
        Vector3 center = JieGouDrag.lastEelecObj.GetComponent<BoxCollider>().center;
        // Half extents, so the centre plus or minus size reaches the collider faces.
        Vector3 size = JieGouDrag.lastEelecObj.GetComponent<BoxCollider>().size / 2;
        switch (i)
        {
            case 0:
                pos = JieGouDrag.lastEelecObj.transform.TransformPoint(new Vector3(center.x - size.x, center.y + size.y, center.z + size.z ));

                break;
            case 4:
                pos = JieGouDrag.lastEelecObj.transform.TransformPoint(new Vector3(center.x + size.x, center.y + size.y, center.z - size.z ));

                break;
            case 2:
                pos = JieGouDrag.lastEelecObj.transform.TransformPoint(new Vector3(center.x + size.x, center.y + size.y, center.z + size.z ));

                break;
            case 6:
                pos = JieGouDrag.lastEelecObj.transform.TransformPoint(new Vector3(center.x - size.x, center.y + size.y, center.z - size.z ));

                break;

            case 1:
                 pos = JieGouDrag.lastEelecObj.transform.TransformPoint(new Vector3(center.x, center.y + size.y, center.z + size.z));

                break;
            case 3:
                pos = JieGouDrag.lastEelecObj.transform.TransformPoint(new Vector3(center.x + size.x, center.y + size.y, center.z));
                break;
            case 5:
                pos = JieGouDrag.lastEelecObj.transform.TransformPoint(new Vector3(center.x, center.y + size.y, center.z - size.z ));


                break;
            case 7:
                pos = JieGouDrag.lastEelecObj.transform.TransformPoint(new Vector3(center.x - size.x, center.y + size.y, center.z));

              
                break;
        }
        return pos;
    }


    static void SetScale(string name, Vector3 pos,string driction,float db0,float db1)
    {


        Vector3 scale = JieGouDrag.lastEelecObj.transform.localScale;

        // The opposite handle is the anchor; its y is matched to pos, so d is a horizontal
        // distance.
        Vector3 p2 = mGetWorldPos(int.Parse(name));
        p2.y = pos.y;

        float d = Vector3.Distance(pos, p2);
        // The midpoint becomes the new pivot, which leaves the anchor in place when the collider
        // is centred on the pivot. Its y stays at the object's height passed in from OnDrag.
        Vector3 middle = ( pos +  p2) /2;
        Vector3 size = JieGouDrag.lastEelecObj.GetComponent<BoxCollider>().size;

        switch (driction)
        {
            case "forward":
                // Dividing by the unscaled collider size gives the scale that makes the local
                // depth equal d; e.g. size.z 2 and d 3 give scale.z 1.5.
                scale = new Vector3(scale.x, scale.y, d / size.z);

                break;
            case "right":
                scale = new Vector3(d / size.x, scale.y, scale.z);
                break;
            case "dengbi":
                float p1 = Vector3.Distance(pos, p2);
                   
                // Here d is the corner-to-corner diagonal, split into width and depth with the
                // OnDrag ratios. For example, db0 0.6, db1 0.8 and a diagonal of 10 give a width
                // of 6 and a depth of 8 before dividing by the collider size.
                scale = new Vector3(db0*p1/size.x, scale.y, db1 * p1 / size.z);
               
                break;

        }
        JieGouDrag.lastEelecObj.transform.localScale = scale;
        JieGouDrag.lastEelecObj.transform.position = middle;

        OperateTool.UpdateTool(JieGouDrag.lastEelecObj.transform);
    }



    /// <summary>
    /// 在家里2D和3D设置的显示
    /// </summary>
    public static void ViewModeChange(string str)
    {
        if (str == "2D")
        {
            MBaseEvent.Instane.mVisibleCtr(MEventType.EngineType.NONE, false);
        }
        else
        {
            MBaseEvent.Instane.mVisibleCtr(MEventType.EngineType.NONE, false);
            // Leaving 2D also drops the structure selection, so OnDrag returns early until a new
            // object is chosen.
            JieGouDrag.lastEelecObj = null;
        }
    }

    /// <summary>
    /// 通过输入框输入值
    /// </summary>
    public static void InputValue(string str, string name,
        StrokeMgr.CabinetType cabinetType, StrokeMgr.DrawLineWay dlWay)
    {


        // Moves MergeDrag.targetObject so that the face named by name sits str thousandths of a
        // unit from the first surface hit in that direction.
        GameObject obj = MergeDrag.targetObject; 


        // startArr holds six world points in the order forward, right, back, left, up, down; each
        // case casts from its own index along the matching object axis.
        Vector3[] startArr = GetPos(cabinetType,dlWay, obj);


        switch (name)
        {
            case "forward":
                RaycastHit hit;

                // Only the forward ray is limited to WallLayer; the other directions stop at the
                // first collider of any layer.
                if (Physics.Raycast(startArr[0], obj.transform.forward, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("WallLayer")))
                {
                    KeyCtrPos(str, hit.normal, hit.point, startArr[0], 0, cabinetType, dlWay, obj);
                }
                break;
            case "right":

                if (Physics.Raycast(startArr[1], obj.transform.right, out hit, Mathf.Infinity))
                {
                    KeyCtrPos(str, hit.normal, hit.point, startArr[1], 1, cabinetType, dlWay, obj);
                }
                break;
            case "back":

                if (Physics.Raycast(startArr[2], -obj.transform.forward
                    , out hit, Mathf.Infinity))
                {
                    KeyCtrPos(str, hit.normal, hit.point, startArr[2], 2, cabinetType, dlWay, obj);
                }
                break;
            case "left":

                if (Physics.Raycast(startArr[3], -obj.transform.right
                    , out hit, Mathf.Infinity))
                {
                    KeyCtrPos(str, hit.normal, hit.point, startArr[3], 3, cabinetType, dlWay, obj);
                }
                break;
            case "up":

             
                if (Physics.Raycast(startArr[4], obj.transform.up
                    , out hit, Mathf.Infinity))
                {
                    KeyCtrPos(str, hit.normal, hit.point, startArr[4], 4, cabinetType, dlWay, obj);

                    // The height off the floor is measured from the bottom point (index 5),
                    // recomputed after the move, down to the floor hit. It is converted to
                    // thousandths and truncated, and stays 0 unless a FLOOR-tagged collider is
                    // hit. The downward ray starts from the top point taken before the move.
                    int offGround = 0;
                    if (Physics.Raycast(startArr[4], -obj.transform.up, out hit, Mathf.Infinity, 1<<LayerMask.NameToLayer("FloorLayer")))
                    {

                        if (hit.collider.tag == "FLOOR")
                        {
                            Vector3[] posArr = GetPos(cabinetType, dlWay, obj);
                            

                            offGround = (int)(Vector3.Distance(posArr[5], hit.point)*1000);
                        }
                    }

                    // The height is stored on the cabinet record when one exists and on
                    // ClosetScale, then broadcast as an OnOffground message.
                    if (CabinetData.CabinetObjsDic.ContainsKey(obj.name))
                    {
                        CabinetData.CabinetObjsDic[obj.name].offground = offGround;
                    }


                    ClosetScale.offGround = offGround;
                    MessageInterface<MessageDef.OnOffground>.Dispatch(new MessageDef.OnOffground()
                    {

                        offground = offGround
                    });


                }
                break;
            case "down":

                if (Physics.Raycast(startArr[5], -obj.transform.up
                    , out hit, Mathf.Infinity))
                {
                    KeyCtrPos(str, hit.normal, hit.point, startArr[5], 5, cabinetType, dlWay, obj);
                                     
                    // For a downward move, the typed distance is itself the height off the floor.
                    int offGround = int.Parse(str);

                    if (CabinetData.CabinetObjsDic.ContainsKey(obj.name))
                    {
                        CabinetData.CabinetObjsDic[obj.name].offground = offGround;
                    }



                    ClosetScale.offGround = offGround;
                    MessageInterface<MessageDef.OnOffground>.Dispatch(new MessageDef.OnOffground()
                    {
                       
                        offground = offGround
                    });

                    
                }
                break;
        }
    }


    /// <summary>
    /// 获取6个位置
    /// </summary>
    static Vector3[] GetPos(StrokeMgr.CabinetType cbType,StrokeMgr.DrawLineWay dlWay, GameObject currObj)
    {
        // Builds six local points from the collider's half size around its centre and returns them
        // in world space. The default cabinet type fills only the side-face centres: 0 is +z, 1 is
        // +x, 2 is -z and 3 is -x. HOME_CUSTOMIZATION fills 1 to 5 with face centres for Edge and
        // with corners for Vertex. Points left unset stay at the local origin and come back as the
        // pivot.
        GameObject targetObj = currObj;
        Vector3 center = targetObj.GetComponent<BoxCollider>().bounds.center;
        Vector3 size = targetObj.GetComponent<BoxCollider>().size / 2;
        // bounds.center is in world space, so it is brought back into local space to combine with
        // the local half size.
        center = targetObj.transform.InverseTransformPoint(center);
        Vector3 point0 = Vector3.zero, point1 = Vector3.zero, point2 = Vector3.zero, 
            point3 = Vector3.zero, point4 = Vector3.zero, point5 = Vector3.zero;
        if (cbType == default(StrokeMgr.CabinetType))
        {
            point0 = new Vector3(center.x, center.y, center.z + size.z);
            point1 = new Vector3(center.x + size.x, center.y, center.z);
            point2 = new Vector3(center.x, center.y, center.z - size.z);
            point3 = new Vector3(center.x - size.x, center.y, center.z);
           
        }
        else if (StrokeMgr.CabinetType.HOME_CUSTOMIZATION == cbType
           )
        {
            if (dlWay == StrokeMgr.DrawLineWay.Edge)
            {
                point1 = new Vector3(center.x + size.x, center.y, center.z);
                point2 = new Vector3(center.x, center.y, center.z - size.z);
                point3 = new Vector3(center.x - size.x, center.y, center.z);
                point4 = new Vector3(center.x, center.y + size.y, center.z);
                point5 = new Vector3(center.x, center.y - size.y, center.z);
            }
            else if (dlWay == StrokeMgr.DrawLineWay.Vertex )
            {
                point1 = new Vector3(center.x + size.x, center.y + size.y, center.z + size.z);
                point2 = new Vector3(center.x + size.x, center.y + size.y, center.z - size.z);
                point3 = new Vector3(center.x - size.x, center.y + size.y, center.z + size.z);
                point4 = new Vector3(center.x + size.x, center.y + size.y, center.z + size.z);
                point5 = new Vector3(center.x + size.x, center.y - size.y, center.z + size.z);
            }
        }
        point0 = targetObj.transform.TransformPoint(point0);
        point1 = targetObj.transform.TransformPoint(point1);
        point2 = targetObj.transform.TransformPoint(point2);
        point3 = targetObj.transform.TransformPoint(point3);
        point4 = targetObj.transform.TransformPoint(point4);
        point5 = targetObj.transform.TransformPoint(point5);

        return new Vector3[] { point0, point1, point2, point3, point4, point5 };
    }

   /// <summary>
   /// Places face point id at v/1000 units from hitPoint along the normal. The pivot goes there
   /// first, GetPos finds where the face point landed, and 2*pivot - face shifts the pivot back by
   /// that offset. For example, a hit at x 5 with normal (-1,0,0) and input 100 gives 4.9; with the
   /// face 0.3 past the pivot, the pivot ends at 4.6 and the face at 4.9.
   /// </summary>
   static void KeyCtrPos(string str, Vector3 noraml, Vector3 hitPoint, Vector3 start, int id,
       StrokeMgr.CabinetType cabinetType, StrokeMgr.DrawLineWay dlWay, GameObject cuObj)
    {
        if (keyModel == KeyModel.enter)
        {
            GameObject obj = cuObj;
            // Empty input disarms without moving.
            if (str == null || str.Length == 0)
            {
                keyModel = KeyModel.canle;
                return;
            }

            keyModel = KeyModel.canle;
            // float.Parse throws FormatException on non-numeric text, after keyModel has already
            // been reset.
            float v = float.Parse(str);

            Vector3 inputPos = hitPoint + (v / 1000) * noraml.normalized;

            obj.transform.position = inputPos;


            Vector3[] wallPosArr = GetPos(cabinetType, dlWay, cuObj);


            Vector3 point = obj.transform.position * 2 - wallPosArr[id];

            obj.transform.position = point;


            if (EnumList.payProject == default(EnumList.PayProjec))
            {
                OperateTool.UpdateTool(obj.transform);
            }

        }
    }

    /// <summary>
    /// Destroys and clears dragList, then unsubscribes itself from SystemEvt.CleanData, so one
    /// subscription triggers it once.
    /// </summary>
    static void CleanData()
    {
        for (int i = 0; i < dragList.Count; i++)
        {
            UnityEngine.Object.Destroy(dragList[i]);
        }
        dragList.Clear();

        CommonUtils.SetLog("数据被清空了++" + dragList.Count);

        SystemEvt.CleanData -= CleanData;
    }

}
