/*
 * Builds Unity GameObject hierarchies for closets and cabinets from LitJson data. Each built
 * object is paired with a BoxData record, and the pair is registered in
 * Alchemy.ClosetTools.dicClosets. ParseJsonToData and ParseJsonToData2 are the two JSON entry
 * points: each creates a root object, walks its "boards" array and hands every entry to a
 * primitive-board builder or a vertex-mesh builder, and those builders recurse into nested boards.
 * ParseObjToData does the same bookkeeping for a GameObject that already exists. Handles, textures
 * and pillar or lintel models arrive later through download callbacks and a coroutine, which
 * finish filling in the BoxData records.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;

/// <summary>
/// Has no fields of its own; every method is static and writes its results into BoxData records,
/// the scene and the shared dicClosets registry.
/// </summary>
public class ClosetJsonMgr  {


    /// <summary>
    /// Reads the first JSON format, where boards carry "pos", "size" and "scale" and the root's
    /// extents are computed from the built children. layer must be non-null, because GetTypeByName
    /// lowercases it.
    /// </summary>
    public static BoxData ParseJsonToData(JsonData data,string m_name, string layer = null)
    {
        // Re-parses data from its JSON text, so the rest of the method reads a tree built by
        // JsonMapper rather than the caller's object.
        data = JsonMapper.ToObject(data.ToString());
        BoxData boxdata = new BoxData();
        boxdata.id = CreateID();
        boxdata.name = m_name;
        // The GameObject takes the JSON "name", while m_name goes only on the record; the root is
        // registered before any child exists.
        string parentName = data["name"].ToString();
        GameObject parent = boxdata.box = new GameObject(parentName);
        Alchemy.ClosetTools.dicClosets.Add(parent,boxdata);
        boxdata.type = GetTypeByName(layer);
        JsonData boards = data["boards"];
        for (int i = 0; i < boards.Count; i++)
        {
            var c = boards[i];
            BoxData ab;
            // Boards with no "meshData", or a null one, are primitive boxes scaled from a prefab;
            // the others are built from raw vertices.
            if (!ReadJSON.ContainsKey(c, "meshData") || c["meshData"] == null)
                ab = ParseJsonToBoard(boards[i], data, parent);
            else ab = ParseVertexJsonToMesh(boards[i], data, parent);
            ab.lockSizePos = true;
            // lockSizePos is set on every board, but a board whose builder produced no object is
            // skipped and never registered.
            if (ab.box == null) continue;
            boxdata.boards.Add(ab.box, ab);
            // Only boards that render get a collider here; group objects get theirs inside
            // ParseJsonToBoard.
            if (ab.box.GetComponent<MeshRenderer>())
            {
                ab.box.AddComponent<BoxCollider>();
            }
            ab.id = CreateID();
            Alchemy.ClosetTools.dicClosets.Add(ab.box, ab);
        }
        if (boards.Count > 0)
        {
            FrameSize fsize = Alchemy.ClosetTools.CalculateFrameSize(parent);

            // The root collider is centered at fsize.center minus fsize.offset, so it wraps the
            // children as CalculateFrameSize measured them.
            var cols = parent.AddComponent<BoxCollider>();
            cols.size = fsize.size;
            cols.center = fsize.center;
            cols.center -= fsize.offset;
            float minsize = GetMinSize(parent);
            boxdata.minAxis = minsize;
            boxdata.oriSize = fsize.size;
            // Resize limits span 0.01 to 1200 times the built size: a frame 2 wide gets
            // resizeableX = (0.02, 2400).
            boxdata.resizeableX.x = fsize.size.x * 0.01f;
            boxdata.resizeableX.y = fsize.size.x * 1200;
            boxdata.resizeableY.x = fsize.size.y * 0.01f;
            boxdata.resizeableY.y = fsize.size.y * 1200;
            boxdata.resizeableZ.x = fsize.size.z * 0.01f;
            boxdata.resizeableZ.y = fsize.size.z * 1200;
            DrawerFaceDetect(boxdata);
        }
        else
        {
            // With no boards, the whole JSON is one board. The placeholder root is unregistered
            // first so the registry never keeps a key for the object being destroyed; Unity's
            // Destroy takes effect at the end of the frame.
            Alchemy.ClosetTools.dicClosets.Remove(parent);
            UnityEngine.GameObject.Destroy(parent);
            BoxData ab;
            if (!ReadJSON.ContainsKey(data, "meshData") || data["meshData"] == null)
                ab = ParseJsonToBoard(data, data);
            else ab = ParseVertexJsonToMesh(data, data);
            parent = ab.box;
            boxdata.box = parent;
            boxdata.oriSize = ab.oriSize;
            // A single board may only change by 20 percent: oriSize.x = 0.5 gives resizeableX =
            // (0.4, 0.6).
            boxdata.resizeableX.x = boxdata.oriSize.x * 0.8f;
            boxdata.resizeableX.y = boxdata.oriSize.x * 1.2f;
            boxdata.resizeableY.x = boxdata.oriSize.y * 0.8f;
            boxdata.resizeableY.y = boxdata.oriSize.y * 1.2f;
            boxdata.resizeableZ.x = boxdata.oriSize.z * 0.8f;
            boxdata.resizeableZ.y = boxdata.oriSize.z * 1.2f;
            parent.AddComponent<BoxCollider>();
            // The outer record is registered under the board's object; the BoxData the builder
            // returned is not registered.
            Alchemy.ClosetTools.dicClosets.Add(parent, boxdata);
        }
        return boxdata;
    }
    /// <summary>
    /// Reads the second JSON format, which stores the root's position, scale and rotation, its
    /// layer under "cabinetInfo", and collider extents, instead of computing them. Every board must
    /// carry meshData.vertices, because that count picks the builder.
    /// </summary>
    public static BoxData ParseJsonToData2(JsonData data,string m_name)
    {
        BoxData boxdata = new BoxData();
        boxdata.id = CreateID();
        boxdata.name = m_name;
        string parentName = data["name"].ToString();
        GameObject parent = boxdata.box = new GameObject(parentName);
        parent.transform.position = ParseJsonToV3(data["position"]);
        parent.transform.localScale = ParseJsonToV3(data["scale"]);

        Alchemy.ClosetTools.dicClosets.Add(parent, boxdata);
        JsonData cabInfo = data["cabinetInfo"];
        var layer = cabInfo["layer"].ToString();

        boxdata.type = GetTypeByName(layer);
        JsonData boards = data["boards"];


        for (int i = 0; i < boards.Count; i++)
        {
            var c = boards[i];
            BoxData ab;
            if (c["meshData"]["vertices"].Count == 0)
                ab = ParseJsonToBoard2(boards[i], data, parent);
            else ab = ParseVertexJsonToMesh2(boards[i], parent);
            ab.lockSizePos = true;
            if (ab.box == null) continue;
            boxdata.boards.Add(ab.box, ab);
            // ParseVertexJsonToMesh2 already adds a BoxCollider, so this guard keeps mesh boards
            // from getting a second one.
            if (ab.box.GetComponent<MeshRenderer>() && !ab.box.GetComponent<BoxCollider>())
            {
                ab.box.AddComponent<BoxCollider>();
            }
            ab.id = CreateID();
            boxdata.name = m_name;
            string tag = string.Empty;
            // Boards of type Board go on the "Board" layer; every other type goes on "Closet".
            if (ab.type == BoxType.Board)
                tag = "Board";
            else tag = "Closet";
            ab.box.layer = LayerMask.NameToLayer(tag);
            Alchemy.ClosetTools.dicClosets.Add(ab.box, ab);

        }
        if (boards.Count > 0)
        {
            // The collider comes from the stored bc_size and bc_center rather than from
            // CalculateFrameSize.
            var cols = parent.AddComponent<BoxCollider>();
            cols.size = ParseJsonToV3(cabInfo["bc_size"]);
            cols.center = ParseJsonToV3(cabInfo["bc_center"]);
            float minsize = GetMinSize(parent);
            boxdata.minAxis = minsize;
            boxdata.oriSize = cols.size;
            boxdata.resizeableX.x = cols.size.x * 0.01f;
            boxdata.resizeableX.y = cols.size.x * 1200;
            boxdata.resizeableY.x = cols.size.y * 0.01f;
            boxdata.resizeableY.y = cols.size.y * 1200;
            boxdata.resizeableZ.x = cols.size.z * 0.01f;
            boxdata.resizeableZ.y = cols.size.z * 1200;


            string name = string.Empty;
            // Ceiling and floor closets use the "Closet" layer and frames use "Frame"; other types
            // leave name empty.
            if (boxdata.type == BoxType.ClosetCeil || boxdata.type == BoxType.ClosetFloor)
                name = "Closet";
            else if (boxdata.type == BoxType.Frame)
                name = "Frame";
            parent.layer = LayerMask. NameToLayer(name);
            // Rotation is applied after the children are attached. They were placed with local
            // positions, so they turn with the root.
            parent.transform.localRotation = ParseJsonToV4(data["rotation"]);

            Alchemy.ClosetTools.SetCabinetAttribute(data["cabinetInfo"], parent);

            DrawerFaceDetect(boxdata);
        }
        else
        {

            // With no boards the placeholder is unregistered and destroyed; unlike
            // ParseJsonToData, the root is not rebuilt as a single board.
            Alchemy.ClosetTools.dicClosets.Remove(parent);
            UnityEngine.GameObject.Destroy(parent);
        }
        return boxdata;
    }
    /// <summary>
    /// Wraps an already built GameObject: it records the object and its direct children and adds
    /// colliders, but creates no objects itself.
    /// </summary>
    public static void ParseObjToData(GameObject obj, string m_name, string layer = "")
    {
        BoxData boxdata = new BoxData();
        boxdata.id = CreateID();
        boxdata.name = m_name;


        // A name equal to this literal forces layer "88", which GetTypeByName maps to Handle.
        if(m_name == "拉手")
        {
            layer = "88";
        }
        boxdata.type = GetTypeByName(layer,m_name);

        boxdata.box = obj;
        // Each direct child gets its own record, typed from the child's name. Only doors are
        // locked, and oriSize is set only for children with a MeshRenderer.
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            Transform c = obj.transform.GetChild(i);
            BoxData ab = new BoxData();
            ab.type = GetTypeByName(c.name);
            ab.box = c.gameObject;
            ab.oriLocalPos = c.transform.localPosition;
            var cfilter = c.GetComponent<MeshRenderer>();
            if (cfilter)
                ab.oriSize = cfilter.bounds.size;
            boxdata.boards.Add(ab.box, ab);
            if (ab.type == BoxType.Door)
                ab.lockSizePos = true;
            ab.id = CreateID();
            ab.name = m_name;
            Alchemy.ClosetTools.dicClosets.Add(ab.box, ab);
        }
        if (obj.transform.childCount > 0)
        {
            FrameSize fsize = Alchemy.ClosetTools.CalculateFrameSize(obj);

            // Here the collider center starts from its default and is only shifted by -offset; it
            // is not moved to fsize.center as in ParseJsonToData.
            var cols = obj.AddComponent<BoxCollider>();
            cols.size = fsize.size;
            cols.center -= fsize.offset;
            float minsize = GetMinSize(obj);
            boxdata.minAxis = minsize;
            boxdata.oriSize = fsize.size;
        }
        else
        {
            // An object with no children is treated as a single board on the "Board" layer.
            obj.layer = LayerMask.NameToLayer("Board");
            obj.AddComponent<BoxCollider>();


        }
        switch (boxdata.type)
        {
            case BoxType.ClosetCeil:
            case BoxType.ClosetFloor:
                DrawerFaceDetect(boxdata);
                break;
        }
        // The root is registered only after all its children.
        Alchemy.ClosetTools.dicClosets.Add(obj, boxdata);
    }

    /// <summary>
    /// Builds one primitive board and, recursively, its nested boards. Zero size or scale yields an
    /// empty container; otherwise a prefab is stretched to "size". The result is placed at "pos"
    /// under parent.
    /// </summary>
    private static BoxData ParseJsonToBoard(JsonData data,JsonData rootJson, GameObject parent = null)
    {
        string goName = data["name"].ToString();
        string type = goName;
        BoxData abox = new BoxData();

      
        // Name patterns are rewritten into type codes before GetTypeByName: "chouti_left" becomes
        // "drawer" and so Drawer, while "x_pingbanmen" becomes "851" and so Door.
        if(goName == "handle_6683")
        {
            goName = "88";
        }
        if(goName.Contains("pingbanmen"))
        {
            goName = "851";
        }
        if(goName.Contains("chouti_"))
        {
            goName = "drawer";
        }
        abox.type = GetTypeByName(goName);

        // The type code is used only for the type; the record and the object keep the JSON name.
        goName = type;
        abox.name = goName;
        Vector3 vec = abox.oriSize = ParseJsonToV3(data["size"]);
        Vector3 size = vec;
        Vector3 scale = ParseJsonToV3(data["scale"]);
        GameObject go = null;
        // A zero size or a zero scale marks a grouping node: it gets no mesh, only children.
        if (size == Vector3.zero || scale == Vector3.zero)
        {
            go = new GameObject(goName);
        }
        else
        {
            // The prefab is looked up under the board's own name and falls back to "Rectangle"
            // when none exists.
            GameObject temp = Resources.Load<GameObject>("YiGui/Model/" + abox.name);
            if (!temp)
            {
                temp = Resources.Load<GameObject>("YiGui/Model/"+"Rectangle");
            }
            go = UnityEngine.Object.Instantiate(temp);
            var cfilter = go.GetComponent<MeshRenderer>();
            // Bounds are read before scaling, so the scale maps the prefab's bounds onto size:
            // bounds (1,1,1) with size (0.6,2,0.018) gives localScale (0.6,2,0.018).
            Vector3 cBoundsize = cfilter.bounds.size;

            // Without "texName" the key "248" is used, which LoadLocalMaterial turns into
            // m_LogColor.
            string texname = "248";
            if (ReadJSON.ContainsKey(data, "texName"))
            {
                texname = data["texName"].ToString();
            }
            cfilter.material = LoadLocalMaterial(texname);
            go.transform.localScale = new Vector3(size.x / cBoundsize.x, size.y / cBoundsize.y, size.z / cBoundsize.z);
            
            if (ReadJSON.ContainsKey(data,"texName"))
            {
                LoadPicToModel(go, data["texName"]);
            }
        }
        go.name = goName;
        abox.box = go;
        JsonData boards = data;
        // Nested boards are parented to this object and collected in abox.boards; they are not
        // registered in dicClosets.
        if (ReadJSON.ContainsKey(boards, "boards"))
        {
            JsonData board = data["boards"];
            for (int i = 0; i < board.Count; i++)
            {
                BoxData ab;
                if (!ReadJSON.ContainsKey(board[i], "meshData") || board[i]["meshData"] == null)
                    ab = ParseJsonToBoard(board[i], data, go);
                else ab = ParseVertexJsonToMesh(board[i], data, go);
                
                if (!ab.box) continue;
                abox.boards.Add(ab.box, ab);
                if (ab.box.GetComponent<MeshRenderer>())
                {
                    ab.box.AddComponent<BoxCollider>();
                }
            }
        }
        go.transform.SetParent(parent?parent.transform:null);
        go.transform.localPosition = ParseJsonToV3(data["pos"]);
        // A group moves its pivot to the children's frame center. Children are detached first, so
        // they keep their world positions while the group moves, and are then re-attached.
        if (go.transform.childCount > 0)
        {
            FrameSize fsize = Alchemy.ClosetTools.CalculateFrameSize(go);

            var cols = go.AddComponent<BoxCollider>();
            cols.size = fsize.size;
            cols.center -= fsize.offset;
            // The children are copied to a list because re-parenting while enumerating
            // go.transform would change the collection being walked.
            List<Transform> childs = new List<Transform>();
            foreach (Transform item in go.transform)
            {
                childs.Add(item);
            }
            foreach (var item in childs)
            {
                item.transform.parent = null;
            }
            go.transform.position = fsize.center;
            abox.oriLocalPos = go.transform.localPosition;
            foreach (var item in childs)
            {
                item.parent = go.transform;
            }
        }
        else
        {
            // A leaf's "pos" is multiplied by the root JSON's "scale", with a zero scale treated
            // as one. For example, pos (1,2,0) and root scale (0.5,0.5,1) give (0.5,1,0),
            // replacing the position set above.
            Vector3 edscale = ParseJsonToV3(rootJson["scale"]);
            abox.oriLocalPos=vec = ParseJsonToV3(data["pos"]);
            Vector3 pos = vec;
            if (edscale == Vector3.zero) edscale = Vector3.one;
            Vector3 npos = new Vector3(pos.x * edscale.x, pos.y * edscale.y, pos.z * edscale.z);
            go.transform.localPosition =npos;
        }
        // Doors and drawers download handle model 6685. When it arrives, LoadHandleAlone centers
        // it on go and sets abox.box to the handle object.
        if(abox.type == BoxType.Door || abox.type == BoxType.Drawer)
        {
            HandleDep hd = new HandleDep() {localPos = Vector3.zero,parent = go,boxdata = abox };
            AssetDownloadMgr.LoadModel(script.common.IUrl.goods_info + 6685, LoadHandleAlone, hd);
        }

        return abox;
    }
    /// <summary>
    /// Builds one board from the second format. The type comes from the JSON "layer", overridden by
    /// name patterns; the transform comes from "localPos" and "scale"; nested boards recurse.
    /// </summary>
    private static BoxData ParseJsonToBoard2(JsonData data,JsonData rootJson, GameObject parent = null)
    {
        string goName = data["name"].ToString();
        string goLayer = data["layer"].ToString();

        BoxData abox = new BoxData();
        // Later checks win: a name containing both "Door" and "chouti_" ends up as "drawer".
        if(goName.Contains("Handle"))
        {
            goLayer = "88";
        }
        if (goName.Contains("pingbanmen"))
        {
            goLayer = "851";
        }
        if (goName.Contains("Door"))
        {
            goLayer = "851";
        }
        if(goName.Contains("chouti_"))
        {
            goLayer = "drawer";
        }

        abox.type = GetTypeByName(goLayer);
        abox.name = goName;
        GameObject go = null;
        if (data["meshData"]["vertices"].Count == 0)
            go = new GameObject(goName);
        else
        {
            GameObject temp = Resources.Load<GameObject>("YiGui/Model/" + abox.name);
            if (!temp)
            {
                temp = Resources.Load<GameObject>("YiGui/Model/" + "Rectangle");
            }
            go = UnityEngine.Object.Instantiate(temp);
            var cfilter = go.GetComponent<MeshRenderer>();
            Vector3 cBoundsize = cfilter.bounds.size;

            if (ReadJSON.ContainsKey(data, "texName"))
            {
                LoadPicToModel(go, data["texName"]);
            }
        }
        go.name = goName;
        abox.box = go;
        JsonData boards = data;
        // Every entry needs a "boards" array. Nested boards are all moved onto the "Board" layer.
        if (data["boards"].Count != 0)
        {
            JsonData board = data["boards"];
            for (int i = 0; i < board.Count; i++)
            {
                BoxData ab;
                if (board[i]["meshData"]["vertices"].Count == 0)
                    ab = ParseJsonToBoard2(board[i], data, go);
                else ab = ParseVertexJsonToMesh2(board[i], go);
                ab.box.layer = LayerMask.NameToLayer("Board");
                if (!ab.box) continue;
                abox.boards.Add(ab.box, ab);
                if (ab.box.GetComponent<MeshRenderer>())
                {
                    ab.box.AddComponent<BoxCollider>();
                }
            }
        }
        string name = string.Empty;
        // Ceiling and floor use "Closet", frames use "Frame", and everything else uses "Board".
        if (abox.type == BoxType.ClosetCeil || abox.type == BoxType.ClosetFloor)
            name = "Closet";
        else if (abox.type == BoxType.Frame)
            name = "Frame";
        else name = "Board";
        go.layer = LayerMask.NameToLayer(name);
        go.transform.SetParent(parent ? parent.transform : null);
        go.transform.localPosition = ParseJsonToV3(data["localPos"]);
        go.transform.localScale = ParseJsonToV3(data["scale"]);
        // Groups get their stored collider. Pillars and lintels are replaced by downloaded models,
        // which LoadModelData puts in their box; other leaves stay as they are.
        if (go.transform.childCount > 0  && abox.type != BoxType.Pillar && abox.type != BoxType.Lintel)
        {
            var cols = go.AddComponent<BoxCollider>();
            cols.size = ParseJsonToV3(data["bc_size"]);
            cols.center = ParseJsonToV3(data["bc_center"]);
        }
        else
        {
            if(abox.type == BoxType.Handle)
            {
                // The handle model id comes from "origionID", with 0 meaning 6685. The handle
                // attaches to the enclosing parent, because an object named with "Handle" is
                // destroyed below.
                int modelID = Int32.Parse(data["origionID"].ToString());
                if (modelID == 0) modelID = 6685;
                HandleDep hd = new HandleDep() { localPos = Vector3.zero, parent = parent, boxdata = abox };
                AssetDownloadMgr.LoadModel(script.common.IUrl.goods_info + modelID, LoadHandleAlone, hd);
            }
            // The coroutine runs on Alchemy.UFrame.inst, since this static class has no
            // MonoBehaviour of its own. It is started for every leaf but acts only on pillars and
            // lintels.
            Alchemy.UFrame.inst.StartCoroutine(LoadModelData(data, abox, parent));
            // The placeholder for a pillar or lintel is destroyed; LoadModelData supplies the real
            // object later.
            if (abox.type == BoxType.Pillar || abox.type == BoxType.Lintel) UnityEngine.Object.Destroy(go);
        }
        // Any object whose name contains "Handle" is removed from the scene. Its record is still
        // returned, and its box is later replaced by the downloaded handle.
        if (go.name.Contains("Handle"))
        {
            UnityEngine.Object.Destroy(go);

        }
        return abox;
    }

    /// <summary>
    /// For pillars and lintels, downloads the asset bundle at the "pc" URL, decrypts it,
    /// instantiates its main asset and puts that model in attr.box with the stored transform and
    /// collider. Other types finish at once.
    /// </summary>
    static IEnumerator LoadModelData(JsonData data,BoxData attr,GameObject parent)
    {
        if (attr.type == BoxType.Pillar || attr.type == BoxType.Lintel)
        {
            WWW www  = new WWW(data["pc"].ToString());
            yield return www;
            // The downloaded bytes are decrypted before AssetBundle.LoadFromMemoryAsync can read
            // them.
            byte[] original = AESEncryption.AESDecrypt(www.bytes, CommData.key);
            var bundle = AssetBundle.LoadFromMemoryAsync(original);
            yield return bundle;
            var mob = bundle.assetBundle.mainAsset;
            var bundleO = bundle.assetBundle;
            var mainasset = bundleO.LoadAssetAsync<GameObject>(bundleO.mainAsset.name);
            yield return mainasset;
            var model = (GameObject)GameObject.Instantiate(mainasset.asset);
            attr.box = model;
            model.name = attr.name;
            model.layer = LayerMask.NameToLayer("Board");
            model.transform.SetParent(parent.transform);
            model.transform.localScale = ParseJsonToV3(data["scale"]);
            model.transform.localPosition = ParseJsonToV3(data["localPos"]);
            // Rotation is set in world space, while scale and position are local to parent.
            model.transform.rotation = ParseJsonToV4(data["rotation"]);
            var cols = model.AddComponent<BoxCollider>();
            cols.size = ParseJsonToV3(data["bc_size"]);
            cols.center = ParseJsonToV3(data["bc_center"]);
            // Unload(false) frees the bundle but keeps the model that was already instantiated.
            bundle.assetBundle.Unload(false);
        }
    }

    /// <summary>
    /// Builds a board from raw mesh data in the first format. "scale" is baked into the vertices,
    /// not the transform: vertex (1,2,3) with scale (0.5,1,2) becomes (0.5,2,6).
    /// </summary>
    private static BoxData ParseVertexJsonToMesh(JsonData data,JsonData rootJson, GameObject parent = null)
    {
        string name = data["name"].ToString();
        Vector3 scale = ParseJsonToV3(data["scale"]);
        BoxData abox = new BoxData();
        abox.type = GetTypeByName(name);
        JsonData meshdata = data["meshData"];
        List<Vector3> vList = new List<Vector3>();
        List<int> index = new List<int>();
        List<Vector2> uvs = new List<Vector2>();
        List<Vector3> normals = new List<Vector3>();
        for (int i = 0; i < meshdata["vertices"].Count; i++)
        {
            Vector3 item = ParseJsonToV3(meshdata["vertices"][i]);
            vList.Add(new Vector3(item.x * scale.x, item.y * scale.y, item.z * scale.z));
        }
        for (int i = 0; i < meshdata["index"].Count; i++)
        {
            index.Add((int)meshdata["index"][i]);
        }
        for (int i = 0; i < meshdata["uv"].Count; i++)
        {
            // UVs are parsed as Vector3 and converted implicitly to Vector2, dropping z, so each
            // uv entry needs an "x", "y" and "z".
            uvs.Add(ParseJsonToV3(meshdata["uv"][i]));
        }
        for (int i = 0; i < meshdata["normals"].Count; i++)
        {
            normals.Add(ParseJsonToV3(meshdata["normals"][i]));
        }
        GameObject go = new GameObject(name);
        go.transform.parent = parent != null ? parent.transform : null;
        Vector3 pos = abox.oriLocalPos = ParseJsonToV3(data["pos"]);
        go.transform.localPosition = pos;
        Mesh model = new Mesh();
        model.SetVertices(vList);
        // Every three indices form one triangle in submesh 0.
        model.SetTriangles(index, 0);
        model.SetUVs(0, uvs);
        model.SetNormals(normals);
        MeshFilter mf = go.AddComponent<MeshFilter>();
        mf.sharedMesh = model;
        var cfilter = go.AddComponent<MeshRenderer>();
        string name1 = "248";
        if (ReadJSON.ContainsKey(data, "texName"))
        {
            name1 = data["texName"].ToString();
        }
        cfilter.material = LoadLocalMaterial(name1);

        LoadPicToModel(go, data["texName"]);
        // oriSize is the renderer's world-space bounds, measured after the object is placed.
        abox.oriSize = cfilter.bounds.size;
        abox.box = go;
        abox.oriLocalPos = pos;
        return abox;

    }

    /// <summary>
    /// Builds a board from raw mesh data in the second format. Vertices stay as stored and "scale"
    /// goes on the transform; UVs are read as two-component vectors.
    /// </summary>
    private static BoxData ParseVertexJsonToMesh2(JsonData data, GameObject parent = null)
    {
        string name = data["name"].ToString();
        BoxData abox = new BoxData();
        abox.type = GetTypeByName(name);
        JsonData meshdata = data["meshData"];
        List<Vector3> vList = new List<Vector3>();
        List<int> index = new List<int>();
        List<Vector2> uvs = new List<Vector2>();
        List<Vector3> normals = new List<Vector3>();
        for (int i = 0; i < meshdata["vertices"].Count; i++)
        {
            Vector3 item = ParseJsonToV3(meshdata["vertices"][i]);
            vList.Add(new Vector3(item.x, item.y, item.z));
        }
        for (int i = 0; i < meshdata["index"].Count; i++)
        {
            index.Add((int)meshdata["index"][i]);
        }
        for (int i = 0; i < meshdata["uv"].Count; i++)
        {
            uvs.Add(ParseJsonToV2(meshdata["uv"][i]));
        }
        for (int i = 0; i < meshdata["normals"].Count; i++)
        {
            normals.Add(ParseJsonToV3(meshdata["normals"][i]));
        }
        GameObject go = new GameObject(name);
        go.transform.parent = parent != null ? parent.transform : null;
        go.transform.localScale = ParseJsonToV3(data["scale"]);
        abox.oriLocalPos = ParseJsonToV3(data["localPos"]);
        go.transform.localPosition = ParseJsonToV3(data["localPos"]);
        Mesh model = new Mesh();
        model.SetVertices(vList);
        model.SetTriangles(index, 0);
        model.SetUVs(0, uvs);
        model.SetNormals(normals);
        MeshFilter mf = go.AddComponent<MeshFilter>();
        mf.mesh= model;
        var cfilter = go.AddComponent<MeshRenderer>();
        string name1 = "248";
        if (ReadJSON.ContainsKey(data, "texName"))
        {
            name1 = data["texName"].ToString();
        }
        cfilter.material = LoadLocalMaterial(name1);

        // Unity fits a BoxCollider added to an object with a mesh to the mesh bounds;
        // ParseJsonToData2 relies on this collider already being here.
        var cols = go.AddComponent<BoxCollider>();
        LoadPicToModel(go,data["texName"]);
        abox.oriSize = cfilter.bounds.size;
        abox.box = go;
        return abox;
    }

    /// <summary>
    /// Only the key "248" selects m_LogColor; every other key, including texture ids, selects
    /// m_brownColor. The material is instantiated, so a texture assigned later changes only this
    /// copy.
    /// </summary>
    private static Material LoadLocalMaterial(string name)
    {
        if (name == "248")
        {
            name = "m_LogColor";
        }
        else
        {
            name = "m_brownColor";
        }
        Material mat = UnityEngine.Object.Instantiate(Resources.Load<Material>("Mat/" + name));
        return mat;
    }

    /// <summary>
    /// Reads "x", "y", "z" and "w" through their string forms; the three helpers here need every
    /// listed key to be present.
    /// </summary>
    private static Quaternion ParseJsonToV4(JsonData data)
    {
        return new Quaternion(float.Parse(data["x"].ToString()), float.Parse(data["y"].ToString()),float.Parse(data["z"].ToString()), float.Parse(data["w"].ToString()));
    }
    private static Vector3 ParseJsonToV3(JsonData data)
    {
        return new Vector3(float.Parse(data["x"].ToString()), float.Parse(data["y"].ToString()), float.Parse(data["z"].ToString()));
    }
    private static Vector2 ParseJsonToV2(JsonData data)
    {
        return new Vector2(float.Parse(data["x"].ToString()), float.Parse(data["y"].ToString()));
    }
    /// <summary>
    /// Lowercases name, splits it on '_' and matches only the first part exactly: "851_door" gives
    /// Door, "85_a" gives GroupBoards, and anything unmatched gives Board.
    /// </summary>
    static BoxType GetTypeByName(string name, string m_name = null)
    {
        string n = name.ToLower();
        string[] parts = n.Split('_');
        switch (parts[0])
        {
            case "80":
                {
                    return BoxType.Frame;
                }
            case "81":
                {
                    return BoxType.ClosetFloor;
                }
            case "82":
                {
                    return BoxType.ClosetCeil;
                }
            case "83":
                {
                    return BoxType.KitchenBox;
                }
            case "84":
                {
                    return BoxType.KitchenCeil;
                }
            case "85":
                {
                    return BoxType.GroupBoards;
                }
            case "851":
                {
                    return BoxType.Door;
                }
            case "86":
                {
                    return BoxType.Lintel;
                }
            case "87":
                {
                    return BoxType.Pillar;
                }
            case "88":
                {
                    return BoxType.Handle;
                }
            case "drawer":
                {
                    return BoxType.Drawer;
                }
            case "89":
                {
                    return BoxType.DoorFrame;
                }
        }
        return BoxType.Board;
    }

    static void DrawerFaceDetect(BoxData closet)
    {
    }

    static void AddTexToBoard(GameObject obj, int color)
    {
    }

    /// <summary>
    /// Formats imgID into IUrl.MapPicUrl and requests the picture; a null id requests nothing.
    /// </summary>
    static void LoadPicToModel(GameObject obj, JsonData imgID)
    {
        if(imgID!= null)
        AssetDownloadMgr.LoadPic(string.Format(script.common.IUrl.MapPicUrl,imgID), obj, LoadImgCpl);
    }
    /// <summary>
    /// The object may have been destroyed while the picture downloaded, so the texture is applied
    /// only if it still exists.
    /// </summary>
    static void LoadImgCpl(Texture2D img, GameObject obj)
    {
        if (obj)
            obj.GetComponent<MeshRenderer>().material.mainTexture=img;
    }
    /// <summary>
    /// Carries the target parent, record and position through a download as the callback's untyped
    /// state object.
    /// </summary>
    public class HandleDep
    {
        public BoxData boxdata;
        public GameObject parent;
        public Vector3 localPos;
    }
    /// <summary>
    /// Places a downloaded handle at the stored localPos under the parent and makes it the record's
    /// box.
    /// </summary>
    static void LoadHandleCpl(GameObject handle, object data)
    {
        HandleDep d = data as HandleDep;
        handle.transform.SetParent(d.parent.transform);
        handle.transform.localPosition = d.localPos;
        handle.transform.localRotation = Quaternion.identity;
        d.boxdata.box = handle;
        ClosetHandleMgr.AddHandleEvt(d.parent, handle);
    }
    /// <summary>
    /// Like LoadHandleCpl, but the handle is centered on the parent's front face by Get9Pos instead
    /// of using localPos.
    /// </summary>
    static void LoadHandleAlone(GameObject handle, object data)
    {
        HandleDep d = data as HandleDep;
        handle.transform.SetParent(d.parent.transform);
        handle.transform.localPosition = Get9Pos(d.parent, handle, YiGuiSystem.AnZhuangPosition.Center);
        handle.transform.localRotation = Quaternion.identity;
        d.boxdata.box = handle;
        ClosetHandleMgr.AddHandleEvt(d.parent, handle);
    }
    /// <summary>
    /// Same as LoadHandleAlone, and also moves the handle onto the "Board" layer.
    /// </summary>
    static void LoadHandleAlone2(GameObject handle, object data)
    {
        HandleDep d = data as HandleDep;
        handle.transform.SetParent(d.parent.transform);
        handle.transform.localPosition = Get9Pos(d.parent, handle, YiGuiSystem.AnZhuangPosition.Center);
        handle.transform.localRotation = Quaternion.identity;
        d.boxdata.box = handle;
        handle.layer = LayerMask.NameToLayer("Board");
        ClosetHandleMgr.AddHandleEvt(d.parent, handle);
    }
    /// <summary>
    /// Returns a handle's local position on one of nine spots of a door's face. Both objects need
    /// BoxColliders, and half extents come from the door's scale times its collider size. For
    /// example, a door with scale 1 and collider (0.5,2,0.02), and a handle with scale 1 and
    /// collider depth 0.04 centered at z 0, give thickness 0.03, Center (0,0,0.03) and Right
    /// (0.19,0,0.03).
    /// </summary>
    public static Vector3 Get9Pos(GameObject door,GameObject handle,YiGuiSystem.AnZhuangPosition part)
    {
        // The handle is parented first, so the localScale read next is relative to the door.
        handle.transform.SetParent(door.transform);
        Vector3 doorScale = door.transform.localScale;
        Vector3 handleScale = handle.transform.localScale;
        var doorCols = door.GetComponent<BoxCollider>();
        var hanCols = handle.GetComponent<BoxCollider>();
        var pcWidth = doorScale.x * doorCols.size.x * 0.5f;
        var pcHeight = doorScale.y * doorCols.size.y * 0.5f;
        var pcThickness = doorScale.z * doorCols.size.z * 0.5f;
        var hcWidth = pcWidth * handleScale.x;
        var hcHeight = pcHeight * handleScale.y;
        var hcThickness =pcThickness*handleScale.z ;
        Vector3 pos = new Vector3();
        try
        {
            // Adds the handle's own half depth, corrected for its collider center. If reading the
            // handle's collider throws, for example when it has none, the door's half thickness is
            // used alone and a message is logged.
            hcThickness += handleScale.z * hanCols.size.z * 0.5f - hanCols.center.z*handleScale.z;
        }catch
        {
            Alchemy.UFrame.ZDebug("该把手 是多层级模型");
        }
        switch(part)
        {
            case YiGuiSystem.AnZhuangPosition.Center:

                pos = new Vector3(0, 0, hcThickness);

                break;
            case YiGuiSystem.AnZhuangPosition.Down:
                pos = new Vector3(0,-hcHeight,hcThickness);
                // Spots at the edges are pulled 0.06 back toward the middle so the handle stays on
                // the face.
                pos.y += 0.06f;
                break;
            case YiGuiSystem.AnZhuangPosition.Left:
                pos = new Vector3(-hcWidth, 0, hcThickness);
                pos.x += 0.06f;
                break;
            case YiGuiSystem.AnZhuangPosition.LeftDown:
                pos = new Vector3(-hcWidth, -hcHeight, hcThickness);
                pos.x += 0.06f;
                pos.y += 0.06f;
                break;
            case YiGuiSystem.AnZhuangPosition.LeftUp:
                pos = new Vector3(-hcWidth, hcHeight, hcThickness);
                pos.x += 0.06f;
                pos.y -= 0.06f;
                break;
            case YiGuiSystem.AnZhuangPosition.Right:
                pos = new Vector3(hcWidth, 0, hcThickness);
                pos.x -= 0.06f;
                break;
            case YiGuiSystem.AnZhuangPosition.RightDown:
                pos = new Vector3(hcWidth, -hcHeight, hcThickness);
                pos.x -= 0.06f;
                pos.y += 0.06f;
                break;
            case YiGuiSystem.AnZhuangPosition.RightUp:
                pos = new Vector3(hcWidth, hcHeight, hcThickness);
                pos.x -= 0.06f;
                pos.y -= 0.06f;
                break;
            case YiGuiSystem.AnZhuangPosition.Up:
                pos = new Vector3(0, hcHeight, hcThickness);
                pos.y -= 0.06f;
                break;
        }
        return pos;
    }
    /// <summary>
    /// Joins month, day, millisecond and four random numbers from 0 to 999 with no separators: 3,
    /// 14, 52 and 7, 123, 999, 40 give "314527123999940".
    /// </summary>
    private static string CreateID()
    {
        var now = DateTime.Now;
        string id = string.Format("{0}{1}{2}{3}{4}{5}{6}",
            now.Month, now.Day, now.Millisecond,
            UnityEngine.Random.Range(0, 1000), UnityEngine.Random.Range(0, 1000), UnityEngine.Random.Range(0, 1000), UnityEngine.Random.Range(0, 1000));
        return id;
    }
    /// <summary>
    /// Returns the smallest axis of the bounds of the first direct child with a MeshRenderer:
    /// bounds (0.6,2,0.018) give 0.018. Returns 0 when no direct child has one.
    /// </summary>
    static float GetMinSize(GameObject obj)
    {
        foreach (Transform item in obj.transform)
        {
            var ft = item.GetComponent<MeshRenderer>();
            if (ft)
            {
                var bsize = ft.bounds.size;
                return Mathf.Min(bsize.x, bsize.y, bsize.z);
            }
            else if (item.childCount > 0)
            {
                GetMinSize(item.gameObject);
            }
        }
        return 0;
    }
}
