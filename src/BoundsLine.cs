/*
 * Draws wireframe boxes around selected objects with GL immediate mode and keeps the static
 * selection set that those boxes represent. Constructing a BoundsLine subscribes its handler to
 * UFrame.OnPostREvt, so every time that event is raised, each entry of the shared dicPrepare is
 * redrawn with one material owned by the instance. DrawLine adds or recolors an entry and enables
 * the object's OpenGLOutLine. CancelDraw and CancelLastDraw remove entries, and CancelAllDraw
 * empties the set and turns rotation back on.
 */
using Alchemy;
using System.Collections.Generic;
using UnityEngine;

public class BoundsLine
{
	public class DrawData
	{
		public GameObject prepareObj;
		public Color usedColor;
	}
	/// <summary>
	/// One material serves every box; its color is overwritten per entry just before SetPass, so
	/// each box is drawn in its own color.
	/// </summary>
	Material lineMat = GameObject.Instantiate(Resources.Load<Material>("UIComp/Bounds"));

	/// <summary>
	/// Keyed by the object itself, so one object holds at most one entry and a repeated DrawLine
	/// only changes its color.
	/// </summary>
	public static Dictionary<GameObject, DrawData> dicPrepare = new Dictionary<GameObject, DrawData>();

	/// <summary>
	/// Destroyed objects found while drawing are gathered here and removed after the loop, because
	/// the dictionary cannot be changed while it is being enumerated.
	/// </summary>
	List<GameObject> removedList = new List<GameObject>();
	public BoundsLine()
    {
        UFrame.OnPostREvt += OnPostREvtHdl;
        
    }

	void OnPostREvtHdl()
	{
		foreach (DrawData data in dicPrepare.Values)
		{
			// Unity's overloaded bool test is false for destroyed objects, so such entries are
			// skipped and queued for removal.
			if (!data.prepareObj)
			{
				removedList.Add(data.prepareObj);
				continue;
			}
			lineMat.color = data.usedColor;
			BoxCollider bcDemo = data.prepareObj.GetComponent<BoxCollider>();
			// Corners are the BoxCollider's local center plus or minus half its size, transformed
			// to world space; for example, size (2,1,4) at center zero gives local corners at x
			// ±1, y ±0.5, z ±2.
			Vector3 bsize = bcDemo.size / 2;
			Vector3 bcenter = bcDemo.center;
			Vector3 leftD = data.prepareObj.transform.TransformPoint(new Vector3(bcenter.x - bsize.x, bcenter.y - bsize.y, bcenter.z - bsize.z));
			Vector3 rightD = data.prepareObj.transform.TransformPoint(new Vector3(bcenter.x + bsize.x, bcenter.y - bsize.y, bcenter.z - bsize.z));
			Vector3 rightD2 = data.prepareObj.transform.TransformPoint(new Vector3(bcenter.x + bsize.x, bcenter.y - bsize.y, bcenter.z + bsize.z));
			Vector3 leftD2 = data.prepareObj.transform.TransformPoint(new Vector3(bcenter.x - bsize.x, bcenter.y - bsize.y, bcenter.z + bsize.z));
			Vector3 leftU = data.prepareObj.transform.TransformPoint(new Vector3(bcenter.x - bsize.x, bcenter.y + bsize.y, bcenter.z - bsize.z));
			Vector3 rightU = data.prepareObj.transform.TransformPoint(new Vector3(bcenter.x + bsize.x, bcenter.y + bsize.y, bcenter.z - bsize.z));
			Vector3 rightU2 = data.prepareObj.transform.TransformPoint(new Vector3(bcenter.x + bsize.x, bcenter.y + bsize.y, bcenter.z + bsize.z));
			Vector3 leftU2 = data.prepareObj.transform.TransformPoint(new Vector3(bcenter.x - bsize.x, bcenter.y + bsize.y, bcenter.z + bsize.z));

			GL.PushMatrix();
			lineMat.SetPass(0);
			// Bottom face as a closed strip with the first corner repeated, then the top face,
			// then four vertical edges joining matching corners.
			GL.Begin(GL.LINE_STRIP);
			GL.Vertex(leftD);
			GL.Vertex(rightD);
			GL.Vertex(rightD2);
			GL.Vertex(leftD2);
			GL.Vertex(leftD);
			GL.End();
			GL.Begin(GL.LINE_STRIP);
			GL.Vertex(leftU);
			GL.Vertex(rightU);
			GL.Vertex(rightU2);
			GL.Vertex(leftU2);
			GL.Vertex(leftU);
			GL.End();
			GL.Begin(GL.LINES);
			GL.Vertex(leftD);
			GL.Vertex(leftU);
			GL.End();
			GL.Begin(GL.LINES);
			GL.Vertex(rightD);
			GL.Vertex(rightU);
			GL.End();
			GL.Begin(GL.LINES);
			GL.Vertex(rightD2);
			GL.Vertex(rightU2);
			GL.End();
			GL.Begin(GL.LINES);
			GL.Vertex(leftD2);
			GL.Vertex(leftU2);
			GL.End();
			GL.PopMatrix();
		}

		foreach (GameObject item in removedList)
		{
			CancelDraw(item);
		}
	}

    public static void DrawLine(GameObject obj, Color color)
	{
		if (dicPrepare.ContainsKey(obj))
		{
			dicPrepare[obj].usedColor = color;
		}
		else
			dicPrepare.Add(obj, new DrawData() { prepareObj = obj, usedColor = color });

		// lastObj only remembers the most recent call, so CancelLastDraw removes just that one
		// entry.
		lastObj = obj;
		if (lastObj != null && lastObj.GetComponent<OpenGLOutLine>())
		{
			lastObj.GetComponent<OpenGLOutLine>().enabled = true;
		}
		// Selecting stops ClosetDrag rotation; CancelAllDraw is where it is turned back on.
		ClosetDrag.isRotate = false;
	}

	public static void CancelDraw(GameObject obj)
	{

		dicPrepare.Remove(obj);
	}

	private static GameObject lastObj;
	public static void CancelLastDraw()
	{
		if (lastObj)
			dicPrepare.Remove(lastObj);
	}

	public static void CancelAllDraw()
	{
		dicPrepare.Clear();
		if (lastObj != null && lastObj.GetComponent<OpenGLOutLine>() != null)
			lastObj.GetComponent<OpenGLOutLine>().enabled = false;
		ClosetDrag.isRotate = true;
		ClosetTools.ClearTopLineCabinet();
	}

	public static List<GameObject> GetSelectedBox()
	{
		List<GameObject> temp = new List<GameObject>();
		foreach (KeyValuePair<GameObject, DrawData> item in dicPrepare)
		{
			temp.Add(item.Key);
		}
		return temp;
	}

    /// <summary>
    /// Reads the top-line cabinet map of ClosetTools rather than dicPrepare and returns its values.
    /// </summary>
    public static List<GameObject> GetSelectedCabinet()
	{
		List<GameObject> temp = new List<GameObject>();
		foreach (KeyValuePair<string, GameObject> item in ClosetTools.GetTopLineCabinet())
		{
			temp.Add(item.Value);
		}
		return temp;
	}
}
