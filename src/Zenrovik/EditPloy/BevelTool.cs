/*
 * Bevels the selected vertices, edges or polygons of the editable mesh, driven by property changes
 * in the inspector. On the first change, BevelInitializer groups the selected edges into connected
 * EdgeGroups and attaches the polygons around each group. It also derives extra corner groups
 * (Apex, MiddlePoint, EitherPointOfEdge, FixedPoint) and removes all of those polygons from the
 * mesh. Each later change builds a BevelContext and runs the static Bevel, which clones every
 * affected polygon, offsets the clones for edge groups first and then fills the corners, sharing
 * arc points and moved vertex positions through the context's two lookup tables. With overlap
 * clamping on, BevelResult.Verify checks each attempt and the width is bisected toward the last
 * applied width until one passes. Cancel restores the mesh clone taken in Start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenrovik.EditPloy {
	/// <summary>
	/// The tool works on edges through its base constructor and ignores mouse input; all work
	/// happens in the property-change, Done, Cancel and undo hooks.
	/// </summary>
	[Tool(EToolGroup.Add, desc = "The bevel tool allows you to create chamfered or rounded corners to geometry. " +
			 "A bevel is an effect that smooths out edges and corners." +
			 "Vertices, Edges or Polygons have to be selected before selecting BevelTool " +
			 "and then change the properties described below in the inspector." +
			 "\n\n<b>Steps</b>" +
			 "\n1. Select Vertex(s), edge(s) or polygon(s) with VertexTool, EdgeTool, or PolygonTool." +
			 "\n2. Adjust Width, Segments or Profile value in Properties."
		 , docwebsite = "https://modeling-docs.example/addtools.html#bevel-tool", priority = 1009)]
	public class BevelTool : SelectTool {
		/// <summary>
		/// Edges is the zero value, so an EdgeGroup created without a type is an edge chain. Point
		/// comes from a selected vertex; the remaining values tag single-vertex groups that the
		/// initializer derives.
		/// </summary>
		public enum EdgeGroupType {
			Edges, Point, EitherPointOfEdge, Apex, FixedPoint, MiddlePoint
		}

		[System.Serializable]
		public class EdgeGroup {
			[SerializeField] public EdgeGroupType type;
			[SerializeField] public List<Edge> edges = new List<Edge>();
			/// <summary>
			/// Stays null until the initializer fills it. BevelMiddlePoint expects the outside
			/// polygon last, and BevelFixedPoint expects the two polygons on either side of the
			/// edge.
			/// </summary>
			[SerializeField] public List<SimplePolygon> polygons;

			public EdgeGroup() { }
			public EdgeGroup(Edge edge, EdgeGroupType _type) {
				edges.Add(edge); type = _type;
			}
			public void AddEdge(Edge edge) {
				edges.Add(edge);

			}
			/// <summary>
			/// A group is open when some edge's p0 is not another edge's p1. A loop such as
			/// A-&gt;B, B-&gt;C, C-&gt;A has no such start, so it counts as closed.
			/// </summary>
			public bool IsOpen() {
				return GetStartingPositions() != null;
			}
			public bool IsConnected(Edge edge) {
				for (int i = 0; i < edges.Count; i++) {
					if (edge.IsConnected(edges[i])) return true;
				}
				return false;
			}
			/// <summary>
			/// Walks forward from each chain start by following the edge whose p0 matches the
			/// current position, giving one vertex list per chain; e.g. A-&gt;B, B-&gt;C yields [A,
			/// B, C]. For a closed loop the walk starts from edges[0].p0 and stops before returning
			/// to the first vertex, so A-&gt;B, B-&gt;C, C-&gt;A also yields [A, B, C] without
			/// repeating A.
			/// </summary>
			public List<List<Vector3>> CalculateConnectedVerticesSet() {
				List<Vector3> starting_positions = GetStartingPositions();
				if (starting_positions == null) {
					starting_positions = new List<Vector3>();
					starting_positions.Add(edges[0].p0);
				}
				List<List<Vector3>> stacks = new List<List<Vector3>>();
				for (int i = 0; i < starting_positions.Count; i++) {
					Vector3 pos = starting_positions[i];
					List<Vector3> stack = new List<Vector3>();
					stack.Add(pos);
					bool isFound = true;
					while (isFound == true) {
						isFound = false;
						for (int j = 0; j < edges.Count; j++) {
							if (Comparer.IsEquivalent(edges[j].p0, pos) && !Comparer.IsEquivalent(stack[0], edges[j].p1)) {
								pos = edges[j].p1;
								stack.Add(pos);
								isFound = true;
								break;
							}
						}
					}
					stacks.Add(stack);
				}
				return stacks;
			}
			/// <summary>
			/// Returns null instead of an empty list when no edge touches pos; callers check for
			/// null.
			/// </summary>
			public List<Edge> FindEdgeConnectedToPos(Vector3 pos) {
				List<Edge> result = new List<Edge>();
				for (int i = 0; i < edges.Count; i++) {
					if (
							Comparer.IsEquivalent(edges[i].p0, pos) ||
							Comparer.IsEquivalent(edges[i].p1, pos)) {
						result.Add(edges[i]);
					}
				}
				if (result.Count == 0) {
					result = null;
				}
				return result;
			}
			/// <summary>
			/// Mirror of GetStartingPositions: collects p1 of every edge whose end is not another
			/// edge's start, and returns null for a closed loop.
			/// </summary>
			public List<Vector3> GetEndingPositions() {
				List<Vector3> ending_positions = new List<Vector3>();
				for (int i = 0; i < edges.Count; i++) {
					bool isFound = false;
					for (int j = 0; j < edges.Count; j++) {
						if (i == j) continue;
						if (Comparer.IsEquivalent(edges[i].p1, edges[j].p0)) {
							isFound = true;
							break;
						}
					}
					if (isFound == false) {
						ending_positions.Add(edges[i].p1);
					}
				}
				if (ending_positions.Count == 0) {
					return null;
				}
				return ending_positions;
			}
			/// <summary>
			/// Quadratic scan over all edge pairs, with positions matched by Comparer.IsEquivalent
			/// rather than exact equality. Example: A-&gt;B, B-&gt;C gives [A].
			/// </summary>
			public List<Vector3> GetStartingPositions() {
				List<Vector3> starting_positions = new List<Vector3>();
				for (int i = 0; i < edges.Count; i++) {
					bool isFound = false;
					for (int j = 0; j < edges.Count; j++) {
						if (i == j) continue;
						if (Comparer.IsEquivalent(edges[i].p0, edges[j].p1)) {
							isFound = true;
							break;
						}
					}
					if (isFound == false) {
						starting_positions.Add(edges[i].p0);
					}
				}
				if (starting_positions.Count == 0) {
					return null;
				}
				return starting_positions;
			}
			/// <summary>
			/// Counts the edges touching pos at either end. InitApex compares this count with the
			/// number of polygons around the vertex.
			/// </summary>
			public int CountEdgeContainingPos(Vector3 pos) {
				int count = 0;
				for (int i = 0; i < edges.Count; i++) {
					if (Comparer.IsEquivalent(edges[i].p0, pos) || Comparer.IsEquivalent(edges[i].p1, pos)) {
						count++;
					}
				}
				return count;
			}
			/// <summary>
			/// A position is in the middle when it is neither a chain start nor a chain end. In a
			/// closed loop both lists are null, so every vertex counts as middle.
			/// </summary>
			public bool IsMiddle(Vector3 pos) {
				List<Vector3>[] poss = new List<Vector3>[] { GetStartingPositions(), GetEndingPositions() };
				for (int i = 0; i < poss.Length; i++) {
					if (poss[i] != null) {
						for (int j = 0; j < poss[i].Count; j++) {
							if (Comparer.IsEquivalent(pos, poss[i][j])) return false;
						}
					}
				}
				return true;
			}
		}
		/// <summary>
		/// Orders groups by hash code; the same instance compares as zero.
		/// </summary>
		private class EdgeGroupComparer : IComparer<EdgeGroup> {
			public EdgeGroupComparer() { }
			public int Compare(EdgeGroup edge_group0, EdgeGroup edge_group1) {
				if (edge_group0 == edge_group1) return 0;
				if (edge_group0.GetHashCode() < edge_group1.GetHashCode()) return -1;
				return 1;
			}
		}
		/// <summary>
		/// Builds the sorted group list once per bevel session. polygons_reserved_to_remove_
		/// collects every polygon a group will rebuild, so that all of them leave the mesh in one
		/// pass at the end of FillPolygonListInGroup.
		/// </summary>
		public class BevelInitializer {
			HashSet<SimplePolygon> polygons_reserved_to_remove_;
			public BevelInitializer() { }
			/// <summary>
			/// Returns null when the selection has no edges or no group ends up with polygons. The
			/// reservation set is created here, after splitting, so each Init call starts with an
			/// empty set.
			/// </summary>
			public List<EdgeGroup> Init(ElementSet elements = null, VertexDict vert_dict = null) {
				if (elements == null) elements = EditPolyEx.SelectedElements;
				List<Edge> edges = elements.GetAllEdges();
				if (edges == null) return null;
				List<EdgeGroup> edge_groups = SplitEdgesToEdgeGroups(edges);
				if (edge_groups == null) return null;
				polygons_reserved_to_remove_ = new HashSet<SimplePolygon>();
				return FillPolygonListInGroup(edge_groups, vert_dict);
			}
			/// <summary>
			/// Point groups keep only the closed polygons around their vertex. Edge groups keep
			/// every polygon that has one of their edges in either direction, and only groups with
			/// at least one polygon get Apex and MiddlePoint groups. InitEitherPoint runs even when
			/// the edge group found no polygons. Each derived group is appended right after its
			/// parent group.
			/// </summary>
			List<EdgeGroup> FillPolygonListInGroup(List<EdgeGroup> edge_groups, VertexDict vert_dict = null) {
				List<EdgeGroup> sorted_groups = new List<EdgeGroup>();
				for (int i = 0; i < edge_groups.Count; i++) {
					EdgeGroup edge_group = edge_groups[i];
					// Tracked per edge group, so a polygon bordering several of the group's edges
					// is listed once, and so InitEitherPoint can skip polygons the group already
					// owns.
					HashSet<SimplePolygon> polygons_added_to_edge_group = new HashSet<SimplePolygon>();
					if (edge_group.type == EdgeGroupType.Point) {
						List<SimplePolygon> polygons = FindPolygonsAroundPoint(edge_group, vert_dict);
						if (polygons != null) {
							edge_group.polygons = polygons;
							sorted_groups.Add(edge_group);
						}
					} else {
						List<SimplePolygon> polygons = FindPolygonsAroundEdge(edge_group, polygons_added_to_edge_group);
						if (polygons.Count > 0) {
							edge_group.polygons = polygons;
							sorted_groups.Add(edge_group);

							InitApex(edge_group, sorted_groups, vert_dict);
							InitMiddlePoint(edge_group, sorted_groups, vert_dict);
						}
						InitEitherPoint(edge_group, sorted_groups, polygons_added_to_edge_group);
					}
				}
				if (sorted_groups.Count == 0) {
					return null;
				}
				// Removal waits until every group is built, since the searches above query the
				// mesh for polygons.
				foreach (SimplePolygon polygon in polygons_reserved_to_remove_) {
					EditPolyEx.Context.EditableMesh.RemovePolygon(polygon);
				}
				return sorted_groups;
			}
			/// <summary>
			/// Greedy flood fill: take the first unused edge, then repeatedly scan the unused
			/// edges, trying each as stored and reversed. The first orientation the group reports
			/// as connected is added, until a full scan adds nothing. A group made of one
			/// degenerate edge becomes a Point group; every other group keeps the default Edges
			/// type.
			/// </summary>
			List<EdgeGroup> SplitEdgesToEdgeGroups(List<Edge> edges) {
				bool[] used_flags = new bool[edges.Count];
				for (int i = 0; i < used_flags.Length; i++) used_flags[i] = false;
				List<EdgeGroup> edge_groups = new List<EdgeGroup>();
				EdgeGroup edge_group = new EdgeGroup();
				Edge edge;
				while ((edge = FindCandidateEdge(used_flags, edges)) != null) {
					edge_group.edges.Add(edge);
					bool isFound = true;
					while (isFound == true) {
						isFound = false;
						for (int i = 0; i < edges.Count; i++) {
							if (used_flags[i] == false) {
								// Only the reversed candidate is a clone; the stored edge object
								// itself may be added to the group.
								Edge[] candi_edges = new Edge[] { edges[i], edges[i].Clone().Invert() };
								for (int j = 0; j < candi_edges.Length; j++) {
									if (edge_group.IsConnected(candi_edges[j])) {
										used_flags[i] = true;
										edge_group.edges.Add(candi_edges[j]);
										isFound = true;
										break;
									}
								}
							}
						}
					}
					if (edge_group.edges.Count == 1 && edge_group.edges[0].IsPoint()) {
						edge_group.type = EdgeGroupType.Point;
					}
					edge_groups.Add(edge_group);
					edge_group = new EdgeGroup();
				}
				if (edge_groups.Count == 0) {
					return null;
				}
				return edge_groups;
			}
			/// <summary>
			/// Marks the returned edge as used before returning it, so the flood fill never adds
			/// the seed edge a second time.
			/// </summary>
			Edge FindCandidateEdge(bool[] used_flags, List<Edge> edges) {
				for (int i = 0; i < edges.Count; i++) {
					if (used_flags[i] == false) {
						used_flags[i] = true;
						return edges[i];
					}
				}
				return null;
			}

			/// <summary>
			/// Only closed polygons around the vertex are kept and reserved for removal; an open
			/// polygon at the vertex stays in the mesh untouched.
			/// </summary>
			List<SimplePolygon> FindPolygonsAroundPoint(EdgeGroup group, VertexDict vert_dict = null) {
				if (group.type != EdgeGroupType.Point) return null;
				if (vert_dict == null) vert_dict = EditPolyEx.Context.VertexDict;
				var vert_info = vert_dict.FindVertexByPos(group.edges[0].p0);
				List<SimplePolygon> polygons = new List<SimplePolygon>();
				for (int i = 0; i < vert_info.tokens.Count; i++) {
					SimplePolygon polygon = vert_info.tokens[i].polygon;
					if (polygon.IsOpen() == false) {
						polygons.Add(polygon);
					}
				}
				for (int i = 0; i < polygons.Count; i++) {
					polygons_reserved_to_remove_.Add(polygons[i]);
				}
				return polygons;
			}
			// it returns an emply list not null when couldn't find polygons attached to edge_group
			List<SimplePolygon> FindPolygonsAroundEdge(EdgeGroup group, HashSet<SimplePolygon> polygons_added_to_edge_group) {
				if (group.type != EdgeGroupType.Edges) return null;
				List<SimplePolygon> filterated_polygons = new List<SimplePolygon>();
				for (int i = 0; i < group.edges.Count; i++) {
					Edge edge = group.edges[i];
					List<SimplePolygon> candi_polygons1 = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(edge);
					List<SimplePolygon> candi_polygons2 = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(edge.Clone().Invert());
					List<SimplePolygon> candi_polygons = new List<SimplePolygon>();
					if (candi_polygons1 != null) candi_polygons.AddRange(candi_polygons1);
					if (candi_polygons2 != null) candi_polygons.AddRange(candi_polygons2);
					for (int j = 0; j < candi_polygons.Count; j++) {
						SimplePolygon candi_polygon = candi_polygons[j];
						if (polygons_added_to_edge_group.Contains(candi_polygon) == false) {
							filterated_polygons.Add(candi_polygon);
							polygons_reserved_to_remove_.Add(candi_polygon);
							polygons_added_to_edge_group.Add(candi_polygon);
						}
					}
				}
				return filterated_polygons;
			}
			/// <summary>
			/// Creates an Apex group at a group vertex when the group's polygons around it form one
			/// adjacency chain covering every polygon at that vertex. Example: with all three edges
			/// of a cube corner selected, the vertex has 3 polygons and 3 touching edges, and the
			/// three faces chain, so an Apex group holding them in adjacency order is added. A
			/// 3-polygon vertex with fewer than 3 selected edges is skipped.
			/// </summary>
			void InitApex(EdgeGroup group, List<EdgeGroup> sorted_groups, VertexDict vert_dict = null) {
				// Acts as a visited set keyed with Vector3Comparer, so a vertex shared by two
				// edges is examined once.
				var reserved_positions = new SortedDictionary<Vector3, int>(new Vector3Comparer());

				if (vert_dict == null) vert_dict = EditPolyEx.Context.VertexDict;

				for (int i = 0; i < group.edges.Count; i++) {
					for (int j = 0; j < 2; j++) {
						Vector3 pos = group.edges[i][j];

						if (!reserved_positions.ContainsKey(pos)) {
							reserved_positions.Add(pos, 0);
							var vert_info = vert_dict.FindVertexByPos(pos);
							int count = group.CountEdgeContainingPos(pos);
							if (count > vert_info.tokens.Count)
								continue;
							if (count != vert_info.tokens.Count && vert_info.tokens.Count == 3)
								continue;
							var polygons = new List<SimplePolygon>();
							for (int k = 0; k < vert_info.tokens.Count; k++) {
								bool isFound = EditorUtil.ContainsPolygon(vert_info.tokens[k].polygon, group.polygons);
								if (isFound) {
									polygons.Add(vert_info.tokens[k].polygon);
								}
							}
							// Greedy chain: repeatedly appends an unused polygon adjacent to the
							// last one, stopping when no neighbour is found or every polygon is
							// chained.
							List<SimplePolygon> triagon_stack = new List<SimplePolygon>();
							triagon_stack.Add(polygons[0]);
							bool isFound2 = true;
							while (isFound2 == true && triagon_stack.Count < polygons.Count) {
								isFound2 = false;
								SimplePolygon top = triagon_stack[triagon_stack.Count - 1];
								for (int k = 0; k < polygons.Count; k++) {
									if (!triagon_stack.Contains(polygons[k]) && top.IsAdjacent(polygons[k])) {
										triagon_stack.Add(polygons[k]);
										isFound2 = true;
										break;
									}
								}
							}
							// Requiring the chain to match the vertex's polygon count rejects
							// vertices where a surrounding polygon is outside the group or the
							// ring is broken.
							if (triagon_stack.Count != vert_info.tokens.Count) {
								continue;
							}
							sorted_groups.Add(new EdgeGroup(new Edge(vert_info.pos, vert_info.pos), EdgeGroupType.Apex) { polygons = triagon_stack });
						}
					}
				}
			}
			/// <summary>
			/// Adds a FixedPoint group for an open-chain endpoint touched by exactly one group edge
			/// that borders exactly one polygon in each direction. edges[0] is the degenerate point
			/// and edges[1] the real edge. polygons[0] holds that edge as stored and polygons[1]
			/// holds it reversed, which is the order BevelFixedPoint reads.
			/// </summary>
			void InitFixedPoint(Vector3 fixed_pos, EdgeGroup group, List<EdgeGroup> sorted_groups) {
				var edges = group.FindEdgeConnectedToPos(fixed_pos);
				if (edges == null) return;
				if (edges.Count != 1) return;
				var polygons1 = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(edges[0]);
				var polygons2 = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(edges[0].Clone().Invert());
				if (polygons1 == null || polygons1.Count != 1) return;
				if (polygons2 == null || polygons2.Count != 1) return;
				EdgeGroup fixed_group = new EdgeGroup(new Edge(fixed_pos, fixed_pos), EdgeGroupType.FixedPoint);
				fixed_group.AddEdge(edges[0]);
				fixed_group.polygons = new List<SimplePolygon>();
				fixed_group.polygons.AddRange(polygons1);
				fixed_group.polygons.AddRange(polygons2);
				sorted_groups.Add(fixed_group);
			}
			/// <summary>
			/// For each interior chain vertex, collects the polygons around it that the group does
			/// not own and reserves them for removal. It also picks one group polygon that contains
			/// both chain edges at the vertex as the outside polygon. A MiddlePoint group is added
			/// only when both exist, with the outside polygon appended last for BevelMiddlePoint.
			/// </summary>
			void InitMiddlePoint(EdgeGroup group, List<EdgeGroup> sorted_groups, VertexDict vert_dict = null) {
				if (vert_dict == null) vert_dict = EditPolyEx.Context.VertexDict;

				var reserved_positions = new SortedDictionary<Vector3, int>(new Vector3Comparer());
				for (int i = 0; i < group.edges.Count; i++) {
					for (int j = 0; j < 2; j++) {
						Vector3 pos = group.edges[i][j];

						if (group.IsMiddle(pos)) {
							if (reserved_positions.ContainsKey(pos)) {
								continue;
							}
							reserved_positions.Add(pos, 0);
							var vert_info = EditPolyEx.Context.VertexDict.FindVertexByPos(pos);
							SimplePolygon outside_polygon = null;
							var tmp_res_polygons = new List<SimplePolygon>();
							for (int k = 0; k < vert_info.tokens.Count; k++) {
								SimplePolygon polygon = vert_info.tokens[k].polygon;
								bool isFound = EditorUtil.ContainsPolygon(polygon, group.polygons);
								if (isFound == false) {
									tmp_res_polygons.Add(polygon);
									polygons_reserved_to_remove_.Add(polygon);
									continue;
								}
								if (outside_polygon != null) continue;  // there must be just one outside polygon
								// A vertex with other than two chain edges yields no outside
								// polygon, and so no group.
								var connected_edges = group.FindEdgeConnectedToPos(pos);
								if (connected_edges == null) continue;
								if (connected_edges.Count != 2) continue;
								bool isFound2 = true;
								for (int m = 0; m < connected_edges.Count; m++) {
									Edge connected_edge = connected_edges[m];
									Edge connected_edge1 = connected_edges[m].Clone().Invert();
									if (!polygon.ContainsEdge(connected_edge) && !polygon.ContainsEdge(connected_edge1)) {
										isFound2 = false;
										break;
									}
								}
								if (isFound2 == false) continue;
								outside_polygon = polygon;
							}
							if (tmp_res_polygons.Count > 0 && outside_polygon != null) {
								tmp_res_polygons.Add(outside_polygon);
								sorted_groups.Add(new EdgeGroup(new Edge(pos, pos), EdgeGroupType.MiddlePoint) { polygons = tmp_res_polygons });
							}
						}
					}
				}
			}
			/// <summary>
			/// Handles chain endpoints. At a vertex with exactly three polygons, those the group
			/// does not already own become an EitherPointOfEdge group that BevelVertex will cut. At
			/// a vertex with more than three, InitFixedPoint is tried instead; vertices with fewer
			/// are left alone. Closed loops have no endpoints and add nothing.
			/// </summary>
			void InitEitherPoint(EdgeGroup group, List<EdgeGroup> sorted_groups, HashSet<SimplePolygon> polygons_added_to_edge_group) {
				var starting_positions = group.GetStartingPositions();
				var ending_positions = group.GetEndingPositions();
				if (starting_positions != null || ending_positions != null) {
					List<Vector3> endpoint_positions = new List<Vector3>();
					if (starting_positions != null) {
						endpoint_positions.AddRange(starting_positions);
					}
					if (ending_positions != null) {
						endpoint_positions.AddRange(ending_positions);
					}
					for (int i = 0; i < endpoint_positions.Count; i++) {
						List<SimplePolygon> reserved_polygons = new List<SimplePolygon>();
						var vert_info = EditPolyEx.Context.VertexDict.FindVertexByPos(endpoint_positions[i]);
						if (vert_info.tokens.Count == 3) {
							// it works for the parts of outline of shape
							for (int j = 0; j < vert_info.tokens.Count; j++) {
								if (!polygons_added_to_edge_group.Contains(vert_info.tokens[j].polygon)) {
									reserved_polygons.Add(vert_info.tokens[j].polygon);
									polygons_reserved_to_remove_.Add(vert_info.tokens[j].polygon);
								}
							}
							if (reserved_polygons.Count > 0) {
								sorted_groups.Add(new EdgeGroup(new Edge(vert_info.pos, vert_info.pos), EdgeGroupType.EitherPointOfEdge) { polygons = reserved_polygons });
							}
						} else if (vert_info.tokens.Count > 3) {
							InitFixedPoint(vert_info.pos, group, sorted_groups);
						}
					}
				}
			}
		}
		/// <summary>
		/// padded_polygons are the new fill faces the bevel creates. originalCloneDict maps each
		/// original polygon to the clone whose vertices and edges the bevel edits in place.
		/// </summary>
		public class BevelResult {
			public List<SimplePolygon> padded_polygons = new List<SimplePolygon>();
			public Dictionary<SimplePolygon, SimplePolygon> originalCloneDict = new Dictionary<SimplePolygon, SimplePolygon>();
			public BevelResult() { }
			/// <summary>
			/// Rejects the result in any of these cases: a clone is invalid or open; a clone with
			/// the original edge count has an edge whose direction differs from the original; two
			/// non-adjacent edges of a clone intersect in its plane. For polygons with holes, it
			/// also rejects a hole that leaves the outer loop or two holes that intersect.
			/// </summary>
			public bool Verify() {
				foreach (KeyValuePair<SimplePolygon, SimplePolygon> pair in originalCloneDict) {
					SimplePolygon org_polygon = pair.Key;
					SimplePolygon bev_polygon = pair.Value;
					if (bev_polygon.IsValid(false) == false || bev_polygon.IsOpen()) return false;
					// Edges are compared index by index only when the counts match, since a corner
					// cut changes the count and breaks the index pairing.
					if (org_polygon.GetEdgeCount() == bev_polygon.GetEdgeCount()) {
						for (int i = 0; i < org_polygon.GetEdgeCount(); i++) {
							var org_edge = org_polygon.GetPureEdge(i);
							var bev_edge = bev_polygon.GetPureEdge(i);
							if (org_edge.IsSameDir(bev_edge) == false) {
								return false;
							}
						}
					} 
					// Each pair is tested once because k starts at j + 1. Connected edges are
					// skipped because they meet at a shared vertex anyway.
					for (int j = 0; j < bev_polygon.GetEdgeCount(); j++) {
						Edge edge0 = bev_polygon.GetPureEdge(j);
						Edge2D edge2D0 = new Edge2D(bev_polygon.Plane.ToPlaneCoord(edge0.p0), bev_polygon.Plane.ToPlaneCoord(edge0.p1));
						for (int k = j + 1; k < bev_polygon.GetEdgeCount(); k++) {
							Edge edge1 = bev_polygon.GetPureEdge(k);
							if (edge0.IsConnected(edge1)) continue;
							Edge2D edge2D1 = new Edge2D(bev_polygon.Plane.ToPlaneCoord(edge1.p0), bev_polygon.Plane.ToPlaneCoord(edge1.p1));
							Vector2 out2D;
							if (edge2D0.FindIntersection(edge2D1, out out2D)) {
								return false;
							}
						}
					}
					if (org_polygon.HasHoles()) {
						SimplePolygon outside_polygon = bev_polygon.Segments.GetOutsideLoopPolygon();
						for (int i = 0; i < bev_polygon.Segments.GetHoleCount(); i++) {
							Segment seg = bev_polygon.Segments.GetHole(i);
							if (outside_polygon.AllVerticesIncluded(seg.vertices) == false)
								return false;
						}
						List<SimplePolygon> hole_polygons = new List<SimplePolygon>();
						for (int i = 0; i < bev_polygon.Segments.GetHoleCount(); i++) {
							hole_polygons.Add(bev_polygon.Segments.GetHolePolygon(i));
						}
						for (int j = 0; j < hole_polygons.Count; j++) {
							for (int k = j + 1; k < hole_polygons.Count; k++) {
								if (SimplePolygon.IntersectionTest(hole_polygons[j], hole_polygons[k]) != EIntersection.None) {
									return false;
								}
							}
						}
					}
				}
				return true;
			}
		}
		/// <summary>
		/// Stores the arc points computed for a bevel edge, so later corner passes reuse exactly
		/// the same points. Lookup ignores direction: if A-&gt;B was stored as [A, m, B],
		/// Find(B-&gt;A) returns a new list [B, m, A]. Add ignores an edge already present in
		/// either direction, so the first arc stored wins.
		/// </summary>
		public class EdgeSegmentedPair {
			SortedDictionary<Edge, List<Vector3>> edge_to_segmented_pair_ = new SortedDictionary<Edge, List<Vector3>>(new EdgeComparer());
			public EdgeSegmentedPair() { }
			public void Add(Edge edge, List<Vector3> segmented) {
				if (edge_to_segmented_pair_.ContainsKey(edge) || edge_to_segmented_pair_.ContainsKey(edge.Clone().Invert())) {
					return;
				}
				edge_to_segmented_pair_.Add(edge, segmented);
			}
			public List<Vector3> Find(Edge edge) {
				List<Vector3> segmented;
				if (edge_to_segmented_pair_.TryGetValue(edge, out segmented)) {
					return segmented;
				}
				Edge clone = edge.Clone().Invert();
				if (edge_to_segmented_pair_.TryGetValue(clone, out segmented)) {
					var segmented_clone = new List<Vector3>();
					for (int i = 0; i < segmented.Count; i++) {
						segmented_clone.Add(segmented[segmented.Count - i - 1]);
					}
					return segmented_clone;
				}
				return null;
			}
		}
		/// <summary>
		/// Records each distinct position an original vertex was moved to, compared with
		/// Comparer.IsEquivalent, so the rebuilt polygons sharing that vertex can move it to
		/// matching points.
		/// </summary>
		public class VertexExtendedVerticesPair {
			SortedDictionary<Vector3, List<Vector3>> vertex_to_vertices_pair_ = new SortedDictionary<Vector3, List<Vector3>>(new Vector3Comparer());
			public VertexExtendedVerticesPair() { }
			public void Add(Vector3 pos0, Vector3 pos1) {
				List<Vector3> poses;
				if (!vertex_to_vertices_pair_.TryGetValue(pos0, out poses)) {
					vertex_to_vertices_pair_.Add(pos0, poses = new List<Vector3>());
				}
				for (int i = 0; i < poses.Count; i++) {
					if (Comparer.IsEquivalent(poses[i], pos1)) return;
				}
				poses.Add(pos1);
			}
			/// <summary>
			/// Returns null when the vertex was never moved.
			/// </summary>
			public List<Vector3> Find(Vector3 pos) {
				List<Vector3> poses;
				vertex_to_vertices_pair_.TryGetValue(pos, out poses);
				return poses;
			}
		}				
		/// <summary>
		/// Holds per-run settings plus the two lookup tables. A new context is made for each Bevel
		/// attempt, so the tables start empty every time.
		/// </summary>
		public class BevelContext {
			public EdgeSegmentedPair edge_segmented_pair = new EdgeSegmentedPair();
			public VertexExtendedVerticesPair vertex_extended_vertices_pair = new VertexExtendedVerticesPair();
			public float width;
			public int segments;
			public float profile;
			public bool clamp_overlap;
			public List<EdgeGroup> sorted_groups;
			public BevelContext() { }
			public BevelContext(BevelToolProperties properties, BevelToolPropertiesNoValidate properties1, List<EdgeGroup> _sorted_group) {
				width = properties.width;
				segments = properties.segments;
				profile= properties.profile;
				// Overlap clamping is off when the unvalidated properties object is missing.
				clamp_overlap = properties1 != null && properties1.clampOverlap;
				sorted_groups = _sorted_group;
			}
			/// <summary>
			/// Keeps the profile inside [0.01, 0.99] and snaps values within 0.01 of 0.5 to exactly
			/// 0.5, so the equality checks against 0.5 in the arc code pick the straight path.
			/// Example: 0.505 becomes 0.5, 1.2 becomes 0.99 and 0 becomes 0.01.
			/// </summary>
			public float clamped_profile {
				get {
					float profile = Mathf.Clamp(this.profile, 0.01f, 0.99f);
					if (Mathf.Abs(profile - 0.5f) < 0.01f) {
						profile = 0.5f;
					}
					return profile;
				}
			}
		}

		/// <summary>
		/// Groups from BevelInitializer, kept across property changes; every attempt rebuilds from
		/// the original polygons they hold.
		/// </summary>
		[SerializeField] List<EdgeGroup> sortedGroups_;
		/// <summary>
		/// Ready means the next property change starts a new bevel; Bevel means the groups exist
		/// and each change reruns the bevel.
		/// </summary>
		[SerializeField] BevelToolStage stage_ = BevelToolStage.Ready;
		/// <summary>
		/// Clone of the mesh taken in Start and restored by Cancel.
		/// </summary>
		EditableMesh backupEdMesh_;

		/// <summary>
		/// Width of the last applied result; the clamp loop bisects between it and the requested
		/// width.
		/// </summary>
		float prevBevelWidth_;
		public BevelTool() : base(EElementType.Edge) {
		}

		/// <summary>
		/// Registers both property types; the second, read through PropertiesNoValidate, carries
		/// the clamp-overlap flag.
		/// </summary>
		public void OnEnable() {
			SetProperties(typeof(BevelToolProperties), typeof(BevelToolPropertiesNoValidate));
		}

		/// <summary>
		/// The backup is cloned before the selection is compiled and the stage is set to Ready, so
		/// Cancel returns to the mesh as it was when the tool opened.
		/// </summary>
		public override void Start() {
			stage_ = BevelToolStage.Started;
			if (EditPolyEx.SelectedElements.Count == 0) {
				EditorUtil.WarningDialog("Bevel Tool : Nothing has been selected.");
				EditPolyEx.SwitchToolToDefault();
			}
			backupEdMesh_ = EditPolyEx.Context.EditableMesh.Clone();
			EditPolyEx.SelectedElements.Compile();
			ResetVertexBoxes();
			stage_ = BevelToolStage.Ready;
		}
		public override void OnLMBDown() { }
		public override void OnMouseDrag() { }
		public override void OnMouseMove() { }
		/// <summary>
		/// Commits the temporary shelf only when a bevel is in progress; other stages just finish.
		/// </summary>
		public override void End() {
			if (stage_ == BevelToolStage.Bevel) {
				EditPolyEx.Context.EditableMesh.MovePolygonsBetweenShelves(1, 0);  // temp shelf -> 0 shelf
				EditPolyEx.Context.CompileAll();
			}
			stage_ = BevelToolStage.Finished;
			base.End();
		}
		/// <summary>
		/// Clears any pending after-update task. Outside the Bevel stage it commits the temporary
		/// shelf and returns to Ready, so the next property change starts a fresh bevel; in the
		/// Bevel stage nothing more happens here.
		/// </summary>
		public override void JobsAfterUndo() {
			base.JobsAfterUndo();
			EditPolyEx.taskAfterUpdate = null;
			if (stage_ != BevelToolStage.Bevel) {
				EditPolyEx.Context.EditableMesh.MovePolygonsBetweenShelves(1, 0);  // temp shelf -> 0 shelf
				EditPolyEx.Context.CompileAll();
				stage_ = BevelToolStage.Ready;
				return;
			}
	
		}
		/// <summary>
		/// During a bevel, the whole mesh is replaced by the backup from Start and the selection is
		/// cleared. In Ready the tool just switches away; other stages do nothing.
		/// </summary>
		protected override void Cancel() {
			if (stage_ == BevelToolStage.Bevel) {
				EditPolyEx.Context.EditableMesh.ReplaceWith(backupEdMesh_);
				EditPolyEx.SelectedElements.Clear();
				EditPolyEx.Context.CompileAll();
				stage_ = BevelToolStage.Finished;
				EditPolyEx.SwitchToolToDefault();
			} else if (stage_ == BevelToolStage.Ready) {
				EditPolyEx.SwitchToolToDefault();
			}
		}
		/// <summary>
		/// Inside the reconstructor scope with canvas 1, registers every unwrapped polygon with the
		/// UV island manager, then commits the temporary shelf and leaves the tool.
		/// </summary>
		protected override void Done() {
			if (stage_ == BevelToolStage.Bevel) {
				using (var reconst = new CanvasReconstructor()) {
					EditPolyEx.Context.EditableMesh.Canvas = 1;
					for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); i++) {
						SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon(i);
						if (polygon.IsUnwrapped()) {
							EditPolyEx.Context.UvIslandManager.AddPolygon(polygon);
						}
					}
				}
				EditPolyEx.Context.EditableMesh.MovePolygonsBetweenShelves(1, 0);  // temp shelf -> 0 shelf
				EditPolyEx.Context.CompileAll();
				stage_ = BevelToolStage.Finished;
				EditPolyEx.SwitchToolToDefault();
			}
		}
		/// <summary>
		/// The first change in the Ready stage records undo, forces width to 0 and runs the
		/// initializer, which takes the affected polygons out of the mesh, so that first pass
		/// bevels with zero width. Later changes go straight to the rebuild below.
		/// </summary>
		public override void OnPropertiesChanged() {
			base.OnPropertiesChanged();

			if (stage_ == BevelToolStage.Ready) {
				SelectExtended.UnselectAll();
				EditorUndo.RecordScene(UndoFlag.CompactScene);
				Properties<BevelToolProperties>().width = prevBevelWidth_ = 0;
				stage_ = BevelToolStage.Bevel;
				var initializer = new BevelInitializer();
				sortedGroups_ = initializer.Init();
			}

			if (stage_ == BevelToolStage.Bevel && sortedGroups_ != null) { 
				BevelToolProperties prop = Properties<BevelToolProperties>();
				var bctx = new BevelContext(prop, PropertiesNoValidate<BevelToolPropertiesNoValidate>(), sortedGroups_);
				BevelResult bevel_result = null;
				// Without clamping, the first result is applied unchecked.
				bool is_valid = !bctx.clamp_overlap;
				if (bctx.clamp_overlap) {
					int num_validations = 0;
					// Ten passes: the first only bevels, and each later pass verifies the previous
					// result. On failure it sets width to the midpoint of that width and the last
					// applied one, then bevels again. Example: last width 0 and requested 0.4 give
					// 0.2, 0.1, 0.05 on successive failures. If no verified result is found,
					// is_valid stays false and nothing is applied.
					while (num_validations++ < 10) {
						if (bevel_result != null) {
							is_valid = bevel_result.Verify();
							if (is_valid) break;
							prop.width = (prop.width + prevBevelWidth_) * .5f;
							bctx = new BevelContext(prop, PropertiesNoValidate<BevelToolPropertiesNoValidate>(), sortedGroups_);
						}
						bevel_result = Bevel(bctx);
						// A width driven below 0.0001 is treated as zero and accepted; Bevel has
						// then returned the untouched clones.
						if (prop.width < 0.0001f) {
							prop.width = 0;
							is_valid = true;
							break;
						}
					}
				} else {
					bevel_result = Bevel(bctx);
				}
				if (is_valid) {
					// Clear(-1) runs before the fill polygons and clones are added, all within one
					// reconstructor scope with canvas 1 set.
					using (var reconst = new CanvasReconstructor()) {
						EditPolyEx.Context.EditableMesh.Canvas = 1;
						EditPolyEx.Context.EditableMesh.Clear(-1);
						EditorUtil.RemoveNullPolygons(bevel_result.padded_polygons);
						for (int i = 0; i < bevel_result.padded_polygons.Count; i++) {
							bevel_result.padded_polygons[i].ResetUVs();
							EditPolyEx.Context.EditableMesh.AddPolygon(bevel_result.padded_polygons[i]);
						}
						// Fill polygons always get fresh UVs, while clones keep theirs only if
						// they are unwrapped. Afterwards the selection becomes the fill polygons
						// and prevBevelWidth_ records the width just applied.
						foreach (KeyValuePair<SimplePolygon, SimplePolygon> pair in bevel_result.originalCloneDict) {
							if (!pair.Value.IsUnwrapped()) {
								pair.Value.ResetUVs();
							}
							EditPolyEx.Context.EditableMesh.AddPolygon(pair.Value);
						}
					}
					EditPolyEx.SelectedElements.SetPolygons(bevel_result.padded_polygons);
					EditPolyEx.Context.CompileModel(-1);
					prevBevelWidth_ = prop.width;
				}
			}

		}

		/// <summary>
		/// Order matters. Edge groups run first and fill edge_segmented_pair and
		/// vertex_extended_vertices_pair. Point and either-point groups then cut corners using
		/// those tables. Apex, fixed and middle points run last, reading clone vertex positions the
		/// earlier passes moved. Each original polygon is cloned once even if several groups list
		/// it, so every pass edits the same clone.
		/// </summary>
		public static BevelResult Bevel(BevelContext bc) {
			BevelResult result = new BevelResult();
			for (int i = 0; i < bc.sorted_groups.Count; i++) {
				List<SimplePolygon> polygons = bc.sorted_groups[i].polygons;
				for (int j = 0; j < polygons.Count; j++) {
					if (result.originalCloneDict.ContainsKey(polygons[j]) == false) {
						result.originalCloneDict.Add(polygons[j], polygons[j].Clone());
					}
				}
			}
			// With clamping on, a near-zero width returns the unmodified clones, so applying the
			// result puts the original polygons back.
			if (bc.clamp_overlap && bc.width < 0.0001f) {
				return result;
			}
			for (int i = 0; i < bc.sorted_groups.Count; i++) {
				EdgeGroup sorted_group = bc.sorted_groups[i];
				if (sorted_group.type == EdgeGroupType.Edges) {
					var polygons = BevelEdges(sorted_group, result.originalCloneDict, bc);
					if (polygons != null) result.padded_polygons.AddRange(polygons);
				}
			}
			for (int i = 0; i < bc.sorted_groups.Count; i++) {
				EdgeGroup sorted_group = bc.sorted_groups[i];
				List<SimplePolygon> polygons = sorted_group.polygons;
				if (sorted_group.type == EdgeGroupType.Point || sorted_group.type == EdgeGroupType.EitherPointOfEdge) {
					Vector3 pos = sorted_group.edges[0].p0;
					// The cut edges BevelVertex returns for each surrounding polygon are joined
					// into a cap. The cap is kept only if it closes and has a computable plane,
					// and it is inverted before being added.
					SimplePolygon padded = new SimplePolygon();
					for (int j = 0; j < polygons.Count; j++) {
						var edge = BevelVertex(polygons[j], result.originalCloneDict, pos, sorted_group.type == EdgeGroupType.EitherPointOfEdge, bc);
						if (edge != null) {
							padded.AddEdge(edge);
						}
					}
					if (padded.IsOpen() == false) {			
						padded.Plane = padded.GetComputedPlane();
						if (padded.Plane != null) {
							result.padded_polygons.Add(padded.Invert());
						}
					}
				}
			}
			for (int i = 0; i < bc.sorted_groups.Count; i++) {
				EdgeGroup sorted_group = bc.sorted_groups[i];
				if (sorted_group.type == EdgeGroupType.Apex) {
					List<SimplePolygon> polygons = BevelApex(sorted_group, result.originalCloneDict, bc);
					if (polygons != null) result.padded_polygons.AddRange(polygons);
				} else if (sorted_group.type == EdgeGroupType.FixedPoint) {
					var polygon = BevelFixedPoint(sorted_group, result.originalCloneDict, bc);
					if (polygon != null) {
						result.padded_polygons.Add(polygon);
					}
				} else if (sorted_group.type == EdgeGroupType.MiddlePoint) {
					var polygons = BevelMiddlePoint(sorted_group, result.originalCloneDict, bc);
					if (polygons != null) result.padded_polygons.AddRange(polygons);
				}
			}
			return result;
		}		
		/// <summary>
		/// The last polygon is the outside polygon, and next_pos is its clone's vertex at pos's
		/// index, already moved by BevelEdges. Every other polygon has both its edges at pos
		/// shortened by width and gets a new edge joining the two cut points. A triangle from
		/// next_pos to those cut points fills the gap, turned to face like that polygon.
		/// </summary>
		static List<SimplePolygon> BevelMiddlePoint(EdgeGroup group, Dictionary<SimplePolygon, SimplePolygon> originalCloneDict, BevelContext bc) {
			SimplePolygon polygon0 = group.polygons[group.polygons.Count - 1];
			SimplePolygon new_polygon0 = originalCloneDict[polygon0];
			Vector3 pos = group.edges[0].p0;
			int new_vertex_index = polygon0.FindVertexIndex(pos);
			Vector3 next_pos = new_polygon0.GetVertex(new_vertex_index).pos;
			List<SimplePolygon> result_polygons = new List<SimplePolygon>();
			for (int i = 0; i < group.polygons.Count - 1; i++) {
				SimplePolygon polygon1 = group.polygons[i];
				SimplePolygon new_polygon1 = originalCloneDict[polygon1];

				List<Edge> connected_edges = new_polygon1.FindEdgesConnectedToPos(pos);
				List<Edge> clone_edges = new List<Edge>();
				Edge new_edge = new Edge();
				for (int j = 0; j < connected_edges.Count; j++) {
					new_polygon1.RemoveEdge(connected_edges[j]);
				}
				// Trace with edges pos->X and Y->pos: the first becomes X'->X, with X' being pos
				// moved width toward X, and new_edge.p1 = X'. The second becomes Y->Y', with
				// new_edge.p0 = Y'. So new_edge Y'->X' closes the loop in the same winding.
				for (int j = 0; j < connected_edges.Count; j++) {
					Edge clone_edge = connected_edges[j].Clone();
					for (int k = 0; k < 2; k++) {
						if (Comparer.IsEquivalent(connected_edges[j][k], pos)) {
							clone_edge[k] += (connected_edges[j][1 - k] - connected_edges[j][k]).normalized * bc.width;
							new_edge[1 - k] = clone_edge[k];
							break;
						}
					}
					clone_edges.Add(clone_edge);
				}
				clone_edges.Add(new_edge);

				for (int j = 0; j < clone_edges.Count; j++) {
					new_polygon1.AddEdge(clone_edges[j]);
				}
				var padded_polygon = EditorUtil.MakeTrianglePolygon(next_pos, new_edge.p1, new_edge.p0);
				if (padded_polygon.IsValid(false) && !padded_polygon.IsOpen()) {
					if (!polygon1.Plane.IsTowardSameDirection(padded_polygon.Plane)) {
						padded_polygon.Invert();
					}
					result_polygons.Add(padded_polygon);
				}
			}
			if (result_polygons.Count == 0) return null;
			return result_polygons;
		}
		/// <summary>
		/// Builds a polygon from the fixed vertex plus either the stored arc between the two clone
		/// positions that replaced it, or just those two positions. The key edge's direction
		/// depends on whether the selected edge, as polygons[0] stores it, starts at pos; Find also
		/// accepts the reverse direction.
		/// </summary>
		static SimplePolygon BevelFixedPoint(EdgeGroup group, Dictionary<SimplePolygon, SimplePolygon> originalCloneDict, BevelContext bc) {
			Vector3 pos = group.edges[0].p0;
			int vertex_index0 = group.polygons[0].FindVertexIndex(pos);
			int vertex_index1 = group.polygons[1].FindVertexIndex(pos);
			SimplePolygon new_polygon0 = originalCloneDict[group.polygons[0]];
			SimplePolygon new_polygon1 = originalCloneDict[group.polygons[1]];
			int edge_index0 = group.polygons[0].FindEdgeIndex(group.edges[1]);
			if (edge_index0 == -1) {
				edge_index0 = group.polygons[0].FindEdgeIndex(group.edges[1].Clone().Invert());
			}
			Edge edge0 = group.polygons[0].GetPureEdge(edge_index0);
			var result_poss = new List<Vector3>();
			result_poss.Add(pos);
			var temp_edge = Comparer.IsEquivalent(edge0.p0, pos) ?
				new Edge(new_polygon1.GetVertex(vertex_index1).pos, new_polygon0.GetVertex(vertex_index0).pos) :
				new Edge(new_polygon0.GetVertex(vertex_index0).pos, new_polygon1.GetVertex(vertex_index1).pos);
			var segmented = bc.edge_segmented_pair.Find(temp_edge);
			if (segmented != null) {
				for (int i = 0; i < segmented.Count; i++) {
					result_poss.Add(segmented[i]);
				}
			} else {
				result_poss.Add(temp_edge.p0);
				result_poss.Add(temp_edge.p1);
			}
			return new SimplePolygon(result_poss);
		}
		/// <summary>
		/// Collects the moved position of the apex vertex from each surrounding polygon's clone,
		/// dropping duplicates. When at least three remain and a plane can be computed, they close
		/// into one polygon facing like the first surrounding polygon; for a beveled cube corner
		/// this is the triangle between the three moved corner copies.
		/// </summary>
		static List<SimplePolygon> BevelApex(EdgeGroup edge_group, Dictionary<SimplePolygon, SimplePolygon> originalCloneDict, BevelContext bc) {
			List<SimplePolygon> polygons = new List<SimplePolygon>();
			for (int i = 0; i < edge_group.edges.Count; i++) {
				var pos = edge_group.edges[i].p0;
				var orignal_polygons = edge_group.polygons;
				var poss = new List<Vector3>();
				for (int j = 0; j < orignal_polygons.Count; j++) {
					int index = orignal_polygons[j].FindVertexIndex(pos);
					Vector3 next_pos = originalCloneDict[orignal_polygons[j]].GetVertex(index).pos;
					if (!EditorUtil.ContainsPos(next_pos, poss)) {
						poss.Add(next_pos);
					}
				}
				if (poss.Count >= 3) {
					var polygon = new SimplePolygon(poss);
					polygon.Plane = polygon.GetComputedPlane();
					if (polygon.Plane != null) {
						if (!orignal_polygons[0].Plane.IsTowardSameDirection(polygon.Plane)) {
							polygon.Invert();
						}
						polygons.Add(polygon);
					}
				}
			}
			if (polygons.Count == 0) return null;
			return polygons;
		}

		/// <summary>
		/// Cuts the corner at pos out of one polygon's clone and returns the cut edge, or null
		/// unless the clone has exactly two edges at pos. Each of the two edges is removed, its end
		/// at pos is moved, and it is re-added unless it collapsed to a point. The gap between the
		/// moved ends is then closed by a stored arc, a new profile arc or a straight edge.
		/// </summary>
		static Edge BevelVertex(SimplePolygon polygon, Dictionary<SimplePolygon, SimplePolygon> originalCloneDict, Vector3 pos, bool connected_to_edge, BevelContext bc) {
			SimplePolygon new_polygon0 = originalCloneDict[polygon];
			var edges = new_polygon0.FindEdgesConnectedToPos(pos);

			if (edges == null || edges.Count != 2) return null;

			Edge padded_edge = new Edge();
			for (int i = 0; i < edges.Count; i++) {
				Edge edge = edges[i];
				new_polygon0.RemoveEdge(edge);
				for (int j = 0; j < 2; j++) {
					if (Comparer.IsEquivalent(pos, edge[j])) {
						var new_poss = bc.vertex_extended_vertices_pair.Find(edge[j]);
						float coeff = 1;
						Edge clone_edge = edge.Clone().Invert();
						// At a chain endpoint, the slide direction flips when a polygon owning
						// this edge in reverse is reflex at pos.
						if (connected_to_edge) {
							foreach (KeyValuePair<SimplePolygon, SimplePolygon> pair in originalCloneDict) {
								SimplePolygon _polygon = pair.Key;								
								if (_polygon.ContainsEdge(clone_edge) && IsReflex(_polygon.FindVertexIndex(pos), _polygon)) {
									coeff = -1;
									break;
								}
							}
						}
						Vector3 dir =  coeff * (edge[1 - j] - edge[j]).normalized;					
						 // When BevelEdges already moved this vertex to two positions, the one
						 // better aligned with the slide direction is used, so the cut meets the
						 // beveled edge; otherwise the end moves width along the edge.
						 if (new_poss != null && new_poss.Count == 2) {							
							if (Vector3.Dot(dir, (new_poss[j] - edge[j]).normalized) > Vector3.Dot(dir, (new_poss[1 - j] - edge[j]).normalized)) {
								edge[j] = new_poss[j];
							} else {
								edge[j] = new_poss[1 - j];
							}
						 } else {
							edge[j] += dir * bc.width;
						}
						// Cut points are stored crosswise in padded_edge, so the cut edge runs
						// from one shortened edge to the other in the order that keeps the clone's
						// loop connected.
						padded_edge[1 - j] = edge[j];
						break;
					}
				}
				if (edge.IsPoint() == false) {
					new_polygon0.AddEdge(edge);
				}
			}
			
			if (padded_edge.IsPoint() == false) {
				var segmented = bc.edge_segmented_pair.Find(padded_edge);
				if (segmented != null) {
					for (int i = 0; i < segmented.Count - 1; i++) {
						new_polygon0.AddEdge(new Edge(segmented[i], segmented[i + 1]));
					}
				} else if (bc.segments >= 2 && edges.Count == 2) {
					Edge2D local_edge = new Edge2D(new_polygon0.Plane.ToPlaneCoord(padded_edge.p0), new_polygon0.Plane.ToPlaneCoord(padded_edge.p1));
					Line2D local_line = new Line2D(local_edge);
					Vector2 local_pos = new_polygon0.Plane.ToPlaneCoord(pos);
					// Reflects pos across the cut line and places the arc control point at pos +
					// (mirror - pos) * (1 - profile). Profile 0.5 gives the foot of the
					// perpendicular on the cut line, a straight cut. 0.99 puts the point next to
					// the original corner, and 0.01 next to the mirrored point beyond the cut.
					Vector2 mirror_pos = local_pos - local_line.normal * local_line.Distance(local_pos) * 2;
					var local_poses = new List<Vector2>();
					if (!Comparer.IsEquivalent(bc.clamped_profile, 0.5f)) {
						Vector2 center_pos;
						if (MathUtil.CreateArc(local_edge, local_pos + (mirror_pos - local_pos) * (1 - bc.clamped_profile), bc.segments, out local_poses, out center_pos)) {
							for (int i = 0; i < local_poses.Count - 1; i++) {
								Vector3 p0 = new_polygon0.Plane.FromPlaneCoord(local_poses[i]);
								Vector3 p1 = new_polygon0.Plane.FromPlaneCoord(local_poses[i + 1]);
								new_polygon0.AddEdge(new Edge(p0, p1));
							}
						} else {
							new_polygon0.AddEdge(padded_edge);
						}
					} else {
						new_polygon0.AddEdge(padded_edge);
					}
				} else {
					new_polygon0.AddEdge(padded_edge);
				}
			}

			return padded_edge;
		}
		/// <summary>
		/// First pass, per original polygon: gathers the group edges it contains in its own
		/// orientation, records each edge under that orientation, and offsets the clone's vertices
		/// along those chains by width. Second pass: every edge recorded in both directions lies
		/// between two polygons, and the strip between their offset copies is filled flat or in
		/// segments.
		/// </summary>
		static List<SimplePolygon> BevelEdges(EdgeGroup edge_group, Dictionary<SimplePolygon, SimplePolygon> originalCloneDict, BevelContext bc) {
			SortedDictionary<Edge, SimplePolygon> padded_edges_sorting_dict = new SortedDictionary<Edge, SimplePolygon>(new EdgeComparer());
			foreach (KeyValuePair<SimplePolygon, SimplePolygon> pair in originalCloneDict) {
				SimplePolygon orignal_polygon = pair.Key;
				SimplePolygon new_polygon = pair.Value;

				EdgeGroup candi_edge_group = new EdgeGroup();
				for (int i = 0; i < edge_group.edges.Count; i++) {
					Edge edge0 = edge_group.edges[i];
					Edge edge1 = edge_group.edges[i].Clone().Invert();
					bool contains_edge0 = orignal_polygon.ContainsEdge(edge0);
					bool contains_edge1 = orignal_polygon.ContainsEdge(edge1);
					if (contains_edge0 || contains_edge1) {
						if (!EditorUtil.ContainsEdge(edge0, candi_edge_group.edges) && !EditorUtil.ContainsEdge(edge1, candi_edge_group.edges)) {
							if (contains_edge0) {
								candi_edge_group.AddEdge(edge0);
							} else {
								candi_edge_group.AddEdge(edge1);
							}
						}
					}
				}
				if (candi_edge_group.edges.Count == 0) continue;
				for (int i = 0; i < candi_edge_group.edges.Count; i++) {
					// Keyed by the edge as this polygon stores it, so an edge shared by two
					// polygons appears twice, once per direction; the second pass pairs them.
					padded_edges_sorting_dict[candi_edge_group.edges[i]] = orignal_polygon;
				}
				List<List<Vector3>> poss_list = candi_edge_group.CalculateConnectedVerticesSet();
				for (int i = 0; poss_list != null && i < poss_list.Count; i++) {					
					List<Vector3> poss = poss_list[i];
					for (int j = 0; j < poss.Count; j++) {
						Vector3 pos = poss[j];
						Vector3 padded_pos = pos;
						int index = orignal_polygon.FindVertexIndex(padded_pos);
						float coeff = IsReflex(index, orignal_polygon) ? -1 : 1;
						// The last vertex of an open chain has no next vertex, so the edge back to
						// the previous one is used instead.
						Edge clone_edge = candi_edge_group.IsOpen() && j == poss.Count - 1 ? new Edge(padded_pos, poss[j - 1]) : new Edge(padded_pos, poss[(j + 1) % poss.Count]);						
						Edge clone_edge1 = clone_edge.Clone().Invert();			
						if (candi_edge_group.IsOpen()) {
							// Chain ends slide along the polygon's other edge at that vertex
							// rather than along a bisector. A position already recorded for this
							// vertex within about 26 degrees of the slide direction (dot above
							// 0.9) is reused, so neighbouring polygons agree.
							if (j == 0 || j == poss.Count - 1) {
								var edges = orignal_polygon.FindEdgesSharingPos(padded_pos);
								for (int k = 0; k < edges.Count; k++) {
									if (edges[k].IsEquivalent(clone_edge) || edges[k].IsEquivalent(clone_edge1)) continue;
									
									if (Comparer.IsEquivalent(padded_pos, edges[k].p0)) {
										Vector3 dir = coeff * edges[k].GetDir().normalized;
										var new_poss = bc.vertex_extended_vertices_pair.Find(padded_pos);
										bool isFound = false;
										for (int m = 0; new_poss != null && m < new_poss.Count; m++) {
											if (Vector3.Dot(dir, (new_poss[m] - padded_pos).normalized) > 0.9f) {
												padded_pos = new_poss[m];
												isFound = true;
												break;
											}
										}
										if (!isFound) {
											padded_pos += dir * bc.width;
										}
										break;
									} else if (Comparer.IsEquivalent(padded_pos, edges[k].p1)) {
										Vector3 clone_edge2_dir = edges[k].Clone().Invert().GetDir().normalized;
										Vector3 dir = coeff * clone_edge2_dir;
										var new_poss = bc.vertex_extended_vertices_pair.Find(padded_pos);										
										bool isFound = false;
										for (int m = 0; new_poss != null && m < new_poss.Count; m++) {
											if (Vector3.Dot(dir, (new_poss[m] - padded_pos).normalized) > 0.9f) {
												padded_pos = new_poss[m];
												isFound = true;
												break;
											}
										}
										if (!isFound) {
											padded_pos += dir * bc.width;
										}
										break;
									}
								}
								// Records the move so BevelVertex and other polygons sharing this
								// vertex can find it.
								bc.vertex_extended_vertices_pair.Add(pos, padded_pos);
								new_polygon.SetPos(index, padded_pos);
								continue;
							}
						}
						// Interior vertices move along the bisector of the directions to the
						// previous and next chain vertex by width / sin(half angle), which keeps
						// the new point width away from both edges. Example: at a right angle the
						// half angle is 45 degrees, so the vertex moves width * 1.414. A reflex
						// vertex moves the opposite way.
						Vector3 prev_pos = poss[(j - 1 + poss.Count) % poss.Count];
						Vector3 dir2 = (new Edge(padded_pos, prev_pos).GetDir().normalized + clone_edge.GetDir().normalized).normalized;
						float padded_angle = Mathf.Acos(Vector3.Dot(clone_edge.GetDir().normalized, dir2));
						padded_pos += coeff * dir2 * (bc.width / Mathf.Sin(padded_angle));
						new_polygon.SetPos(index, padded_pos);
					}
				}
			}

			List<SimplePolygon> padded_polygons = new List<SimplePolygon>();
			SortedDictionary<Edge, int> padded_edges_sorting_dict2 = new SortedDictionary<Edge, int>(new EdgeComparer());
			// Each shared edge is handled once, because both orientations enter
			// padded_edges_sorting_dict2 when the first is met. Edges recorded in only one
			// direction have a single owning polygon and are skipped.
			foreach (KeyValuePair<Edge, SimplePolygon> pair in padded_edges_sorting_dict) {
				Edge edge = pair.Key;
				Edge clone_edge = edge.Clone().Invert();
				if (padded_edges_sorting_dict2.ContainsKey(edge) == false &&
					padded_edges_sorting_dict2.ContainsKey(clone_edge) == false &&
					padded_edges_sorting_dict.ContainsKey(clone_edge)) {
					padded_edges_sorting_dict2.Add(edge, 0);
					padded_edges_sorting_dict2.Add(clone_edge, 0);
					SimplePolygon[] new_polygons = new SimplePolygon[] { pair.Value, padded_edges_sorting_dict[clone_edge] };
					Edge[] polygon_edges = new Edge[2];
					for (int i = 0; i < 2; i++) {

						int index = new_polygons[i].FindEdgeIndex(edge);
						if (index == -1) {
							index = new_polygons[i].FindEdgeIndex(edge.Clone().Invert());
						}
						// The clone's edge at the original edge's index is that polygon's offset
						// copy of the shared edge, and it is inverted before filling.
						polygon_edges[i] = originalCloneDict[new_polygons[i]].GetPureEdge(index).Invert();
					}

					SimplePolygon padded_polygon = FillTool.FillBetweenTwoEdges(polygon_edges[0], polygon_edges[1]);
					// padded_edges join the two offset copies at the strip's ends; the segment
					// arcs run along these.
					Edge[] padded_edges = new Edge[] {
							new Edge(polygon_edges[0].p0, polygon_edges[1].p1),
							new Edge(polygon_edges[0].p1, polygon_edges[1].p0)
					};
					if (bc.segments <= 1) {
						padded_polygons.Add(padded_polygon);
						continue;
					}
					List<Vector3>[] padded_poss = new List<Vector3>[2];
					// With profile exactly 0.5 this loop is skipped, both arcs stay null and the
					// straight split below is used. Each arc lies in the plane through the
					// original edge's end and the strip end, is shaped as in BevelVertex, and is
					// stored for the later corner passes.
					for (int j = 0; bc.clamped_profile != 0.5f &&  j < 2; j++) {
						padded_poss[j] = new List<Vector3>();
						Vector3 center_pos = edge[1 - j];
						PlaneEx plane = new PlaneEx(center_pos, padded_edges[j].p0, padded_edges[j].p1);
						var local_poses = new List<Vector2>();
						Edge2D local_edge = new Edge2D(plane.ToPlaneCoord(padded_edges[j].p0), plane.ToPlaneCoord(padded_edges[j].p1));
						Line2D local_line = new Line2D(local_edge);
						Vector2 local_pos = plane.ToPlaneCoord(center_pos);
						Vector2 mirror_pos = local_pos - local_line.normal * local_line.Distance(local_pos) * 2;
						Vector2 center_pos2D;
						if (MathUtil.CreateArc(local_edge, local_pos + (mirror_pos - local_pos) * (1 - bc.clamped_profile), bc.segments, out local_poses, out center_pos2D)) {
							for (int k = 0; k < local_poses.Count; k++) {
								padded_poss[j].Add(plane.FromPlaneCoord(local_poses[k]));
							}
							bc.edge_segmented_pair.Add(padded_edges[j], padded_poss[j]);
						} else {
							padded_poss[j] = null;
						}
					}
					// Matching points on the two arcs form one quad per segment. Duplicate points
					// are dropped so that degenerate ends become triangles, and fewer than three
					// points gives no polygon.
					if (padded_poss[0] != null && padded_poss[1] != null) {
						for (int j = 0; j < bc.segments; j++) {
							var poss = new List<Vector3>();
							poss.Add(padded_poss[0][j]);
							poss.Add(padded_poss[1][j]);
							poss.Add(padded_poss[1][j + 1]);
							poss.Add(padded_poss[0][j + 1]);
							EditorUtil.RemoveDuplicatedPositions(poss);
							if (poss.Count >= 3)
								padded_polygons.Add(new SimplePolygon(poss));
						}
					} else {
						// Straight split: divides both strip ends evenly. Example: segments 3
						// gives fractions 0, 1/3, 2/3 and 1, so three quads, all using the flat
						// fill polygon's plane.
						for (int j = 0; j < bc.segments; j++) {
							float p0 = (float)j / (float)bc.segments;
							float p1 = (float)(j + 1) / (float)bc.segments;
							var poss = new List<Vector3>();
							poss.Add(padded_edges[0].p0 + (padded_edges[0].p1 - padded_edges[0].p0) * p0);
							poss.Add(padded_edges[1].p0 + (padded_edges[1].p1 - padded_edges[1].p0) * p0);
							poss.Add(padded_edges[1].p0 + (padded_edges[1].p1 - padded_edges[1].p0) * p1);
							poss.Add(padded_edges[0].p0 + (padded_edges[0].p1 - padded_edges[0].p0) * p1);
							EditorUtil.RemoveDuplicatedPositions(poss);
							if (poss.Count >= 3 && padded_polygon != null)
								padded_polygons.Add(new SimplePolygon(poss, padded_polygon.Plane));
						}
					}					
				}
			}
			// Null rather than an empty list when nothing was filled; Bevel checks for null.
			if (padded_polygons.Count == 0) return null;
			return padded_polygons;
		}
		/// <summary>
		/// Returns false unless the vertex has exactly two edges. The edges are ordered so edge0
		/// enters the vertex and edge1 leaves it. The cross product of the direction back to the
		/// previous vertex and the direction on to the next is then dotted with the polygon normal,
		/// and a positive result is what this code treats as reflex.
		/// </summary>
		static bool IsReflex(int vtx_idx, SimplePolygon polygon) {
			List<IndexPair> edges = polygon.FindEdgesWithVertexIndex(vtx_idx);
			if (edges == null || edges.Count != 2) return false;
			Edge edge0 = new Edge(polygon.GetVertex(edges[0].I0).pos, polygon.GetVertex(edges[0].I1).pos);
			Edge edge1 = new Edge(polygon.GetVertex(edges[1].I0).pos, polygon.GetVertex(edges[1].I1).pos);
			if (Comparer.IsEquivalent(edge1.p1, edge0.p0)) {
				Edge temp = edge0;
				edge0 = edge1;
				edge1 = temp;
			}
			return Vector3.Dot(Vector3.Cross((edge0.p0 - edge0.p1).normalized, (edge1.p1 - edge1.p0).normalized), polygon.Plane.Normal) > 0;
		}
	}
}
