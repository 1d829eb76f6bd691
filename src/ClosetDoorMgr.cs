using Alchemy;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hides, shows, opens and closes the doors of closets. A board dragged over a cabinet hides that cabinet's doors
/// so that the inside can be seen (HideDoor) and shows them again when it leaves or is dropped
/// (ShowDoor). The cabinet show toggle hides or shows the doors of every closet at once.
/// The open buttons (UI_OpenDoor, UI_OpenDrawer) turn doors open about their hinge and slide drawers out.
/// A door is a part registered in ClosetTools.dicClosets with the type Door.
/// </summary>
public class ClosetDoorMgr
{
    /// <summary>
    /// Doors hidden by HideDoor, shown again by ShowDoor.
    /// </summary>
    static List<GameObject> hiddenDoors = new List<GameObject>();
    static GameObject hiddenCabinet;
    /// <summary>
    /// True while HideAllDoor is in force; ShowDoor then leaves the doors hidden.
    /// </summary>
    static bool allHidden;

    /// <summary>
    /// Hides the doors of the cabinet that holds the given object (the cabinet itself, one of its
    /// boards or a door). Doors of a cabinet hidden before are shown again first.
    /// </summary>
    public static void HideDoor(GameObject obj)
    {
        if (!obj) return;
        GameObject cabinet = GetCabinet(obj);
        if (cabinet == hiddenCabinet && hiddenDoors.Count > 0) return;
        ShowDoor();
        hiddenCabinet = cabinet;
        foreach (GameObject door in GetDoors(cabinet.transform))
        {
            if (door.activeSelf)
            {
                door.SetActive(false);
                hiddenDoors.Add(door);
            }
        }
    }

    /// <summary>
    /// Shows the doors that HideDoor hid.
    /// </summary>
    public static void ShowDoor()
    {
        if (!allHidden)
        {
            foreach (GameObject door in hiddenDoors)
            {
                if (door) door.SetActive(true);
            }
        }
        hiddenDoors.Clear();
        hiddenCabinet = null;
    }

