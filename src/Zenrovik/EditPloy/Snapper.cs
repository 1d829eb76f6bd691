/*
 * Static helpers that pull an editing cursor, an SSpot passed by reference, onto nearby geometry
 * or onto a grid. SnapSpot finds the polygon under the mouse and snaps to its closest edge, then
 * FindBestSpotAmongCandidates may move the cursor to a vertex, edge center or polygon center
 * within a screen distance of 7. Axis helpers lock the cursor to lines through a previous spot,
 * and scene helpers snap to physics-hit polygons and auxiliary lines. The numeric helpers round
 * values to the grid or rotation step from UModelerSettings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy {
	public class Snapper {
		/// <summary>
		/// Shared raycast result; both scene helpers read its normal for the surface offset.
		/// </summary>
		static RaycastHit hit;

		public static void SnapSpot(ref SSpot cursor, int canvas, ESnapOption option) {
			EditableMesh em = EditPolyEx.Context.EditableMesh;
			Ray ray = EditPolyEx.LocalRay;
			cursor.snapStatus = ESnapStatus.None;

			SimplePolygon polygon;

			// Try to find open polygon
			if (UModelerSettings.SnapEnable) {
				polygon = EditorUtil.FindOpenPolygonHavingPos(canvas, em, cursor.pos);
				if (polygon != null) {
					cursor.snapStatus = ESnapStatus.Vertex;
					cursor.Polygon = polygon;
					return;
				}
			}

			if (option == ESnapOption.Snap_On_Plane) {
				float dist;
				polygon = EditorUtil.FindPolygonInEdMesh(canvas, cursor.plane, em, ray, out dist);

			} else {
				// Try to find the nearest polygon to hit directly.
				float dist;
				polygon = EditorUtil.FindPolygonInEdMesh(canvas, em, ray, out dist);
			}

			// With nothing under the ray, the cursor's last polygon is kept without moving the
			// cursor. Otherwise a spread of extra rays is tried, and the first hit fixes the
			// position where the main ray meets that polygon's plane.
			if (polygon == null) {
				if (cursor.Polygon != null) {
					polygon = cursor.Polygon;
				} else {
					Ray[] rays = EditorUtil.GenerateMultipleLocalRays(7f);
					for (int i = 0; i < rays.Length; i++) {
						if (option == ESnapOption.Snap_On_Plane) {
							float dist;
							polygon = EditorUtil.FindPolygonInEdMesh(canvas, cursor.plane, em, rays[i], out dist);
						} else {
							float dist;
							polygon = EditorUtil.FindPolygonInEdMesh(canvas, em, rays[i], out dist);
						}
						if (polygon != null) {
							float dist;
							polygon.Plane.RayHit(ray.origin, ray.direction, out dist);
							cursor.pos = ray.origin + ray.direction * dist;
							cursor.Polygon = polygon;
							break;
						}
					}
					if (polygon == null) {
						return;
					}
				}
			} else {
				// On an open polygon the cursor is put on its plane, where the ray crosses it.
				if (polygon.IsOpen() && polygon.Plane != null) {
					float dist;
					polygon.Plane.RayHit(ray.origin, ray.direction, out dist);
					cursor.pos = ray.origin + ray.direction * dist;
				}
			}
			
			Edge edgeOut = null;
			Vector3 edgePos = cursor.pos;
			if (!polygon.FindClosestEdge(cursor.pos, out edgeOut, out edgePos)) {
				return;
			}
			
			// If the edge is close enough on screen the cursor snaps onto it; otherwise any
			// earlier edge is cleared.
			if (MathUtil.DistanceOnScreen(edgePos, cursor.pos, EditPolyEx.Context.LocalToWorldMatrix) < 7f) {
				cursor.pos = edgePos;
				cursor.edge = edgeOut;
				cursor.snapStatus = ESnapStatus.Edge;
			} else {
				cursor.edge = null;
			}

			Vector3 edgeCenter = (edgeOut.p0 + edgeOut.p1) * 0.5f;
			List<SCandidateForSnap> candidates = new List<SCandidateForSnap> {
				new SCandidateForSnap(edgeOut.p0, ESnapStatus.Vertex),
				new SCandidateForSnap(edgeOut.p1, ESnapStatus.Vertex),
				new SCandidateForSnap(edgeCenter, ESnapStatus.EdgeCenter)
			};
			// The polygon center is offered only off an edge and on a closed polygon. The
			// endpoints and midpoint can still override an edge snap.
			if (cursor.snapStatus != ESnapStatus.Edge && !polygon.IsOpen()) {
				candidates.Add(new SCandidateForSnap(polygon.GetCenter(), ESnapStatus.PolygonCenter));
			}

			FindBestSpotAmongCandidates(ref cursor, candidates.ToArray());
		}

		/// <summary>
		/// Snap spot to specific spot, because local ray is aimed at the center by camera things.
		/// ex) start point changed to the last one of previous face.
		/// </summary>
		public static void SnapSpotToSpecificSpot(ref SSpot cursor, SSpot spot) {
			SCandidateForSnap[] candidates = {
				new SCandidateForSnap(spot.pos, ESnapStatus.StartingVertex)
			};

			FindBestSpotAmongCandidates(ref cursor, candidates);
		}

		/// <summary>
		/// Snap spot to principal axis
		/// </summary>
		public static void SnapSpotToPrincipalAxis(ref SSpot cursor, SSpot recentSpot) {
			// Both lines run through recentSpot along the x and y directions of the cursor's
			// plane.
			Vector3 xAxis = FindProjectedToSpecificAxis(ref cursor, ref recentSpot, Vector2.right);
			Vector3 yAxis = FindProjectedToSpecificAxis(ref cursor, ref recentSpot, Vector2.up);

			SCandidateForSnap[] candidates = {
				new SCandidateForSnap(xAxis, cursor.snapStatus),
				new SCandidateForSnap(yAxis, cursor.snapStatus)
			};

			cursor.principalAxis = FindBestSpotAmongCandidates(ref cursor, candidates);
		}
		
		public static void SnapSpotToXZAxis(ref SSpot cursor, SSpot recentSpot) {
			Vector3 xAxis = new Vector3(cursor.pos.x, recentSpot.pos.y, recentSpot.pos.z);
			Vector3 zAxis = new Vector3(recentSpot.pos.x, recentSpot.pos.y, cursor.pos.z);

			SCandidateForSnap[] candidates = {
				new SCandidateForSnap(xAxis, cursor.snapStatus),
				new SCandidateForSnap(zAxis, cursor.snapStatus)
			};
			cursor.principalAxis = FindBestSpotAmongCandidates(ref cursor, candidates, recentSpot);
			if (cursor.principalAxis) {
				// Exact equality tells which candidate won. Recent (1,0,1) and cursor (1.02,0,3)
				// give (1,0,3), which is nearer than (1.02,0,1), so x becomes 1 and ZAxis is set.
				if (recentSpot.pos.x == cursor.pos.x) {
					cursor.ZAxis = true;
				} else if (recentSpot.pos.z == cursor.pos.z) {
					cursor.XAxis = true;
				}
			}
		}
		
		public static void SnapSpotToYAxis(ref SSpot cursor, SSpot recentSpot) {
			Vector3 yAxis = new Vector3(recentSpot.pos.x, cursor.pos.y, recentSpot.pos.z);

			SCandidateForSnap candidate = new SCandidateForSnap(yAxis, cursor.snapStatus);

			// Uses a wider threshold of 20 than the 7 used elsewhere.
			if (MathUtil.DistanceOnScreen(candidate.pos, cursor.pos, EditPolyEx.Context.LocalToWorldMatrix) < 20) {
				cursor.snapStatus = candidate.snapStatus;
				cursor.pos = candidate.pos;
				cursor.YAxis = true;
			}
		}
		
		/// <summary>
		/// Find most closet spot among them
		/// </summary>
		static bool FindBestSpotAmongCandidates(ref SSpot cursor, SCandidateForSnap[] candidates, SSpot recentSpot = default(SSpot)) {
			SCandidateForSnap snapOut = candidates[0];
			float dist = Vector3.Distance(snapOut.pos, cursor.pos);

			for (int i = 1; i < candidates.Length; i++) {
				float distTmp = Vector3.Distance(candidates[i].pos, cursor.pos);
				if (distTmp <= dist) {
					dist = distTmp;
					snapOut = candidates[i];
				}
			}

			if (MathUtil.DistanceOnScreen(snapOut.pos, cursor.pos, EditPolyEx.Context.LocalToWorldMatrix) < 7f) {
				cursor.snapStatus = snapOut.snapStatus;
				cursor.pos = snapOut.pos;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Works in plane 2D coordinates. On an edge, the cursor stays on the edge by taking the
		/// edge's intersection with the axis line. Otherwise a ray from the cursor along the line's
		/// normal gives its point on the line.
		/// </summary>
		static Vector3 FindProjectedToSpecificAxis(ref SSpot cursor, ref SSpot recentSpot, Vector2 axis) {
			Vector2 start = cursor.plane.ToPlaneCoord(recentSpot.pos);
			Vector2 end = cursor.plane.ToPlaneCoord(cursor.pos);
			Line2D sLine = new Line2D(start, start + axis);

			if (cursor.IsOnEdge() && cursor.edge != null) {
				Vector2 p0 = cursor.plane.ToPlaneCoord(cursor.edge.p0);
				Vector2 p1 = cursor.plane.ToPlaneCoord(cursor.edge.p1);
				Line2D eLine = new Line2D(p0, p1);
				Vector2 pos;
				if (eLine.Intersect(sLine, out pos)) {
					return cursor.plane.FromPlaneCoord(pos);
				}
			}
			HitResult result = sLine.RayHit(end, sLine.normal);

			return cursor.plane.FromPlaneCoord(result.pos);
		}

		public static Vector3 Snap(Vector3 pos, bool transform_to_world_pos = true) {
			if (!UModelerSettings.SnapEnable) {
				return pos;
			}

			// Optionally rounds in world space and converts back, so the grid follows world axes.
			Vector3 v = transform_to_world_pos ? EditPolyEx.Context.LocalToWorldMatrix.MultiplyPoint(pos) : pos;

			Vector3 snappedPos = new Vector3();
			// Rounds to the nearest multiple, with halves going up. For size 0.5: 1.3 becomes
			// floor(3.1)*0.5 = 1.5, 1.25 becomes 1.5, and -1.3 becomes floor(-2.1)*0.5 = -1.5.
			snappedPos.x = Mathf.Floor(v.x / UModelerSettings.gridSnapSize + 0.5f) * UModelerSettings.gridSnapSize;
			snappedPos.y = Mathf.Floor(v.y / UModelerSettings.gridSnapSize + 0.5f) * UModelerSettings.gridSnapSize;
			snappedPos.z = Mathf.Floor(v.z / UModelerSettings.gridSnapSize + 0.5f) * UModelerSettings.gridSnapSize;

			if (!transform_to_world_pos) {
				return snappedPos;
			} else {
				return EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(snappedPos);
			}
		}


		public static void SnapToScene(ref SSpot cursor, bool transform_to_world_pos = true) {
			Vector3 v = transform_to_world_pos ? EditPolyEx.Context.LocalToWorldMatrix.MultiplyPoint(cursor.pos) : cursor.pos;
			// A large start value, so the first edge found is nearer.
			float minDist = 3e+10f;
			Edge lineOnScene = null;
			Vector3 hitPosOnScene = v;

			// The hit collider's PolygonInfo points, mapped through its transform, form a closed
			// loop of edges.
			Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
			bool hasHit = Physics.Raycast(r, out hit, float.PositiveInfinity, EditPolyContext.HitMask);
			if (hasHit) {
				PolygonInfo hitInfo = hit.collider.GetComponent<PolygonInfo>();
				if (hitInfo && hitInfo.polygon != null) {
					for (int i = 0; i < hitInfo.polygon.Count; i++) {
						Edge line = new Edge(hit.transform.TransformPoint(hitInfo.polygon[i]),
							hit.transform.TransformPoint(hitInfo.polygon[(i + 1) % hitInfo.polygon.Count]));

						Vector3 posOut;
						bool isEnd;
						bool foundCP = line.FindClosestPos(v, out posOut, out isEnd);
						if (foundCP) {
							float dist = MathUtil.DistanceOnScreen(posOut, v, EditPolyEx.Context.LocalToWorldMatrix);
							if (dist < minDist) {
								minDist = dist;
								lineOnScene = line;
								hitPosOnScene = posOut;
							}
						}
					}

					// Within 7, the cursor goes onto the nearest edge, lifted along the hit normal
					// by globalOffset. A vertex within 7 of that edge point then overrides it.
					if (minDist < 7f) {
						minDist = 3e+10f;

						cursor.pos = hitPosOnScene + hit.normal.normalized * UModelerSettings.globalOffset;
						cursor.snapStatus = ESnapStatus.AuxiliaryLine;
						cursor.edge = lineOnScene;

						Vector3 transformedHitPosOnScene = hitPosOnScene;
						v = transformedHitPosOnScene;

						Vector3 snappedPos = transformedHitPosOnScene;

						for (int i = 0; i < hitInfo.polygon.Count; i++) {
							Vector3 polygonVertex = hit.transform.TransformPoint(hitInfo.polygon[i]);
							float dist = MathUtil.DistanceOnScreen(v, polygonVertex, EditPolyEx.Context.LocalToWorldMatrix);
							if (dist < minDist) {
								minDist = dist;
								snappedPos = polygonVertex;
							}
						}

						if (minDist < 7f) {
							cursor.pos = snappedPos + hit.normal.normalized * UModelerSettings.globalOffset;
							cursor.snapStatus = ESnapStatus.AuxiliaryPoint;
							cursor.edge = null;
						}

					} else {
						cursor.edge = null;
					}
				}
			}
		}

		public static void SnapToAuxiliaryLine(ref SSpot cursor) {
			Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
			Physics.Raycast(r, out hit, float.PositiveInfinity, EditPolyContext.HitMask);

			// Each auxiliary object except the current one is treated as a segment between its
			// first two points. Later ones test against the already moved cursor, so the last line
			// within 7 wins.
			foreach (AuxiliaryProperties io in Auxiliary.auxiliarys) {
				if (io == Auxiliary.cur) {
					continue;
				}

				Edge line = new Edge(io.transform.TransformPoint(io.polygon[0]), io.transform.TransformPoint(io.polygon[1]));

				Vector3 posOut;
				bool isEnd;
				bool foundCP = line.FindClosestPos(cursor.pos, out posOut, out isEnd);

				if (foundCP) {
					float dist = MathUtil.DistanceOnScreen(posOut, cursor.pos, EditPolyEx.Context.LocalToWorldMatrix);
					if (dist < 7f) {
						cursor.pos = posOut + hit.normal.normalized * UModelerSettings.globalOffset;
						cursor.snapStatus = ESnapStatus.AuxiliaryLine;
						cursor.edge = line;
					}
				}
			}
		}


		public static float Snap(float value) {
			if (!UModelerSettings.SnapEnable) {
				return value;
			}

			return Mathf.Floor(value / UModelerSettings.gridSnapSize + 0.5f) * UModelerSettings.gridSnapSize;
		}

		public static float SnapAngleBy90Degree(float angle, out bool snapped) {
			// Angles are in radians. Neighbours are at least pi/4 (about 0.785) apart, more than
			// twice 0.35, so at most one window matches; 1.4 lies 0.171 from pi/2 and snaps to it.
			float[] snapAngles = new float[] { 0f, Mathf.PI / 4, Mathf.PI / 2, Mathf.PI, -Mathf.PI / 2, -Mathf.PI };

			snapped = false;

			for (int i = 0; i < snapAngles.Length; i++) {
				if (Mathf.Abs(angle - snapAngles[i]) < 0.35f) {
					snapped = true;
					return snapAngles[i];
				}
			}
			return angle;
		}

		public static float SnapAngle(float angle) {
			if (!UModelerSettings.SnapEnable) {
				return angle;
			}

			// Uses the same rounding as the grid, in rotationSnapSize units: with step 15, 37
			// becomes floor(2.97)*15 = 30.
			return Mathf.Floor(angle / UModelerSettings.rotationSnapSize + 0.5f) * UModelerSettings.rotationSnapSize;
		}
	}
}
