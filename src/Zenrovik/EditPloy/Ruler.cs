/*
 * Measurement overlays. Static methods keep a registry of rulers, each wrapping either a
 * bounding-box source or an edge-list source with a Global or Local type. DisplayAll draws a
 * built-in global box ruler, plus every registered ruler whose type is enabled in the settings. A
 * box ruler draws three colored dimension lines from one corner, and an edge ruler draws each edge
 * pushed outward from the edges' common center. Both end in DisplayEdge, which draws end caps, the
 * line and a length label, sized by distance to the camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
	public class Ruler
	{
		/// <summary>
		/// Drawn only when the global ruler setting is on. It never enters rulers_, so Clear and
		/// Remove do not touch it.
		/// </summary>
		private static Ruler model_ruler_ = new Ruler(new GlobalRulerAABB(), RulerType.Global);
		private static List<Ruler> rulers_ = new List<Ruler>();

		/// <summary>
		/// One constructor sets aabb_ and clears edge_, the other does the reverse; Display draws
		/// whichever is set.
		/// </summary>
		private IRulerAABB aabb_;
		private IRulerEdges edge_;

		private RulerType type_ = RulerType.Local;

		public Ruler(IRulerAABB aabb, RulerType type)
		{
			aabb_ = aabb;
			edge_ = null;
			type_ = type;
		}

		public Ruler(IRulerEdges edge, RulerType type)
		{
			aabb_ = null;
			edge_ = edge;
			type_ = type;
		}

		public static void Add(IRulerAABB aabb, RulerType type = RulerType.Global)
		{
			rulers_.Add(new Ruler(aabb, type));
		}

		public static void Add(IRulerEdges edge, RulerType type = RulerType.Local)
		{
			rulers_.Add(new Ruler(edge, type));
		}

		/// <summary>
		/// Matches by reference and removes only the first ruler wrapping this source.
		/// </summary>
		public static void Remove(IRulerAABB aabb)
		{
			for (int i = 0; i < rulers_.Count; i++) {
				if (rulers_[i].aabb_ == aabb) {
					rulers_.RemoveAt(i);
					break;
				}
			}
		}

		public static void Remove(IRulerEdges edge)
		{
			for (int i = 0; i < rulers_.Count; i++) {
				if (rulers_[i].edge_ == edge) {
					rulers_.RemoveAt(i);
					break;
				}
			}
		}

		public static void Clear()
		{
			rulers_.Clear();
		}

		public static void DisplayAll()
		{
			if (UModelerSettings.displayGlobalRuler)
				model_ruler_.Display();

			for (int i = 0; i < rulers_.Count; i++) {
				if ((UModelerSettings.displayGlobalRuler && rulers_ [i].type_ == RulerType.Global) ||
					(UModelerSettings.displayLocalRuler && rulers_ [i].type_ == RulerType.Local))
					rulers_[i].Display();
			}
		}

		public void Display()
		{
			if (aabb_ != null) {
				DisplayAABB (aabb_.GetRulerAABB());
			}

			if (edge_ != null) {
				List<RulerEdge> edges = edge_.GetRulerEdges ();

                if (edges == null)
                    return;

				// The box around all edge endpoints supplies the center that each edge is pushed
				// away from.
				AABB aabb = new AABB();
                aabb.Reset();
				for (int i = 0; i < edges.Count; i++) {
					aabb.Add(edges [i].edge.p0);
					aabb.Add(edges [i].edge.p1);
				}

				for (int i = 0; i < edges.Count; i++) {
					Edge barEdge = edges[i].edge.Clone();
					
					// The label shows the original length, measured before the endpoints are
					// moved.
					float oriDist = barEdge.Length;
					float camtoP0;
					float camtoP1;


                    camtoP0 = EditorUtil.DistanceToCamera(barEdge.p0);
                    camtoP1 = EditorUtil.DistanceToCamera(barEdge.p1);

					// Offsets are 0.005 times an endpoint's camera distance: an endpoint 10 units
					// away moves 0.05 outward from the center, then inward along the edge.
					float offset = 0.005f;
					barEdge.p0 = barEdge.p0 + (barEdge.p0 - aabb.GetCenter ()).normalized * (offset * camtoP0);
					barEdge.p0 = barEdge.p0 + (barEdge.p1 - barEdge.p0).normalized * (offset * camtoP1);
					barEdge.p1 = barEdge.p1 + (barEdge.p1 - aabb.GetCenter ()).normalized * (offset * camtoP1);
					barEdge.p1 = barEdge.p1 + (barEdge.p0 - barEdge.p1).normalized * (offset * camtoP1);

					Vector3 axis = (barEdge.p1 - barEdge.p0).normalized;

					// Absolute components let the dominant axis decide the color whatever the
					// edge's direction.
					axis.x = Mathf.Abs(axis.x);
					axis.y = Mathf.Abs(axis.y);
					axis.z = Mathf.Abs(axis.z);

					Color color = Color.red;
					// A red channel of -1, the RulerEdge default, requests automatic color: y
					// dominant gives green, z dominant gives blue, and x dominant or a tie stays
					// red.
					if (edges[i].color.r == -1.0f) {	// Automatic assign color.
						if (axis.y > axis.x && axis.y > axis.z) {
							color = Color.green;
						}
						else if (axis.z > axis.x && axis.z > axis.y) {
							color = Color.blue;
						}
					}
					else {	// manual assign color.
						color = edges[i].color;
					}

					DisplayEdge(barEdge, color, oriDist);
				}
			}
		}

		private void DisplayAABB(AABB aabb)
		{
            // An inverted box, with min above max on all three axes, has nothing to measure.
            if (aabb.min.x > aabb.max.x && aabb.min.y > aabb.max.y && aabb.min.z > aabb.max.z)
                return;

			Vector3[] p = new Vector3[] {
				new Vector3(aabb.min.x, aabb.min.y, aabb.min.z),
				new Vector3(aabb.min.x, aabb.min.y, aabb.max.z),
				new Vector3(aabb.min.x, aabb.max.y, aabb.min.z),
				new Vector3(aabb.min.x, aabb.max.y, aabb.max.z),

				new Vector3(aabb.max.x, aabb.min.y, aabb.min.z),
				new Vector3(aabb.max.x, aabb.min.y, aabb.max.z),
				new Vector3(aabb.max.x, aabb.max.y, aabb.min.z),
				new Vector3(aabb.max.x, aabb.max.y, aabb.max.z),
			};

			// Signs per corner point the three dimension lines from that corner toward the
			// opposite faces. Corner 0 (all min) gets +1 on every axis, and corner 7 (all max)
			// gets -1.
			float[] size_x = new float[] {1.0f, 1.0f, 1.0f, 1.0f, -1.0f, -1.0f, -1.0f, -1.0f };
			float[] size_y = new float[] {1.0f, 1.0f, -1.0f, -1.0f, 1.0f, 1.0f, -1.0f, -1.0f };
			float[] size_z = new float[] {1.0f, -1.0f, 1.0f, -1.0f, 1.0f, -1.0f, 1.0f, -1.0f };

			int minIndex = 0;
			float maxDot = -1;

			Vector3 camPos = EditorUtil.GetLocalCameraPos();
			Vector3 camDir = EditorUtil.GetLocalCameraDir();

			// Picks the corner most directly ahead of the camera, the one with the largest dot
			// product with the view direction.
			for (int i = 0; i < p.Length; i++) {
				Vector3 dir = (p [i] - camPos).normalized;
				float dot = Vector3.Dot (camDir, dir);

				if (dot > maxDot) {
					maxDot = dot;
					minIndex = i;
				}
			}

			Vector3 compp = p[minIndex];
            float dist = EditorUtil.DistanceToCamera(compp);
			// The corner is pushed out from the box center by 0.005 times its camera distance, so
			// the lines sit just off the surface.
			compp = compp + (compp - aabb.GetCenter ()).normalized * 0.005f*dist;

			float[] dims = new float[] { aabb.max.x - aabb.min.x, aabb.max.y - aabb.min.y, aabb.max.z - aabb.min.z };

			Vector3[] edge = new Vector3[] {
				compp + Vector3.right * dims [0] * size_x [minIndex],
				compp + Vector3.up * dims [1] * size_y [minIndex],
				compp + Vector3.forward * dims [2] * size_z [minIndex]
			};

			Color[] color = new Color[] { Color.red, Color.green, Color.blue };

			for (int i = 0; i < 3; i++) {
				DisplayEdge (new Edge (compp, edge [i]), color [i]);
			}
		}

		private void DisplayEdge(Edge edge, Color color)
		{
			DisplayEdge(edge, color, edge.Length);
		}

		private void DisplayEdge(Edge edge, Color color, float dist)
		{
			// Zero-length edges draw nothing.
			if (Comparer.IsEquivalent (edge.p0, edge.p1))
				return;

			float diskScale = 0.007f;
			float camtoP0; 
			float camtoP1;

            // Cap size is 0.007 times each endpoint's camera distance; each cap sits half its size
            // inside the edge and points outward along it.
            camtoP0 = diskScale * EditorUtil.DistanceToCamera(edge.p0);
            camtoP1 = diskScale * EditorUtil.DistanceToCamera(edge.p1);

			Color bgColor = new Color (0.5f, 0.5f, 0.5f, 0.75f);

			DrawingUtil.SetColor (color);

			DrawingUtil.DrawCap(edge.p0 + camtoP0 * (edge.p1 - edge.p0).normalized * 0.5f, Quaternion.FromToRotation (Vector3.forward, (edge.p0 - edge.p1).normalized), camtoP0);
			DrawingUtil.DrawCap(edge.p1 + camtoP1 * (edge.p0 - edge.p1).normalized * 0.5f, Quaternion.FromToRotation (Vector3.forward, (edge.p1 - edge.p0).normalized), camtoP1);

			DrawingUtil.DrawAALine(2.0f, edge.p0, edge.p1);

			// Rounds half up to two decimals and pads to two places: 1.5 becomes "1.50", 2 becomes
			// "2.00" and 1.234 becomes "1.23".
			string distStr = (Mathf.Floor (dist*100.0f + 0.5f)/100.0f).ToString ();

			if (!distStr.Contains ("."))
				distStr += ".00";
			else if (distStr.LastIndexOf ('.') == distStr.Length - 2)
				distStr += "0";

			DrawingUtil.DrawTextAgainstBackground (edge.p0 + (edge.p1 - edge.p0) * 0.5f, distStr, bgColor, 11);
		}
	}
	public class RulerEdge
	{
		public Edge edge;
		/// <summary>
		/// The -1 sentinel asks Ruler.Display to choose the color from the edge's direction.
		/// </summary>
		public Color color = new Color (-1, -1, -1, -1);

		public RulerEdge(Edge _edge)
		{
			edge = _edge;
		}

		public RulerEdge(Vector3 p0, Vector3 p1)
		{
			edge = new Edge (p0, p1);
		}

		public RulerEdge(Edge _edge, Color _color)
		{
			edge = _edge;
			color = _color;
		}

		public RulerEdge(Vector3 p0, Vector3 p1, Color _color)
		{
			edge = new Edge (p0, p1);
			color = _color;
		}
	}
}
