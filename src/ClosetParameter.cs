/*
 * Reshapes the child boards of a cabinet model in Unity and gathers the parameter set for the
 * selected cabinet. TopBeamCabinetCornerHandle changes one board by a delta through
 * AdjustLongitudinalBoard or AdjustTransverseBoard. It then resizes and moves neighbouring
 * children, found by fixed names, so they keep meeting at shared edges, and finally rebuilds the
 * notched mesh of child Box652 from the resulting board sizes. CornerCutawayCabinetHandle picks
 * one named child and hands it to the adjuster chosen by AdjustBoard. RefreshFrameParameter reads
 * the selected cabinet's stored attributes and copies the subset that fits its side state, or
 * builds defaults, into a new ParaAttr. Sizes are computed as BoxCollider size times scale, and
 * placement is done along the cabinet's own right and up axes.
 */
using MessageDef;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Has only static methods and no fields, so each call works on the GameObjects passed in or on the
/// current selection.
/// </summary>
public class ClosetParameter
{
    /// <summary>
    /// Applies a size change of fix to one top board of obj and refits its neighbours. When
    /// isLgdAdj is true, Box661 grows in height and Box662 and Object095 follow vertically.
    /// Otherwise Box662 grows in width and Box661 and Box660 follow horizontally. Both paths end by
    /// handing Box661's collider and scale plus Box662's size and scale to ReRendererMesh, so
    /// Box652's cut-out follows the new boards.
    /// </summary>
    public static void TopBeamCabinetCornerHandle(GameObject obj, bool isLgdAdj, float fix)
    {
        Vector3 tsboard_scale = Vector3.one;
        Vector3 tsboard_size = Vector3.one;
        Vector3 lgboard_scale = Vector3.one;
        BoxCollider lgboard_bc = null;
        Vector3 obj_scale = Vector3.one;
        Vector3 pos = Vector3.one;
        // Scale of obj combined with its direct parent's local scale only; every length below is
        // collider size times the child's scale times this value.
        Vector3 obj_scale_clone = obj.transform.localScale;
        if (obj.transform.parent != null)
        {
            obj_scale_clone.x = obj_scale_clone.x * obj.transform.parent.localScale.x;
            obj_scale_clone.y = obj_scale_clone.y * obj.transform.parent.localScale.y;
            obj_scale_clone.z = obj_scale_clone.z * obj.transform.parent.localScale.z;
        }
        BoxCollider obj_bc = obj.GetComponent<BoxCollider>();
        // Full width of obj along its right axis in those units; for example scale 2 and collider
        // size 1.5 give 3.
        float obj_width = obj_scale_clone.x * obj_bc.size.x;
        float leftCornerPLBoardWidth = 0f;
        float y_left = 0;
        float y_right = 0;
        float x_left = 0;
        if (isLgdAdj)
        {
            // Box661 is resized first, so the scale read back on the next lines already includes
            // fix.
            lgboard_bc = AdjustLongitudinalBoard(fix, obj, obj_scale_clone, obj_bc);
            GameObject lgboard = lgboard_bc.gameObject;
            lgboard_scale = lgboard.transform.localScale;
            // This pass only measures Box662's height, so the next pass has y_left even when
            // Object095 comes before Box662 in child order.
            foreach (Transform t in obj.transform)
            {
                if (t.name == "Box662")
                {
                    BoxCollider tsboard_bc = t.GetComponent<BoxCollider>();
                    y_left = tsboard_bc.size.y * t.localScale.y * obj_scale_clone.y;
                }
            }
            // This pass moves the boards, using Box661's height as just adjusted.
            foreach (Transform t in obj.transform)
            {
                if (t.name == "Box662")//作为左右基准的标准板是现行的左右定位板
                {
                    BoxCollider tsboard_bc = t.GetComponent<BoxCollider>();
                    // Puts Box662's centre at obj's top minus Box661's height plus half of
                    // Box662's own height, so Box662's bottom face lines up with Box661's lower
                    // edge; x and z stay where they were.
                    pos = obj.transform.position + obj.transform.up * (obj_scale_clone.y * obj_bc.size.y * 0.5f - lgboard_bc.size.y * lgboard_scale.y * obj_scale_clone.y +
                                t.localScale.y * tsboard_bc.size.y * obj_scale_clone.y * 0.5f);
                    pos.x = t.position.x;
                    pos.z = t.position.z;
                    t.position = pos;
                    // Box662's scale is not changed in this branch; it is kept only to pass on to
                    // ReRendererMesh.
                    tsboard_scale = t.localScale;
                    tsboard_size = tsboard_bc.size;

                }
                if (t.name == "Object095")
                {
                    BoxCollider lgboardbc = t.GetComponent<BoxCollider>();
                    obj_scale = t.localScale;
                    // Object095's height becomes obj's height minus Box661's height plus Box662's
                    // height, turned back into scale by dividing by collider size and obj scale;
                    // with height 2, Box661 at 0.2 and Box662 at 0.05 it becomes 1.85.
                    obj_scale.y = (obj_scale_clone.y * obj_bc.size.y - lgboard_scale.y * lgboard_bc.size.y * obj_scale_clone.y + y_left) / (lgboardbc.size.y * obj_scale_clone.y);
                    t.localScale = obj_scale;
                    pos = t.position;
                    // Drops Object095 so its bottom sits on obj's bottom; with the height set
                    // above, its top then reaches the top of Box662.
                    pos = obj.transform.position - obj.transform.up * (obj_scale_clone.y * obj_bc.size.y * 0.5f - t.localScale.y * lgboardbc.size.y * 0.5f * obj_scale_clone.y);
                    pos.x = t.position.x;
                    pos.z = t.position.z;
                    t.position = pos;
                }
            }
        }
        else
        {
            // Box662 is widened first; its clamped scale is read back below and used for both
            // Box661's offset and Box660's width.
            BoxCollider tsboard_bc = AdjustTransverseBoard(fix, obj, obj_scale_clone, obj_bc);
            GameObject tsboard = tsboard_bc.gameObject;
            Vector3 tsboard_scale_clone = tsboard.transform.localScale;
            tsboard_scale = tsboard_scale_clone;
            tsboard_size = tsboard_bc.size;
            // Measures Object095's and Box661's widths before anything moves, so the next pass
            // does not depend on child order.
            foreach (Transform t in obj.transform)
            {
                if (t.name == "Object095")
                {
                    BoxCollider lgdboard_bc = t.GetComponent<BoxCollider>();
                    y_right = lgdboard_bc.size.x * t.localScale.x * obj_scale_clone.x;
                }
                if (t.name == "Box661")
                {
                    BoxCollider upboard_bc = t.GetComponent<BoxCollider>();
                    x_left = upboard_bc.size.x * t.localScale.x * obj_scale_clone.x;
                }
            }
            foreach (Transform t in obj.transform)
            {
                if (t.name == "Box661")
                {
                    BoxCollider uboard_bc = t.GetComponent<BoxCollider>();
                    float x_uboard = t.localScale.x * uboard_bc.size.x * obj_scale_clone.x;

                    // Places Box661's centre at half of obj's width minus one and a half of its
                    // own widths minus Box662's width, from obj's centre along the right axis;
                    // only y is restored afterwards, so x and z both come from this offset.
                    pos = obj.transform.position + obj.transform.right * (obj_width * 0.5f - x_uboard*1.5f - tsboard_scale.x * tsboard_bc.size.x * obj_scale_clone.x);
                    pos.y = t.position.y;
                    t.position = pos;
                    // In this branch Box661 is the board handed to ReRendererMesh, the same child
                    // the other branch resizes.
                    lgboard_bc = uboard_bc;
                    lgboard_scale = t.localScale;
                }
                if (t.name == "Box660")
                {
                    BoxCollider tboard_bc = t.GetComponent<BoxCollider>();
                    // The left margin is set equal to Object095's width, so the same width is
                    // taken off each end of the formula below.
                    leftCornerPLBoardWidth = y_right;
                    obj_scale = t.localScale;
                    // Box660 fills what remains after Object095's width at both ends, Box661's
                    // width and Box662's width; with width 2, Object095 0.1, Box661 0.2 and Box662
                    // 0.5 it gets 1.1, turned back into scale by dividing by collider size and obj
                    // scale.
                    obj_scale.x = (obj_width - y_right - leftCornerPLBoardWidth - x_left - tsboard_bc.size.x * tsboard_scale.x * obj_scale_clone.x) / (tboard_bc.size.x * obj_scale_clone.x);
                    t.localScale = obj_scale;
                    // Moves Box660 so its left edge sits leftCornerPLBoardWidth in from obj's left
                    // edge; in the example above its centre lands 0.35 left of obj's centre.
                    pos = obj.transform.position - obj.transform.right * (obj_width * 0.5f - leftCornerPLBoardWidth - t.localScale.x * tboard_bc.size.x * 0.5f * obj_scale_clone.x);
                    pos.y = t.position.y;
                    t.position = pos;
                }
            }
        }
        // Runs after either branch so Box652's mesh is built from the final scales.
        ReRendererMesh(obj, lgboard_bc, lgboard_scale, tsboard_size, tsboard_scale);
    }

