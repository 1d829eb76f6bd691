using Alchemy;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hides and shows the doors of closets. A board dragged over a cabinet hides that cabinet's doors
/// so that the inside can be seen (HideDoor) and shows them again when it leaves or is dropped
/// (ShowDoor). The cabinet show toggle hides or shows the doors of every closet at once.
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
