/*
 * Fills the gap between selected polygons, or between exactly two groups of selected edges, with
 * new polygons. Start first calls FillTool.BridgeEdges. When that returns false, selected edges
 * are grouped by connectivity into edge-chain polygons, or else the selected polygons are used.
 * Each consecutive pair becomes two EdgeGroups of outer-loop edges. BridgeSpace aligns the groups'
 * direction, start edge and edge counts, fills each edge pair with FillTool.FillBetweenTwoEdges,
 * and adds the results to the mesh. Start then removes inner and open source polygons, strips the
 * selected edges from open polygons, and selects the new polygons.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
	[Tool(EToolGroup.Add, desc = "Fills space surrounded by the selected elements in following cases. The selection conditions to apply Bridge are as follows.\n\n• More than three vertices are selected.\n• Two unconnected edges are selected.\n• More than two connected edges are selected.\n• More than two polygons are selected.\n\n<b>Steps</b>\n1. Select vertices/edges/polygons using VertexTool, EdgeTool or PolygonTool.\n2. Select Bridge tool.", docwebsite = "https://docs.example/addtools.html#bridge-tool", priority = 1010)]
	public class BridgeTool : BaseTool
	{
		/**@class class EdgeGroup
		 * @brief Edge group for bridging the space between two groups.
		 */
		class EdgeGroup
		{
			/// <summary>
			/// Mirrors IsOpen of the source polygon. Open groups are oriented by their end points
			/// and padded at the end instead of being aligned as loops.
			/// </summary>
			public bool open;
			public PlaneEx plane;
			public List<Edge> edges = new List<Edge>();

			/// <summary>
			/// Builds a new group from each edge's Clone and the plane's Clone, so reversing or
			/// replacing its list leaves the caller's group untouched.
			/// </summary>
			public EdgeGroup Clone()
			{
				EdgeGroup group = new EdgeGroup();
				for (int i = 0; i < edges.Count; i++)
				{
					group.edges.Add(edges[i].Clone());
				}
				group.open = open;
				group.plane = plane != null ? plane.Clone() : null;
				return group;
			}

			// Before Reverse, it must remove duplicated vertices
			// because it can switch first and end positions of edges.
			public void Reverse()
			{
				// Reversing the order and inverting each edge keeps the chain continuous: edges
				// A→B, B→C become C→B, B→A.
				edges.Reverse();
				for (int i = 0; i < edges.Count; i++)
				{
					edges[i].Invert();
				}
			}
		}

		// Methods
		public override void Start()
		{
			base.Start();
			if (!FillTool.BridgeEdges())
			{
				Debug.Log("BridgeTool");
				EditPolyEx.SelectedElements.RemoveDuplicatedEdges(true);
				System.Collections.Generic.List<SimplePolygon> polygonList = EditPolyEx.SelectedElements.GetPolygonList();
				System.Collections.Generic.List<Edge> edgeList = EditPolyEx.SelectedElements.GetEdgeList();
				if (null != edgeList)
				{
					// Selected edges take precedence over selected polygons. Anything other than
					// exactly two connected groups empties the list, so the warning is shown.
					polygonList = GroupEdges(edgeList);
					if (2 != polygonList.Count)
					{
						polygonList = null;
					}
				}

				if (null != polygonList && 2 <= polygonList.Count)
				{
					List<EdgeGroup[]> edgeLists = new List<EdgeGroup[]>();

					for (int i = 0; i < polygonList.Count - 1; i++)
					{
						SimplePolygon[] pair = new SimplePolygon[] { polygonList[i].Clone(), polygonList[i + 1].Clone() };
						EdgeGroup[] output = new EdgeGroup[2] { new EdgeGroup(), new EdgeGroup() };
						// When both polygons are closed and face the same direction, one is
						// inverted. pair[1] is inverted when pair[0]'s first vertex lies on or in
						// front of pair[1]'s plane; otherwise pair[0] is inverted.
						if (!pair[0].IsOpen() && !pair[1].IsOpen() && pair[0].Plane.IsTowardSameDirection(pair[1].Plane))
						{
							if (pair[1].Plane.GetDistanceToPoint(pair[0].GetVertex(0).pos) >= 0)
							{
								pair[1].Invert();
							}
							else
							{
								pair[0].Invert();
							}
						}
						for (int ii = 0; ii < 2; ii++)
						{
							EdgeGroup eg = output[ii];
							eg.open = pair[ii].IsOpen();
							eg.plane = pair[ii].Plane.Clone();
							Segment segment = pair[ii].Segments.GetOutsideLoop();
							// Walks the outer loop backwards, making edges from vertex j to j-1
							// and wrapping at 0. With 4 vertices this gives 3→2, 2→1, 1→0 and 0→3.
							// For an open polygon j = 0 is skipped, so the closing edge 0→3 is not
							// made.
							for (int j = segment.vertices.Count - 1; j >= 0; j--)
							{
								// An Open polygon doesn't need to connect connected edges from edge's0 to edge's1.
								if ((!pair[ii].IsOpen() || j != 0))
								{
									int next = (j - 1 + segment.vertices.Count) % segment.vertices.Count;
									eg.edges.Add(new Edge(segment.vertices[j].pos, segment.vertices[next].pos));
								}
							}
						}
						edgeLists.Add(output);
					}

					// After bridging, source polygons are removed if they are open or lie between
					// the first and the last. With three closed polygons, only the middle one
					// goes.
					List<SimplePolygon> polygons = new List<SimplePolygon>();
					for (int i = 0; i < edgeLists.Count; i++)
					{
						polygons.AddRange(BridgeSpace(edgeLists[i][0], edgeLists[i][1]));
					}

					// Remove base polygons 
					for (int i = 0; i < polygonList.Count; i++)
					{
						// Delete the inner polygons and every open polygon.
						if (0 != i && polygonList.Count - 1 != i || polygonList[i].IsOpen())
							EditPolyEx.Context.EditableMesh.RemovePolygon(polygonList[i]);
					}

					if (null != edgeList)
					{
						// Open polygons sharing a selected edge lose that edge. Each is removed
						// and added back only if something remains.
						List<SimplePolygon> removeList = new List<SimplePolygon>();
						for (int i = 0; i < edgeList.Count; i++)
						{
							List<SimplePolygon> foundPolygons =
								EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(edgeList[i]);
							for (int j = 0; null != foundPolygons && j < foundPolygons.Count; j++)
							{
								if (foundPolygons[j].IsOpen())
								{
									foundPolygons[j].RemoveEdge(edgeList[i]);
									removeList.Add(foundPolygons[j]);
								}
							}
						}

						for (int i = 0; i < removeList.Count; i++)
						{
							EditPolyEx.Context.EditableMesh.RemovePolygon(removeList[i]);
							if (!removeList[i].IsEmpty())
								EditPolyEx.Context.EditableMesh.AddPolygon(removeList[i]);
						}
					}

					EditPolyEx.Context.CompileAll();
					// The new bridge polygons become the selection.
					EditPolyEx.SelectedElements.SetPolygons(polygons);
				}
				else
				{
					EditorUtil.WarningDialog("Bridge Tool : At least 2 polygons or only 2 edge groups have to be selected.");
				}
			}

			// Runs whatever the outcome, so the tool acts once and hands control back.
			EditPolyEx.SwitchToolToDefault();
		}

		public override ToolMode GetToolMode()
		{
			return ToolMode.ImmediateMode;
		}
		/// <summary>
		/// Groups the given edges according to their continuity.
		/// </summary>
		/// <param name="edges">List of edges to be grouped.</param>
		/// <returns>List of edge groups.</returns>
		private List<SimplePolygon> GroupEdges(List<Edge> edges)
		{
			// Every resulting group gets the same up-facing plane at height 0, so plane
			// comparisons between two edge groups compare identical planes.
			List<SimplePolygon> edgeGroups = new List<SimplePolygon>();

			// Flags represent whether the edge at given index belongs to any edgeGroup.
			bool[] usedFlag = new bool[edges.Count];
			for (int i = 0; i < usedFlag.Length; i++)
				usedFlag[i] = false;

			SimplePolygon group = new SimplePolygon();
			Edge edge;
			// FindCandidate marks and returns the first unused edge as the seed. The inner loop
			// then sweeps all edges until a pass adds nothing. With edges AB, CD, BC: seed AB,
			// pass 1 adds BC, pass 2 adds CD, pass 3 adds nothing.
			while ((edge = FindCandidate(usedFlag, edges)) != null)
			{
				group.AddEdge(edge);
				bool search = true;
				while (search)
				{
					search = false;

					for (int i = 0; i < edges.Count; i++)
					{
						if (!usedFlag[i])
						{
							if (IsConnected(group, edges[i]))
							{
								search = true;
								usedFlag[i] = true;
								group.AddEdge(edges[i]);
							}
						}
					}
				}
				// Initialize plane to flat 
				group.Plane = new PlaneEx(Vector3.up, 0.0f);
				edgeGroups.Add(group);
				group = new SimplePolygon();
			}

			return edgeGroups;
		}

		/// <summary>
		/// True as soon as any edge already in the group connects to the candidate. A group with no
		/// edges never connects.
		/// </summary>
		private bool IsConnected(SimplePolygon group, Edge edge)
		{
			bool connected = false;
			for (int i = 0; i < group.GetEdgeCount(); i++)
			{
				if (group.GetPureEdge(i).IsConnected(edge))
				{
					connected = true;
					break;
				}
			}
			return connected;
		}
		/// <summary>
		/// Marks the returned edge as used. It returns null once every edge is used, which ends the
		/// grouping loop.
		/// </summary>
		private Edge FindCandidate(bool[] usedFlags, List<Edge> edges)
		{
			for (int i = 0; i < edges.Count; i++)
			{
				if (!usedFlags[i])
				{
					usedFlags[i] = true;
					return edges[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Gives group 1 as many edges as group 0 by inserting zero-length edges, so each group-0
		/// edge gets a partner. new_group1_entry is where the old entry edge lands in the new list.
		/// Returns unchanged when group 0 is not larger.
		/// </summary>
		private void SyncNumberOfTwoEdgeGroups(EdgeGroup edgeGroup0, EdgeGroup edgeGroup1, int group1_entry, bool toward_same_direction, out int new_group1_entry)
		{
			int group0_count = edgeGroup0.edges.Count;
			int group1_count = edgeGroup1.edges.Count;
			new_group1_entry = group1_entry;
			if (group0_count <= group1_count)
				return;

			// The entry edge is kept so its new position can be found after padding.
			Edge ref_edge = edgeGroup1.edges[group1_entry];

			List<Edge> edgeGroup1Notice = new List<Edge>();

			int edgeGroup1EntryNotice = 0;
			for (int i = 0; i < group0_count; i++)
			{
				int ii = (group1_entry + edgeGroup1EntryNotice) % group1_count;
				// With an open group, group 1's edges are copied in order from the entry, and the
				// leftover slots become zero-length edges at the last edge's end point. Counts of
				// 5 against 3 give e0, e1, e2, then two points at e2.p1.
				if (edgeGroup0.open || edgeGroup1.open)
				{
					if (edgeGroup1EntryNotice < edgeGroup1.edges.Count)
					{
						edgeGroup1Notice.Add(edgeGroup1.edges[ii]);
						edgeGroup1EntryNotice++;
					}
					else
					{
						int last = edgeGroup1.edges.Count - 1;
						edgeGroup1Notice.Add(new Edge(edgeGroup1.edges[last].p1, edgeGroup1.edges[last].p1));
					}
				}
				else
				{
					Edge ee0 = edgeGroup0.edges[i];
					Vector3 group0_dir = toward_same_direction ? ee0.GetDir().normalized : ee0.Clone().Invert().GetDir().normalized;
					Vector3 group1_dir = edgeGroup1.edges[ii].GetDir().normalized;
					// Angle in degrees between the group-0 edge, inverted when the groups face
					// apart, and the next unused group-1 edge.
					float angle = Mathf.Rad2Deg * Mathf.Acos(Vector3.Dot(group0_dir, group1_dir));

					// A group-1 edge is used when it lies within 45° and edges remain, or when the
					// group-0 edges still to match no longer outnumber the group-1 edges left.
					// Otherwise a zero-length edge is inserted at edge ii's start point (same
					// direction) or its end point.
					if ((angle <= 45.0f) && edgeGroup1EntryNotice < edgeGroup1.edges.Count || (group0_count - i <= group1_count - edgeGroup1EntryNotice))
					{
						edgeGroup1Notice.Add(edgeGroup1.edges[ii]);
						edgeGroup1EntryNotice++;
					}
					else
					{
						if (toward_same_direction)
						{
							edgeGroup1Notice.Add(new Edge(edgeGroup1.edges[ii].p0, edgeGroup1.edges[ii].p0));
						}
						else
						{
							edgeGroup1Notice.Add(new Edge(edgeGroup1.edges[ii].p1, edgeGroup1.edges[ii].p1));
						}
					}
				}
			}

			for (int i = 0; i < edgeGroup1Notice.Count; i++)
			{
				// The first padded edge equivalent to the original entry becomes the new entry.
				if (edgeGroup1Notice[i].IsEquivalent(ref_edge))
				{
					new_group1_entry = i;
					break;
				}
			}

			edgeGroup1.edges = edgeGroup1Notice;
		}

		// Bridge the space between two edge groups
		private List<SimplePolygon> BridgeSpace(EdgeGroup edgeGroup0, EdgeGroup edgeGroup1)
		{
			// Swap rule
			if (edgeGroup0.edges.Count >= edgeGroup1.edges.Count)
			{
				// no swap
				edgeGroup0 = edgeGroup0.Clone();
				edgeGroup1 = edgeGroup1.Clone();
			}
			else
			{
				EdgeGroup backup = edgeGroup0.Clone();
				edgeGroup0 = edgeGroup1.Clone();
				edgeGroup1 = backup;
			}
			int group1_entry = 0;
			// At this point group 0 holds at least as many edges as group 1 (the larger one was
			// swapped in), and both are clones.
			bool towardSameDir_edgeGroups = edgeGroup0.plane.IsTowardSameDirection(edgeGroup1.plane);

			// For open chains, group 1's end points are measured against the line from group 0's
			// first point to its last. Group 1 is reversed for the results (P1,P0), (P1,Middle)
			// and (Middle,P0). It is also reversed when both fall at P0 with the start nearer,
			// when both fall at P1 with the start farther, and when both fall in the middle with
			// group 1's end nearer group 0's first point.
			if (edgeGroup0.open || edgeGroup1.open)
			{
				Edge edge0 = new Edge(edgeGroup0.edges[0].p0, edgeGroup0.edges[edgeGroup0.edges.Count - 1].p1);
				float distNearV_0, distFarV_0;
				EDistanceToEdgeDesc result0 = edge0.CalculateSquaredDistance(edgeGroup1.edges[0].p0, out distNearV_0);
				EDistanceToEdgeDesc result1 = edge0.CalculateSquaredDistance(edgeGroup1.edges[edgeGroup1.edges.Count - 1].p1, out distFarV_0);
				if (result0 == EDistanceToEdgeDesc.EdgeP0 && result1 == EDistanceToEdgeDesc.EdgeP0)
				{
					if (distNearV_0 < distFarV_0)
					{
						edgeGroup1.Reverse();
					}
				}
				else if (result0 == EDistanceToEdgeDesc.EdgeP1 && result1 == EDistanceToEdgeDesc.EdgeP1)
				{
					if (distNearV_0 > distFarV_0)
					{
						edgeGroup1.Reverse();
					}
				}
				else if (result0 == EDistanceToEdgeDesc.EdgeP0 && result1 == EDistanceToEdgeDesc.EdgeP1)
				{
					// same direction. pass
				}
				else if (result0 == EDistanceToEdgeDesc.EdgeP0 && result1 == EDistanceToEdgeDesc.Middle)
				{
				}
				else if (result0 == EDistanceToEdgeDesc.Middle && result1 == EDistanceToEdgeDesc.EdgeP1)
				{
				}
				else if (result0 == EDistanceToEdgeDesc.EdgeP1 && result1 == EDistanceToEdgeDesc.EdgeP0)
				{
					edgeGroup1.Reverse();
				}
				else if (result0 == EDistanceToEdgeDesc.EdgeP1 && result1 == EDistanceToEdgeDesc.Middle)
				{
					edgeGroup1.Reverse();
				}
				else if (result0 == EDistanceToEdgeDesc.Middle && result1 == EDistanceToEdgeDesc.EdgeP0)
				{
					edgeGroup1.Reverse();
				}
				else if (result0 == EDistanceToEdgeDesc.Middle && result1 == EDistanceToEdgeDesc.Middle)
				{
					distNearV_0 = Vector3.Distance(edgeGroup0.edges[0].p0, edgeGroup1.edges[0].p0);
					distFarV_0 = Vector3.Distance(edgeGroup0.edges[0].p0, edgeGroup1.edges[edgeGroup1.edges.Count - 1].p1);
					if (distFarV_0 < distNearV_0)
					{
						edgeGroup1.Reverse();
					}
				}
			}
			else
			{
				// To make the right down position synchronized for loop
				if (!towardSameDir_edgeGroups)
				{
					edgeGroup1.edges.Reverse();
				}

				// For opposite-facing loops, group 1's order was reversed without inverting edges.
				// The entry is then the group-1 edge with the largest dot product against group
				// 0's first edge, which is inverted when the loops face apart.
				float minDot = -1.0f;  // Assume that maximum angle is PI
				Vector3 base_dir = towardSameDir_edgeGroups ? edgeGroup0.edges[0].GetDir().normalized : edgeGroup0.edges[0].Clone().Invert().GetDir().normalized;
				for (int i = 0; i < edgeGroup1.edges.Count; i++)
				{
					float dot = Vector3.Dot(base_dir, edgeGroup1.edges[i].GetDir().normalized);
					if (dot > minDot)
					{
						minDot = dot;
						group1_entry = i;
					}
				}
			}

			// Unequal counts are padded so that every group-0 edge is paired.
			if (edgeGroup0.edges.Count != edgeGroup1.edges.Count)
			{
				SyncNumberOfTwoEdgeGroups(edgeGroup0, edgeGroup1, group1_entry, towardSameDir_edgeGroups, out group1_entry);
			}

			List<SimplePolygon> ret = new List<SimplePolygon>();

			// Pairs edge i of group 0 with group 1's edge at entry + i, wrapping. With entry 2 of
			// 4, this pairs 0↔2, 1↔3, 2↔0 and 3↔1.
			for (int i = 0; i < edgeGroup0.edges.Count; i++)
			{
				ret.Add(FillTool.FillBetweenTwoEdges(edgeGroup0.edges[i], 
					edgeGroup1.edges[(group1_entry + i + edgeGroup1.edges.Count) % edgeGroup1.edges.Count]))
					;
			}

			// For open chains, the new polygon whose center is nearest the camera, in the object's
			// local space, decides the facing for all of them.
			if (edgeGroup0.open || edgeGroup1.open) {
				Vector3 camPosLocal = EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(EditPolyEx.CurrentCamera.transform.position);
				int nearIndex = 0;
				float minDist = 3.0e10f;
				for (int i = 0; i < ret.Count; i++) { 
					float d = Vector3.Distance(camPosLocal, ret[i].GetCenter());
					if (d < minDist) {
						minDist = d;
						nearIndex = i;
					}
				}


				// A negative dot between the camera's forward direction and the reversed normal
				// means the polygon's normal points along the view direction. In that case every
				// new polygon is inverted.
				bool revert = Vector3.Dot(EditPolyEx.Context.WorldToLocalTM.MultiplyVector(
					EditPolyEx.CurrentCamera.transform.forward), -ret[nearIndex].Plane.Normal) < 0;

				if (revert) {
					for (int i = 0; i < ret.Count; i++) {
						ret[i].Invert();
					}
				}
			}
			// The polygons are added to the mesh here, so Start only compiles and selects them.
			for (var i = 0; i < ret.Count; i++)
			{
				EditPolyEx.Context.EditableMesh.AddPolygon(ret[i]);
			}

			return ret;
		}
	}
}