    //调整上压板
    private static BoxCollider AdjustTransverseBoard(float fix, GameObject obj, Vector3 obj_scale, BoxCollider obj_bc)
    {
        // Widens the first Box662 found by fix in local x scale, keeps it within limits set by
        // three times Object095's width, and sets its right edge one Object095 width in from obj's
        // right edge. Returns that collider, or null when no Box662 is found. obj_scale is the
        // combined scale passed in by the caller.
        Vector3 obj_scale_clone = Vector3.one;
        Vector3 pos = Vector3.one;
        float y_right = 0;
        //调整上压板
        BoxCollider[] lgdboard_bcs = obj.GetComponentsInChildren<BoxCollider>();
        foreach (Transform t in obj.transform)
        {
            if (t.name == "Object095")
            {
                BoxCollider lgdboard_bc_children = t.GetComponent<BoxCollider>();
                // If Object095 is missing, y_right stays 0 and the limits below reduce to obj's
                // width and zero.
                y_right = lgdboard_bc_children.size.x * t.localScale.x * obj_scale.x;
            }
        }
        foreach (BoxCollider bc in lgdboard_bcs)
        {
            if (bc.name == "Box662")//调整上压板
            {
                obj_scale_clone = bc.transform.localScale;
                obj_scale_clone.x = obj_scale_clone.x + fix;
                // Upper limit: a new width above obj's width less three Object095 widths is cut
                // back to that value minus 0.01, divided by the collider size.
                if (obj_scale_clone.x * bc.size.x > obj_scale.x * obj_bc.size.x - y_right * 3f)
                {
                    obj_scale_clone.x = (obj_scale.x * obj_bc.size.x - y_right * 3f - 0.01f) / bc.size.x;
                }
                // Lower limit: a width under three Object095 widths sets the x scale to 0.01
                // rather than to the limit; this test runs after the upper one, so it can replace
                // an already clamped value.
                if (obj_scale_clone.x * bc.size.x < y_right * 3f)
                {
                    obj_scale_clone.x = 0.01f;
                }
                bc.transform.localScale = obj_scale_clone;
                // Centre offset is half of obj's width minus half the board minus y_right; for
                // width 2, board 0.5 and y_right 0.1 that is 1 - 0.25 - 0.1 = 0.65.
                pos = obj.transform.position + obj.transform.right * (obj_scale.x * obj_bc.size.x * 0.5f - bc.size.x * obj_scale_clone.x * obj_scale.x * 0.5f - y_right);
                pos.y = bc.transform.position.y;
                bc.transform.position = pos;
                // Returns on the first match, so any later Box662 is left untouched.
                return bc;
            }
        }
        return null;
    }

