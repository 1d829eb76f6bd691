/*
 * Moves a selection of mesh vertices, edges or polygons by a matrix while keeping the shared
 * editable mesh in EditPolyEx.Context consistent. Prepare records each distinct selected position
 * with the polygon tokens that use it, can split neighbouring edges to avoid T-junctions, and
 * gathers unselected vertex positions as snap targets. Each Transform call recomputes positions
 * from the recorded initial positions, can swap the matrix for a snap translation, pushes
 * positions into the tokens and splits polygons that became non-planar. Transform reads the state
 * Prepare builds, and Finish consumes the snapped edges Transform leaves, validates polygons and
 * returns them to canvas 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Zenrovik.EditPloy
{
	/// <summary>
	/// Holds the state of one move: the moved positions with their tokens, the vertex snap targets
	/// and the edges gathered by polygon snapping.
	/// </summary>
	public class TransformHelper
	{
		public TransformHelper( ElementSet elements, bool separatedTransform, bool insertVertex )
		{
			// Stored before Prepare runs, because Prepare branches on it.
			separatedTransform_ = separatedTransform;

			Prepare( elements, insertVertex );
		}

		/// <summary>
		/// Picks between moving the polygons in place or moving a detached copy, then resets any
		/// earlier polygon-snap result and rebuilds the vertex snap targets.
		/// </summary>
		public void Prepare( ElementSet elements, bool insertVertex )
		{
			if (separatedTransform_) {
				PrepareSeparateTransform( elements );
			} else {
				PrepareTransform( EditPolyEx.Context.EditableMesh, elements, insertVertex );
			}

			// Cleared so Finish merges no edges unless a later Transform snaps to a polygon again.
			snapped_edges_polygon_ = null;

			// build candidates for snap to vertex
			SortedDictionary<Vector3, int> sel_element_poss = new SortedDictionary<Vector3, int>( new Vector3Comparer() );
			for (int i = 0; i < elements.Count; ++i) {
				Element element = elements.GetElement( i );
				for (int j = 0; j < element.vertices.Count; ++j) {
					if (!sel_element_poss.ContainsKey( element.vertices[j].pos )) {
						sel_element_poss.Add( element.vertices[j].pos, 0 );
					}
				}
			}

			// Every dictionary vertex not at a selected position becomes a snap target; if the
			// dictionary holds one entry per position, a cube with one selected corner yields its
			// other 7 corners.
			candidates_for_snap_to_vertex_ = new List<Vector3>();
			for (int i = 0; i < EditPolyEx.Context.VertexDict.GetVertexCount(); ++i) {
				VertexInfo vertex_info = EditPolyEx.Context.VertexDict.GetVertexInfo( i );
				if (!sel_element_poss.ContainsKey( vertex_info.pos )) {
					candidates_for_snap_to_vertex_.Add( vertex_info.pos );
				}
			}

			EditPolyEx.Context.CompileModel( -1 );
		}

		/// <summary>
		/// tm is applied to the initial positions, not the current ones, so each call places the
		/// selection from the start of the move and repeated calls do not add up. out_tm returns
		/// tm, or the pure translation chosen by a snap.
		/// </summary>
		public void Transform( Matrix4x4 tm, bool snap_to_polygon, bool snap_to_vertex, out Matrix4x4 out_tm )
		{
			// tm을 적용한 vertices 구함
			TransformedVertex[] transformed = new TransformedVertex[transformed_vertices_.Count];
			for (int i = 0; i < transformed_vertices_.Count; ++i) {
				TransformedVertex t_vertex = transformed_vertices_[i];

				if (transformed[i] == null) {
					transformed[i] = new TransformedVertex();
				}

				transformed[i].init_pos = t_vertex.init_pos;
				transformed[i].pos = tm.MultiplyPoint( t_vertex.init_pos );
				transformed[i].tokens = t_vertex.tokens;

				// tm이 적용된 vertex의 정보를 TransformedVertex에 임시로 저장해서 token에 넘김
				for (int j = 0; j < t_vertex.tokens.Count; ++j) {
					t_vertex.tokens[j].position = transformed[i].pos;
				}
			}

			// Column 3 holds the translation; a pure rotation or scale gives zero here, which
			// makes both snap routines return unchanged.
			Vector3 offset = tm.GetColumn( 3 );

			out_tm = tm;

			if (snap_to_polygon) {
				SnapToPolygon( offset, transformed, tm, out out_tm );
			}
			// Vertex snapping runs second, so when both snaps find a target its offset replaces
			// the polygon snap's positions and out_tm, while the edges gathered by the polygon
			// snap remain.
			if (snap_to_vertex) {
				SnapToVertex( offset, transformed, tm, out out_tm );
			}

			using (new CanvasReconstructor() ) {
				// The moving polygons were placed on canvas 1 by PrepareTransform, so only they
				// are examined here.
				EditPolyEx.Context.EditableMesh.Canvas = 1;

				List<SimplePolygon> out_of_plane_polygons = null;
				EditableMesh triangulated_polygons = null;
				List<UVIsland> modified_uv_islands = null;

				for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); ++i) {
					SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon( i );

					if (polygon.IsOpen()) {
						// 스냅핑은 되지만 그리기는 그대로 유지
						continue;
					}

					// A non-quad polygon whose vertices left a common plane is split into
					// triangles; planar polygons and quads only get their plane recomputed.
					// Removal and insertion wait until after the loop so the polygon count being
					// walked does not change.
					if (HasVertexOutOfPlane( polygon ) && !polygon.IsQuad() ) {
						DynamicMesh mesh = Triangulator.Triangulate( polygon, true );

						if (mesh != null) {
							List<SimplePolygon> polygons = mesh.ToPolygons( 0 /* make no flag */ );

							if (out_of_plane_polygons == null) {
								out_of_plane_polygons = new List<SimplePolygon>();
							}
							if (triangulated_polygons == null) {
								triangulated_polygons = new EditableMesh();
							}

							int first_triangle = triangulated_polygons.GetPolygonCount();
							for (int j = 0; j < polygons.Count; ++j) {
								triangulated_polygons.AddUnitedPolygon( polygons[j] );
							}

							out_of_plane_polygons.Add( polygon );

							// Triangles of an unwrapped polygon join its UV island, and each
							// triangle corner takes the UV of the original vertex at the same
							// position; a corner with no match (index -1) keeps its UV.
							if (polygon.IsUnwrapped()) {
								UVIsland uv_island = EditPolyEx.Context.UvIslandManager.FindUVIsland( polygon );

								if (uv_island != null) {
									if (modified_uv_islands == null) {
										modified_uv_islands = new List<UVIsland>();
									}
									modified_uv_islands.Add( uv_island );
								}

								// Only the triangles added for this polygon are walked, so
								// triangles from an earlier split polygon keep their own island.
								for (int j = first_triangle; j < triangulated_polygons.GetPolygonCount(); j++) {
									SimplePolygon triangle = triangulated_polygons.GetPolygon( j );

									triangle.EnableUnwrapped( true );
									if (uv_island != null) {
										uv_island.AddPolygon( triangle );
									}

									for (int k = 0; k < triangle.GetVertexCount(); k++) {
										int index = polygon.FindVertexIndex( triangle.GetVertex( k ).pos );

										if (index != -1) {
											triangle.GetVertex( k ).uv = polygon.GetVertex( index ).uv;
										}
									}
								}

								if (uv_island != null) {
									// The source polygon leaves its island only after its
									// triangles joined it; every touched island is refreshed once
									// after all triangles are added.
									uv_island.RemovePolygon( polygon );
								}
							}
						}
					} else {
						// A null computed plane leaves the previous plane on the polygon.
						PlaneEx plane = polygon.GetComputedPlane();

						if (plane != null) {
							polygon.Plane = plane;
						}
					}
				}

				// 분리 대상 다각형 모두 제거
				for (int i = 0; out_of_plane_polygons != null && i < out_of_plane_polygons.Count; ++i) {
					EditPolyEx.Context.EditableMesh.RemovePolygon( out_of_plane_polygons[i] );
				}

				// Triangles are added and islands refreshed only when at least one polygon was
				// split.
				if (triangulated_polygons != null) {
					for (int i = 0; i < triangulated_polygons.GetPolygonCount(); ++i) {
						EditPolyEx.Context.EditableMesh.AddPurePolygon( triangulated_polygons.GetPolygon( i ) );
					}

					for (int i = 0; modified_uv_islands != null && i < modified_uv_islands.Count; ++i) {
						modified_uv_islands[i].Refresh();
					}

					// Splitting replaced the polygons the stored tokens pointed at, so the list is
					// rebuilt by looking up each moved position; init_pos is carried over so the
					// next call still starts from the original positions.
					transformed_vertices_.Clear();

					VertexDict vertex_inspector = EditPolyEx.Context.VertexDict;

					// polygon이 분리되면 vertex token을 잃어버리기 때문에 재구성
					for (int i = 0; i < transformed.Length; ++i) {
						TransformedVertex t_vtx = new TransformedVertex();
						t_vtx.init_pos = transformed[i].init_pos;

						VertexInfo found_vertex = vertex_inspector.FindVertexByPos( transformed[i].pos );
						t_vtx.tokens = found_vertex.tokens;

						transformed_vertices_.Add( t_vtx );
					}
				}

				EditPolyEx.SelectedElements.Compile();

				// Polygons without an unwrap get their UVs reset after moving; unwrapped ones keep
				// the UVs assigned above.
				for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); i++) {
					if (!EditPolyEx.Context.EditableMesh.GetPolygon( i ).IsUnwrapped()) {
						EditPolyEx.Context.EditableMesh.GetPolygon( i ).ResetUVs();
					}
				}
			}

			// Smoothing groups are invalidated because positions, and possibly the set of
			// polygons, changed.
			EditPolyEx.Context.SmoothingGroups.Invalidate();
			EditPolyEx.Context.CompileModel( 1 );
		}

		/// <summary>
		/// Casts a ray from the centre of the moved positions along the move direction; if it hits
		/// a polygon within kTransformSnapRange, the selection slides along that direction onto the
		/// polygon's plane and the edges now lying in that plane are gathered for Finish. Only one
		/// or two moved vertices are handled.
		/// </summary>
		void SnapToPolygon( Vector3 offset, TransformedVertex[] transformed, Matrix4x4 tm, out Matrix4x4 out_tm )
		{
			// Defaults to the unsnapped matrix, so each early return leaves the result unchanged.
			out_tm = tm;

			// 오프셋이 없으면 return
			if (Comparer.IsEquivalent( offset, Vector3.zero )) {
				return;
			}

			// Vertex가 2개까지만 snap to plane 지원
			if (transformed.Length > 2) {
				return;
			}

			float	t;
			Vector3 dir = offset.normalized;
			// center is the mean of the transformed positions; two vertices at (0,0,0) and (2,0,0)
			// give (1,0,0).
			Vector3 center = Vector3.zero;

			for (int i = 0; i < transformed.Length; ++i) {
				center += transformed[i].pos;
			}

			center /= transformed.Length;

			SimplePolygon src_polygon = EditPolyEx.Context.EditableMesh.FindPolygon( new Ray( center, dir ), out t, EditPolyEx.Context.LocalToWorldMatrix );		// 스냅핑 될 poygon을 찾음

			if (src_polygon != null && Mathf.Abs( t ) < EditorDecl.kTransformSnapRange) {
				// RayHit 결과가 t에 나오기는 하지만 음수라서 다시계산함.
				src_polygon.Plane.RayHit( transformed[0].init_pos, dir, out t );
				out_tm = Matrix4x4.TRS( dir * t, Quaternion.identity, Vector3.one );	// dir의 방향과 t를 곱해서 나온 offset으로 tm을 수정

				for (int i = 0; i < transformed.Length; ++i) {
					transformed[i].pos = transformed[i].init_pos + dir * t;

					TransformedVertex tv = transformed_vertices_[i];
					for (int j = 0; j < tv.tokens.Count; ++j) {
						tv.tokens[j].position = transformed[i].pos;
					}
				}

				// A new polygon on the target plane collects the edges; Finish subtracts or splits
				// it into the mesh.
				snapped_edges_polygon_ = new SimplePolygon();
				snapped_edges_polygon_.Plane = src_polygon.Plane;

				// 선택된 vertex가 1개일 경우
				if (transformed.Length == 1) {
					TransformedVertex t_vtx = transformed_vertices_[0];
					for (int i = 0; i < t_vtx.tokens.Count; ++i) {
						List<Edge> edges = t_vtx.tokens[i].polygon.FindEdgesConnectedToPos( transformed[0].pos );
						for (int j = 0; edges != null && j < edges.Count; ++j) {
							float d0 = src_polygon.Plane.GetDistanceToPoint( edges[j].p0 );
							float d1 = src_polygon.Plane.GetDistanceToPoint( edges[j].p1 );

							if (Mathf.Abs( d0 ) < 0.001f && Mathf.Abs( d1 ) < 0.001f) {
								// 같은 평면에 있을 경우
								int index = Comparer.IsEquivalent( edges[j].p0, transformed[0].pos ) ? 1 : 0;

								src_polygon.Plane.RayHit( edges[j][index], src_polygon.Plane.Normal, out t );
								edges[j][index] = edges[j][index] + src_polygon.Plane.Normal * t;

								// edge가 덮어씌운 polygon의 edge의 포지션과 일치하는지 확인하고 일치하지 않으면 projection 해야함
								edges[j][index] = EditorUtil.ProjectPosToClosestEdge( src_polygon, edges[j][index] );

								snapped_edges_polygon_.AddEdge( edges[j] );
							}
						}
					}
				} else if(transformed.Length == 2) {		// vertex를 2개 선택했을 경우
					snapped_edges_polygon_.AddEdge( new Edge( transformed[0].pos, transformed[1].pos ) );
				}
			}
		}

		/// <summary>
		/// Finds the unselected vertex nearest the moved selection's centre and returns a pure
		/// translation that puts the current centre exactly on it.
		/// </summary>
		void SnapToVertex( Vector3 offset, TransformedVertex[] transformed, Matrix4x4 tm, out Matrix4x4 out_tm )
		{
			out_tm = tm;

			if (Comparer.IsEquivalent( offset, Vector3.zero )) {
				return;
			}

			Vector3 snap_center = Vector3.zero;
			Vector3 cur_center = Vector3.zero;
			int num_snap_points = 0;

			// Both centres come from SelectedElements rather than from transformed, so a position
			// shared by several elements counts once per element.
			for (int i =0; i < EditPolyEx.SelectedElements.Count; ++i) {
				Element element = EditPolyEx.SelectedElements.GetElement( i );
				for (int j = 0; j < element.vertices.Count; ++j) {
					snap_center += tm.MultiplyPoint( element.vertices[j].pos );
					cur_center += element.vertices[j].pos;
					++num_snap_points;
				}
			}

			snap_center /= num_snap_points;
			cur_center /= num_snap_points;

			List<Vector3> snap_candidates = new List<Vector3>();
			for (int i = 0; i < candidates_for_snap_to_vertex_.Count; ++i) {
				Vector3 vertex = candidates_for_snap_to_vertex_[i];

				// A candidate must be within kTransformSnapRange on each axis, a box rather than a
				// sphere; the nearest by straight-line distance wins. If the range were 1, an
				// offset of (0.9, 0.9, 0.9) would qualify although it is about 1.56 away.
				Vector3 d = snap_center - vertex;
				if (Mathf.Abs( d.x ) < EditorDecl.kTransformSnapRange && Mathf.Abs( d.y ) < EditorDecl.kTransformSnapRange && Mathf.Abs( d.z ) < EditorDecl.kTransformSnapRange) {
					snap_candidates.Add( vertex );
				}
			}

			if (snap_candidates.Count == 0) {
				return;
			}

			Vector3 source_pos = snap_candidates[0];
			float min_distance = Vector3.Distance( snap_center, source_pos );

			for (int i = 1; i < snap_candidates.Count; ++i) {
				float distance = Vector3.Distance( snap_center, snap_candidates[i] );
				if (distance < min_distance) {
					min_distance = distance;
					source_pos = snap_candidates[i];
				}
			}

			// Measured from the untransformed centre, so rotation or scale in tm is dropped;
			// centre (0,0,0) and target (1,2,0) give offset (1,2,0), added to each init_pos.
			Vector3 snap_offset = source_pos - cur_center;

			out_tm = Matrix4x4.TRS( snap_offset, Quaternion.identity, Vector3.one );

			for (int i = 0; i < transformed.Length; ++i) {
				transformed[i].pos = transformed[i].init_pos + snap_offset;

				TransformedVertex tv = transformed_vertices_[i];
				for (int j = 0; j < tv.tokens.Count; ++j) {
					tv.tokens[j].position = transformed[i].pos;
				}
			}
		}

		/// <summary>
		/// Records each distinct selected position once, with the tokens the given mesh's
		/// VertexDict holds for it, then moves every token polygon from canvas 0 to canvas 1 so
		/// Transform works on those alone.
		/// </summary>
		private void PrepareTransform( EditableMesh editable_mesh, ElementSet elements, bool insertVertex )
		{
			VertexDict vertex_inspector = editable_mesh.Dict.vertexDict;

			for (int i = 0; i < elements.Count; ++i) {
				Element element = elements.GetElement( i );
				for (int j = 0; j < element.vertices.Count; ++j) {
					// Positions are compared with Comparer.IsEquivalent, so a vertex shared by
					// several selected elements yields one entry.
					if (!ContainsPosition( element.vertices[j].pos )) {
						TransformedVertex tv = new TransformedVertex();
						tv.pos = tv.init_pos = element.vertices[j].pos;

						// Vertex Token들과 position 정보 가져옴
						VertexInfo vertex = vertex_inspector.FindVertexByPos( tv.pos );
						tv.tokens = vertex.tokens;

						transformed_vertices_.Add( tv );
					}
				}
			}

			if (!separatedTransform_ && insertVertex) {
				InsertVerticesToFixTJuntions();
			}

			using (new CanvasReconstructor() ) {
				for (int i = 0; i < transformed_vertices_.Count; i++) {
					TransformedVertex t = transformed_vertices_[i];

					// A polygon shared by several moved vertices shows up in several token lists;
					// the FindEquivalentPolygon check adds it to canvas 1 only once.
					for (int j = 0; j < t.tokens.Count; j++) {
						EditPolyEx.Context.EditableMesh.Canvas = 0;
						EditPolyEx.Context.EditableMesh.RemovePolygon( t.tokens[j].polygon );
						EditPolyEx.Context.EditableMesh.Canvas = 1;
						if (EditPolyEx.Context.EditableMesh.FindEquivalentPolygon( t.tokens[j].polygon ) == null) {
							EditPolyEx.Context.EditableMesh.AddPolygon( t.tokens[j].polygon );
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a temporary mesh of one polygon per selected vertex or edge and each selected
		/// polygon, plus a matching selection copy, then prepares the move against that mesh so
		/// tokens are looked up in its own dictionary.
		/// </summary>
		void PrepareSeparateTransform( ElementSet elements )
		{
			ElementSet original_copy = ElementSet.Create();

			using (new CanvasReconstructor() ) {
				EditableMesh editable_mesh = new EditableMesh();

				VertexDict vertex_dict = EditPolyEx.Context.VertexDict;

				// all polygons in original canvas save tempararily
				EditPolyEx.Context.EditableMesh.Canvas = 0;

				for (int i = 0; i < elements.Count; i++) {
					Element element_element = elements.GetElement( i );
					if (element_element.type == EElementType.Vertex) {
						VertexInfo vertex_info = vertex_dict.FindVertexByPos( element_element.Vertex.pos );
						if (vertex_info != null) {
							original_copy.AddVertex( element_element.Vertex );

							// For a vertex, the first polygon of its first token is added only if
							// the temporary mesh has no polygon at that position yet.
							if (editable_mesh.FindPolygonsHavingPos( element_element.Vertex.pos ) == null) {
								editable_mesh.AddPolygon( vertex_info.tokens[0].polygon );
							}
						}
					} else if (element_element.type == EElementType.Edge) {
						Edge ee = element_element.Edge;
						Edge dir_inveted_edge = ee.Clone().Invert();
						List<SimplePolygon> polygons = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge( ee );

						// If the edge, in either direction, is already in original_copy the loop
						// runs out of polygons and adds nothing; otherwise the first polygon
						// sharing the edge is added with the edge.
						int polygon_index = 0;
						while (polygons != null) {
							if (polygon_index >= polygons.Count) {
								break;
							}

							bool already_exist = false;
							for (int j = 0; j < original_copy.Count; j++) {
								if (original_copy.GetElement( j ).Edge.IsEquivalent( ee ) ||
									original_copy.GetElement( j ).Edge.IsEquivalent( dir_inveted_edge )) {
									already_exist = true;
									break;
								}
							}
							if (already_exist) {
								++polygon_index;
								continue;
							} else {
								original_copy.AddEdge( ee );
								editable_mesh.AddPolygon( polygons[polygon_index] );
								break;
							}
						}
					} else if (element_element.type == EElementType.Polygon) {
						if (element_element.Polygon != null) {
							original_copy.AddPolygon( element_element.Polygon );
							editable_mesh.AddPolygon( element_element.Polygon );
						}
					}
				}

				PrepareTransform( editable_mesh, original_copy, false );
			}
		}

		/// <summary>
		/// Optimizes canvas 1 polygons and drops invalid ones, moves every polygon from canvas 1
		/// back to canvas 0, merges any snapped edges, then recompiles the model and the selection.
		/// </summary>
		public void Finish()
		{
			using (new CanvasReconstructor() ) {
				EditPolyEx.Context.EditableMesh.Canvas = 1;

				// Invalid polygons are collected first and removed after the loop so the index
				// walk is not disturbed.
				var remove_israels = new List<SimplePolygon>();
				for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); ++i) {
					SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon( i );

					polygon.Optimize();

					if (!polygon.IsValid( false )) {
						remove_israels.Add( polygon );
					}
				}

				for (int i = 0; i < remove_israels.Count; ++i) {
					EditPolyEx.Context.EditableMesh.RemovePolygon( remove_israels[i] );
				}
			}

			using (new CanvasReconstructor() ) {
				EditPolyEx.Context.EditableMesh.Canvas = 1;

				// Polygons are copied out before Clear empties canvas 1, then added to canvas 0.
				var to_add_polygons = new List<SimplePolygon>();
				for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); ++i) {
					to_add_polygons.Add( EditPolyEx.Context.EditableMesh.GetPolygon( i ) );
				}

				EditPolyEx.Context.EditableMesh.Clear();

				EditPolyEx.Context.EditableMesh.Canvas = 0;

				for (int i = 0; i < to_add_polygons.Count; ++i) {
					EditPolyEx.Context.EditableMesh.AddPolygon( to_add_polygons[i] );
				}
			}

			if (snapped_edges_polygon_ != null) {
				// With more than two vertices the gathered edges form a polygon from their first
				// segment loop, which is subtracted; a single edge from a two-vertex snap has two
				// vertices and is used to split.
				if (snapped_edges_polygon_.GetVertexCount() > 2) {
					Segment loop = snapped_edges_polygon_.Segments.GetLoop( 0 );
					snapped_edges_polygon_ = new SimplePolygon( loop.vertices, snapped_edges_polygon_.Plane, false, 0 );
					EditPolyEx.Context.EditableMesh.AddSubtractedPolygon( snapped_edges_polygon_ );
				} else {
					EditPolyEx.Context.EditableMesh.AddSplitPolygon( snapped_edges_polygon_ );
				}
			}

			EditPolyEx.Context.CompileAll();
			EditPolyEx.SelectedElements.Compile();
		}

		/// <summary>
		/// Linear search with Comparer.IsEquivalent, so near-equal positions count as one vertex.
		/// </summary>
		bool ContainsPosition( Vector3 pos )
		{
			for (int i = 0; i < transformed_vertices_.Count; i++) {
				if (Comparer.IsEquivalent( pos, transformed_vertices_[i].pos )) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Reports out-of-plane when a vertex lies farther than 0.0002 from the computed plane and
		/// its distance differs from the previous vertex's. Distances 0, 0.01 give true; 0.01,
		/// 0.01, 0.01 give false. An empty polygon or a null plane gives false.
		/// </summary>
		bool HasVertexOutOfPlane( SimplePolygon polygon )
		{
			if (polygon.IsEmpty()) {
				return false;
			}

			PlaneEx plane = polygon.GetComputedPlane();
			if (plane == null) {
				return false;
			}

			float prev_distance = Mathf.Abs( plane.GetDistanceToPoint( polygon.GetVertex( 0 ).pos ) );
			for (int i = 1; i < polygon.GetVertexCount(); ++i) {
				Vertex vertex = polygon.GetVertex( i );
				float distance = Mathf.Abs( plane.GetDistanceToPoint( vertex.pos ) );

				if (distance > 0.0002f && !Comparer.IsEquivalent( distance, prev_distance )) {
					return true;
				}

				prev_distance = distance;
			}

			return false;
		}

		/// <summary>
		/// First pass: closed polygons near a moved vertex that hold no token for it, and whose
		/// closest edge passes through the vertex between its ends, get that edge split there and a
		/// new token. Second pass: an edge of a token polygon that overlaps a shorter collinear
		/// edge of another polygon is split at that edge's far end.
		/// </summary>
		void InsertVerticesToFixTJuntions()
		{
			for (int i = 0; i < transformed_vertices_.Count; i++) {
				TransformedVertex t = transformed_vertices_[i];

				AABB nearby_area = new AABB();
				// The box reaches 0.01 each way on every axis, 0.02 wide in total.
				nearby_area.Add( t.pos + Vector3.one * 0.01f );
				nearby_area.Add( t.pos - Vector3.one * 0.01f );
				List<SimplePolygon> intersected = EditPolyEx.Context.EditableMesh.FindIntersectedPolygons( nearby_area );

				for (int j = 0; intersected != null && j < intersected.Count; j++) {
					SimplePolygon polygon = intersected[j];

					if (polygon.IsOpen()) {
						continue;
					}

					bool found = false;

					for (int k = 0; k < t.tokens.Count; k++) {
						if (t.tokens[k].polygon == polygon || t.tokens[k].polygon.IsEquivalent( polygon )) {
							found = true;
							break;
						}
					}

					if (!found) {
						Edge edge = null;
						Vector3 closestPoint;

						if (polygon.FindClosestEdge( t.pos, out edge, out closestPoint )) {
							// Edge (0,0,0)-(2,0,0) and vertex (1,0,0) pass this test and become
							// two edges meeting at (1,0,0); the break below limits each moved
							// vertex to one split in this pass.
							if (Comparer.IsEquivalent( t.pos, closestPoint ) &&
								!Comparer.IsEquivalent( t.pos, edge.p0 ) &&
								!Comparer.IsEquivalent( t.pos, edge.p1 )) {
								polygon.AllowOptimization = false;
								polygon.AddEdge( new Edge( edge.p0, t.pos ) );
								polygon.AddEdge( new Edge( t.pos, edge.p1 ) );
								polygon.RemoveEdge( edge );
								polygon.AllowOptimization = true;

								Token token = new Token();

								token.polygon = polygon;
								token.vtxIndex = polygon.FindVertexIndex( t.pos );

								t.tokens.Add( token );
								break;
							}
						}
					}
				}
			}

			VertexDict vertex_dict = EditPolyEx.Context.VertexDict;

			for (int i = 0; i < transformed_vertices_.Count; i++) {
				TransformedVertex t = transformed_vertices_[i];

				for (int j = 0; j < t.tokens.Count; j++) {
					SimplePolygon polygon = t.tokens[j].polygon;

					if (polygon.IsOpen()) {
						continue;
					}

					var edges = polygon.FindEdgesConnectedToPos( t.pos );

					// Connect other edge
					for (int k = 0; edges != null && k < edges.Count; ++k) {
						Edge src_edge = edges[k];
						bool found = false;

						for (int e = 0; e < 2; ++e) {
							VertexInfo vertex_info = vertex_dict.FindVertexByPos( src_edge[e] );

							for (int n = 0; n < vertex_info.tokens.Count; n++) {
								SimplePolygon other = vertex_info.tokens[n].polygon;
								if (polygon != other) {
									if (other.IsOpen()) {
										continue;
									}

									var other_edges = other.FindEdgesConnectedToPos( vertex_info.pos );

									for (int m = 0; other_edges != null && m < other_edges.Count; ++m) {
										Edge target_edge = other_edges[m];

										// target_edge is reversed when it runs head-to-tail
										// against src_edge, so both point the same way before
										// their directions are compared.
										if (Comparer.IsEquivalent( src_edge.p1, target_edge.p0 ) || Comparer.IsEquivalent( src_edge.p0, target_edge.p1 )) {
											target_edge.Invert();
										}

										// Source (0,0,0)-(2,0,0) and target (0,0,0)-(1,0,0) share
										// a start and direction, the source is longer, so it is
										// split at (1,0,0).
										if (Comparer.IsEquivalent( src_edge.GetDir().normalized, target_edge.GetDir().normalized ) &&
											src_edge.Length > target_edge.Length + 0.0001f) {
											// UV 깨짐 방지
											polygon.AllowOptimization = false;

											Vector3 other_pos;

											if (Comparer.IsEquivalent( src_edge.p0, vertex_info.pos )) {
												other_pos = target_edge.p1;
											} else {
												other_pos = target_edge.p0;
											}

											polygon.AddEdge( new Edge( src_edge.p0, other_pos ) );
											polygon.AddEdge( new Edge( other_pos, src_edge.p1 ) );
											polygon.RemoveEdge( src_edge );

											polygon.AllowOptimization = true;

											found = true;

											// The polygon's selection entry is replaced and
											// recompiled before HasPos checks the new split point.
											EditPolyEx.SelectedElements.RemovePolygonElement( polygon );
											EditPolyEx.SelectedElements.AddPolygon( polygon );
											EditPolyEx.SelectedElements.Compile();

											// A selected split point joins the moved vertices with
											// tokens for both polygons plus those in the
											// dictionary; since the outer loop rereads Count, it
											// is itself processed in this pass.
											if (EditPolyEx.SelectedElements.HasPos( other_pos )) {
												TransformedVertex new_trans_vtx = new TransformedVertex();

												new_trans_vtx.pos = new_trans_vtx.init_pos = other_pos;

												new_trans_vtx.tokens = new List<Token>();
												new_trans_vtx.tokens.Add( new Token( polygon, polygon.FindVertexIndex( other_pos ) ) );
												new_trans_vtx.tokens.Add( new Token( other, other.FindVertexIndex( other_pos ) ) );

												VertexInfo another_info = vertex_dict.FindVertexByPos( other_pos );
												for (int a = 0; a < another_info.tokens.Count; a++) {
													new_trans_vtx.tokens.Add( another_info.tokens[a] );
												}

												transformed_vertices_.Add( new_trans_vtx );
											}

											break;
										}
									}

									if (found) {
										break;
									}
								}
							}
							if (found) {
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// One entry per distinct moved position: its initial position, current position and the
		/// tokens of the polygons using it.
		/// </summary>
		private List<TransformedVertex> transformed_vertices_ = new List<TransformedVertex>();
		/// <summary>
		/// Unselected vertex positions, filled by Prepare and read by SnapToVertex.
		/// </summary>
		private List<Vector3> candidates_for_snap_to_vertex_;

		private bool separatedTransform_;
		/// <summary>
		/// Edges gathered by SnapToPolygon on the target plane; null when no polygon snap happened
		/// since Prepare.
		/// </summary>
		private SimplePolygon snapped_edges_polygon_;
	}
}