    /// <summary>
    /// Shows the doors of every closet.
    /// </summary>
    public static void ShowAllDoor()
    {
        allHidden = false;
        hiddenDoors.Clear();
        hiddenCabinet = null;
        foreach (GameObject door in GetAllDoors())
        {
            door.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the doors of every closet.
    /// </summary>
    public static void HideAllDoor()
    {
        allHidden = true;
        foreach (GameObject door in GetAllDoors())
        {
            door.SetActive(false);
        }
    }

    /// <summary>
    /// Doors and drawers that the open buttons pulled open, with where they stood closed.
    /// </summary>
    static Dictionary<GameObject, KeyValuePair<Vector3, Quaternion>> opened = new Dictionary<GameObject, KeyValuePair<Vector3, Quaternion>>();
    /// <summary>
    /// The hinge side picked for a door in the attribute panel ("left", "right", "up", "down").
    /// </summary>
    static Dictionary<GameObject, string> hinges = new Dictionary<GameObject, string>();

    /// <summary>
    /// Hands the open buttons on to the doors and drawers: the button at the mouse (the selected
    /// door or the doors of the selected closet), the toolbar's "open all", and the hinge side.
    /// </summary>
    public static void ListenOpen()
    {
        UI_OpenDoor.ClickEvt += OpenSelected;
        UI_OpenDoor.ClickAllEvt += () => OpenAll(GetAllDoors());
        UI_OpenDrawer.ClickAllEvt += () => OpenAll(GetAllDrawers());
        UI_OpenDoor.doorDir += SetHinge;
    }

    static List<GameObject> SelectedFronts()
    {
        GameObject sel = SelectionMgr.selectedObj;
        if (sel && IsDoor(sel)) return new List<GameObject> { sel };
        return new List<GameObject>(UI_OpenDoor.doorList);
    }

    static void OpenSelected()
    {
        foreach (GameObject door in SelectedFronts())
        {
            if (door) Open(door, !opened.ContainsKey(door));
        }
    }

    static void SetHinge(string dir)
    {
        if (dir == null) return;
        foreach (GameObject door in SelectedFronts())
        {
            if (!door) continue;
            bool wasOpen = opened.ContainsKey(door);
            if (wasOpen) Open(door, false);
            hinges[door] = dir;
            if (wasOpen) Open(door, true);
        }
    }

    /// <summary>
    /// Opens all the given fronts, or closes them all when any of them is open.
    /// </summary>
    static void OpenAll(List<GameObject> fronts)
    {
        bool anyOpen = false;
        foreach (GameObject front in fronts)
        {
            if (opened.ContainsKey(front)) anyOpen = true;
        }
        foreach (GameObject front in fronts)
        {
            Open(front, !anyOpen);
        }
    }

    /// <summary>
    /// A door turns 90 degrees out of its closet about its hinge edge; a drawer slides out of its
    /// closet by half the closet's depth. Closing puts it back where it stood.
    /// </summary>
    static void Open(GameObject front, bool open)
    {
        KeyValuePair<Vector3, Quaternion> closed;
        if (!open)
        {
            if (opened.TryGetValue(front, out closed))
            {
                front.transform.localPosition = closed.Key;
                front.transform.localRotation = closed.Value;
                opened.Remove(front);
            }
            return;
        }
        if (opened.ContainsKey(front)) return;
        BoxCollider bc = front.GetComponent<BoxCollider>();
        if (!bc) return;
        opened[front] = new KeyValuePair<Vector3, Quaternion>(front.transform.localPosition, front.transform.localRotation);
        Transform t = front.transform;
        Vector3 s = t.lossyScale;
        Vector3 center = t.TransformPoint(bc.center);
        Vector3 right = t.right * bc.size.x * s.x * 0.5f;
        Vector3 up = t.up * bc.size.y * s.y * 0.5f;
        Vector3 face = t.forward * bc.size.z * s.z * 0.5f;
        if (IsDrawer(front))
        {
            BoxCollider cabinet = GetCabinet(front).GetComponent<BoxCollider>();
            float depth = cabinet ? cabinet.size.z * cabinet.transform.lossyScale.z : bc.size.z * s.z;
            t.position += t.forward * depth * 0.5f;
            return;
        }
        string hinge;
        if (!hinges.TryGetValue(front, out hinge)) hinge = "left";
        switch (hinge)
        {
            case "right":
                t.RotateAround(center + right + face, t.up, 90f);
                break;
            case "up":
                t.RotateAround(center + up + face, t.right, -90f);
                break;
            case "down":
                t.RotateAround(center - up + face, t.right, 90f);
                break;
            default:
                t.RotateAround(center - right + face, t.up, -90f);
                break;
        }
    }

    static List<GameObject> GetAllDrawers()
    {
        List<GameObject> drawers = new List<GameObject>();
        foreach (GameObject part in new List<GameObject>(ClosetTools.dicClosets.Keys))
        {
            if (!part) continue;
            foreach (Transform t in part.GetComponentsInChildren<Transform>(true))
            {
                if (IsDrawer(t.gameObject) && !drawers.Contains(t.gameObject)) drawers.Add(t.gameObject);
            }
        }
        return drawers;
    }

    /// <summary>
    /// A part registered as a drawer, or a board named as one ("chouti_"), the way the selection
    /// finds the drawers of a cabinet.
    /// </summary>
    static bool IsDrawer(GameObject obj)
    {
        BoxData bd;
        if (ClosetTools.dicClosets.TryGetValue(obj, out bd) && bd != null && bd.type == BoxType.Drawer)
        {
            return true;
        }
        return obj.name.Contains("chouti_");
    }

    /// <summary>
    /// The outermost registered closet part above the object: the cabinet that holds it.
    /// </summary>
    static GameObject GetCabinet(GameObject obj)
    {
        Transform cabinet = obj.transform;
        for (Transform t = obj.transform.parent; t != null; t = t.parent)
        {
            if (ClosetTools.dicClosets.ContainsKey(t.gameObject))
            {
                cabinet = t;
            }
        }
        return cabinet.gameObject;
    }

    static List<GameObject> GetDoors(Transform cabinet)
    {
        List<GameObject> doors = new List<GameObject>();
        foreach (Transform t in cabinet.GetComponentsInChildren<Transform>(true))
        {
            if (IsDoor(t.gameObject))
            {
                doors.Add(t.gameObject);
            }
        }
        return doors;
    }

    static List<GameObject> GetAllDoors()
    {
        List<GameObject> doors = new List<GameObject>();
        foreach (GameObject part in new List<GameObject>(ClosetTools.dicClosets.Keys))
        {
            if (!part) continue;
            foreach (GameObject door in GetDoors(part.transform))
            {
                if (!doors.Contains(door)) doors.Add(door);
            }
        }
        return doors;
    }

    /// <summary>
    /// A part registered as a door, or a board named as a door ("pingbanmen", "Door"), the way the
    /// selection finds the doors of a cabinet.
    /// </summary>
    static bool IsDoor(GameObject obj)
    {
        BoxData bd;
        if (ClosetTools.dicClosets.TryGetValue(obj, out bd) && bd != null && bd.type == BoxType.Door)
        {
            return true;
        }
        return obj.name.Contains("pingbanmen") || obj.name.Contains("Door");
    }
}