    //调整下压板
    private static BoxCollider AdjustLongitudinalBoard(float fix, GameObject obj, Vector3 obj_scale, BoxCollider obj_bc)
    {
        // Grows the first Box661 found by fix in local y scale, keeps its height at least equal to
        // its width, and pins its top to obj's top face. Returns that collider, or null when
        // Box661 is absent.
        Vector3 obj_scale_clone = Vector3.one;
        Vector3 pos = Vector3.one;
        float x_upPlate = 0;

        BoxCollider[] lgdboard_bcs = obj.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider bc in lgdboard_bcs)
        {
            if (bc.name == "Box661")//调整下压板
            {
                // Only y scale changes, so x_upPlate is the board's current width including obj
                // scale.
                obj_scale_clone = bc.transform.localScale;
                obj_scale_clone.y = obj_scale_clone.y + fix;
                x_upPlate = bc.size.x * obj_scale_clone.x * obj_scale.x;
                // Here the board's world-space height is compared with its world-space width. When
                // the lower bound applies, the height becomes a world length equal to the
                // board's own width, divided back into scale.
                if (obj_scale_clone.y * bc.size.y * obj_scale.y < x_upPlate)
                {
                    obj_scale_clone.y = x_upPlate / (bc.size.y * obj_scale.y);
                }
                bc.transform.localScale = obj_scale_clone;
                // Centre goes half of obj's height minus half the board's height above obj's
                // centre, so the board's top touches obj's top whatever fix was; x and z are kept.
                pos = obj.transform.position + obj.transform.up * (obj_scale.y * obj_bc.size.y * 0.5f - bc.size.y * obj_scale_clone.y * obj_scale.y * 0.5f);
                pos.x = bc.transform.position.x;
                pos.z = bc.transform.position.z;
                bc.transform.position = pos;
                return bc;
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds the mesh of each direct child named Box652 as a slab of its own collider size with
    /// a rectangular notch cut from the +x, +y corner. The notch is as wide as the two boards
    /// together, and its lower edge sits the first board's height below the top, raised by the
    /// second board's height. Only the boards' scales passed in are used here, not the cabinet
    /// scale.
    /// </summary>
    private static void ReRendererMesh(GameObject obj, BoxCollider lgboard_bc, Vector3 lgboard_scale, Vector3 ts_size, Vector3 ts_scale)
    {
        foreach (Transform t in obj.transform)
        {
            if (t.name == "Box652")
            {
                BoxCollider tslboard_bc = t.GetComponent<BoxCollider>();
                Vector3 tslboard_scale = t.localScale;
                // halfza holds the x half extent, halfya the y and halfxa the z, each from
                // Box652's collider size and its local scale.
                float halfza = tslboard_bc.size.x * tslboard_scale.x * 0.5f;
                float halfya = tslboard_bc.size.y * tslboard_scale.y * 0.5f;
                float halfxa = tslboard_bc.size.z * tslboard_scale.z * 0.5f;
                // With halfza 0.5, a first board width 0.1 and a second board width 0.2, pX0 is
                // 0.2, so the notch spans x from 0.2 to 0.5.
                float pX0 = halfza - lgboard_bc.size.x * lgboard_scale.x - ts_scale.x * ts_size.x;//下压板下平面横坐标
                float pY0 = halfya - lgboard_bc.size.y * lgboard_scale.y + ts_scale.y * ts_size.y;//上压板上平面纵坐标
                float pZ0 = halfxa;

                Mesh mesh = t.GetComponent<MeshFilter>().mesh;
                // Clear empties the old vertex and index arrays first, so the new vertices can be
                // set even if old triangles refer to indices beyond them.
                mesh.Clear();
                // Seven outline points on the +z face in order: notch top, notch inner corner,
                // notch at right edge, bottom right, bottom left, left edge at notch height, top
                // left; indices 7 to 13 repeat them at -z.
                mesh.vertices = new Vector3[]
                {
                    new Vector3(pX0, halfya, pZ0),  new Vector3(pX0, pY0,pZ0), new Vector3(halfza,pY0,pZ0),
                    new Vector3(halfza, -halfya,pZ0), new Vector3(-halfza, -halfya, pZ0),
                    new Vector3(-halfza, pY0, pZ0),new Vector3(-halfza, halfya, pZ0),

                    new Vector3(pX0, halfya, -pZ0),new Vector3(pX0, pY0, -pZ0),new Vector3(halfza, pY0,-pZ0),
                    new Vector3(halfza, -halfya,-pZ0),
                    new Vector3(-halfza, -halfya, -pZ0), new Vector3(-halfza, pY0, -pZ0), new Vector3(-halfza, halfya, -pZ0)
                };
                // Twenty triangles form ten quads. The front face is split at the notch height
                // into an upper part left of the notch (5,1,6,0) and a full-width lower part
                // (3,5,4,2). The back has the same two parts, and six side strips follow the
                // outline.
                mesh.triangles = new int[]{
                        13,6,7,
                        7,6,0,
                        8,0,1,
                        0,8,7,
                        5,1,6,
                        6,1,0,
                        12,13,8,
                        8,13,7,
                        9,8,1,
                        9,1,2,
                        10,2,3,
                        2,10,9,
                        3,11,10,
                        11,3,4,
                        4,6,11,
                        11,6,13,
                        3,5,4,
                        5,3,2,
                        10,11,12,
                        12,9,10
                        };
                // UVs are each vertex's x and y in mesh units, so front and back faces share the
                // same mapping.
                mesh.uv = new Vector2[]
                {new Vector2(pX0, halfya), new Vector2(pX0, pY0), new Vector2(halfza, pY0), new Vector2(halfza, -halfya), new Vector2(-halfza, -halfya), new Vector2(-halfza, pY0),new Vector2(-halfza, halfya),
                new Vector2(pX0, halfya), new Vector2(pX0, pY0), new Vector2(halfza, pY0), new Vector2(halfza, -halfya), new Vector2(-halfza, -halfya), new Vector2(-halfza, pY0),new Vector2(-halfza, halfya)
                };
                // Corners share vertices, so each one gets a single normal averaged over the faces
                // that meet there.
                mesh.RecalculateNormals();
            }
        }
    }
    /// <summary>
    /// 角柜背板切角与侧板垫板重新合并
    /// </summary>
    /// <param name="obj"></param>
    public static void CornerCutawayCabinetHandle(GameObject obj, AdjustBoard border, float fix)
    {
        // Finds the direct children Box013, Box014, Box001 and Box003 by name; an absent one stays
        // null. Only the child matching border is passed to its adjuster, together with obj's own
        // local scale and collider. Unlike TopBeamCabinetCornerHandle, the parent's scale is not
        // folded in here.
        GameObject Box013 = null;
        GameObject Box014 = null;
        GameObject Box001 = null;
        GameObject Box003 = null;
        foreach (Transform t in obj.transform)
        {
            if (t.name == "Box013")
            {
                Box013 = t.gameObject;
            }
            if (t.name == "Box014")
            {
                Box014 = t.gameObject;
            }
            if (t.name == "Box001")
            {
                Box001 = t.gameObject;
            }
            if (t.name == "Box003")
            {
                Box003 = t.gameObject;
            }
        }
        BoxCollider obj_bc = obj.GetComponent<BoxCollider>();
        Vector3 obj_scale = obj.transform.localScale;
        switch (border)
        {
            case AdjustBoard.LeftFootPlate:
                BoxCollider Box013_bc = AdjustLFPSpace(fix, Box013, obj_scale, obj_bc);
                break;
            case AdjustBoard.RightFootPlate:
                AdjustRFPSpace(fix, Box014, obj_scale, obj_bc);
                break;
            case AdjustBoard.LeftCornerPlate:
                AdjustLCPSpace(fix, Box001, obj_scale, obj_bc);
                break;
            case AdjustBoard.RightCornerPlate:
                AdjustRCPSpace(fix, Box003, obj_scale, obj_bc);
                break;
        }
    }

    /// <summary>
    /// Adds fix to the board's x scale and slides the board so its right edge stays flush with the
    /// right edge of the cabinet that owns obj_bc, then returns the board's collider.
    /// </summary>
    private static BoxCollider AdjustLFPSpace(float fix, GameObject board, Vector3 obj_scale, BoxCollider obj_bc)
    {
        BoxCollider board_bc = board.GetComponent<BoxCollider>();
        Vector3 board_scale = board.transform.localScale;

        Vector3 board_size = board_bc.size;

        board_scale.x = board_scale.x + fix;
        board.transform.localScale = board_scale;//改变板的尺寸
        Vector3 pos = board.transform.position;
        // The cabinet is reached through obj_bc, so the collider passed in must be the one on the
        // cabinet itself.
        GameObject obj = obj_bc.gameObject;
        //板的X轴坐标需要修改
        pos = obj.transform.position + obj.transform.right * (obj_scale.x * obj_bc.size.x * 0.5f - board_scale.x * board_bc.size.x * 0.5f * obj_scale.x);
        //板的Y轴坐标不需要修改
        pos.y = board.transform.position.y;
        // y and z are copied back, so only the offset along the cabinet's right axis moves the
        // board; cabinet width 1, board size 0.5 and scale 1 + 0.2 give width 0.6 and a centre 0.2
        // right of the cabinet centre.
        pos.z = board.transform.position.z;
        board.transform.position = pos;

        return board_bc;
    }
    private static BoxCollider AdjustRFPSpace(float fix, GameObject board, Vector3 obj_scale, BoxCollider obj_bc)
    {

        return null;
    }
    private static BoxCollider AdjustLCPSpace(float fix, GameObject board, Vector3 obj_scale, BoxCollider obj_bc)
    {
        return null;
    }
    private static BoxCollider AdjustRCPSpace(float fix, GameObject board, Vector3 obj_scale, BoxCollider obj_bc)
    {
        return null;
    }


    /// <summary>
    /// Builds the parameter set for the selected cabinet. It looks up the stored ParaAttr by the
    /// cabinet's name, decides a side state, then copies into a new ParaAttr only the entries that
    /// state uses. SelectionMgr.selectedObj is dereferenced straight away without a null check.
    /// </summary>
    public static ParaAttr RefreshFrameParameter()
    {
        ParaAttr frameAttr = new ParaAttr();
        //获取现行框架类型
        GameObject selectCabinet = SelectionMgr.selectedObj;
        ParaAttr btAttr = CabinetData.GetCabParaAttr(selectCabinet.name);
        SideState btSs = SideState.None;
        // Missing or empty stored attributes fall back to Both, which for names containing 框架
        // leads to the built-in defaults below.
        if (btAttr == null || btAttr.attrDic == null || btAttr.attrDic.Count == 0)
        {
            btSs = SideState.Both;
        }
        else
        {
            // The stored side state is used only when the key exists and the name contains 框架; any
            // other cabinet is treated as Both.
            if (btAttr.attrDic.ContainsKey(AdvParameters.SideState) && selectCabinet.name.Contains("框架"))
            {
                // arg_value is cast straight to SideState, so a value matching none of the cases
                // below returns frameAttr as newly constructed.
                btSs = (SideState)(btAttr.attrDic[AdvParameters.SideState].arg_value);
            }
            else
            {
                btSs = SideState.Both;
            }
        }
        //定义一些参数
        ParaName lowerCabinetHeight = new ParaName();
        ParaName topSealHeight = new ParaName();
        ParaName cushionHeight = new ParaName();
        ParaName cushionStructure = new ParaName();
        ParaName leftColumn = new ParaName();
        ParaName rightColumn = new ParaName();
        ParaName adjustInRightSide = new ParaName();
        ParaName adjustInLeftSide = new ParaName();
        ParaName bothCutHeight = new ParaName();
        ParaName bothCutDepth = new ParaName();
        ParaName sideState = new ParaName();
        //如果新的框架类型改变，则应铺设对应的参数
        switch (btSs)
        {
            // Left copies side state, left adjustment, both heights, cushion structure, left
            // column and both foot-cut values, each read by indexer with no ContainsKey check.
            case SideState.Left:
                sideState = btAttr.attrDic[AdvParameters.SideState];
                frameAttr.attrDic.Add(AdvParameters.SideState, sideState);

                adjustInLeftSide = btAttr.attrDic[AdvParameters.AdjustInLeftSide];
                frameAttr.attrDic.Add(AdvParameters.AdjustInLeftSide, adjustInLeftSide);

                lowerCabinetHeight = btAttr.attrDic[AdvParameters.LowerCabinetHeight];
                frameAttr.attrDic.Add(AdvParameters.LowerCabinetHeight, lowerCabinetHeight);

                topSealHeight = btAttr.attrDic[AdvParameters.TopSealHeight];
                frameAttr.attrDic.Add(AdvParameters.TopSealHeight, topSealHeight);

                cushionStructure = btAttr.attrDic[AdvParameters.CushionStructure];
                frameAttr.attrDic.Add(AdvParameters.CushionStructure, cushionStructure);

                cushionHeight = btAttr.attrDic[AdvParameters.CushionHeight];
                // CushionHeight is added only when CushionStructure is 1; otherwise it is read but
                // left out.
                if (cushionStructure.arg_value == 1)
                {
                    frameAttr.attrDic.Add(AdvParameters.CushionHeight, cushionHeight);
                }

                leftColumn = btAttr.attrDic[AdvParameters.LeftColumn];
                frameAttr.attrDic.Add(AdvParameters.LeftColumn, leftColumn);

                bothCutHeight = btAttr.attrDic[AdvParameters.BothAvoidFootHeight];
                frameAttr.attrDic.Add(AdvParameters.BothAvoidFootHeight, bothCutHeight);

                bothCutDepth = btAttr.attrDic[AdvParameters.BothAvoidFootDepth];
                frameAttr.attrDic.Add(AdvParameters.BothAvoidFootDepth, bothCutDepth);
                break;
            // Right mirrors Left, with AdjustInRightSide and RightColumn in place of the left
            // entries.
            case SideState.Right:
                sideState = btAttr.attrDic[AdvParameters.SideState];
                frameAttr.attrDic.Add(AdvParameters.SideState, sideState);

                adjustInRightSide = btAttr.attrDic[AdvParameters.AdjustInRightSide];
                frameAttr.attrDic.Add(AdvParameters.AdjustInRightSide, adjustInRightSide);

                lowerCabinetHeight = btAttr.attrDic[AdvParameters.LowerCabinetHeight];
                frameAttr.attrDic.Add(AdvParameters.LowerCabinetHeight, lowerCabinetHeight);

                topSealHeight = btAttr.attrDic[AdvParameters.TopSealHeight];
                frameAttr.attrDic.Add(AdvParameters.TopSealHeight, topSealHeight);

                cushionStructure = btAttr.attrDic[AdvParameters.CushionStructure];
                frameAttr.attrDic.Add(AdvParameters.CushionStructure, cushionStructure);

                cushionHeight = btAttr.attrDic[AdvParameters.CushionHeight];
                if (cushionStructure.arg_value == 1)
                {
                    frameAttr.attrDic.Add(AdvParameters.CushionHeight, cushionHeight);
                }

                rightColumn = btAttr.attrDic[AdvParameters.RightColumn];
                frameAttr.attrDic.Add(AdvParameters.RightColumn, rightColumn);

                bothCutHeight = btAttr.attrDic[AdvParameters.BothAvoidFootHeight];
                frameAttr.attrDic.Add(AdvParameters.BothAvoidFootHeight, bothCutHeight);

                bothCutDepth = btAttr.attrDic[AdvParameters.BothAvoidFootDepth];
                frameAttr.attrDic.Add(AdvParameters.BothAvoidFootDepth, bothCutDepth);
                break;
            case SideState.Both:
                // Both splits three ways: a 框架 cabinet with nothing stored gets defaults, a 框架
                // cabinet with stored data gets every entry for both sides, and any other cabinet
                // gets btAttr itself, which is null when nothing was stored.
                if (selectCabinet.name.Contains("框架"))
                {
                    if (btAttr == null || btAttr.attrDic == null || btAttr.attrDic.Count == 0)
                    {
                        // Each default entry gets its value, a range in arg_IntervalValue where
                        // one is set, and arg_parame equal to its own dictionary key.
                        sideState.arg_value = 2;
                        sideState.arg_parame = AdvParameters.SideState;
                        frameAttr.attrDic.Add(AdvParameters.SideState, sideState);

                        adjustInLeftSide.arg_value = 0;
                        adjustInLeftSide.arg_parame = AdvParameters.AdjustInLeftSide;
                        frameAttr.attrDic.Add(AdvParameters.AdjustInLeftSide, adjustInLeftSide);

                        adjustInRightSide.arg_value = 0;
                        adjustInRightSide.arg_parame = AdvParameters.AdjustInRightSide;
                        frameAttr.attrDic.Add(AdvParameters.AdjustInRightSide, adjustInRightSide);

                        lowerCabinetHeight.arg_value = 2000;
                        lowerCabinetHeight.arg_IntervalValue = new Vector2(1600f, 2360f);
                        lowerCabinetHeight.arg_parame = AdvParameters.LowerCabinetHeight;
                        frameAttr.attrDic.Add(AdvParameters.LowerCabinetHeight, lowerCabinetHeight);

                        topSealHeight.arg_value = 0;
                        topSealHeight.arg_IntervalValue = new Vector2(0f, 0f);
                        // Top seal height is held at zero by a zero-width range together with the
                        // lock flag.
                        topSealHeight.arg_onLock = true;
                        topSealHeight.arg_parame = AdvParameters.TopSealHeight;
                        frameAttr.attrDic.Add(AdvParameters.TopSealHeight, topSealHeight);

                        cushionStructure.arg_value = 0;
                        cushionStructure.arg_parame = AdvParameters.CushionStructure;
                        frameAttr.attrDic.Add(AdvParameters.CushionStructure, cushionStructure);

                        // Unlike the stored-data paths, the default set includes CushionHeight
                        // even though CushionStructure is 0.
                        cushionHeight.arg_value = 70;
                        cushionHeight.arg_IntervalValue = new Vector2(50f, 600f);
                        cushionHeight.arg_parame = AdvParameters.CushionHeight;
                        frameAttr.attrDic.Add(AdvParameters.CushionHeight, cushionHeight);

                        leftColumn.arg_value = 0;
                        leftColumn.arg_IntervalValue = new Vector2(0f, 420f);
                        leftColumn.arg_parame = AdvParameters.LeftColumn;
                        frameAttr.attrDic.Add(AdvParameters.LeftColumn, leftColumn);

                        rightColumn.arg_value = 0;
                        rightColumn.arg_IntervalValue = new Vector2(0f, 420f);
                        rightColumn.arg_parame = AdvParameters.RightColumn;
                        frameAttr.attrDic.Add(AdvParameters.RightColumn, rightColumn);

                        bothCutHeight.arg_value = 0;
                        bothCutHeight.arg_IntervalValue = new Vector2(0f, 1600f);
                        bothCutHeight.arg_parame = AdvParameters.BothAvoidFootHeight;
                        frameAttr.attrDic.Add(AdvParameters.BothAvoidFootHeight, bothCutHeight);

                        bothCutDepth.arg_value = 0;
                        bothCutDepth.arg_IntervalValue = new Vector2(0f, 1600f);
                        bothCutDepth.arg_parame = AdvParameters.BothAvoidFootDepth;
                        frameAttr.attrDic.Add(AdvParameters.BothAvoidFootDepth, bothCutDepth);
                    }
                    else
                    {
                        sideState = btAttr.attrDic[AdvParameters.SideState];
                        frameAttr.attrDic.Add(AdvParameters.SideState, sideState);

                        adjustInLeftSide = btAttr.attrDic[AdvParameters.AdjustInLeftSide];
                        frameAttr.attrDic.Add(AdvParameters.AdjustInLeftSide, adjustInLeftSide);

                        adjustInRightSide = btAttr.attrDic[AdvParameters.AdjustInRightSide];
                        frameAttr.attrDic.Add(AdvParameters.AdjustInRightSide, adjustInRightSide);

                        lowerCabinetHeight = btAttr.attrDic[AdvParameters.LowerCabinetHeight];
                        frameAttr.attrDic.Add(AdvParameters.LowerCabinetHeight, lowerCabinetHeight);

                        topSealHeight = btAttr.attrDic[AdvParameters.TopSealHeight];
                        frameAttr.attrDic.Add(AdvParameters.TopSealHeight, topSealHeight);

                        cushionStructure = btAttr.attrDic[AdvParameters.CushionStructure];
                        frameAttr.attrDic.Add(AdvParameters.CushionStructure, cushionStructure);

                        cushionHeight = btAttr.attrDic[AdvParameters.CushionHeight];
                        if (cushionStructure.arg_value == 1)
                        {
                            frameAttr.attrDic.Add(AdvParameters.CushionHeight, cushionHeight);
                        }

                        leftColumn = btAttr.attrDic[AdvParameters.LeftColumn];
                        frameAttr.attrDic.Add(AdvParameters.LeftColumn, leftColumn);

                        rightColumn = btAttr.attrDic[AdvParameters.RightColumn];
                        frameAttr.attrDic.Add(AdvParameters.RightColumn, rightColumn);

                        bothCutHeight = btAttr.attrDic[AdvParameters.BothAvoidFootHeight];
                        frameAttr.attrDic.Add(AdvParameters.BothAvoidFootHeight, bothCutHeight);

                        bothCutDepth = btAttr.attrDic[AdvParameters.BothAvoidFootDepth];
                        frameAttr.attrDic.Add(AdvParameters.BothAvoidFootDepth, bothCutDepth);
                    }
                }
                else
                {
                    // frameAttr becomes the instance returned by GetCabParaAttr, and the new
                    // ParaAttr built at the start is dropped.
                    frameAttr = btAttr;
                }
                break;
            // Nil keeps only side state, both heights and the cushion entries, and here
            // CushionHeight is copied whatever CushionStructure holds.
            case SideState.Nil:
                sideState = btAttr.attrDic[AdvParameters.SideState];
                frameAttr.attrDic.Add(AdvParameters.SideState, sideState);

                lowerCabinetHeight = btAttr.attrDic[AdvParameters.LowerCabinetHeight];
                frameAttr.attrDic.Add(AdvParameters.LowerCabinetHeight, lowerCabinetHeight);

                topSealHeight = btAttr.attrDic[AdvParameters.TopSealHeight];
                frameAttr.attrDic.Add(AdvParameters.TopSealHeight, topSealHeight);

                cushionStructure = btAttr.attrDic[AdvParameters.CushionStructure];
                frameAttr.attrDic.Add(AdvParameters.CushionStructure, cushionStructure);

                cushionHeight = btAttr.attrDic[AdvParameters.CushionHeight];
                frameAttr.attrDic.Add(AdvParameters.CushionHeight, cushionHeight);
                break;
        }
        return frameAttr;
    }



    private static void FrameSingleSideState()
    {
    }

    private static void FrameNoneSideState()
    {
    }

    /// <summary>
    /// Chooses the child CornerCutawayCabinetHandle adjusts: LeftFootPlate for Box013,
    /// RightFootPlate for Box014, LeftCornerPlate for Box001 and RightCornerPlate for Box003.
    /// </summary>
    public enum AdjustBoard
    {
        LeftFootPlate = 0,
        RightFootPlate = 1,
        LeftCornerPlate = 2,
        RightCornerPlate = 3,
    }
}
