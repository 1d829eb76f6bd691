using Alchemy;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the handle of each door and drawer front: which model it is (the goods id saved with the
/// closet), where it sits on the front, its angle and offset. Selecting a door or drawer shows its
/// handle in the attribute panel (an OnEditHandle "add"); the handle row's edits and delete come
/// back as OnEditHandle messages and are applied here. A handle style picked in the material
/// picker replaces the handles of the fronts listed in handleParentList.
/// </summary>
public class ClosetHandleMgr
{
    /// <summary>
    /// The handle model that ClosetJsonMgr puts on a new door or drawer.
    /// </summary>
    public const int DefaultHandleID = 6685;

    /// <summary>
    /// Door or drawer front -> its handle (arg_obj) and settings; arg_id is the handle's goods id.
    /// </summary>
    public static Dictionary<GameObject, MessageDef.OnEditHandle> dicHandle = new Dictionary<GameObject, MessageDef.OnEditHandle>();

    /// <summary>
    /// The fronts whose handles a newly picked handle style replaces (see UpdateHandleData).
    /// </summary>
    public static List<GameObject> handleParentList = new List<GameObject>();

    static bool listening;

    /// <summary>
    /// Records the handle that now sits on a door or drawer front. A front that had a handle keeps
    /// its settings and model id; a new one gets the default model, at the centre.
    /// </summary>
    public static void AddHandleEvt(GameObject door, GameObject handle)
    {
        Listen();
        MessageDef.OnEditHandle old;
        dicHandle.TryGetValue(door, out old);
        dicHandle[door] = new MessageDef.OnEditHandle
        {
            type = PartType.handle,
            arg_obj = handle,
            arg_position = old != null ? old.arg_position : YiGuiSystem.AnZhuangPosition.Center,
            arg_angle = old != null ? old.arg_angle : 0,
            arg_dist = old != null ? old.arg_dist : Vector2.zero,
            arg_id = old != null ? old.arg_id : DefaultHandleID,
            arg_rawImg = old != null ? old.arg_rawImg : null,
            arg_type = MessageDef.EditHandleType.add
        };
    }

    /// <summary>
    /// Fills handleParentList with the fronts of the selected closet that a style of this part
    /// type applies to: drawers for a drawer, doors for a door, both otherwise.
    /// </summary>
    public static void UpdateHandleData(PartType type)
    {
        handleParentList.Clear();
        if (type != PartType.drawer)
        {
            AddFronts(UI_OpenDoor.doorList);
        }
        if (type != PartType.coverTheDoor)
        {
            AddFronts(UI_OpenDrawer.drawerList);
        }
        // A single selected door or drawer that is not in the lists above, with a handle or without.
        GameObject sel = SelectionMgr.selectedObj;
        BoxType selType = sel ? ClosetTools.GetData(sel).type : BoxType.Board;
        if (handleParentList.Count == 0 && (selType == BoxType.Door || selType == BoxType.Drawer))
        {
            handleParentList.Add(sel);
        }
    }

    static void AddFronts(List<GameObject> fronts)
    {
        foreach (GameObject front in fronts)
        {
            if (front && !handleParentList.Contains(front))
            {
                handleParentList.Add(front);
            }
        }
    }

    /// <summary>
    /// Downloads the handle model at url (a goods info address ending in the goods id) and puts it
    /// on each front in parents in place of its handle. Only a handle style pick does this.
    /// </summary>
    public static void LoadHanldeModelAll(string url, List<GameObject> parents, AttrType type)
    {
        if (type != AttrType.handleStyle && type != AttrType.handle) return;
        int id;
        int.TryParse(url.Substring(url.LastIndexOf('=') + 1), out id);
        foreach (GameObject front in new List<GameObject>(parents))
        {
            if (!front) continue;
            AssetDownloadMgr.LoadModel(url, LoadHandleCpl, new HandleLoad { front = front, id = id });
        }
    }

    class HandleLoad
    {
        public GameObject front;
        public int id;
    }

    static void LoadHandleCpl(GameObject handle, object data)
    {
        HandleLoad d = data as HandleLoad;
        if (!d.front)
        {
            RemovePart(handle);
            return;
        }
        MessageDef.OnEditHandle old;
        if (dicHandle.TryGetValue(d.front, out old) && old.arg_obj && old.arg_obj != handle)
        {
            RemovePart(old.arg_obj);
        }
        handle.transform.SetParent(d.front.transform);
        handle.transform.localRotation = Quaternion.identity;
        handle.layer = LayerMask.NameToLayer("Board");
        AddHandleEvt(d.front, handle);
        dicHandle[d.front].arg_id = d.id;
        Place(dicHandle[d.front]);
    }

    /// <summary>
    /// Puts a handle where its settings say: one of the nine points of the front, moved by the
    /// offset (mm, horizontal and vertical) and turned by the angle about the front's normal.
    /// </summary>
    static void Place(MessageDef.OnEditHandle h)
    {
        GameObject handle = h.arg_obj;
        GameObject front = handle.transform.parent ? handle.transform.parent.gameObject : null;
        if (!front || !front.GetComponent<BoxCollider>()) return;
        handle.transform.localRotation = Quaternion.Euler(0, 0, h.arg_angle);
        Vector3 pos = ClosetJsonMgr.Get9Pos(front, handle, h.arg_position);
        // The offset is in millimetres of the world; local units of the front are scaled by it.
        Vector3 s = front.transform.lossyScale;
        pos.x += s.x != 0 ? h.arg_dist.x * 0.001f / s.x : 0;
        pos.y += s.y != 0 ? h.arg_dist.y * 0.001f / s.y : 0;
        handle.transform.localPosition = pos;
    }

    static void Listen()
    {
        if (listening) return;
        listening = true;
        MessageInterface<MessageDef.OnEditHandle>.msgHandler += OnEditHandle;
        SelectionMgr.AddSelectionEvtListener(OnFrontSelected, BoxType.Door);
        SelectionMgr.AddSelectionEvtListener(OnFrontSelected, BoxType.Drawer);
    }

    /// <summary>
    /// A selected door shows its handle in the attribute panel (only a door's panel has a handle
    /// section); the doors of a selected closet are passed over.
    /// </summary>
    static void OnFrontSelected(GameObject front)
    {
        MessageDef.OnEditHandle h;
        if (front != SelectionMgr.selectedObj || ClosetTools.GetData(front).type != BoxType.Door) return;
        if (front && dicHandle.TryGetValue(front, out h) && h.arg_obj)
        {
            MessageInterface<MessageDef.OnEditHandle>.Dispatch(new MessageDef.OnEditHandle
            {
                type = PartType.handle,
                arg_obj = h.arg_obj,
                arg_position = h.arg_position,
                arg_angle = h.arg_angle,
                arg_dist = h.arg_dist,
                arg_id = h.arg_id,
                arg_rawImg = h.arg_rawImg,
                arg_type = MessageDef.EditHandleType.add
            });
        }
    }

    /// <summary>
    /// Edits or deletes the handle that a handle row names (arg_obj is the handle).
    /// </summary>
    static void OnEditHandle(MessageDef.OnEditHandle arg)
    {
        if (arg.arg_obj == null) return;
        GameObject front = null;
        foreach (KeyValuePair<GameObject, MessageDef.OnEditHandle> kvp in dicHandle)
        {
            if (kvp.Value.arg_obj == arg.arg_obj)
            {
                front = kvp.Key;
                break;
            }
        }
        if (front == null) return;
        MessageDef.OnEditHandle h = dicHandle[front];
        if (arg.arg_type == MessageDef.EditHandleType.editor)
        {
            h.arg_position = arg.arg_position;
            h.arg_angle = arg.arg_angle;
            h.arg_dist = arg.arg_dist;
            Place(h);
        }
        else if (arg.arg_type == MessageDef.EditHandleType.delete)
        {
            dicHandle.Remove(front);
            RemovePart(h.arg_obj);
        }
    }

    static void RemovePart(GameObject obj)
    {
        if (!obj) return;
        foreach (Transform t in obj.GetComponentsInChildren<Transform>(true))
        {
            ClosetTools.dicClosets.Remove(t.gameObject);
        }
        Object.Destroy(obj);
    }
}
