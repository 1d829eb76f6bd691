/*
 * Static helpers for a mesh-editing tool built on Unity. They convert between screen, world and
 * the active object's local space, pick vertices and polygons under the cursor or inside a drag
 * rectangle, manage a hidden child object that holds helper meshes, and build shortcut, tooltip
 * and toggle GUI. Most helpers read shared editing state from EditPolyEx, chiefly Context (the
 * active object's matrices and EditableMesh) and CurrentCamera, so that state must be set before
 * they are called. Hit tests move the pick ray into local space. Rectangle tests project geometry
 * to screen space, clipping against the camera's near plane so points behind the camera are not
 * mirrored. Tooltips registered during a GUI pass wait in a static list until
 * DisplayAllDeferredToolTips draws and clears them together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrovik.EditPloy;

namespace Zenrovik.EditPloy
{
	/// <summary>
	/// Holds static helpers plus the two static fields below; the public constructor does nothing,
	/// so instances carry no state.
	/// </summary>
	public class EditorUtil
	{
		/// <summary>
		/// Callback that Toggle invokes when the user changes a value, so the caller can record an
		/// undo step while its stored value is still the old one.
		/// </summary>
		public delegate void UndoRecorder();
        /// <summary>
        /// Tooltips queued by RegisterDeferredTooltip; they stay queued, across frames if need be,
        /// until DisplayAllDeferredToolTips draws them and empties the list.
        /// </summary>
        static List<ToolTipInfo> deferredTooltips_ = new List<ToolTipInfo>();
        /// <summary>
        /// Holds the message from the most recent WarningDialog call; each call overwrites the
        /// previous one.
        /// </summary>
        static string deferredDialogMsg_ = null;

        public EditorUtil()
        {

        }

        static public void Update()
        {
        }

        /// <summary>
        /// Only stores the message; a second call before it is read replaces the first.
        /// </summary>
        static public void WarningDialog(string msg)
        {
            deferredDialogMsg_ = msg;
        }

        /// <summary>
        /// Builds the pick ray from Camera.main and Input.mousePosition, whereas most helpers here
        /// use EditPolyEx.CurrentCamera and InputEvt.curentPos; the results differ whenever those
        /// sources differ.
        /// </summary>
        public static Ray WorldRay()
        {
            return Camera.main.ScreenPointToRay(Input.mousePosition);
        }

        public static void RepaintScene()
        {
            
        }

        public static void RepaintEditor()
        {
            
        }

        /// <summary>
        /// Moves a world-space ray into the active object's local space with WorldToLocalTM. The
        /// origin is transformed as a point, so translation applies, and the direction as a vector,
        /// so translation is ignored. Unity normalises Ray.direction on assignment, so on a scaled
        /// object hit distances along the result are in local units, not world units.
        /// </summary>
        public static Ray ToLocalRay(Ray world_ray)
        {
            Ray ray = new Ray();

            ray.origin = (Vector3)(EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(world_ray.origin));
            ray.direction = (Vector3)(EditPolyEx.Context.WorldToLocalTM.MultiplyVector(world_ray.direction));

            return ray;
        }

        /// <summary>
        /// Moves the object's pivot by the world offset pivot without moving the mesh on screen.
        /// Every polygon is shifted by the opposite offset expressed in local space, then the
        /// transform is moved by pivot. Example with no rotation and localScale (2,2,2): pivot
        /// (2,0,0) becomes local (1,0,0), so polygons shift by (-1,0,0), which is (-2,0,0) in world
        /// space, and the +2 on the transform cancels it.
        /// </summary>
        public static void SetPivot(EditablePoly modeler, Vector3 pivot)
        {
            // The cache is cleared both before and after the polygon loop, so nothing derived from
            // the old vertex positions survives the move.
            modeler.EditableMesh.InvalidateCache();

            // Inverse rotation and reciprocal scale bring the pivot offset into local space.
            // Casting to Vector4 gives w = 0, so only the rotation-scale part applies. The negated
            // result becomes a pure translation matrix.
            Matrix4x4 tm = Matrix4x4.TRS(
                -(Vector3)(Matrix4x4.TRS(Vector3.zero,
                    Quaternion.Inverse(modeler.transform.localRotation),
                    new Vector3(1.0f / modeler.transform.localScale.x, 1.0f / modeler.transform.localScale.y, 1.0f / modeler.transform.localScale.z)) * (Vector4)pivot),
                Quaternion.identity,
                Vector3.one);

            for (int i = 0; i < modeler.EditableMesh.GetPolygonCount(); i++)
            {
                modeler.EditableMesh.GetPolygon(i).Transform(tm);
            }

            modeler.EditableMesh.InvalidateCache();

            // With a single object being edited, the selected elements are moved by the same
            // matrix and recompiled, so their cached positions keep matching the moved polygons.
            if (EditPolyEx.MultipleObjSelection == false)
            {
                EditPolyEx.SelectedElements.Transform(tm);
                EditPolyEx.SelectedElements.Compile();
            }

            // Applied last; the mesh was already shifted the opposite way, so the two steps
            // together leave no visible change.
            modeler.transform.position += pivot;
        }

        /// <summary>
        /// GeometryUtility.CalculateFrustumPlanes returns planes in the order left, right, bottom,
        /// top, near, far, so index 4 is the current camera's near plane, in world space.
        /// </summary>
        public static PlaneEx nearClipPlane
        {
            get
            {
                return new PlaneEx(GeometryUtility.CalculateFrustumPlanes(EditPolyEx.CurrentCamera)[4]);
            }
        }

        /// <summary>
        /// Returns whichever of the box's eight corners lies closest to the camera; the camera
        /// position is first converted with WorldToLocalTM, so the comparison happens in local
        /// space.
        /// </summary>
        public static Vector3 FindNearestPosToCamera(AABB localAABB)
        {
            Vector3[] positions = new Vector3[]
            {
                new Vector3(localAABB.max.x, localAABB.max.y, localAABB.max.z),
                new Vector3(localAABB.max.x, localAABB.max.y, localAABB.min.z),
                new Vector3(localAABB.max.x, localAABB.min.y, localAABB.max.z),
                new Vector3(localAABB.max.x, localAABB.min.y, localAABB.min.z),
                new Vector3(localAABB.min.x, localAABB.max.y, localAABB.max.z),
                new Vector3(localAABB.min.x, localAABB.max.y, localAABB.min.z),
                new Vector3(localAABB.min.x, localAABB.min.y, localAABB.max.z),
                new Vector3(localAABB.min.x, localAABB.min.y, localAABB.min.z)
            };

            // The large starting value guarantees that the first corner measured replaces it.
            float minDist = 30000000000.0f;
            Vector3 nearPos = positions[0];
            Vector3 localPos = EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(EditPolyEx.CurrentCamera.transform.position);

            // Every corner, corner 0 included, is compared against the current minimum.
            for (int i = 0; i < positions.Length; i++)
            {
                float dt = Vector3.Distance(positions[i], localPos);
                if (dt < minDist)
                {
                    minDist = dt;
                    nearPos = positions[i];
                }
            }

            return nearPos;
        }

        /// <summary>
        /// Returns eight local-space rays through screen points at distance span around the current
        /// input position: four along the axes and four along the diagonals. Normalising the
        /// diagonal directions keeps those four points at the same distance. No ray passes through
        /// the centre itself. Example: span 3 at (100,100) gives (100,103), (100,97), (103,100),
        /// (97,100) and four diagonal points about 2.12 pixels off on each axis.
        /// </summary>
        public static Ray[] GenerateMultipleLocalRays(float span)
        {
            Vector2 pos = new Vector2(InputEvt.curentPos.x, InputEvt.curentPos.y);

            Ray[] world_rays = new Ray[] {
                ToLocalRay(Camera.main.ScreenPointToRay(pos + Vector2.up * span)),
                ToLocalRay(Camera.main.ScreenPointToRay(pos - Vector2.up * span)),
                ToLocalRay(Camera.main.ScreenPointToRay(pos + Vector2.right * span)),
                ToLocalRay(Camera.main.ScreenPointToRay(pos - Vector2.right * span)),
                ToLocalRay(Camera.main.ScreenPointToRay(pos + (Vector2.up + Vector2.right).normalized * span)),
                ToLocalRay(Camera.main.ScreenPointToRay(pos + (Vector2.up - Vector2.right).normalized * span)),
                ToLocalRay(Camera.main.ScreenPointToRay(pos + (-Vector2.up + Vector2.right).normalized * span)),
                ToLocalRay(Camera.main.ScreenPointToRay(pos + (-Vector2.up - Vector2.right).normalized * span))
            };

            return world_rays;
        }

        /// <summary>
        /// Takes a point in the active object's local space; the conversion to Vector2 drops the
        /// depth that the screen conversion yields.
        /// </summary>
        public static Vector2 FromLocalToScreen(Vector3 pos)
        {
            // world 좌표계로 변환한 뒤 screen 좌표계로 변환한다.
            return Util.ConvertWorldToScreen(EditPolyEx.CurrentCamera, EditPolyEx.Context.LocalToWorldMatrix.MultiplyPoint(pos));
        }

        /// <summary>
        /// A screen position carries no depth, so the point is placed 10 units past the camera's
        /// near clip distance and then converted into local space. The result lies on the cursor's
        /// line of sight; it is not a surface hit.
        /// </summary>
        public static Vector3 FromScreenToLocal(Vector2 pos)
        {
            Camera camera = EditPolyEx.CurrentCamera;
            float near_dist = camera.nearClipPlane + 10.0f;
            Vector3 world_pos = camera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, near_dist));
            return EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(world_pos);
        }

        /// <summary>
        /// Builds a transform that applies the given move, rotation and scale about pivot rather
        /// than about the origin: translate by -pivot, apply the TRS, then translate back. Example:
        /// pivot (1,0,0), scale (2,2,2), no move or rotation: (2,0,0) goes to (1,0,0), then
        /// (2,0,0), then (3,0,0), while the pivot itself stays fixed.
        /// </summary>
        public static Matrix4x4 ConvertTRS2Matrix(Vector3 pivot, Vector3 normal, Vector3 moveOffset, Quaternion rotOffset, Vector3 scaleOffset)
        {
            Matrix4x4 oldTM = Matrix4x4.TRS(moveOffset, rotOffset, scaleOffset);
            Matrix4x4 newTM = Matrix4x4.TRS(pivot, Quaternion.identity, Vector3.one) * oldTM * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one);;

            return newTM;
        }

        /// <summary>
        /// Gives the same value as GetLocalCameraPos but without its null check on the camera.
        /// </summary>
        public static Vector3 LocalCameraPos { get { return EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(EditPolyEx.CurrentCamera.transform.position); } }

        public static Vector2 GetMousePos()
        {
            return new Vector2(InputEvt.curentPos.x, InputEvt.curentPos.y);
        }

        public static bool IsControlDown()
        {
            return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        }

        public static bool IsShiftDown()
        {
            return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        }

        public static bool IsAltDown()
        {
            return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
        }

        public static bool IsCmdDown()
        {
            return Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand);
        }

        public static void ShowGlobalGizmo()
        {
          
        }

        public static void HideGlobalGizmo()
        {
           
        }

        public static void SetDirty(UnityEngine.Object obj)
        {
           
        }

        /// <summary>
        /// Finds the child named EditorDecl.ModelerSpecificChildObjectName under the modeler and
        /// creates it with an identity local transform if it is missing. With skip_create set and
        /// no such child, it returns null. The hide flags keep the child out of the hierarchy view,
        /// block editing and leave it out of saved scenes.
        /// </summary>
        public static GameObject GetModelerSpecificObject(EditablePoly modeler, bool skip_create = false)
        {
            Transform tr = modeler.transform.Find(EditorDecl.ModelerSpecificChildObjectName);

            GameObject object_ = null;
            if (tr == null && skip_create == false)
            {
                object_ = new GameObject(EditorDecl.ModelerSpecificChildObjectName);
                object_.transform.SetParent(modeler.transform);
                object_.transform.localPosition = Vector3.zero;
                object_.transform.localRotation = Quaternion.identity;
                object_.transform.localScale = Vector3.one;
                object_.hideFlags = HideFlags.HideInHierarchy | HideFlags.NotEditable | HideFlags.DontSave;
            }
            else if (tr != null)
            {
                object_ = tr.gameObject;
            }

            return object_;
        }

        /// <summary>
        /// Looks only under the object held by the current EditPolyEx context and never creates the
        /// child.
        /// </summary>
        public static bool HasModelerSpecificObject()
        {
            return (EditPolyEx.Context.editablePoly.transform.Find(EditorDecl.ModelerSpecificChildObjectName) != null);
        }

        /// <summary>
        /// Returns the named helper object under the hidden child, creating a renderer-ready object
        /// with an empty mesh if it is absent. renderingSortingOrder is set only on creation, so an
        /// existing child keeps its order. Returns null only when the hidden parent cannot be
        /// obtained.
        /// </summary>
        public static GameObject FindChildObject(EditablePoly modeler, string name, int renderingSortingOrder)
        {
            GameObject parent_object = GetModelerSpecificObject(modeler);
            if (parent_object == null)
            {
                return null;
            }

            Transform PC_ = parent_object.transform;
            Transform Child_ = PC_.Find(name);

            GameObject result;
            if (Child_)
            {
                result = Child_.gameObject;
            }
            else
            {
                // Create a new child
                result = new GameObject(name);
                result.AddComponent<MeshFilter>().sharedMesh = new Mesh();
                MeshRenderer mr = result.AddComponent<MeshRenderer>();
                result.transform.SetParent(PC_);
                result.transform.localPosition = Vector3.zero;
                result.transform.localRotation = Quaternion.identity;
                result.transform.localScale = Vector3.one;
                mr.sortingOrder = renderingSortingOrder;
            }

            return result;
        }

        /// <summary>
        /// Converts a Unity Mesh into editable polygons through DynamicMesh, with every polygon
        /// flagged UVUnwrapped.
        /// </summary>
        public static EditableMesh CreateModelFromMesh(Mesh mesh)
        {
            DynamicMesh dynaMesh = new DynamicMesh();
            dynaMesh.FromMesh(mesh);
            return dynaMesh.ToModel(EPolygonFlag.UVUnwrapped);
        }

        /// <summary>
        /// Compares every pair i &lt; j once and reports true if any two positions are equivalent
        /// within Comparer's tolerance. The cost grows quadratically with the vertex count.
        /// </summary>
        public static bool HasSame(List<Vertex> vertices)
        {
            bool result = false;
            for (int i = 0; i < vertices.Count; i++)
            {
                for (int j = i + 1; j < vertices.Count; j++)
                {
                    if (Comparer.IsEquivalent(vertices[i].pos, vertices[j].pos))
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Treats a vertex as a small cube whose half-size grows with its distance to the camera,
        /// divided by the screen diagonal, so it keeps roughly the same on-screen size. Example: at
        /// distance 10 with a 2000-pixel diagonal, the half-size is kVertexSize × 0.005. The ray
        /// tested is EditPolyEx.LocalRay, and t receives the hit distance.
        /// </summary>
        public static bool HitTestForVertex(Vector3 pos, Vector3 localCameraPos, out float t)
        {
            float distToCamera = Vector3.Distance(localCameraPos, pos);
            AABB aabb = new AABB();
            float gap = EditorDecl.kVertexSize * distToCamera * (1.0f / GetScreenSize());
            Vector3 halfLengths = Vector3.one * gap;
            aabb.min = pos - halfLengths;
            aabb.max = pos + halfLengths;

            return aabb.RayHit(EditPolyEx.LocalRay, out t);
        }

        /// <summary>
        /// Picks the polygon whose centre marker is hit nearest along EditPolyEx.LocalRay,
        /// searching canvas 0 and then canvas 1. The ray argument is used only for the final plane
        /// hit. Returns null, with t left at the large start value, when no marker is hit.
        /// </summary>
        public static SimplePolygon FindPolygonHitAtPolygonCenter(Ray ray, out float t)
        {
            SimplePolygon onePolygon = null;
            t = 30000000000.0f;
            float minDist = 30000000000.0f;

            // The Canvas property is switched only inside the scope of this CanvasReconstructor.
            using (new CanvasReconstructor(null))
            {
                // Two passes, one for each canvas value, 0 and 1.
                for (int i = 0; i < 2; i++)
                {
                    EditPolyEx.Context.EditableMesh.Canvas = i;
                    for (int j = 0; j < EditPolyEx.Context.EditableMesh.GetPolygonCount(); j++)
                    {
                        SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon(j);

                        float tx = 0.0f;
                        if (HitTestForVertex(polygon.GetCenter(), GetLocalCameraPos(), out tx) &&
                            tx < minDist)
                        {
                            onePolygon = polygon;
                            minDist = tx;
                            // A closed polygon reports in t the distance along ray to its plane;
                            // an open one reuses the marker distance instead.
                            if (!polygon.IsOpen())
                            {
                                polygon.Plane.RayHit(ray.origin, ray.direction, out t);
                            }
                            else
                            {
                                t = minDist;
                            }
                        }
                    }
                }
            }

            return onePolygon;
        }

        /// <summary>
        /// Inclusive bounds test that works for either corner order, because min and max are taken
        /// per axis; Vector2's indexer gives x for 0 and y for 1. Example: corners (5,1) and (2,4)
        /// accept (2,1) and (3,3) but reject (6,2).
        /// </summary>
        public static bool IsPosInsideRect(Vector2 rectP0, Vector2 rectP1, Vector2 pos)
        {
            for (int i = 0; i < 2; i++)
            {
                float min = Mathf.Min(rectP0[i], rectP1[i]);
                float max = Mathf.Max(rectP0[i], rectP1[i]);
                if (pos[i] < min || pos[i] > max)
                {
                    return false;
                }
            }
            return true;
        }
        //0은 2로 1은 3으로 인접
        public static bool IsEdgeInsideRect(Vector2 rectP0, Vector2 rectP1, Edge2D edge)
        {
            // Tests a screen-space edge against the rectangle in three stages: an endpoint test, a
            // quick reject when all four corners lie on one side of the edge's line, and a segment
            // test against each side. The corners are listed in order around the rectangle, so
            // each consecutive pair, wrapping from the last back to the first, forms one side.
            Vector2[] rectPoints = new Vector2[]
            {
                rectP0,
                new Vector2(rectP0.x, rectP1.y),
                rectP1,
                new Vector2(rectP1.x, rectP0.y)
            };

            Line2D[] rectLines = new Line2D[]
            {
                new Line2D(rectPoints[0], rectPoints[1]),
                new Line2D(rectPoints[1], rectPoints[2]),
                new Line2D(rectPoints[2], rectPoints[3]),
                new Line2D(rectPoints[3], rectPoints[0]),
            };
            //끝점 혹은 시작점이 img box 안에 있는가?
            for (int i = 0; i < 2; i++)
            {
                // An endpoint counts as inside only when no side line gives it a negative
                // Distance; the first endpoint that passes returns true at once.
                bool ebIn = true;
                for (int j = 0; j < rectLines.GetLength(0); j++)
                {
                    //Distance 음수는 box안에 있다는 것.
                    if (rectLines[j].Distance(edge[i]) < 0)
                    {
                        ebIn = false;
                        break;
                    }
                }
                if (ebIn)
                {
                    return true;
                }
            }

            //한 변의 선이 못 미치는 지 검사 
            Line2D workLine = new Line2D(edge.p0, edge.p1);
            // Counts the corners on each side of the edge's infinite line, with a corner at
            // distance exactly 0 counted as negative. As soon as both counts are nonzero, the line
            // crosses the rectangle and the loop stops.
            int pos = 0;
            int neg = 0;
            for (int i = 0; i < rectPoints.GetLength(0); i++)
            {
                if (workLine.Distance(rectPoints[i]) > 0)
                {
                    pos++;
                }
                else
                {
                    neg++;
                }
                if (pos > 0 && neg > 0)
                {
                    break;
                }
            }
            // When every corner lies on one side, the line cannot cross the rectangle, and so
            // neither can the edge.
            if (pos == 0 || neg == 0)
            {
                // Not Intersect
                return false;
            }

            //한 변의 선과 교차 검사 
            for (int i = 0; i < rectPoints.GetLength(0); i++)
            {
                // Side i runs from corner i to corner (i+1) mod 4, so side 3 closes the loop back
                // to corner 0.
                Edge2D _2DEdge = new Edge2D(rectPoints[i], rectPoints[((i+1) % rectPoints.GetLength(0))]);

                Vector2 pIntersect;
                if (edge.FindIntersection(_2DEdge, out pIntersect))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Screen-space rectangle test for drag selection; a rectangle with zero width or height
        /// selects nothing. Open polygons are tested edge by edge after near-plane clipping. Closed
        /// polygons pass at once if their projected centre lies inside. Otherwise they are clipped
        /// at the near plane, flattened to screen space and tested for overlap with the rectangle
        /// as polygons.
        /// </summary>
        public static bool IsPolygonInsideRect(SimplePolygon polygon, Vector2 rectP0, Vector2 rectP1)
        {
            // guard non-validation condition
            if (Comparer.IsEquivalent(rectP0.x, rectP1.x) || Comparer.IsEquivalent(rectP0.y, rectP1.y))
            {
                return false;
            }

            if (polygon.IsOpen())
            {
                for (int i = 0; i < polygon.GetEdgeCount(); i++)
                {
                    Edge clippedLocalEdge, clippedWorldEdge, clippedScreenEdge;
                    if (CalculateClippedEdgeByCamera(polygon.GetPureEdge(i),
                        out clippedLocalEdge, out clippedWorldEdge, out clippedScreenEdge))
                    {
                        if (IsEdgeInsideRect(rectP0, rectP1, new Edge2D(clippedScreenEdge.p0, clippedScreenEdge.p1)))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            Camera camera = EditPolyEx.CurrentCamera;
            
            // 지금은 주어진 영역과 교차영역 검사중이지만 만일 polygon이 영역을 덮어씌도록 큰 영역을 가지고 있을 경우는 고려하지 못한다.
            Vector3 polygonCenterScrPos = Util.ConvertWorldToScreen(camera, EditPolyEx.Context.LocalToWorldMatrix.MultiplyPoint(polygon.GetCenter()));
            // This centre test assumes rectP0 is the lower-left corner and rectP1 the upper-right,
            // as CorrectRectangle produces; with other orders it simply fails and the full
            // intersection test below decides.
            if (polygonCenterScrPos.x >= rectP0.x && polygonCenterScrPos.x <= rectP1.x &&
                polygonCenterScrPos.y >= rectP0.y && polygonCenterScrPos.y <= rectP1.y)
            {
                return true;
            }

            // polygon의 일부가 screen 공간상 카메라의 반대편에 위치해 있을 경우 카메라 reflection이 생기므로 camera의 nearPlane으로 클리핑 처리해야 한다.
            EditableMesh backup = new EditableMesh();
            // The work is done on a clone moved into world space, so the caller's polygon is never
            // transformed. backup stays empty unless clipping happens.
            SimplePolygon polygonBackup = polygon.Clone();
            polygonBackup.Transform(EditPolyEx.Context.LocalToWorldMatrix);
            for (int i = 0; i < polygonBackup.GetVertexCount(); i++)
            {
                Vector3 scrPos = Util.ConvertWorldToScreen(camera, polygonBackup.GetVertex(i).pos);
                if (scrPos.z < 0.0f) // reflection 발생 
                {
                    // A negative screen depth means the vertex is behind the camera. The first
                    // such vertex triggers one near-plane clip of the whole polygon, which keeps
                    // the part ClipByPlane reports as inside. If no such part exists, the polygon
                    // cannot be selected.
                    EditableMesh clippedInside, clippedOutside;
                    polygonBackup.ClipByPlane(EditorUtil.nearClipPlane, out clippedInside, out clippedOutside, null);
                    if (clippedInside != null)
                    {
                        backup = clippedInside;
                        break;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            // No vertex lay behind the camera, so the unclipped world-space clone is tested as it
            // is.
            if (backup.GetPolygonCount() == 0)
            {
                backup.AddPolygon(polygonBackup);
            }

            for (int i = 0; i < backup.GetPolygonCount(); i++)
            {
                SimplePolygon onePolygon = backup.GetPolygon(i);
                for (int j = 0; j < onePolygon.GetVertexCount(); j++)
                {
                    // Setting depth to zero flattens every vertex onto one plane, which turns the
                    // polygon test below into a 2D overlap test.
                    Vector3 scrPos = Util.ConvertWorldToScreen(camera, onePolygon.GetVertex(j).pos);
                    scrPos.z = 0; // make depth to zero, because of 2d intersection test
                    onePolygon.SetPos(j, scrPos);
                }
                // The plane is recomputed from the flattened points, and a polygon whose plane
                // comes back null is skipped.
                onePolygon.Plane = onePolygon.GetComputedPlane();
                if (onePolygon.Plane != null)
                {
                    SimplePolygon rectPolygon;
                    List<Vector3> rectVertices = new List<Vector3>();
                    rectVertices.Add(rectP0);
                    rectVertices.Add(new Vector3(rectP0.x, rectP1.y, 0.0f));
                    rectVertices.Add(rectP1);
                    rectVertices.Add(new Vector3(rectP1.x, rectP0.y, 0.0f));
                    // The rectangle is built as a polygon in the same flattened plane, so the two
                    // can be intersected directly.
                    rectPolygon = new SimplePolygon(rectVertices, null, false);

                    // Projection can reverse winding, so the flattened polygon is inverted when
                    // its plane does not match the rectangle's, giving both the same facing before
                    // the overlap test.
                    if (!rectPolygon.IsPlaneEquivalent(onePolygon))
                    {
                        onePolygon.Invert();
                    }

                    // The cheap expanded-AABB overlap check runs first, so the costlier
                    // IsIntersected call is reached only for pairs that are near each other.
                    if (rectPolygon.ExpandedAABB.IsIntersectBox(onePolygon.ExpandedAABB) 
                        && onePolygon.IsIntersected(rectPolygon))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reorders two corners so rectP0 holds the minimum x and y and rectP1 the maximum.
        /// Example: (5,1) and (2,4) become (2,1) and (5,4).
        /// </summary>
        public static void CorrectRectangle(ref Vector2 rectP0, ref Vector2 rectP1)
        {
            Vector2 beginPosAfterCorrect = new Vector2(UnityEngine.Mathf.Min(rectP0.x, rectP1.x), UnityEngine.Mathf.Min(rectP0.y, rectP1.y));
            Vector2 endPosAfterCorrect = new Vector2(UnityEngine.Mathf.Max(rectP0.x, rectP1.x), UnityEngine.Mathf.Max(rectP0.y, rectP1.y));
            rectP0 = beginPosAfterCorrect;
            rectP1 = endPosAfterCorrect;

        }

        /// <summary>
        /// Grows the rectangle by offset on every side. The corners must already be ordered by
        /// CorrectRectangle; otherwise the rectangle shrinks. Example: (2,1),(5,4) with offset 1
        /// gives (1,0),(6,5).
        /// </summary>
        public static void ExpandRectangle(ref Vector2 rectP0, ref Vector2 rectP1, float offset)
        {
            rectP0.x -= offset;
            rectP0.y -= offset;
            rectP1.x += offset;
            rectP1.y += offset;
        }

        /// <summary>
        /// A polygon counts as open when any edge lacks a preceding or a following connected edge,
        /// which means its edge loop is broken somewhere.
        /// </summary>
        public static bool IsOpenPolygon(SimplePolygon polygon)
        {
            for (int i = 0; i < polygon.GetEdgeCount(); i++)
            {
                IndexPair edge = polygon.GetEdge(i);
                if (polygon.FindPrevEdges(edge) == null || polygon.FindNextEdges(edge) == null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves each non-null polygon from canvas 1 into canvas 0. Its inverted clone is
        /// intersected with every canvas-0 polygon in the same plane. When such overlaps exist and
        /// the inverted clone is closed and not empty, each overlap is added as a subtracted
        /// polygon and removed from the original. In every case the remaining polygon is then added
        /// with AddSplitPolygon.
        /// </summary>
        public static void AddGluePolygons(EditableMesh edMesh, List<SimplePolygon> polygons)
        {
            using (new CanvasReconstructor(edMesh))
            {
                for (int i = 0; i < polygons.Count; i++)
                {
                    if (polygons[i] != null)
                    {
                        // The polygon is removed on canvas 1, and all later work happens on canvas
                        // 0.
                        edMesh.Canvas = 1;
                        edMesh.RemovePolygon(polygons[i]);
                        edMesh.Canvas = 0;
                        // Inverting the clone makes IsPlaneEquivalent match canvas-0 polygons that
                        // face opposite to the original, that is, faces lying against it.
                        SimplePolygon backupPolygon = polygons[i].Clone().Invert();

                        List<SimplePolygon> commonPolygons = new List<SimplePolygon>();
                        bool isPlaneEquivalent = false;
                        for (int j = 0; j < edMesh.GetPolygonCount(); j++)
                        {
                            SimplePolygon modelerPolygon = edMesh.GetPolygon(j);
                            if (backupPolygon.IsPlaneEquivalent(modelerPolygon))
                            {
                                commonPolygons.Add(backupPolygon.Clone().Intersect(modelerPolygon));
                                isPlaneEquivalent = true;
                            }
                        }
                        // No coplanar neighbour means there is nothing to subtract, so the else
                        // branch below adds the polygon unchanged.
                        if (!isPlaneEquivalent)
                        {
                            backupPolygon = null;
                        }

                        if (backupPolygon != null && !backupPolygon.IsEmpty() && !backupPolygon.IsOpen())
                        {
                            for (int j = 0; j < commonPolygons.Count; j++)
                            {
                                // backup.Invert()을 한번 더 뒤집어야 commonPolygons[j]의 결과가 나오는데 이때의 벡터가 원래 plane이 위배되는 벡터가 나오니 플레인 체크할때 인버트 연산해주자.
                                edMesh.AddSubtractedPolygon(commonPolygons[j]);
                                // commonPolygons[j] was built from the inverted clone, so it is
                                // inverted back before being subtracted from the original, which
                                // has the opposite facing.
                                polygons[i].Subtract(commonPolygons[j].Invert());
                            }
                            edMesh.AddSplitPolygon(polygons[i]);
                        }
                        else
                        {
                            edMesh.AddSplitPolygon(polygons[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Distance in local space between pos and the camera; unlike DistanceToCamera, there is no
        /// null check on the camera.
        /// </summary>
        public static float GetDistanceFromCamera(Vector3 pos)
        {
            return Vector3.Distance(EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(EditPolyEx.CurrentCamera.transform.position), pos);
        }

        /// <summary>
        /// Returns the diagonal length of the camera's pixel rectangle, or 1 when there is no
        /// camera. Example: a 1920×1080 view gives about 2202.9.
        /// </summary>
        public static float GetScreenSize()
        {
            if (EditPolyEx.CurrentCamera == null)
            {
                return 1.0f;
            }
            return Vector2.Distance(EditPolyEx.CurrentCamera.pixelRect.min, EditPolyEx.CurrentCamera.pixelRect.max);
        }

        /// <summary>
        /// Returns the edge in local, world and screen space, trimmed at the camera's near plane
        /// when one end lies behind the camera. Returns false when both ends are behind it; the
        /// outputs then hold the untrimmed edge. With both ends in front, the outputs are just the
        /// edge converted into each space.
        /// </summary>
        public static bool CalculateClippedEdgeByCamera(Edge edge, out Edge clippedLocalEdge, out Edge clippedWorldEdge, out Edge clippedScreenEdge)
        {
            clippedLocalEdge = edge.Clone();
            Matrix4x4 tm = EditPolyEx.Context.LocalToWorldMatrix;
            clippedWorldEdge = new Edge(tm.MultiplyPoint(edge.p0), tm.MultiplyPoint(edge.p1));
            clippedScreenEdge = new Edge(Util.ConvertWorldToScreen(EditPolyEx.CurrentCamera, clippedWorldEdge.p0), Util.ConvertWorldToScreen(EditPolyEx.CurrentCamera, clippedWorldEdge.p1));
            if (clippedScreenEdge.p0.z < 0.0f && clippedScreenEdge.p1.z < 0.0f)
            {
                return false;
            }
            if (clippedScreenEdge.p0.z < 0.0f || clippedScreenEdge.p1.z < 0.0f)
            {
                // clipping
                PlaneEx nearPlane = EditorUtil.nearClipPlane;
                float t = 0;
                // direction runs from p1 to p0, and the plane hit's t is measured in multiples of
                // it. Each replacement end is the ray start plus direction times t, and it is then
                // converted to screen and local space so all three outputs stay consistent.
                Vector3 direction = clippedWorldEdge.p0 - clippedWorldEdge.p1;
                // Only the end that lies behind the camera is replaced; the other end keeps its
                // original values.
                if (clippedScreenEdge.p0.z < 0.0f)
                {
                    nearPlane.RayHit(clippedWorldEdge.p1, direction, out t);
                    clippedWorldEdge.p0 = clippedWorldEdge.p1 + (direction * t);
                    clippedScreenEdge.p0 = Util.ConvertWorldToScreen(EditPolyEx.CurrentCamera, clippedWorldEdge.p0);
                    clippedLocalEdge.p0 = EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(clippedWorldEdge.p0);
                }
                else
                {
                    nearPlane.RayHit(clippedWorldEdge.p0, direction, out t);
                    clippedWorldEdge.p1 = clippedWorldEdge.p0 + (direction * t);
                    clippedScreenEdge.p1 = Util.ConvertWorldToScreen(EditPolyEx.CurrentCamera, clippedWorldEdge.p1);
                    clippedLocalEdge.p1 = EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(clippedWorldEdge.p1);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the first open polygon that contains pos, searching canvas 0 and then canvas 1.
        /// A canvas of -1 searches both; any other value limits the search to that canvas. Returns
        /// null when nothing matches.
        /// </summary>
        public static SimplePolygon FindOpenPolygonHavingPos(int canvas, EditableMesh edMesh, Vector3 pos)
        {
            using (new CanvasReconstructor(edMesh))
            {
                for (int c = 0; c < 2; c++)
                {
                    if (canvas == -1 || canvas == c)
                    {
                        edMesh.Canvas = c;
                        for (int i = 0; i < edMesh.GetPolygonCount(); i++)
                        {
                            SimplePolygon polygon = edMesh.GetPolygon(i);
                            if (polygon.IsOpen() && polygon.ContainsPosition(pos))
                            {
                                return polygon;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the polygon hit by ray on the chosen canvas, or on both for -1, and keeps the
        /// nearest hit in t. The 0.0001 tolerance lets a canvas-1 hit at practically the same
        /// distance replace a canvas-0 hit. With no hit, it returns null and t keeps the large
        /// start value.
        /// </summary>
        public static SimplePolygon FindPolygonInEdMesh(int canvas, EditableMesh edMesh, Ray ray, out float t)
        {
            SimplePolygon result = null;
            t = 30000000000.0f;

            using (new CanvasReconstructor(edMesh))
            {
                for (int c = 0; c < 2; c++)
                {
                    if (canvas == -1 || canvas == c)
                    {
                        edMesh.Canvas = c;
                        float t_ = 0.0f;
                        SimplePolygon polygon = edMesh.FindPolygon(ray, out t_, EditPolyEx.Context.LocalToWorldMatrix);
                        if (polygon != null && t_ <= t + 0.0001f) // catch near polygon
                        {
                            t = t_;
                            result = polygon;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the same search as the overload above, but each canvas lookup also receives plane,
        /// which is passed on to EditableMesh.FindPolygon.
        /// </summary>
        public static SimplePolygon FindPolygonInEdMesh(int canvas, PlaneEx plane, EditableMesh edMesh, Ray ray, out float t)
        {
            SimplePolygon result = null;
            t = 30000000000.0f;

            using (new CanvasReconstructor(edMesh))
            {
                for (int c = 0; c < 2; c++)
                {
                    if (canvas == -1 || canvas == c)
                    {
                        edMesh.Canvas = c;
                        float t_ = 0.0f;
                        SimplePolygon polygon = edMesh.FindPolygon(plane, ray, out t_, EditPolyEx.Context.LocalToWorldMatrix);
                        if (polygon != null && t_ <= t + 0.0001f) // catch near polygon
                        {
                            t = t_;
                            result = polygon;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first entry equivalent to polygon by IsEquivalent, or null if there is none;
        /// a null list is treated as empty.
        /// </summary>
        public static SimplePolygon FindEquivalentPolygon(SimplePolygon polygon, List<SimplePolygon> polygons)
        {
            for (int i = 0; polygons != null && i < polygons.Count; i++)
            {
                if (polygons[i].IsEquivalent(polygon))
                {
                    return polygons[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first edge that is equivalent by IsEquivalent rather than identical by
        /// reference, or null. The list must not be null.
        /// </summary>
        public static Edge FindEquivalentEdge(Edge edge, List<Edge> edges)
        {
            for (int i = 0; i < edges.Count; i++)
            {
                if (edges[i].IsEquivalent(edge))
                {
                    return edges[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first vertex whose position matches pos within Comparer's tolerance, or
        /// null.
        /// </summary>
        public static Vertex FindEquivalentVertexByPos(Vector3 pos, List<Vertex> vertices)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                if (Comparer.IsEquivalent(pos, vertices[i].pos))
                {
                    return vertices[i];
                }
            }
            return null;
        }

        public static bool ContainsPos(Vector3 pos, List<Vector3> positions)
        {
            for (int i = 0; i < positions.Count; i++)
            {
                if (Comparer.IsEquivalent(pos, positions[i]))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool ContainsEdge(Edge edge, List<Edge> edges)
        {
            for (int i = 0; i < edges.Count; i++)
            {
                if (edges[i].IsEquivalent(edge))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike ContainsEdge and ContainsPos, this compares references, so an equivalent copy of
        /// a polygon is not found.
        /// </summary>
        public static bool ContainsPolygon(SimplePolygon polygon, List<SimplePolygon> polygons)
        {
            for (int i = 0; i < polygons.Count; i++)
            {
                if (polygons[i] == polygon)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes at most one entry: the first equivalent one.
        /// </summary>
        public static void RemoveEdgeInEdges(Edge edge, List<Edge> edges)
        {
            for (int i = 0; i < edges.Count; i++)
            {
                if (edges[i].IsEquivalent(edge))
                {
                    // Removes the equivalent entry found, even if it is only an equal copy.
                    edges.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Open polygons are gathered first and removed in a second pass, because removing them
        /// during the scan would shift later indices and skip polygons.
        /// </summary>
        public static void RemoveOpenPolygons(EditableMesh edMesh)
        {
            List<SimplePolygon> removeTargets = new List<SimplePolygon>();
            for (int i = 0; i < edMesh.GetPolygonCount(); i++)
            {
                SimplePolygon polygon = edMesh.GetPolygon(i);
                if (polygon.IsOpen())
                {
                    removeTargets.Add(polygon);
                }
            }

            for (int count = 0; count < removeTargets.Count; count++)
            {
                edMesh.RemovePolygon(removeTargets[count]);
            }
        }

        /// <summary>
        /// Uses the same two-pass removal for polygons that fail IsValid(false).
        /// </summary>
        public static void RemoveInvalidPolygons(EditableMesh edMesh)
        {
            List<SimplePolygon> removeTargets = new List<SimplePolygon>();
            for (int i = 0; i < edMesh.GetPolygonCount(); i++)
            {
                SimplePolygon polygon = edMesh.GetPolygon(i);
                if (!polygon.IsValid(false))
                {
                    removeTargets.Add(polygon);
                }
            }

            for (int count = 0; count < removeTargets.Count; count++)
            {
                edMesh.RemovePolygon(removeTargets[count]);
            }
        }

        /// <summary>
        /// Returns the index of the position whose vertex hit box is hit nearest along
        /// EditPolyEx.LocalRay, or -1 when none is hit. The strict comparison means a tie keeps the
        /// earlier index.
        /// </summary>
        public static int HitPosition(List<Vector3> positions)
        {
            Vector3 localCameraPos = GetLocalCameraPos();

            float minDist = 30000000000.0f;
            int result = -1;
            for (int i = 0; i < positions.Count; i++)
            {
                float t = 0;
                if (HitTestForVertex(positions[i], localCameraPos, out t))
                {
                    if (t < minDist)
                    {
                        result = i;
                        minDist = t;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Removes only the first entry equivalent to polygon.
        /// </summary>
        public static void RemovePolygonInPolygons(SimplePolygon polygon, List<SimplePolygon> polygons)
        {
            for (int i = 0; i < polygons.Count; i++)
            {
                if (polygons[i].IsEquivalent(polygon))
                {
                    polygons.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Drops null entries and keeps the rest in order; the same list object is refilled.
        /// </summary>
        public static void RemoveNullPolygons(List<SimplePolygon> polygons)
        {
            List<SimplePolygon> backup = new List<SimplePolygon>();
            for (int i = 0; i < polygons.Count; i++)
            {
                if (polygons[i] != null)
                {
                    backup.Add(polygons[i]);
                }
            }
            polygons.Clear();
            polygons.AddRange(backup);
        }

        /// <summary>
        /// Keeps the first of each group of positions equivalent within Comparer's tolerance, in
        /// their original order. Example: (0,0,0), (1,0,0), (0,0,0) leaves (0,0,0), (1,0,0). The
        /// cost grows quadratically with the list length.
        /// </summary>
        public static void RemoveDuplicatedPositions(List<Vector3> positions)
        {
            List<Vector3> backup = new List<Vector3>();
            for (int i = 0; i < positions.Count; i++)
            {
                if (!ContainsPos(positions[i], backup))
                {
                    backup.Add(positions[i]);
                }
            }
            positions.Clear();
            positions.AddRange(backup);
        }

        /// <summary>
        /// Finds an edge of polygon0 that polygon1 runs in the opposite direction, as two
        /// neighbours with matching winding do along a shared edge. Each edge of polygon0 is
        /// reversed before the comparison, so the returned edge follows polygon1's direction.
        /// Returns null when there is no shared edge.
        /// </summary>
        public static Edge FindSharedEdgeInTwoPolygons(SimplePolygon polygon0, SimplePolygon polygon1)
        {
            // 중복되는 엣지 찾기
            for (int i = 0; i < polygon0.GetEdgeCount(); i++)
            {
                Edge edge0 = polygon0.GetPureEdge(i).Invert();
                for (int j = 0; j < polygon1.GetEdgeCount(); j++)
                {
                    Edge edge1 = polygon1.GetPureEdge(j);
                    if (edge0.IsEquivalent(edge1))
                    {
                        return edge0;
                    }
                }
            }

            return null;
        }

        // 삼각형 폴리곤을 만든다. 캔버스 값은 할당하지 않는다.
        public static SimplePolygon MakeTrianglePolygon(Vector3 p0, Vector3 p1, Vector3 p2)
        {
            List<Vector3> vertices = new List<Vector3>();
            vertices.Add(p0);
            vertices.Add(p1);
            vertices.Add(p2);
            return new SimplePolygon(vertices);
        }

        /// <summary>
        /// Each polygon is cloned, so changes made to the copies do not reach the originals.
        /// </summary>
        public static List<SimplePolygon> ClonePolygonList(List<SimplePolygon> polygons)
        {
            List<SimplePolygon> clone = new List<SimplePolygon>();
            for (int i = 0; i < polygons.Count; i++)
            {
                clone.Add(polygons[i].Clone());
            }
            return clone;
        }

        public static void LoadObject(UnityEngine.Object obj, string default_name = null)
        {
            if (default_name == null)
            {
                default_name = EditorDecl.Name;
            }
        }

        public static void SaveObject(UnityEngine.Object obj, string default_name = null)
        {
            if (default_name == null)
            {
                default_name = EditorDecl.Name;
            }
        }

        /// <summary>
        /// Camera position in the active object's local space, or the zero vector when no camera is
        /// set.
        /// </summary>
        public static Vector3 GetLocalCameraPos()
        {
            if (EditPolyEx.CurrentCamera == null)
            {
                return Vector3.zero;
            }
            return EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(EditPolyEx.CurrentCamera.transform.position);
        }

        /// <summary>
        /// Camera forward direction in local space. MultiplyVector ignores translation, and the
        /// result is not renormalised, so a scaled object gives a non-unit vector. Returns zero
        /// without a camera.
        /// </summary>
        public static Vector3 GetLocalCameraDir()
        {
            if (EditPolyEx.CurrentCamera == null)
            {
                return Vector3.zero;
            }
            return EditPolyEx.Context.WorldToLocalTM.MultiplyVector(EditPolyEx.CurrentCamera.transform.forward);
        }

        public static float DistanceToCamera(Vector3 pos)
        {
            return Vector3.Distance(pos, GetLocalCameraPos());
        }

        /// <summary>
        /// Parses the text after the last '+' as a KeyCode name, trimming spaces. Example: "Control
        /// + A" gives KeyCode.A. Enum.Parse throws when that text is not a KeyCode name. The parsed
        /// value is returned when Enum.IsDefined accepts it or its name contains a comma; otherwise
        /// the result is KeyCode.None.
        /// </summary>
        public static KeyCode GetShortcutKeyCode(string shortcut)
        {
            string[] keys = shortcut.Split('+');
            if (keys.Length < 1)
            {
                return KeyCode.None;
            }
            KeyCode keycode = (KeyCode)(Enum.Parse(typeof(KeyCode), keys[keys.Length - 1].Trim()));
            bool keycodeValid = Enum.IsDefined(typeof(KeyCode), keycode);
            keycodeValid |= keycode.ToString().Contains(",");
            if (!keycodeValid)
            {
                return KeyCode.None;
            }
            return keycode;
        }

        /// <summary>
        /// Parses only the first '+'-separated part as EventModifiers, and a string without '+' has
        /// no modifier. Example: "Control + Shift + A" returns Control alone. EventModifiers is a
        /// flags enum whose combined values print with commas, so a comma in the name is also
        /// accepted.
        /// </summary>
        public static EventModifiers GetShortcutModifiers(string shortcut)
        {
            string[] keys = shortcut.Split('+');
            if (keys.Length < 2)
            {
                return EventModifiers.None;
            }
            EventModifiers eventModifiers = (EventModifiers)Enum.Parse(typeof(EventModifiers), keys[0].Trim());
            bool modifierValid = Enum.IsDefined(typeof(EventModifiers), eventModifiers);
            modifierValid |= eventModifiers.ToString().Contains(",");
            if (!modifierValid)
            {
                return EventModifiers.None;
            }
            return eventModifiers;
        }

        /// <summary>
        /// Arithmetic mean of the positions; an empty list divides 0 by 0 and gives NaN components.
        /// </summary>
        public static Vector3 ComputeAveragePos(List<Vector3> positions)
        {
            Vector3 sum = Vector3.zero;
            for (int i = 0; i < positions.Count; i++)
            {
                sum += positions[i];
            }
            return sum / (float)positions.Count;
        }

        /// <summary>
        /// Sums the plane normals and normalises the sum. Opposing normals cancel, and a sum that
        /// cancels fully or is empty normalises to the zero vector.
        /// </summary>
        public static Vector3 ComputeAverageNormal(EditableMesh polygons)
        {
            Vector3 sum = Vector3.zero;
            for (int i = 0; i < polygons.GetPolygonCount(); i++)
            {
                SimplePolygon polygon = polygons.GetPolygon(i);
                sum += polygon.Plane.Normal;
            }
            return sum.normalized;
        }

        /// <summary>
        /// Splits the polygons into connected groups, flood-filling adjacency from each polygon not
        /// yet in a group. Example: two separate cubes give two meshes, one per cube. Returns null,
        /// not an empty list, when there are no polygons.
        /// </summary>
        public static List<EditableMesh> DivideIntoIsolateds(EditableMesh polygons)
        {
            List<EditableMesh> results = null;

            for (int i = 0; i < polygons.GetPolygonCount(); )
            {
                SimplePolygon polygon = polygons.GetPolygon(i);

                // 결과 목록에 안 들어가 있는 경우에만 시도
                if( results == null || ! results.Exists(mesh => mesh.Contains(polygon)) )
                {
                    // A new group is started only for polygons that no earlier group holds, so no
                    // group is collected twice.
                    EditableMesh isolated = new EditableMesh();
                    FindIsolatedPolygons(polygons, polygon, isolated);
                    if( isolated.GetPolygonCount() > 0)
                    {
                        if( results == null)
                        {
                            results = new List<EditableMesh>();
                        }
                        results.Add(isolated);
                    }
                }

                i++;
            }

            return results;
        }

        /// <summary>
        /// Depth-first flood fill: adds polygon, then recurses into each neighbour reported by
        /// source that is not yet in out_isloated. The recursion can grow as deep as the connected
        /// group is large.
        /// </summary>
        public static void FindIsolatedPolygons(EditableMesh source, SimplePolygon polygon, EditableMesh out_isloated)
        {
            out_isloated.AddPurePolygon(polygon);
            List<SimplePolygon> adjacents = source.FindAdjacentPolygons(polygon);
            for (int i = 0; adjacents != null && i < adjacents.Count; i++)
            {
                if (!out_isloated.Contains(adjacents[i]))
                {
                    FindIsolatedPolygons(source, adjacents[i], out_isloated);
                }
            }
        }

        /// <summary>
        /// Inserts a space before each uppercase ASCII letter after the first character. Example:
        /// "ABC": 'B' at index 1 gives "A BC", i moves on to 3, and 'C' gives "A B C". "RepeatMode"
        /// becomes "Repeat Mode".
        /// </summary>
        public static string ToDisplayName(string name)
        {
            string text = (string)name.Clone();
            for (int i = 1; i < text.Length; i++)
            {
                // 대문자 A - Z
                if (text[i] >= 65 && text[i] <= 90)
                {
                    // The post-increment steps past the inserted space, and the loop increment
                    // then steps past the uppercase letter, so that letter is not checked again.
                    text = text.Insert(i++, " "); // insert " " before uppercase
                }
            }

            return text;
        }

        /// <summary>
        /// True for Control held without Shift; holding both keys enables neither this nor
        /// EnabledRepeatPreviousBehaviour.
        /// </summary>
        static public bool EnabledHeightAlignment()
        {
            return IsControlDown() && !IsShiftDown();
        }

        static public bool EnabledRepeatPreviousBehaviour()
        {
            return !IsControlDown() && IsShiftDown();
        }

        /// <summary>
        /// Formats as "Modifiers + Key"; for example, Control and Alpha1 give "Control + Alpha1".
        /// KeyCode.None gives an empty string even when modifiers are set.
        /// </summary>
        public static string ToShortcutText(EventModifiers modifiers, KeyCode keycode)
        {
            string mod = modifiers == EventModifiers.None ? string.Empty : modifiers.ToString() + " + ";
            string key = keycode == KeyCode.None ? string.Empty : keycode.ToString();
            if (key.Length <= 0)
            {
                return string.Empty;
            }
            return (mod + key);
        }

        /// <summary>
        /// Strips "Alpha" from digit key names, so the example above displays as "Control + 1".
        /// </summary>
        public static string ToDisplayShortcutText(EventModifiers modifiers, KeyCode keycode)
        {
            return ToShortcutText(modifiers, keycode).Replace("Alpha", string.Empty);
        }

        // 토글 버튼을 uGUI 형식에 맞춰 만들어준다.
        public static bool Toggle(bool value, string text, UndoRecorder undoRecoder = null)
        {
            GUILayout.BeginHorizontal();
            bool checkedValue = GUILayout.Toggle(value, text);
            GUILayout.EndHorizontal();
            // The recorder runs only when the user changed the value, and before the caller stores
            // the returned value, so it can still capture the old state.
            if (checkedValue != value && undoRecoder != null)
            {
                undoRecoder();
            }
            return checkedValue;
        }

        public static void DisplayPropertyField(string propertyName, UnityEngine.Object values)
        {
            Type type = values.GetType();
        }

        public static void DisplayPropertyFields(UnityEngine.Object values)
        {
            if (values == null)
            {
                return;
            }

            Type type = values.GetType();
        }

        /// <summary>
        /// Builds rich text: the name in bold and colour, then the shortcut in its own colour when
        /// not empty, then the description after a blank line when it is not empty and
        /// GeneralSettings enables detailed tooltips. Both shortcut and desc must be non-null,
        /// since their Length is read.
        /// </summary>
        public static string MakeTooltip(string name, string shortcut, string desc)
        {
            return "<b><color=" + EditorDecl.tooltipTitleColor + ">" + name + "</color></b>" +
                (shortcut.Length > 0 ? "  <b><color=" + EditorDecl.tooltipHotkeyColor + "> ( " + shortcut + " ) </color></b>" : string.Empty) +
                (desc.Length > 0 && GeneralSettings.instance.detailedTooltip ? "\n\n" + desc : string.Empty);
        }

        public static string MakeTooltip(string name, string desc)
        {
            return MakeTooltip(name, string.Empty, desc);
        }

        public static GUIContent MakeTooltipGUIContent(string name, string shortcut, string desc)
        {
            return new GUIContent(name, MakeTooltip(name, shortcut, desc));
        }

        public static GUIContent MakeTooltipGUIContent(string name, string desc)
        {
            return MakeTooltipGUIContent(name, string.Empty, desc);
        }

        /// <summary>
        /// The box is drawn only when DisplayAllDeferredToolTips runs, so it appears over any GUI
        /// drawn earlier in that pass.
        /// </summary>
        public static void RegisterDeferredTooltip(Rect rect, string text)
        {
            ToolTipInfo info = new ToolTipInfo();
            info.rect = rect;
            info.text = text;
            deferredTooltips_.Add(info);
        }

        /// <summary>
        /// Draws each queued tooltip as a GUI box in registration order, then clears the queue, so
        /// tooltips must be registered again for each pass.
        /// </summary>
        public static void DisplayAllDeferredToolTips()
        {
            for (int i = 0; i < deferredTooltips_.Count; i++)
            {
                ToolTipInfo info = deferredTooltips_[i];
                GUI.Box(info.rect, info.text);
            }
            deferredTooltips_.Clear();
        }

        /// <summary>
        /// Falls back to the current EditPolyEx context when none is given, then passes that
        /// context's renderer to EnableWireFrame.
        /// </summary>
        public static void EnableHighlight(bool enabled, EditPolyContext umContext = null)
        {
            if (umContext == null)
            {
                umContext = EditPolyEx.Context;
            }
            EnableWireFrame(umContext.MeshRenderer, enabled);
        }

        public static void EnableWireFrame(MeshRenderer renderer, bool enabled)
        {
			 
		}
			
        /// <summary>
        /// Picks the edge with the smallest absolute value from CalculateSquaredDistance's out
        /// parameter and returns the closest point on that edge to pos. The polygon must have at
        /// least one edge.
        /// </summary>
        public static Vector3 ProjectPosToClosestEdge(SimplePolygon polygon, Vector3 pos)
        {
            int closestIndex = -1;
            float closest = 30000000000.0f;
            for (int i = 0; i < polygon.GetEdgeCount(); i++)
            {
                Edge edge = polygon.GetPureEdge(i);
                float t = 0;
                edge.CalculateSquaredDistance(pos, out t);
                t = Mathf.Abs(t);
                if (t < closest)
                {
                    closestIndex = i;
                    closest = t;
                }
            }

            Vector3 hit;
            bool clamped;
            polygon.GetPureEdge(closestIndex).FindClosestPos(pos, out hit, out clamped);
                
            return hit;
        }

        /// <summary>
        /// Collects every distinct vertex position, edge midpoint and polygon centre of the active
        /// mesh, in local space. The SortedDictionary with Vector3Comparer acts as a sorted set:
        /// positions shared between polygons appear once, and the list comes out in that comparer's
        /// order.
        /// </summary>
        public static List<Vector3> GatherAllMainPositionsFromModel()
        {
            // 공유되는 버텍스 로컬 위치를 저장
            SortedDictionary<Vector3, int> matchings = new SortedDictionary<Vector3, int>(new Vector3Comparer());

            for (int j = 0; j < EditPolyEx.Context.EditableMesh.GetPolygonCount(); j++)
            {
                SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon(j);

                Vector3 localPos;
                for (int k = 0; k < polygon.GetVertexCount(); k++)
                {
                    localPos = polygon.GetVertex(k).pos;
                    if (!matchings.ContainsKey(localPos))
                    {
                        matchings.Add(localPos, 0);
                    }
                }
                for (int k = 0; k < polygon.GetEdgeCount(); k++)
                {
                    localPos = polygon.GetPureEdge(k).GetCenter();
                    if (!matchings.ContainsKey(localPos))
                    {
                        matchings.Add(localPos, 0);
                    }
                }
                localPos = polygon.GetCenter();
                if (!matchings.ContainsKey(localPos))
                {
                    matchings.Add(localPos, 0);
                }
            }

            List<Vector3> result = new List<Vector3>();
            foreach (var p in matchings)
            {
                result.Add(p.Key);
            }

            return result;
        }

        /// <summary>
        /// Strips the last path segment of Application.dataPath and keeps the trailing slash.
        /// Example: "/Game/Assets" becomes "/Game/".
        /// </summary>
        public static string GetCurrentFolder()
        {
            return Application.dataPath.Remove(Application.dataPath.LastIndexOf('/') + 1, Application.dataPath.Length - Application.dataPath.LastIndexOf('/') - 1);
        }

        /// <summary>
        /// Without inst, returns the material asset loaded from Resources itself, so a texture set
        /// here changes that shared asset wherever it is used. With inst, returns an independent
        /// copy.
        /// </summary>
        static public Material CreateDefaultMaterial(Texture2D texture = null, bool inst = false)
        {
            var material = inst == false ? UnityEngine.Resources.Load<Material>(EditorDecl.DefaultMaterial) : UnityEngine.Object.Instantiate<Material>(UnityEngine.Resources.Load<Material>(EditorDecl.DefaultMaterial));
            
            if (material != null)
            {
                material.hideFlags = HideFlags.HideInInspector;
            }
            if (texture != null)
            {
                material.mainTexture = texture;
            }
            
            return material;
        }
        public static void ConvertMesh(GameObject go, bool convertChildren)
        {
            Debug.LogWarning(string.Concat(new object[] { "ConvertMesh" }));
        }

        /// <summary>
        /// Removes the components found by the type names "pb_Object" and "pb_Entity", if present.
        /// DestroyImmediate removes them before the method returns.
        /// </summary>
        public static void ClearProbuilder(GameObject go)
        {
            UnityEngine.Object component = go.GetComponent("pb_Object");
            if (component != null)
            {
                UnityEngine.Object.DestroyImmediate(component);
            }

            UnityEngine.Object entity = go.GetComponent("pb_Entity");
            if (entity != null)
            {
                UnityEngine.Object.DestroyImmediate(entity);
            }
        }

        /// <summary>
        /// Rebuilds the object's editable polygons from its MeshFilter mesh, only when a non-empty
        /// mesh and an EditablePoly are both present. An undo record is taken first; UV islands are
        /// then rearranged and the current context recompiled.
        /// </summary>
        public static void Triangulate(GameObject go)
        {
            MeshFilter mf = go.GetComponent<MeshFilter>();
            EditablePoly editablePoly = go.GetComponent<EditablePoly>();
            if (mf != null && mf.sharedMesh != null && mf.sharedMesh.vertexCount > 0 && editablePoly != null)
            {
                EditorUndo.RecordScene(UndoFlag.UModeler, null);
                editablePoly.EditableMesh.ReplaceWith(mf.sharedMesh);
                editablePoly.EditableMesh.uvIslandManager.ArrangeUVIslandsFast();
                EditPolyEx.Context.CompileAll();
            }
        }

        /// <summary>
        /// Checks Application.unityVersion for the substrings "5.1." through "5.5.".
        /// </summary>
        public static bool IsUnityVersionBelow56()
        {
            return UnityEngine.Application.unityVersion.Contains("5.1.") ||
                    UnityEngine.Application.unityVersion.Contains("5.2.") ||
                    UnityEngine.Application.unityVersion.Contains("5.3.") ||
                    UnityEngine.Application.unityVersion.Contains("5.4.") ||
                    UnityEngine.Application.unityVersion.Contains("5.5.");
        }

        public static int CreateLayer(string name)
        {
            return -1;
        }

        public static void RemoveLayer(int idx)
        {
            
        }

        // 부모 계층구조에 달려있는 UModelers를 다 찾아낸다.
        public static EditablePoly[] FindGroupUModelers()
        {
            // Climbs from the active object to its topmost ancestor, then gathers that root's
            // EditablePoly, if it has one, followed by every EditablePoly below it. An object with
            // no parent is its own root.
            List<EditablePoly> editablePolyGroup = new List<EditablePoly>();
            Transform rootTM = EditPolyEx.Context.editablePoly.transform.parent;
            // 아무것도 붙어있지 않은 경우에는 자신이 root임.
            if (rootTM == null)
            {
                rootTM = EditPolyEx.Context.editablePoly.transform;
            }
            else
            {
                // The loop has an empty body; it only follows parent links up to the root.
                for (; rootTM.parent != null; rootTM = rootTM.parent);
            }
            if (rootTM.gameObject.GetComponent<EditablePoly>() != null)
            {
                editablePolyGroup.Add(rootTM.gameObject.GetComponent<EditablePoly>());
            }
            FindAllChildrenUModelers(rootTM, editablePolyGroup);

            return editablePolyGroup.ToArray();
        }

        // 모든 UModelers를 리턴한다. (부모 자식 관계 상관없음)
        public static EditablePoly[] FindAllUModelers()
        {
            // FindObjectsOfTypeAll also returns inactive objects and objects outside any scene,
            // not just active scene objects.
            return Resources.FindObjectsOfTypeAll<EditablePoly>();
        }

        // 영역 선택한 UModeler를 리턴한다. (부모 자식 관계 상관없음)
        public static EditablePoly[] FindSelectedModelers()
        {
            // Starts from the selected objects and appends the active object last when it is not
            // already among them.
            List<EditablePoly> modelers = new List<EditablePoly>(EditPolyEx.SelectedObjects);
            if (EditablePoly.ActiveObj != null && !modelers.Contains(EditablePoly.ActiveObj))
                modelers.Add(EditablePoly.ActiveObj);
            return modelers.ToArray();
        }

        // 계층구조에 달려있는 UModelers를 다 찾아낸다.
        public static void FindAllChildrenUModelers(Transform parentTM, List<EditablePoly> children)
        {
            // Pre-order traversal: each child is added before its own children, so parents precede
            // their descendants in the list.
            for (int loop = 0; loop < parentTM.childCount; loop++)
            {
                Transform childTM = parentTM.GetChild(loop);
                EditablePoly editablePoly = childTM.gameObject.GetComponent<EditablePoly>();
                if (editablePoly != null)
                {
                    children.Add(editablePoly);
                }
                FindAllChildrenUModelers(childTM, children);
            }
        }

        /// <summary>
        /// Seamless-edit picking. When at most one element is selected and the setting is not OFF,
        /// it casts the cursor ray into each selectable modeler and switches to the one hit
        /// nearest, unless that one is already active. closestDist lets a caller demand a hit
        /// closer than a known distance. Returns the newly active object, or null when nothing
        /// changes.
        /// </summary>
        public static EditablePoly SelectOtherUModelerObject(float closestDist = 30000000000.0f)
        {
            // Selection Option applied only when no element is selected and seamless mode is on
            if (EditPolyEx.SelectedElements.Count <= 1 && UModelerSettings.instance.seamlessEdit != UModelerSettings.Enum_seamlessEdit.OFF)
            {
                EditablePoly[] array = UModelerSettings.selectableUModelers;
                EditablePoly activeObj = EditablePoly.ActiveObj;
                EditablePoly selectedObj = null;
                for (int loop = 0; array != null && loop < array.Length; loop++)
                {
                    EditPolyContext umContext = new EditPolyContext(array[loop]);
                    // ActiveObj points at each candidate while it is tested; when no switch
                    // happens it is restored to the original object afterwards.
                    EditablePoly.ActiveObj = array[loop];
                    Ray ray = umContext.LocalRay;
                    float t = 0.0f;
                    // The bounding-box test is a cheap early rejection; t is then overwritten by
                    // the polygon hit distance, which is the value compared.
                    if (array[loop].EditableMesh.Aabb.RayHit(ray, out t) &&
                        array[loop].EditableMesh.FindPolygon(ray, out t, umContext.LocalToWorldMatrix) != null &&
                        t < closestDist)
                    {
                        closestDist = t;
                        selectedObj = array[loop];
                    }
                }
                if (selectedObj != null && selectedObj != activeObj)
                {
                    EditablePoly.ActiveObj = selectedObj;
                    // After a switch, the helper objects and the element selection are cleared,
                    // and listeners are sent a MaterialChanged message.
                    EditPolyEx.Context.ClearSystemObjects();
                    EditPolyEx.SelectedElements.Clear();
                    UModelerEditor.SendMessage(UModelerMessage.MaterialChanged);

                    return selectedObj;
                }
                EditablePoly.ActiveObj = activeObj;
            }
            return null;
        }

        /// <summary>
        /// Sums the index counts of all submeshes and divides by 3, which gives the triangle count
        /// when the submeshes use triangle topology. Returns zero when the filter or its mesh is
        /// missing.
        /// </summary>
        public static int CountTriangle(MeshFilter mf)
        {
            if (mf == null || mf.sharedMesh == null)
            {
                return 0;
            }

            int result = 0;
            for (int j = 0; j < mf.sharedMesh.subMeshCount; j++)
            {
                result += mf.sharedMesh.GetIndices(j).Length;
            }

            return result / 3;
        }

        /// <summary>
        /// Counts every loaded EditablePoly reported by FindObjectsOfTypeAll, including inactive
        /// ones and those outside the scene.
        /// </summary>
        public static int CountUModelerObjectInScene()
        {
            EditablePoly[] polys = Resources.FindObjectsOfTypeAll<EditablePoly>();
            if (polys == null)
            {
                return 0;
            }
            return polys.Length;
        }
    }
}
